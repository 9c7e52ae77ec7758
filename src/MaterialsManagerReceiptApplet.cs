using System;
using System.Data;
using System.Data.SqlClient;
using Welririx.UI.Web;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Controls;
using static Welririx.UI.Web.Controls.GridState;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Core.AccessControl;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Welririx.Resources;
using Welririx.Inventory;
using Welririx.Inventory.MaterialsManagement;




namespace Welririx.Inventory.Transactions
{
	/// <summary>
	/// A custom applet for allowing users to search for and post
	/// receipts and work-in-progress receipts.
	/// </summary>
	public class MaterialsManagerReceiptApplet : TransactionsApplet
	{
		/// <summary>
		/// Component id under which SetDefaultValues registers the receipt business object;
		/// InitialLoad and MaterialsManagerSaveReceipt fetch the same instance back with
		/// CompList.GetByID, so the id must match in all three places.
		/// </summary>
		const string m_BO_Receipt = "ReceiptTransaction";
		/// <summary>
		/// Namespace of this applet, prefixed to child applet class names so the popups are
		/// resolved from the same namespace.
		/// </summary>
		static readonly string m_ThisNamespace = typeof(MaterialsManagerReceiptApplet).Namespace;

		#region protected_member_variables

        /// <summary>
        /// Grid rows passed to InitView; only read when m_IsReplenishment is true, where each row
        /// supplies a requisition number, line item, part number and description.
        /// </summary>
        protected GridRowCollection m_SelectedRows;
        /// <summary>
        /// Stock area code; InitialLoad copies it into the receipt header's stock area and the
        /// replenishment save path filters stock information by it.
        /// </summary>
        protected string m_StockAreaID;
        /// <summary>
        /// Selects between the replenishment page with purchase-order backed rows and the plain
        /// stock receipt page; it also switches which branch of the save logic and of the row-edit
        /// vendor check runs.
        /// </summary>
        protected bool m_IsReplenishment;
        /// <summary>
        /// One entry per posted receipt, each an ArrayList of transaction number, part number and
        /// quantity in that order; filled during save and read by InitialLoad on the finish page.
        /// </summary>
        ArrayList m_Transactions = null;
        /// <summary>
        /// Serial and lot numbers keyed by part number, each value an object[,] returned by a
        /// tracking popup; null until the first popup returns, and reset to null when a save fails
        /// so the numbers must be entered again.
        /// </summary>
        Hashtable m_htTrackedParts;
        /// <summary>
        /// Id of the applet that opened this one; DefaultCloseRule uses it to return to that
        /// parent.
        /// </summary>
        protected string m_ParentId;
        /// <summary>
        /// Stock information keys for the non-replenishment grid; each key that loads with data
        /// becomes one grid row.
        /// </summary>
        protected List<int> _stockItems;

        /// <summary>
		/// Receipts applet must keep a list of which part numbers have
		/// been serial tracked for purposes of popups.
		/// </summary>
        private Dictionary<int, PartInfo> LotStockParts = new Dictionary<int, PartInfo>();

		#endregion

		protected override String PageUrl
		{
			// Page for the plain receipt view; for replenishment InitView opens
			// ReceiptReplenishment.aspx instead.
			get { return (PagePath + "/MaterialsManager/Receipt.aspx"); }
		}


		/// <summary>
		/// This method is used to specified what componentList objects
		/// are required for this applet.  By overriding this method and
		/// adding our required objects we guarantee that the componentlist
		/// will be populated with the required resources.
		/// </summary>
		/// <returns>Result containing the success or failure of the opreation</returns>
		protected override Result SetDefaultValues()
		{
			Result res = Result.Success;
			res += base.SetDefaultValues();

			// Registers the receipt component so the component list creates it; its values act as
			// the header that every per-row transaction copies at save time.
			CompList.Add("Welririx.Inventory.ReceiptTransaction", m_BO_Receipt);
			return res;
		}

		/// <summary>
		/// This function is used to save applet specific state elements
		/// </summary>
		protected override void SaveStateSettings()
		{
			// Every key written here must be read back under the same name in
			// RetrieveStateSettings and cleared in CleanUpStateSettings, so adding a field means
			// changing all three methods.
			SaveStateValue("mSelectedRows", m_SelectedRows);
			SaveStateValue("mStockAreaID", m_StockAreaID);
			SaveStateValue("mIsReplenishment", m_IsReplenishment);
			SaveStateValue("mTransactions", m_Transactions);
			SaveStateValue("SV_TrackedParts", m_htTrackedParts);
			SaveStateValue("mParentId", m_ParentId);
            SaveStateValue("stockItems", _stockItems);
            SaveStateValue("LotStockParts", LotStockParts);
			base.SaveStateSettings();
		}

		/// <summary>
		/// This function is used to retrieve the applet specific state elements
		/// </summary>
		/// <returns>A Result type indicating the result of the operation</returns>
		protected override Result RetrieveStateSettings()
		{
			// Restores the values SaveStateSettings stored, including the popup queue and the
			// collected tracked numbers, so they carry over between popup round trips.
			m_SelectedRows = (GridRowCollection)GetStateValue("mSelectedRows");
			m_StockAreaID = (string)GetStateValue("mStockAreaID");
			m_IsReplenishment = (bool)GetStateValue("mIsReplenishment");
			m_Transactions = (ArrayList)GetStateValue("mTransactions");
			m_htTrackedParts = (Hashtable)GetStateValue("SV_TrackedParts");
			m_ParentId = (string)GetStateValue("mParentId");
            _stockItems = (List<int>)GetStateValue("stockItems");
            LotStockParts = GetStateValue<Dictionary<int, PartInfo>>("LotStockParts");
		    return base.RetrieveStateSettings();

		}

