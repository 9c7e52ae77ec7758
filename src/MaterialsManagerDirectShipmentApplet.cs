/*
 * Runs a modal page that records direct shipments of requisition line items. InitView opens the
 * window with the chosen grid rows and stock area, and InitialLoad fills a grid with only the
 * direct-shipment lines. Saving has two stages: the pre-save step queues each serialized or
 * lot-tracked part and opens one tracking popup per part, and each popup's callback stores the
 * entered numbers and opens the next. When the queue is empty, each row is posted as a receipt and
 * then an issue inside one database transaction. On success the view switches to a finish page,
 * where InitialLoad lists the posted transactions. Fields carry over between requests only through
 * the state overrides, which must use matching keys.
 */
namespace Welririx.Inventory.Transactions
{
	using System;
	using System.Collections;
	using System.Data;
	using Welririx.UI.Web;
	using Welririx.Core;
	using Welririx.Core.AccessControl;
	using Welririx.Core.Business;
	using Welririx.UI.Web.Events;
	using Welririx.XMLConfiguration;
	using Welririx.Inventory.MaterialsManagement;
	using Welririx.Resources;
	using Welririx.UI.Web.Grid2;
	using Welririx.UI.Web.Controls;
	using System.Collections.Generic;
	public class MaterialsManagerDirectShipmentApplet : TransactionsApplet
	{

		#region Private -  Constants
		/// <summary>
		/// Component ID under which SetDefaultValues registers the page-bound receipt transaction,
		/// and by which InitialLoad and the save look it up again.
		/// </summary>
		private const string m_BO_ReceiptTransaction = "ReceiptTransaction";
		#endregion
		#region Protected - Variables
		/// <summary>
		/// Requisition grid rows handed in by InitView; InitialLoad reads the cells gcLineItemKey,
		/// gcReqQty, gcRequisitionNum, gcLineItem, gcPartNum and gcDescription from each.
		/// </summary>
		protected GridState.GridRowCollection m_SelectedRows;
		protected string m_StockAreaID;
		#endregion
		#region Private - Variables
		/// <summary>
		/// One ArrayList per posted row, holding the issue transaction number, part number and
		/// quantity in that order; the finish view reads items 0, 1 and 2 by position.
		/// </summary>
		private System.Collections.ArrayList m_Transactions;
		#endregion
		#region Private - Variables
		/// <summary>
		/// Tracking data entered in the popups, keyed by part number with an object[,] value; a
		/// second entry for the same part number replaces the first.
		/// </summary>
		private Hashtable m_htTrackedParts;
		#endregion
		#region Protected - Variables
		protected string m_ParentId;
		#endregion
		/// <summary>
		/// Queue of parts that still need a tracking popup, keyed by a running number starting at
		/// 1; the popup step removes one entry per call.
		/// </summary>
		private Dictionary<int, PartInfo> LotStockParts = new Dictionary<int, PartInfo>();
		#region Protected Methods
		protected override string PageUrl
		{
			get
			{
				// hardcoded page URL
				return PagePath + "/MaterialsManager/DirectShipment.aspx";
			}
		}

		protected override Result SetDefaultValues()
		{
			Result result = Result.Success;
			result += base.SetDefaultValues();

			// Registers the receipt transaction so the page controls bind to it; the save later
			// copies carrier, container, dates, comments and budgets from this instance.
			CompList.Add("Welririx.Inventory.ReceiptTransaction", m_BO_ReceiptTransaction);

			return result;
		}
		protected override void SaveStateSettings()
		{
			// The keys used here must match those read in RetrieveStateSettings and cleared in
			// CleanUpStateSettings, or a field comes back null on the next request.
			SaveStateValue("mSelectedRows", m_SelectedRows);
			SaveStateValue("mStockAreaID", m_StockAreaID);
			SaveStateValue("mTransactions", m_Transactions);
			SaveStateValue("SV_TrackedParts", m_htTrackedParts);
			this.SaveStateValue("mParentId", m_ParentId);
			this.SaveStateValue("LotStockParts", this.LotStockParts);
			base.SaveStateSettings();
		}

