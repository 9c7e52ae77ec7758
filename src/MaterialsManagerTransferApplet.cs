using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Inventory.MaterialsManagement;
using Welririx.Resources;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Unit = System.Web.UI.WebControls.Unit;

namespace Welririx.Inventory.Transactions
{
	public class MaterialsManagerTransferApplet : TransactionsApplet
	{
		private const string m_BO_TransferTransaction = "TransferTransaction";

		protected GridState.GridRowCollection m_SelectedRows;

		protected string m_StockAreaID;

		protected bool m_IsFulfillment;

		private ArrayList m_Transactions;

		private Hashtable m_htTrackedParts;
		protected string m_ParentId;

	    protected List<int> _stockItems;

	    private Dictionary<int, LotSerializeStatus> LotStockParts = new Dictionary<int, LotSerializeStatus>();

		protected override string PageUrl => base.PagePath + "/MaterialsManager/Transfer.aspx";

	    public MaterialsManagerTransferApplet()
		{
		}

		protected override Result SetDefaultValues()
		{
			Result result = Result.Success;
			result += base.SetDefaultValues();
			base.CompList.Add("Welririx.Inventory.TransferTransaction", "TransferTransaction");
			return result;
		}

		protected override void SaveStateSettings()
		{
			SaveStateValue("mSelectedRows", m_SelectedRows);
			SaveStateValue("mStockAreaID", m_StockAreaID);
			SaveStateValue("mIsFulfillment", m_IsFulfillment);
			SaveStateValue("mTransactions", m_Transactions);
			SaveStateValue("SV_TrackedParts", m_htTrackedParts);
			SaveStateValue("mParentId", m_ParentId);
            SaveStateValue("stockItems", _stockItems);
            SaveStateValue("LotStockParts", LotStockParts);
            base.SaveStateSettings();
		}

		protected override Result RetrieveStateSettings()
		{
			m_SelectedRows = (GridState.GridRowCollection)GetStateValue("mSelectedRows");
			m_StockAreaID = (string)GetStateValue("mStockAreaID");
			m_IsFulfillment = (bool)GetStateValue("mIsFulfillment");
			m_Transactions = (ArrayList)GetStateValue("mTransactions");
			m_htTrackedParts = (Hashtable)GetStateValue("SV_TrackedParts");
			m_ParentId = (string)GetStateValue("mParentId");
		    _stockItems = (List<int>) GetStateValue("stockItems");
		    LotStockParts = GetStateValue<Dictionary<int, LotSerializeStatus>>("LotStockParts");
		    return base.RetrieveStateSettings();
		}

		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
			ClearStateValue("mStockAreaID");
			ClearStateValue("mSelectedRows");
			ClearStateValue("mIsFulfillment");
			ClearStateValue("mTransactions");
			ClearStateValue("SV_TrackedParts");
			ClearStateValue("mParentId");
            ClearStateValue("stockItems");
            ClearStateValue("LotStockParts");
        }



		public Result InitView(GridState.GridRowCollection selectedRows, string sStockAreaID, bool bIsFulfillment, string ParentId)
		{
			m_ParentId = ParentId;
			return InitView(selectedRows, sStockAreaID, bIsFulfillment);
		}

		public Result InitView(GridState.GridRowCollection selectedRows, string sStockAreaID, bool bIsFulfillment)
		{
			Result result = Result.Success;
			result = ((!bIsFulfillment) ? (result + OpenModalWindow(PageUrl, 1000, 636, LoadLocalString("WindowTitle"))) : (result + OpenModalWindow(base.PagePath + "/MaterialsManager/TransferFulfillment.aspx", 1000, 636, LoadLocalString("WindowTitle"))));
			m_SelectedRows = selectedRows;
			m_StockAreaID = sStockAreaID;
			m_IsFulfillment = bIsFulfillment;
			if (!bIsFulfillment)
			{
				_stockItems = selectedRows.ConvertAll(row => Converter.CastToInt(row.Cells["gcKey"].Value));
			}
			return result;
		}

	    public Result InitView(List<int> stockItems, string stockAreaName,string ParentId)
	    {
	        Result result = Result.Success;
	        m_ParentId = ParentId;
	        m_StockAreaID = stockAreaName;
	        _stockItems = stockItems;
	        m_IsFulfillment = false;
	        result += OpenModalWindow(PageUrl, 1000, 636, LoadLocalString("WindowTitle"));
            return result;
	    }