		/// <summary>
		/// This function is used to clean up applet specific state elements
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
			ClearStateValue("mStockAreaID");
			ClearStateValue("mSelectedRows");
			ClearStateValue("mIsReplenishment");
			ClearStateValue("mTransactions");
			ClearStateValue("SV_TrackedParts");
			ClearStateValue("mParentId");
            ClearStateValue("stockItems");
            ClearStateValue("LotStockParts");
        }

		/// <summary>
		/// This function is called prior to opening the modal window of an applet to
		/// setup the input parameters that the applet requires.
		/// </summary>
		/// <param name="selectedRows">A gridstate rows collection type that will drive the processing of the applet</param>
		/// <param name="sStockAreaID">Stockarea of the selected rows</param>
		/// <returns>A Result type indiciating the result of the operation</returns>
		public Result InitView(GridRowCollection selectedRows, string sStockAreaID, bool bIsReplenishment, String ParentId)
		{
		    // Stores the parent id before delegating so DefaultCloseRule can later close back to
		    // the calling applet.
		    m_ParentId = ParentId;
			return InitView(selectedRows, sStockAreaID, bIsReplenishment);
		}

        public Result InitView(GridRowCollection selectedRows, string sStockAreaID, bool bIsReplenishment)
		{
			Result res = Result.Success;

		    // Replenishment opens a different page with its own grid layout; InitialLoad builds
		    // the matching columns from m_IsReplenishment.
		    if (bIsReplenishment)
		    {
                res += OpenModalWindow(PagePath + "/MaterialsManager/ReceiptReplenishment.aspx", 1000, 636, LoadLocalString("WindowTitle"));
		    }
            else
            {
                res += OpenModalWindow(PageUrl, 1000, 636, LoadLocalString("WindowTitle"));
            }

			// InitialLoad reads these three values when the opened page loads.
			m_SelectedRows = selectedRows;
			m_StockAreaID = sStockAreaID;
			m_IsReplenishment = bIsReplenishment;

			return res;
		}

        public Result InitView(List<int> stockItems, string stockAreaName, string ParentId)
        {
            Result res = Result.Success;

            m_ParentId = ParentId;
            m_StockAreaID = stockAreaName;
            _stockItems = stockItems;
            // This overload always uses the plain receipt page, so InitialLoad takes the
            // _stockItems branch.
            m_IsReplenishment = false;
            
            res += OpenModalWindow(PageUrl, 1000, 636, LoadLocalString("WindowTitle"));
            
            return res;
        }
	    
