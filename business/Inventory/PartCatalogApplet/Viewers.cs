using Welririx.Core;
using Welririx.UI.Web;

namespace Welririx.Inventory.PartCatalogApplet
{
	/// <summary>Viewer of a part catalog record by its key (web/Inventory/PartCatalogApplet/CatalogInfoViewerApplet.aspx).</summary>
	public class CatalogInfoViewerApplet : InfoViewerApplet
	{
		public override Result InitView(object key)
		{
			// InitInfoViewer binds the key to the component by the name it is registered under
			// here.
			CompList.Add(NewComponent("Welririx.Inventory.PartCatalog"), "PartCatalog");
			return InitInfoViewer(key, "PartCatalog") + OpenWindow(PageUrl, 600, 300);
		}
	}
}
