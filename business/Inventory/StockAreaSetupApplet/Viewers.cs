using Welririx.Core;
using Welririx.UI.Web;

namespace Welririx.Inventory.StockAreaSetupApplet
{
	/// <summary>Viewer of a stock area by its key (web/Inventory/StockAreaSetupApplet/StockAreaInfoViewerApplet.aspx).</summary>
	public class StockAreaInfoViewerApplet : InfoViewerApplet
	{
		public override Result InitView(object key)
		{
			// InitInfoViewer binds the key to the component by the name it is registered under
			// here.
			CompList.Add(NewComponent("Welririx.Inventory.StockArea"), "StockArea");
			return InitInfoViewer(key, "StockArea") + OpenWindow(PageUrl, 600, 300);
		}
	}
}