		protected override Result RetrieveStateSettings()
		{
			m_SelectedRows = (GridState.GridRowCollection) base.GetStateValue("mSelectedRows");
			m_StockAreaID = (string) base.GetStateValue("mStockAreaID");
			m_Transactions = (ArrayList) base.GetStateValue("mTransactions");
			m_htTrackedParts = (Hashtable) GetStateValue("SV_TrackedParts");
			m_ParentId = (string)this.GetStateValue("mParentId");
			this.LotStockParts = base.GetStateValue<Dictionary<int, PartInfo>>("LotStockParts");
			return base.RetrieveStateSettings();
		}

		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
			// Cleanup state values
			ClearStateValue("mStockAreaID");
			ClearStateValue("mSelectedRows");
			ClearStateValue("mTransactions");
			ClearStateValue("SV_TrackedParts");
			this.ClearStateValue("mParentId");
			this.ClearStateValue("LotStockParts");
		}
		#endregion
		#region Public Methods

		public Welririx.Core.Result InitView(Welririx.UI.Web.Controls.GridState.GridRowCollection selectedRows, string sStockAreaID, string ParentId)
		{
			// Stores the parent view ID so DefaultCloseRule can return to it when the window
			// closes.
			m_ParentId = ParentId;
			return InitView(selectedRows, sStockAreaID);
		}
		public Welririx.Core.Result InitView(Welririx.UI.Web.Controls.GridState.GridRowCollection selectedRows, string sStockAreaID)
		{
			Welririx.Core.Result result = Welririx.Core.Result.Success;
			result += OpenModalWindow(PageUrl, 1000, 636, LoadLocalString("WindowTitle"));
			// Stored after the window is opened; InitialLoad reads these on the page's first load.
			m_SelectedRows = selectedRows;
			m_StockAreaID = sStockAreaID;
			return result;
		}

