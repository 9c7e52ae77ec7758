/*
 * Collects the lot number, quantity and expiry date for each unit of one part in a modal window,
 * then hands the valid rows back to the opener. Callers open it through one of the InitView
 * overloads, which store the quantity, part key and pass-through values in fields before the view
 * opens. The state-management overrides carry those fields across requests. InitialLoad shows the
 * part number and builds one row of three edit boxes per unit. OnSave runs PageValidation, which
 * also sets m_RowCount, packs the complete rows into an array stored as a database session value,
 * and closes the modal with that session key.
 */
using System;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.Inventory;

namespace Welririx.Inventory.Transactions
{
    /// <summary>
    /// The applet for entering the lot details of a lot tracked part.
    /// </summary>
    public class LotTrackedPartApplet : ChildVisualApplet
    {
        #region "Private Members"
        /// <summary>
        /// Quantity exactly as passed in. InitialLoad builds rows while the index is below this
        /// value, so 2.5 yields rows 0, 1 and 2.
        /// </summary>
        private double m_Qty;
        /// <summary>
        /// Ceiling of m_Qty, e.g. 2.5 becomes 3 and 3 stays 3. It bounds the row loops in
        /// PageValidation and OnSave.
        /// </summary>
        private int m_RoundedQty;
        /// <summary>
        /// Key used to load the part catalog record whose part number is shown on load and returned
        /// on save.
        /// </summary>
        private int m_PartKey;
        /// <summary>
        /// Count of rows holding both a lot number and a positive quantity. PageValidation sets it
        /// only when validation passes, and OnSave uses it as the row size of the lots array.
        /// </summary>
        private int m_RowCount;
        /// <summary>
        /// Stays int.MaxValue unless the popup-count overload sets it, and goes back unchanged in
        /// the close result.
        /// </summary>
        private int m_PopupCount = int.MaxValue;
        /// <summary>
        /// Not read here except to be returned in the close result and kept in state.
        /// </summary>
        private string m_AssDisPart;
        /// <summary>
        /// Set by its InitView overload and persisted in state; no other code in this class reads
        /// it.
        /// </summary>
        bool m_ConvertToTrack;
        #endregion

        #region "Constructor"
        /// <summary>
        /// Constructor for the applet.
        /// </summary>
        public LotTrackedPartApplet()
        {
        }
        #endregion
        
        #region "Properties"
        /// <summary>
        /// InitView opens this view, a path under PagePath, as the modal window.
        /// </summary>
        protected override string PageUrl
        {
            get
            {
                return PagePath + "/SerializedLotTracked/LotTrackedPart.aspx";
            }
        }
        #endregion

        #region "Actions"

        /// <summary>
        /// Called when the applet is attempting to set defaults for
        /// new creation.
        /// </summary>
        /// <returns> </returns>
        protected override Result SetDefaultValues()
        {
            // Adds no defaults of its own beyond the base class.
            return base.SetDefaultValues();
        }

        /// <summary>
        /// Opens the lot tracked part view as a modal window.
        /// </summary>
        public override Result InitView()
        {
            // Opens PageUrl as a modal titled "Lot Tracked Part" with the size arguments 500 and
            // 416.
            return OpenModalWindow(this.PageUrl, 500, 416, "Lot Tracked Part");
        }

        /// <summary>
        /// Opens the lot tracked part view for the given quantity and part.
        /// </summary>
        public Result InitView(double qty, int iPartKey)
        {
            Result result = Result.Success;

            // The fields are set before the view opens so that SaveStateSettings persists them and
            // InitialLoad can read them.
            m_PartKey = iPartKey;
            m_Qty = qty;

            // Rounding up gives a partial unit its own row: a quantity of 2.5 gives 3 rows to
            // validate and save.
            m_RoundedQty = Converter.CastToInt(Math.Ceiling(qty));
            
            result = InitView();
        
            return result;
        }