		protected override Result InitialLoad()
		{
			Result result = Result.Success;
			result += base.InitialLoad();
		    if (Page.ViewPage.Contains("FinishTransaction"))
		    {
		        var groupBox = (GroupBox) FindControl("gbList");
		        var label = (Label) FindControl("lblCount");
		        label.Text = m_Transactions.Count.ToString();
		        if (m_Transactions != null && groupBox != null)
		        {
		            int num = 35;

		            var text = "";
		            for (int i = 0; i < m_Transactions.Count; i++)
		            {
		                var arrayList = (ArrayList) m_Transactions[i];
		                var textTemplate = new TextTemplate();
		                textTemplate.ID = "tt" + num;
		                result += LoadLocalString(ref text, "TransferTransaction", "{0}", arrayList[2].ToString(),
		                    arrayList[1].ToString());
		                textTemplate.Template = text;
		                textTemplate.Style.Add("POSITION", "absolute");
		                textTemplate.Style.Add("LEFT", "20px");
		                textTemplate.AllowInternalLineBreak = false;
		                string text2 = num + "px";
		                textTemplate.Style.Add("TOP", text2);
		                textTemplate.Width = Unit.Pixel(600);
		                var label2 = new Label();
		                label2.ID = "lbl" + num;
		                label2.Text = arrayList[0].ToString();
		                label2.InfoViewer = "OpenTransferInfoviewer";
		                textTemplate.Labels.Add(label2);
		                groupBox.Controls.Add(textTemplate);
		                if (m_htTrackedParts != null)
		                {
		                    DisplayTrackedParts(arrayList[1].ToString(), ref num);
		                }
		                num += 45;
		            }
		        }
		    }
		    else
		    {
		        var transferTransaction = (ITransferTransaction) CompList.GetByID("TransferTransaction");
		        transferTransaction.StockArea.StockArea = m_StockAreaID;
		        var editBox = (EditBox) FindControl("ebDate");
		        if (editBox != null)
		        {
		            editBox.Value = ServerApplication.GetDateNow();
		        }
		        int num2 = 1;
		        var grid = (Grid) FindControl("gTransfer");
		        var dataTable = new DataTable();
		        if (m_IsFulfillment)
		        {
		            dataTable.Columns.Add("gcPartNumber", typeof (string));
		            dataTable.Columns.Add("gcTransferQty", typeof (double));
		            dataTable.Columns.Add("gcAvailableQty", typeof (double));
		            dataTable.Columns.Add("gcDescription", typeof (string));
		            dataTable.Columns.Add("gcKey", typeof (int));
		            dataTable.Columns.Add("gcLocation", typeof (string));
		            dataTable.Columns.Add("gcUOS", typeof (string));
		            dataTable.Columns.Add("gcDestLocation", typeof (string));
		            dataTable.Columns.Add("gcRequisitionNum", typeof (int));
		            dataTable.Columns.Add("gcLineItemNum", typeof (int));
		            dataTable.Columns.Add("gcQtyOnHand", typeof (double));
		            dataTable.Columns.Add("gcTotalCost", typeof (double));
		            dataTable.Columns.Add("gcDestStockArea", typeof (string));
		            var partCatalog = (IPartCatalog) NewComponent("Welririx.Inventory.PartCatalog");
		            var stockInformation = (IStockInformation) NewComponent("Welririx.Inventory.StockInformation");
		            var dBOperativeCollection = new DBOperativeCollection();
		            foreach (GridState.GridRow current in m_SelectedRows)
		            {
		                stockInformation.Clear();
		                result += partCatalog.Clear();
		                partCatalog.PartNumber = current.Cells["gcPartNum"].Value.ToString();
		                result += partCatalog.Load();
		                var requisition =
		                    (IRequisition) NewComponent("Welririx.Inventory.MaterialsManagement.Requisition");
		                requisition.RequisitionKey = Converter.CastToInt(current.Cells["gcRequisitionNum"].Value);
		                result += requisition.Load();
		                dBOperativeCollection.Clear();
		                string id = "StockInformation.Part.PartKey";
		                dBOperativeCollection.Add(new IDOperativeByCommonID("Inventory", id, ComparisonOperator.Equal,
		                    partCatalog.PartKey));
		                id = "StockInformation.Part.IsDeleted";
		                dBOperativeCollection.Add(new IDOperativeByCommonID("Inventory", id,
		                    ComparisonOperator.Equal, 0));
		                id = "StockInformation.StockArea.StockAreaKey";
		                dBOperativeCollection.Add(new IDOperativeByCommonID("Inventory", id,
		                    ComparisonOperator.Equal, requisition.RequestingStockArea.StockAreaKey));
		                id = "StockInformation.StockArea.IsDeleted";
		                dBOperativeCollection.Add(new IDOperativeByCommonID("Inventory", id,
		                    ComparisonOperator.Equal, 0));
		                id = "StockInformation.PrimaryLocation";
		                dBOperativeCollection.Add(new IDOperativeByCommonID("Inventory", id, ComparisonOperator.Equal,
		                    'Y'));
		                id = "StockInformation.IsDeleted";
		                dBOperativeCollection.Add(new IDOperativeByCommonID("Inventory", id, ComparisonOperator.Equal,
		                    0));
		                result += stockInformation.Load(dBOperativeCollection);
		                dataTable.Rows.Add(current.Cells["gcPartNum"].Value.ToString(), 0,
		                    Converter.CastToDouble(current.Cells["gcQtyAvail"].Value),
		                    current.Cells["gcDescription"].Value.ToString(),
		                    Converter.CastToInt(current.Cells["gcLineItemKey"].Value), "",
		                    partCatalog.StockUnitOfMeasure.Code, stockInformation.StockLocation.LocationName,
		                    Converter.CastToInt(current.Cells["gcRequisitionNum"].Value),
		                    Converter.CastToInt(current.Cells["gcLineItem"].Value),
		                    Converter.CastToDouble(current.Cells["gcQtyOnHand"].Value), 0,
		                    requisition.RequestingStockArea.StockArea);
		                num2++;
		            }
		        }
		        else
		        {
		            dataTable.Columns.Add("gcPartNumber", typeof (string));
		            dataTable.Columns.Add("gcTransferQty", typeof (double));
		            dataTable.Columns.Add("gcAvailableQty", typeof (double));
		            dataTable.Columns.Add("gcDescription", typeof (string));
		            dataTable.Columns.Add("gcKey", typeof (int));
		            dataTable.Columns.Add("gcLocation", typeof (string));
		            dataTable.Columns.Add("gcUOS", typeof (string));
		            dataTable.Columns.Add("gcDestLocation", typeof (string));
		            var stockInformation2 = NewComponent<IStockInformation>();
		            foreach (int stockInformationKey in _stockItems)
		            {
		                stockInformation2.StockInformationKey = stockInformationKey;
		                Result loaded = stockInformation2.LoadByKey();
		                result += loaded;
		                if (loaded.IsSuccess && !loaded.IsNoDataFound)
		                {
		                    dataTable.Rows.Add(stockInformation2.Part.PartNumber, 0, stockInformation2.QuantityAvailable,
		                        stockInformation2.Part.Description, num2, stockInformation2.StockLocation.LocationName,
		                        stockInformation2.Part.StockUnitOfMeasure.Code, "");
		                    num2++;
		                }
		            }
		        }
		        if (grid != null)
		        {
		            result += grid.AddData(dataTable);
		        }
		    }
		    return result;
		}