	    /// <summary>
        /// This function is called when the applet is launched.  It is used to
        /// setup default values for the applet controls and make sure any required
        /// fields are set.
		/// </summary>
		/// <returns>A Result object indicating the success or failure of the operation</returns>
		protected override Result InitialLoad()
		{
			Result res = Result.Success;
			res += base.InitialLoad();

			TextTemplate labelTemplate;
			Label lblSub;
			int offset;

            IReceiptTransaction trans;
			EditBox ebSampleEditBox;
			Grid gSample;
			DataTable dtEntries;
			ArrayList info;
			GroupBox gb;
			Label lblCount;
			int nCount;

			// Two pages share this applet: after a successful save the view is
			// FinishTransaction.aspx, which only lists the posted receipts; any other view is the
			// entry grid.
			if (Page.ViewPage.Contains("FinishTransaction"))
			{
				gb = (GroupBox)FindControl ("gbList");
                lblCount = (Label)FindControl("lblCount");
                lblCount.Text = m_Transactions.Count.ToString();
				
				if (m_Transactions != null && gb != null)
				{
					// Vertical position in pixels for the next receipt line, also used to make
					// control ids unique. For example, starting at 35, a receipt without tracked
					// parts leaves the next line at 80, while one with tracked parts moves to 55
					// inside DisplayTrackedParts and then to 100.
					offset = 35;
					string template = "";
					for (nCount=0; nCount<m_Transactions.Count; nCount++)
					{
						info = (ArrayList)m_Transactions[nCount];
						
						// add new instance of text template
						labelTemplate = new TextTemplate();
						labelTemplate.ID = "tt"+(offset);

						// info holds transaction number, part number and quantity as added in
						// MaterialsManagerSaveReceipt; '{0}' is passed through unchanged so the
						// template keeps a slot for the transaction-number label added below.
						res+= LoadLocalString(ref template, "ReceiptTransaction", new string[] {"{0}", info[2].ToString(), info[1].ToString()});
						labelTemplate.Template =  template;
						labelTemplate.Style.Add("POSITION", "absolute");
						labelTemplate.Style.Add("LEFT", "20px");
						labelTemplate.AllowInternalLineBreak = false;
						string topValue = offset + "px";
						labelTemplate.Style.Add("TOP", topValue);
                        labelTemplate.Width = 600;

						lblSub = new Label();
						lblSub.ID = "lbl"+(offset);
						lblSub.Text = info[0].ToString();
						// Clicking the label raises OpenReceiptInfoviewer, which reads this
						// label's text as the transaction number.
						lblSub.InfoViewer = "OpenReceiptInfoviewer";
						labelTemplate.Labels.Add(lblSub);

						gb.Controls.Add(labelTemplate);

						// Tracked numbers are shown only for parts whose serial or lot numbers
						// were collected by a popup during this save.
						if (m_htTrackedParts != null)
							DisplayTrackedParts(info[1].ToString(), ref offset);

						offset += 45;

					}

				}
			}
		
			else //this applet
			{
				// The registered receipt component holds the header entered on the page; its stock
				// area is set from the InitView value.
				trans = (IReceiptTransaction)this.CompList.GetByID(m_BO_Receipt);
			
				trans.StockArea.StockArea = m_StockAreaID;

				ebSampleEditBox = (EditBox)FindControl("ebDate");
			
				if (ebSampleEditBox != null)
					ebSampleEditBox.Value = Welririx.Core.ServerApplication.GetDateNow();

				gSample = (Grid)FindControl("gReceipt");
				
				dtEntries = new DataTable();

                // Row keys written to gcKey start at 1; OnRowEdit uses gcKey to address the row it
                // updates.
                nCount = 1;

				IPartCatalog partInfo = (IPartCatalog)NewComponent("Welririx.Inventory.PartCatalog");

			    if (m_IsReplenishment)
			    {
                    ILineItemSingle lineItem = (ILineItemSingle)NewComponent("Welririx.Inventory.MaterialsManagement.LineItemSingle");

                    IPurchaseOrderRequestCollection poReqCol = (IPurchaseOrderRequestCollection)NewComponent("Welririx.Inventory.MaterialsManagement.PurchaseOrderRequestCollection");

                    IPurchaseOrderRequest poRequest = (IPurchaseOrderRequest)NewComponent("Welririx.Inventory.MaterialsManagement.PurchaseOrderRequest");

                    // Replenishment rows carry purchase order, requisition, pack slip and vendor
                    // columns that MaterialsManagerSaveReceipt reads back by these names.
                    dtEntries.Columns.Add("gcPONum", typeof(int));
                    dtEntries.Columns.Add("gcPOLineNum", typeof(int));
                    dtEntries.Columns.Add("gcDeliveryNum", typeof(int));
                    dtEntries.Columns.Add("gcPartNumber", typeof(string));
                    dtEntries.Columns.Add("gcDescription", typeof(string));
                    dtEntries.Columns.Add("gcReceiptQty", typeof(double));
                    dtEntries.Columns.Add("gcUnitOfPurchase", typeof(string));
                    dtEntries.Columns.Add("gcReceivedQty", typeof(double));
                    dtEntries.Columns.Add("gcScheduledQty", typeof(double));
                    dtEntries.Columns.Add("gcUnitCost", typeof(double));
                    dtEntries.Columns.Add("gcTotalCost", typeof(double));
                    dtEntries.Columns.Add("gcRequisitionNum", typeof(int));
                    dtEntries.Columns.Add("gcLineItemNum", typeof(int));
                    dtEntries.Columns.Add("gcKey", typeof(int));
                    dtEntries.Columns.Add("gcLocation", typeof(string));
                    dtEntries.Columns.Add("gcUOS", typeof(string));
                    dtEntries.Columns.Add("gcPackSlip", typeof(string));
                    dtEntries.Columns.Add("gcVendor", typeof(string));
			  
                    // Each selected row's requisition and line item are loaded. Only purchase-type
                    // line items produce a grid row, but nCount advances for every selected row,
                    // so gcKey values can have gaps.
                    foreach (GridRow gr in m_SelectedRows)
                    {
                        lineItem.Requisition.RequisitionKey = Converter.CastToInt(gr.Cells["gcRequisitionNum"].Value);
                        lineItem.LineItem = Converter.CastToInt(gr.Cells["gcLineItem"].Value);
                    
                        res += lineItem.LoadByID();

                        if (lineItem.ItemType == RequisitionItemType.Purchase)
                        {
                            res += poReqCol.Clear();
                            poReqCol.RequisitionLine = lineItem.LineItemSingleKey;
                            Result poReqLoad = poReqCol.Load();
                            res += poReqLoad;

                            // When no purchase order request loads, a fresh request is used so the
                            // property chain read below can still be evaluated.
                            if (poReqLoad.IsSuccess && poReqCol.Count > 0)
                                poRequest = poReqCol[0];
                            else
                                poRequest = (IPurchaseOrderRequest)NewComponent("Welririx.Inventory.MaterialsManagement.PurchaseOrderRequest");

                            // Receipt quantity defaults to what is still outstanding, and total
                            // cost to that quantity times the unit cost. For example, quantity 10
                            // with 4 already received and a unit cost of 2.5 gives a receipt
                            // quantity of 6 and a total of 15.
                            dtEntries.Rows.Add(
                                poRequest.PurchaseOrderDelivery.PurchaseOrder.PurchaseOrderKey,
                                poRequest.PurchaseOrderDelivery.PurchaseOrderLineItem.POLineNumber,
                                poRequest.PurchaseOrderDelivery.DeliveryNumber,
                                gr.Cells["gcPartNum"].Value.ToString(),
                                gr.Cells["gcDescription"].Value.ToString(),
                                (lineItem.Quantity - lineItem.QuantityReceived),
                                poRequest.PurchaseOrderDelivery.PurchaseOrderLineItem.UnitOfPurchase.Code,
                                0,
                                lineItem.QuantityReceived,
                                Converter.CastToDouble(poRequest.PurchaseOrderDelivery.PurchaseOrderLineItem.UnitCost),
                                (lineItem.Quantity - lineItem.QuantityReceived) * Converter.CastToDouble(poRequest.PurchaseOrderDelivery.PurchaseOrderLineItem.UnitCost),
                                Converter.CastToInt(gr.Cells["gcRequisitionNum"].Value),
                                Converter.CastToInt(gr.Cells["gcLineItem"].Value),
                                nCount,
                                "",
                                lineItem.Part.StockUnitOfMeasure.Code,
                                "",
                                lineItem.SuggestedVendor.Code);
                        }                
                    
                        nCount++;
                    }
                }
                else
                {
                    dtEntries.Columns.Add("gcPartNumber", typeof(string));
                    dtEntries.Columns.Add("gcDescription", typeof(string));
                    dtEntries.Columns.Add("gcReceiptQty", typeof(double));
                    dtEntries.Columns.Add("gcUnitCost", typeof(double));
                    dtEntries.Columns.Add("gcTotalCost", typeof(double));
                    dtEntries.Columns.Add("gcKey", typeof(int));
                    dtEntries.Columns.Add("gcLocation", typeof(string));
                    dtEntries.Columns.Add("gcUOS", typeof(string));

                    // One stock information component is reused for every key; its values are
                    // copied into the row before the next key overwrites them.
                    var stockInfo = NewComponent<IStockInformation>();

                    foreach (var stockInfoKey in _stockItems)
                    {
                        stockInfo.StockInformationKey = stockInfoKey;
                        Result stockInfoLoad = stockInfo.LoadByKey();
                        res += stockInfoLoad;
                        // Keys that fail to load or find no data are skipped without adding a row,
                        // and nCount only advances for added rows, so these keys stay consecutive.
                        if (stockInfoLoad.IsSuccess && !stockInfoLoad.IsNoDataFound)
                        {
                            // Quantity, unit cost and total start at zero for the user to fill in;
                            // OnRowEdit recalculates the total.
                            dtEntries.Rows.Add(
                                stockInfo.Part.PartNumber,
                                stockInfo.Part.Description,
                                0,
                                0,
                                0,
                                nCount,
                                stockInfo.StockLocation.LocationName,
                                stockInfo.Part.StockUnitOfMeasure.Code);
                            nCount++;
                        }
                    }
                }

			    if (gSample != null) 
					res += gSample.AddData(dtEntries);	
			}		
			
		    return res;
		}