		protected override Result InitialLoad()
		{
			Result result = Result.Success;

			result += base.InitialLoad();


			// After a successful save the view page is FinishTransaction, so the page lists the
			// saved transactions instead of building the entry grid.
			if (Page.ViewPage.Contains("FinishTransaction")) // Refreshing the page
			{
				GroupBox gbList = (GroupBox) FindControl("gbList");
				Label lblCount = (Label) this.FindControl("lblCount");
				lblCount.Text = m_Transactions.Count.ToString();

				if (m_Transactions != null && gbList != null)
				{
					// Vertical position in pixels for the next entry. Each transaction moves it
					// down 45px, and shown tracking numbers add 20px more through
					// DisplayTrackedParts. Example: entries start at 35 and 80, or at 35 and 100
					// when the first has tracked parts.
					int numTop = 35;
					string sTemplate = "";
					for (int i = 0; i < m_Transactions.Count; i++)
					{
						ArrayList alTransactions = (ArrayList) m_Transactions[i];

						TextTemplate tt = new TextTemplate();
						// The control ID is built from the position, which only grows, so each
						// template on the page gets a distinct ID.
						tt.ID = "tt" + numTop.ToString();
						// "{0}" is passed through as the first argument so the formatted text
						// keeps a placeholder, and the TextTemplate fills it with the label added
						// below; the quantity and part number fill the other slots.
						result += LoadLocalString(ref sTemplate,
							"DirectShipmentTransaction",
							"{0}", 
							alTransactions[2].ToString(), 
							alTransactions[1].ToString());

						tt.Template = sTemplate;
						tt.Style.Add("POSITION","absolute");
						tt.Style.Add("LEFT","20px");
						//Avoid using the 'Internal Line Break', it has problems using the <A> HREF anchor tag inside
						tt.AllowInternalLineBreak = false;

						string strTop = numTop.ToString() + "px";
						tt.Style.Add("TOP",strTop);
						tt.Width = 600;

						Label label = new Label();
						label.ID = "lbl" + numTop.ToString();
						// The transaction number shows as a link-style label whose InfoViewer
						// calls OpenDirectShipmentTransaction.
						label.Text = alTransactions[0].ToString();
						label.InfoViewer = "OpenDirectShipmentTransaction";
						tt.Labels.Add(label);

						gbList.Controls.Add(tt);

						if (m_htTrackedParts != null)
						{
							// Passes the position by reference so the tracked-part lines below
							// this entry push the following entries down.
							DisplayTrackedParts(alTransactions[1].ToString(), ref numTop);
						}
						numTop += 45;
					} 
				}
			}
			else
			{
				IReceiptTransaction rt = (IReceiptTransaction) CompList.GetByID(m_BO_ReceiptTransaction);
				// Binds the receipt header to the stock area chosen by the caller of InitView.
				rt.StockArea.StockArea = m_StockAreaID;

				//adding default value for ebDate control
				EditBox ebDate = (EditBox)FindControl("ebDate");
				if(ebDate != null)
					ebDate.Value = Welririx.Core.ServerApplication.GetDateNow();

				// Column names must match the gDirectShipment grid's column IDs, since the save,
				// the pre-save and OnRowEdit read cells by these names.
				DataTable dtData = new DataTable();
				ILineItemSingle li = (ILineItemSingle) NewComponent("Welririx.Inventory.MaterialsManagement.LineItemSingle");
				dtData.Columns.Add("gcRequisitionNum", System.Type.GetType("System.Int32"));
				dtData.Columns.Add("gcLineItemNum", System.Type.GetType("System.Int32"));
				dtData.Columns.Add("gcPartNum", System.Type.GetType("System.String"));
				dtData.Columns.Add("gcQuantity", System.Type.GetType("System.Double"));
				dtData.Columns.Add("gcUOS", System.Type.GetType("System.String"));
				dtData.Columns.Add("gcDescription", System.Type.GetType("System.String"));
				dtData.Columns.Add("gcPackingSlipNum", System.Type.GetType("System.Int32"));
				dtData.Columns.Add("gcUnitCost", System.Type.GetType("System.Double"));
				dtData.Columns.Add("gcTotalCost", System.Type.GetType("System.Double"));
				dtData.Columns.Add("gcQtyReceived", System.Type.GetType("System.Double"));
				dtData.Columns.Add("gcDeliveryInstruction", System.Type.GetType("System.String"));
				dtData.Columns.Add("gcComment", System.Type.GetType("System.String"));
				dtData.Columns.Add("gcKey", System.Type.GetType("System.Int32"));

				// Row key for the grid: it counts only rows that are added, so the keys run 1..n
				// with no gaps; OnRowEdit uses it to address a row.
				int iKey = 1;

				foreach (GridState.GridRow row in m_SelectedRows)
				{
					li.LineItemSingleKey = Welririx.Core.Converter.CastToInt(row.Cells["gcLineItemKey"].Value);
					// One LineItemSingle component is reused for every row, so each row reloads it
					// by key before reading its fields.
					result += li.LoadByKey();
					double dQty = Welririx.Core.Converter.CastToDouble(row.Cells["gcReqQty"].Value);
					// Shows what is still outstanding: the requested quantity minus what was
					// already issued. Example: requested 10 and issued 4 gives 6.
					dQty -= li.QuantityIssued;

					// Only line items requested as direct shipment are displayed
					if (li.RequestType == RequisitionRequestType.DirectShipment)
					{
						dtData.Rows.Add(new object[] {
													 Welririx.Core.Converter.CastToInt(row.Cells["gcRequisitionNum"].Value),
													 Welririx.Core.Converter.CastToInt(row.Cells["gcLineItem"].Value),
													 row.Cells["gcPartNum"].Value.ToString(),
													 dQty,
													 li.Part.StockUnitOfMeasure.Code,
													 row.Cells["gcDescription"].Value.ToString(),
													 0,
													 0,
													 0,
													 li.QuantityIssued,
													 li.Requisition.DeliveryInformation,
													 li.Comments,
													 iKey});
						iKey++;
					}
				}

				Grid g = (Grid)FindControl("gDirectShipment");
				if(g != null)
					result += g.AddData(dtData);
			}


			return result;
		}