		public Result MaterialsManagerSaveTransfer()
		{
			Result result = Result.Success;
			GridState gridState = (GridState)GetControlValueContaining("gTransfer");
			bool flag = !ValidatePageControls();
			result += ValidateChildApplets();
			var transferTransaction = (ITransferTransaction)CompList.GetByID("TransferTransaction");
			var transferTransaction2 = (ITransferTransaction)NewComponent("Welririx.Inventory.TransferTransaction");
			result += transferTransaction2.BeginTransaction("SaveTransfer");
			if (m_Transactions == null)
			{
				m_Transactions = new ArrayList();
			}
			else
			{
				m_Transactions.Clear();
			}
			IStockInformationCollection stockInformationColl = (IStockInformationCollection)NewComponent("Welririx.Inventory.StockInformationCollection");
			DBOperativeCollection dBOperativeCollection = new DBOperativeCollection();
			foreach (DataRow dataRow2 in gridState.Data.Table.Rows)
			{
				bool flag2 = true;
				ArrayList arrayList = new ArrayList();
				result += transferTransaction2.Clear();
				string partNo = dataRow2["gcPartNumber"].ToString();
				double transferQty = Converter.CastToDouble(dataRow2["gcTransferQty"]);
				var stockLocationName = dataRow2["gcLocation"].ToString();
				string text = "";
				string text2 = "";
				transferTransaction2.DestinationBudgetKey = transferTransaction.DestinationBudgetKey;
				transferTransaction2.SourceBudgetKey = transferTransaction.SourceBudgetKey;
				transferTransaction2.TransactionDateTime = transferTransaction.TransactionDateTime;
				transferTransaction2.ReceivedBy = transferTransaction.ReceivedBy;
				transferTransaction2.StockArea = transferTransaction.StockArea;
				transferTransaction2.DestinationArea = transferTransaction.DestinationArea;
				transferTransaction2.TransferReason = transferTransaction.TransferReason;
				transferTransaction2.Comments = transferTransaction.Comments;
				transferTransaction2.TransactionBy.EmployeeID = CurrentUser.Employee.EmployeeID;
				transferTransaction2.Quantity = transferQty;
				if (transferTransaction2.Quantity <= 0.0)
				{
					continue;
				}
				if (m_IsFulfillment)
				{
					text2 = dataRow2["gcDestStockArea"].ToString();
					transferTransaction2.DestinationArea.StockArea = text2;
					result += transferTransaction2.DestinationArea.Load();
					if (transferTransaction2.DestinationArea.StockAreaKey < 2)
					{
						flag2 = false;
					}
					dBOperativeCollection.Clear();
					dBOperativeCollection.Add(new IDOperativeByCommonID("Inventory", "StockInformation.StockArea.StockArea", ComparisonOperator.Equal, m_StockAreaID));
					dBOperativeCollection.Add(new IDOperativeByCommonID("Inventory", "StockInformation.Part.PartNumber", ComparisonOperator.Equal, partNo));
					dBOperativeCollection.Add(new IDOperativeByCommonID("Inventory", "StockInformation.PrimaryLocation", ComparisonOperator.Equal, 'Y'));
					dBOperativeCollection.Add(new IDOperativeByCommonID("Inventory", "StockInformation.IsDeleted", ComparisonOperator.Equal, 0));
					result += stockInformationColl.Load(dBOperativeCollection);
					if (result.IsSuccess && ((ICollection)stockInformationColl).Count > 0)
					{
						transferTransaction2.StockInformation.StockInformationKey = Converter.CastToInt(((IComponentCollection)stockInformationColl)[0].GetProperty("StockInformationKey"));
						result += transferTransaction2.StockInformation.Load();
					}
					else
					{
						flag2 = false;
					}
					dBOperativeCollection.Clear();
					dBOperativeCollection.Add(new IDOperativeByCommonID("Inventory", "StockInformation.StockArea.StockArea", ComparisonOperator.Equal, text2));
					dBOperativeCollection.Add(new IDOperativeByCommonID("Inventory", "StockInformation.Part.PartNumber", ComparisonOperator.Equal, partNo));
					dBOperativeCollection.Add(new IDOperativeByCommonID("Inventory", "StockInformation.PrimaryLocation", ComparisonOperator.Equal, 'Y'));
					dBOperativeCollection.Add(new IDOperativeByCommonID("Inventory", "StockInformation.IsDeleted", ComparisonOperator.Equal, 0));
					result += stockInformationColl.Clear();
					result += stockInformationColl.Load(dBOperativeCollection);
					if (result.IsSuccess && ((ICollection)stockInformationColl).Count > 0)
					{
						transferTransaction2.DestinationStockedPart.StockInformationKey = Converter.CastToInt(((IComponentCollection)stockInformationColl)[0].GetProperty("StockInformationKey"));
						result += transferTransaction2.DestinationStockedPart.Load();
					}
					else
					{
						flag2 = false;
					}
					transferTransaction2.RequisitionLineItem.LineItemSingleKey = Converter.CastToInt(dataRow2["gcKey"]);
				}
				else
				{
					text = dataRow2["gcDestLocation"].ToString();
					transferTransaction2.StockArea.IsDeleted = 0;
					result += transferTransaction2.StockArea.LoadByID();
					transferTransaction2.StockInformation.StockArea = transferTransaction2.StockArea;
					transferTransaction2.StockInformation.IsDeleted = 0;
					transferTransaction2.DestinationArea.IsDeleted = 0;
					result += transferTransaction2.DestinationArea.LoadByID();
					transferTransaction2.DestinationStockedPart.StockArea = transferTransaction2.DestinationArea;
					transferTransaction2.DestinationStockedPart.IsDeleted = 0;
					transferTransaction2.DestinationStockedPart.StockLocation.StockArea = transferTransaction2.DestinationArea;
					transferTransaction2.DestinationStockedPart.StockLocation.IsDeleted = 0;
					transferTransaction2.DestinationStockedPart.StockLocation.LocationName = text;
					result += transferTransaction2.DestinationStockedPart.StockLocation.LoadByID();
					transferTransaction2.DestinationStockedPart.Part.PartNumber = partNo;
					transferTransaction2.DestinationStockedPart.Part.IsDeleted = 0;
					result += transferTransaction2.DestinationStockedPart.Part.LoadByID();
					result += transferTransaction2.DestinationStockedPart.Load();
					if (!flag && transferTransaction2.DestinationStockedPart.StockInformationKey < 2)
					{
						string stringID = "LocationRequired";
						LoadLocalString(ref stringID, stringID, partNo);
						result += OpenMessageBox(stringID);
						flag = true;
					}
					transferTransaction2.StockInformation.StockLocation.IsDeleted = 0;
					transferTransaction2.StockInformation.StockLocation.StockArea = transferTransaction2.StockArea;
					transferTransaction2.StockInformation.StockLocation.LocationName = stockLocationName;
					result += transferTransaction2.StockInformation.StockLocation.LoadByID();
					transferTransaction2.StockInformation.Part.PartNumber = partNo;
					transferTransaction2.StockInformation.Part.IsDeleted = 0;
					result += transferTransaction2.StockInformation.Part.LoadByID();
					result += transferTransaction2.StockInformation.Load();
				}
				if (flag)
				{
					continue;
				}
				if (flag2)
				{
					try
				    {
				        if (transferTransaction2.DestinationStockedPart.StockInformationKey !=
				            transferTransaction2.StockInformation.StockInformationKey)
				        {
				            if (m_htTrackedParts != null && m_htTrackedParts.ContainsKey(partNo))
				            {
				                object[,] properties = (object[,]) m_htTrackedParts[partNo];
				                transferTransaction2.TrackedParts = properties;
				            }
				            transferTransaction2.ProcessCollectionsRecursively = true;
				            var number = 0d;
				            result += transferTransaction2.AddTransfer(ref number);
				            if (result.IsSuccess)
				            {
				                arrayList.Add(transferTransaction2.TransactionNumber);
				                arrayList.Add(transferTransaction2.DestinationStockedPart.Part.PartNumber);
				                arrayList.Add(transferTransaction2.Quantity);
				                m_Transactions.Add(arrayList);
				            }
				            else
				            {
				                flag = true;
				            }
				        }
				    }
                    catch (Exception ex)
				    {
				        OpenErrorBox(ex);
				        flag = true;
				    }
				}
			}
			if (result.IsSuccess && !flag)
			{
				result += transferTransaction2.CommitTransaction("SaveTransfer");
				result += SetViewPage(PagePath + "/MaterialsManager/FinishTransaction.aspx");
			}
			else
			{
				result += transferTransaction2.RollBackTransaction("SaveTransfer");
			    if (result.Code == 1254996L)
			    {
			        var resID = "QuantitiesNotMatch";
			        resID = LoadLocalString(resID, typeof (TransactionsApplet));
			        result = OpenMessageBox(resID);
			    }
			    if (result.Code == 1254994L)
			    {
			        var resID = "TrackedPartsRequired";
			        resID = LoadLocalString(resID, typeof(TransactionsApplet));
			        result = OpenMessageBox(resID);
			    }
			}
			return result;
		}

