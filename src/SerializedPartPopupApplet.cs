/*
 * This popup applet lists the serial-numbered lots of a part so the user can pick the ones a
 * transaction takes, and lets untracked quantity be given serials through a child applet. The
 * InitView overloads store keys in fields and open the modal page. InitialLoad then resolves the
 * part number, shows an untracked-parts prompt when allowed, and fills the grid through
 * PerformSearch. Fields survive postbacks through the three state-settings overrides, which must
 * share the same keys. ConvertParts calls the child applet, and ReturnFromConvertParts writes the
 * entered data through the issue or receipt component and searches again.
 */
namespace Welririx.Inventory.Transactions
{
	using System;
	using System.Data;
	using Welririx.Core;
	using Welririx.Core.Data;
	using Welririx.UI.Web;
	using Welririx.UI.Web.Events;
	using Welririx.UI.Web.Controls;

	/// <summary>
	/// The serial numbers of a serialized part in a stock bucket (or those a transaction moved, for RFI and RFD) to choose the parts a
	/// transaction takes (SerializedPartPopup.aspx); closes with the grid (chosen rows' cells gcSerialNumber, gcExpDate), the part number,
	/// the popup count, the assemble/disassemble part and the bucket.
	/// </summary>
	public class SerializedPartPopupApplet : ChildVisualApplet
	{
		/// <summary>
		/// Stock bucket key; InitialLoad looks up the bucket only when this is above 1.
		/// </summary>
		private int m_StockInfoKey = 0;
		/// <summary>
		/// "RFI" or "RFD" makes the search, the untracked count and the conversion work on the
		/// transaction; any other value, null included, makes them work on the bucket.
		/// </summary>
		private String m_TranType;
		private int m_TranNo = 0;
		private String m_AssDisPart;
		/// <summary>
		/// Stays int.MaxValue unless a caller passes a count, and is handed back unchanged when the
		/// popup closes.
		/// </summary>
		private int m_PopupCount = int.MaxValue;
		private String m_PartNo;
		/// <summary>
		/// Set only when InitialLoad finds a positive untracked count; ConvertParts passes it to
		/// the child applet as the quantity.
		/// </summary>
		private double m_UntrackedQty = 0;

		protected override string PageUrl
		{
			get { return this.PagePath + "/SerializedLotTracked/SerializedPartPopup.aspx"; }
		}

		public override Result InitView()
		{
			return OpenModalWindow(PageUrl, 600, 536, "Serialized Part Popup");
		}

		/// <summary>
		/// Each overload sets its own field and then calls a narrower one, ending at InitView().
		/// For example, InitView(5, 3, "X") sets m_AssDisPart, then m_PopupCount = 3, then
		/// m_StockInfoKey = 5, and then opens the window.
		/// </summary>
		public Result InitView(int iStockInfoKey)
		{
			m_StockInfoKey = iStockInfoKey;
			return InitView();
		}

		public Result InitView(int iStockInfoKey, int iPopupCount)
		{
			m_PopupCount = iPopupCount;
			return InitView(iStockInfoKey);
		}

		public Result InitView(int iStockInfoKey, int iPopupCount, String sAssDisPart)
		{
			m_AssDisPart = sAssDisPart;
			return InitView(iStockInfoKey, iPopupCount);
		}

		//Works for RFI & RFD Transactions.
		public Result InitView(int iStockInfoKey, String sTranType, int iTranNo)
		{
			m_TranType = sTranType;
			m_TranNo = iTranNo;
			return InitView(iStockInfoKey);
		}

		protected override void SaveStateSettings()
		{
			base.SaveStateSettings();
			// Every key saved here is read back with a cast in RetrieveStateSettings and cleared
			// in CleanUpStateSettings, so a new field needs an entry in all three methods with the
			// same key and type.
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
			Result result = base.RetrieveStateSettings();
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
			Result result = base.InitialLoad();
			if (result.IsSuccess)
			{
				// The bucket wins: with a key above 1 the part comes from the bucket even for RFD.
				// For RFI without a bucket, m_PartNo is not set here.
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
				SetControlValue("ebPartNumber", m_PartNo);

				// Users without this privilege see no prompt, and m_UntrackedQty stays 0.
				if (CurrentUser.HasAccess((int)TransactionSecurityPrivileges.TransactionsGenerateLines4SerializedLotTracked))
				{
					double dUntrackedParts = CheckUntrackedParts();
					if (dUntrackedParts > 0)
					{
						TextTemplate trackInfo = (TextTemplate)FindControl("ttTrackInfo");
						trackInfo.Visible = true;
						// The three labels read as one sentence around the link text.
						trackInfo.Labels[0].Text = "There are " + dUntrackedParts + " untracked parts.";
						trackInfo.Labels[1].Text = "Click Here";
						trackInfo.Labels[2].Text = "to enter tracked information.";
						m_UntrackedQty = dUntrackedParts;
					}
				}
				result = PerformSearch();
			}
			return result;
		}