        /// <summary>
        /// Sets the flag, then delegates so quantity and part key are stored the same way as in the
        /// two-argument overload.
        /// </summary>
        public Result InitView(double dQty, int iPartKey, bool bConvertToTrack)
        {
            Result result = Result.Success;
            m_ConvertToTrack = bConvertToTrack;
            result = InitView(dQty, iPartKey);
            return result;
        }

        public Result InitView(double dQty, int iPartKey, int iPopupCount)
        {
            Result result = Result.Success;
            // The popup count is stored before delegating, so it is in place by the time the view
            // opens.
            m_PopupCount = iPopupCount;
            result = InitView(dQty, iPartKey);
            return result;
        }
        public Result InitView(double dQty, int iPartKey, int iPopupCount, string sAssDisPart)
        {
            Result result = Result.Success;
            m_AssDisPart = sAssDisPart;
            // Chains through the popup-count overload so that count, quantity and part key are all
            // stored as well.
            result = InitView(dQty, iPartKey, iPopupCount);
            return result;
        }
        /// <summary>
        /// Called when the applet loads its view for the first time.
        /// </summary>
        protected override Result InitialLoad()
        {
            Result result = Result.Success;

            // The base load runs first, and the controls are built only if it succeeds.
            result = base.InitialLoad();

            if (result.IsSuccess)
            {
                EditBox ebPartNumber = (EditBox)FindControl("ebPartNumber");
                if (ebPartNumber != null)
                {
                    // The catalog component is created by type name and loaded by m_PartKey, only
                    // to display its part number.
                    IPartCatalog partCatalog = (IPartCatalog)this.NewComponent("Welririx.Inventory.PartCatalog");
                    partCatalog.PartKey = m_PartKey;
                    partCatalog.LoadByKey();
                    ebPartNumber.Text = partCatalog.PartNumber;
                }

                // The dynamic rows are added inside the group box with ID GroupBox1. If it is
                // absent, no rows are created.
                GroupBox gbLotDetails = (GroupBox)FindControl("GroupBox1");
                if (gbLotDetails != null)
                {
                    // The first row sits 88px from the top and each later row 24px lower, so row 2
                    // is at 136px.
                    int iHeight = 88;
                    string strRow = "row";
                    for (int iIndex = 0; iIndex < m_Qty; iIndex++)
                    {
                        EditBox editBox = new EditBox();
                        editBox.Style.Add("POSITION", "absolute");
                        editBox.Style.Add("TOP", iHeight.ToString() + "px");
                        editBox.Style.Add("LEFT", "10px");
                        editBox.Height = 24;
                        editBox.Width = 180;
                        // IDs follow the pattern "row{index}_LotNum", "_Qty" and "_ExpDate".
                        // PageValidation and OnSave read values by these exact IDs, so any rename
                        // must match there.
                        editBox.ID = strRow + iIndex.ToString() + "_LotNum";
                        editBox.FormatType = EditBox.TextFormats.NotFormatted;
                        editBox.MaxLength = 20;
                        gbLotDetails.Controls.Add(editBox);

                        editBox = new EditBox();
                        editBox.Style.Add("POSITION", "absolute");
                        editBox.Style.Add("TOP", iHeight.ToString() + "px");
                        editBox.Style.Add("LEFT", "205px");
                        editBox.Height = 24;
                        editBox.Width = 100;
                        editBox.ID = strRow + iIndex.ToString() + "_Qty";
                        // The quantity box accepts up to 4 decimal places, so one row can hold a
                        // fractional amount.
                        editBox.FormatType = EditBox.TextFormats.Quantity;
                        editBox.DecimalPlaces = 4;
                        gbLotDetails.Controls.Add(editBox);

                        editBox = new EditBox();
                        editBox.Style.Add("POSITION", "absolute");
                        editBox.Style.Add("TOP", iHeight.ToString() + "px");
                        editBox.Style.Add("LEFT", "320px");
                        editBox.Height = 24;
                        editBox.Width = 150;
                        editBox.ID = strRow + iIndex.ToString() + "_ExpDate";
                        editBox.FormatType = EditBox.TextFormats.Date;
                        // The expiry box is date-formatted and has a popup button for choosing a
                        // date.
                        editBox.HasPopupButton = true;
                        gbLotDetails.Controls.Add(editBox);
                        iHeight += 24;
                    }
                }
            }
            return result;
        }
        #endregion