		public Result OnRowEdit()
		{
			Result result = Result.Success;
			GridState gridState = (GridState)GetControlValueContaining("gTransfer");
			bool flag = true;
			if (gridState.UpdatedRows.Count > 0)
			{
				double num = Converter.CastToDouble(gridState.UpdatedRows[0].Cells["gcTransferQty"].Value);
				string text = gridState.UpdatedRows[0].Cells["gcPartNumber"].Value.ToString();
				var stockInformation = (IStockInformation)NewComponent("Welririx.Inventory.StockInformation");
				if (m_IsFulfillment)
				{
					var lineItemSingle = (ILineItemSingle)NewComponent("Welririx.Inventory.MaterialsManagement.LineItemSingle");
					lineItemSingle.LineItemSingleKey = Converter.CastToInt(gridState.UpdatedRows[0].Cells["gcKey"].Value);
					result += lineItemSingle.Load();
					double num2 = lineItemSingle.Quantity - lineItemSingle.QuantityIssued;
					if (num > num2)
					{
						string resourceID = "TooMuchTransfer";
						result += LoadLocalString(ref resourceID, resourceID);
						result += SetValidationMessage("gTransfer!gcTransferQty", resourceID);
						result += gridState.SetCellValue("_EDITOR_RECORD_", gridState.Columns["gcTransferQty"], num2);
						flag = false;
					}
					var dBOperativeCollection = new DBOperativeCollection();
					dBOperativeCollection.Add(new IDOperativeByCommonID("Inventory", "StockInformation.StockArea.StockArea", ComparisonOperator.Equal, m_StockAreaID));
					dBOperativeCollection.Add(new IDOperativeByCommonID("Inventory", "StockInformation.Part.PartNumber", ComparisonOperator.Equal, text));
					dBOperativeCollection.Add(new IDOperativeByCommonID("Inventory", "StockInformation.PrimaryLocation", ComparisonOperator.Equal, 'Y'));
					dBOperativeCollection.Add(new IDOperativeByCommonID("Inventory", "StockInformation.IsDeleted", ComparisonOperator.Equal, 0));
					result += stockInformation.Load(dBOperativeCollection);
				}
				else
				{
					if (!isValidStockItem(GetControlValueContaining<string>("ebDestinationStockArea"), gridState.UpdatedRows[0].Cells["gcDestLocation"].Value.ToString(), text))
					{
						result += SetValidationMessage("gTransfer!gcDestLocation", LoadLocalString("NotStockedAtDestLocation"));
						flag = false;
					}
					string text2 = gridState.UpdatedRows[0].Cells["gcLocation"].Value.ToString();
					string text3 = GetControlValueContaining("ebSourceStockArea").ToString();
					stockInformation.StockArea.StockArea = text3;
					stockInformation.StockArea.IsDeleted = 0;
					result += stockInformation.StockArea.Load();
					stockInformation.Part.PartNumber = text;
					stockInformation.Part.IsDeleted = 0;
					result += stockInformation.Part.Load();
					stockInformation.StockLocation.StockArea = stockInformation.StockArea;
					stockInformation.StockLocation.LocationName = text2;
					result += stockInformation.StockLocation.Load();
					stockInformation.IsDeleted = 0;
					result += stockInformation.LoadByID();
				}
				if (stockInformation.QuantityAvailable < num)
				{
					result += SetValidationMessage("gTransfer!gcTransferQty", LoadLocalString("TransferMoreThanAvailable"));
					flag = false;
				}
			}
			if (flag)
			{
				result += gridState.AcceptEdits();
				result += gridState.SynchronizeDataView("");
				result += gridState.Refresh(true);
			}
			return result;
		}

