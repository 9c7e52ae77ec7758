/*
 * Drives the disassemble save for kits whose parts may be serialized or lot tracked, then shows
 * the captured serial and lot numbers after posting. It also hosts lookup popups for work orders,
 * group projects and service requests, plus a stock-item check. PreSaveDisassembleTran checks the
 * kit quantities held in state, then opens one tracking child applet per tracked part, passing a
 * countdown of the tracked parts still to open. The return handlers turn each result into an
 * object[,] stored by part number in the SV_DISASSEMBLETRACKEDPARTS state Hashtable and call
 * SaveDisassembleTransaction. After posting, DisplayPostTranForTrackedParts reads that table, or
 * the assemble or general one, joins the numbers and adds read-only boxes.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Text;
using System.Web.UI.WebControls;

using Welririx.Core;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Controls;
using Welririx.ExceptionHandling;

using Welririx.Inventory;
using Welririx.Inventory.Transactions.KitUtil;

namespace Welririx.Inventory.Transactions
{
    public partial class TransactionsApplet : TransactionBaseApplet
   {
        #region Disassemble
        /// <summary>
        /// Builds a fresh disassemble transaction from the key values held by the one registered
        /// under m_DIS_TRANSACTION. It reloads stock area, stock location, part and stock
        /// information in that order, because each later lookup is given the objects loaded before
        /// it. What comes back depends on the branch taken: the combined load result, the result of
        /// the child applet calls, or the result of the direct save.
        /// </summary>
        public Result PreSaveDisassembleTran()
        {
            Result res = Result.Success;
            IDisassembleTransaction disTran    = (IDisassembleTransaction)NewComponent("Welririx.Inventory.DisassembleTransaction");
            IDisassembleTransaction disTranOld = (IDisassembleTransaction)CompList.GetByID(m_DIS_TRANSACTION);

            // Both transactions must be present; otherwise nothing is loaded and Result.Success is
            // returned unchanged.
            if (disTran != null && disTranOld != null)
            {
                // setups
                // stock area
                disTran.StockArea.StockArea = disTranOld.StockArea.StockArea;
                disTran.StockArea.IsDeleted = 0;
                // IsDeleted is set to 0 alongside the copied key value before each LoadByID in
                // this chain, and the load results are added together with +=.
                res = disTran.StockArea.LoadByID();

                // stock location
                disTran.StockInformation.StockArea = disTran.StockArea;
                // The stock information and its location both point at the newly loaded stock area
                // object, so the location load runs with both the area and the copied location
                // name set.
                disTran.StockInformation.StockLocation.LocationName = disTranOld.StockInformation.StockLocation.LocationName;
                disTran.StockInformation.StockLocation.IsDeleted    = 0;
                disTran.StockInformation.StockLocation.StockArea    = disTran.StockArea;
                res += disTran.StockInformation.StockLocation.LoadByID();

                // part catalog
                disTran.StockInformation.Part.PartNumber = disTranOld.StockInformation.Part.PartNumber;
                disTran.StockInformation.Part.IsDeleted  = 0;
                res += disTran.StockInformation.Part.LoadByID();

                // stock information
                disTran.StockInformation.IsDeleted = 0;
                res += disTran.StockInformation.LoadByID();
                // The combined result of the four loads is checked once here. When it reports no
                // data, the NoAreaPartLoc text is shown against ebPartNumber, and no child applet
                // or save runs.
                if (res.IsNoDataFound)
                {
                    // show error msg
                    string resValue = "NoAreaPartLoc";
                    // The resource key is passed by ref and then used as the message text.
                    LoadLocalString(ref resValue, resValue);
                    SetValidationMessage("ebPartNumber", resValue);
                }
                else
                {
                    // Empties the tracked-part table left from any earlier attempt before new
                    // popup results are added, since the return handlers use Hashtable.Add, which
                    // throws on a part number that is already present.
                    ClearDisassembleParts();

                    // get back state values from pop-ups                    
                    Hashtable oKitStockInfo     = (Hashtable)GetStateValue("oKitStockInfo");
                    Hashtable oKitPartQty       = (Hashtable)GetStateValue("oKitPartQty");
                    Hashtable oKitQtySpecified  = (Hashtable)GetStateValue("oKitQtySpecified");
                    double dKitQtyRequired      = 0;
                    double dKitQtySpecified     = 0;
                    bool isValid                = true;

                    // Every kit part must have a specified quantity equal to its required
                    // quantity. The first mismatch shows QtyReqSpecNotSame and stops the save. For
                    // example, required 4 and specified 3 stops here, while "2.0" and "2" pass
                    // because both parse to the same double.
                    foreach (string key in oKitStockInfo.Keys)
                    {
                        dKitQtyRequired  = Double.Parse(oKitPartQty[key].ToString());
                        dKitQtySpecified = Double.Parse(oKitQtySpecified[key].ToString());
                        if (dKitQtyRequired != dKitQtySpecified)
                        {
                            string resName = "QtyReqSpecNotSame";
                            // The part number is passed as the argument of the localized message,
                            // so the user sees which part differs.
                            res += LoadLocalString(ref resName, resName, key);
                            OpenMessageBox(resName);
                            isValid = false;
                            break;
                        }
                    }

                    if (isValid)
                    {
                        // Check if ther are any tracked parts
                        int iCountTrackedParts = 0;
                        // The first pass only counts. Each kit part is reloaded from the catalog
                        // by part number and counts once if it is serialized, lot tracked or both.
                        foreach (string key in oKitStockInfo.Keys)
                        {
                            string sPartNumber = key;

                            IPartCatalog part = (IPartCatalog)NewComponent("Welririx.Inventory.PartCatalog");
                            part.IsDeleted = 0;
                            part.PartNumber = sPartNumber;
                            res = part.LoadByID();

                            if (part.IsSerialized || part.IsTrackedByLotNumber)
                            {
                                iCountTrackedParts += 1;
                            }
                        }

                        // The part on the transaction itself is counted as well, because it also
                        // gets its own popup below.
                        if (disTran.StockInformation.Part.IsSerialized || disTran.StockInformation.Part.IsTrackedByLotNumber)
                        {
                            iCountTrackedParts += 1;
                        }

                        // With no tracked parts at all, the transaction is saved straight away.
                        // Otherwise saving is left to the return handlers of the popups.
                        if (iCountTrackedParts > 0)
                        {
                            double dQty = 0;

                            bool bIsSerialized = false,
                                 bIsLotTracked = false;

                            // The second pass opens one child applet per tracked kit part,
                            // decrementing the counter first so each applet carries how many
                            // tracked parts remain after it. Example: two tracked parts among the
                            // oKitStockInfo keys plus a tracked part on the transaction start the
                            // counter at 3. The two kit parts get 2 and 1, and the transaction
                            // part's own popup gets 0.
                            foreach (string key in oKitStockInfo.Keys)
                            {
                                string sPartNumber = key;
                                DataTable dKits = (System.Data.DataTable)oKitStockInfo[key];
                                Converter.CastToInt(dKits.Rows[0][0]);

                                IPartCatalog part = (IPartCatalog)NewComponent("Welririx.Inventory.PartCatalog");
                                part.IsDeleted = 0;
                                part.PartNumber = sPartNumber;
                                res = part.LoadByID();

                                // A kit part whose catalog load fails or finds nothing opens no
                                // applet and leaves the counter as it is.
                                if (res.IsSuccess && !res.IsNoDataFound)
                                {
                                    // The quantity handed to the applet is the specified quantity,
                                    // which the earlier check made equal to the required one.
                                    dQty = Converter.CastToDouble(oKitQtySpecified[key].ToString());

                                    bIsSerialized = part.IsSerialized;
                                    bIsLotTracked = part.IsTrackedByLotNumber;
                                    if (bIsSerialized || bIsLotTracked)
                                    {
                                        iCountTrackedParts -= 1;
                                        // Serialized only, lot tracked only, and both each use
                                        // their own receipt applet. All three return to
                                        // ReturnFromPreSaveDisassembleForReceipt and receive the
                                        // quantity, the part key and the remaining count.
                                        if (bIsSerialized && !bIsLotTracked)
                                        {
                                            res += CallChildApplet("Welririx.Inventory.Transactions.SerializedPartApplet", new EventDelegate(ReturnFromPreSaveDisassembleForReceipt), new object[] { dQty, part.PartKey, iCountTrackedParts });
                                        }
                                        else if (!bIsSerialized && bIsLotTracked)
                                        {
                                            res += CallChildApplet("Welririx.Inventory.Transactions.LotTrackedPartApplet", new EventDelegate(ReturnFromPreSaveDisassembleForReceipt), new object[] { dQty, part.PartKey, iCountTrackedParts });
                                        }
                                        else if (bIsSerialized == true)
                                        {
                                            if (bIsLotTracked)
                                            {
                                                res += CallChildApplet("Welririx.Inventory.Transactions.SerializedLotTrackedPartApplet", new EventDelegate(ReturnFromPreSaveDisassembleForReceipt), new object[] { dQty, part.PartKey, iCountTrackedParts });
                                            }
                                        }
                                    }
                                }
                            }

                            // The part on the transaction itself is handled last with the popup
                            // applets. These receive its stock information key and return to
                            // ReturnFromPreSaveDisassembleForIssue.
                            bIsSerialized = disTran.StockInformation.Part.IsSerialized;
                            bIsLotTracked = disTran.StockInformation.Part.IsTrackedByLotNumber;

                            if (bIsSerialized || bIsLotTracked)
                            {
                                iCountTrackedParts -= 1;
                                if (bIsSerialized && !bIsLotTracked)
                                {
                                    res += CallChildApplet("Welririx.Inventory.Transactions.SerializedPartPopupApplet", new EventDelegate(ReturnFromPreSaveDisassembleForIssue), new object[] { disTran.StockInformation.StockInformationKey, iCountTrackedParts });
                                }
                                else if (!bIsSerialized && bIsLotTracked)
                                {
                                    res += CallChildApplet("Welririx.Inventory.Transactions.LotTrackedPartPopupApplet", new EventDelegate(ReturnFromPreSaveDisassembleForIssue), new object[] { disTran.StockInformation.StockInformationKey, iCountTrackedParts });
                                }
                                else if (bIsSerialized == true)
                                {
                                    if (bIsLotTracked)
                                    {
                                        res += CallChildApplet("Welririx.Inventory.Transactions.SerializedLotTrackedPopupApplet", new EventDelegate(ReturnFromPreSaveDisassembleForIssue), new object[] { disTran.StockInformation.StockInformationKey, iCountTrackedParts });
                                    }
                                }
                            }
                        }
                        else
                        {
                            // save disassemble transaction
                            res = SaveDisassembleTransaction();
                        }
                    }
                }
            }

            return res;
        }
        

        /// <summary>
        /// Handles the return of a receipt-side tracking applet. info[0] must be a string and is
        /// used as the key of a database session value holding the object[,] of tracking rows.
        /// info[1] is read as the part number used as the table key, and info[2] as the remaining
        /// tracked-part count. Any other info[0] leaves the result at Success and does nothing.
        /// </summary>
        public Result ReturnFromPreSaveDisassembleForReceipt(params object[] info)
        {
            Result res = Result.Success;
            if (info != null && info.Length > 0 && info[0] is string)
            {
                IDisassembleTransaction disTran = (IDisassembleTransaction)CompList.GetByID(m_DIS_TRANSACTION);
                string sKey = (string)info[0];
                // When the session value is missing, nothing is stored and no save happens, even
                // when the count has reached zero.
                object oTrackInfo = SessionUtils.GetDatabaseSessionValue(VContext.Session, CurrentUser, sKey);
                string sPartNumber = Converter.CastToString(info[1]);
                int iCountRemainingTrackedParts = (int)info[2];
                
                if (oTrackInfo != null)
                {
                    object[,] arrTrackInfo = (object[,])oTrackInfo;

                    // The table is created and saved to state on first use. Later calls add to the
                    // table that GetStateValue returns, so a part number already present makes
                    // Hashtable.Add throw.
                    if (GetStateValue("SV_DISASSEMBLETRACKEDPARTS") == null)
                    {
                        Hashtable htTrackInfo = new Hashtable();
                        htTrackInfo.Add(sPartNumber,arrTrackInfo);
                        SaveStateValue("SV_DISASSEMBLETRACKEDPARTS", htTrackInfo);
                    }
                    else
                    {
                        Hashtable htTrackInfo = (Hashtable)GetStateValue("SV_DISASSEMBLETRACKEDPARTS");
                        htTrackInfo.Add(sPartNumber, arrTrackInfo);
                    }

                    // Zero means this was the last popup in the countdown from
                    // PreSaveDisassembleTran, so the transaction is saved with OverrideSerial set.
                    if (iCountRemainingTrackedParts == 0)
                    {
                        disTran.OverrideSerial = true;
                        res = SaveDisassembleTransaction();
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Handles the return of the popup for the transaction's own part. info[0] must be a
        /// GridState of the picked rows. Those rows are converted by GetTrackedInfo using the
        /// part's catalog flags and stored under the part number. Unlike the receipt handler, it
        /// saves whenever info[0] is a GridState, even with no rows selected, and takes no
        /// remaining count.
        /// </summary>
        public Result ReturnFromPreSaveDisassembleForIssue(params object[] info)
        {
            Result res = Result.Success;

            if (info != null && info.Length > 0 && info[0] is GridState)
            {
                IDisassembleTransaction disTran = (IDisassembleTransaction)CompList.GetByID(m_DIS_TRANSACTION);
                GridState gStat = (GridState)info[0];

                if (gStat != null)
                {
                    if (gStat.SelectedRows.Count > 0)
                    {
                        if (disTran != null)
                        {
                            object[,] arrTrackInfo = null;
                            bool bIsSerialized = false,
                                 bIsLotTracked = false;
                            // The flags come from a fresh catalog load. If that load fails, both
                            // flags stay false, GetTrackedInfo returns null, and null is what gets
                            // stored for the part.
                            LoadTrackedInfo(disTran.StockInformation.Part.PartNumber, out bIsSerialized, out bIsLotTracked);

                            arrTrackInfo = GetTrackedInfo(gStat, bIsSerialized, bIsLotTracked);


                            if (GetStateValue("SV_DISASSEMBLETRACKEDPARTS") == null)
                            {
                                Hashtable htTrackInfo = new Hashtable();
                                htTrackInfo.Add(disTran.StockInformation.Part.PartNumber, arrTrackInfo);
                                SaveStateValue("SV_DISASSEMBLETRACKEDPARTS", htTrackInfo);
                            }
                            else
                            {
                                Hashtable htTrackInfo = (Hashtable)GetStateValue("SV_DISASSEMBLETRACKEDPARTS");
                                htTrackInfo.Add(disTran.StockInformation.Part.PartNumber, arrTrackInfo);
                            }
                        }
                    }
                }

                disTran.OverrideSerial = true;
                res += SaveDisassembleTransaction();
            }
            return res;
        }

        /// <summary>
        /// Empties the stored tracked-part table if one exists. When none exists there is nothing
        /// to clear, and the return handlers create the table on first use.
        /// </summary>
        private void ClearDisassembleParts()
        {
            if (GetStateValue("SV_DISASSEMBLETRACKEDPARTS") != null)
            {
                Hashtable htTrackInfo = (Hashtable)GetStateValue("SV_DISASSEMBLETRACKEDPARTS");
                htTrackInfo.Clear();
            }
        }
        #endregion

        /// <summary>
        /// Converts the selected grid rows into an object[,] with one row per selected row, in the
        /// order SelectedRows yields them. The layout depends on the flags: serialized only gives
        /// serial and expiry (2 columns), lot tracked only gives lot, quantity used and expiry, and
        /// both give serial, lot and expiry (3 columns). GetSerialAndLotNumbers reads these same
        /// column positions. With neither flag set, or no selected rows, the result is null.
        /// </summary>
        protected object[,] GetTrackedInfo(GridState gs, bool bIsSerialized, bool bIsLotTracked)
        {
            object[,] arrData = null;
            int i = 0;

            foreach (GridState.GridRow gr in gs.SelectedRows)
            {
                if (bIsSerialized == true && bIsLotTracked == false)
                {
                    if (arrData == null)
                    {
                        arrData = new object[gs.SelectedRows.Count, 2];
                    }
                    String strSerialNumber = Converter.CastToString(gr.Cells["gcSerialNumber"].Value);
                    arrData[i, 0] = strSerialNumber;
                    object oExpDate = gr.Cells["gcExpDate"].Value;
                    // A missing or empty expiry cell leaves that column null instead of a date.
                    // Text that is not a date makes Convert.ToDateTime throw.
                    if (oExpDate != null && !oExpDate.ToString().Equals(""))
                    {
                        arrData[i, 1] = Convert.ToDateTime(oExpDate);
                    }
                }
                else if (bIsSerialized == false && bIsLotTracked)
                {
                    if (arrData == null)
                    {
                        arrData = new object[gs.SelectedRows.Count, 3];
                    }
                    String strLotNumber = Converter.CastToString(gr.Cells["gcLotNumber"].Value);
                    Double dQty = Converter.CastToDouble(gr.Cells["gcQtyUsed"].Value);
                    arrData[i, 0] = strLotNumber;
                    arrData[i, 1] = dQty;
                    object oExpDate = gr.Cells["gcExpDate"].Value;
                    if (oExpDate != null && !oExpDate.ToString().Equals(""))
                    {
                        arrData[i, 2] = Convert.ToDateTime(oExpDate);
                    }
                }
                else if (bIsSerialized == true)
                {
                    if (bIsLotTracked == true)
                    {
                        if (arrData == null)
                        {
                            arrData = new object[gs.SelectedRows.Count, 3];
                        }
                        String strSerialNumber = Converter.CastToString(gr.Cells["gcSerialNumber"].Value);
                        String strLotNumber = Converter.CastToString(gr.Cells["gcLotNumber"].Value);
                        arrData[i, 0] = strSerialNumber;
                        arrData[i, 1] = strLotNumber;
                        object oExpDate = gr.Cells["gcExpDate"].Value;
                        if (oExpDate != null && !oExpDate.ToString().Equals(""))
                        {
                            arrData[i, 2] = Convert.ToDateTime(oExpDate);
                        }
                    }
                }
                //Getting the rows count for the multidimensional array index
                i++;
            }
            return arrData;
        }

        /// <summary>
        /// Picks the tracked-part table for the posted transaction type: SV_ASSEMBLEDTRACKEDPARTS
        /// for Assemble, SV_DISASSEMBLETRACKEDPARTS for Disassemble, and SV_TrackedParts for any
        /// other type. TransactionType must be in state, since ToString is called on it directly.
        /// </summary>
        private void DisplayPostTranForTrackedParts()
        {
            string sTranType = GetStateValue("TransactionType").ToString();
            Hashtable htTrackedParts = null;
            if (sTranType == "Assemble")
            {
                if (GetStateValue("SV_ASSEMBLEDTRACKEDPARTS") != null)
                {
                    htTrackedParts = (Hashtable)GetStateValue("SV_ASSEMBLEDTRACKEDPARTS");
                }
            }
            else if (sTranType == "Disassemble")
            {
                if (GetStateValue("SV_DISASSEMBLETRACKEDPARTS") != null)
                {
                    htTrackedParts = (Hashtable)GetStateValue("SV_DISASSEMBLETRACKEDPARTS");
                }
            }
            else
            {
                if (GetStateValue("SV_TrackedParts") != null)
                {
                    htTrackedParts = (Hashtable)GetStateValue("SV_TrackedParts");
                }
            }


            if (htTrackedParts != null)
            {
                // get ids string
                string sSNs, 
                       sLNs;
                GetSerialAndLotNumbers(htTrackedParts, out sSNs, out sLNs);

                // Boxes are added only when at least one serial or lot number qualified.
                if (sSNs != string.Empty || sLNs != string.Empty)
                {
                    SetupTrackedPartTemplate(sSNs,sLNs);
                }
            }
        }

        /// <summary>
        /// Joins the numbers in every table entry into two comma-separated strings. Each key is
        /// reloaded from the part catalog to learn which column layout its rows use. Serial numbers
        /// are kept as found, skipping blanks. Lot numbers are kept once across all parts, via
        /// alNumbersCollection. Both outputs stay empty strings when nothing qualifies.
        /// </summary>
        protected void GetSerialAndLotNumbers(Hashtable ht, out string sSNs, out string sLNs)
        {
            ArrayList alNumbersCollection = new ArrayList();
            sSNs = string.Empty;
            sLNs = string.Empty;
            StringBuilder sbSerialNumbers   = new System.Text.StringBuilder(),
                          sbLotNumbers      = new System.Text.StringBuilder();

            IDictionaryEnumerator enumerator = ht.GetEnumerator();
            while (enumerator.MoveNext())
            {
                string sPartNumber = Converter.CastToString(enumerator.Key);
                Object[,] arrTrackedParts = (Object[,])enumerator.Value;

                IPartCatalog part = (IPartCatalog)NewComponent("Welririx.Inventory.PartCatalog");
                part.PartNumber = sPartNumber;
                part.IsDeleted = 0;
                part.LoadByID();

                bool bSerialized    = part.IsSerialized;
                bool bLotTracked    = part.IsTrackedByLotNumber;

                // Serialized-only rows carry the serial number in column 0.
                if (bSerialized && !bLotTracked)
                {
                    for (int r = 0; r < arrTrackedParts.GetLength(0); r++)
                    {
                        string sSerialNumber = Converter.CastToString(arrTrackedParts[r, 0]);
                        if (sSerialNumber != "")
                        {
                            sbSerialNumbers.Append(sSerialNumber);
                            sbSerialNumbers.Append(", ");
                        }
                        
                    }
                }
                else if (!bSerialized && bLotTracked)
                {
                    for (int r = 0; r < arrTrackedParts.GetLength(0); r++)
                    {
                        string sLotNumber = Converter.CastToString(arrTrackedParts[r, 0]);
                        double dQty = Converter.CastToDouble(arrTrackedParts[r, 1]);
                        // Lot-only rows need a lot number, a quantity above zero and a lot not
                        // seen before. Example: rows (L1, 5), (L1, 2) and (L2, 0) add only L1,
                        // since the second L1 is a duplicate and L2 has zero quantity.
                        if (sLotNumber != "" && dQty > 0 && !alNumbersCollection.Contains(sLotNumber))
                        {
                            sbLotNumbers.Append(sLotNumber);
                            sbLotNumbers.Append(", ");
                            alNumbersCollection.Add(sLotNumber);
                        }
                    }
                }
                else if (bSerialized == true)
                {
                    if (bLotTracked)
                    {
                        for (int r = 0; r < arrTrackedParts.GetLength(0); r++)
                        {
                            string sSerialNumber = Converter.CastToString(arrTrackedParts[r, 0]);
                            string sLotNumber = Converter.CastToString(arrTrackedParts[r, 1]);
                            // A row of a serialized, lot-tracked part counts only with both
                            // numbers present. Its serial is then always added, and its lot only
                            // the first time that lot appears.
                            if (sSerialNumber != "" && sLotNumber != "")
                            {
                                sbSerialNumbers.Append(sSerialNumber);
                                sbSerialNumbers.Append(", ");
                                if (!alNumbersCollection.Contains(sLotNumber))
                                {
                                    sbLotNumbers.Append(sLotNumber);
                                    sbLotNumbers.Append(", ");
                                    alNumbersCollection.Add(sLotNumber);
                                }
                            }
                        }
                    }
                }
            }

            // Get the last index of the comma(,) character
            if (sbSerialNumbers.ToString() != string.Empty)
            {
                // Only the last comma is removed, so the space after it stays. For example, "S1,
                // S2, " becomes "S1, S2 ".
                sbSerialNumbers = sbSerialNumbers.Remove(sbSerialNumbers.ToString().LastIndexOf(","), 1);
            }
            
            if (sbLotNumbers.ToString() != string.Empty)
            {
                sbLotNumbers = sbLotNumbers.Remove(sbLotNumbers.ToString().LastIndexOf(","), 1);
            }

            // Assign values
            if (sbSerialNumbers.ToString() != string.Empty)
            {
                sSNs = sbSerialNumbers.ToString();
            }

            if (sbLotNumbers.ToString() != string.Empty)
            {
                sLNs = sbLotNumbers.ToString();
            }
        }

        /// <summary>
        /// Adds read-only multi-line boxes to the gbTransactionSummary group box. Serial numbers go
        /// at 10px from the left and lot numbers at 550px, both 520 wide and 250 high at top 100px,
        /// so they sit side by side. An empty string skips its box, and a missing group box adds
        /// nothing.
        /// </summary>
        private void SetupTrackedPartTemplate(string sSerialNumbers, string sLotNumbers)
        {
            GroupBox gb = (GroupBox)FindControl("gbTransactionSummary");
            if (gb != null)
            {
                if (sSerialNumbers != string.Empty)
                {
                    // serial number
                    EditBox eb = new EditBox();
                    eb.ReadOnly = true;
                    eb.Enabled = false;
                    eb.Width = 520;
                    eb.Height = 250;
                    eb.Left = "10px";
                    eb.Top = "100px";
                    eb.LabelText = "Serial #";
                    eb.LabelOffset = 48;
                    eb.Value = sSerialNumbers;
                    eb.FormatType = EditBox.TextFormats.None;
                    eb.DisableAutoComplete = true;
                    eb.DisableSpellCheck = true;
                    eb.DisabledCanEdit = true;
                    eb.ID = "serEb";
                    eb.MultiLine = true;
                    gb.Controls.Add(eb);
                }

                if (sLotNumbers != string.Empty)
                {
                    // lot number
                    EditBox eb = new EditBox();
                    eb.ReadOnly = true;
                    eb.Enabled = false;
                    eb.Width = 520;
                    eb.Height = 250;
                    eb.Left = "550px";
                    eb.Top = "100px";
                    eb.LabelText = "Lot #";
                    eb.LabelOffset = 48;
                    eb.Value = sLotNumbers;
                    eb.FormatType = EditBox.TextFormats.None;
                    eb.DisableAutoComplete = true;
                    eb.DisableSpellCheck = true;
                    eb.DisabledCanEdit = true;
                    eb.ID = "lotEb";
                    eb.MultiLine = true;
                    gb.Controls.Add(eb);
                }
            }
        }
        
        /// <summary>
        /// Load tracked info, if the part is Serialized or Tracked by LotNumber
        /// </summary>
        protected Result LoadTrackedInfo(string sPartNumber, out bool bIsSerialized, out bool bIsLotTracked)
        {
            // Both flags start false and are set only when the catalog load succeeds and finds
            // data. Returning the load result lets a caller tell a missing part from an untracked
            // one.
            Result res = Result.Success;
            bIsSerialized = false;
            bIsLotTracked = false;
            IPartCatalog part = ( IPartCatalog )NewComponent( "Welririx.Inventory.PartCatalog" );
            part.PartNumber = sPartNumber;
            part.IsDeleted = 0;
            res = part.LoadByID();

            if (res.IsSuccess && !res.IsNoDataFound)
            {
                bIsSerialized = part.IsSerialized;
                bIsLotTracked = part.IsTrackedByLotNumber;
            }
            return res;
        }

        /// <summary>
        /// Opens the work order lookup, starting from the number currently in ebWorkOrderNumber.
        /// BackFromWorkOrderPopup receives the selection. UseCloseModalView is honoured only when
        /// it is stored as a bool; otherwise false is passed.
        /// </summary>
        public Result OnPopupWorkOrder()
        {	
			Result res = Result.Success;

			// close modal view flag
			bool bUseCloseModalView = false;
			object oMCV = GetStateValue("UseCloseModalView");
			if(oMCV != null && oMCV is bool)
			{
				bUseCloseModalView = (bool)oMCV;
			}

			// work order
			int iWONumber = Converter.CastToInt(GetControlValueContaining("ebWorkOrderNumber"));
			
            res = CallChildApplet("Welririx.WorkManagement.WorkOrderLookupApplet",             
                                  new EventDelegate(this.BackFromWorkOrderPopup), 
                                  bUseCloseModalView, false, iWONumber, false);
			return res;
		}
		
		/// <summary>
		/// Writes the selected key back into ebWorkOrderNumber. Anything other than a GridState, or
		/// a null SelectedKey, leaves the field unchanged.
		/// </summary>
		public Result BackFromWorkOrderPopup(params object[] info)
		{
			Result res = Result.Success;
			
			if(info != null && info.Length > 0 && info[0] is GridState)
			{
				GridState gStat = info[0] as GridState;
			
				if(gStat.SelectedKey != null)
				{
					string sWorkOrderNumber = gStat.SelectedKey.ToString();
					SetControlValueContaining("ebWorkOrderNumber", sWorkOrderNumber);
				}
			}
			
			return res;
		}

        /// <summary>
        /// Same pattern as the work order lookup, using ebGroupProjectNumber as the starting value
        /// and BackFromGroupProjectPopup as the return handler.
        /// </summary>
        public Result OnPopupGroupProject()
        {
            Result res = Result.Success;

            // close modal view flag
            bool bUseCloseModalView = false;
            object oMCV = GetStateValue("UseCloseModalView");
            if (oMCV != null && oMCV is bool)
            {
                bUseCloseModalView = (bool)oMCV;
            }

            int iGroupProjectNumber = Converter.CastToInt(GetControlValueContaining("ebGroupProjectNumber"));

            res = CallChildApplet("Welririx.WorkManagement.GroupProjectLookupApplet",
                                  new EventDelegate(this.BackFromGroupProjectPopup),
                                  bUseCloseModalView, false, iGroupProjectNumber, false);
            return res;
        }

        /// <summary>
        /// Copies the selected group project key into ebGroupProjectNumber only when a key was
        /// selected.
        /// </summary>
        public Result BackFromGroupProjectPopup(params object[] info)
        {
            Result res = Result.Success;

            if (info != null && info.Length > 0 && info[0] is GridState)
            {
                GridState gStat = info[0] as GridState;

                if (gStat.SelectedKey != null)
                {
                    string sGroupProjectNumber = gStat.SelectedKey.ToString();
                    SetControlValueContaining("ebGroupProjectNumber", sGroupProjectNumber);
                }
            }

            return res;
        }

        #region Service Reqest
        /// <summary>
        /// Same pattern for service requests: ebServiceNumber supplies the starting number, and
        /// BackFromServiceRequestPopup receives the selection.
        /// </summary>
        public Result OnPopupServiceRequest()
        {
            Result res = Result.Success;

            // close modal view flag
            bool bUseCloseModalView = false;
            object oMCV = GetStateValue("UseCloseModalView");
            if (oMCV != null && oMCV is bool)
            {
                bUseCloseModalView = (bool)oMCV;
            }

            // service request number
            int iServiceRequestNumber = Converter.CastToInt(GetControlValueContaining("ebServiceNumber"));

            //Call the lookup popup  
            res = CallChildApplet("Welririx.CRM.SRLookupApplet",
                                  new EventDelegate(this.BackFromServiceRequestPopup),
                                  bUseCloseModalView, false, iServiceRequestNumber, false);
            return res;
        }

        /// <summary>
        /// Copies the selected service request key into ebServiceNumber only when a key was
        /// selected.
        /// </summary>
        public Result BackFromServiceRequestPopup(params object[] info)
        {
            Result res = Result.Success;

            if (info != null && info.Length > 0 && info[0] is GridState)
            {
                GridState gStat = info[0] as GridState;

                if (gStat.SelectedKey != null)
                {
                    string sServiceRequestNumber = (gStat.SelectedKey).ToString();
                    SetControlValueContaining("ebServiceNumber", sServiceRequestNumber);
                }
            }

            return res;
        }
        #endregion

        /// <summary>
        /// Returns true only when one stock information record matches all four filters at once:
        /// not deleted, the given location name, the given part number and the given stock area. A
        /// failed load or no match gives false, and the Result itself is not passed back to the
        /// caller.
        /// </summary>
        protected bool isValidStockItem(string stockArea, string stockLocation, string partNumber)
        {
            bool blnResult = false;
            Result res = Result.Success;

            IStockInformation stockInfo = NewComponent<IStockInformation>();

            DBOperativeCollection dbColl = new DBOperativeCollection();
            dbColl.Add(new IDOperativeByCommonID("Inventory", "StockInformation.IsDeleted", ComparisonOperator.Equal, 0));
            dbColl.Add(new IDOperativeByCommonID("Inventory", "StockInformation.StockLocation.LocationName", ComparisonOperator.Equal, stockLocation));
            dbColl.Add(new IDOperativeByCommonID("Inventory", "StockInformation.Part.PartNumber", ComparisonOperator.Equal, partNumber));
            dbColl.Add(new IDOperativeByCommonID("Inventory", "StockInformation.StockArea.StockArea", ComparisonOperator.Equal, stockArea));
            res += stockInfo.Load(dbColl);

            if (res.IsSuccess && !res.IsNoDataFound)
            {
                blnResult = true;
            }

            return blnResult;
        }
    }
}
