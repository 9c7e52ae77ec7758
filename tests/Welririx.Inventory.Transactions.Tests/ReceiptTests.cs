/*
 * Saves receipts through the transactions applet opened from the menu and checks what reaches the
 * database: stock quantity and average cost, the transaction row, and a purchase order delivery's
 * received count. Save builds the page's posted fields and lets each test override some of them.
 * The theory checks that every rejected input leaves no transaction behind. The popup tests follow
 * a vendor or vendor catalog choice back into the receipt page. The constructor runs after
 * MenuTests has built the database and adds the vendor and purchase order data.
 */
using System.Collections.Generic;
using System.Linq;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.Inventory.Transactions.Tests
{
	/// <summary>The receipt job from the menu: TransactionsApplet "REC" over the real web/ views; vendor ACME, its purchase order 3 with
	/// line 1 (P-100, delivery 1) and line 2 (P-200, delivery 2).</summary>
	public class ReceiptTests : MenuTests
	{
		public ReceiptTests()
		{
			TestDatabase.Sql("INSERT INTO VENDOR (VNDKEY, VNDCODE) VALUES (2, 'ACME'); INSERT INTO PO (POKEY, VNDKEY) VALUES (3, 2);"
				+ "INSERT INTO POLN (POLNKEY, POKEY, POLINENO, PRTKEY, ITEMTYPE, QTYORD) VALUES (2, 3, 1, 2, 1, 10), (3, 3, 2, 3, 1, 5);"
				+ "INSERT INTO PODLV (PODLVKEY, POKEY, POLNKEY, DLVNO, QTY, DLVSTATUS) VALUES (2, 3, 2, 1, 10, 'A'), (3, 3, 3, 2, 5, 'A');");
		}

		/// <summary>Opens the receipt page from the menu's link and saves 4 of P-100 at MAIN/A1 for 4.00 with these fields ("ebX=value;..."), as Save posts them.</summary>
		ViewResult Save(out string receipt, string fields = "")
		{
			receipt = Open("REC");
			Dictionary<string, object> posted = new Dictionary<string, object> { { "ebStockArea", "MAIN" }, { "ebLocationName", "A1" }, { "ebPartNumber", "P-100" },
				{ "ebQuantity", "4" }, { "ebUnitCost", "4.00" }, { "ebVendor", "" }, { "ebVendorCatalog", "" }, { "ebPurchaseOrder", "" }, { "ebPOLineItem", "" },
				{ "ebPODelivery", "" }, { "ebPackingSlipNumber", "" }, { "ebDate", "" } };
			// Each name=value pair replaces the default for that field, so ebUnitCost=-1 posts -1
			// instead of 4.00.
			foreach (string field in fields.Split(new[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries))
			{
				posted[field.Split('=')[0]] = field.Split('=')[1];
			}
			return Request().Run(receipt, "PreSaveReceipt", posted, "btnSave");
		}

		[Fact]
		public void ReceiptAddsToStockAndAveragesItsCost()
		{
			string receipt;
			ViewResult saved = Save(out receipt);
			Assert.True(saved.Result.IsSuccess, saved.Result.Description);
			// Average cost weights old and new stock: (10 x 2.50 + 4 x 4.00) / 14 = 41 / 14, shown
			// as 2.9286. The last received cost is the 4.00 just paid.
			Assert.Equal("14.0 2.9286 4", Scalar("SELECT QTYONHAND || ' ' || AVGCOST || ' ' || LSTRECDCST FROM INVENTORY.PRTSTK WHERE STKKEY = 2"));
			// The receipt is expected as transaction 2, on stock key 2 and part key 2.
			Assert.Equal("REC 4.0 4.0 4 2 2", Scalar("SELECT TRNTYPE || ' ' || TRNQTY || ' ' || NUMRECVD || ' ' || UNITCST || ' ' || STKKEY || ' ' || PRTKEY FROM INVENTORY.PRTTRNV WHERE TRNNO = 2"));
			AssertShown(receipt, "PostAddTransaction.aspx");
		}

		[Fact]
		public void ReceiptAgainstAPurchaseOrderDeliveryCountsItOnTheDelivery()
		{
			string receipt;
			ViewResult saved = Save(out receipt, "ebVendor=ACME;ebPurchaseOrder=3;ebPOLineItem=1;ebPODelivery=1");
			Assert.True(saved.Result.IsSuccess, saved.Result.Description);
			Assert.Equal(4.0, Scalar("SELECT QTYRECVD FROM INVENTORY.PODLV WHERE PODLVKEY = 2"));
			Assert.Equal("2 3 2 2", Scalar("SELECT VNDKEY || ' ' || POKEY || ' ' || POLNKEY || ' ' || PODLVKEY FROM INVENTORY.PRTTRNV WHERE TRNNO = 2"));
		}

		[Theory]
		[InlineData("ebPurchaseOrder=3;ebPOLineItem=1", "Give the purchase order, its line item and its delivery.")]
		[InlineData("ebPurchaseOrder=3;ebPOLineItem=1;ebPODelivery=2", "The delivery does not belong to the purchase order line item.")]
		[InlineData("ebPurchaseOrder=3;ebPOLineItem=2;ebPODelivery=2", "The part of the purchase order line item is not the part received.")]
		[InlineData("ebUnitCost=-1", "The unit cost may not be negative.")]
		[InlineData("ebVendor=ACME;ebVendorCatalog=X-1", "The vendor catalog entry does not exist.")]
		[InlineData("ebPackingSlipNumber=PS-1", "A vendor is required.")]
		public void InvalidReceiptIsRefusedWithItsMessage(string fields, string message)
		{
			string receipt;
			ViewResult saved = Save(out receipt, fields);
			// A refusal may come as a message box or as a field validation message, so both kinds
			// are searched.
			Assert.Contains(message, saved.Commands.OfType<CmdShowMessageBox>().Select(c => c.Message).Concat(saved.Commands.OfType<CmdSetValidationMsg>().Select(c => c.Message)));
			// No transaction numbered above 1 means the refused save wrote nothing.
			Assert.Equal(0L, Scalar("SELECT COUNT(*) FROM INVENTORY.PRTTRNV WHERE TRNNO > 1"));
		}

		[Fact]
		public void VendorPopupFillsTheVendorOfTheReceipt()
		{
			string receipt = Open("REC");
			string popup = Request().Run(receipt, "OnVendorPopup", new Dictionary<string, object> { { "ebVendor", "" } }, "ebVendor").AppletId;
			GridState grid = (GridState)Request().Show(popup).Controls["gdSearch"];
			// The vendor grid is keyed by vendor code.
			grid.Post(new object[] { "ACME" }, new Dictionary<object, Dictionary<string, object>>());
			Request().Run(popup, "SelectRow", new Dictionary<string, object> { { "gdSearch", grid } }, "gdSearch");
			Assert.Equal("ACME", Request().Show(receipt).Controls["ebVendor"]);
		}

		[Theory]
		[InlineData("REC")]
		[InlineData("DIR")]
		public void PartsReceivedCountTheUnitsOfPurchaseAndTheVendorCatalogsUnitStaysShown(string type)
		{
			// Catalog entry 2 sells P-100 from ACME in BOX units of 3 each.
			TestDatabase.Sql("INSERT INTO PRTUOM (UOMKEY, UOMCODE) VALUES (2, 'BOX'); INSERT INTO PRTVNDCAT (VNDCATKEY, VNDKEY, PRTKEY, VNDPRTNO, UOPKEY, QTYPERUOP) VALUES (2, 2, 2, 'V-1', 2, 3);");
			string receipt = Open(type);
			Dictionary<string, object> quantity = new Dictionary<string, object> { { "ebQuantity", "4" } };
			Request().Run(receipt, "CalculateTotalCost", quantity, "ebQuantity");
			// Without a catalog entry, parts received equal the quantity entered, 4.
			Assert.Equal(4.0, Request().Show(receipt).Controls["ebPartsReceived"]);

			string popup = Request().Run(receipt, "OnVendorCatalogPopup", new Dictionary<string, object> { { "ebVendor", "ACME" }, { "ebVendorCatalog", "" } }, "ebVendorCatalog").AppletId;
			GridState grid = (GridState)Request().Show(popup).Controls["gdSearch"];
			grid.Post(new object[] { 2 }, new Dictionary<object, Dictionary<string, object>>());
			Request().Run(popup, "SelectRow", new Dictionary<string, object> { { "gdSearch", grid } }, "gdSearch");
			// The quantity per unit of purchase that the popup filled in is posted again, as the
			// page would post it, so the count becomes 4 x 3 = 12.
			quantity["ebQtyPerUOP"] = Request().Show(receipt).Controls["ebQtyPerUOP"];
			Request().Run(receipt, "CalculateTotalCost", quantity, "ebQuantity");
			ViewResult shown = Request().Show(receipt);
			Assert.Equal("12 BOX", shown.Controls["ebPartsReceived"] + " " + shown.Controls["ebUnitOfPurchase"]);
		}
	}
}