		/// <summary>
		/// This function is called to Save Receipt
		/// </summary>
		/// <returns>Result type</returns>
		public Result MaterialsManagerSaveReceipt()
		{
			Result res = Result.Success;
			// If page validation fails, abort is set before the loop; the first row then breaks
			// out at the else branch below, so nothing is posted and the transaction is rolled
			// back.
			bool abort = !ValidatePageControls();
		    string tmpStr;
            res += ValidateChildApplets();

			IReceiptTransaction trans = (IReceiptTransaction)this.CompList.GetByID(m_BO_Receipt);
            // A single transaction object is reused and cleared for each grid row. It also owns
            // the database transaction named SaveReceipt that wraps all rows, so every receipt
            // commits or rolls back together.
            IReceiptTransaction tempTrans = (IReceiptTransaction)this.NewComponent("Welririx.Inventory.ReceiptTransaction");

			GridState gSample = (GridState)this.GetControlValueContaining("gReceipt");
			string sPartNo,sLocation;
			double dblQty, dblCost;
			int nLocationKey = 0;

			// Cleared on each save so the finish page lists only the receipts from this attempt.
			if (m_Transactions == null)
				m_Transactions = new ArrayList();
			else 
				m_Transactions.Clear();

            IStockInformationCollection stockInfoCollection = (IStockInformationCollection)this.NewComponent("Welririx.Inventory.StockInformationCollection");
		    DBOperativeCollection oOperativeCol = new DBOperativeCollection();
            res += tempTrans.BeginTransaction("SaveReceipt");
            // Each grid row becomes one receipt transaction, copying header fields from trans and
            // row fields from the table.
            foreach (DataRow row in gSample.Data.Table.Rows)
            {
                ArrayList info = new ArrayList();

		        res += tempTrans.Clear();

                sPartNo = row["gcPartNumber"].ToString();
                dblQty = Converter.CastToDouble(row["gcReceiptQty"]);
                dblCost = Converter.CastToDouble(row["gcUnitCost"]);
                sLocation = row["gcLocation"].ToString();

                tempTrans.Quantity = dblQty;
                tempTrans.UnitCost = Decimal.Parse(dblCost.ToString());
                tempTrans.TransactionBy.EmployeeID = CurrentUser.Employee.EmployeeID;
                tempTrans.TransactionDateTime = trans.TransactionDateTime;

                tempTrans.StockArea = trans.StockArea;
                tempTrans.Comments = trans.Comments;
                tempTrans.Part.PartNumber = sPartNo;
				

				// Replenishment rows post against the part's primary location in the stock area
				// and carry purchase order, carrier, container, pack slip and vendor details.
				// Plain receipts instead resolve stock information from the row's location name.
				if (m_IsReplenishment)
				{
					int nLineItemKey = Converter.CastToInt(row["gcLineItemNum"]); //line item
					int nReqKey = Converter.CastToInt(row["gcRequisitionNum"]); //req num

                    oOperativeCol.Clear();

                    // The three filters select the stock information for this part in the current
                    // stock area whose primary location flag is 'Y'; the first match is then
                    // reloaded by key.
                    oOperativeCol.Add(new IDOperativeByCommonID("Inventory", "StockInformation.StockArea.StockArea", ComparisonOperator.Equal, m_StockAreaID));
                    oOperativeCol.Add(new IDOperativeByCommonID("Inventory", "StockInformation.Part.PartNumber", ComparisonOperator.Equal, sPartNo));
                    oOperativeCol.Add(new IDOperativeByCommonID("Inventory", "StockInformation.PrimaryLocation", ComparisonOperator.Equal, 'Y'));

                    res += stockInfoCollection.Load(oOperativeCol);
					// load by key because there is information in stockinfo
					// that we need to know
					if (res.IsSuccess && stockInfoCollection.Count > 0)
                    {
                        nLocationKey = Converter.CastToInt(stockInfoCollection[0].GetProperty("StockInformationKey"));
                        tempTrans.StockInformation.StockInformationKey = nLocationKey;
                        res += tempTrans.StockInformation.LoadByKey();
                    }
					// get purchase order info
					// to post with transaction



                    object oPONum = row["gcPONum"];
                    object oPOLineNum = row["gcPOLineNum"];
                    object oDeliveryNum = row["gcDeliveryNum"];

                    if (oPOLineNum != null && oPONum is int && (int)oPONum > 1)
                    {
                        // ValidatePurchaseOrderInformation reports failure through tmpStr. A
                        // failure shows that text and sets abort, which stops the loop at the next
                        // check and rolls back.
                        if (ValidatePurchaseOrderInformation(ref tempTrans, oPONum, oPOLineNum, oDeliveryNum, out tmpStr))
                        {
                            tempTrans.PurchaseOrder.PurchaseOrderKey = Converter.CastToInt(oPONum);
                            tempTrans.PurchaseOrderItem.POLineNumber = Converter.CastToInt(oPOLineNum);
                            tempTrans.PurchaseOrderDelivery.DeliveryNumber = Converter.CastToInt(oDeliveryNum);
                        }
                        else
                        {
                            abort = true;
                            res += OpenMessageBox(tmpStr);
                        }
                    }

					// Header values from the page are copied first; non-blank pack slip and vendor
					// cells on the row then override them for that row.
					tempTrans.Carrier = trans.Carrier;
					tempTrans.Container = trans.Container;

					tempTrans.PackSlipNumber = trans.PackSlipNumber; 
					tempTrans.Vendor.Code = trans.Vendor.Code;

					if (row["gcPackSlip"] != null && !String.IsNullOrWhiteSpace(row["gcPackSlip"].ToString()))
					    tempTrans.PackSlipNumber = row["gcPackSlip"].ToString();

					if (row["gcVendor"] != null && !String.IsNullOrWhiteSpace(row["gcVendor"].ToString()))
					    tempTrans.Vendor.Code = row["gcVendor"].ToString();

				}
				else
				{
					// Plain receipts carry the header's budget keys.
					tempTrans.SourceBudgetKey = trans.SourceBudgetKey;
					tempTrans.DestinationBudgetKey = trans.DestinationBudgetKey;

					// Each lookup below filters on non-deleted records: the stock area, then the
					// location by name inside that area, then the part, and finally the stock
					// information tying them together. The location and part must be loaded before
					// that last Load.
					tempTrans.StockArea.IsDeleted = (short)0;
					res += tempTrans.StockArea.Load();

					tempTrans.StockInformation.StockArea = tempTrans.StockArea;
					tempTrans.StockInformation.StockLocation.IsDeleted = (short)0;
					tempTrans.StockInformation.StockLocation.StockArea = tempTrans.StockArea;
					tempTrans.StockInformation.StockLocation.LocationName = sLocation;

					res += tempTrans.StockInformation.StockLocation.Load();

					tempTrans.StockInformation.Part.PartNumber = tempTrans.Part.PartNumber;
					tempTrans.StockInformation.Part.IsDeleted = (short)0;
					res += tempTrans.StockInformation.Part.Load();
					
					tempTrans.StockInformation.IsDeleted = (short)0;
					res += tempTrans.StockInformation.Load();
				}

                if (!abort)
                {
                    try
                    {
                        // Numbers collected by the tracking popups are keyed by part number, so
                        // rows sharing a part number receive the same array.
                        if (m_htTrackedParts != null && m_htTrackedParts.ContainsKey(sPartNo))
                        {
                            object[,] oTrackedParts = (object[,])m_htTrackedParts[sPartNo];
                            tempTrans.TrackedParts = oTrackedParts;
                            tempTrans.OverrideSerial = true;
                        }
                        tempTrans.ProcessCollectionsRecursively = true;
                        // Rows with zero quantity post nothing and do not appear on the finish
                        // page.
                        if (tempTrans.Quantity != 0.00)
                        {
                            res += tempTrans.AddReceipt();
                            // res accumulates every earlier result in this method, so any prior
                            // failure also stops the loop here.
                            if (res.IsSuccess == false) 
                            {
                                abort = true;
                                break;	
                            }
                            // Order matters: InitialLoad on the finish page reads index 0 as
                            // transaction number, 1 as part number and 2 as quantity.
                            info.Add(tempTrans.TransactionNumber);
                            info.Add(tempTrans.Part.PartNumber);
                            info.Add(tempTrans.Quantity);
                            m_Transactions.Add(info);
                        }
                    }
                    catch (Exception ex)
                    {
                        OpenErrorBox(ex);
                        abort = true;
                        break;
                    }
                }
                else
                {
                    abort = true;
                    break;
                }
			}

			// Commit happens only once every row has posted; the view then changes to the finish
			// page, which InitialLoad renders from m_Transactions.
			if (res.IsSuccess && !abort) 
			{			
				res += tempTrans.CommitTransaction("SaveReceipt");
				res += SetViewPage(PagePath + "/MaterialsManager/FinishTransaction.aspx");
			}
			else 
			{
				res += tempTrans.RollBackTransaction("SaveReceipt");

                // Specific failure codes are mapped either to localized messages from
                // TransactionsApplet's resources or to the result's own description. res is
                // replaced by the message box result, so the caller no longer sees the original
                // failure.
                if (res.Code == 1254996L)
				{
					string strError = "QuantitiesNotMatch";
					strError = LoadLocalString(strError, typeof(TransactionsApplet));
					res = OpenMessageBox(strError);
				}
				if (res.Code == 1254994L)
				{
					string strError = "TrackedPartsRequired";
					strError = LoadLocalString(strError, typeof(TransactionsApplet));
					res = OpenMessageBox(strError);
				}

				if (res.Code == 1254995L)
				{
					res = OpenMessageBox(res.Description);
				}
                // Dropping the collected numbers after a failure means the next save attempt
                // prompts for them again through MaterialsManagerPreSaveReceipt.
                m_htTrackedParts = null;
			}

			return res;
		}

