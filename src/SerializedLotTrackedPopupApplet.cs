/*
 * Lets a user pick a serial/lot row for one part, found either through a stock bucket or through
 * an issue or direct-shipment transaction, and hands the chosen row back to the caller when the
 * popup closes. Each InitView overload stores its arguments in fields and then opens the modal
 * page. The fields survive between requests through the Save, Retrieve and CleanUp state methods.
 * InitialLoad finds the part number, can report an untracked quantity, and fills the grid through
 * PerformSearch. ConvertParts opens a child applet for the untracked quantity, and
 * ReturnFromConvertParts converts what was entered there and refreshes the grid.
 */
namespace Welririx.Inventory.Transactions
{
    using System;
    using System.Data;
    using System.Web;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
    using Welririx.Core;
    using Welririx.Core.Utils;
    using Welririx.Core.Data;
    using Welririx.Core.Business;
    using Welririx.UI.Web;
    using Welririx.UI.Web.Utils;
    using Welririx.UI.Web.Events;
    using Welririx.UI.Web.Controls;
    using Welririx.UI.Web.Forms;

	public class SerializedLotTrackedPopupApplet : ChildVisualApplet
	{
		/// <summary>
		/// Stays 0 unless an InitView overload sets it; InitialLoad and PerformSearch treat only
		/// values above 1 as a real stock bucket.
		/// </summary>
		private int m_StockInfoKey=0; 
		/// <summary>
		/// Compared against "RFI" and "RFD" only. Any other value, null included, takes the
		/// stock-bucket or receipt branch in PerformSearch, CheckUntrackedParts and
		/// ReturnFromConvertParts.
		/// </summary>
		private String m_TranType; 
		private int m_TranNo=0;
		private String m_AssDisPart;
		/// <summary>
		/// Stays int.MaxValue when no overload supplies an index; it is only passed on to
		/// CloseModalView.
		/// </summary>
		private int m_PopupCount = int.MaxValue;
		private String m_PartNo;
		/// <summary>
		/// Set only when InitialLoad finds untracked parts for a user with the generate-lines
		/// privilege; ConvertParts passes it to the child applet as the quantity.
		/// </summary>
		private double m_UntrackedQty=0;

		public SerializedLotTrackedPopupApplet()
		{
		}

	
		protected override string PageUrl
		{
			get
			{
				return this.PagePath +"/SerializedLotTracked/SerializedLotTrackedPopup.aspx";
			}
		}
		
		public override Result  InitView()
		{
			// Every other overload assigns its fields before it reaches this call, so the page
			// opens with all values already in place.
			return OpenModalWindow(PageUrl, 600, 536, "Serialized and Lot-Tracked Popup");
		}

		/// <summary>
		/// Initializes the popup applet
		/// </summary>
		/// <param name="iStockInfoKey">Stock Information Key</param>
		public Result InitView(int iStockInfoKey)
		{
			Result result = Result.Success;
			m_StockInfoKey = iStockInfoKey;
			result = InitView();
			return result;
		}

		/// <summary>
		/// Initializes the popup applet
		/// </summary>
		/// <param name="iStockInfoKey">Stock Information</param>
		/// <param name="iPopupCount">Index into Arraylist that stores the popupdata</param>
		public Result InitView(int iStockInfoKey, int iPopupCount)
		{
			Result result = Result.Success;
			m_PopupCount = iPopupCount;
			result = InitView(iStockInfoKey);
			return result;
		}

		/// <summary>
		/// Initializes the popup applet
		/// </summary>
		/// <param name="iStockInfoKey">Stock Information key</param>
		/// <param name="iPopupCount">Index into Arraylist that stores the popupdata</param>
		/// <param name="sAssDisPart">Assemble/Disassemble flag for popup</param>
		public Result InitView(int iStockInfoKey, int iPopupCount, String sAssDisPart)
		{
			Result result = Result.Success;
			m_AssDisPart = sAssDisPart;
			result = InitView(iStockInfoKey,iPopupCount);
			return result;
		}