        #region "State Management"

        /// <summary>
        /// Persists every field so that later requests, such as the save postback, see the values
        /// passed to InitView.
        /// </summary>
        protected override void SaveStateSettings()
        {
            base.SaveStateSettings();

            SaveStateValue("SV_Quantity", m_Qty);
            SaveStateValue("SV_ROUNDEDQTY", m_RoundedQty);
            SaveStateValue("SV_PARTKEY", m_PartKey);
            SaveStateValue("SV_ROWCOUNT", m_RowCount);
            SaveStateValue("SV_PopupCount", m_PopupCount);
            SaveStateValue("SV_AssDisPart", m_AssDisPart);
            SaveStateValue("SV_ConvertToTrack", m_ConvertToTrack);
        }

        protected override Result RetrieveStateSettings()
        {
            Result result = Result.Success;

            result = base.RetrieveStateSettings();

            // Each cast assumes the matching key was saved by SaveStateSettings with the same
            // type.
            m_Qty = (double)this.GetStateValue("SV_Quantity");
            m_RoundedQty = (int)this.GetStateValue("SV_ROUNDEDQTY");
            m_PartKey = (int)this.GetStateValue("SV_PARTKEY");
            m_RowCount = (int)this.GetStateValue("SV_ROWCOUNT");
            m_PopupCount = (int)this.GetStateValue("SV_PopupCount");
            m_AssDisPart = (string)this.GetStateValue("SV_AssDisPart");
            m_ConvertToTrack = (bool)this.GetStateValue("SV_ConvertToTrack");

            return result;
        }

        /// <summary>
        /// Removes every key written in SaveStateSettings.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();

            ClearStateValue("SV_Quantity");
            ClearStateValue("SV_ROUNDEDQTY");
            ClearStateValue("SV_PARTKEY");
            ClearStateValue("SV_ROWCOUNT");
            ClearStateValue("SV_PopupCount");
            ClearStateValue("SV_AssDisPart");
            ClearStateValue("SV_ConvertToTrack");
        }
        #endregion