		/// <summary>
		///  RowEdit Action 
		/// </summary>
		/// <returns>Result type</returns>
		public Result OnRowEdit()
		{
			Result res = Result.Success;
			GridState gInventory = (GridState)this.GetControlValueContaining("gReceipt");
			bool bNoErrors = true;
			// Only the first updated row is validated and recalculated.
			if ( gInventory != null && gInventory.UpdatedRows.Count > 0)
			{
				double dblQtyReceived, dblUnitCost, dblTotalCost;

				dblQtyReceived = Converter.CastToDouble(gInventory.UpdatedRows[0].Cells["gcReceiptQty"].Value);
				dblUnitCost = Converter.CastToDouble(gInventory.UpdatedRows[0].Cells["gcUnitCost"].Value);

				// A negative quantity is reset to 0 in the grid and flagged, and the total is
				// computed from the corrected value.
				if (dblQtyReceived < 0)
				{
					res += SetValidationMessage("gReceipt!gcReceiptQty", LoadLocalString("NegativeRecQty"));
					res += gInventory.SetCellValue(gInventory.UpdatedRows[0].Cells["gcKey"].Value, gInventory.Columns["gcReceiptQty"], 0);
					dblQtyReceived = 0;
					bNoErrors = false;
				}

				if (dblUnitCost < 0)
				{
					res += SetValidationMessage("gReceipt!gcUnitCost", LoadLocalString("NegativeUnitCost"));
					res += gInventory.SetCellValue("_EDITOR_RECORD_", gInventory.Columns["gcUnitCost"], 0);
					dblUnitCost = 0;
					bNoErrors = false;
				}

				// For example, a quantity of 3 at 4.5 each stores a total of 13.5 in the same row,
				// which is found by its gcKey.
				dblTotalCost = dblQtyReceived * dblUnitCost;


				res += gInventory.SetCellValue(gInventory.UpdatedRows[0].Cells["gcKey"].Value, gInventory.Columns["gcTotalCost"], dblTotalCost);

                // In replenishment mode a non-blank vendor code must load; when no vendor is found
                // the cell is flagged and the edits are not accepted.
                if(m_IsReplenishment)
                {
                    string addVendor = gInventory.UpdatedRows[0].Cells["gcVendor"].Value.ToString();
                    if(!String.IsNullOrWhiteSpace(addVendor))
                    {
                        IVendor vendorInfo = NewComponent<IVendor>();
                        vendorInfo.Code = addVendor;
                        res = vendorInfo.LoadByID();
                        if (res.IsNoDataFound)
                        {
                            res = SetValidationMessage("gReceipt!gcVendor", LoadLocalString("InvalidVendor"));
                            bNoErrors = false;
                        }
                    }
                }
                
			}

			// Edits are committed to the grid data only when every check passed.
			if (bNoErrors) 
			{
                res += gInventory.AcceptEdits();
                res += gInventory.SynchronizeDataView("");
                res += gInventory.Refresh(true);
			}

			return res;
		}