		public Result OpenTransferInfoviewer(object oNum)
		{
			Result result = Result.Success;
			string text = ((object)GetControlValueContaining(base.VContext.SourceID)).ToString();
			if (text != null)
			{
				result += CallChildApplet("Welririx.Inventory.Transactions.TransactionInfoViewerApplet", null, text);
			}
			return result;
		}

		public Result OnStockAreaPopup()
		{
			Result result = Result.Success;
			string controlVal = ((object)GetControlValueContaining(base.VContext.SourceID)).ToString();
			result += CallChildApplet("Welririx.Inventory.Setup.StockAreaPopupApplet", OnStockAreaPopupClosed, true, controlVal);
			return result;
		}

		public Result OnStockAreaPopupClosed(params object[] parameters)
		{
			Result result = Result.Success;
			if (parameters != null && parameters.Length > 0 && parameters[0] is string text)
			{
				result += SetControlValue(base.VContext.SourceID, text);
				OnDestinationSAUpdate();
			}
			return result;
		}

		public Result OnDestinationSAUpdate()
		{
			Result result = Result.Success;
			var stockInformation = (IStockInformation)NewComponent("Welririx.Inventory.StockInformation");
			var dBOperativeCollection = new DBOperativeCollection();
			var gridState = (GridState)GetControlValueContaining("gTransfer");
			object controlValueContaining = GetControlValueContaining("ebDestinationStockArea");
			if (controlValueContaining != null)
			{
				string controlValString = controlValueContaining.ToString();
				foreach (DataRow dataRow in gridState.Data.Table.Rows)
				{
					dBOperativeCollection.Clear();
					string id = "StockInformation.StockArea.StockArea";
					dBOperativeCollection.Add(new IDOperativeByCommonID("Inventory", id, ComparisonOperator.Equal, controlValString));
					id = "StockInformation.Part.PartNumber";
					dBOperativeCollection.Add(new IDOperativeByCommonID("Inventory", id, ComparisonOperator.Equal, dataRow["gcPartNumber"].ToString()));
					id = "StockInformation.IsDeleted";
					dBOperativeCollection.Add(new IDOperativeByCommonID("Inventory", id, ComparisonOperator.Equal, 0));
					id = "StockInformation.PrimaryLocation";
					dBOperativeCollection.Add(new IDOperativeByCommonID("Inventory", id, ComparisonOperator.Equal, "Y"));
					result = stockInformation.Load(dBOperativeCollection);
					string obj = "";
					if (result.IsSuccess && !result.IsNoDataFound)
					{
						obj = stockInformation.StockLocation.LocationName;
					}
					dataRow["gcDestLocation"] = obj;
				}
				result += gridState.Refresh(true);
			}
			return result;
		}