		public Result MaterialsManagerSaveDirectShipment()
		{
			Result result = Result.Success;
			// Validation runs first. The loop still uses whatever the grid holds, and the save
			// relies on the result carried into it.
			ValidatePageControls();
			result += ValidateChildApplets();
			GridState gsData = (GridState) GetControlValueContaining("gDirectShipment");

			IReceiptTransaction rt = (IReceiptTransaction) CompList.GetByID(m_BO_ReceiptTransaction);
			// A fresh receipt and issue component are reused for every row and cleared after each
			// success. Only rtWork opens the database transaction that is committed or rolled back
			// at the end.
			IReceiptTransaction rtWork = (IReceiptTransaction) NewComponent("Welririx.Inventory.ReceiptTransaction");
			IIssueTransaction it = (IIssueTransaction) NewComponent("Welririx.Inventory.IssueTransaction");


			bool bErrorDuringSave = false;
			result += rtWork.BeginTransaction("SaveDirectShipment");
			// Rebuilt on each save, so the finish view shows only the transactions from this
			// attempt.
			if(m_Transactions==null)
				m_Transactions = new System.Collections.ArrayList();
			else
				m_Transactions.Clear();

			foreach (System.Data.DataRow row in gsData.Data.Table.Rows)
			{
				ArrayList alTransactions = new ArrayList();
				string sPartNum = row["gcPartNum"].ToString();
				double dRcvdQty = Welririx.Core.Converter.CastToDouble(row["gcQuantity"]);
				double dCost = Welririx.Core.Converter.CastToDouble(row["gcUnitCost"]);
				// A packing slip number of 0 or less is sent as an empty string.
				string sPackingSlip = Converter.CastToInt(row["gcPackingSlipNum"]) > 0 ? row["gcPackingSlipNum"].ToString() : "";

				// Copies the header fields the user entered on the page-bound receipt into the
				// working receipt for this row.
				rtWork.Carrier = rt.Carrier;
				rtWork.Container = rt.Container;
				rtWork.StockArea = rt.StockArea;
				rtWork.TransactionBy.EmployeeID = CurrentUser.Employee.EmployeeID;
				rtWork.TransactionDateTime = rt.TransactionDateTime;
				rtWork.Comments = rt.Comments;
				rtWork.SourceBudgetKey = rt.SourceBudgetKey;
				rtWork.DestinationBudgetKey = rt.DestinationBudgetKey;
				rtWork.Quantity = dRcvdQty;
				rtWork.Part.PartNumber = sPartNum;
				rtWork.UnitCost = Decimal.Parse(dCost.ToString());
				rtWork.PackSlipNumber = sPackingSlip;
				rtWork.StockArea.IsDeleted = 0;
				result += rtWork.StockArea.LoadByID();
				rtWork.Part.IsDeleted = 0;
				result += rtWork.Part.LoadByID();

				try
				{
					ILineItemSingle li = NewComponent<ILineItemSingle>();

					li.Requisition.RequisitionKey = Converter.CastToInt(row["gcRequisitionNum"]);
					li.LineItem = Converter.CastToInt(row["gcLineItemNum"]);
					result += li.LoadByID();
					// A line item that fails to load or is not found stops the save for this row
					// and for all rows after it.
					if (!result.IsSuccess || result.IsNoDataFound)
					{
						bErrorDuringSave = true;
					}

					if (!bErrorDuringSave)
					{
						// Tracking data gathered by the popups is attached by part number, and
						// serial checking is overridden for that receipt.
						if (m_htTrackedParts != null && m_htTrackedParts.ContainsKey(sPartNum))
						{
							object[,] ooData = (object[,]) m_htTrackedParts[sPartNum];
							rtWork.TrackedParts = ooData;
							rtWork.OverrideSerial = true;
						}

						rtWork.ProcessCollectionsRecursively = true;
						// Assigns rather than adds, so any earlier messages in the result are
						// replaced by this call's outcome.
						result = rtWork.AddDirectShipment();
						if (result.IsSuccess)
						{
							if (m_htTrackedParts != null && m_htTrackedParts.ContainsKey(sPartNum))
							{
   								object[,] ooData = (object[,]) m_htTrackedParts[sPartNum];
								it.TrackedParts = ooData;
							}
							it.ProcessCollectionsRecursively = true;
							// The issue takes the quantity the receipt actually recorded and is
							// linked to the receipt through its transaction number.
							it.Quantity = rtWork.NumberReceived;
							it.StockArea = rtWork.StockArea;
							it.Part = rtWork.Part;
							it.TransactionBy = rtWork.TransactionBy;
							it.TransactionDateTime = rtWork.TransactionDateTime;
							it.RequisitionLineItem.LineItemSingleKey = li.LineItemSingleKey;
							it.Comments = rtWork.Comments;
							it.SourceBudgetKey = rtWork.SourceBudgetKey;
							it.DestinationBudgetKey = rtWork.DestinationBudgetKey;
							it.ReceiptTransactionNumber.TransactionNumber = rtWork.TransactionNumber;
							if (rtWork.NumberReceived != 0)
							{
								// Spreads the receipt's total cost over the received count.
								// Example: unit cost 10, quantity 4, received 2 gives 20. The
								// check skips a division by zero when nothing was received.
								it.UnitCost = rtWork.UnitCost * (decimal)rtWork.Quantity / (decimal)rtWork.NumberReceived;
							}

							result += it.AddDirectShipment(rtWork.TransactionNumber);

							if (result.IsSuccess)
							{
								string sAutoRecord = this.GetCreateIssueMaterialCostingMethod(it);
								if (sAutoRecord == "Auto Record")
								{
									// Material usage is recorded against the first target with a
									// key above 1, checked in this order: work order, then group
									// project, then service request.
									if (it.WorkOrder.WorkOrderNumber > 1)
									{
										result += AddWorkOrderNewMaterialUsageAutoRecord(it, true);
									}
									else if (it.GroupProject.GroupProjectKey > 1)
									{
										result += AddGroupProjectNewMaterialUsageAutoRecord(it, true);
									}
									else if (it.ServiceRequestNumber.ServiceRequestNumber > 1)
									{
										result += AddServiceRequestNewMaterialUsageAutoRecord(it, true);
									}

								}
							}
						}
						if (result.IsSuccess)
						{
							alTransactions.Add(it.TransactionNumber);
							alTransactions.Add(it.Part.PartNumber);
							alTransactions.Add(it.Quantity);
							// Recorded only after both postings succeed; these entries feed the
							// finish view.
							m_Transactions.Add(alTransactions);
							result += it.Clear();
							result += rtWork.Clear();
						}
						else
						{
							bErrorDuringSave = true;
						}
					}
				}
				catch (System.Exception ex)
				{
					this.OpenErrorBox(ex);
					bErrorDuringSave = true;
				}

				if (bErrorDuringSave)
				{
					// The first failing row ends the loop, and everything posted so far is rolled
					// back below.
					break;
				}
			}

			if (result.IsSuccess && !bErrorDuringSave)
			{
				result += rtWork.CommitTransaction("SaveDirectShipment");
				// Switching to the finish page makes InitialLoad render the transaction list on
				// the next load.
				result += SetViewPage(PagePath + "/MaterialsManager/FinishTransaction.aspx");
			}
			else
			{
				result += rtWork.RollBackTransaction("SaveDirectShipment");
				// Known result codes get specific messages after the rollback, and any other
				// failure keeps its original result.
				if (result.Code == 1254996) // incorrect qty
				{
					string s = "QuantitiesNotMatch";
					s = LoadLocalString(s, typeof(TransactionsApplet));
					result = OpenMessageBox(s);
				}
				if (result.Code == 1254994) // tracked part is needed
				{
					string s = "TrackedPartsRequired";
					s = LoadLocalString(s, typeof(TransactionsApplet));
					result = OpenMessageBox(s);
				}
				if (result.Code == 1254995) // other error
				{
					result = OpenMessageBox(result.Description);
				}
			}

			return result;
		}

