/*
 * Drives an assemble-kit screen built around a tree of kit components and a stock grid. Expanding
 * the tree loads the kit named in state and adds one leaf per component. For each component it
 * computes the quantity needed and proposes stock rows from the stock area. These results are
 * saved in three session hashtables keyed by component part number: "oKitStockInfo", "oKitPartQty"
 * and "oKitQtySpecified". The click and grid handlers read and edit those hashtables, so
 * PopulateChildNodes must run first. Helper methods resolve stock area, part and stock-information
 * keys through catalog components or SQL.
 */
using System;
using System.Data;
using Welririx.UI.Web.Applet;
using Welririx.UI.Web.Command;
using Welririx.Core.Configuration;
using Welririx.Core;
using Welririx.UI.Web.Events;
using Welririx.Core.Interfaces.Gui;
using Welririx.UI.Web;
using Welririx.Core.Business;
using Welririx.UI.Web.Controls;

namespace Welririx.Inventory.Transactions
{
	public partial class TransactionsApplet : TransactionBaseApplet
	{
		/// <summary>
		/// Rebuilds the children of the clicked node from the kit's component list and caches
		/// per-component stock proposals in session state. The returned Result reflects the last
		/// operation that assigned or combined into it.
		/// </summary>
		public Result PopulateChildNodes(string strNodeId)

