/*
 * Shows the lots of one part that still have quantity, lets the user enter a used quantity per
 * lot, and hands the selected grid rows back to the calling applet. The calling applet picks an
 * InitView overload, which stores the stock key and, optionally, the transaction type ("RFI" or
 * "RFD"), transaction number, popup count and AssDis part before the modal window opens. Those
 * fields are written to state after each request and read back on the next, so every handler sees
 * them. InitialLoad resolves the part number, offers a link when untracked parts exist, and fills
 * the grid through PerformSearch. ConvertParts and ReturnFromConvertParts turn untracked quantity
 * into tracked lots and then refresh the grid.
 */
using System;
using Welririx;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Controls;
using Welririx.Core.Data;
using System.Data;
using System.Web.UI;

namespace Welririx.Inventory.Transactions
{
	public class LotTrackedPartPopupApplet : Welririx.UI.Web.ChildVisualApplet
	{
		/// <summary>
		/// A key above 1 makes InitialLoad read the part from this stock record; when no
		/// transaction type is set, it also selects the stock-lot query and conversion path.
		/// </summary>
		private int m_StockInfoKey;
		/// <summary>
		/// Holds "RFI", "RFD" or null, and picks the SQL in PerformSearch, the count in
		/// CheckUntrackedParts and the conversion in ReturnFromConvertParts.
		/// </summary>
		private string m_TranType;
		private int m_TranNo;
		private string m_AssDisPart;
		private string m_PartNo;
		private double m_UntrackedQty;
		//This count indicates the number of popup calls for a transaction.  Due to pop-up calls being
		//trigerred by multiple events multiple times, this count will ensure it only happens once.
		private int m_PopupCount = int.MaxValue;

		protected override string PageUrl
		{
			get { return PagePath + "/SerializedLotTracked/LotTrackedPartPopup.aspx"; }
		}
		
		protected override Result SetDefaultValues()
		{
			return base.SetDefaultValues();
		}

		public override Result InitView()
		{
			// Each overload assigns its fields before it reaches this call, so the values exist
			// when the window's first load runs.
			return OpenModalWindow(PageUrl, 600, 536, "Lot-Tracked Part Popup");
		}

		public Result InitView(int iStockInfoKey)
		{			
			Result res = Result.Success;
			m_StockInfoKey = iStockInfoKey;
			res = InitView();
			return res;
		}

		public Result InitView(int iStockInfoKey, int iPopupCount)
		{			
			Result res = Result.Success;
			// Assigned before chaining, so the stock key is set by the inner overload and both
			// values are in place when the window opens.
			m_PopupCount = iPopupCount;
			res = InitView(iStockInfoKey);
			return res;
		}

		//Works for RFA Transactions.
		public Result InitView(int iStockInfoKey, int iPopupCount, string sAssDisPart)
		{
			Result res = Result.Success;
			m_AssDisPart = sAssDisPart;
			res = InitView(iStockInfoKey,iPopupCount);
			return res;
		}
		
		//Works for RFI & RFD Transactions.	
		public Result InitView(int iStockInfoKey, string sTranType, int iTranNo)
		{			
			Result res = Result.Success;
			// This path leaves m_PopupCount at int.MaxValue and m_AssDisPart null, and OnSelect
			// passes both back unchanged.
			m_TranType = sTranType;
			m_TranNo = iTranNo;
			res = InitView(iStockInfoKey);
			return res;
		}