        #region "Events"
        public Result OnSave()
        {
            Result result = Result.Success;

            // PageValidation must run first: it checks the rows and sets m_RowCount, which sizes
            // the lots array below.
            if (PageValidation())
            {
                int iRowIndex = 0;
                object[,] lots = null;
                string strRow = "row";
                for (int iIndex = 0; iIndex < m_RoundedQty; iIndex++)
                {
                    if (lots == null)
                    {
                        // Allocated once, on the first pass, with m_RowCount rows and three
                        // columns: lot number, quantity and expiry date.
                        lots = new object[m_RowCount, 3];
                    }

                    string strLotControl = strRow + iIndex.ToString() + "_LotNum";
                    string strQtyControl = strRow + iIndex.ToString() + "_Qty";
                    string strExpDateControl = strRow + iIndex.ToString() + "_ExpDate";

                    string sLotNum = Converter.CastToString(GetControlValue(strLotControl));
                    double dQty = Converter.CastToDouble(GetControlValue(strQtyControl));
                    DateTime dtExpDate = Convert.ToDateTime(GetControlValue(strExpDateControl));

                    // Only complete rows are copied, packed into consecutive indices. If rows 0
                    // and 2 are filled and row 1 is blank, they land in lots[0] and lots[1].
                    if (sLotNum != "" && dQty > 0)
                    {
                        lots[iRowIndex, 0] = sLotNum;
                        lots[iRowIndex, 1] = dQty;
                        lots[iRowIndex, 2] = dtExpDate;
                        iRowIndex++;
                    }
                }

                // The session value is written and the modal closed only when the array has at
                // least one row. Otherwise the window stays open.
                if (lots != null && lots.GetLength(0) > 0)
                {
                    string strSessionKey;
                    // Stores the lots array as a database session value for the current user and
                    // returns the key the opener uses to fetch it.
                    SessionUtils.SetDatabaseSessionValue(VContext.Session,CurrentUser, out strSessionKey, lots);

                    // Reloads the part by the component name from the localizer string
                    // "C_PARTCATALOG", so the part number can be returned.
                    IPartCatalog partCatalog = (IPartCatalog)this.NewComponent(AppLocalizer.Instance.GetStringConversion("C_PARTCATALOG"));
                    partCatalog.PartKey = m_PartKey;
                    partCatalog.LoadByKey();
                    // The opener receives, in order, the session key, part number, popup count and
                    // m_AssDisPart.
                    result = CloseModalView(new object[] { strSessionKey, partCatalog.PartNumber, m_PopupCount, m_AssDisPart});
                }
            }

            return result;
        }
        #endregion
        #region "Private"
        /// <summary>
        /// Checks each of the m_RoundedQty rows in order and stops at the first failing row,
        /// setting a message on its control. Then it rejects a zero total and records the count of
        /// complete rows.
        /// </summary>
        private bool PageValidation()
        {
            bool bSuccess = true;

            string strRow = "row";
            double totalQty = 0;
            int iRowIndex = 0;
            for (int iIndex = 0; iIndex < m_RoundedQty; iIndex++)
            {
                string strLotControl = strRow + iIndex.ToString() + "_LotNum";
                string strQtyControl = strRow + iIndex.ToString() + "_Qty";

                string sLotNum = Converter.CastToString(GetControlValue(strLotControl));
                double dQty = Converter.CastToDouble(GetControlValue(strQtyControl));
                string strExpDateControl = strRow + iIndex.ToString() + "_ExpDate";
                DateTime dtExpDate = Convert.ToDateTime(GetControlValue(strExpDateControl));
                // Every row's quantity is added before that row's checks run.
                totalQty += dQty;
                
                // The expiry check runs first and compares dates only. A date equal to
                // NullDefault.DateTimeDefault counts as no date entered and is not rejected.
                if (dtExpDate.Date < ServerApplication.GetDateNow().Date && dtExpDate != NullDefault.DateTimeDefault)
                {
                    bSuccess = false;
                    SetValidationMessage(strExpDateControl, "Expired Date cannot be less than the current date");
                    break;
                }
                else if (sLotNum.Trim() == "" && dQty > 0)
                {
                    // A positive quantity with a lot number that is blank or only whitespace
                    // fails.
                    bSuccess = false;
                    SetValidationMessage(strLotControl, "Lot Number is required.");
                    break;
                }
                else if (sLotNum != "" && dQty <= 0)
                {
                    // A lot number with a zero or negative quantity fails.
                    bSuccess = false;
                    SetValidationMessage(strQtyControl, "Quantity is required.");
                    break;
                }
                else if (sLotNum != "" && dQty > 0)
                {
                    // Counts rows that have both a lot number and a positive quantity. Rows with
                    // neither are skipped without error.
                    iRowIndex++;
                }
            }

            if (bSuccess)
            {
                // Even when every row passes, a total of zero or less is refused with a message
                // box. Otherwise m_RowCount takes the complete-row count.
                if (totalQty <= 0)
                {
                    bSuccess = false;
                    OpenMessageBox("Transaction quanity cannot be zero.");
                }
                else
                    m_RowCount = iRowIndex;
            }


            // Returns false if any row check or the total check failed.
            return bSuccess;
        }
        #endregion
    }
}