		public Result OnRowEdit()
		{
			Result result = Result.Success;
			GridState gS = (GridState) GetControlValueContaining("gDirectShipment");

			if (gS != null)
			{
				if (gS.UpdatedRows.Count > 0)
				{
					// Only the first updated row is read; its total becomes quantity times unit
					// cost. Example: 3 at 2.5 gives 7.5, written to the row found by its gcKey
					// value.
					double dQty = Converter.CastToDouble(gS.UpdatedRows[0].Cells["gcQuantity"].Value);
					double dCost = Converter.CastToDouble(gS.UpdatedRows[0].Cells["gcUnitCost"].Value);
					double dTotalCost = dQty * dCost;
					result += gS.SetCellValue(gS.UpdatedRows[0].Cells["gcKey"].Value, gS.Columns["gcTotalCost"], dTotalCost);
					// Pushes the changed cell back into the grid's data view so the new total is
					// shown.
					result += gS.SynchronizeDataView("");
				}
			}

			return result;
		}
		
		public Result OpenDirectShipmentTransaction()
		{
			Result result = Result.Success;
			string sParam = GetControlValueContaining(VContext.SourceID).ToString();
			if (sParam != null)
			{
				// Opens the transaction viewer with the value of the control that raised the
				// event, the transaction number label built in InitialLoad.
				result += CallChildApplet("Welririx.Inventory.Transactions.TransactionInfoViewerApplet", null, sParam);
			}
			return result;
		}

