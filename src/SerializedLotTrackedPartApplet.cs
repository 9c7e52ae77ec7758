/*
 * Collects a serial number, lot number and expiry date for each unit of one part in a modal popup,
 * and returns them to the calling applet. An InitView overload stores the quantity, part key and
 * options, then opens the window. InitialLoad shows the part number and builds one row of three
 * edit boxes per unit. The IDs "row{j}_Serial", "_Lot" and "_ExpDate" are rebuilt by the
 * validation and save handlers to read those boxes. OnSave checks expiry dates, packs the rows
 * into a database session value, and closes the window with that value's key. Fields are saved to
 * state and restored on each request.
 */
using System;

using Welririx;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Controls;

namespace Welririx.Inventory.Transactions
{
    public class SerializedLotTrackedPartApplet : Welririx.UI.Web.ChildVisualApplet
    {
        //InitView Parameters
        private double m_Qty;
        private int m_RoundedQty;
        private int m_PartKey;
        /// <summary>
        /// Holds the serial box last checked, kept in state so the SaveSerialNumberDecision
        /// callback can clear that box on a later request.
        /// </summary>
        private string m_ControlId;
        private string m_AssDisPart;
        /// <summary>
        /// When true, the serial and lot boxes are built as not required.
        /// </summary>
        private bool m_ConvertToTrack;

        //This count indicates the number of popup calls for a transaction.  Due to pop-up calls being
        //trigerred by multiple events multiple times, this count will ensure it only happens once.
        private int m_PopupCount = int.MaxValue;

		protected override string PageUrl
		{
			get { return PagePath + "/SerializedLotTracked/SerializedLotTrackedPart.aspx"; }
		}
		
		protected override Result SetDefaultValues()
		{
			return base.SetDefaultValues();
		}

		public override Result InitView()
		{
			return OpenModalWindow(PageUrl, 500, 416, "Serialized/Lot Tracked Part");
		}

		//This signature uses when CreateKit and CreateAssembly were first opening the popup.
		public Result InitView(double dQty,int iPartKey)
		{			
			Result res = Result.Success;
			m_PartKey = iPartKey;
			m_Qty = dQty;
			// Math.Ceiling rounds a partial unit up: 2.5 gives 3, and OnSave and PageValidation
			// use this count.
			m_RoundedQty = Converter.CastToInt(Math.Ceiling(dQty));
			res = InitView();
			return res;
		}

		//This signature uses when converting untrack parts to track parts [by Transaction]
		public Result InitView(double dQty, int iPartKey,bool bConvertToTrack)
		{			
			Result res = Result.Success;
			// Assigned before chaining, so the base InitView overload opens the window with the
			// flag already set.
			m_ConvertToTrack = bConvertToTrack;
			res = InitView(dQty,iPartKey);
			return res;
		}

		//This signature uses when checking X/Y/Z lines exist using CheckSerial()
		public Result InitView(double dQty,int iPartKey,int iPopupCount)
		{			
			Result res = Result.Success;
			m_PopupCount = iPopupCount;
			res = InitView(dQty,iPartKey);
			return res;
		}

		//This signature uses when checking X/Y/Z lines exist using CheckSerial()
		public Result InitView(double dQty,int iPartKey,int iPopupCount, string sAssDisPart)
		{
			Result res = Result.Success;
			// Set first, then the chain sets the popup count, part key and quantity before the
			// window opens.
			m_AssDisPart = sAssDisPart;
			res = InitView(dQty,iPartKey,iPopupCount);
			return res;
		}