		public Result MaterialsManagerPreSaveTransfer()
		{
			Result result = Result.Success;
			var transferTransaction = (ITransferTransaction)CompList.GetByID("TransferTransaction");
			var transferTransaction2 = (ITransferTransaction)NewComponent("Welririx.Inventory.TransferTransaction");
			var stockInformationColl = (IStockInformationCollection)NewComponent("Welririx.Inventory.StockInformationCollection");
			var dBOperativeCollection = new DBOperativeCollection();
			var gridState = (GridState)GetControlValueContaining("gTransfer");
			LotStockParts = new Dictionary<int, LotSerializeStatus>();
			if (gridState != null)
			{
				foreach (DataRow dataRow in gridState.Data.Table.Rows)
				{
					string text = dataRow["gcPartNumber"].ToString();
					transferTransaction2.Clear();
					transferTransaction2.StockArea.StockArea = transferTransaction.StockArea.StockArea;
					transferTransaction2.StockArea.IsDeleted = 0;
					result += transferTransaction2.StockArea.LoadByID();
					if (m_IsFulfillment)
					{
						dBOperativeCollection.Clear();
						dBOperativeCollection.Add(new IDOperativeByCommonID("Inventory", "StockInformation.StockArea.StockArea", ComparisonOperator.Equal, m_StockAreaID));
						dBOperativeCollection.Add(new IDOperativeByCommonID("Inventory", "StockInformation.Part.PartNumber", ComparisonOperator.Equal, text));
						dBOperativeCollection.Add(new IDOperativeByCommonID("Inventory", "StockInformation.PrimaryLocation", ComparisonOperator.Equal, 'Y'));
						dBOperativeCollection.Add(new IDOperativeByCommonID("Inventory", "StockInformation.IsDeleted", ComparisonOperator.Equal, 0));
						result += stockInformationColl.Load(dBOperativeCollection);
						if (result.IsSuccess && ((ICollection)stockInformationColl).Count > 0)
						{
							transferTransaction2.StockInformation.StockInformationKey = Converter.CastToInt(((IComponentCollection)stockInformationColl)[0].GetProperty("StockInformationKey"));
							result += transferTransaction2.StockInformation.Load();
						}
					}
					else
					{
						string name = dataRow["gcLocation"].ToString();
						transferTransaction2.StockInformation.StockArea = transferTransaction2.StockArea;
						transferTransaction2.StockInformation.StockArea.IsDeleted = 0;
						result += transferTransaction2.StockInformation.StockArea.LoadByID();
						transferTransaction2.StockInformation.StockLocation.IsDeleted = 0;
						transferTransaction2.StockInformation.StockLocation.StockArea = transferTransaction2.StockArea;
						transferTransaction2.StockInformation.StockLocation.LocationName = name;
						result += transferTransaction2.StockInformation.StockLocation.LoadByID();
						transferTransaction2.StockInformation.Part.IsDeleted = 0;
						transferTransaction2.StockInformation.Part.PartNumber = text;
						result += transferTransaction2.StockInformation.Part.LoadByID();
						transferTransaction2.StockInformation.IsDeleted = 0;
						result += transferTransaction2.StockInformation.LoadByID();
					}
					bool isSerialized = transferTransaction2.StockInformation.Part.IsSerialized;
					bool isTrackedByLotNumber = transferTransaction2.StockInformation.Part.IsTrackedByLotNumber;
					int stockInformationKey = transferTransaction2.StockInformation.StockInformationKey;
					if (isSerialized || isTrackedByLotNumber)
					{
						if (isSerialized && !isTrackedByLotNumber)
						{
							LotStockParts.Add(stockInformationKey, LotSerializeStatus.SerializedOnly);
						}
						else if (!isSerialized && isTrackedByLotNumber != false)
						{
							LotStockParts.Add(stockInformationKey, LotSerializeStatus.LotTrackedOnly);
						}
						else if (isSerialized)
						{
							if (isTrackedByLotNumber)
							{
								LotStockParts.Add(stockInformationKey, LotSerializeStatus.SerializedLotTracked);
							}
						}
					}
				}
				if (LotStockParts.Count == 0)
				{
					result += MaterialsManagerSaveTransfer();
				}
				else
				{
					result += OpenLotStockPartPopup(LotStockParts);
				}
			}
			return result;
		}