		public Result MaterialsManagerPreSaveDirectShipment()
		{
			Result result = Result.Success;
			// Initialise list for count of tracked parts
			this.LotStockParts = new Dictionary<int, PartInfo>();

			GridState gs = (GridState)this.GetControlValueContaining("gDirectShipment");

			int iPart = 1;
			foreach (DataRow row in gs.Data.Table.Rows)
			{
				string partNum = row["gcPartNum"].ToString();
				double qty = Welririx.Core.Converter.CastToDouble(row["gcQuantity"]);

				bool bIsSerialized = false;
				bool bIsLotTracked = false;
				int iPartKey = 1;
				IPartCatalog partCatalog = (IPartCatalog)this.NewComponent("Welririx.Inventory.PartCatalog");
				partCatalog.PartNumber = partNum;
				partCatalog.IsDeleted = 0;
				result += partCatalog.LoadByID();
				// Parts not found in the catalog, or tracked by neither serial nor lot, get no
				// popup and are saved without tracking data.
				if (result.IsSuccess && !result.IsNoDataFound)
				{
					bIsSerialized = partCatalog.IsSerialized;
					bIsLotTracked = partCatalog.IsTrackedByLotNumber;
					iPartKey = partCatalog.PartKey;

					// The three branches cover every tracked combination: serial only, lot only,
					// and both, each with its own popup type.
					if (bIsSerialized || bIsLotTracked)
					{
						if (bIsSerialized && !bIsLotTracked)
						{
							LotStockParts.Add(iPart++, new PartInfo(LotSerializeStatus.SERIAL, qty, iPartKey));
						}
						else if (!bIsSerialized && bIsLotTracked)
						{
							LotStockParts.Add(iPart++, new PartInfo(LotSerializeStatus.LOT, qty, iPartKey));
						}
						else if (bIsSerialized && bIsLotTracked)
						{
							LotStockParts.Add(iPart++, new PartInfo(LotSerializeStatus.SERIAL_LOT, qty, iPartKey));
						}
					}
				}
			}

			// With nothing to track, the save runs at once; otherwise the popup chain runs and
			// ends with the save.
			if (LotStockParts.Count == 0)
			{
				result += this.MaterialsManagerSaveDirectShipment();
			}
			else
			{
				result += this.OpenLotStockPartPopup(this.LotStockParts);
			}

			return result;
		}