        protected override Welririx.Core.Result InitialLoad()
        {
            Result res = Result.Success;
            res = base.InitialLoad();

            if (res.IsSuccess)
            {
                //Show Part No
                EditBox PartNo = (EditBox)FindControl("ebPartNumber");
                if (PartNo != null)
                {
                    // The part is read by key only to show its number.
                    IPartCatalog part = (IPartCatalog)NewComponent("Welririx.Inventory.PartCatalog");
                    part.PartKey = m_PartKey;
                    part.LoadByKey();

                    PartNo.Text = part.PartNumber;
                }

                GroupBox gbTemplate = (GroupBox)FindControl("GroupBox1");
                if (gbTemplate != null)
                {
                    // The first row sits 88px down and each later row 24px lower, so row 2 is at
                    // 136px; the three boxes sit at 10px, 165px and 320px from the left.
                    int iTop = 88;
                    string strRow = "row";

                    for (int j = 0; j < m_Qty; j++)
                    {
                        EditBox ebTrack = new EditBox();
                        ebTrack.Style.Add("POSITION", "absolute");
                        ebTrack.Style.Add("TOP", iTop.ToString() + "px");
                        ebTrack.Style.Add("LEFT", "10px");
                        ebTrack.Height = System.Web.UI.WebControls.Unit.Pixel(24);
                        ebTrack.Width = System.Web.UI.WebControls.Unit.Pixel(140);
                        // OnSave, PageValidation and OnValidateSerialNumber rebuild this ID from
                        // the row index, so all of them depend on this pattern.
                        ebTrack.ID = strRow + j.ToString() + "_Serial";
                        ebTrack.FormatType = EditBox.TextFormats.Standard;
                        ebTrack.MaxLength = 20;
                        if (!m_ConvertToTrack)
                        {
                            ebTrack.Required = true;
                        }
                        else
                        {
                            ebTrack.Required = false;
                        }
                        // Only the serial box triggers validation on change; the lot and date
                        // boxes have no rule.
                        ebTrack.OnTextChangedRule = "OnValidateSerialNumber";
                        gbTemplate.Controls.Add(ebTrack);

                        //Lot UID Attributes
                        ebTrack = new EditBox();
                        ebTrack.Style.Add("POSITION", "absolute");
                        ebTrack.Style.Add("TOP", iTop.ToString() + "px");
                        ebTrack.Style.Add("LEFT", "165px");
                        ebTrack.Height = System.Web.UI.WebControls.Unit.Pixel(24);
                        ebTrack.Width = System.Web.UI.WebControls.Unit.Pixel(140);
                        ebTrack.ID = strRow + j.ToString() + "_Lot";
                        ebTrack.FormatType = EditBox.TextFormats.Standard;
                        ebTrack.MaxLength = 20;
                        if (!m_ConvertToTrack)
                        {
                            ebTrack.Required = true;
                        }
                        else
                        {
                            ebTrack.Required = false;
                        }
                        gbTemplate.Controls.Add(ebTrack);

                        //Exp Date Attributes
                        ebTrack = new EditBox();
                        ebTrack.Style.Add("POSITION", "absolute");
                        ebTrack.Style.Add("TOP", iTop.ToString() + "px");
                        ebTrack.Style.Add("LEFT", "320px");
                        ebTrack.Height = System.Web.UI.WebControls.Unit.Pixel(24);
                        ebTrack.Width = System.Web.UI.WebControls.Unit.Pixel(140);
                        ebTrack.ID = strRow + j.ToString() + "_ExpDate";
                        // The expiry box is never marked required, so a blank date is allowed.
                        ebTrack.FormatType = EditBox.TextFormats.Date;
                        ebTrack.HasPopupButton = true;

                        gbTemplate.Controls.Add(ebTrack);

                        iTop += 24;
                    }
                }
            }
            return res;
        }

		protected override void SaveStateSettings()
		{
			base.SaveStateSettings();
			// Keys must match those read in RetrieveStateSettings and cleared in
			// CleanUpStateSettings.
			SaveStateValue("SV_Quantity",m_Qty);
			SaveStateValue("SV_ROUNDEDQTY",m_RoundedQty);
			SaveStateValue("SV_PARTKEY", m_PartKey);
			SaveStateValue("SV_CONTROLID", m_ControlId);
			SaveStateValue("SV_PopupCount",m_PopupCount);
			SaveStateValue("SV_AssDisPart",m_AssDisPart);
			SaveStateValue("SV_ConvertToTrack",m_ConvertToTrack);
		}
		
		protected override Result RetrieveStateSettings()
		{
			Result res = Result.Success;
			res = base.RetrieveStateSettings();
			// Unboxing needs the exact stored types: double, int, string and bool.
			m_Qty = (double)GetStateValue("SV_Quantity");
			m_RoundedQty = (int)GetStateValue("SV_ROUNDEDQTY");
			m_PartKey = (int)GetStateValue("SV_PARTKEY");
			m_ControlId = (string)GetStateValue("SV_CONTROLID");
			m_PopupCount = (int)GetStateValue("SV_PopupCount");
			m_AssDisPart = (string)GetStateValue("SV_AssDisPart");
			m_ConvertToTrack = (bool)GetStateValue("SV_ConvertToTrack");
			return res;
		}
		
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
			ClearStateValue("SV_Quantity");
			ClearStateValue("SV_ROUNDEDQTY");
			ClearStateValue("SV_PARTKEY");
			ClearStateValue("SV_CONTROLID");
			ClearStateValue("SV_PopupCount");
			ClearStateValue("SV_AssDisPart");
			ClearStateValue("SV_ConvertToTrack");
		}
		