		protected override Result InitialLoad()
		{
			Result res = Result.Success;
			res = base.InitialLoad();

			if (res.IsSuccess)
			{
                //Get Part No
                if (m_StockInfoKey > 1)
                {
                    // Only stock keys above 1 read the part from stock; a key of 0 or 1 with type
                    // "RFD" reads it from the issue transaction, and any other case leaves
                    // m_PartNo null.
                    IStockInformation stock = (IStockInformation)NewComponent("Welririx.Inventory.StockInformation");
                    stock.StockInformationKey = m_StockInfoKey;
                    stock.LoadByKey();

                    m_PartNo = stock.Part.PartNumber;
                }
                else if (m_TranType == "RFD")
                {
                    // a direct shipment has no stock bucket: the part is the shipment's
                    IIssueTransaction shipment = (IIssueTransaction)NewComponent("Welririx.Inventory.IssueTransaction");
                    shipment.TransactionNumber = m_TranNo;
                    shipment.LoadByKey();
                    m_PartNo = shipment.Part.PartNumber;
                }

				EditBox PartNo = (EditBox)FindControl("ebPartNumber");
				if (PartNo!=null)
				{
                    PartNo.Text = m_PartNo;
				}

                // The untracked count is read only for users with this privilege; for anyone else
                // the link stays hidden and m_UntrackedQty stays 0.
                if (CurrentUser.HasAccess((int)TransactionSecurityPrivileges.TransactionsGenerateLines4SerializedLotTracked))
                {
                    double dUntrackedParts;
                    res = CheckUntrackedParts(out dUntrackedParts);                    

                    //If untracked part is more than 0 then show link to enter the tracked information
                    if (res.IsSuccess && dUntrackedParts > 0)
                    {
                        TextTemplate ttTrackInfo = (TextTemplate)FindControl("ttTrackInfo");
                        ttTrackInfo.Visible = true;
                        // The double is printed with its default format, so a count of 2.5 reads
                        // "There are 2.5 untracked parts.".
                        ttTrackInfo.Labels[0].Text = "There are " + dUntrackedParts.ToString() + " untracked parts.";
                        ttTrackInfo.Labels[1].Text = "Click Here";
                        ttTrackInfo.Labels[2].Text = "to enter tracked information.";

                        // ConvertParts later passes this value to the child applet as the quantity
                        // to track.
                        m_UntrackedQty = dUntrackedParts;
                    }
                }

				if (res.IsSuccess)
				{
					// The grid is filled only when the base load and the untracked check both
					// succeed.
					res = PerformSearch();
				}
			}
			return res;
		}

		protected override void SaveStateSettings()
		{
			base.SaveStateSettings();
			// Each key here must be spelled the same in RetrieveStateSettings and
			// CleanUpStateSettings, including "SV_STKOCKINFO".
			SaveStateValue("SV_STKOCKINFO",m_StockInfoKey);
			SaveStateValue("SV_TRANTYPE",m_TranType);
			SaveStateValue("SV_TRANNO",m_TranNo);
			SaveStateValue("SV_PopupCount",m_PopupCount);
			SaveStateValue("SV_AssDisPart",m_AssDisPart);
			SaveStateValue("SV_PartNo",m_PartNo);
			SaveStateValue("SV_UntrackedQuantity",m_UntrackedQty);
		}
		
		protected override Result RetrieveStateSettings()
		{
			Result res = Result.Success;

			res = base.RetrieveStateSettings();
			// Unboxing needs the exact stored type, so each cast matches the field type saved in
			// SaveStateSettings.
			m_StockInfoKey = (int)GetStateValue("SV_STKOCKINFO");
			m_TranType = (string)GetStateValue("SV_TRANTYPE");
			m_TranNo = (int)GetStateValue("SV_TRANNO");
			m_PopupCount = (int)GetStateValue("SV_PopupCount");
			m_AssDisPart = (string)GetStateValue("SV_AssDisPart");
			m_PartNo = (string)GetStateValue("SV_PartNo");
			m_UntrackedQty = (double)GetStateValue("SV_UntrackedQuantity");

			return res;
		}
		
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
			ClearStateValue("SV_STKOCKINFO");
			ClearStateValue("SV_TRANTYPE");
			ClearStateValue("SV_TRANNO");
			ClearStateValue("SV_PopupCount");
			ClearStateValue("SV_AssDisPart");
			ClearStateValue("SV_PartNo");
			ClearStateValue("SV_UntrackedQuantity");
		}
		