		private Result OpenLotStockPartPopup(Dictionary<int, PartInfo> LotStockParts)
		{
			Result result = Result.Success;
			// Defaults for an empty queue. Key 0 is never used, so Remove does nothing, and the
			// NONE status matches no case, so no popup opens.
			PartInfo partInfo = new PartInfo(LotSerializeStatus.NONE, 0, 1);
			int iParts = 0;
			// Takes only the first pair the enumeration yields.
			foreach (KeyValuePair<int, PartInfo> kvp in LotStockParts)
			{
				iParts = kvp.Key;
				partInfo = kvp.Value;
				break;
			}

			// The parameter is the same dictionary as the field, so removing here shrinks the
			// shared queue; each popup's callback then sees one entry fewer.
			LotStockParts.Remove(iParts);

			switch (partInfo.PartStatus)
			{
				case LotSerializeStatus.SERIAL:
					// Each popup receives the quantity and part key and calls
					// MaterialsManagerReturnFromPreSaveDirShip when it returns.
					result += base.CallChildApplet(
						"Welririx.Inventory.Transactions.SerializedPartApplet",
						new EventDelegate(MaterialsManagerReturnFromPreSaveDirShip),
						partInfo.Quantity,
						partInfo.PartKey);
					break;

				case LotSerializeStatus.LOT:
					result += base.CallChildApplet(
						"Welririx.Inventory.Transactions.LotTrackedPartApplet",
						new EventDelegate(MaterialsManagerReturnFromPreSaveDirShip),
						partInfo.Quantity,
						partInfo.PartKey);
					break;

				case LotSerializeStatus.SERIAL_LOT:
					result += base.CallChildApplet(
						"Welririx.Inventory.Transactions.SerializedLotTrackedPartApplet",
						new EventDelegate(MaterialsManagerReturnFromPreSaveDirShip),
						partInfo.Quantity,
						partInfo.PartKey);
					break;
			}

			return result;
		}

		public Result MaterialsManagerReturnFromPreSaveDirShip(params object[] info)
		{
			Result result = Result.Success;

			// The popup returns a session value name, the part number and the part key in that
			// order. If no name comes back, nothing is stored, but the chain still moves on to the
			// next part.
			if (info != null && info.Length > 0 && info[0] is string)
			{
				string sSessionName = (string)info[0];
				string sPartNo = (string)info[1];
				int iPartKey = (int)info[2];
				// The entered numbers are read from the database session value under the returned
				// name, and this step runs only when the value exists.
				object trackedPartInfo = SessionUtils.GetDatabaseSessionValue(VContext.Session, CurrentUser, sSessionName);

				if (trackedPartInfo != null)
				{
					object[,] ooData = (object[,]) trackedPartInfo;

					if (m_htTrackedParts == null)
					{
						m_htTrackedParts = new Hashtable();
						m_htTrackedParts[sPartNo] = ooData;
					}
					else
					{
						m_htTrackedParts[sPartNo] = ooData;
					}
				}
			}

			// Ends the chain: an empty queue starts the real save; otherwise the next popup opens
			// and this callback runs again.
			if (LotStockParts.Count == 0)
			{
				result += this.MaterialsManagerSaveDirectShipment();
			}
			else
			{
				result += this.OpenLotStockPartPopup(this.LotStockParts);
			}

			return result;
		}

		/// <summary>
		/// Counts the grid rows whose part is serialized or lot-tracked, reading the part number
		/// from the named column. Parts that cannot be loaded are not counted.
		/// </summary>
		private Result PopupCount(GridState gs, string sPartColName, out int iPopupCount)
		{
			Result result = Result.Success;
			iPopupCount = 0;

			foreach (DataRow row in gs.Data.Table.Rows)
			{
				string partNum = row[sPartColName].ToString();
				bool bIsSerialized = false;
				bool bIsLotTracked = false;
				IPartCatalog partCatalog = (IPartCatalog)this.NewComponent("Welririx.Inventory.PartCatalog");
				partCatalog.IsDeleted = 0;
				partCatalog.PartNumber = partNum;
				result += partCatalog.LoadByID();
				if (result.IsSuccess && !result.IsNoDataFound)
				{
					bIsSerialized = partCatalog.IsSerialized;
					bIsLotTracked = partCatalog.IsTrackedByLotNumber;
					if (bIsSerialized || bIsLotTracked) iPopupCount = iPopupCount + 1;
				}
			}

			return result;
		}
		
