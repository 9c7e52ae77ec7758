using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.Search;
using Welririx.Inventory.Interfaces;


namespace Welririx.Inventory.Transactions
{
	/// <summary>
	/// Applet used to look up Direct Shipment transactions that have not been fully returned to the vendor
	/// </summary>
	public class DirectShipmentLookupApplet : Welririx.Search.SearchApplet
	{
		// member to hold Stock Area
		private string m_sStockArea = "";
		// member to hold Part Number
		private string m_sPartNumber = "";
		#region Ctor,Dispose
		/// <summary>
		/// Ctor.
		/// </summary>
		public DirectShipmentLookupApplet() : base()
		{
		}

		#endregion //Ctor,Dispose

		#region Properties - Public
		/// <summary>
		/// URL of page for Direct Shipment
		/// </summary>
		protected override string PageUrl
		{	
			get	
			{
				// The control path is relative to PagePath.
				return this.PagePath + "/DirectShipmentLookup.ascx"; 
			}
		}

		#endregion //Properties - Public

		#region StateFunctions

		/// <summary>
		/// Save State Variables
		/// </summary>
		protected override void SaveStateSettings()
		{
			// The same two keys must be used in RetrieveStateSettings and CleanUpStateSettings, or
			// a value is lost or left behind.
			base.SaveStateSettings();
			// save state variables
			this.SaveStateValue("m_sStockArea", this.m_sStockArea);
			this.SaveStateValue("m_sPartNumber", this.m_sPartNumber);
		}
		/// <summary>
		/// Retrieve State Variables
		/// </summary>
		protected override Result RetrieveStateSettings()
		{
			// InitialLoad reads Length on both fields, so the stored values must be non-null
			// strings.
			m_sStockArea = (string)this.GetStateValue("m_sStockArea");
			m_sPartNumber = (string)this.GetStateValue("m_sPartNumber");
			return base.RetrieveStateSettings();
		}
		
		/// <summary>
		/// Clean up State Variables
		/// </summary>
		protected override void CleanUpStateSettings()
		{			
			base.CleanUpStateSettings();
			this.ClearStateValue("m_sStockArea");
			this.ClearStateValue("m_sPartNumber");
		}
		#endregion

		#region Init
		/// <summary>
		/// Init for applet.
		/// </summary>
		public override Result InitView()
		{
			// Leaves both filters as they are, which is empty unless they were set earlier, so no
			// search box is prefilled.
			return base.InitView(true,false,PageUrl);
		}

		/// <summary>
		/// Init for applet.
		/// </summary>
		/// <param name="sStockArea">Stock Area</param>
		/// <param name="sPartNumber">Part Number</param>
		public Result InitView(string sStockArea, string sPartNumber)
		{
			Result res = Result.Success;
			// The filters are stored before base.InitView so that InitialLoad can prefill the
			// search boxes with them.
			m_sStockArea = sStockArea;
			m_sPartNumber = sPartNumber;
			res = base.InitView(true,false,PageUrl);
			return res;
		}

		/// <summary>
		/// Loads the initial values on the page.
		/// </summary>
		protected override Result InitialLoad()
		{
			Result res = Result.Success;

			// An empty filter means no prefill. The null check allows the box to be missing from
			// the page.
			if (m_sStockArea.Length > 0)
			{
				EditBox ebStockArea = (EditBox) this.FindControl("SearchEdit_ebStockArea");
				if (ebStockArea != null)
				{
					ebStockArea.Text = m_sStockArea;
				}
			}
			
			if(m_sPartNumber.Length > 0)
			{	
				EditBox ebPartNumber = (EditBox) this.FindControl("SearchEdit_ebPartNumber");
				if (ebPartNumber != null)
				{
					ebPartNumber.Text = m_sPartNumber;
				}
			}

			return base.InitialLoad ();
		}
		#endregion //Init

		#region GridFunctionality