		/// <summary>
		/// Event fired from the applet control to retrieve the transaction information
		/// </summary>
		/// <param name="oNum">text box containing the transaction number</param>
		/// <returns>Result type</returns>
		public Result OpenReceiptInfoviewer(object oNum)
		{
			Result res = Result.Success;

			// VContext.SourceID identifies the control that raised the event, which is the
			// transaction-number label built on the finish page.
			string sNum = GetControlValueContaining(VContext.SourceID).ToString();
			if (sNum != null)
				res += CallChildApplet("Welririx.Inventory.Transactions.TransactionInfoViewerApplet", null, sNum);

			return res;
		}


		/// <summary>
		/// launch POLineItemPopup
		/// </summary>
		/// <returns></returns>
		public Result OnPOPopup()
		{
			Result res = Result.Success;

			//will return three parameters
			//1. purchase order key
			//2. line item number
			//3. delivery number
			res = CallChildApplet(m_ThisNamespace + ".POLineItemPopupApplet", 
				new EventDelegate (OnReturnFromPOPopup), null);

			return res;
		}

		/// <summary>
		/// on return from popup
		/// </summary>
		/// <param name="parameters"></param>
		/// <returns></returns>
		public Result OnReturnFromPOPopup(params object[] parameters)
		{
			Result res = Result.Success;

			//first, did we get anything back?
			//count should be 3
			if (parameters != null && (parameters.Length == 3))
			{
				//grab the values sent back
				int nPONumber = Converter.CastToInt(parameters[0]);
				int nLineNumber = Converter.CastToInt(parameters[1]);
				int nDelivery = Converter.CastToInt(parameters[2]);

				//get gridstate
				GridState gridStateTemp = (GridState)this.GetControlValueContaining("gReceipt");

				//update the right row
				res += SetControlValueContaining("gReceipt!gcPONum", nPONumber);
				// The three values go into the gcPONum, gcPOLineNum and gcDeliveryNum cells that
				// MaterialsManagerSaveReceipt later validates and posts; when the popup returns
				// anything other than three parameters, nothing is written.
				res += SetControlValueContaining("gReceipt!gcPOLineNum", nLineNumber);
				res += SetControlValueContaining("gReceipt!gcDeliveryNum", nDelivery);
			}
			return res;
		}
	