		public Result PerformSearch()
		{
			DataTable dtSerial = new DataTable();
			dtSerial.Columns.Add("gcStockLotKey", typeof(int));
			dtSerial.Columns.Add("gcSerialNumber", typeof(string));
			dtSerial.Columns.Add("gcExpDate", typeof(DateTime));

			DBParameterCollection dbParams = new DBParameterCollection();
			string qry;
			// For RFI and RFD, the lots moved by the transaction and not returned (QTYRETURN null
			// or 0) are listed; otherwise, the lots in the bucket with a positive quantity.
			if (m_TranType == "RFI" || m_TranType == "RFD")
			{
				qry = "SELECT LOT.STKLOTKEY, LOT.SERNO, LOT.EXPDATE FROM INVENTORY.PRTLTTN LOTTRN, INVENTORY.PRTLOT LOT"
					+ " WHERE LOTTRN.STKLOTKEY = LOT.STKLOTKEY AND LOTTRN.TRNNO = @TRNNO AND (LOTTRN.QTYRETURN IS NULL OR LOTTRN.QTYRETURN = 0)";
				dbParams.Add(new DBParameter("@TRNNO", m_TranNo));
			}
			else
			{
				qry = "SELECT LOT.STKLOTKEY, LOT.SERNO, LOT.EXPDATE FROM INVENTORY.PRTLTSK STKLOT, INVENTORY.PRTLOT LOT"
					+ " WHERE STKLOT.STKLOTKEY = LOT.STKLOTKEY AND STKLOT.STKKEY = @STKKEY AND STKLOT.QTY > 0";
				dbParams.Add(new DBParameter("@STKKEY", m_StockInfoKey));
			}
			// Lots without a serial number are left out; CheckUntrackedParts counts those
			// separately.
			qry += " AND LOT.SERNO IS NOT NULL";

			string sSerialNo = Converter.CastToString(GetControlValue("ebSerialNumber"));
			// The serial filter is a LIKE parameter, so any SQL pattern characters the user types
			// apply, and plain text matches the whole serial.
			if (sSerialNo != "")
			{
				qry += " AND LOT.SERNO LIKE @SERIALNO";
				dbParams.Add(new DBParameter("@SERIALNO", sSerialNo));
			}
			object oExpDate = GetControlValue("ebExpDate");
			// Filters only when the control yields a DateTime other than the null default; OnClear
			// sets the control to "", which passes no date.
			if (oExpDate is DateTime && (DateTime)oExpDate != NullDefault.DateTimeDefault)
			{
				qry += " AND LOT.EXPDATE = @EXPIREDATE";
				dbParams.Add(new DBParameter("@EXPIREDATE", oExpDate));
			}

			DataSet dsVal;
			Result result = DataServices.ExecSQL(CurrentUser.GetProvider(), qry + " ORDER BY LOT.SERNO", dbParams, out dsVal);
			// When nothing is found, the empty table is still passed to the grid, and the search
			// result is combined with the grid's.
			if (result.IsSuccess && !result.IsNoDataFound)
			{
				foreach (DataRow dr in dsVal.Tables[0].Rows)
				{
					// A null expiry stays DBNull because the gcExpDate column is typed DateTime.
					dtSerial.Rows.Add(new object[] { dr["STKLOTKEY"], dr["SERNO"], dr["EXPDATE"] == DBNull.Value ? (object)DBNull.Value : Convert.ToDateTime(dr["EXPDATE"]) });
				}
			}
			GridState gsState = (GridState)GetControlValue("gdSearch");
			return result + gsState.AddData(dtSerial);
		}