		public Result PerformSearch()
		{
			Result res = Result.Success;
			string sSQL = string.Empty;
			DataSet ds = new DataSet();
			GridState gdSearch = null;

			Grid gdSearchCtrl = (Grid)FindControl("gdSearch");
			if ( gdSearchCtrl == null)
			{
				// When the server grid control is not found, the grid's state value is used
				// instead and its rows are cleared so the refill does not add to old rows.
				gdSearch = (GridState)GetControlValueContaining("gdSearch");
				if ( gdSearch != null )
				{
					gdSearch.ClearData();
				}
			}

			// If neither form of the grid exists, no query runs and Success is returned.
			if ( gdSearchCtrl != null ||  gdSearch != null)
			{
                DataTable dt = new DataTable();
				DBParameterCollection parameters = new DBParameterCollection();

				dt.Columns.Add("gcKey",typeof(int));
				dt.Columns.Add("gcLotNumber",typeof(string));
				dt.Columns.Add("gcQtyAvailable",typeof(double));
				// OnQuantityUpdate writes through gdSearch.Columns[3], which matches gcQtyUsed in
				// this column order.
				dt.Columns.Add("gcQtyUsed",typeof(double));
				dt.Columns.Add("gcExpDate",typeof(DateTime));

				if(m_TranType == "RFI")
				{									
					// RFI negates the lot quantity before subtracting returns: a row with QTY -5
					// and QTYRETURN 2 gives 3, while the RFD query adds QTY as stored, so 5 and 2
					// give 3.
					if (CurrentUser.GetProvider().PlatformVendor == PlatformVendor.SQLSERVER)
					{
						// ISNULL and NVL are the SQL Server and Oracle forms of the same rule: a
						// null return counts as 0.
						sSQL = "SELECT LOT.LOTNO, SUM(-LOTTRN.QTY - ISNULL(LOTTRN.QTYRETURN, 0)) QTYAVAIL, LOT.EXPDATE";	
					}
					else if(CurrentUser.GetProvider().PlatformVendor == PlatformVendor.ORACLE)
					{
						sSQL = "SELECT LOT.LOTNO, SUM(-LOTTRN.QTY - NVL(LOTTRN.QTYRETURN, 0)) QTYAVAIL, LOT.EXPDATE";
					}
					
					sSQL += " FROM INVENTORY.PRTLTTN LOTTRN, INVENTORY.PRTLOT LOT";					
					sSQL += " WHERE LOTTRN.STKLOTKEY = LOT.STKLOTKEY";
					sSQL += " AND LOTTRN.TRNNO = " + m_TranNo;
					sSQL += " AND LOT.LOTNO IS NOT NULL";					
				}
				else if(m_TranType == "RFD")
				{
					if(CurrentUser.GetProvider().PlatformVendor == PlatformVendor.SQLSERVER)
					{
						sSQL = "SELECT LOT.LOTNO, SUM(LOTTRN.QTY - ISNULL(LOTTRN.QTYRETURN, 0)) QTYAVAIL, LOT.EXPDATE";	
					}
					else if(CurrentUser.GetProvider().PlatformVendor == PlatformVendor.ORACLE)
					{
						sSQL = "SELECT LOT.LOTNO, SUM(LOTTRN.QTY - NVL(LOTTRN.QTYRETURN, 0)) QTYAVAIL, LOT.EXPDATE";
					}
					
					sSQL += " FROM INVENTORY.PRTLTTN LOTTRN, INVENTORY.PRTLOT LOT";					
					sSQL += " WHERE LOTTRN.STKLOTKEY = LOT.STKLOTKEY";
					sSQL += " AND LOTTRN.TRNNO = " + m_TranNo;
					sSQL += " AND LOT.LOTNO IS NOT NULL";
				}
				else
				{
					// Without a transaction type, availability is the summed lot stock for the
					// stock key.
					sSQL = "SELECT LOT.LOTNO, SUM(SL.QTY) AS QTYAVAIL, LOT.EXPDATE";

					sSQL += " FROM INVENTORY.PRTLTSK SL, INVENTORY.PRTLOT LOT";
					sSQL += " WHERE SL.STKLOTKEY = LOT.STKLOTKEY";
					sSQL += " AND SL.STKKEY = " + m_StockInfoKey;
					sSQL += " AND LOT.LOTNO IS NOT NULL";
				}
				
				string sSearchLotNumber = Core.Converter.CastToString(GetControlValue("ebLotNumber"));
				string sSearchExpDate = Core.Converter.CastToString(GetControlValue("ebExpDate"));
				if(sSearchLotNumber != "")
				{
					// The filters are bound as parameters, and LIKE lets the user type a pattern
					// with wildcards.
					sSQL = sSQL + " AND LOT.LOTNO LIKE @LOTNO";
					parameters.Add(new DBParameter("@LOTNO",sSearchLotNumber));
				}
				if(sSearchExpDate != "")
				{					
					DateTime dtExpDate = Convert.ToDateTime(sSearchExpDate);
					// A date that equals NullDefault.DateTimeDefault adds no date filter.
					if (dtExpDate != NullDefault.DateTimeDefault)
					{
						sSQL += " AND LOT.EXPDATE = @EXPIREDATE";
						parameters.Add(new DBParameter("@EXPIREDATE",dtExpDate));						
					}
				}
				// One result row per lot number and expiry date pair.
				sSQL += " GROUP BY LOT.LOTNO, LOT.EXPDATE";

				res = DataServices.ExecSQL(CurrentUser.GetProvider(),sSQL,parameters,out ds);

				if (res.IsSuccess && !res.IsNoDataFound)
				{
					// gcKey numbers only the rows that are kept, starting at 1: lots with 4, 0 and
					// 2 available get keys 1 and 2. OnQuantityUpdate uses this key to find the
					// row.
					int index = 1;
					foreach(DataRow row in ds.Tables[0].Rows)
					{
						string lotNo = row["LOTNO"].ToString();

						double dQtyAvail = 0;
						// A DBNull value prints as an empty string, so a null sum is read as 0 and
						// a null date as NullDefault.DateTimeDefault.
						if(row["QTYAVAIL"].ToString() != "")
						{
							dQtyAvail = (Core.Converter.CastToDouble(row["QTYAVAIL"]));
						}

						DateTime exDate = NullDefault.DateTimeDefault;
						if(row["EXPDATE"].ToString() != "")
						{
							exDate = Convert.ToDateTime(row["EXPDATE"]);
						}
						// Lots with nothing available are dropped, and each kept row starts with 0
						// used.
						if(dQtyAvail > 0)
						{
							dt.Rows.Add(new object[] {index++, lotNo, dQtyAvail, 0, exDate});
						}
					}

					if ( gdSearchCtrl != null)
					{
						gdSearchCtrl.AddData(dt);
					}
					else if (gdSearch != null )
					{
						gdSearch.AddData(dt);
					}
				}
			}
			
			return res;
		}

