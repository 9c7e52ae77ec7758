/*
 * Drives the disassemble and reverse inventory transactions of a web applet, and the popups used
 * to pick a return-from-issue transaction or a transaction to reverse. For disassembly,
 * PopulateChildNodesForDisassemble fills the kit-part tree and saves three hashtables in state,
 * each keyed by kit part number: stock-location tables ("oKitStockInfo"), required quantities
 * ("oKitPartQty") and specified totals ("oKitQtySpecified"). UpdateDisassembleStockInfoPanel shows
 * one part's entry when a tree node is chosen. The grid add, update and delete handlers edit that
 * part's table and recompute its total, and SaveDisassemble hands the stored tables and quantities
 * to the transaction component. Both save methods wrap the component call in begin and commit, and
 * roll back on a failed result or an exception.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.Inventory.Transactions {
    public partial class TransactionsApplet : TransactionBaseApplet {
        
        #region SaveDisassemble
        /// <summary>
        /// Loads the disassemble component's stock area, location, part and stock information in
        /// that order and adds their results together, so a not-found on any of the four loads
        /// stops the save with a message on the part number field. Otherwise it checks stock area
        /// access, then page and child applet validation, and saves only when the combined result
        /// is a success with Information severity.
        /// </summary>
        public Result SaveDisassemble() {
            Result res = Result.Success;
            IDisassembleTransaction DisTran = (IDisassembleTransaction)CompList.GetByID(m_DIS_TRANSACTION);
            if (DisTran != null) {

                // Each record gets IsDeleted = 0 before its LoadByID call. The loaded area object
                // is assigned to the stock information and to its location before those two are
                // loaded.
                DisTran.StockArea.IsDeleted = 0;
                res = DisTran.StockArea.LoadByID();
                DisTran.StockInformation.StockArea = DisTran.StockArea;

                DisTran.StockInformation.StockLocation.IsDeleted = 0;
                DisTran.StockInformation.StockLocation.StockArea = DisTran.StockArea;
                res += DisTran.StockInformation.StockLocation.LoadByID();

                DisTran.StockInformation.Part.IsDeleted = 0;
                res += DisTran.StockInformation.Part.LoadByID();

                DisTran.StockInformation.IsDeleted = 0;
                res += DisTran.StockInformation.LoadByID();

                if (res.IsNoDataFound) {
                    string sNoAreaPartLoc = "NoAreaPartLoc";
                    LoadLocalString(ref sNoAreaPartLoc, sNoAreaPartLoc);
                    SetValidationMessage("ebPartNumber", sNoAreaPartLoc);
                }
                else {
                    // Check the user account's Stock Area access rights
                    if (HaveStockAreaAccRight(DisTran.StockInformation.StockArea.StockAreaKey)) {
                        // These are the per-part tables and quantities built by
                        // PopulateChildNodesForDisassemble and edited by the grid handlers; the
                        // "as" casts yield null if a state value is absent or of another type.
                        Hashtable oKitStockInfo = GetStateValue("oKitStockInfo") as Hashtable;
                        Hashtable oKitPartQty = GetStateValue("oKitPartQty") as Hashtable;

                        if (res.IsSuccess && ValidatePageControls()) {
                            res += ValidateChildApplets();
                            // Validation results were accumulated into res, so a warning or error
                            // from any child applet raises the severity above Information and
                            // skips the save.
                            if (res.IsSuccess && res.Severity == ResultSeverity.Information) {
                                try {
                                    // Tracked parts are passed to the component only when state
                                    // holds them.
                                    if (GetStateValue("SV_DISASSEMBLETRACKEDPARTS") != null) {
                                        Hashtable trackParts = (Hashtable)GetStateValue("SV_DISASSEMBLETRACKEDPARTS");
                                        DisTran.SetDisassembleTrackedParts(trackParts);
                                    }

                                    // The same name "SaveDisassemble" is used to begin, commit and
                                    // roll back this transaction.
                                    DisTran.BeginTransaction("SaveDisassemble");
                                    DisTran.ProcessCollectionsRecursively = true;
                                    // Here res is replaced rather than added to, so the outcome of
                                    // AddDisassemble alone decides between commit and rollback.
                                    res = DisTran.AddDisassemble(oKitStockInfo, oKitPartQty);
                                    if (res.IsSuccess) {
                                        res += DisTran.CommitTransaction("SaveDisassemble");
                                        if (res.IsSuccess) {
                                            // Type, number and quantity go into state before the
                                            // view switches to the post-add page.
                                            this.SaveStateValue("TransactionType", "Disassemble");
                                            this.SaveStateValue("TransactionNumber", DisTran.TransactionNumber);
                                            this.SaveStateValue("Quantity", DisTran.Quantity.ToString());
                                            res += SetViewPage(PagePath + "/PostAddTransaction.aspx");
                                        }
                                    }
                                    else {
                                        // After rollback, each matching branch replaces res with
                                        // the message box result, so every later code check tests
                                        // that new value rather than the code from AddDisassemble.
                                        res += DisTran.RollBackTransaction("SaveDisassemble");
                                        if (res.Code == 67891L) //Not enough quantity
                                        {
                                            string messageId = "NotEnoughQty";
                                            res = LoadLocalString(ref messageId, "NotEnoughQty");
                                            res = OpenMessageBox(messageId);
                                        }
                                        if (res.Code == 67893L) //No quantity available
                                        {
                                            string messageId = "NoQtyAvailable";
                                            res = LoadLocalString(ref messageId, "NoQtyAvailable");
                                            res = OpenMessageBox(messageId);
                                        }
                                        // For this code and for 1254990 and 1254995, the message
                                        // shown is the result's own Description rather than a
                                        // localized string.
                                        if (res.Code == 1078999L)
                                        {   
                                            res = OpenMessageBox(res.Description);
                                        }
                                        if (res.Code == 1254996L) //Quantities don't match
                                        {
                                            string messageId = "QuantitiesNotMatch";
                                            LoadLocalString(ref messageId, messageId);
                                            res = OpenMessageBox(messageId);
                                        }
                                        if (res.Code == 1254994L) //Tracked Parts need to be populated!
                                        {
                                            string messageId = "TrackedPartsRequired";
                                            LoadLocalString(ref messageId, messageId);
                                            res = OpenMessageBox(messageId);

                                        }
                                        if (res.Code == 1254990L)
                                        {
                                            res = OpenMessageBox(res.Description);
                                        }
                                        if (res.Code == 1254995L)
                                        {
                                            res = OpenMessageBox(res.Description);
                                        }
                                    }
                                }
                                catch (Exception ex) {
                                    // The error box is opened before the rollback, and the
                                    // rollback result is added to res.
                                    OpenErrorBox(ex);
                                    res += DisTran.RollBackTransaction("SaveDisassemble");
                                }
                            }
                        }
                    }
                    else {
                        // The user lacks rights to the loaded stock area, so only a localized
                        // message box is shown and nothing is saved.
                        string sNoStockAreaAccess = "NoStockAreaAccess";
                        LoadLocalString(ref sNoStockAreaAccess, sNoStockAreaAccess);
                        OpenMessageBox(sNoStockAreaAccess);
                    }
                }
            }

            return res;
        }
        
        /// <summary>
        /// Entry point that simply delegates to SaveDisassemble.
        /// </summary>
        public Result SaveDisassembleTransaction() {
            return SaveDisassemble();
        }
        #endregion

        #region PopulateChildNodesForDisassemble(string strNodeId)
        /// <summary>
        /// Clears the given tree node, then loads the part named in state and adds one leaf node
        /// per kit part. For each kit part it computes the required quantity as DisassembleQty ×
        /// the kit part's Quantity, fetches a primary-location table for that quantity in the
        /// state's stock area, and records the table and quantities. All three hashtables are
        /// rebuilt from scratch and replace the ones in state.
        /// </summary>
        public Result PopulateChildNodesForDisassemble(string strNodeId) {
            Result res = Result.Success;
            string strID = "";
            if (strNodeId == "Root") {
                strID = "Root";
            }
            else {
                // Any node id other than "Root" must parse as an integer, or int.Parse throws
                // FormatException; the node id string itself is what gets used.
                int tmp = int.Parse(strNodeId);
                strID = strNodeId;
            }
            // The node is reset before children are added, so repeating the call does not append
            // duplicate nodes.
            res = Page.AddCommand(new CmdResetNode(m_KITPART_TREE, strID));
            if (res.IsSuccess) {
                double DisassembleQty = double.Parse(GetStateValue("DisassembleQty").ToString());
                string PartNumber = GetStateValue("PartNumber") as string;
                if (PartNumber != null && PartNumber.Length > 0) {
                    IPartCatalog part = (IPartCatalog)ServerApplication.NewComponent("Welririx.Inventory.PartCatalog", null, CurrentUser);
                    if (part != null) {
                        part.IsDeleted = 0;
                        part.PartNumber = PartNumber;
                        res = part.LoadByID();
                        if (res.IsSuccess) {
                            Hashtable kitStockInfo = new Hashtable();
                            Hashtable kitPartQty = new Hashtable();
                            Hashtable kitQtySpecified = new Hashtable();

                            // Hashtable.Add throws ArgumentException on a duplicate key, so two
                            // kit entries sharing a part number would raise an exception here.
                            foreach (IKitPart k in part.KitParts) {
                                TreeNodeWeb tn = new TreeNodeWeb(k.Kit.PartNumber, k.Kit.PartNumber);
                                tn.IconUrl = "none";
                                tn.MightHaveChildren = false;
                                res = Page.AddCommand(new CmdAddTreeNode(m_KITPART_TREE, strID, tn));
                                if (res.IsSuccess) {
                                    int StockAreaKey = 0;

                                    // The stock area key is looked up again for every kit part. On
                                    // failure an error box is shown, but the loop continues with
                                    // whatever key the call returned.
                                    string stockArea = GetStateValue("StockArea") as string;
                                    res = GetStockAreaKey(stockArea, out StockAreaKey);

                                    if (res.HasFailed) OpenErrorBox(res);

                                    IStockInformationCollection sicoll =
                                        (IStockInformationCollection)Welririx.Core.ServerApplication.NewComponent("Welririx.Inventory.StockInformationCollection", null, this.CurrentUser);
                                    if (sicoll != null) {
                                        double PartQty = 0;
                                        if (kitPartQty != null) {
                                            // Example: disassembling 3 kits whose kit part
                                            // Quantity is 2 gives PartQty = 6, which is stored and
                                            // also passed to GetPrimaryLocation.
                                            PartQty = DisassembleQty * k.Quantity;
                                            kitPartQty.Add(k.Kit.PartNumber, PartQty);
                                        }

                                        DataTable dt = null;

                                        dt = sicoll.GetPrimaryLocation(k.Kit.PartKey, StockAreaKey, PartQty);

                                        // Column names are upper-cased for matching and given
                                        // mixed-case captions; columns not listed keep their
                                        // captions.
                                        foreach (System.Data.DataColumn senderCol in dt.Columns) {
                                            switch (senderCol.ColumnName.ToUpper()) {
                                                case "STOCKLOCATION": {
                                                    senderCol.Caption = "StockLocation";
                                                    break;
                                                }
                                                case "STKKEY": {
                                                    senderCol.Caption = "StkKey";
                                                    break;
                                                }
                                                case "QTYSPECIFIED": {
                                                    senderCol.Caption = "QtySpecified";
                                                    break;
                                                }
                                                case "UNITCOST": {
                                                    senderCol.Caption = "UnitCost";
                                                    break;
                                                }
                                                default:
                                                    break;
                                            }
                                        }

                                        if (kitStockInfo != null) {
                                            kitStockInfo.Add(k.Kit.PartNumber, dt);
                                            // The specified total starts equal to the required
                                            // quantity (6 in the example above). The grid handlers
                                            // later replace it with the sum of the table's
                                            // QtySpecified column.
                                            double qtySpecified = PartQty;
                                            kitQtySpecified.Add(k.Kit.PartNumber, qtySpecified);
                                        }
                                    }
                                }
                            }

                            // State is saved even if some kit parts failed the node add or the
                            // stock area lookup, so only the parts that got through have entries.
                            SaveStateValue("oKitStockInfo", kitStockInfo);
                            SaveStateValue("oKitPartQty", kitPartQty);
                            SaveStateValue("oKitQtySpecified", kitQtySpecified);
                        }
                    }
                }
            }

            return res;
        }
        #endregion

        #region UpdateDisassembleStockInfoPanel(string ActionNodeId)
        /// <summary>
        /// For a part node, uses the node id as the key into the three state hashtables: it fills
        /// the part number, required quantity and specified quantity fields and loads that part's
        /// stock table into the grid. For the root node it blanks the fields and clears the grid.
        /// </summary>
        public Result UpdateDisassembleStockInfoPanel(string ActionNodeId) {
            Result res = Result.Success;
            Hashtable oKitStockInfo = GetStateValue("oKitStockInfo") as Hashtable;
            Hashtable oKitPartQty = GetStateValue("oKitPartQty") as Hashtable;
            Hashtable oKitQtySpecified = GetStateValue("oKitQtySpecified") as Hashtable;

            string sPartNum = GetDecoratedName("ebPartNumber");
            string sQuan = GetDecoratedName("ebKitQty");
            string siGrid = GetDecoratedName("gdStockInformation");
            string sQtySpec = GetDecoratedName("ebQtySpecified");
            GridState gridstate = GetControlValue(siGrid) as GridState;

            if (ActionNodeId != "Root") {
                // The node id must be a key stored by PopulateChildNodesForDisassemble, because
                // the looked-up values are converted and parsed directly.
                double dQty = double.Parse(oKitPartQty[ActionNodeId].ToString());
                DataTable dt = oKitStockInfo[ActionNodeId] as DataTable;

                res = SetControlValue(sPartNum, ActionNodeId);
                res += SetControlValue(sQuan, dQty);
                // The specified quantity and grid data are set only if both preceding field
                // updates succeeded.
                if (res.IsSuccess) {
                    double dQtySpec = double.Parse(oKitQtySpecified[ActionNodeId].ToString());
                    res = SetControlValue(sQtySpec, dQtySpec);
                    res += gridstate.AddData(dt);
                    // Adding rows to the grid is enabled only while a part node is shown.
                    gridstate.CanAdd = true;
                }
            }
            else {
                res = SetControlValue(sPartNum, "");
                res += SetControlValue(sQuan, "");
                res += SetControlValue(sQtySpec, "");
                gridstate.ClearData();
            }

            return res;
        }
        #endregion

        public Result GetPreviousDisassemblePage() {
            return SetViewPage(PagePath + "/DisassembleTransactionSetup.aspx");
        }

        #region OnAddDisStockInfo()
        /// <summary>
        /// Handles rows added in the stock information grid against the table of the part selected
        /// in the tree. A row is rejected if its location already appears in the table, if
        /// CheckLocationExists finds no stock for the part at that location, or if both the entered
        /// and the stored unit cost are zero. An accepted row is built from the grid cells, added
        /// to the table, and the part's specified total is recomputed.
        /// </summary>
        public Result OnAddDisStockInfo() {

            Result res = Result.Success;
            bool foundRecord = false;

            string gridID = GetDecoratedName("gdStockInformation");
            GridState gridstate = GetControlValue(gridID) as GridState;
            double Qty = 0;
            // Once set, addRow = false or foundRecord = true holds for the rest of the call, so a
            // single rejected row keeps all grid edits from being accepted.
            bool addRow = true;

            foreach (GridState.GridRow gr in gridstate.AddedRows) {
                TreeSelectionState tss = GetControlValue(m_KITPART_TREE) as TreeSelectionState;
                if (tss != null) {
                    Hashtable oKitStockInfo = GetStateValue("oKitStockInfo") as Hashtable;
                    Hashtable oKitPartQty = GetStateValue("oKitPartQty") as Hashtable;
                    Hashtable oKitQtySpecified = GetStateValue("oKitQtySpecified") as Hashtable;

                    double PartQty = double.Parse(oKitPartQty[tss.ActionNodeId].ToString());

                    DataTable dt = oKitStockInfo[tss.ActionNodeId] as DataTable;
                    foreach (DataRow drExisting in dt.Rows) {
                        // Locations are compared as strings against every existing row of the
                        // part's table.
                        if (drExisting["StockLocation"].ToString() == gr.Cells["StockLocation"].Value.ToString()) {
                            string sValidationFieldName = gridstate.ID + "!" + "StockLocation";
                            res = Page.AddCommand(new CmdSetValidationMsg(sValidationFieldName, "Record with the same location already exists."));
                            foundRecord = true;
                            break;
                        }
                    }

                    if (!foundRecord) {
                        int StkKey = 0;
                        decimal unitCost = 0;
                        // CheckLocationExists returns the stock key and unit cost for the
                        // location. A no-data result means the part is not stored there, and break
                        // leaves the loop over added rows.
                        res = CheckLocationExists(tss.ActionNodeId, gr.Cells["StockLocation"].Value.ToString(), out StkKey, out unitCost);

                        if (res.IsNoDataFound) {
                            string sValidationFieldName = gridstate.ID + "!" + "StockLocation";
                            res += Page.AddCommand(new CmdSetValidationMsg(sValidationFieldName, "This part is not stored in this location. Choose a location from the popup."));
                            addRow = false;
                            break;
                        }

                        if (res.IsSuccess && !res.IsNoDataFound) {
                            DataRow dr = dt.NewRow();
                            foreach (GridState.GridCell gc in gr.Cells) {
                                // The stock key typed into the grid is ignored, and the key found
                                // for the location is written instead.
                                if (gc.Column.ID == "StkKey") {
                                    dr[gc.Column.ID] = StkKey;
                                }
                                else if (gc.Column.ID == "UnitCost") {
                                    // Example: entered cost 0 and location cost 12.50 gives 12.50
                                    // in the row; entered cost 4 keeps 4; entered 0 with location
                                    // cost 0 raises a validation message and the new row is never
                                    // added. decimal.Parse throws on a non-numeric cell.
                                    if (decimal.Parse(gc.Value.ToString()) == 0) {
                                        if (unitCost == 0) {
                                            string sValidationFieldName = gridstate.ID + "!" + "UnitCost";
                                            res += Page.AddCommand(new CmdSetValidationMsg(sValidationFieldName, "Unit cost should be entered."));
                                            addRow = false;
                                            // This break leaves only the cell loop; the addRow
                                            // check below then leaves the row loop.
                                            break;
                                        }
                                        dr[gc.Column.ID] = unitCost;
                                    }
                                    else {
                                        dr[gc.Column.ID] = gc.Value;
                                    }
                                }
                                else {
                                    dr[gc.Column.ID] = gc.Value;
                                }
                            }

                            if (!addRow) {
                                break;
                            }

                            dt.Rows.Add(dr);
                            // Example: rows with QtySpecified 2 and 4 give a total of 6, which
                            // replaces the part's entry in the hashtable read from state and is
                            // shown in the specified-quantity field.
                            Qty = GetQtySpecifiedForDisassemble(dt);

                            oKitQtySpecified[tss.ActionNodeId] = Qty;

                            string sQtySpecName = GetDecoratedName("ebQtySpecified");
                            res = SetControlValue(sQtySpecName, Qty);
                        }
                    }
                }
            }

            // Grid edits are accepted and the grid refreshed only when no row was rejected and the
            // last result succeeded.
            if (res.IsSuccess) {
                if (addRow && !foundRecord) {
                    gridstate.AcceptEdits();
                    gridstate.Refresh(true);
                }
            }

            return res;
        }

        /// <summary>
        /// Sums QtySpecified over every row of the table; an empty table gives 0. A value that is
        /// not numeric text, including DBNull (whose text is empty), makes double.Parse throw
        /// FormatException.
        /// </summary>
        public double GetQtySpecifiedForDisassemble(DataTable dt) {
            double Qty = 0;
            foreach (DataRow dr in dt.Rows) {
                Qty += double.Parse(dr["QtySpecified"].ToString());
            }

            return Qty;
        }
        #endregion

        #region OnUpdateDisStockInfo()
        /// <summary>
        /// Handles rows updated in the grid. It works like the add handler, with three differences:
        /// the duplicate-location check skips the row with the same stock key, the existing table
        /// row is edited in place instead of a new one being added, and that row's old values are
        /// restored if its unit cost is rejected.
        /// </summary>
        public Result OnUpdateDisStockInfo() {
            Result res = Result.Success;
            bool foundRecord = false;

            string gridID = GetDecoratedName("gdStockInformation");
            GridState gridstate = GetControlValue(gridID) as GridState;
            double Qty = 0;
            bool updateRow = true;

            foreach (GridState.GridRow gr in gridstate.UpdatedRows) {
                TreeSelectionState tss = GetControlValue(m_KITPART_TREE) as TreeSelectionState;
                if (tss != null) {
                    Hashtable oKitStockInfo = GetStateValue("oKitStockInfo") as Hashtable;
                    Hashtable oKitPartQty = GetStateValue("oKitPartQty") as Hashtable;
                    Hashtable oKitQtySpecified = GetStateValue("oKitQtySpecified") as Hashtable;

                    double PartQty = double.Parse(oKitPartQty[tss.ActionNodeId].ToString());

                    DataTable dt = oKitStockInfo[tss.ActionNodeId] as DataTable;
                    foreach (DataRow drExisting in dt.Rows) {
                        // Example: editing row StkKey 5 to location L is refused if a row with
                        // StkKey 7 is already at L, but not because row 5 itself is at L.
                        if (drExisting["StkKey"].ToString() != gr.Cells["StkKey"].Value.ToString() && drExisting["StockLocation"].ToString() == gr.Cells["StockLocation"].Value.ToString()) {
                            string sValidationFieldName = gridstate.ID + "!" + "StockLocation";
                            res = Page.AddCommand(new CmdSetValidationMsg(sValidationFieldName, "Record with the same location already exists."));
                            foundRecord = true;
                            break;
                        }
                    }

                    if (!foundRecord) {
                        int StkKey = 0;
                        decimal unitCost = 0;
                        res = CheckLocationExists(tss.ActionNodeId, gr.Cells["StockLocation"].Value.ToString(), out StkKey, out unitCost);

                        if (res.IsNoDataFound) {
                            string sValidationFieldName = gridstate.ID + "!" + "StockLocation";
                            res += Page.AddCommand(new CmdSetValidationMsg(sValidationFieldName, "This part is not stored in this location. Choose a location from the popup."));
                            updateRow = false;
                            break;
                        }

                        if (res.IsSuccess && !res.IsNoDataFound) {
                            // The row is found by the stock key still shown in the grid, before
                            // the StkKey cell is overwritten with the looked-up key.
                            DataRow dr = GetUpdatedRow(dt, gr.Cells["StkKey"].Value.ToString());
                            // ItemArray returns an array of the row's current values, which is
                            // kept so a partial edit can be undone.
                            object[] oldValues = dr.ItemArray;

                            foreach (GridState.GridCell gc in gr.Cells) {
                                if (gc.Column.ID == "StkKey") {
                                    dr[gc.Column.ID] = StkKey;
                                }
                                else if (gc.Column.ID == "UnitCost") {
                                    if (decimal.Parse(gc.Value.ToString()) == 0) {
                                        if (unitCost == 0) {
                                            string sValidationFieldName = gridstate.ID + "!" + "UnitCost";
                                            res += Page.AddCommand(new CmdSetValidationMsg(sValidationFieldName, "Unit cost should be entered."));
                                            updateRow = false;
                                            break;
                                        }
                                        dr[gc.Column.ID] = unitCost;
                                    }
                                    else {
                                        dr[gc.Column.ID] = gc.Value;
                                    }
                                }
                                else {
                                    dr[gc.Column.ID] = gc.Value;
                                }
                            }

                            if (!updateRow) {
                                // Cells before UnitCost may already have been written, so the
                                // snapshot is put back before leaving the row loop.
                                dr.ItemArray = oldValues;
                                break;
                            }

                            Qty = GetQtySpecifiedForDisassemble(dt);

                            oKitQtySpecified[tss.ActionNodeId] = Qty;

                            string sQtySpecName = GetDecoratedName("ebQtySpecified");
                            res = SetControlValue(sQtySpecName, Qty);
                        }
                    }
                }
            }

            if (res.IsSuccess) {
                if (updateRow && !foundRecord) {
                    gridstate.AcceptEdits();
                    gridstate.Refresh(true);
                }
            }

            return res;
        }
        #endregion

        #region OnDeleteDisStockInfo()
        /// <summary>
        /// For each key deleted from the grid, finds the row in the selected part's table whose
        /// StkKey text equals the key, removes it, then recomputes and shows the part's specified
        /// total.
        /// </summary>
        public Result OnDeleteDisStockInfo() {
            Result res = Result.Success;
            string gridID = GetDecoratedName("gdStockInformation");
            GridState gridstate = GetControlValue(gridID) as GridState;
            double Qty = 0;
            DataRow dDel = null;

            foreach (int key in gridstate.DeletedKeys) {
                TreeSelectionState tss = GetControlValue(m_KITPART_TREE) as TreeSelectionState;
                if (tss != null) {
                    Hashtable oKitStockInfo = GetStateValue("oKitStockInfo") as Hashtable;
                    Hashtable oKitPartQty = GetStateValue("oKitPartQty") as Hashtable;
                    Hashtable oKitQtySpecified = GetStateValue("oKitQtySpecified") as Hashtable;

                    double PartQty = double.Parse(oKitPartQty[tss.ActionNodeId].ToString());
                    DataTable dt = oKitStockInfo[tss.ActionNodeId] as DataTable;
                    foreach (DataRow dr in dt.Rows) {                
                        if (dr["StkKey"].ToString() == key.ToString()) {
                            dDel = dr;
                            break;
                        }
                    }
                    dt.Rows.Remove(dDel);

                    Qty = GetQtySpecifiedForDisassemble(dt);

                    oKitQtySpecified[tss.ActionNodeId] = Qty;

                    string sQtySpecName = GetDecoratedName("ebQtySpecified");
                    res = SetControlValue(sQtySpecName, Qty);
                }
            }

            // Grid edits are accepted when the last SetControlValue succeeded and did not report
            // no data.
            if (res.IsSuccess && !res.IsNoDataFound) {
                gridstate.AcceptEdits();
                gridstate.Refresh(true);
            }

            return res;
        }
        #endregion

        /// <summary>
        /// Validates the page and child applets, reads the transaction number from its field and
        /// runs AddReverse inside a named transaction. It commits and records the reversal on
        /// success. On a failed result it rolls back and maps known result codes to localized
        /// validation messages on the transaction number field.
        /// </summary>
        public Result SaveReverse() {
            Result res = Result.Success;

            // res is always Success at this point, so only ValidatePageControls decides this
            // condition.
            if (res.IsSuccess && ValidatePageControls()) {
                res = ValidateChildApplets();

                if (res.IsSuccess && res.Severity == ResultSeverity.Information) {
                    // The field value must parse as an integer; this parse sits outside the try
                    // block, so a FormatException is not caught here.
                    int TransactionNumber = int.Parse(GetControlValue("ebTransactionNumber").ToString());
                    IReverseTransaction revTran = (IReverseTransaction)CompList.GetByID(m_REV_TRANSACTION);
                    if (revTran != null) {
                        try {

                            revTran.BeginTransaction("SaveReverse");
                            revTran.ProcessCollectionsRecursively = true;
                            res = revTran.AddReverse(TransactionNumber);
                            if (res.IsSuccess) {
                                res += revTran.CommitTransaction("SaveReverse");
                                if (res.IsSuccess) {
                                    this.SaveStateValue("TransactionType", "Reverse");
                                    this.SaveStateValue("TransactionNumber", revTran.TransactionNumber);
                                    // The quantity saved is that of the referenced (reversed)
                                    // transaction.
                                    this.SaveStateValue("Quantity", revTran.TransactionNumber_Reference.Quantity.ToString());
                                    res += SetViewPage(PagePath + "/PostAddTransaction.aspx");
                                }
                            }
                            else {
                                // In each matching branch the LoadLocalString result is added to
                                // res and then replaced by the AddCommand result, so later code
                                // checks test that value.
                                res += revTran.RollBackTransaction("SaveReverse");
                                if (res.Code == 70510L) {
                                    string sID = "OnlyReceiptAndAdjTransactions";
                                    res += LoadLocalString(ref sID, "OnlyReceiptAndAdjTransactions");
                                    res = Page.AddCommand(new CmdSetValidationMsg("ebTransactionNumber", sID));
                                }
                                if (res.Code == 70520L) {
                                    string sID = "TranNoDoesNotExist";
                                    res += LoadLocalString(ref sID, "TranNoDoesNotExist");
                                    res = Page.AddCommand(new CmdSetValidationMsg("ebTransactionNumber", sID));
                                }
                                if (res.Code == 70530L) {
                                    string sID = "AlreadyReversed";
                                    res += LoadLocalString(ref sID, "AlreadyReversed");
                                    res = Page.AddCommand(new CmdSetValidationMsg("ebTransactionNumber", sID));
                                }
                                if (res.Code == 70540L) {
                                    string sID = "MayNotBeReversed";
                                    res += LoadLocalString(ref sID, "MayNotBeReversed");
                                    res = Page.AddCommand(new CmdSetValidationMsg("ebTransactionNumber", sID));
                                }
                            }
                        }
                        catch (Exception ex) {
                            // As in SaveDisassemble, the error box is opened first and the
                            // rollback result is added afterwards.
                            OpenErrorBox(ex);
                            res += revTran.RollBackTransaction("SaveReverse");
                        }
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Opens the issue-transaction picker only while the component's source transaction number
        /// is 1 or less. It passes the current stock area, location and part field values, a title
        /// and the FromResourceUsage flag, and ReturnTransactionNumberPopupClosed handles the
        /// result. FromResourceUsage must be held in state as a bool, since it is unboxed directly.
        /// </summary>
        public Result OpenReturnIssueTransactionNumberPopup() {
            Result res = Result.Success;
            IReturnFromIssueTransaction rfiTran = (IReturnFromIssueTransaction)CompList.GetByID(m_RFI_TRANSACTION);
            if (rfiTran != null && rfiTran.FromTransactionNumber.TransactionNumber <= 1) {
                string StockArea = ((GetControlValue(GetDecoratedName("ebStockArea")))).ToString();
                string LocName = ((GetControlValue(GetDecoratedName("ebLocationName")))).ToString();
                string PartNum = ((GetControlValue(GetDecoratedName("ebPartNumber")))).ToString();
                bool bFromResourceUsage = (bool)GetStateValue("FromResourceUsage");
                res += CallChildApplet(
                "Welririx.Inventory.Transactions.ShowReturnIssueTransactionNumberApplet",
                    new EventDelegate(ReturnTransactionNumberPopupClosed), StockArea, LocName, PartNum, "Transaction Number Popup", bFromResourceUsage);
            }
            return res;
        }

        /// <summary>
        /// Expects the picker's GridState as its first argument and copies each selected row's
        /// issue transaction number, stock area, location, part number and description into the
        /// page fields. With several rows selected, the last row's values remain in the fields.
        /// </summary>
        public Result ReturnTransactionNumberPopupClosed(params object[] info) {
            Result res = Result.Success;
            if (info != null) {
                if (info.Length > 0 && info[0] is GridState) {
                    GridState gridstate = info[0] as GridState;
                    if (gridstate != null && gridstate.SelectedRows.Count > 0) {
                        foreach (GridState.GridRow row in gridstate.SelectedRows) {

                            // Cells are addressed by dotted column names for the issue
                            // transaction's properties; each value is read through ToString before
                            // being set.
                            int iiTranNumber = int.Parse(row.Cells["IssueTransaction.TransactionNumber"].Value.ToString());
                            res += SetControlValue("ebIssTransNumber", iiTranNumber);

                            string stockArea = row.Cells["IssueTransaction.StockInformation.StockArea.StockArea"].Value.ToString();
                            res += SetControlValue("ebStockArea", stockArea);

                            string locname = row.Cells["IssueTransaction.StockInformation.StockLocation.LocationName"].Value.ToString();
                            res += SetControlValue("ebLocationName", locname);
                            IReturnFromIssueTransaction rfiTran = (IReturnFromIssueTransaction)CompList.GetByID(m_RFI_TRANSACTION);
                            if (rfiTran != null) {
                                // Only the location name is written to the component here; the
                                // other values go to page controls alone.
                                rfiTran.StockInformation.StockLocation.LocationName = locname;
                            }

                            string iiPartNum = row.Cells["IssueTransaction.Part.PartNumber"].Value.ToString();
                            res += SetControlValue("ebPartNumber", iiPartNum);

                            string iiPartDesc = row.Cells["IssueTransaction.Part.Description"].Value.ToString();
                            res += SetControlValue("ebPartDescription", iiPartDesc);
                        }
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Passes the reverse transaction type held in state to the picker, and
        /// ReverseTransactionPopupClosed receives the chosen row.
        /// </summary>
        public Result OpenReverseTrasactionPopup() {
            Result res = Result.Success;

            string TransactionType = ((GetStateValue("ReverseTransactionType"))).ToString();
            res = CallChildApplet(
            "Welririx.Inventory.Transactions.ShowReverseTransactionApplet",
                new EventDelegate(ReverseTransactionPopupClosed), TransactionType, "Reverse Transaction Number Popup");

            return res;
        }

        /// <summary>
        /// res is replaced on each pass, so the last selected row sets both the transaction number
        /// field and the returned result.
        /// </summary>
        public Result ReverseTransactionPopupClosed(params object[] info) {
            Result res = Result.Success;
            if (info != null) {
                if (info.Length > 0 && info[0] is GridState) {
                    GridState gridstate = info[0] as GridState;
                    if (gridstate != null && gridstate.SelectedRows.Count > 0) {
                        int tranNumber = 0;                        
                        foreach (GridState.GridRow row in gridstate.SelectedRows) {
                            tranNumber = int.Parse(row.Cells["TransactionListing.TransactionNumber"].Value.ToString());
                            res = SetControlValue("ebTransactionNumber", tranNumber);
                        }
                    }
                }
            }
            return res;
        }

    }
}