		private Result OpenLotStockPartPopup(Dictionary<int, LotSerializeStatus> LotStockParts)
		{
			Result result = Result.Success;
			LotSerializeStatus lotSerializeStatus = default(LotSerializeStatus);
			int num = 0;
			foreach (KeyValuePair<int, LotSerializeStatus> current in LotStockParts)
			{
				num = current.Key;
				lotSerializeStatus = current.Value;
				break;
			}
			LotStockParts.Remove(num);
			switch (lotSerializeStatus)
			{
			case LotSerializeStatus.SerializedOnly:
				result += CallChildApplet("Welririx.Inventory.Transactions.SerializedPartPopupApplet", MaterialsManagerReturnFromPreSaveTransfer, new object[]
				{
					num
				});
				break;
			case LotSerializeStatus.LotTrackedOnly:
				result += CallChildApplet("Welririx.Inventory.Transactions.LotTrackedPartPopupApplet", MaterialsManagerReturnFromPreSaveTransfer, new object[]
				{
					num
				});
				break;
			case LotSerializeStatus.SerializedLotTracked:
				result += CallChildApplet("Welririx.Inventory.Transactions.SerializedLotTrackedPopupApplet", MaterialsManagerReturnFromPreSaveTransfer, new object[]
				{
					num
				});
				break;
			}
			return result;
		}

		public Result MaterialsManagerReturnFromPreSaveTransfer(params object[] info)
		{
			Result result = Result.Success;
			if (info != null && info.Length > 0 && info[0] is GridState)
			{
				var gridState = (GridState)info[0];
				string text = (string)info[1];
				if (gridState != null && gridState.SelectedRows.Count > 0)
				{
					var partCatalog = (IPartCatalog)NewComponent("Welririx.Inventory.PartCatalog");
					partCatalog.PartNumber = text;
					partCatalog.IsDeleted = 0;
					result = partCatalog.LoadByID();
					if (result.IsSuccess && !result.IsNoDataFound)
					{
						bool isSerialized = partCatalog.IsSerialized;
						bool isTrackedByLotNumber = partCatalog.IsTrackedByLotNumber;
						object[,] value = null;
						value = GetTrackedInfo(gridState, isSerialized, isTrackedByLotNumber);
						if (m_htTrackedParts == null)
						{
							m_htTrackedParts = new Hashtable();
							m_htTrackedParts[text] = value;
						}
						else
						{
							m_htTrackedParts[text] = value;
						}
					}
				}
			}
            if (LotStockParts.Count == 0)
            {
                result += MaterialsManagerSaveTransfer();
            }
            else
            {
                result += OpenLotStockPartPopup(LotStockParts);
            }
			return result;
		}