		public Result OnQuantityUpdate()
		{
			Result res = Result.Success;

			GridState gdSearch = (GridState)GetControlValueContaining("gdSearch");
			if (gdSearch != null)
			{
				// Only the first updated row is checked.
				double dQtyAvailable = Core.Converter.CastToDouble(gdSearch.UpdatedRows[0].Cells["gcQtyAvailable"].Value);
				double dqtyUsed = Core.Converter.CastToDouble(gdSearch.UpdatedRows[0].Cells["gcQtyUsed"].Value);

				// With 3 available, entering 4 shows a message and changes nothing; entering 2.5
				// stores "2.5000" in the used column.
				if (dqtyUsed > dQtyAvailable)
				{
					this.OpenMessageBox("Quantity used exceeds available quantity.");
				}
				else
				{
					res = gdSearch.SetCellValue(gdSearch.UpdatedRows[0].Cells["gcKey"].Value, gdSearch.Columns[3], string.Format("{0:0.0000}",dqtyUsed));
					// Results are combined with +=, so the edit is accepted and the view synced
					// even if the cell write fails.
					res += gdSearch.AcceptEdits();
					res += gdSearch.SynchronizeDataView("");
				}
			}

			return res;
		}
		
		public Result OnSelect()
		{			
			Result res = Result.Success;

			GridState gdSearch = (GridState)GetControlValueContaining("gdSearch");			
			if(gdSearch != null && gdSearch.SelectedRows.Count > 0)
			{
				// The caller receives the grid state with its selected rows, plus the part number,
				// popup count, AssDis part and stock key.
				res = CloseModalView(gdSearch,m_PartNo,m_PopupCount,m_AssDisPart, m_StockInfoKey);	
			}
			else
			{				
				res = OpenMessageBox("Select a row from the grid.");
			}

			return res;
		}
		
		public void OnClear()
		{
			// Only the filter boxes are reset; the grid keeps its rows until PerformSearch runs
			// again.
			SetControlValue("ebLotNumber", "");
			SetControlValue("ebExpDate", "");

			this.Page.AddCommand( new UI.Web.Controls.CmdSetFocus("ebLotNumber"));
		}
		