		/// <summary>
		///	Used to validate data before calling Save Receipt
		/// This functionality checks if any of the selected items are serialized
		/// or  lot tracked. If  serialized the user will be prompted to enter the SNs
		/// or LNs.
		/// </summary>
		/// <returns>Result type</returns>
		public Result MaterialsManagerPreSaveReceipt()
		{
			Result res = Result.Success;

			GridState gReceiptSelectedRows = (GridState)GetControlValueContaining("gReceipt");

			string strPartNo;
			double dblQty;
			// The queue is rebuilt from scratch on every save attempt, keyed from 1 in grid row
			// order.
			LotStockParts = new Dictionary<int, PartInfo>();
			bool bSerialized = false;
			bool bLotTracked = false;
			int nPartKey = 1;
			int nCounter = 1;

			if(gReceiptSelectedRows != null)
			{
				foreach (DataRow row in gReceiptSelectedRows.Data.Table.Rows)
				{
					strPartNo = row["gcPartNumber"].ToString();
					dblQty = Converter.CastToDouble(row["gcReceiptQty"]);
					IPartCatalog part = (IPartCatalog)NewComponent("Welririx.Inventory.PartCatalog");
					part.IsDeleted = (short)0;
					part.PartNumber = strPartNo;
					// Each row loads its part by number to read its serial and lot flags and its
					// key.
					part.LoadByID();
					bSerialized = part.IsSerialized;
					bLotTracked =  part.IsTrackedByLotNumber;
					nPartKey = part.PartKey;

					if(bSerialized || bLotTracked)
					{
						// Serial only, lot only, or both map to the three LotSerializeStatus
						// values, and untracked parts are not queued. For example, rows for a
						// serialized part, an untracked part and a lot-tracked part give entries 1
						// (SerializeRequired) and 2 (LotTrackRequired).
						if (bSerialized && !bLotTracked)
							LotStockParts.Add(nCounter++, new PartInfo(LotSerializeStatus.SerializeRequired, dblQty, nPartKey));
						else if (!bSerialized && bLotTracked ==  true)
							LotStockParts.Add(nCounter++, new PartInfo(LotSerializeStatus.LotTrackRequired, dblQty, nPartKey));
						else if (bSerialized)
							if (bLotTracked)
								LotStockParts.Add(nCounter++, new PartInfo(LotSerializeStatus.SerializeRequired_and_LotTrackRequired, dblQty, nPartKey));
					}
				}
				// With nothing to collect, the save runs immediately; otherwise the first popup
				// opens and the save runs after the last popup returns.
				if(LotStockParts.Count == 0)
				{
					res += MaterialsManagerSaveReceipt();
				}
				else
				{
					res += OpenLotStockPartPopup(LotStockParts);
				}

			}

			return res;
		}

		/// <summary>
		/// Takes the entry the dictionary enumerates first, removes it, and opens the matching
		/// child applet with its quantity and part key. Each popup returns to
		/// MaterialsManagerReturnFromPreSaveReceipt, which calls this again until the queue is
		/// empty. With an empty dictionary the ERROR default matches no case and nothing opens.
		/// </summary>
		Result  OpenLotStockPartPopup(Dictionary<int, PartInfo> LotStockParts)
		{
			Result res = Result.Success;
			
			PartInfo nParts = new PartInfo(LotSerializeStatus.ERROR, 0.0, 1);
			int indexKey = 0;
			foreach (KeyValuePair<int,PartInfo> kp in LotStockParts)
			{
				indexKey = kp.Key;
				nParts = kp.Value;
				break;
			}
			// Removing the entry before the popup opens means each entry is handled once, and the
			// shrinking count is what ends the chain.
			LotStockParts.Remove(indexKey);
			switch (nParts.PartStatus)
			{
				case LotSerializeStatus.SerializeRequired:
					res += CallChildApplet(m_ThisNamespace + ".SerializedPartApplet",
						new EventDelegate(MaterialsManagerReturnFromPreSaveReceipt),
						nParts.Quantity, nParts.PartKey);
					break;

				case LotSerializeStatus.LotTrackRequired:
					res += CallChildApplet(m_ThisNamespace + ".LotTrackedPartApplet",
						new EventDelegate(MaterialsManagerReturnFromPreSaveReceipt),
						nParts.Quantity, nParts.PartKey );
					break;

				case LotSerializeStatus.SerializeRequired_and_LotTrackRequired:
					res += CallChildApplet(m_ThisNamespace + ".SerializedLotTrackedPartApplet",
						new EventDelegate(MaterialsManagerReturnFromPreSaveReceipt),
						nParts.Quantity, nParts.PartKey );
					break;
			}
			return res;
		}

		/// <summary>
		/// Calls MaterialsManagerSaveReceipt and
		/// puts the executed SP command in the Thd variable:ThdUnhandledCommand 
		/// </summary>
		/// <param name="info">	info[0] - Executed SP string;
		///			info[1] - part number;
		///			info[2] - part key.	</param>
		/// <returns>Result type</returns>
		public Result MaterialsManagerReturnFromPreSaveReceipt(params object[] info)
		{
			Result res = Result.Success;

			if(info != null)
			{
				if (info.Length > 0)
				{
					if (info[0] is string)
					{
						string sThdName = (string) info[0];
						string sPartNumber = (string) info[1];
						int iPartKey = (int) info[2];

						// info[0] names a database session value holding the entered numbers as an
						// object[,]. info[1] is the part number they belong to, so a later popup
						// for the same part replaces the earlier array.
						object oUnhandledCommand = SessionUtils.GetDatabaseSessionValue(VContext.Session, CurrentUser, sThdName);

						if (oUnhandledCommand != null)
						{
							object[,] oTrackedParts = (object[,])oUnhandledCommand;

							if (m_htTrackedParts == null)
							{
								m_htTrackedParts = new Hashtable();
								m_htTrackedParts.Add(sPartNumber,oTrackedParts);
							}
							else
							{
								m_htTrackedParts[sPartNumber] = oTrackedParts;
							}
							
						}
					}

				}
			}
			// This runs whether or not numbers came back, so the chain always advances to the next
			// popup or to the save.
			if (LotStockParts.Count == 0)
			{
				res += MaterialsManagerSaveReceipt();
			}
			else
			{
				res += OpenLotStockPartPopup(LotStockParts);
			}
			return res;
		}
	
