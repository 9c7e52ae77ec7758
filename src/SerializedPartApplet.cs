/*
 * Collects a serial number and an optional expiry date for each unit of one part, and returns them
 * to the caller in an array kept in database session. The InitView overloads store the quantity
 * (also rounded up), part key, popup index, assemble/disassemble flag and convert-to-track mode,
 * then open the modal page; state methods keep these fields between requests. InitialLoad shows
 * the part number and builds one serial box and one date box per row, and editing a serial box
 * runs OnValidateSerialNumber. OnSave checks the dates, gathers the entered serials, stores the
 * array under a new session key, and closes with that key.
 */
namespace Welririx.Inventory.Transactions
{
    using System;
    using System.Collections;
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

	public class SerializedPartApplet : ChildVisualApplet
	{
		#region private members
		private double m_Qty = 0;
		/// <summary>
		/// Ceiling of m_Qty; for example 2.5 becomes 3. OnSave and PageValidation loop over this
		/// count.
		/// </summary>
		private int m_RoundedQty = 0;
		private int m_PartKey = 0;
		/// <summary>
		/// Remembers the serial box last validated, so SaveSerialNumberDecision can clear it when
		/// the Yes/No answer arrives on a later request.
		/// </summary>
		private string m_ControlId;
		/// <summary>
		/// Created empty in SetDefaultValues and carried through state.
		/// </summary>
		private Hashtable m_List = null;
		private String m_AssDisPart;
		/// <summary>
		/// When true, the serial boxes are not required, so rows may be left blank.
		/// </summary>
		private bool m_ConvertToTrack = false;
		private int m_PopupCount = int.MaxValue;

		#endregion

		public SerializedPartApplet()
		{
		}

		
		protected override string PageUrl
		{
			get
			{
				return this.PagePath +"/SerializedLotTracked/SerializedPart.aspx";
			}
		}
		
		protected override Result SetDefaultValues()
		{
			Result result = Result.Success;
			result = base.SetDefaultValues();
			if(result.IsSuccess)
			{
				m_List = new Hashtable();
			}
			return result;		
		}
		
		public override Result  InitView()
		{
			return OpenModalWindow(PageUrl, 500, 416, "Serialized Part");
		}

		/// <summary>
		/// Initializes the popup applet for serialized parts
		/// </summary>
		/// <param name="dQty">Quantity to be received as serialized parts</param>
		/// <param name="iPartKey">Part primary key</param>
		public Result InitView(double dQty, int iPartKey)
		{
			Result result = Result.Success;
			m_PartKey = iPartKey;
			m_Qty = dQty;
			
			// The exact quantity is kept as well; InitialLoad loops against m_Qty, while saving
			// uses this rounded count.
			m_RoundedQty = Converter.CastToInt(Math.Ceiling(dQty));

			result = InitView();
			return result;
		}

		public Result InitView(double dQty, int iPartKey, bool bConvertToTrack)
		{
			Result result = Result.Success;
			m_ConvertToTrack = bConvertToTrack;
			result = InitView(dQty, iPartKey);
			return result;
		}

		/// <summary>
		/// Initializes the popup applet for serialized parts
		/// </summary>
		/// <param name="dQty">Quantity to be received as serialized parts</param>
		/// <param name="iPartKey">Part primary key</param>
		/// <param name="iPopupCount">Popup count for arrays</param>
		public Result InitView(double dQty, int iPartKey, int iPopupCount)
		{
			Result result = Result.Success;
			m_PopupCount = iPopupCount;
			result = InitView(dQty, iPartKey);
			return result;
		}
		