		public Result OnValidateSerialNumber()
		{
			Result res = Result.Success;

			// SourceID is the ID of the serial box that changed; it is stored for the callback.
			string sControlId = this.VContext.SourceID;
			m_ControlId = sControlId;

			string sSerial = (string)GetControlValue(sControlId);
			// The row prefix is the text before the first underscore: "row3_Serial" leads to
			// "row3_ExpDate".
			DateTime exDate = (DateTime)GetControlValue(sControlId.Substring(0,sControlId.IndexOf("_"))+"_ExpDate");

			// An empty serial skips validation.
			if (sSerial != "")
			{
                IPartLotInfo partLot = (IPartLotInfo)NewComponent("Welririx.Inventory.PartLotInfo");
                if (partLot != null)
                {
                    partLot.SerialNumber = sSerial;
                    partLot.Part.PartKey = m_PartKey;
                    // For code 1254999 the serial is reported as active and cleared; for 1254998 a
                    // Yes/No prompt asks whether to keep the duplicate; any other failure is
                    // returned as is.
                    res += partLot.ValidateSerialNumber();

                    if (!res.IsSuccess)
                    {
                        if (res.Code == 1254999L)
                        {
                            res = OpenMessageBox("Serial Number: " + sSerial + " is Active");
                            ClearControl(m_ControlId);
                        }
                        else if (res.Code == 1254998L)
                        {
                            res = OpenMessageBox("Duplicate part with the same serial number found, do you want to continue",
                                new EventDelegate(SaveSerialNumberDecision),
                                CmdShowMessageBox.MessageBoxButton.YesNo
                                );
                        }
                    }
                }	
			}

			return res;
		}
		
		public Result SaveSerialNumberDecision(params object[] val)
		{
			Result res = Result.Success;
			
			// The serial is cleared only when the first answer is "Cancel"; any other reply keeps
			// it.
			if ( val != null && val.Length > 0 && (string)val[0] == "Cancel")
			{
				ClearControl(m_ControlId);
			}

			return res;
		}
		
		private void ClearControl(string sControlId)
		{
			SetControlValue(sControlId,"");
			// Focus returns to the emptied box so the user can type again.
			Page.AddCommand( new UI.Web.Controls.CmdSetFocus(sControlId));
		}

		public Result OnSave()
		{
			Result res = Result.Success;

			// With &&, PageValidation runs only if the control checks pass; if either fails
			// nothing is saved and Success is returned.
			if (ValidatePageControls() && PageValidation())
			{
				object[,] arrTrackedParts = null;
				string strRow = "row";

				for (int j = 0; j < m_RoundedQty; j++)
				{
					if (arrTrackedParts == null)
					{
						// The array is created on the first pass with one row per rounded unit and
						// columns for serial, lot and date; if m_RoundedQty is 0 it stays null and
						// the window stays open.
						arrTrackedParts = new object[m_RoundedQty,3];
					}
						
					string serial = strRow+j.ToString()+"_Serial";
					string lot = strRow+j.ToString()+"_Lot";
					string exp = strRow+j.ToString()+"_ExpDate";

					string sSerialNo = Converter.CastToString(GetControlValue(serial));
					string sLotNo = Converter.CastToString(GetControlValue(lot));
					DateTime exDate = Convert.ToDateTime(GetControlValue(exp));
						
					// Rows missing a serial or a lot keep null entries while the array keeps its
					// full length: with 3 rows and only row 0 filled, rows 1 and 2 stay null.
					if (sSerialNo != "" && sLotNo != "")
					{
						arrTrackedParts[j,0] = sSerialNo;
						arrTrackedParts[j,1] = sLotNo;
						arrTrackedParts[j,2] = exDate;						
					}
				}

				if (arrTrackedParts != null && arrTrackedParts.GetLength(0) > 0)
				{
					string sessionKey;
					// The array is stored in the database session, and the generated key is
					// returned through the out parameter so the caller can read it back.
					SessionUtils.SetDatabaseSessionValue(VContext.Session, CurrentUser, out sessionKey, arrTrackedParts);

                    IPartCatalog partCatalog = (IPartCatalog)NewComponent("Welririx.Inventory.PartCatalog");
                    partCatalog.PartKey = m_PartKey;
                    partCatalog.LoadByKey();

                    // The session key is the first value returned to the caller, followed by the
                    // part number, popup count and AssDis part.
                    res = CloseModalView(sessionKey, partCatalog.PartNumber, m_PopupCount, m_AssDisPart);
				}
			}
			return res;
		}
		
		private bool PageValidation()
		{
			bool isValid = true;
			string strRow = "row";

			// The check stops at the first row whose date is before the server's current day, and
			// blank dates equal to NullDefault.DateTimeDefault pass; a date equal to today passes.
			for (int j = 0; j < m_RoundedQty; j++)
			{
				string exDate = strRow+j.ToString()+"_ExpDate";
				DateTime exDateValue = Convert.ToDateTime(GetControlValue(exDate));

				if (exDateValue.Date < ServerApplication.GetDateNow().Date && exDateValue != NullDefault.DateTimeDefault)
				{
					SetValidationMessage(exDate,"Expired Date cannot be less than the current date");
					isValid = false;
					break;
				}
			}
			return isValid;
		}
	}
}