		private void DisplayTrackedParts(string sPartNo, ref int numTop)
		{
			// Wraps one part's tracking data in a single-entry table so the shared helper extracts
			// serial and lot numbers for that part only.
			string sSerialNumbers = string.Empty;
			string sLotNumbers = string.Empty;
			object[,] ooData = (object[,]) m_htTrackedParts[sPartNo];
			Hashtable htNewTrackedParts = new Hashtable();
			htNewTrackedParts.Add(sPartNo, ooData);
			GetSerialAndLotNumbers(htNewTrackedParts , out sSerialNumbers , out sLotNumbers);
			if (sSerialNumbers != string.Empty || sLotNumbers != string.Empty)
			{
				// The 20px step applies only when there is something to show, and the caller's
				// position moves by that amount as well.
				numTop += 20;
				SetupTrackedPartTemplate(sSerialNumbers, sLotNumbers, numTop);
			}
		}

		private void SetupTrackedPartTemplate(string sSerialNumbers, string sLotNumbers, int iTop)
		{
			GroupBox gbList = (GroupBox) FindControl("gbList");
			if (gbList != null)
			{
				int numTop = iTop;
				if (sSerialNumbers != string.Empty)
				{
					TextTemplate tt = new TextTemplate();
					tt.Width = 520;
					tt.Height = 28;
					tt.Style.Add("POSITION", "absolute");
					tt.Style.Add("TOP", numTop.ToString() + "px");
					tt.Style.Add("LEFT", "20px");
					tt.Template = "{0} {1}";
					gbList.Controls.Add(tt);

					Welririx.UI.Web.Controls.Label label = new Label();
					label.FormatType = EditBox.TextFormats.NoFormatting;
					label.Text = "Serial #: ";
					label.CssClass = "InventoryStyleClass";
					tt.Labels.Add(label);
					Welririx.UI.Web.Controls.Label labelSerial = new Label();
					labelSerial.FormatType = EditBox.TextFormats.NoFormatting;
					labelSerial.Text = sSerialNumbers;
					tt.Labels.Add(labelSerial);
					// A lot line that follows a serial line is placed 24px lower so the two do not
					// overlap.
					numTop += 24;
				}

				if (sLotNumbers != string.Empty)
				{
					TextTemplate tt = new TextTemplate();
					tt.Width = 520;
					tt.Height = 28;
					tt.Style.Add("POSITION", "absolute");
					tt.Style.Add("TOP", numTop.ToString() + "px");
					tt.Style.Add("LEFT", "20px");
					tt.Template = "{0} {1}";
					gbList.Controls.Add(tt);

					Welririx.UI.Web.Controls.Label label = new Label();
					label.FormatType = EditBox.TextFormats.NoFormatting;
					label.Text = "Lot #: ";
					label.CssClass = "InventoryStyleClass";
					tt.Labels.Add(label);
					Welririx.UI.Web.Controls.Label labelLot = new Label();
					labelLot.FormatType = EditBox.TextFormats.NoFormatting;
					labelLot.Text = sLotNumbers;
					tt.Labels.Add(labelLot);
				}
			}
		}
		#endregion


		public override Result DefaultCloseRule()
		{
			// Closes the modal window and returns to the parent view stored by InitView, naming
			// SearchOnReturnFromAction to run on return.
			Result result = CloseModalView(m_ParentId, "Welririx.Inventory.MaterialsManagement.MaterialsManagerInfoviewerApplet", "SearchOnReturnFromAction", null);
			return result;
		}
	}
}