		/// <summary>
		/// Method used to count the number of required popups for this bo
		/// </summary>
		/// <param name="gs">grid in question</param>
		/// <param name="sPartColName">id of part column in gs's collection</param>
		/// <param name="iPopupCount">number of popups that will be required by this part</param>
		/// <returns>Result type</returns>
		Result PopupCount(GridState gs, string sPartColName, out int iPopupCount)
		{
			Result res = Result.Success;
			iPopupCount = 0;
			foreach (DataRow row in gs.Data.Table.Rows)
			{
				string sPartNo = row[sPartColName].ToString();
				
				IPartCatalog part = (IPartCatalog)NewComponent("Welririx.Inventory.PartCatalog");
				part.IsDeleted = (short)0;
				part.PartNumber = sPartNo;
				res += part.LoadByID();
				if (res.IsSuccess && !res.IsNoDataFound)
				{	
					if (part.IsSerialized || part.IsTrackedByLotNumber)
						iPopupCount++;
				}
			}
			return res;
		}

		/// <summary>
		///	Display Tracked Part Info
		/// </summary>
		/// <param name="sPartNo">String</param>
		/// <param name="numTop">Integer</param>
		void DisplayTrackedParts(string sPartNo, ref int numTop)
		{
			string SerialNumbers = string.Empty;
			string LotNumbers = string.Empty;
			object[,] oTrackedParts = (object[,])m_htTrackedParts[sPartNo];

			Hashtable htPartNoTrackedParts = new Hashtable();
			htPartNoTrackedParts.Add(sPartNo, oTrackedParts);

			GetSerialAndLotNumbers(htPartNoTrackedParts, out SerialNumbers, out LotNumbers);

			if (SerialNumbers != string.Empty || LotNumbers != string.Empty)
			{
				numTop = numTop + 20;
				SetupTrackedPartTemplate(SerialNumbers, LotNumbers, numTop);
			}

		}

		/// <summary>
		///	Set up the template that will display tracked parts information
		/// </summary>
		/// <param name="sSerialNumbers"></param>
		/// <param name="sLotNumbers"></param>
		/// <param name="iTop"></param>
		void SetupTrackedPartTemplate(string sSerialNumbers, string sLotNumbers, int iTop) 
		{
			GroupBox gb = (GroupBox)FindControl ("gbList");

			Label tempLabel;
			int tempTop;

			// add new instance of text template
			if (gb != null)
			{
				tempTop = iTop;

				if (sSerialNumbers!= string.Empty)
				{
					TextTemplate tempTextTemplate = new TextTemplate();
					tempTextTemplate.Width = 520;
					tempTextTemplate.Height = 28;
					tempTextTemplate.Style.Add("POSITION", "absolute");
					tempTextTemplate.Style.Add("TOP", tempTop.ToString() + "px");
					tempTextTemplate.Style.Add("LEFT", "20px");
					tempTextTemplate.Template = "{0} {1}";
					gb.Controls.Add(tempTextTemplate);

					// add a label serial number label
                    tempLabel = new Label();
					tempLabel.FormatType = EditBox.TextFormats.Unformatted;
					tempLabel.Text = "Serial #: ";
					tempLabel.CssClass = "InventoryStyleClass";
					tempTextTemplate.Labels.Add(tempLabel);

					// add a label that allows the dynamic sub value to be set to label name in app
                    tempLabel = new Label();
					tempLabel.FormatType = EditBox.TextFormats.Unformatted;
					tempLabel.Text = sSerialNumbers;
					tempTextTemplate.Labels.Add(tempLabel);
					
					tempTop = tempTop + 24;
				}
				if (sLotNumbers != string.Empty)
				{
					TextTemplate tempTextTemplate = new TextTemplate();
					tempTextTemplate.Width = 520;
					tempTextTemplate.Height = 28;
					tempTextTemplate.Style.Add("POSITION", "absolute");
					tempTextTemplate.Style.Add("TOP", tempTop.ToString() + "px");
					tempTextTemplate.Style.Add("LEFT", "20px");
					tempTextTemplate.Template = "{0} {1}";
					gb.Controls.Add(tempTextTemplate);

					// add a label that allows the dynamic sub value to be set to label name in app
                    tempLabel = new Label();
					tempLabel.FormatType = EditBox.TextFormats.Unformatted;
					tempLabel.Text = "Lot #: ";
					tempLabel.CssClass = "InventoryStyleClass";
					tempTextTemplate.Labels.Add(tempLabel);

					// add a label that allows the dynamic sub value to be set to label name in app
                    tempLabel = new Label();
					tempLabel.FormatType = EditBox.TextFormats.Unformatted;
					tempLabel.Text = sLotNumbers;
					tempTextTemplate.Labels.Add(tempLabel);
				}
			}		
		}

		/// <summary>
		/// Default close rule
		/// Return back to Movements Manager
		/// </summary>
		/// <returns></returns>
		public override Result DefaultCloseRule()
		{
			Result res = CloseModalView(m_ParentId, "Welririx.Inventory.MaterialsManagement.MaterialsManagerInfoviewerApplet", "SearchOnReturnFromAction", null);
			return res;
            
		}

    }

}