		/// <summary>
		/// Used for transaction-based lookups; m_PopupCount and m_AssDisPart keep their defaults on
		/// this path.
		/// </summary>
		public Result InitView(int iStockInfoKey, String sTranType, int iTranNo)
		{
			Result result = Result.Success;
			m_TranType = sTranType;
			m_TranNo = iTranNo;
			result = InitView(iStockInfoKey);
			return result;
		}

		protected override void SaveStateSettings()
		{
			base.SaveStateSettings();
			
			// The same key strings must be used here, in RetrieveStateSettings and in
			// CleanUpStateSettings, or a value is lost or left behind.
			this.SaveStateValue("SV_STKOCKINFO", m_StockInfoKey);
			this.SaveStateValue("SV_TRANTYPE", m_TranType);
			this.SaveStateValue("SV_TRANNO", m_TranNo);
			this.SaveStateValue("SV_PopupCount", m_PopupCount);
			this.SaveStateValue("SV_AssDisPart", m_AssDisPart);
			this.SaveStateValue("SV_PartNo", m_PartNo);
			this.SaveStateValue("SV_UntrackedQuantity", m_UntrackedQty);
			
		}

		protected override Result RetrieveStateSettings()
		{
			Result result = Result.Success;
			result = base.RetrieveStateSettings();
			
			// Each cast must match the type saved above (int, string or double), because unboxing
			// to a different value type throws.
			m_StockInfoKey = (int)GetStateValue("SV_STKOCKINFO");
			m_TranType = (string)GetStateValue("SV_TRANTYPE");
			m_TranNo = (int)GetStateValue("SV_TRANNO");
			m_PopupCount = (int)GetStateValue("SV_PopupCount");
			m_AssDisPart = (string)GetStateValue("SV_AssDisPart");
			m_PartNo = (string)GetStateValue("SV_PartNo");
			m_UntrackedQty = (double)GetStateValue("SV_UntrackedQuantity");

			return result;
		}
		
				
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
			
			this.ClearStateValue("SV_STKOCKINFO");
			this.ClearStateValue("SV_TRANTYPE");
			this.ClearStateValue("SV_TRANNO");
			this.ClearStateValue("SV_PopupCount");
			this.ClearStateValue("SV_AssDisPart");
			this.ClearStateValue("SV_PartNo");
			this.ClearStateValue("SV_UntrackedQuantity");

		}

		protected override Result InitialLoad()
		{
			Result resOverall = Result.Success;
			resOverall = base.InitialLoad();
			if(resOverall.IsSuccess)
			{				
				// A key of 0 or 1 is not treated as a stock bucket. In that case an RFD
				// transaction supplies the part instead, and otherwise m_PartNo is left unset.
				if (m_StockInfoKey > 1)
				{
					IStockInformation stkInfo = (IStockInformation)NewComponent("Welririx.Inventory.StockInformation");
					stkInfo.StockInformationKey = m_StockInfoKey;
					stkInfo.LoadByKey();
					m_PartNo = stkInfo.Part.PartNumber;
				}
				else if (m_TranType == "RFD")
				{
					// a direct shipment has no stock bucket: the part is the shipment's
					IIssueTransaction shipment = (IIssueTransaction)NewComponent("Welririx.Inventory.IssueTransaction");
					shipment.TransactionNumber = m_TranNo;
					shipment.LoadByKey();
					m_PartNo = shipment.Part.PartNumber;
				}

				EditBox partNo = (EditBox) FindControl("ebPartNumber");
				if (partNo != null)
				{
					partNo.Text = m_PartNo;
				}

				// The untracked check runs only with this privilege. If CheckUntrackedParts fails,
				// the search below is skipped.
				if(CurrentUser.HasAccess((int)TransactionSecurityPrivileges.TransactionsGenerateLines4SerializedLotTracked))
				{
					double dUntrackedParts = 0;
					resOverall = CheckUntrackedParts(out dUntrackedParts);
					if(resOverall.IsSuccess && dUntrackedParts > 0)
					{
						TextTemplate trackInfo = (TextTemplate)FindControl("ttTrackInfo");
						trackInfo.Visible = true;
						// With 3 untracked parts the three labels read "There are 3 untracked
						// parts.", "Click Here", "to enter tracked information."
						trackInfo.Labels[0].Text = "There are "+dUntrackedParts+" untracked parts.";
						trackInfo.Labels[1].Text = "Click Here";
						trackInfo.Labels[2].Text = "to enter tracked information.";
						m_UntrackedQty = dUntrackedParts;
					}
				}
				
				if(resOverall.IsSuccess)
					resOverall = PerformSearch();
			}
			return resOverall;
		}
		