		/// <summary>
		/// Initializes the popup applet for serialized parts
		/// </summary>
		/// <param name="dQty">Quantity to be received as serialized parts</param>
		/// <param name="iPartKey">Part primary key</param>
		/// <param name="iPopupCount">Popup count for arrays</param>
		/// <param name="sAssDisPart">Assemble/disassemble indicator</param>
		public Result InitView(double dQty, int iPartKey, int iPopupCount, String sAssDisPart)
		{
			Result result = Result.Success;
			m_AssDisPart = sAssDisPart;
			result = InitView(dQty, iPartKey, iPopupCount);
			return result;
		}

		
		protected override Result InitialLoad()
		{
			Result result = Result.Success;
			result = base.InitialLoad();

			if(result.IsSuccess)
			{
				EditBox ebPart = (EditBox)FindControl("ebPartNumber");
				if(ebPart != null)
				{
					IPartCatalog partCatalog = (IPartCatalog)NewComponent("Welririx.Inventory.PartCatalog");
					partCatalog.PartKey = m_PartKey;
					partCatalog.LoadByKey();

					ebPart.Text = partCatalog.PartNumber;
				}

				GroupBox grBox = (GroupBox)FindControl("GroupBox1");
				if(grBox != null)
				{
					// Rows start at 88px and step 24px, so row 2 sits at 136px. IDs follow the
					// pattern row{i}_Serial and row{i}_ExpDate; OnSave, PageValidation and
					// OnValidateSerialNumber rebuild these IDs, so the pattern must stay in step
					// everywhere.
					int iTop = 88;
					string sPrefix = "row";
					// Comparing against the double gives the same count as the rounded value: 2.5
					// runs i = 0, 1, 2, which is 3 rows.
					for(int i = 0; i < m_Qty; i++)
					{ 
						EditBox ebSerial = new EditBox();
						ebSerial.Style.Add("POSITION","absolute");
						ebSerial.Style.Add("TOP", iTop.ToString()+"px");
						ebSerial.Style.Add("LEFT", "10px");
						ebSerial.Height = 24;
						ebSerial.Width = 180;
						ebSerial.ID = sPrefix+(i)+"_Serial";
						if (!m_ConvertToTrack)
							ebSerial.Required = true;
						else
							ebSerial.Required = false;
						ebSerial.FormatType = EditBox.TextFormats.NoFormat;
						ebSerial.MaxLength = 20;
						// This rule name must match the OnValidateSerialNumber method.
						ebSerial.OnTextChangedRule = "OnValidateSerialNumber";
						grBox.Controls.Add(ebSerial);
						
						ebSerial = new EditBox();
						ebSerial.Style.Add("POSITION","absolute");
						ebSerial.Style.Add("TOP", iTop.ToString()+"px");
						ebSerial.Style.Add("LEFT", "200px");
						ebSerial.Height = 24;
						ebSerial.Width = 150;
						ebSerial.ID = sPrefix+(i)+"_ExpDate";
						ebSerial.FormatType = EditBox.TextFormats.Date;
						ebSerial.HasPopupButton = true;
						grBox.Controls.Add(ebSerial);
						
						iTop += 24;
					}
				}
			}
			return result;
		}
		
		protected override void SaveStateSettings()
		{
			base.SaveStateSettings();

			this.SaveStateValue("SV_Quantity", m_Qty);
			this.SaveStateValue("SV_ROUNDEDQTY", m_RoundedQty);
			this.SaveStateValue("SV_PARTKEY", m_PartKey);
			this.SaveStateValue("SV_CONTROLID", m_ControlId);
			// As in the other state methods, keys and types here must match RetrieveStateSettings
			// and CleanUpStateSettings.
			this.SaveStateValue("SV_SERIALLIST", m_List);
			this.SaveStateValue("SV_PopupCount", m_PopupCount);
			this.SaveStateValue("SV_AssDisPart", m_AssDisPart);
			this.SaveStateValue("SV_ConvertToTrack", m_ConvertToTrack);
		}

		protected override Result RetrieveStateSettings()
		{
			Result result = Result.Success;
			result = base.RetrieveStateSettings();
			
			m_Qty = (double)GetStateValue("SV_Quantity");
			m_RoundedQty = (int)GetStateValue("SV_ROUNDEDQTY");
			m_PartKey = (int)GetStateValue("SV_PARTKEY");
			m_ControlId = (string)GetStateValue("SV_CONTROLID");
			m_List = (Hashtable)GetStateValue("SV_SERIALLIST");
			m_PopupCount = (int)GetStateValue("SV_PopupCount");
			m_AssDisPart = (string)GetStateValue("SV_AssDisPart");
			m_ConvertToTrack = (bool)GetStateValue("SV_ConvertToTrack");

			return result;
		}
		
				
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
			
			this.ClearStateValue("SV_Quantity");
			this.ClearStateValue("SV_ROUNDEDQTY");
			this.ClearStateValue("SV_PARTKEY");
			this.ClearStateValue("SV_CONTROLID");
			this.ClearStateValue("SV_SERIALLIST");
			this.ClearStateValue("SV_PopupCount");
			this.ClearStateValue("SV_AssDisPart");
			this.ClearStateValue("SV_ConvertToTrack");

		}

		#region OnEvents
		