		public Result OnSelect()
		{
			GridState gsState = (GridState)GetControlValueContaining("gdSearch");
			// Closes only with at least one chosen row; otherwise it shows a message and the popup
			// stays open.
			if (gsState != null && gsState.SelectedRows.Count > 0)
			{
				return CloseModalView(gsState, m_PartNo, m_PopupCount, m_AssDisPart, m_StockInfoKey);
			}
			return OpenMessageBox(LoadContextString("InvUntrackedParts5", "Select a row from the grid."));
		}

		public void OnClear()
		{
			SetControlValue("ebSerialNumber", "");
			SetControlValue("ebExpDate", "");
			// Only the filters are cleared; the grid keeps its rows until the next search.
			Page.AddCommand(new CmdSetFocus("ebSerialNumber"));
		}

		/// <summary>Parts with no serial number: of the transaction for RFI and RFD, else of the bucket.</summary>
		private double CheckUntrackedParts()
		{
			// RFI counts through the issue component, and RFD and the bucket case through the
			// receipt component.
			if (m_TranType == "RFI")
			{
				return ((IIssueTransaction)NewComponent("Welririx.Inventory.IssueTransaction")).GetUntrackedPartsForIssue(m_TranNo);
			}
			IReceiptTransaction receipt = (IReceiptTransaction)NewComponent("Welririx.Inventory.ReceiptTransaction");
			return m_TranType == "RFD" ? receipt.GetUntrackedPartsForDirectShipment(m_TranNo) : receipt.GetTotalUntrackedParts(m_StockInfoKey);
		}

		public Result ConvertParts()
		{
			IStockInformation stkInfo = (IStockInformation)NewComponent("Welririx.Inventory.StockInformation");
			stkInfo.StockInformationKey = m_StockInfoKey;
			stkInfo.Part.PartNumber = m_PartNo;
			stkInfo.Part.IsDeleted = 0;
			// For RFD only the part is loaded, by number with IsDeleted 0; otherwise the bucket is
			// loaded by key and supplies the part. Its PartKey goes to the child applet with the
			// untracked quantity.
			Result result = m_TranType == "RFD" ? stkInfo.Part.LoadByID() : stkInfo.LoadByKey();
			if (result.IsSuccess && !result.IsNoDataFound)
			{
				result += CallChildApplet("Welririx.Inventory.Transactions.SerializedPartApplet", new EventDelegate(this.ReturnFromConvertParts), m_UntrackedQty, stkInfo.Part.PartKey, true);
			}
			return result;
		}

		public Result ReturnFromConvertParts(params object[] info)
		{
			Result result = Result.Success;
			// The child applet returns a key to a database session value holding a two-dimensional
			// array. Without a string key or stored data, Success is returned and nothing changes.
			if (info != null && info.Length > 0 && info[0] is String)
			{
				object[,] arrayData = (object[,])SessionUtils.GetDatabaseSessionValue(this.VContext.Session, CurrentUser, (String)info[0]);
				if (arrayData != null)
				{
					if (m_TranType == "RFI")
					{
						IIssueTransaction issTran = (IIssueTransaction)NewComponent("Welririx.Inventory.IssueTransaction");
						// OverrideSerial is set on the component before the conversion call.
						issTran.OverrideSerial = true;
						result = issTran.ConvertToTrackedParts(m_TranNo, m_StockInfoKey, arrayData);
					}
					else
					{
						IReceiptTransaction recTran = (IReceiptTransaction)NewComponent("Welririx.Inventory.ReceiptTransaction");
						recTran.OverrideSerial = true;
						result = m_TranType == "RFD" ? recTran.ConvertPartsForDirectShipment(m_TranNo, m_StockInfoKey, arrayData)
							: recTran.ConvertToTrackedParts(m_StockInfoKey, arrayData);
					}

					// On success the grid is searched again so the new serials appear. Code
					// 1254898 shows the localized ExceededUntrackedParts message, and any other
					// failure is returned as it is.
					if (result.IsSuccess)
					{
						result = PerformSearch();
					}
					else if (result.Code == 1254898)
					{
						string sMessage = "ExceededUntrackedParts";
						LoadLocalString(ref sMessage, sMessage);
						result = OpenMessageBox(sMessage);
					}
				}
			}
			return result;
		}
	}
}
