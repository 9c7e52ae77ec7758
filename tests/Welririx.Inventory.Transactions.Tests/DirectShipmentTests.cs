using System.Collections.Generic;
using System.Linq;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.Inventory.Transactions.Tests
{
	/// <summary>The direct shipment jobs from the menu: TransactionsApplet "DIR" (3 of P-100 at 4.00 to work order 5: transaction 2) and "RFD" of it.</summary>
	public class DirectShipmentTests : MenuTests
	{
		public DirectShipmentTests()
		{
			string dir = Open("DIR");
			ViewResult saved = Request().Run(dir, "PreSaveDirectShipment", new Dictionary<string, object> { { "ebStockArea", "MAIN" }, { "ebPartNumber", "P-100" },
				{ "ebQuantity", "3" }, { "ebUnitCost", "4.00" }, { "ebWorkOrderNumber", "5" }, { "ebGroupProjectNumber", "" }, { "ebServiceNumber", "" },
				{ "ebRequisition", "" }, { "ebRequisitionLineItem", "" }, { "ebVendor", "" }, { "ebVendorCatalog", "" }, { "ebPurchaseOrder", "" },
				{ "ebPOLineItem", "" }, { "ebPODelivery", "" }, { "ebPackingSlipNumber", "" }, { "ebDate", "" } }, "btnSave");
			Assert.True(saved.Result.IsSuccess, saved.Result.Description);
			AssertShown(dir, "PostAddTransaction.aspx");
		}

		[Fact]
		public void DirectShipmentIsReceivedAndIssuedToTheWorkOrderAtOnce()
		{
			Assert.Equal("DIR 3.0 3.0 4 5 2", Scalar("SELECT TRNTYPE || ' ' || TRNQTY || ' ' || NUMRECVD || ' ' || UNITCST || ' ' || WONO || ' ' || STKAREAKEY FROM INVENTORY.PRTTRNV WHERE TRNNO = 2"));
			Assert.Equal(1L, Scalar("SELECT COUNT(*) FROM INVENTORY.PRTTRNV WHERE TRNNO > 1"));
			Assert.Equal(10.0, Scalar("SELECT QTYONHAND FROM INVENTORY.PRTSTK WHERE STKKEY = 2"));
			Assert.Equal(3.0, Scalar("SELECT QTYUSED FROM INVENTORY.MATCOST WHERE TRNNO = 2"));
		}
	}
}