		public Result OnValidateSerialNumber()
		{
			Result retVal = Result.Success;
			string sCtrlId = this.VContext.SourceID;
			m_ControlId = sCtrlId;
			string sValue = (string)GetControlValue(sCtrlId);
			// The date box ID comes from the text before the first underscore, so row3_Serial
			// leads to row3_ExpDate.
			DateTime dtExpDate = (DateTime)GetControlValue(sCtrlId.Substring(0,sCtrlId.IndexOf("_"))+"_ExpDate");
			if(sValue != "")
			{
				IPartLotInfo partLotInfo = (IPartLotInfo)NewComponent("Welririx.Inventory.PartLotInfo");
				if(partLotInfo != null)
				{
					partLotInfo.SerialNumber = sValue;
					partLotInfo.Part.PartKey = m_PartKey;

					retVal += partLotInfo.ValidateSerialNumber();

					// One failure code shows a message and clears the box. Another asks a Yes/No
					// question and continues in SaveSerialNumberDecision. Any other failure is
					// returned without a prompt.
					if(! retVal.IsSuccess)
					{
						if(retVal.Code == 1254999)
						{
							retVal = OpenMessageBox("Serial Number: "+sValue+" is Active");
							ClearControl(m_ControlId);
						}
						else if(retVal.Code == 1254998)
						{
							retVal = OpenMessageBox("Duplicate part with the same serial number found, do you want to continue", new EventDelegate(this.SaveSerialNumberDecision), CmdShowMessageBox.MessageBoxButton.YesNo);
						}
					}
				}
			}

			return retVal;
		}

		public Result OnSave()
		{
			Result result = Result.Success;

			object[,] arrTrackedParts = null;
			// PageValidation checks only the expiry dates; the required-serial check comes from
			// ValidatePageControls.
			if(	base.ValidatePageControls() && PageValidation() )
			{
				string sPrefix = "row";
				for(int i = 0; i < m_RoundedQty; i++)
				{
					if(arrTrackedParts == null)
					{
						// One array row is kept for each rounded unit. Rows with a blank serial
						// leave both cells null, so the array length counts every row, not only
						// the serials entered.
						arrTrackedParts = new object[m_RoundedQty, 2];
					}
  					string serialId = sPrefix+(i)+"_Serial";
					string expDateId = sPrefix+(i)+"_ExpDate";
					
					string sValue = Converter.CastToString(GetControlValue(serialId));
					DateTime expDate = Convert.ToDateTime(GetControlValue(expDateId));
					if(sValue != "")
					{
						arrTrackedParts[i,0] = sValue;
						arrTrackedParts[i,1] = expDate;
					}
				}
				
				// Once the array exists its length is m_RoundedQty, so this holds whenever that
				// count is at least 1; with 0 nothing is stored and the popup stays open.
				if(arrTrackedParts != null && arrTrackedParts.GetLength(0) > 0)
				{
					string newDataKey;
					SessionUtils.SetDatabaseSessionValue(this.VContext.Session, CurrentUser, out newDataKey, arrTrackedParts);

					IPartCatalog part = (IPartCatalog)NewComponent("Welririx.Inventory.PartCatalog");
					part.PartKey = m_PartKey;
					part.LoadByKey();
					result = CloseModalView(newDataKey,part.PartNumber,m_PopupCount,m_AssDisPart);
				}
			}
			return result;
		}

		public Result SaveSerialNumberDecision(params object[] val)
		{
			Result result = Result.Success;
			// Only a "Cancel" answer clears the serial box; any other answer keeps the duplicate
			// serial.
			if(val != null && val.Length >0 && ((string)val[0] == "Cancel"))
			{
				ClearControl(m_ControlId);
			}
			return result;
		}

		/// <summary>
		/// Empties the box and queues a command that puts focus back on it.
		/// </summary>
		private void ClearControl(string sControlId)
		{
			
			SetControlValue(sControlId,"");

			Page.AddCommand(new CmdSetFocus(sControlId));
		}
	
		/// <summary>
		/// Stops at the first row whose date is before today. Only the date parts are compared, so
		/// today passes, and an empty box (the default date) is skipped.
		/// </summary>
		private bool PageValidation()
		{
			bool bValid = true;
			string sPrefix = "row";
			for(int i = 0; i < m_RoundedQty; i++)
			{
				string expDateId = sPrefix+(i)+"_ExpDate";
				DateTime expDate = Convert.ToDateTime(GetControlValue(expDateId));
				if(expDate.Date < ServerApplication.GetDateNow().Date && expDate != NullDefault.DateTimeDefault)
				{
					SetValidationMessage(expDateId, "Expired Date cannot be less than the current date");
					bValid = false;
					break;
				}
			}

			return bValid;
		}

		#endregion
	}
}