		/// <summary>
		/// Check whether any untracked parts exist
		/// </summary>		
		private Result CheckUntrackedParts(out double dUntrackedParts)
		{
			Result res = Result.Success;
			dUntrackedParts = 0;

			// The count is read by transaction for RFI and RFD and by stock key otherwise; if no
			// component is created it stays 0, and Success is always returned.
			if(m_TranType == "RFI")
			{
                IIssueTransaction issue = (IIssueTransaction)NewComponent("Welririx.Inventory.IssueTransaction");
				if (issue != null)
				{
					dUntrackedParts = issue.GetUntrackedPartsForIssue(m_TranNo);
				}
			}
			else if(m_TranType == "RFD")
			{
                IReceiptTransaction receipt = (IReceiptTransaction)NewComponent("Welririx.Inventory.ReceiptTransaction");
				if (receipt!=null)
				{
					dUntrackedParts = receipt.GetUntrackedPartsForDirectShipment(m_TranNo);
				}
			}
			else
			{
				IReceiptTransaction receipt = (IReceiptTransaction)NewComponent("Welririx.Inventory.ReceiptTransaction");
				if (receipt!=null)
				{
					dUntrackedParts = receipt.GetTotalUntrackedParts(m_StockInfoKey);
				}
			}

			return res;
		}

		public Result ConvertParts()
		{
			Result res = Result.Success;
            //Load StockInformation to get Part Key
            IStockInformation stock = (IStockInformation)NewComponent("Welririx.Inventory.StockInformation");
            stock.StockInformationKey = m_StockInfoKey;
            // RFD loads the part by its number, not by stock key, which matches the RFD lookup in
            // InitialLoad that does not depend on a stock record.
            stock.Part.PartNumber = m_PartNo;
            stock.Part.IsDeleted = 0;
            res = m_TranType == "RFD" ? stock.Part.LoadByID() : stock.LoadByKey();
            
            if (res.IsSuccess && !res.IsNoDataFound)
            {
			   // The child applet receives the untracked quantity, the part key and true, and
			   // ReturnFromConvertParts runs when it closes.
			   res += CallChildApplet("Welririx.Inventory.Transactions.LotTrackedPartApplet",
				new Welririx.UI.Web.Events.EventDelegate(ReturnFromConvertParts),
				m_UntrackedQty,
				stock.Part.PartKey,
				true);
            }
			return res;
		}
		
		public Result ReturnFromConvertParts(params object[] info)
		{
			Result res = Result.Success;

			// The first returned value must be a string session key; anything else ends the
			// handler with Success and no change.
			if (info != null && info.Length > 0 && info[0] is string)
			{
				string sSessionKey = (string)info[0];
				object objArr = SessionUtils.GetDatabaseSessionValue(VContext.Session, CurrentUser, sSessionKey);

				if (objArr != null)
				{
					// The session value is expected to be a two-dimensional object array of
					// tracked-part rows.
					object[,] arrTrackedParts = (object[,])objArr;

					if (arrTrackedParts != null)
					{
						if(m_TranType == "RFI")
						{
                            IIssueTransaction issue = (IIssueTransaction)NewComponent("Welririx.Inventory.IssueTransaction");

							if (issue != null)
							{
								// OverrideSerial is set on each component before its conversion
								// call.
								issue.OverrideSerial = true;
								res = issue.ConvertToTrackedParts(m_TranNo, m_StockInfoKey, arrTrackedParts);
							}
						}
						else if(m_TranType == "RFD")
						{
                            IReceiptTransaction receipt = (IReceiptTransaction)NewComponent("Welririx.Inventory.ReceiptTransaction");

							if (receipt!=null)
							{
								receipt.OverrideSerial = true;
								res = receipt.ConvertPartsForDirectShipment(m_TranNo, m_StockInfoKey, arrTrackedParts);
							}
						}
						else
						{
                            IReceiptTransaction receipt = (IReceiptTransaction)NewComponent("Welririx.Inventory.ReceiptTransaction");

							if (receipt!=null)
							{
								receipt.OverrideSerial = true;
								res = receipt.ConvertToTrackedParts(m_StockInfoKey, arrTrackedParts);
							}
						}

						// After a successful conversion the grid is reloaded so new lots appear;
						// for code 1254898 the localized "ExceededUntrackedParts" text is shown,
						// and any other failure is returned unchanged.
						if(res.IsSuccess)
						{
							res = PerformSearch();
						}
						else if(res.Code == 1254898L)
						{
							string sMessage = "ExceededUntrackedParts";
							LoadLocalString( ref sMessage, sMessage, new string[0] );
							res = OpenMessageBox(sMessage);
						}
					}
				}
			}

			return res;
		}
	
	}
}
