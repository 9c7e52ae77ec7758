/*
 * Drives a modal page for disassembling kit parts held in a stock area into their component parts,
 * followed by a summary page listing the transactions created. InitView records the stock item
 * keys, stock area and parent window id, and InitialLoad fills the gDisassemble grid with one row
 * per stock item, or on the finish page draws one line per saved transaction.
 * MaterialsManagerPreSaveDisassemble queues each serialized or lot-tracked main or kit part in
 * LotStockParts and opens one child popup per entry. Each return handler stores the user's entries
 * in m_htDisassembleParts and opens the next popup until the queue is empty.
 * MaterialsManagerSaveDisassemble then runs all grid rows inside one database transaction and
 * commits or rolls back all of them, and every instance field is kept in page state between
 * requests so the popup chain and finish page see what was collected earlier.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using static Welririx.UI.Web.Controls.GridState;
using Welririx.UI.Web.Events;

namespace Welririx.Inventory.Transactions
{
	/// <summary>
	/// Applet behind the disassemble dialog; it inherits modal window, state, child applet and
	/// message box handling from TransactionsApplet, and the grid column names it builds in
	/// InitialLoad (gcPartNumber, gcQty, gcLocation, gcKey) are the ones the save steps read back.
	/// </summary>
	public class MaterialsManagerDisassembleApplet : TransactionsApplet
	{
	
		#region Constructor
		public MaterialsManagerDisassembleApplet() : base() {}
		#endregion
		
		#region Constants

		/// <summary>
		/// ID under which SetDefaultValues registers the main disassemble transaction in CompList;
		/// InitialLoad, MaterialsManagerPreSaveDisassemble and MaterialsManagerSaveDisassemble
		/// fetch that same instance with GetByID, so the string must match in all places.
		/// </summary>
		const string m_BO_DisassembleTransaction = "DisassembleTransaction";

		#endregion
		
		#region Private Variables
		
		/// <summary>
		/// Grid rows handed in by the two-argument InitView and kept in page state.
		/// </summary>
		protected GridRowCollection m_SelectedRows = null;
		/// <summary>
		/// Stock area string given to InitView; InitialLoad assigns it to the main transaction's
		/// StockArea.StockArea and the kit lookups pass it to GetStockAreaKey.
		/// </summary>
		protected string m_StockAreaID = null;
		/// <summary>
		/// One ArrayList per saved grid row holding transaction number, part number and quantity at
		/// indexes 0, 1 and 2; rebuilt on each save and read by the finish page.
		/// </summary>
		private System.Collections.ArrayList m_Transactions = null;
		/// <summary>
		/// Serial or lot entries returned by the popups, stored under the popup's info[3] followed
		/// by info[1]; SetupHashTableForDisassemble and DisplayTrackedParts look entries up by the
		/// disassembled part number followed by the kit or main part number.
		/// </summary>
		private System.Collections.Hashtable m_htDisassembleParts = null;
        /// <summary>
        /// Queue of pending popups, keyed 1, 2, 3 in the order MaterialsManagerPreSaveDisassemble
        /// adds them; OpenLotStockPartPopup removes one entry per call, and the save runs once it
        /// is empty.
        /// </summary>
        private System.Collections.Generic.Dictionary<int, PartInfo> LotStockParts = new System.Collections.Generic.Dictionary<int, PartInfo>();
        /// <summary>
        /// Window id of the caller that DefaultCloseRule returns to.
        /// </summary>
        protected string m_ParentId = null;
        /// <summary>
        /// Stock information keys whose parts fill the grid, one row per key that loads.
        /// </summary>
        protected System.Collections.Generic.List<int> _stockItems = null;
        
        #endregion

        #region PageURL

        /// <summary>
        /// Page shown in the modal window; the finish page is a separate view switched to with
        /// SetViewPage after a commit.
        /// </summary>
        protected override string PageUrl
        {
            get
            {
                return base.PagePath + "/MaterialsManager/Disassemble.aspx";
            }
        }
        #endregion

        #region State Functions

        protected override Result SetDefaultValues()
        {
            Result result = Result.Success;

            // The base defaults run first, then the disassemble transaction component is added so
            // later GetByID calls on m_BO_DisassembleTransaction find it.
            result += base.SetDefaultValues();

            // REGISTER COMPONENTS ------------------
            this.CompList.Add("Welririx.Inventory.DisassembleTransaction", m_BO_DisassembleTransaction);
            return result;
        }

		protected override void SaveStateSettings()
		{
			// Each field is stored under a fixed key; RetrieveStateSettings and
			// CleanUpStateSettings must use the same keys, or a value is lost or left behind
			// between requests.
			this.SaveStateValue("mSelectedRows",m_SelectedRows);
			this.SaveStateValue("mStockAreaID", m_StockAreaID);
			this.SaveStateValue("mTransactions", m_Transactions);
			this.SaveStateValue("SV_DisassembleParts", m_htDisassembleParts);
            this.SaveStateValue("mParentId", m_ParentId);
             this.SaveStateValue("stockItems", _stockItems);
            // LotStockParts has to survive the round trip to each child popup, since the return
            // handlers continue the queue from it.
            this.SaveStateValue("LotStockParts", LotStockParts);
			base.SaveStateSettings();
		}
		
		protected override Result RetrieveStateSettings()
		{
			m_SelectedRows = (GridRowCollection)this.GetStateValue("mSelectedRows");
			m_StockAreaID = (string)this.GetStateValue("mStockAreaID");
			m_Transactions = (System.Collections.ArrayList) this.GetStateValue("mTransactions");
			m_htDisassembleParts = (Hashtable) this.GetStateValue("SV_DisassembleParts");
            m_ParentId = (string)this.GetStateValue("mParentId"); ;
            _stockItems = (System.Collections.Generic.List<int>)this.GetStateValue("stockItems");
            // Read through the typed GetStateValue overload instead of a cast like the other
            // fields.
            LotStockParts = base.GetStateValue<System.Collections.Generic.Dictionary<int, PartInfo>>("LotStockParts");
			return base.RetrieveStateSettings();
		}

		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
			// Clears every key written in SaveStateSettings.
			this.ClearStateValue("mStockAreaID");
			this.ClearStateValue("mSelectedRows");
			this.ClearStateValue("mTransactions");
			this.ClearStateValue("SV_DisassembleParts");
            this.ClearStateValue("mParentId");
            this.ClearStateValue("stockItems");
            this.ClearStateValue("LotStockParts");
        }

        #endregion

        /// <summary>
        /// Variant used when a parent window id is known; it records the id for DefaultCloseRule
        /// and then runs the two-argument overload.
        /// </summary>
        public Result InitView(GridRowCollection selectedRows, string sStockAreaID, string ParentId)
        {
            m_ParentId = ParentId;
            return InitView(selectedRows, sStockAreaID);
        }

		/// <summary>
		/// Initializes the applet
		/// </summary>
		/// <param name="SelectedRows"></param>
		/// <returns></returns>
		public Result InitView(GridRowCollection selectedRows, string sStockAreaID)
		{
			Result result = Result.Success;
			
            // Opens the 1000 by 636 modal window with the localized title before the fields below
            // are set; the combined result is returned either way.
            result += base.OpenModalWindow(this.PageUrl, 1000, 636, LoadLocalString("WindowTitle"));
			
			m_SelectedRows = selectedRows;
			m_StockAreaID = sStockAreaID;
			// Each selected row's gcKey cell becomes a stock information key, so InitialLoad
			// builds the grid from these keys rather than from the rows themselves.
			_stockItems = selectedRows.ConvertAll(row => Converter.CastToInt(row.Cells["gcKey"].Value));
			
			return result;

		}

        /// <summary>
        /// Variant for callers that already hold stock information keys; here stockAreaName fills
        /// m_StockAreaID and the fields are set before the window opens.
        /// </summary>
        public Result InitView(List<int> stockItems, string stockAreaName, string ParentId)
        {
            Result result = Result.Success;
            m_ParentId = ParentId;
            m_StockAreaID = stockAreaName;
            _stockItems = stockItems;

            
            result += base.OpenModalWindow(this.PageUrl, 1000, 636, LoadLocalString("WindowTitle"));


            return result;




        }

		/// <summary>
		/// Builds one of two views: the finish page, recognised by FinishTransaction in the view
		/// page name, or the disassemble entry grid.
		/// </summary>
		protected override Result InitialLoad()
		{
			Result result = Result.Success;
			result += base.InitialLoad();

			if (Page.ViewPage.Contains("FinishTransaction"))
			{
				// Disassemble Transactions
				GroupBox gb = (GroupBox)FindControl("gbList");
				Label lblCount = (Label)FindControl("lblCount");
				// The count label shows how many transactions the last save produced.
				lblCount.Text = m_Transactions.Count.ToString();
				if ((m_Transactions != null) && (gb != null))
				{
					// Lines are placed absolutely, starting 35px down and moving 45px per
					// transaction, and DisplayTrackedParts may push iTop a further 20px. For
					// example two plain transactions sit at 35px and 80px; if the first has
					// tracked parts they appear at 55px and the second line moves to 100px.
					int iTop = 35;
					string sText ="";
					for (int i=0; i < m_Transactions.Count; i++)
					{
						System.Collections.ArrayList trans = (System.Collections.ArrayList) m_Transactions[i];
						TextTemplate tt = new TextTemplate();
						// Control IDs are built from iTop, which grows with each line, so every
						// template and label gets its own ID.
						tt.ID = "tt" + iTop.ToString();
						// The localized DisassembleTransaction text is formatted with trans[2],
						// the quantity, and trans[1], the part number; the transaction number goes
						// into the label added below.
						result += this.LoadLocalString(ref sText, "DisassembleTransaction", "{0}", trans[2].ToString(), trans[1].ToString() );
						
						tt.Template = sText; 
						tt.Style.Add("POSITION","absolute");
						tt.Style.Add("LEFT","20px");
						tt.AllowInternalLineBreak = false;
						string sTop = iTop.ToString() + "px";
						tt.Style.Add("TOP",sTop);
						tt.Width = 600;
						
						Welririx.UI.Web.Controls.Label lbl = new Label();
						lbl.ID = "lbl" + iTop.ToString();
						lbl.Text = trans[0].ToString();
						// Names OpenDisassembleInfoviewer as the label's info viewer handler,
						// which opens the transaction viewer for the number the label shows.
						lbl.InfoViewer = "OpenDisassembleInfoviewer";
						tt.Labels.Add(lbl);
						gb.Controls.Add(tt);

						if (m_htDisassembleParts != null)
						{
							// Tracked parts are found by the part number trans[1], which is the
							// prefix of the matching m_htDisassembleParts keys.
							this.DisplayTrackedParts(trans[1].ToString(), ref iTop);
						}

						iTop += 45;
					}
				}
			}
			else
			{
				// Add methods for Material Management Disassebly Page
				IDisassembleTransaction oTransaction = (IDisassembleTransaction) CompList.GetByID(m_BO_DisassembleTransaction);
				// The main transaction takes the stock area from InitView; the save steps copy its
				// stock area, date and comments onto each sub-transaction.
				oTransaction.StockArea.StockArea = m_StockAreaID;
				
				EditBox ebDate = (EditBox)FindControl("ebDate");
				if (ebDate != null)
				{
					// Defaults the date box to the server's current date.
					ebDate.Value = Welririx.Core.ServerApplication.GetDateNow();
				}

				Grid gDisassemble = (Grid)FindControl("gDisassemble");
				// The save steps read rows back from the grid's data table by these same column
				// names.
				DataTable dtInfo = new DataTable();
				dtInfo.Columns.Add("gcPartNumber", typeof(string));
				dtInfo.Columns.Add("gcQty", typeof(double));
				dtInfo.Columns.Add("gcUOS", typeof(string));
				dtInfo.Columns.Add("gcDescription", typeof(string));
                dtInfo.Columns.Add("gcKey", typeof(int));
                dtInfo.Columns.Add("gcLocation", typeof(string));
                // gcKey holds a running row number from 1, not the stock information key, and only
                // advances when a row is added, so rows stay numbered 1, 2, 3 without gaps even
                // when some keys fail to load.
                int iCount = 1;
				// One component is reused for every key, with LoadByKey refilling it each time.
				IStockInformation oStock = NewComponent<IStockInformation>();

                foreach (int id in _stockItems)
                {
                    oStock.StockInformationKey = id;
                    Result loaded = oStock.LoadByKey();
                    result += loaded;
                    // A stock item that fails to load or returns no data adds no row, but its
                    // result is still merged into the returned result.
                    if (loaded.IsSuccess && !loaded.IsNoDataFound)
                    {
                        // Quantity starts at 0 for the user to fill in; gcLocation carries the
                        // location name that the save uses to find the stock record.
                        dtInfo.Rows.Add(oStock.Part.PartNumber, 0, oStock.Part.StockUnitOfMeasure.Code, oStock.Part.Description, iCount, oStock.StockLocation.LocationName);
                        iCount++;
                    }
                
                }
				
				if (gDisassemble != null)
				{
					result += gDisassemble.AddData(dtInfo);
				}
			}

			return result;
		}
		
//Method will set up the dataset that will be sent to the disassemble transaction routine
        public Result MaterialsManagerSaveDisassemble()
        {
            Result result = Result.Success;
            bool bToClose = false;

            // bToClose starts true when page validation fails; any true value at the end skips the
            // commit and rolls back every row.
            bToClose = !base.ValidatePageControls();
            IDisassembleTransaction oMainTransaction = (IDisassembleTransaction)this.CompList.GetByID(m_BO_DisassembleTransaction); // previously selected parts
            // A single sub-transaction object is reused for every grid row and cleared at the
            // start of each, while the main transaction only supplies shared header values.
            IDisassembleTransaction oSubTransaction = (IDisassembleTransaction)this.NewComponent("Welririx.Inventory.DisassembleTransaction");

            GridState oKitParts = (GridState)GetControlValueContaining("gDisassemble");

            // m_Transactions is emptied so the finish page lists only this save's rows.
            if (m_Transactions == null)
            {
                m_Transactions = new System.Collections.ArrayList();
            }
            else
            {
                m_Transactions.Clear();
            }

            // One database transaction spans all rows, so either every disassembly in the grid is
            // committed or none is.
            result += oSubTransaction.BeginTransaction("SaveDisassemble");
            // sets the part being disassembled from one LotStockItem Number to another
            foreach (DataRow dr in oKitParts.Data.Table.Rows)
            {
                System.Collections.ArrayList trans = new System.Collections.ArrayList();
                string sPartNumber = dr["gcPartNumber"].ToString();
                string sNewLotStockItem = dr["gcLocation"].ToString();
                double quantity = Converter.CastToDouble(dr["gcQty"]);
                result += oSubTransaction.Clear();
                oSubTransaction.Quantity = quantity;
                oSubTransaction.StockArea = oMainTransaction.StockArea;
                oSubTransaction.TransactionDateTime = oMainTransaction.TransactionDateTime;
                oSubTransaction.Comments = oMainTransaction.Comments;
                oSubTransaction.TransactionBy.EmployeeID = CurrentUser.Employee.EmployeeID;

                // Stock area, location, part and stock information are loaded in that order, each
                // lookup using what was set before it: the location by area and name, the stock
                // information by area, location and part.
                oSubTransaction.StockArea.IsDeleted = 0;
                result += oSubTransaction.StockArea.LoadByID();
                oSubTransaction.StockInformation.StockArea = oSubTransaction.StockArea;
                oSubTransaction.StockInformation.StockLocation.IsDeleted = 0;
                oSubTransaction.StockInformation.StockLocation.StockArea = oSubTransaction.StockArea;
                oSubTransaction.StockInformation.StockLocation.LocationName = sNewLotStockItem;
                result += oSubTransaction.StockInformation.StockLocation.LoadByID();

                oSubTransaction.StockInformation.Part.IsDeleted = 0;
                oSubTransaction.StockInformation.Part.PartNumber = sPartNumber;
                result += oSubTransaction.StockInformation.Part.LoadByID();

                oSubTransaction.StockInformation.IsDeleted = 0;

                result += oSubTransaction.StockInformation.LoadByID();

                Hashtable oKitStockInfo, oKitPartQty;
                // Returns, per kit part number, the quantity needed for this many kits and a table
                // of stock to draw it from.
                result += this.GetKitInformation(quantity, sPartNumber, m_StockAreaID, out oKitStockInfo, out oKitPartQty);

                try
                {
                    // Collects popup entries for this row's kit parts and main part; when there
                    // are none, tracked parts and OverrideSerial are not set here.
                    Hashtable htDisassembleParts = SetupHashTableForDisassemble(sPartNumber, oKitStockInfo);
                    if (htDisassembleParts.Count > 0)
                    {
                        oSubTransaction.SetDisassembleTrackedParts(htDisassembleParts);
                        oSubTransaction.OverrideSerial = true;
                    }
                    oSubTransaction.ProcessCollectionsRecursively = true;
                    result += oSubTransaction.AddDisassemble(oKitStockInfo, oKitPartQty);
                    // Only a successful result records the row as transaction number, part number
                    // and quantity for the finish page.
                    if (result.IsSuccess)
                    {
                        trans.Add(oSubTransaction.TransactionNumber);
                        trans.Add(oSubTransaction.StockInformation.Part.PartNumber);
                        trans.Add(oSubTransaction.Quantity);

                        m_Transactions.Add(trans);
                    }
                    else 
                    {
                        // Any failure sets bToClose so the whole batch is rolled back; two known
                        // result codes from AddDisassemble also get a localized message box.
                        bToClose = true;
                        if (result.Code == 67891) //EMPTY_LOCATION_FOR_KIT_PART
                        {
                            // key starts as the resource name and LoadLocalString overwrites it
                            // with the localized text before the message box shows it.
                            string key = "NotEnoughQty";
                            result += LoadLocalString(ref key, "NotEnoughQty");
                            result += this.OpenMessageBox(key);
                        }

                        if (result.Code == 67893)
                        {
                            string key = "NoQtyAvailable";
                            result += LoadLocalString(ref key, "NoQtyAvailable");
                            result += this.OpenMessageBox(key);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Exceptions from the disassemble step are shown to the user rather than
                    // thrown, and the loop goes on to the next row.
                    OpenErrorBox(e);
                    bToClose = true;
                }
            }

            if (result.IsSuccess && !bToClose)
            {
                result += oSubTransaction.CommitTransaction("SaveDisassemble");
                // After the commit the view switches to FinishTransaction.aspx, so InitialLoad
                // draws the summary from m_Transactions.
                result += this.SetViewPage(PagePath + "/MaterialsManager/FinishTransaction.aspx");		//finish page next
            }
            else
            {
                // After the rollback, listed result codes are replaced by the message box result;
                // any other code keeps the failed result, which is returned to the caller.
                result += oSubTransaction.RollBackTransaction("SaveDisassemble");
                if (result.Code == 999) //was seeing this when the sPartNumber is not a kit and is going into the blood bank
                {
                    string key1 = "NotKitPart";
                    LoadLocalString(ref key1, key1);

                    result = OpenMessageBox(key1);
                }

                if (result.Code == 1254996)
                {
                    string key2 = "QuantitiesNotMatch";
                    // This message text comes from the TransactionsApplet resources, not this
                    // applet's.
                    key2 = LoadLocalString(key2, typeof(TransactionsApplet));
                    result = OpenMessageBox(key2);
                }

                if (result.Code == 1254994)
                {
                    string key3 = "TrackedPartsRequired";
                    key3 = LoadLocalString(key3, typeof(TransactionsApplet));
                    result = OpenMessageBox(key3);
                }

                if (result.Code == 1254990) // Issue using a shelf life part is disposed  
                {
                    // For these two codes the result's own description is shown as the message.
                    result = OpenMessageBox(result.Description);
                }

                if (result.Code == 1254995) // receipt using a Label ID that already exists
                {
                    result = OpenMessageBox(result.Description);
                }

            }

            return result;
        }


		/// <summary>
		/// Checks the part to see if it is in a kit.  If it is, it creates a hashtable containing
		/// the parts in the kit, and how many kits of the part can be disassembled, with the locations
		/// </summary>
		/// <param name="NumberOfKits"></param>
		/// <param name="PartNo"></param>
		/// <param name="oKitStockInfo"></param>
		/// <param name="oKitPartQty"></param>
		/// <returns></returns>
		public Result GetKitInformation(double NumberOfKits, string PartNo, string StkArea, out Hashtable oKitStockInfo, out Hashtable oKitPartQty)
		{
			Result result = Result.Success;

            // create empty structures to return
            oKitStockInfo = new Hashtable();
            // Both tables are created before any check, so callers always get non-null tables,
            // left empty when PartNo is null or empty, the part fails to load, or it has no kit
            // parts.
            oKitPartQty = new Hashtable();

            int iStockAreaKey = 0;
            // A failed stock area lookup shows an error box and the method carries on; whether kit
            // parts are then listed depends on the combined result checked after the part loads.
            result = GetStockAreaKey(StkArea, out iStockAreaKey);
            if (result.HasFailed)
            {
                OpenErrorBox(result);
            }

            if (PartNo != null && PartNo.Length > 0)
			{	// NOW LIST ALL KIT PARTS
				IPartCatalog oData = (IPartCatalog)Welririx.Core.ServerApplication.NewComponent("Welririx.Inventory.PartCatalog", null, this.CurrentUser);
				if (oData != null)
				{
					oData.IsDeleted = 0;
					oData.PartNumber = PartNo;
					result += oData.LoadByID();
					if (result.IsSuccess)
					{
						// Process Kit Parts
						foreach (IKitPart kitPart in oData.KitParts)
						{
							if (result.IsSuccess)
							{
                                IStockInformationCollection oStockColl = (IStockInformationCollection)Welririx.Core.ServerApplication.NewComponent("Welririx.Inventory.StockInformationCollection", null, this.CurrentUser);
                                if (oStockColl != null)
                                {
                                    double dQty = 0;
                                    if (oKitPartQty != null)
                                    {
                                        // The needed quantity is kits times the quantity per kit,
                                        // so disassembling 3 kits whose kit part line has Quantity
                                        // 2 gives 6. Hashtable.Add throws if two kit lines share a
                                        // part number.
                                        dQty = NumberOfKits * kitPart.Quantity;
                                        oKitPartQty.Add(kitPart.Kit.PartNumber, dQty);
                                    }

                                    DataTable dtCollection = null;
                                    // GetPrimaryLocation is asked for stock of this kit part in
                                    // the stock area for dQty; the returned table is stored as is,
                                    // and MaterialsManagerPreSaveDisassemble reads its first cell
                                    // as a stock information key.
                                    dtCollection = oStockColl.GetPrimaryLocation(kitPart.Kit.PartKey, iStockAreaKey, dQty);

                                    if (oKitStockInfo != null)
                                    {
                                        oKitStockInfo.Add(kitPart.Kit.PartNumber, dtCollection); //A datatable containing a stock area key and a location key and stock bucket key
                                    }
                                }
							}
						}
					}
				}
			}
            return result;
		}

		/// <summary>
		/// Grid edit handler: resyncs the grid state's data view and refreshes it, so the save
		/// steps read current rows from its data table.
		/// </summary>
		public Result OnRowEdit()
		{
			Result result = Result.Success;
			GridState oKitParts = (GridState)GetControlValueContaining("gDisassemble");
			result += oKitParts.SynchronizeDataView("");
            result += oKitParts.Refresh(true);
			
			return result;
		}

		public Result OpenDisassembleInfoviewer()
		{
			Result result = Result.Success;
			// The source control's value is the transaction number shown in the finish page label,
			// passed on to the transaction info viewer child applet.
			object oId = GetControlValueContaining(VContext.SourceID);
			if (oId != null)
			{
				result += base.CallChildApplet("Welririx.Inventory.Transactions.TransactionInfoViewerApplet", null, oId.ToString());	
			}
			return result;
		}

        /// <summary>
        /// First step of saving: finds each serialized or lot-tracked part the save will touch,
        /// then either saves at once or starts a chain of popups that ends in
        /// MaterialsManagerSaveDisassemble.
        /// </summary>
        public Result MaterialsManagerPreSaveDisassemble()
        {
            Result result = Result.Success;
            IDisassembleTransaction oMainTransaction = (IDisassembleTransaction)this.CompList.GetByID(m_BO_DisassembleTransaction); // previously selected parts
            IDisassembleTransaction oSubTransaction = (IDisassembleTransaction)this.NewComponent("Welririx.Inventory.DisassembleTransaction");

            GridState oKitParts = (GridState)GetControlValueContaining("gDisassemble");

            // Popup applets to capture serial or tracking numbers for parts that been disassembled
            // build list of parts needed to popup page for
            LotStockParts = new Dictionary<int, PartInfo>();

            bool bIsSerialized = false, bIsTracked = false;
            int iPartKey = 1;
            int iMainPartStockKey = 1;
            // The queue is rebuilt from scratch on each call, with keys counting up from 1.
            int iPopupCountID = 1;
	
            // Earlier popup entries are dropped so the new ones cannot clash with old keys in
            // Hashtable.Add.
            ClearDisassembleParts();
            // gets the new lot stock item from the grid
            foreach (DataRow dr in oKitParts.Data.Table.Rows)
            {
               
                string sPartNumber = dr["gcPartNumber"].ToString();
                string sNewLotStockItem = dr["gcLocation"].ToString();
                double quantity = Converter.CastToDouble(dr["gcQty"]);

                // Same loading sequence as in the save, used here to read the main part's serial
                // and lot flags and its stock information key.
                result += oSubTransaction.Clear();

                oSubTransaction.StockArea.StockArea = oMainTransaction.StockArea.StockArea;
                oSubTransaction.StockArea.IsDeleted = 0;
                result = oSubTransaction.StockArea.LoadByID();
                oSubTransaction.StockInformation.StockArea = oSubTransaction.StockArea;
                oSubTransaction.StockInformation.StockLocation.IsDeleted = 0;
                oSubTransaction.StockInformation.StockLocation.StockArea = oSubTransaction.StockArea;
                oSubTransaction.StockInformation.StockLocation.LocationName = sNewLotStockItem;
                result += oSubTransaction.StockInformation.StockLocation.LoadByID();

                oSubTransaction.StockInformation.Part.IsDeleted = 0;
                oSubTransaction.StockInformation.Part.PartNumber = sPartNumber;
                result += oSubTransaction.StockInformation.Part.LoadByID();

                oSubTransaction.StockInformation.IsDeleted = 0;
                result += oSubTransaction.StockInformation.LoadByID();

                Hashtable oKitStockInfo = null, oKitPartQty = null;

                result += this.GetKitInformation(quantity, sPartNumber, m_StockAreaID, out oKitStockInfo, out oKitPartQty);
                bIsSerialized = false;
                bIsTracked = false;
                // Each kit part that is serialized, lot tracked or both adds one queue entry whose
                // status records which of the three; the entry keeps the disassembled part number
                // with the kit part's stock key, needed quantity and part key.
                foreach (DictionaryEntry kitPart in oKitStockInfo)
                {
                    string sKitPartNumber = (string)kitPart.Key;
                    DataTable dtLocInfo = (DataTable)kitPart.Value; // Is a dataTable containing stock area key, Location key, and Stock Bucket Key
                    // Takes the first cell of the first row of the location table as the stock
                    // information key; an empty table would throw here.
                    int stockInfoKey = Converter.CastToInt(dtLocInfo.Rows[0][0]);
                    double dQty = (double)oKitPartQty[sKitPartNumber];

                    IPartCatalog oPart = (IPartCatalog)NewComponent("Welririx.Inventory.PartCatalog");

                    oPart.IsDeleted = 0;
                    oPart.PartNumber = sKitPartNumber;
                    result = oPart.LoadByID();
                    if (result.IsSuccess && !(result.IsNoDataFound))
                    {
                        bIsSerialized = oPart.IsSerialized;
                        bIsTracked = oPart.IsTrackedByLotNumber;
                        iPartKey = oPart.PartKey;
                        if (bIsSerialized || bIsTracked)
                        {
                            if (bIsSerialized && !bIsTracked)
                            {
                                LotStockParts.Add(iPopupCountID++, new PartInfo(LotSerializeStatus.isSerialized, stockInfoKey, sPartNumber, dQty, iPartKey));
                            }
                            else if (!bIsSerialized && bIsTracked)
                            {
                                LotStockParts.Add(iPopupCountID++, new PartInfo(LotSerializeStatus.isLotTracked, stockInfoKey, sPartNumber, dQty, iPartKey));
                            }
                            else if ((bIsSerialized) && (bIsTracked))
                            {
                                LotStockParts.Add(iPopupCountID++, new PartInfo(LotSerializeStatus.isLotSerialized, stockInfoKey, sPartNumber, dQty, iPartKey));
                            }                            
                        }
                    }
                }

                // Now find the main part being disassembled.
                bIsSerialized = oSubTransaction.StockInformation.Part.IsSerialized;
                // The main part is queued after its kit parts, without a quantity or part key,
                // using its own stock information key.
                bIsTracked = oSubTransaction.StockInformation.Part.IsTrackedByLotNumber;
                iMainPartStockKey = oSubTransaction.StockInformation.StockInformationKey;

                if (bIsSerialized || bIsTracked)
                {
                    if (bIsSerialized && !bIsTracked)
                    {
                        LotStockParts.Add(iPopupCountID++, new PartInfo(LotSerializeStatus.isSerialized, iMainPartStockKey, sPartNumber));
                    }
                    else if (!bIsSerialized && bIsTracked)
                    {
                        LotStockParts.Add(iPopupCountID++, new PartInfo(LotSerializeStatus.isLotTracked, iMainPartStockKey, sPartNumber));
                    }
                    else if ((bIsSerialized) && (bIsTracked))
                    {
                        LotStockParts.Add(iPopupCountID++, new PartInfo(LotSerializeStatus.isLotSerialized, iMainPartStockKey, sPartNumber));
                    }
                }
            }

            // With nothing to capture the save runs at once; otherwise only the first popup opens
            // now and the return handlers open the rest.
            if (LotStockParts.Count == 0)
            {
                result += this.MaterialsManagerSaveDisassemble();
            }
            else
            {
                result += OpenLotStockPartPopup(LotStockParts);
            }
            return result;
        }

        /// <summary>
        /// Takes the first entry the dictionary enumerates, removes it and opens the matching child
        /// applet; callers pass the LotStockParts field itself, so the removal shrinks the shared
        /// queue the return handlers check.
        /// </summary>
        private Result OpenLotStockPartPopup(Dictionary<int, PartInfo> LotStockParts)
        {
            Result result = Result.Success;
            // Fallback used only if the dictionary is empty: status none reaches the default case
            // and no applet opens.
            PartInfo oPartInfo = new PartInfo(LotSerializeStatus.none, 0, 1);
            int lotKey = 0;
            foreach (KeyValuePair<int, PartInfo> part in LotStockParts)
            {
                lotKey = part.Key;
                oPartInfo = part.Value;
                break;
            }
            LotStockParts.Remove(lotKey);

            // Each status has two applets: a positive Quantity opens the receipt form with
            // quantity and part key, returning through MatMgrReturnFromPreSaveDisForReceipt;
            // otherwise a popup opens with the stock information key, returning through
            // MatMgrReturnFromPreSaveDisForIssue.
            switch (oPartInfo.PartStatus)
            {
                case LotSerializeStatus.isSerialized:
                    if (oPartInfo.Quantity > 0)
                    {
                        result += base.CallChildApplet("Welririx.Inventory.Transactions.SerializedPartApplet", new EventDelegate(this.MatMgrReturnFromPreSaveDisForReceipt), oPartInfo.Quantity, oPartInfo.PartKey, 0, oPartInfo.PartNumber);
                    }
                    else
                    {
                        result += base.CallChildApplet("Welririx.Inventory.Transactions.SerializedPartPopupApplet", new EventDelegate(this.MatMgrReturnFromPreSaveDisForIssue), oPartInfo.StockInfoKey, 0, oPartInfo.PartNumber);
                    }
                    break;
                case LotSerializeStatus.isLotTracked:
                    if (oPartInfo.Quantity > 0)
                    {
                        result += base.CallChildApplet("Welririx.Inventory.Transactions.LotTrackedPartApplet", new EventDelegate(this.MatMgrReturnFromPreSaveDisForReceipt), oPartInfo.Quantity, oPartInfo.PartKey, 0, oPartInfo.PartNumber);
                    }
                    else
                    {
                        result += base.CallChildApplet("Welririx.Inventory.Transactions.LotTrackedPartPopupApplet", new EventDelegate(this.MatMgrReturnFromPreSaveDisForIssue), oPartInfo.StockInfoKey, 0, oPartInfo.PartNumber);
                    }
                    break;
                case LotSerializeStatus.isLotSerialized:
                    if (oPartInfo.Quantity > 0)
                    {
                        result += base.CallChildApplet("Welririx.Inventory.Transactions.SerializedLotTrackedPartApplet", new EventDelegate(this.MatMgrReturnFromPreSaveDisForReceipt), oPartInfo.Quantity, oPartInfo.PartKey, 0, oPartInfo.PartNumber);
                    }
                    else
                    {
                        result += base.CallChildApplet("Welririx.Inventory.Transactions.SerializedLotTrackedPopupApplet", new EventDelegate(this.MatMgrReturnFromPreSaveDisForIssue), oPartInfo.StockInfoKey, 0, oPartInfo.PartNumber);
                    }
                    break;
                default:
                    break;
            }

            return result;
        }

        /// <summary>
        /// Return path for the receipt applets: info[0] is a key to a database session value
        /// holding the entered rows as a two-dimensional object array, info[1] a part number and
        /// info[3] the key prefix; the array is stored under info[3] followed by info[1].
        /// </summary>
        public Result MatMgrReturnFromPreSaveDisForReceipt(params object[] info)
        {
            Result result = Result.Success;

            // If the applet returns nothing or info[0] is not a string, nothing is stored but the
            // queue still moves on.
            if ((info != null) && (info.Length > 0) && (info[0] is string))
            {
                string returnValuesKey = (string)info[0];
                string sPartNumber = (string)info[1];
                int iStockInfoKey = (int)info[2];
                string strKey = (string)info[3];

                object userInput = SessionUtils.GetDatabaseSessionValue(base.VContext.Session, this.CurrentUser, returnValuesKey);
                if (userInput != null)
                {
                    object[,] disassembleParts = (object[,])userInput;
					// Hashtable.Add throws if the same key is stored twice within one pre-save
					// run.
					if (m_htDisassembleParts == null)
					{
						m_htDisassembleParts = new System.Collections.Hashtable();
						m_htDisassembleParts.Add(strKey+sPartNumber, disassembleParts);
					}
					else
					{
						m_htDisassembleParts.Add(strKey+sPartNumber, disassembleParts);
					}
                }
            }
            
            // Either finishes with the save or opens the next queued popup, so the chain ends when
            // the queue is empty.
            if (LotStockParts.Count == 0)
            {
                result += this.MaterialsManagerSaveDisassemble();
            }
            else
            {
                result += OpenLotStockPartPopup(LotStockParts);
            }

            return result;
        }

        /// <summary>
        /// Return path for the popup applets: info[0] is the popup's grid state, and its selected
        /// rows are turned into the tracked-part array by GetTrackedInfo.
        /// </summary>
        public Result MatMgrReturnFromPreSaveDisForIssue(params object[] info)
        {
            Result result = Result.Success;

            if ((info != null) && (info.Length > 0) && (info[0] is GridState))
            {
                GridState gs = (GridState)info[0];
                string sPartNumber = (string)info[1];
                int stockInfoKey = (int)info[2];
                string strKey = (string)info[3];
                // Nothing is stored when no rows were selected, though the queue still continues
                // below.
                if ((gs != null) && (gs.SelectedRows.Count > 0))
                {
                    object[,] disassembleParts = null;
                    IPartCatalog oPart = (IPartCatalog)NewComponent("Welririx.Inventory.PartCatalog");
                    oPart.IsDeleted = 0;
                    oPart.PartNumber = sPartNumber;
                    // The part is reloaded for its serial and lot flags, which are passed to
                    // GetTrackedInfo with the selected rows.
                    oPart.LoadByID();
                    bool bIsSerialized = oPart.IsSerialized;
                    bool bIsTracked = oPart.IsTrackedByLotNumber;
                    disassembleParts = GetTrackedInfo(gs, bIsSerialized, bIsTracked);
                    if (m_htDisassembleParts == null)
                    {
                        m_htDisassembleParts = new System.Collections.Hashtable();
                        m_htDisassembleParts.Add(strKey + sPartNumber, disassembleParts);
                    }
                    else
                    {
                        m_htDisassembleParts.Add(strKey + sPartNumber, disassembleParts);
                    }
                }
            }

            if (LotStockParts.Count == 0)
            {
                result += this.MaterialsManagerSaveDisassemble();
            }
            else
            {
                result += OpenLotStockPartPopup(LotStockParts);
            }

            return result;
        }

        private void ClearDisassembleParts()
        {
            // A null table is left null; the return handlers create it on first use.
            if (m_htDisassembleParts != null)
            {
                m_htDisassembleParts.Clear();
            }
        }

        /// <summary>
        /// Counts the popups a grid would need: one per row whose part is serialized or lot
        /// tracked, plus one per such kit part. For example a lot-tracked row part with two
        /// serialized kit parts out of three counts 3.
        /// </summary>
        private Result PopupCount(GridState gs, out int iPopupCount)
        {
            Result result = Result.Success;
            iPopupCount = 0;
            bool bIsSerialized = false, bIsTracked = false;
            string sPartNumber = "";
            double dQty = 0.0;

            Hashtable oKitStockInfo = null;
            Hashtable oKitPartQty = null;

            foreach (DataRow dr in gs.Data.Table.Rows)
            {
                sPartNumber = dr["gcPartNumber"].ToString();
                dQty = Converter.CastToDouble(dr["gcQty"]);
                result += this.GetKitInformation(dQty, sPartNumber, m_StockAreaID, out oKitStockInfo, out oKitPartQty);
                IPartCatalog oPart = (IPartCatalog)NewComponent("Welririx.Inventory.PartCatalog");

                oPart.IsDeleted = 0;
                oPart.PartNumber = sPartNumber;
                result += oPart.LoadByID();
                if (result.IsSuccess && !(result.IsNoDataFound))
                {
                    if (oPart.IsSerialized || oPart.IsTrackedByLotNumber)
                    {
                        iPopupCount++;
                    }

                    foreach (DictionaryEntry kitPart in oKitStockInfo)
                    {
                        sPartNumber = (string)kitPart.Key; // use part number to check kit parts
                        IPartCatalog oPart2 = (IPartCatalog)NewComponent("Welririx.Inventory.PartCatalog");
                        oPart2.IsDeleted = 0;
                        oPart2.PartNumber = sPartNumber;
                        result = oPart2.LoadByID();
                        if (result.IsSuccess && !(result.IsNoDataFound))
                        {
                            bIsSerialized = oPart2.IsSerialized;
                            bIsTracked = oPart2.IsTrackedByLotNumber;
                            if (bIsSerialized || bIsTracked)
                            {
                                ++iPopupCount;
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Gathers one row's popup entries into a table keyed by plain part number for
        /// SetDisassembleTrackedParts: each kit part under disassembled part plus kit part, the
        /// main part under its number repeated. For main part K1 with kit part P9 the keys tried
        /// are K1P9 and K1K1; no entries gives an empty table.
        /// </summary>
        private Hashtable SetupHashTableForDisassemble(string sDisassemblePart, Hashtable oKitStockInfo)
        {
            Hashtable retHashTable = new Hashtable();

            object[,] info = null;
            if (m_htDisassembleParts != null)
            {
                String strKey = String.Empty;
                foreach (DictionaryEntry kitPart in oKitStockInfo)
                {
                    string sPartNumber = (string)kitPart.Key;
                    strKey = sDisassemblePart + sPartNumber;
                    if (m_htDisassembleParts.Contains(strKey))
                    {
                        info = (object[,])m_htDisassembleParts[strKey];
                        retHashTable.Add(sPartNumber, info);
                    }
                }

                strKey = sDisassemblePart + sDisassemblePart;
                if (m_htDisassembleParts.Contains(strKey))
                {
                    info = (object[,])m_htDisassembleParts[strKey];
                    retHashTable.Add(sDisassemblePart, info);
                }
            }
            return retHashTable;
        }

        /// <summary>
        /// Finish page helper: takes every stored entry whose key starts with the disassembled part
        /// number, strips that prefix to leave the kit or main part number, and hands them to
        /// GetSerialAndLotNumbers; when either text is non-empty the lines go 20px below the
        /// transaction line and numTop moves there.
        /// </summary>
        private void DisplayTrackedParts(string sDisassemblePart, ref int numTop)
        {
            string serialNumbers = string.Empty;
            string lotNumbers = string.Empty;
            Hashtable trackedParts = new System.Collections.Hashtable();

            IDictionaryEnumerator enumHash = m_htDisassembleParts.GetEnumerator();
            while (enumHash.MoveNext())
            {
                String strKey = (string)enumHash.Key;
                if (strKey.StartsWith(sDisassemblePart))
                {
                    object[,] info = (object[,])m_htDisassembleParts[strKey];
                    // Trim removes spaces left around the stripped key.
                    String serialOrLotKey = strKey.Substring(sDisassemblePart.Length).Trim();
                    trackedParts.Add(serialOrLotKey, info);
                }
            }

            GetSerialAndLotNumbers(trackedParts, out serialNumbers, out lotNumbers);
            if (serialNumbers != string.Empty || lotNumbers != string.Empty) //if there is a part with serial/tracking applets
            {
                numTop = numTop + 20;
                SetupTrackedPartTemplate(serialNumbers, lotNumbers, numTop);
            }
        }

        /// <summary>
        /// Adds up to two absolutely positioned lines to gbList: serial numbers at iTop, and lot
        /// numbers 24px lower when serial numbers exist or at iTop when they do not.
        /// </summary>
        private void SetupTrackedPartTemplate(string sSerialNumbers, string sLotNumbers, int iTop)
        {
            GroupBox gb = (GroupBox)FindControl("gbList");
            if (gb != null)
            {
                int iNumTop = iTop;

                if (sSerialNumbers != string.Empty)
                {
                    TextTemplate trkPartsTemplate = new TextTemplate();
                    trkPartsTemplate.Width = 520;
                    trkPartsTemplate.Height = 28;
                    trkPartsTemplate.Style.Add("POSITION", "absolute");
                    trkPartsTemplate.Style.Add("TOP", iNumTop.ToString() + "px");
                    trkPartsTemplate.Style.Add("LEFT", "20px");
                    // The two placeholders take the title label and the numbers label, in the
                    // order they are added.
                    trkPartsTemplate.Template = "{0} {1}";

                    gb.Controls.Add(trkPartsTemplate);

                    Label lblTitle1 = new Label();
                    lblTitle1.FormatType = EditBox.TextFormats.Default;
                    lblTitle1.Text = "Serial #: ";
                    lblTitle1.CssClass = "InventoryStyleClass";
                    trkPartsTemplate.Labels.Add(lblTitle1);

                    Label lbl1 = new Label();
                    lbl1.FormatType = EditBox.TextFormats.Default;
                    lbl1.Text = sSerialNumbers;
                    trkPartsTemplate.Labels.Add(lbl1);

                    iNumTop += 24;
                }
                
                if (sLotNumbers != string.Empty)
                {
                    TextTemplate trkPartsTemplate2 = new TextTemplate();
                    trkPartsTemplate2.Width = 520;
                    trkPartsTemplate2.Height = 28;
                    trkPartsTemplate2.Style.Add("POSITION", "absolute");
                    trkPartsTemplate2.Style.Add("TOP", iNumTop.ToString() + "px");
                    trkPartsTemplate2.Style.Add("LEFT", "20px");
                    trkPartsTemplate2.Template = "{0} {1}";

                    gb.Controls.Add(trkPartsTemplate2);

                    Label lblTitle2 = new Label();
                    lblTitle2.FormatType = EditBox.TextFormats.Default;
                    lblTitle2.Text = "Lot #: ";
                    lblTitle2.CssClass = "InventoryStyleClass";
                    trkPartsTemplate2.Labels.Add(lblTitle2);

                    Label lbl2 = new Label();
                    lbl2.FormatType = EditBox.TextFormats.Default;
                    lbl2.Text = sLotNumbers;
                    trkPartsTemplate2.Labels.Add(lbl2);
                }
            }
        }

        /// <summary>
        /// Closing returns to the parent window saved by InitView, naming the Materials Manager
        /// info viewer applet and its SearchOnReturnFromAction handler.
        /// </summary>
        public override Result DefaultCloseRule()
        {
            Result result = CloseModalView(m_ParentId, "Welririx.Inventory.MaterialsManagement.MaterialsManagerInfoviewerApplet", "SearchOnReturnFromAction");
            return result;
        }
	}
}