		private Result PopupCount(GridState gs, string sPartColName, out int iPopupCount)
		{
			Result result = Result.Success;
			iPopupCount = 0;
			foreach (DataRow dataRow in gs.Data.Table.Rows)
			{
				string text = dataRow[sPartColName].ToString();
				var partCatalog = (IPartCatalog)NewComponent("Welririx.Inventory.PartCatalog");
				partCatalog.IsDeleted = 0;
				partCatalog.PartNumber = text;
				result += partCatalog.LoadByID();
				if (result.IsSuccess && !result.IsNoDataFound && (partCatalog.IsSerialized || partCatalog.IsTrackedByLotNumber))
				{
					iPopupCount++;
				}
			}
			return result;
		}

		private void DisplayTrackedParts(string sPartNo, ref int numTop)
		{
			string sSerialNumbers = string.Empty;
			string sLotNumbers = string.Empty;
			object[,] value = (object[,])m_htTrackedParts[sPartNo];
			var hashtable = new Hashtable();
			hashtable.Add(sPartNo, value);
			GetSerialAndLotNumbers(hashtable, out sSerialNumbers, out sLotNumbers);
			if (sSerialNumbers != string.Empty || sLotNumbers != string.Empty)
			{
				numTop += 20;
				SetupTrackedPartTemplate(sSerialNumbers, sLotNumbers, numTop);
			}
		}

		private void SetupTrackedPartTemplate(string sSerialNumbers, string sLotNumbers, int iTop)
		{
			var groupBox = (GroupBox)FindControl("gbList");
			if (groupBox != null)
			{
				int num = iTop;
				if (sSerialNumbers != string.Empty)
				{
					var textTemplate = new TextTemplate();
					textTemplate.Width = Unit.Pixel(520);
					textTemplate.Height = Unit.Pixel(28);
					textTemplate.Style.Add("POSITION", "absolute");
					textTemplate.Style.Add("TOP", num + "px");
					textTemplate.Style.Add("LEFT", "20px");
					textTemplate.Template = "{0} {1}";
					groupBox.Controls.Add(textTemplate);
					var label = new Label();
					label.FormatType = EditBox.TextFormats.Formatted;
					label.Text = "Serial #: ";
					label.CssClass = "InventoryStyleClass";
					textTemplate.Labels.Add(label);
					var label2 = new Label();
					label2.FormatType = EditBox.TextFormats.Formatted;
					label2.Text = sSerialNumbers;
					textTemplate.Labels.Add(label2);
					num += 24;
				}
				if (sLotNumbers != string.Empty)
				{
					var textTemplate2 = new TextTemplate();
					textTemplate2.Width = Unit.Pixel(520);
					textTemplate2.Height = Unit.Pixel(28);
					textTemplate2.Style.Add("POSITION", "absolute");
					textTemplate2.Style.Add("TOP", num + "px");
					textTemplate2.Style.Add("LEFT", "20px");
					textTemplate2.Template = "{0} {1}";
					groupBox.Controls.Add(textTemplate2);
					var label3 = new Label();
					label3.FormatType = EditBox.TextFormats.Formatted;
					label3.Text = "Lot #: ";
					label3.CssClass = "InventoryStyleClass";
					textTemplate2.Labels.Add(label3);
					var label4 = new Label();
					label4.FormatType = EditBox.TextFormats.Formatted;
					label4.Text = sLotNumbers;
					textTemplate2.Labels.Add(label4);
				}
			}
		}

		public override Result DefaultCloseRule()
		{
			Result result = CloseModalView(m_ParentId, "Welririx.Inventory.MaterialsManagement.MaterialsManagerInfoviewerApplet", "SearchOnReturnFromAction", null);
			return result;
		}

        public Result OnLocationPopup()
		{
			Result result = Result.Success;
			string selectedStockArea = GetControlValContaining<string>("ebDestinationStockArea");
			string selectedPartNumber = GetControlValueContaining<string>(VContext.SourceID);
			var gridState = (GridState)GetControlValue("gTransfer");
			int editorKey = Converter.CastToInt(gridState.EditorKey);
			string changeParent = gridState.Data.Table.AsEnumerable().Where(p => p.Field<int>("gcKey") == editorKey).Select(p => p.Field<string>("gcPartNumber")).First();
			result = CallChildApplet("Welririx.Inventory.Transactions.ShowAreaPartLocationApplet", OnSelectLocation, new object[]
			{
				selectedStockArea,
				selectedPartNumber,
                changeParent.ToString(),
				"Stock Location Popup",
				true
			});
			return result;
		}

		public Result OnSelectLocation(params object[] obj)
		{
			Result result = Result.Success;
			if (obj != null && obj.Length > 0 && obj[0] is GridState)
			{
				var gridState = (GridState)obj[0];
				if (gridState.SelectedRows.Count > 0)
				{
					string text = gridState.SelectedRows[0].Cells["StockInformation.StockLocation.LocationName"].Value.ToString();
					result = SetControlValueContaining(base.VContext.SourceID, text);
				}
			}
			return result;
		}
	}
}