		{
			Result result = Result.Success;
			string theClickedNode = "";

			// Any id other than "Root" must be an integer string, because int.Parse throws
			// FormatException otherwise; the node id string itself is what gets used.
			if(strNodeId == "Root")
			{
				theClickedNode = "Root";
			}
			else
			{
				int i = int.Parse(strNodeId);

				theClickedNode = strNodeId;

			}
			
			// The node is reset before children are added, and all later work runs only if this
			// command succeeds.
			result = Page.AddCommand(new CmdResetNode(m_KITPART_TREE, theClickedNode));

			if(result.IsSuccess)
			{
				// AssembleQty and PartNumber come from state saved earlier; nothing is loaded when
				// the part number is null or empty.
				double oAssembleKitQty = double.Parse((GetStateValue("AssembleQty")).ToString());
				string Part = (GetStateValue("PartNumber") as string);

				if(Part != null && Part.Length > 0)
				{
					// The kit is looked up by part number among records with IsDeleted 0.
					IPartCatalog oKit = (IPartCatalog) Welririx.Core.ServerApplication.NewComponent("Welririx.Inventory.PartCatalog", null, this.CurrentUser);
					
					if(oKit != null)
					{
						oKit.IsDeleted = 0;
						oKit.PartNumber = Part;
						result = oKit.LoadByID();

						if(result.IsSuccess)
						{
							// All three tables are keyed by component part number. Hashtable.Add
							// throws ArgumentException on a duplicate key, so a kit that lists the
							// same component twice stops here.
							System.Collections.Hashtable arrKitStockInfo	= new System.Collections.Hashtable();
							System.Collections.Hashtable arrKitPartQty		= new System.Collections.Hashtable();
							System.Collections.Hashtable arrKitQtySpecified = new System.Collections.Hashtable();
							
							foreach(IKitPart kitPart in oKit.KitParts)
							{
								// The component part number is passed for both arguments. The
								// hashtables below use the same number as their key, and the click
								// handlers look them up by the selected node id.
								TreeNodeWeb child = new TreeNodeWeb(kitPart.Kit.PartNumber, kitPart.Kit.PartNumber); 
												
								child.IconUrl = "none";
								child.MightHaveChildren = false;
								result = Page.AddCommand(new CmdAddTreeNode(m_KITPART_TREE, theClickedNode, child));
								
								if(result.IsSuccess)
								{	
									int StockAreaKey = 0;
									string StockArea = (GetStateValue("StockArea") as string);
									
									// If the stock area lookup fails, an error box opens but the
									// loop goes on, using the key 0 that GetStockAreaKey returns
									// on failure.
									result = GetStockAreaKey(StockArea, out StockAreaKey);
									
									if (result.HasFailed)
									{
										OpenErrorBox(result);
									}

									IStockInformationCollection stockInformationCollection = (IStockInformationCollection) Welririx.Core.ServerApplication.NewComponent("Welririx.Inventory.StockInformationCollection", null, this.CurrentUser);
									
									if(stockInformationCollection != null)
									{
										double qtyNeeded = 0;			
										DataTable dt = null;
										
										// Get all stock information based by part key and stock area key
										dt = stockInformationCollection.GetStockInformation(kitPart.Kit.PartKey, StockAreaKey);		

										// Update Hashtable arrKitPartQty: Quantity of each part
										if (arrKitPartQty != null)
										{
											// For example, an assemble quantity of 3 and a per-kit
											// quantity of 2 give a needed quantity of 6.
											qtyNeeded = oAssembleKitQty * kitPart.Quantity;
											arrKitPartQty.Add(kitPart.Kit.PartNumber, qtyNeeded);
										}
										// Updatet hashtable arrKitStockInfo:
										if (arrKitStockInfo != null)
										{
											DataTable theData = null;

											// Get all stock information of current part including the Qty neeeded
											result += DetermineStockInfo(dt, qtyNeeded, out theData);
											arrKitStockInfo.Add(kitPart.Kit.PartNumber, theData);
											// Update Hashtable arrKitQtySpecified: Qty Specified
											double theQty = this.GetQtySpecified(theData);
											arrKitQtySpecified.Add(kitPart.Kit.PartNumber, theQty);
										}
									}
								}
							}

							// These saved tables are the shared state that UpdateStockInfoPanel
							// and the add, update and delete handlers read and modify.
							this.SaveStateValue("oKitStockInfo", arrKitStockInfo);
							this.SaveStateValue("oKitPartQty", arrKitPartQty);
							this.SaveStateValue("oKitQtySpecified", arrKitQtySpecified);
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Invoked when a kit part node is clicked.
		/// </summary>
		public Result OnClickNodeRule()
		{
			Result	result = Result.Success;

			try
			{
				// Both the assemble and disassemble pages use this handler; the current view page
				// name decides which panel gets refreshed.
				TreeSelectionState selectionState = GetControlValue(m_KITPART_TREE) as TreeSelectionState;

				if(selectionState != null)
				{

					if(VContext.Page.ViewPage.CompareTo("AssembleKitParts.aspx") == 0)
					{
						result = UpdateStockInfoPanel(selectionState.ActionNodeId);
					}

					if(VContext.Page.ViewPage.CompareTo("DisassembleKitParts.aspx") == 0)
					{
						result = UpdateDisassembleStockInfoPanel(selectionState.ActionNodeId);
					}					
				}
			} 
			catch(Exception theException)
			{
				// An exception is shown in an error box and is not rethrown, so result keeps
				// whatever value it held before the throw.
				OpenErrorBox(theException);
			}


			return result;
		}

		/// <summary>
		/// Updates the stock info panel based on the kit part selected.
		/// </summary>
		public Result UpdateStockInfoPanel(string ActionNodeId)
		{
			// Shows the selected component's part number, needed quantity, specified quantity and
			// proposed stock rows, or clears them when the root is selected. It relies on the
			// tables that PopulateChildNodes saved.
			Result result = Result.Success;
			
			System.Collections.Hashtable arrKitStockInfo	= this.GetStateValue("oKitStockInfo") as System.Collections.Hashtable;
			System.Collections.Hashtable arrKitPartQty		= this.GetStateValue("oKitPartQty") as System.Collections.Hashtable;
			System.Collections.Hashtable arrKitQtySpecified = this.GetStateValue("oKitQtySpecified") as System.Collections.Hashtable;
			
			string PartNumber = this.GetDecoratedName("ebPartNumber");	
			string QtyNeeded = this.GetDecoratedName("ebQtyNeeded");	
			string  gdStockInformation = this.GetDecoratedName("gdStockInformation");
			string QtySpecified = this.GetDecoratedName("ebQtySpecified");
			
			GridState gridState = GetControlValue(gdStockInformation) as GridState;

			if (ActionNodeId != "Root"  )
			{
				//////////////////////////////
				// Populate Selected Part Details based on the Selected Kit Part
				//////////////////////////////

				double actionNodeQty = double.Parse(arrKitPartQty[ActionNodeId].ToString());
				// This is the same DataTable instance held in the session hashtable, so grid
				// handlers that edit it change the cached proposal.
				DataTable tblTransaction = arrKitStockInfo[ActionNodeId] as DataTable;

				result = this.SetControlValue(PartNumber, ActionNodeId);
				result += this.SetControlValue(QtyNeeded, actionNodeQty);
				
				// The specified quantity and grid rows are filled only when both edit boxes were
				// set successfully.
				if(result.IsSuccess)
				{
					double theQty = double.Parse(arrKitQtySpecified[ActionNodeId].ToString());

					result = this.SetControlValue(QtySpecified, theQty);
					result += gridState.AddData(tblTransaction);
					// The grid accepts new rows only once a component is shown.
					gridState.CanAdd = true;
				}					
			}
			else
			{
				// Selecting the root blanks the three edit boxes and empties the grid.
				result = this.SetControlValue(PartNumber, "");
				result += this.SetControlValue(QtyNeeded, "");
				result += this.SetControlValue(QtySpecified, "");
				
				gridState.ClearData();
			}
			
			return result;
		}

		/// <summary>
		/// Builds the proposed stock rows for one needed quantity in one of two ways. First it
		/// looks for a single row whose AvailableQty covers the whole need, trimmed to that need.
		/// Failing that, it takes rows in order until the need is met. Example with rows of
		/// AvailableQty 4 and 5 and a need of 6: no single row covers it, so the first row is taken
		/// whole and 2 remain. The second row is then trimmed to 2, for a total of 6.
		/// </summary>
		public Result DetermineStockInfo(DataTable StockInfo, double QtyNeeded, out DataTable GridStockInfo)
		{
			Result result = Result.Success;
			DataTable dtSet = new DataTable();
			double iOldQtyNeeded = QtyNeeded;
			
			DataRow theRow = GetTheRowWithQty(StockInfo, QtyNeeded);
		
			if(theRow != null)
			{
				// Clone copies only the schema, so the result table holds just the one copied row.
				dtSet = theRow.Table.Clone();
				dtSet.Rows.Clear();
				// This writes the needed quantity into the source row itself before its values are
				// copied.
				theRow["AvailableQty"] = QtyNeeded;
				dtSet.Rows.Add(theRow.ItemArray);
			}
			else
			{
				// Only rows with positive OnHandQty are used here, although the single-row search
				// above ignores OnHandQty. If stock runs out first, every qualifying row is added
				// and the total stays below the need. With no rows, dtSet stays a column-less
				// empty table.
				foreach (DataRow dr in StockInfo.Rows)
				{
					if(Converter.CastToDouble(dr["OnHandQty"]) > 0)
					{
						double iOldQty = QtyNeeded;
						QtyNeeded = QtyNeeded - Converter.CastToDouble(dr["AvailableQty"]);

						if(dtSet.Rows.Count == 0)
						{
							dtSet = dr.Table.Clone();
							dtSet.Rows.Clear();
						}

						// If the remaining quantity is less than the available quantity,
						// make available qty the remaining quantity.
						// Else do nothing, the available qty of the current line will be the available qty.
						if(QtyNeeded <= 0)
						{
							// The last row taken is trimmed to what was still needed before it, so
							// the rows sum exactly to the need.
							dr["AvailableQty"] = iOldQty;
						}

						dtSet.Rows.Add(dr.ItemArray);

						if(QtyNeeded <= 0)
						{
							break;
						}
					}
				}
			}

			// Column names are matched case-insensitively and given fixed captions; other columns
			// keep their default caption.
			foreach (DataColumn c in dtSet.Columns)
			{
				switch(c.ColumnName.ToUpper())
				{
					case "AVAILABLEQTY":
						c.Caption = "AvailableQty";
						break;

					case "STOCKLOCATION":
						c.Caption = "StockLocation";
						break;

					case "LOTNO":
						c.Caption = "LotNo";
						break;

					case "SERNO":
						c.Caption = "SerNo";
						break;

					case "STKKEY":
						c.Caption = "StkKey";
						break;

					default:
						break;
				}

				
			}

			GridStockInfo = dtSet;
			return result;
		}

		/// <summary>
		/// Returns the first row, in table order, whose AvailableQty is at least the need, or null
		/// when none qualifies. For rows of 4, 8 and 10 with a need of 6, the row with 8 is
		/// returned.
		/// </summary>
		public DataRow GetTheRowWithQty(DataTable dt, double QtyNeeded)
		{
			DataRow returnRow = null;

			foreach (DataRow dr in dt.Rows)
			{
				if(Converter.CastToDouble(dr["AvailableQty"]) >= QtyNeeded )
				{
					returnRow = dr;
					break;
				}

			}

			return returnRow;
		}

		/// <summary>
		/// Sums AvailableQty over all rows by parsing each value's string form; an empty table
		/// gives 0.
		/// </summary>
		public double GetQtySpecified(DataTable dt)
		{
			double theQtySpecified = 0;
			
			foreach(DataRow dr in dt.Rows)
			{
				theQtySpecified = theQtySpecified + double.Parse(dr["AvailableQty"].ToString());
			}
		
			return theQtySpecified;
		}

		public Result GetPreviousPage()
		{
			// Goes back to the setup page under this applet's page path.
			return this.SetViewPage(this.PagePath + "/AssembleTransactionSetup.aspx");
		}

		/// <summary>
		/// Displays the popup on getting the stock information.
		/// </summary>
		public Result LocationPopup()
		{
			Result result = Result.Success;
			TreeSelectionState selectionState = GetControlValue(m_KITPART_TREE) as TreeSelectionState;
			
			if(selectionState != null)
			{
				string StockArea = (GetStateValue("StockArea") as string);				
				// The part number is read from the control that raised the event, not from the
				// tree selection.
				string PartNumber = GetControlValue(VContext.SourceID.ToString()) as string;
				string CurrPage = (GetStateValue("CurrPage") as string);
				// Opens the location child applet with five arguments; LocPopupClosed receives its
				// result when it closes.
				result = CallChildApplet("Welririx.Inventory.Transactions.ShowLocationApplet", new EventDelegate(LocPopupClosed), new object[]{StockArea, PartNumber, selectionState.ActionNodeId, CurrPage, "Stock Location Popup"});
			}

			return result;
		}
		
		/// <summary>
		/// Expects the popup's GridState as the first argument. Each selected row's location and
		/// unit cost are written into the stock grid's cells, addressed as "grid!column". With
		/// several selected rows, the last row's values remain.
		/// </summary>
		public Result LocPopupClosed(params object[] info)
		{
			Result result = Result.Success;

			if(info != null && info.Length > 0 && info[0] is GridState)
			{
				GridState locationResults = info[0] as GridState;

				if(locationResults != null && locationResults.SelectedRows.Count > 0)
				{
					string StockLocation = null;
					int StockInformationKey = 0;
					decimal UnitCost = 0;

					foreach (GridState.GridRow row in locationResults.SelectedRows)
					{		
						StockLocation = row.Cells["StockLocation"].Value.ToString();
						StockInformationKey = int.Parse(row.Cells["StockInformationKey"].Value.ToString());
						UnitCost = decimal.Parse(row.Cells["UnitCost"].Value.ToString());
						string  gdStockInformation = this.GetDecoratedName("gdStockInformation");
						GridState theTable = GetControlValue(gdStockInformation) as GridState;

						result = this.SetControlValue(gdStockInformation + "!StockLocation", StockLocation);
						result += this.SetControlValue(gdStockInformation + "!UnitCost", UnitCost);
					}
				}
			}
			
			return result;
		}
		
		/// <summary>
		/// Validates each newly added grid row. A row fails if another row for the selected
		/// component already uses its location. It also fails if the part is not stocked at that
		/// location, or if its quantity exceeds the on-hand total there. Each valid row is appended
		/// to the cached table and the specified quantity is recomputed. The grid edits are
		/// accepted only if no check failed.
		/// </summary>
		public Result OnAddStockInfo()
        {
			Result result = Result.Success;
			bool bIsDup = false;
			string  gdStockInformation = this.GetDecoratedName("gdStockInformation");
			GridState tblGridSender = GetControlValue(gdStockInformation) as GridState;
			double theQty = 0;
			double theOnHandQty = 0;
			bool valResult = true;

			foreach(GridState.GridRow row in tblGridSender.AddedRows)
			{
				#region Validations
				TreeSelectionState selectionState = GetControlValue(m_KITPART_TREE) as TreeSelectionState;

				if(selectionState != null)
				{
					System.Collections.Hashtable arrKitStockInfo = this.GetStateValue("oKitStockInfo") as System.Collections.Hashtable;
					System.Collections.Hashtable arrKitPartQty		= this.GetStateValue("oKitPartQty") as System.Collections.Hashtable;
					System.Collections.Hashtable arrKitQtySpecified = this.GetStateValue("oKitQtySpecified") as System.Collections.Hashtable;
												
					double actionNodeQty = double.Parse(arrKitPartQty[selectionState.ActionNodeId].ToString());
					DataTable tblTransaction = arrKitStockInfo[selectionState.ActionNodeId] as DataTable;

					foreach(DataRow tableRow in tblTransaction.Rows)
					{
						// Locations are compared as exact, case-sensitive strings. Once a
						// duplicate sets bIsDup, it stays set for the remaining rows.
						if(tableRow["StockLocation"].ToString() == row.Cells["StockLocation"].Value.ToString())
						{
							string conid = tblGridSender.ID + "!StockLocation";
							result = Page.AddCommand(new CmdSetValidationMsg(conid, "Record with the same location already exists."));
							bIsDup = true;
							break;
						}

					}

					if(!bIsDup)
					{
						int theStockInfoKey = 0;
						decimal theCost = 0;
						result = CheckLocationExists(selectionState.ActionNodeId, row.Cells["StockLocation"].Value.ToString(), out theStockInfoKey, out theCost);
						

						// A location with no matching stock record stops the loop at once with a
						// validation message.
						if(result.IsNoDataFound)
						{
							string conid = tblGridSender.ID + "!StockLocation";
							result += Page.AddCommand(new CmdSetValidationMsg(conid, "This part is not stored in this location. Choose a location from the popup."));
							valResult = false;
							break;
						}
						else
						{					
							if(result.IsSuccess && !result.IsNoDataFound)
							{
								theOnHandQty = GetExistingTotalQty(theStockInfoKey);
								
								// For example, entering 10 where the stocked total at that
								// location is 8 raises the on-hand validation message.
								if(double.Parse(row.Cells["AvailableQty"].Value.ToString()) > theOnHandQty)
								{
									string conid = tblGridSender.ID + "!AvailableQty";
									result += Page.AddCommand(new CmdSetValidationMsg(conid, Welririx.Core.ServerApplication.Strings.LoadLocalString("QtySpecifiedGreaterThanOnHand", this)));
									valResult = false;
									break;
								}
								else
								{
									DataRow theNewRow = tblTransaction.NewRow();
						
									foreach (GridState.GridCell c in row.Cells)
									{
										// The grid's StkKey cell is replaced by the key found for
										// the location. Update and delete later match cached rows
										// by that key.
										if(c.Column.ID == "StkKey")
										{
											theNewRow[c.Column.ID] = theStockInfoKey;
										}
										else
										{
											theNewRow[c.Column.ID] = c.Value;
										}
									}
						
									// OnHandQty comes from the summed quantity query, not from the
									// grid.
									theNewRow["OnHandQty"] = theOnHandQty;
									tblTransaction.Rows.Add(theNewRow);
									theQty = GetQtySpecified(tblTransaction);
									arrKitQtySpecified[selectionState.ActionNodeId] = theQty;
									string QtySpecified = this.GetDecoratedName("ebQtySpecified");
									result = this.SetControlValue(QtySpecified, theQty);
								}									
							}
						}
					}
				}
				#endregion

				
			}

			if(result.IsSuccess)
			{
				// AcceptEdits and Refresh run only when the result succeeded and no row failed a
				// check.
				if(valResult == true && bIsDup == false)
				{
					tblGridSender.AcceptEdits();
					tblGridSender.Refresh(true);
				}
			}

			return result;
        }

		/// <summary>
		/// Totals the qty column for one stock key with a SQL SUM. A SUM over no rows gives DBNull,
		/// whose empty string form is skipped, so the method returns 0. A failed query also returns
		/// 0.
		/// </summary>
		public double GetExistingTotalQty(int StkInfoKey)
		{
			Result result = Result.Success;			
			double Qty = 0;
			System.Data.DataSet theData;
			string sql = "select SUM(qty) QTY from inventory.prtltsk where stkkey = " + StkInfoKey;	
			
			result = Welririx.Core.DataServices.ExecSQL(CurrentUser.GetProvider(), sql, null, out theData); 

			if(result.IsSuccess)
			{
				foreach(DataRow dr in theData.Tables[0].Rows)
				{
					if(dr["QTY"].ToString() != null && dr["QTY"].ToString().Length > 0)
					{
						Qty = Qty + Converter.CastToDouble(dr["QTY"]);
					}
				}
			}

			return Qty;
		}

		/// <summary>
		/// Updates the stock information.
		/// </summary>
		public Result OnUpdateStockInfo()
		{
			Result result = Result.Success;
			bool bIsDup = false;
			string  gdStockInformation = this.GetDecoratedName("gdStockInformation");
			GridState tblGridSender = GetControlValue(gdStockInformation) as GridState;
			double theQty = 0;
			double theOnHandQty = 0;
			bool valResult = true;

			foreach(GridState.GridRow row in tblGridSender.UpdatedRows)
			{
				#region Validations
				TreeSelectionState selectionState = GetControlValue(m_KITPART_TREE) as TreeSelectionState;

				if(selectionState != null)
				{
					System.Collections.Hashtable arrKitStockInfo = this.GetStateValue("oKitStockInfo") as System.Collections.Hashtable;
					System.Collections.Hashtable arrKitPartQty		= this.GetStateValue("oKitPartQty") as System.Collections.Hashtable;
					System.Collections.Hashtable arrKitQtySpecified = this.GetStateValue("oKitQtySpecified") as System.Collections.Hashtable;
												
					double actionNodeQty = double.Parse(arrKitPartQty[selectionState.ActionNodeId].ToString());
					DataTable tblTransaction = arrKitStockInfo[selectionState.ActionNodeId] as DataTable;

					foreach(DataRow tableRow in tblTransaction.Rows)
					{
						if(tableRow["StkKey"].ToString() != row.Cells["StkKey"].Value.ToString())
						{
							if(tableRow["StockLocation"].ToString() == row.Cells["StockLocation"].Value.ToString())
							{
								string conid = tblGridSender.ID + "!StockLocation";
								result = Page.AddCommand(new CmdSetValidationMsg(conid, "Record with the same location already exists."));
								bIsDup = true;
								break;
							}
						}
						else
						{
							// The on-hand value from the cached row is later replaced by the fresh
							// total from GetExistingTotalQty.
							theOnHandQty = double.Parse(tableRow["OnHandQty"].ToString());
						}

					}

					if(!bIsDup)
					{
						int theStockInfoKey = 0;
						decimal theCost = 0;
						result = CheckLocationExists(selectionState.ActionNodeId, row.Cells["StockLocation"].Value.ToString(), out theStockInfoKey, out theCost);

						if(result.IsNoDataFound)
						{
							string conid = tblGridSender.ID + "!StockLocation";
							result += Page.AddCommand(new CmdSetValidationMsg(conid, "This part is not stored in this location. Choose a location from the popup."));
							valResult = false;
							break;
						}
						else
						{					
							if(result.IsSuccess && !result.IsNoDataFound)
							{
								theOnHandQty = GetExistingTotalQty(theStockInfoKey);

								if(double.Parse(row.Cells["AvailableQty"].Value.ToString()) > theOnHandQty)
								{
									string conid = tblGridSender.ID + "!AvailableQty";
									result += Page.AddCommand(new CmdSetValidationMsg(conid, Welririx.Core.ServerApplication.Strings.LoadLocalString("QtySpecifiedGreaterThanOnHand", this)));
									valResult = false;
									break;
								}

								// The cached row is found by the grid row's StkKey before that
								// column is overwritten with the key looked up for the new
								// location.
								DataRow theUpdatedRow = this.GetUpdatedRow(tblTransaction, row.Cells["StkKey"].Value.ToString());
						
								foreach (GridState.GridCell c in row.Cells)
								{
									if(c.Column.ID == "StkKey")
									{
										theUpdatedRow[c.Column.ID] = theStockInfoKey;
									}
									else
									{
										theUpdatedRow[c.Column.ID] = c.Value;
									}
								}
						
								theUpdatedRow["OnHandQty"] = theOnHandQty;
								theQty = GetQtySpecified(tblTransaction);
								arrKitQtySpecified[selectionState.ActionNodeId] = theQty;
								string QtySpecified = this.GetDecoratedName("ebQtySpecified");
								result = this.SetControlValue(QtySpecified, theQty);
							}
						}
					}
				}
				#endregion

				
			}

			if(result.IsSuccess)
			{
				if(valResult == true && bIsDup == false)
				{
					tblGridSender.AcceptEdits();
					tblGridSender.Refresh(true);
				}
			}



			return result;
		}

		/// <summary>
		/// Returns the first row whose StkKey string equals the given key, or null if none matches.
		/// </summary>
		public DataRow GetUpdatedRow(DataTable StockInfo, string StockInfoKey)
		{
			DataRow returnRow = null;

			foreach (DataRow dr in StockInfo.Rows)
			{
				if(dr["StkKey"].ToString() == StockInfoKey )
				{
					returnRow = dr;
					break;
				}

			}

			return returnRow;
		}

		/// <summary>
		/// Deletes the stock information
		/// </summary>
		public Result OnDeleteStockInfo()
		{
			Result result = Result.Success;
			string  gdStockInformation = this.GetDecoratedName("gdStockInformation");
			GridState tblGridSender = GetControlValue(gdStockInformation) as GridState;
			double theQty = 0;
			DataRow theRow = null;
			
			foreach (int rowKey in tblGridSender.DeletedKeys )
			{
				#region Validations
				TreeSelectionState selectionState = GetControlValue(m_KITPART_TREE) as TreeSelectionState;

				if(selectionState != null)
				{
					System.Collections.Hashtable arrKitStockInfo	= this.GetStateValue("oKitStockInfo") as System.Collections.Hashtable;
					System.Collections.Hashtable arrKitPartQty		= this.GetStateValue("oKitPartQty") as System.Collections.Hashtable;
					System.Collections.Hashtable arrKitQtySpecified = this.GetStateValue("oKitQtySpecified") as System.Collections.Hashtable;
												
					double actionNodeQty = double.Parse(arrKitPartQty[selectionState.ActionNodeId].ToString());
					DataTable tblTransaction = arrKitStockInfo[selectionState.ActionNodeId] as DataTable;

					foreach(DataRow row in tblTransaction.Rows)
					{
						// Deleted keys are integers, so they are compared to StkKey as strings.
						if(row["StkKey"].ToString() == rowKey.ToString())	
						{
							theRow = row;
							break;
						}

					}
						
					tblTransaction.Rows.Remove(theRow);
						
					theQty = GetQtySpecified(tblTransaction);
					arrKitQtySpecified[selectionState.ActionNodeId] = theQty;
					string QtySpecified = this.GetDecoratedName("ebQtySpecified");
					result = this.SetControlValue(QtySpecified, theQty);
				}
				#endregion
			}

			// The grid's edits are accepted only when the last result succeeded with data.
			if(result.IsSuccess && !result.IsNoDataFound)
			{
				tblGridSender.AcceptEdits();

				tblGridSender.Refresh(true);
			}


			return result;
		}

		/// <summary>
		/// INV-0125 : Check if location exists and get its stkinfokey
		/// </summary>
		public Result CheckLocationExists(string KitPartNumber, string StockLocation, out int StockInformationKey, out decimal UnitCost)
		{
			Result result = Result.Success;
			int TheStockInformationKey = 0;

			System.Data.DataSet theData = null;
			string StockArea	= (GetStateValue("StockArea") as string);				
			int StkAreaKey = 0;
			int PrtCatKey = 0;
			decimal theUnitCost = 0;
			
			result = this.GetStockAreaKey(StockArea, out StkAreaKey);

			// Failures from the area and part lookups are combined into result, and their keys
			// fall back to 0.
			result += this.GetPartKey(KitPartNumber, out PrtCatKey);

			// Single quotes are doubled before the location is placed in the SQL literal, so "A'1"
			// becomes "A''1".
			string SafeStockLocation = (StockLocation == null) ? null : StockLocation.Replace("'", "''");
			
			string SQLStrReqDup = 
				"select a.stkloc from inventory.prtloc a, " + 
				"inventory.prtstk b " +
				"where b.stkareakey = " + StkAreaKey + " and " +
				"b.prtkey = " + PrtCatKey + " and " +
				"a.stkloc = '" + SafeStockLocation + "' and " + 	
				"b.deleted = 0 and a.stklockey = b.stklockey";

			result += Welririx.Core.DataServices.ExecSQL(CurrentUser.GetProvider(), SQLStrReqDup, null, out theData); 

			if(result.IsSuccess && !result.IsNoDataFound)
			{
				// The unescaped location is used here because it is assigned to a component
				// property, not placed in SQL.
				TheStockInformationKey = GetStockInformationKeyWithUnitCost(StockArea, StockLocation, KitPartNumber, out theUnitCost);
			}

			StockInformationKey = TheStockInformationKey;
			UnitCost = theUnitCost;
			return result;
		}

		/// <summary>
		/// INV-0125 : Get the stock area key for the stock area given
		/// </summary>
		public Result GetStockAreaKey(string StkArea, out int StkAreaKey)
		{
			Result result = Result.Success;
			int TheStkAreaKey = 0;

			IStockArea StockArea = ((IStockArea)Welririx.Core.ServerApplication.NewComponent("Welririx.Inventory.StockArea",null, this.CurrentUser));
			
			if(StockArea != null)
			{
				StockArea.StockArea = StkArea;
				StockArea.IsDeleted = 0;
				result = StockArea.LoadByID();

				if(result.IsSuccess)
				{
					TheStkAreaKey = StockArea.StockAreaKey;
				}

			}

			StkAreaKey = TheStkAreaKey;
			return result;
		}

		/// <summary>
		/// INV-0125: Get Part key for the given part number
		/// </summary>
		public Result GetPartKey(string PrtNo, out int PrtKey)
		{
			Result result = Result.Success;
			int TheprtKey = 0;

			IPartCatalog Part = ((IPartCatalog)Welririx.Core.ServerApplication.NewComponent("Welririx.Inventory.PartCatalog",null, this.CurrentUser));
			
			if(Part != null)
			{
				Part.PartNumber = PrtNo;
				Part.IsDeleted = 0;
				result = Part.LoadByID();

				if(result.IsSuccess)
				{
					TheprtKey = Part.PartKey;
				}

			}

			PrtKey = TheprtKey;
			return result;
		}

		/// <summary>
		/// INV-0125 : Get the stock information key
		/// </summary>
		public int GetStockInformationKey(string StockArea, string StockLocation, string Part)
		{
			Result result = Result.Success;
			int StkKey = 0;

			if(StockArea != null && StockLocation != null && Part != null)
			{
				IStockInformation theStkInfo =  ((IStockInformation)Welririx.Core.ServerApplication.NewComponent("Welririx.Inventory.StockInformation",null, this.CurrentUser));
			
				if(theStkInfo != null)
				{
					theStkInfo.StockArea.StockArea = StockArea;
					theStkInfo.StockArea.IsDeleted = 0;
					result = theStkInfo.StockArea.LoadByID();
			
					theStkInfo.StockLocation.LocationName = StockLocation;
					// Linking the location to the loaded area makes the location lookup apply
					// within that area.
					theStkInfo.StockLocation.StockArea = theStkInfo.StockArea;
					theStkInfo.StockLocation.IsDeleted = 0;
					result += theStkInfo.StockLocation.LoadByID();

					theStkInfo.Part.PartNumber = Part;
					theStkInfo.Part.IsDeleted = 0;
					result += theStkInfo.Part.LoadByID();

					theStkInfo.IsDeleted = 0;
					result += theStkInfo.LoadByID();

					if(result.IsSuccess && !result.IsNoDataFound)
					{
						StkKey = theStkInfo.StockInformationKey;
					}
				}


			}

			return StkKey;
		}
		
		/// <summary>
		/// INV-0125 : Get the stock information key and unit cost
		/// </summary>
		public int GetStockInformationKeyWithUnitCost(string StockArea, string StockLocation, string Part, out decimal UnitCost)
		{
			Result result = Result.Success;
			int StkKey = 0;
			decimal theUnitCost = 0;

			if(StockArea != null && StockLocation != null && Part != null && Part.Length > 0)
			{
				IStockInformation theStkInfo =  ((IStockInformation)Welririx.Core.ServerApplication.NewComponent("Welririx.Inventory.StockInformation",null, this.CurrentUser));
			
				if(theStkInfo != null)
				{
					theStkInfo.StockArea.StockArea = StockArea;
					theStkInfo.StockArea.IsDeleted = 0;
					result = theStkInfo.StockArea.LoadByID();
			
					theStkInfo.StockLocation.LocationName = StockLocation;
					theStkInfo.StockLocation.StockArea = theStkInfo.StockArea;
					theStkInfo.StockLocation.IsDeleted = 0;
					result += theStkInfo.StockLocation.LoadByID();

					theStkInfo.Part.PartNumber = Part;
					theStkInfo.Part.IsDeleted = 0;
					result += theStkInfo.Part.LoadByID();

					theStkInfo.IsDeleted = 0;
					result += theStkInfo.LoadByID();

					if(result.IsSuccess && !result.IsNoDataFound)
					{
						StkKey = theStkInfo.StockInformationKey;
						theUnitCost = theStkInfo.AverageCost;
						
					}
				}


			}

			UnitCost = theUnitCost;
			return StkKey;
		}
	} //End of Class

} //End of namespace