		/// <summary>
		/// Fills the search grid with serial/lot rows. If the grid control is not on the current
		/// page, this works on the GridState held as a control value and clears its old rows first.
		/// If neither is found, nothing is queried and Success is returned.
		/// </summary>
		public Result PerformSearch()
		{
			Result result = Result.Success;
			string qry = string.Empty;
			DataSet dsVal = new DataSet();
			GridState gsState = null;

			Grid gdSearch = (Grid)FindControl("gdSearch");
			if( gdSearch == null)
			{
				gsState = (GridState) GetControlValueContaining("gdSearch");
				if(gsState != null)
					gsState.ClearData();
			}

			if(gdSearch != null || gsState != null)
			{
				// An RFI transaction with no stock key above 1 does not reach the query.
				if(m_StockInfoKey > 1 || m_TranType == "RFD")
				{
					DataTable dtSerialLot = new DataTable ();
					DBParameterCollection dbParams = new DBParameterCollection ();
			
					// The gcStockLotKey column gets a running row number starting at 1, not the
					// key from the database.
					dtSerialLot.Columns.Add("gcStockLotKey", typeof(int));
					dtSerialLot.Columns.Add("gcSerialNumber", typeof(string));
					dtSerialLot.Columns.Add("gcLotNumber", typeof(string));
					dtSerialLot.Columns.Add("gcExpDate", typeof(DateTime));							
				
					// Transaction path: lots linked to the transaction number that have no
					// returned quantity. The three filter boxes are ignored here.
					if(m_TranType == "RFI" || m_TranType == "RFD")
					{
						qry = "SELECT LOT.SERNO, LOT.LOTNO, LOT.EXPDATE";
						qry += " FROM INVENTORY.PRTLTTN LOTTRN, INVENTORY.PRTLOT LOT";
						qry += " WHERE LOTTRN.STKLOTKEY = LOT.STKLOTKEY";
						qry += " AND LOTTRN.TRNNO = "+m_TranNo;
						qry += " AND ( LOTTRN.QTYRETURN IS NULL OR LOTTRN.QTYRETURN = 0 )";
						qry += " AND LOT.SERNO IS NOT NULL AND LOT.LOTNO IS NOT NULL";
					}
					else
					{
						// Stock path: lots in the bucket with a positive quantity, narrowed by
						// optional filters that are bound as parameters.
						qry = "SELECT LOT.SERNO, LOT.LOTNO, LOT.EXPDATE";
						qry += " FROM INVENTORY.PRTLTSK STKLOT, INVENTORY.PRTLOT LOT";
						qry += " WHERE STKLOT.STKLOTKEY = LOT.STKLOTKEY";
						qry += " AND STKLOT.STKKEY = "+m_StockInfoKey+" AND STKLOT.QTY > 0";
						qry += " AND LOT.SERNO IS NOT NULL AND LOT.LOTNO IS NOT NULL";

						string sSerialNo = Converter.CastToString(GetControlValue("ebSerialNumber"));
						if (sSerialNo != "")
						{
							// LIKE gets the user's text unchanged, so text without wildcards
							// behaves as an exact match.
							qry = qry+" AND LOT.SERNO LIKE @SERIALNO";
							dbParams.Add(new DBParameter("@SERIALNO",sSerialNo));
						}

						string sLotNo = Converter.CastToString(GetControlValue("ebLotNumber"));
						if (sLotNo != "")
						{
							qry = qry+" AND LOT.LOTNO LIKE @LOTNO";
							dbParams.Add(new DBParameter("@LOTNO",sLotNo));
						}

						string sExpDate = Converter.CastToString(GetControlValue("ebExpDate"));
						if(sExpDate != "")
						{
							// The date filter is added only when the text converts to something
							// other than NullDefault.DateTimeDefault.
							DateTime dtExpire = Convert.ToDateTime(sExpDate);
							if(dtExpire != NullDefault.DateTimeDefault)
							{
								qry = qry+ " AND LOT.EXPDATE = @EXPIREDATE";
								dbParams.Add(new DBParameter("@EXPIREDATE",dtExpire));
							}
						}
					}

					result = DataServices.ExecSQL(CurrentUser.GetProvider(), qry, dbParams, out dsVal);
					// On no data the grid gets no rows; a GridState has already been cleared
					// above.
					if(result.IsSuccess && !result.IsNoDataFound)
					{
						int i = 1;
						foreach(DataRow dr in dsVal.Tables[0].Rows) 
						{
							string sSerialNo = Converter.CastToString(dr["SERNO"].ToString());
							string sLotNo = Converter.CastToString(dr["LOTNO"].ToString());
							DateTime dtExpireDate = NullDefault.DateTimeDefault;
							// A NULL EXPDATE gives an empty string through ToString and stays
							// NullDefault.DateTimeDefault.
							if (dr["EXPDATE"].ToString() != "")
							{
								dtExpireDate = Convert.ToDateTime(dr["EXPDATE"].ToString());
							}
							dtSerialLot.Rows.Add(new object[]{i++, sSerialNo, sLotNo, dtExpireDate});
						}

						if(gdSearch != null)
							gdSearch.AddData(dtSerialLot);
						else if(gsState != null)
							gsState.AddData(dtSerialLot);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Sends the grid's state back to the caller, together with the part number, popup index,
		/// assemble/disassemble flag and stock key. If there is no grid state, a message is shown
		/// instead. Returns Success in both cases.
		/// </summary>
		public Result OnSelect()
		{
			Result resOverall = Result.Success;			
			GridState selectedRow = (GridState) GetControlValueContaining("gdSearch");
			if (selectedRow != null)
			{
				CloseModalView(selectedRow, m_PartNo, m_PopupCount, m_AssDisPart, m_StockInfoKey);
			}
			else
			{
				OpenMessageBox(LoadContextString("InvUntrackedParts5", "Select a row from the grid."));
			}
			return resOverall;
		}

		/// <summary>
		/// Clears the three filter boxes and puts focus on the serial box; the grid is not searched
		/// again here.
		/// </summary>
		public void OnClear()
		{
			SetControlValue("ebSerialNumber","");
			SetControlValue("ebLotNumber","");
			SetControlValue("ebExpDate","");
			
			Page.AddCommand(new CmdSetFocus("ebSerialNumber"));
		}

		/// <summary>
		/// Picks the count source by transaction type: an issue for RFI, a direct shipment for RFD,
		/// and otherwise the total for the stock key. If a component cannot be created the count
		/// stays 0, and Success is returned either way.
		/// </summary>
		private Result CheckUntrackedParts(out double dUntrackedParts)
		{
			Result result = Result.Success;
			dUntrackedParts = 0;
			if(m_TranType == "RFI")
			{
				IIssueTransaction issuetrans = (IIssueTransaction)NewComponent("Welririx.Inventory.IssueTransaction");
				if(issuetrans != null)
					dUntrackedParts = issuetrans.GetUntrackedPartsForIssue(m_TranNo);
			}
			else if(m_TranType == "RFD")
			{
				IReceiptTransaction receiptTrans = (IReceiptTransaction)NewComponent("Welririx.Inventory.ReceiptTransaction");
				if(receiptTrans != null)
					dUntrackedParts = receiptTrans.GetUntrackedPartsForDirectShipment(m_TranNo);
			}
			else
			{
				//Receipt Transaction
				IReceiptTransaction receiptTrans = (IReceiptTransaction)NewComponent("Welririx.Inventory.ReceiptTransaction");
				if(receiptTrans != null)
					dUntrackedParts = receiptTrans.GetTotalUntrackedParts(m_StockInfoKey);
			}
			
			return result;
		}

		#region Child Applet behaviour

		/// <summary>
		/// For RFD the part is loaded by its number, since there is no stock bucket; otherwise it
		/// is loaded through the stock key. The child applet opens only when that load finds data,
		/// and it receives the untracked quantity, the part key and true.
		/// </summary>
		public Result ConvertParts()
       	{
			Result result = Result.Success;

			IStockInformation stkInfo = (IStockInformation)NewComponent("Welririx.Inventory.StockInformation");
			stkInfo.StockInformationKey = m_StockInfoKey;
			stkInfo.Part.PartNumber = m_PartNo;
			stkInfo.Part.IsDeleted = 0;
			result = m_TranType == "RFD" ? stkInfo.Part.LoadByID() : stkInfo.LoadByKey();
			if (result.IsSuccess && !result.IsNoDataFound)
			{
				result += CallChildApplet("Welririx.Inventory.Transactions.SerializedLotTrackedPartApplet", new EventDelegate(this.ReturnFromConvertParts), m_UntrackedQty, stkInfo.Part.PartKey, true);
			}
			
			return result;
		}

		/// <summary>
		/// Callback from the child applet. info[0] is a session key under which a two-dimensional
		/// array is stored. The conversion call is chosen by transaction type, with OverrideSerial
		/// set first. On success the grid is searched again so the converted lots appear.
		/// </summary>
		public Result ReturnFromConvertParts(params object[] info)
		{
			Result resOverall = Result.Success;
			if (info != null && info.Length > 0 && info[0] is String)
			{
				String dataKey = (String)info[0];
				object dataValue = SessionUtils.GetDatabaseSessionValue(this.VContext.Session,CurrentUser,dataKey); 
				if (dataValue != null)
				{
					// The array is passed to the business component unchanged; its layout is
					// defined by the child applet that stored it.
					object[,] arrayData = (object[,])dataValue;

					if(arrayData != null)
					{
						if(m_TranType=="RFI")
						{
							IIssueTransaction issTran = (IIssueTransaction)NewComponent("Welririx.Inventory.IssueTransaction");
							if (issTran!=null)
							{
								issTran.OverrideSerial = true;
								resOverall = issTran.ConvertToTrackedParts(m_TranNo, m_StockInfoKey,arrayData);
							}
						}
						else if(m_TranType == "RFD")
						{
							IReceiptTransaction recTran = (IReceiptTransaction)NewComponent("Welririx.Inventory.ReceiptTransaction");
							if (recTran!=null)
							{
								recTran.OverrideSerial = true;
								resOverall = recTran.ConvertPartsForDirectShipment(m_TranNo, m_StockInfoKey,arrayData);
							}
						}
						else
						{
							IReceiptTransaction recTran = (IReceiptTransaction)NewComponent("Welririx.Inventory.ReceiptTransaction");
							if (recTran!=null)
							{
								recTran.OverrideSerial = true;
								resOverall = recTran.ConvertToTrackedParts(m_StockInfoKey, arrayData);
							}
						}

						if(resOverall.IsSuccess)
							resOverall = PerformSearch();
						else if(resOverall.Code == 1254898)
						{
							string sMessage = "ExceededUntrackedParts";
							LoadLocalString(ref sMessage, sMessage);
							resOverall = OpenMessageBox(sMessage);
						}
					}
				}	
			}
			return resOverall;
		}
		#endregion
	}
}