		/// <summary>
		/// Perform the search using the specified where conditions.
		/// </summary>
		/// <param name="wheres">Additional conditions to add to the search.</param>
		/// <returns>Result of the search</returns>
		protected override Result PerformSearch(DBOperativeCollection wheres, bool substitute)
		{
			Result res = Result.Success;
			
			// The search has two steps. First it loads return-to-vendor transactions matching the
			// entered filters and finds direct shipments whose returns equal the shipped quantity.
			// Then it runs the DIR transaction search with those shipments excluded.
			IReturnToVendorTransactionCollection vtCollection = (IReturnToVendorTransactionCollection) this.NewComponent("Welririx.Inventory.ReturnToVendorTransactionCollection");
			ArrayList fullyReturnedList = new ArrayList();
			DBOperativeCollection wheresreturnVT = new DBOperativeCollection();
						
			try
			{
				// Get the Values enteres in the edit boxes
				string sStockArea = this.GetControlValueContaining("SearchEdit_ebStockArea").ToString();
				string sPartNumber = this.GetControlValueContaining("SearchEdit_ebPartNumber").ToString();

				// Now See if their are any search criteria present.
				if (sStockArea.Length > 0)		
				{
					// So they entered an stock area.
					IDOperative id = new IDOperativeByCommonID("Inventory","ReturnToVendorTransaction.StockArea.StockArea",ComparisonOperator.EqualsTo,sStockArea);
					// With no filters entered, the collection is loaded with no conditions, so
					// every return-to-vendor transaction is considered.
					wheresreturnVT.Add(id);
				}
				
				// Now See if their are any search criteria present.
				if (sPartNumber.Length > 0)		// So they entered an part no.
				{
					IDOperative id = new IDOperativeByCommonID("Inventory","ReturnToVendorTransaction.Part.PartNumber",ComparisonOperator.EqualsTo,sPartNumber);
					wheresreturnVT.Add(id);
				}
				//load the values from VTCollection
				res = vtCollection.Load(wheresreturnVT);
				int iNumItems = vtCollection.Count;
				//See if there are any returns and if the return quantity is equal to the direct shipment quantity
				if((res.IsSuccess) && (iNumItems>0))
				{
					// Running total of the returned quantity, keyed by direct shipment transaction
					// number.
					IDictionary<int, double> returnedQtyList = new Dictionary<int, double>();
					double returnQty;
					foreach(IReturnToVendorTransaction VT in vtCollection)
					{
						// returnQty stays 0 on a shipment's first return, so only the
						// single-return check can match there. Example: for a shipment of 10 with
						// returns of 4 then 6, the totals are 0 and then 10, so the second return
						// marks it. Only an exact match counts; a total that passes the shipment
						// quantity without equalling it is not excluded.
						returnQty = 0;
						if(returnedQtyList.ContainsKey(VT.DirectShipmentTransactionNumber.TransactionNumber))
						{
							returnQty = VT.NumberReturned + returnedQtyList[VT.DirectShipmentTransactionNumber.TransactionNumber];
							returnedQtyList[VT.DirectShipmentTransactionNumber.TransactionNumber] = returnQty;
						}
						else
						{
							returnedQtyList[VT.DirectShipmentTransactionNumber.TransactionNumber] = VT.NumberReturned;
						}

						if((VT.NumberReturned == VT.DirectShipmentTransactionNumber.Quantity) ||
							(returnQty == VT.DirectShipmentTransactionNumber.Quantity))
						//add the shipment both is return to vendor'ed
						{
							fullyReturnedList.Add(VT.DirectShipmentTransactionNumber.TransactionNumber);
						}
					}
				}
				 					
				//keep the caller's conditions, if any
				wheres = wheres ?? new DBOperativeCollection();
				// query for  direct shipment transactions
				wheres.Add(new IDOperativeByCommonID("Inventory","TransactionListing.TransactionType",ComparisonOperator.EqualsTo,"DIR"));
				// Exclude shipments that were fully returned to the vendor
				if(fullyReturnedList.Count > 0)
					wheres.Add(new IDOperativeByCommonID("Inventory","TransactionListing.TransactionNumber",ComparisonOperator.NotIn,fullyReturnedList));
				// The exclusion is skipped when no shipment matched or the returns failed to load.
				// The caller's collection gets the filters appended in place, false is always
				// passed for substitute, and += keeps an earlier load failure in res.
				res += base.PerformSearch(wheres,false);
			}
			catch(System.Exception ex)
			{
				// The error is shown in a box, and res keeps whatever value it had before the
				// exception, which may be Success.
				this.OpenErrorBox(ex);
			}
			return res;
		}
		#endregion //GridFunctionality

		#region PartNo

		/// <summary>
		/// Opens the part popup applet.
		/// </summary>
		public Result OpenPartPopup()
		{
			string sPartNumber = this.GetControlValueContaining("SearchEdit_ebPartNumber").ToString();
			// The current box text is passed as the popup's initial value. PartPopupClosed
			// receives the choice.
			return this.CallChildApplet("Welririx.Inventory.Setup.PartPopupApplet",new EventDelegate(this.PartPopupClosed),sPartNumber);
		}

		/// <summary>
		/// Code to be performed when the part search box is closed.
		/// </summary>
		/// <param name="info">Return object.</param>
		public Result PartPopupClosed(params object[] info)
		{
			Result res = Result.Success;
			// A bool in info[0] is treated as no selection, so the box is left unchanged.
			if(info != null && info.Length > 0 && !(info[0] is bool))
			{
				// Save the value returned from the search box.
				string value = info[0].ToString();
				// Put the found value on the screen.
				res = this.SetControlValue("SearchEdit_ebPartNumber",value);
			}
			return res;
		}
		#endregion //PartNo

		#region Stock Area
		/// <summary>
		/// Opens the stock area popup applet.
		/// </summary>
		public Result OpenStockAreaPopup()
		{
			string sStockArea = this.GetControlValueContaining("SearchEdit_ebStockArea").ToString();
			// An extra true argument is passed before the current stock area text.
			return this.CallChildApplet("Welririx.Inventory.Setup.StockAreaPopupApplet",new EventDelegate(this.StockAreaPopupClosed),true,sStockArea);
		}

		/// <summary>
		/// Code to be performed when the stock area search box is closed.
		/// </summary>
		/// <param name="info">Return object.</param>
		public Result StockAreaPopupClosed(params object[] info)
		{
			Result res = Result.Success;
			if(info != null && info.Length > 0 && !(info[0] is bool))
			{
				// Save the value returned from the search box.
				string value = info[0].ToString();
				// Put the found value on the screen.
				res = this.SetControlValue(this.VContext.SourceID,value);
			}
			return res;
		}
		#endregion
	}
}
