/*
 * Prepares and opens the inventory transaction page from several calling contexts, one InitView
 * overload per context. Each overload first records context flags and the parent applet ID with
 * SaveStateValue. Most then either obtain a transaction component through
 * SetDefaultValuesAndViewPage and CompList.GetByID, or build one with NewComponent and register it
 * with CompList.Add, and copy caller data into it. Finally they show the page, either in place
 * through SetViewPage or as a modal window, and combine each step's Result with +=. Exceptions are
 * caught and reported through OpenErrorBox rather than rethrown.
 */
using System;
using Welririx.Core;
using Welririx.UI;
using Welririx.UI.AppletBrowser;
using Welririx.UI.Search;
using Welririx.Core.Business;
using Welririx.Core.Search;
using Welririx.Security.BaseSecurity;
using Welririx.Web.View;
using Welririx.UI.Toolbar;
using Welririx.Workflow;
using Welririx.WorkStation;
using Welririx.WorkManagement;
using Welririx.CRM;


namespace Welririx.Inventory.Transactions
{
  public partial class TransactionsApplet : TransactionBaseApplet
  {
    private const string m_TRANSACTIONLISTING = "TransactionListing";
    protected const int m_ROOT_DB_KEY = 1;
    protected const string m_KITPART_TREE = "trKitParts";

    public TransactionsApplet()
      
    {
    }


    /// <summary>
    /// Builds the page address from PagePath and the name returned by GetPageUrl; for example, a
    /// PagePath of "Inv" and a name of "Issue" give "Inv/Issue.aspx".
    /// </summary>
    protected override string PageUrl
    {
      get
      {
        string sPageTitle = GetPageUrl();
        return PagePath + "/" +sPageTitle + ".aspx";
      }  
    }

    #region InitView methods

    /// <summary>
    /// Shows the page in place at the address computed by PageUrl, with no state setup of its own;
    /// the other overloads call it after preparing defaults.
    /// </summary>
    public override Result InitView()
    {
      return SetViewPage(PageUrl);
    }

    /// <summary>
    /// Sets defaults for the given transaction type and shows the page only when that succeeds; a
    /// failed Result is shown in an error box and returned to the caller unchanged.
    /// </summary>
    public Result InitView(object objType)
    { 
      Result r = Result.Success;
      try
      {
        r = SetDefaultValuesAndViewPage(objType);

        //Launch the Inventory Transaction Applet
        if (r.IsSuccess)
        {
          // r is overwritten here, so the returned Result reflects the page display and no longer
          // the default setup.
          r = InitView();
        }
        else
        {
          //something is wrong!! Invalid transaction type is passed
          //Fires Error Box!!
          OpenErrorBox(r);
        }
      }
      catch (Exception e)
      {
        //Fires Error Box!!
        OpenErrorBox(e);
      }

      // If an exception escapes, r still holds its last assigned value, which is Success when
      // SetDefaultValuesAndViewPage itself threw.
      return r;
    }

    /// <summary>
    /// Opens a modal return transaction for a cost line from a work order, group project or service
    /// request. The cost object's runtime type picks the branch and state flag, and its direct
    /// shipment number chooses RFD or RFI.
    /// </summary>
    public Result InitView(object oMatCost, string sParentAppletID)
    {
      Result r = Result.Success;
      try
      {
        //Save the ParentAppletID
        SaveStateValue("FromResourceUsage", true);

        SaveStateValue("ParentAppletID", sParentAppletID);

        // The full runtime type name is compared as an exact string, so a derived or unrelated
        // type matches no branch and only the shared steps after the if chain run.
        string sName = oMatCost.GetType().ToString();
        if (sName == "Welririx.WorkManagement.MaterialCost")
        {
          SaveStateValue("IsFromWorkOrder", true);
          
          // The cast relies on the work order cost type implementing IMaterialCost; a type with
          // the matched name that does not implement it throws InvalidCastException, which the
          // catch reports.
          IMaterialCost mat = (IMaterialCost) oMatCost;
          //Check whether mat is RFD(2) or RFI (1)
          if (mat.DirectShipmentTransaction.TransactionNumber > 1)
          {
            //This is RFD
            r = SetDefaultValuesAndViewPage("RFD");
            // The cast assumes that SetDefaultValuesAndViewPage("RFD") left a return-to-vendor
            // transaction in CompList under m_RTV_TRANSACTION.
            IReturnToVendorTransaction irto = (IReturnToVendorTransaction)CompList.GetByID(m_RTV_TRANSACTION);
            irto.Part.PartNumber                     = mat.Part.PartNumber;
            irto.StockArea.StockArea                 = mat.DirectShipmentTransaction.StockArea.StockArea;

            // For example, a direct shipment number of 7 takes the RFD branch, copies 7 into the
            // new transaction and saves it as MatCostIssueTransactionNumber; numbers 0 and 1 go to
            // the RFI branch instead.
            if (mat.DirectShipmentTransaction.TransactionNumber > 0)
            {
              irto.DirectShipmentTransactionNumber.TransactionNumber = mat.DirectShipmentTransaction.TransactionNumber;
              SaveStateValue("MatCostIssueTransactionNumber", mat.DirectShipmentTransaction.TransactionNumber);
            }
           
          }
          else
          {
            // In the RFI branch, location, part, stock area and issue unit all come from the
            // cost's StockInformation, including the part number, which the RFD branch takes from
            // mat.Part.
            r = SetDefaultValuesAndViewPage("RFI");
            IReturnFromIssueTransaction irf = (IReturnFromIssueTransaction)CompList.GetByID(m_RFI_TRANSACTION);
            irf.StockInformation.StockLocation.LocationName    = mat.StockInformation.StockLocation.LocationName;
            irf.Part.PartNumber                                = mat.StockInformation.Part.PartNumber;
            irf.StockArea.StockArea                            = mat.StockInformation.StockArea.StockArea;
            irf.UnitOfIssue.Code                               = mat.StockInformation.IssueUnitOfMeasure.Code;
            
            // A zero or negative source number leaves FromTransactionNumber untouched and saves no
            // MatCostIssueTransactionNumber, so that state key keeps any value from an earlier
            // call.
            if (mat.TransactionNumber.TransactionNumber > 0)
            {
              irf.FromTransactionNumber.TransactionNumber = mat.TransactionNumber.TransactionNumber;
              SaveStateValue("MatCostIssueTransactionNumber", mat.TransactionNumber.TransactionNumber);
            }
          
          }

        }
        else if (sName == "Welririx.WorkManagement.GroupProjectPartCost")
        {
            // The group project branch repeats the work order mapping field for field and differs
            // only in the flag it saves and the interface it casts to.
            SaveStateValue("IsFromGroupProject", true);

            IGroupProjectPartCost mat = (IGroupProjectPartCost)oMatCost;
            //Check whether mat is RFD(2) or RFI (1)
            if (mat.DirectShipmentTransaction.TransactionNumber > 1)
            {
                //This is RFD
                r = SetDefaultValuesAndViewPage("RFD");
                IReturnToVendorTransaction irto = (IReturnToVendorTransaction)CompList.GetByID(m_RTV_TRANSACTION);
                irto.Part.PartNumber = mat.Part.PartNumber;
                irto.StockArea.StockArea = mat.DirectShipmentTransaction.StockArea.StockArea;

                if (mat.DirectShipmentTransaction.TransactionNumber > 0)
                {
                    irto.DirectShipmentTransactionNumber.TransactionNumber = mat.DirectShipmentTransaction.TransactionNumber;
                    SaveStateValue("MatCostIssueTransactionNumber", mat.DirectShipmentTransaction.TransactionNumber);
                }

            }
            else
            {
                r = SetDefaultValuesAndViewPage("RFI");
                IReturnFromIssueTransaction irf = (IReturnFromIssueTransaction)CompList.GetByID(m_RFI_TRANSACTION);
                irf.StockInformation.StockLocation.LocationName = mat.StockInformation.StockLocation.LocationName;
                irf.Part.PartNumber = mat.StockInformation.Part.PartNumber;
                irf.StockArea.StockArea = mat.StockInformation.StockArea.StockArea;
                irf.UnitOfIssue.Code = mat.StockInformation.IssueUnitOfMeasure.Code;

                if (mat.TransactionNumber.TransactionNumber > 0)
                {
                    irf.FromTransactionNumber.TransactionNumber = mat.TransactionNumber.TransactionNumber;
                    SaveStateValue("MatCostIssueTransactionNumber", mat.TransactionNumber.TransactionNumber);
                }

            }


        }
         else if (sName == "Welririx.CRM.MaterialInspectionCost")
        {
          // The service request branch follows the same RFD and RFI mapping as the work order
          // branch and sets IsFromServiceRequest instead.
          SaveStateValue("IsFromServiceRequest", true);
          
          IMaterialInspectionCost mat = (IMaterialInspectionCost) oMatCost;
          //Check whether mat is RFD(2) or RFI (1)
          if (mat.DirectShipmentTransaction.TransactionNumber > 1)
          {
            //This is RFD
            r = SetDefaultValuesAndViewPage("RFD");
            IReturnToVendorTransaction irto = (IReturnToVendorTransaction)CompList.GetByID(m_RTV_TRANSACTION);
            irto.Part.PartNumber                     = mat.Part.PartNumber;
            irto.StockArea.StockArea                 = mat.DirectShipmentTransaction.StockArea.StockArea;

            if (mat.DirectShipmentTransaction.TransactionNumber > 0)
            {
              irto.DirectShipmentTransactionNumber.TransactionNumber = mat.DirectShipmentTransaction.TransactionNumber;
              SaveStateValue("MatCostIssueTransactionNumber", mat.DirectShipmentTransaction.TransactionNumber);
            }
           
          }
          else
          {
            r = SetDefaultValuesAndViewPage("RFI");
            IReturnFromIssueTransaction irf = (IReturnFromIssueTransaction)CompList.GetByID(m_RFI_TRANSACTION);
            irf.StockInformation.StockLocation.LocationName    = mat.StockInformation.StockLocation.LocationName;
            irf.Part.PartNumber                                = mat.StockInformation.Part.PartNumber;
            irf.StockArea.StockArea                            = mat.StockInformation.StockArea.StockArea;
            irf.UnitOfIssue.Code                               = mat.StockInformation.IssueUnitOfMeasure.Code;

            if (mat.TransactionNumber.TransactionNumber > 0)
            {
              irf.FromTransactionNumber.TransactionNumber = mat.TransactionNumber.TransactionNumber;
              SaveStateValue("MatCostIssueTransactionNumber", mat.TransactionNumber.TransactionNumber);
            }
          
          }
        }

        //Save MatCost, so that InventoryTrans knows with which MatCost needs to do IssueCheck
        SaveStateValue("CheckIssuesMatCost", oMatCost);

        //Launch the Inventory Transaction Applet
        r += OpenModalWindow(PageUrl, 700, 636, "Materials Usage");
      }
      catch(Exception e)
      {
        // The cost object is saved as CheckIssuesMatCost before the window opens, even when no
        // type branch matched. The modal window is 700 by 636 and titled "Materials Usage".
        OpenErrorBox(e);
      }
      // r joins the defaults Result with the window Result through +=. An exception thrown before
      // the window opens skips the window and returns r as it stood.
      return r;
    }

    /// <summary>
    /// Opens a fixed quantity page in a 630 by 286 modal window with the caller's title. It passes
    /// only the available quantity and the parent applet ID through state and prepares no
    /// transaction component.
    /// </summary>
    public Result InitView(string sParentAppletID, double qtyAvailable, string dialogTitle)
    {

      Result r = Result.Success;
      try
      {
        //Save the ParentAppletID
        SaveStateValue("QtyAvailable", qtyAvailable);

        SaveStateValue("ParentAppletID", sParentAppletID);

        //Launch the Inventory Transaction Applet
        r += OpenModalWindow(PagePath + "/QtyMoreForRFD.aspx", 630, 286, dialogTitle);
      }
      catch(Exception e)
      {
        OpenErrorBox(e);
      }
      return r;
    }

    /// <summary>
    /// Starts an issue transaction from the stock area manager with the stock area filled in. The
    /// stock area is copied and the window opened only when obj's exact runtime type name matches.
    /// </summary>
    public Result InitView(object obj, string sParentAppletID, string sStockArea)
    {
      Result r = Result.Success;
      try
      {
        //Save the ParentAppletID
        SaveStateValue("FromResourceUsage", true);

        SaveStateValue("ParentAppletID", sParentAppletID);

        r = SetDefaultValuesAndViewPage("ISS");

        // The issue transaction is fetched before the type check, so the cast runs for every
        // caller. A missing or mismatched component fails here and is reported by the catch.
        IIssueTransaction iiss = (IIssueTransaction)CompList.GetByID(m_ISS_TRANSACTION);

        string sName = obj.GetType().ToString();
        if (sName == "Welririx.ResourcesManager.StockAreaManager")
        {
          SaveStateValue("IsFromResourcesManager", true);
          // ResourcesUsageName stores the matched type name itself, the same string the stock area
          // overload below saves directly.
          SaveStateValue("ResourcesUsageName", sName);

          iiss.StockArea.StockArea       = sStockArea;

          //Launch the Inventory Transaction Applet
          r += OpenModalWindow(PageUrl, 700, 636, "Create Issue Transaction Form");

        }

      }
      catch(Exception e)
      {
        OpenErrorBox(e);
      }
      // When obj's type does not match, no window opens and only the defaults Result is returned.
      return r;
    }

    
    /// <summary>
    /// Starts a new issue transaction copied from an existing one, with the caller's quantity. The
    /// new issue is linked to a work order, group project or service request according to obj's
    /// exact runtime type name.
    /// </summary>
    public Result InitView(object obj, object oIssTran, string sParentAppletID, double issueQuantity)
    {
      Result r = Result.Success;
      try
      {
        //Save the ParentAppletID
        SaveStateValue("FromResourceUsage", true);

        SaveStateValue("ParentAppletID", sParentAppletID);

        r = SetDefaultValuesAndViewPage("ISS");
        // oIssTran must be an IIssueTransaction; any other object throws here and is reported by
        // the catch before any field is copied.
        IIssueTransaction sourceIssue = (IIssueTransaction)oIssTran;

        IIssueTransaction iiss = (IIssueTransaction)CompList.GetByID(m_ISS_TRANSACTION);

        iiss.StockInformation.StockLocation.LocationName    = sourceIssue.StockInformation.StockLocation.LocationName;
        iiss.Part.PartNumber                                = sourceIssue.Part.PartNumber;
        // The stock area is read from the source's StockInformation, not from its own StockArea
        // property.
        iiss.StockArea.StockArea                            = sourceIssue.StockInformation.StockArea.StockArea;
        iiss.Quantity                                       = issueQuantity;
        // An object matching none of the three names leaves the issue without a work link, but the
        // window still opens.
        string sName = obj.GetType().ToString();
        if (sName == "Welririx.WorkManagement.WorkOrder")
        {
          SaveStateValue("IsFromWorkOrder", true);
          IWorkOrder wo = (IWorkOrder)obj;
          // The work order number is copied from obj after the cast, so obj must implement
          // IWorkOrder as well as carry the matched type name.
          iiss.WorkOrder.WorkOrderNumber = wo.WorkOrderNumber;

        }
        else if (sName == "Welririx.WorkManagement.GroupProject")
        {
            SaveStateValue("IsFromGroupProject", true);
            IGroupProject gp = (IGroupProject)obj;
            iiss.GroupProject.GroupProjectKey = gp.GroupProjectKey;
        }
        else if (sName == "Welririx.CRM.ServiceRequest")
        {
          SaveStateValue("IsFromServiceRequest", true);
          IServiceRequest sr = (IServiceRequest)obj;
          iiss.ServiceRequestNumber.ServiceRequestNumber = sr.ServiceRequestNumber;
        }
        //Launch the Inventory Transaction Applet
        r += OpenModalWindow(PageUrl, 700, 636, "Create Issue Transaction Form");

      }
      catch(Exception e)
      {
        OpenErrorBox(e);
      }
      // As in the overloads above, r holds the defaults Result combined with the window Result, or
      // its partial value if an exception cut the method short.
      return r;
    }

    /// <summary>
    /// Builds a reserve or issue transaction from scratch for a work item chosen by number and
    /// opens it in a modal window. Unlike the overloads above, this one has no try block, so
    /// exceptions reach the caller.
    /// </summary>
    public Result InitView(string sType, int iNumber, string sWorkType)
    {
      Result r = Result.Success;
      this.SaveStateValue("FromResourceUsage", true);
      this.SaveStateValue("IsFromResourcesManager", true);

      // The title stays empty when sType is neither "Reserve" nor "Issue", and the window still
      // opens with that empty title and no new component.
      string sPageTitle = "";
      switch (sType)
      {
        case "Reserve":
         
          IPartReserveTransaction irr    = (IPartReserveTransaction)this.NewComponent("Welririx.Inventory.PartReserveTransaction");
          //Load Reserve Transaction Setup Page to Inventory Transaction
          this.SaveStateValue("PageViewer", "ReserveTransactionSetup");
          this.SaveStateValue("TransactionType", "RES");

          // sWorkType decides which link field receives iNumber. For example, "Group Projects"
          // with 42 sets GroupProjectKey to 42, while any other text leaves every link field
          // unset.
          switch (sWorkType)
          {
            case "Work Orders":
              irr.WorkOrder.WorkOrderNumber              = iNumber;
              break;
            case "Group Projects":
              irr.GroupProject.GroupProjectKey = iNumber;
              break;
            case "Services":
              irr.ServiceRequestNumber.ServiceRequestNumber = iNumber;
              break;
          }
          
          
          // The new reserve transaction is registered under m_RES_TRANSACTION, the ID the page is
          // expected to read it from.
          CompList.Add(irr, m_RES_TRANSACTION);
          sPageTitle = "Create Reserve Transaction";
          this.SaveStateValue("TransactionType", "RES");
        
         
          break;
        case "Issue":
          IIssueTransaction ii           = (IIssueTransaction)this.NewComponent("Welririx.Inventory.IssueTransaction");
          //Load Issue Transaction Setup Page to Inventory Transaction
          this.SaveStateValue("PageViewer", "IssueTransactionSetup");
          this.SaveStateValue("TransactionType", "ISS");

          switch (sWorkType)
          {
            case "Work Orders":
              ii.WorkOrder.WorkOrderNumber = iNumber;
              break;
            case "Group Projects":
                ii.GroupProject.GroupProjectKey = iNumber;
              break;
            case "Services":
                ii.ServiceRequestNumber.ServiceRequestNumber = iNumber;
              break;
          }
         
          // The issue transaction is registered under m_ISS_TRANSACTION, the same ID the issue
          // overloads above read with GetByID.
          CompList.Add(ii, m_ISS_TRANSACTION);
          sPageTitle = "Create Issue Transaction";
          this.SaveStateValue("TransactionType", "ISS");
         
         
          break;
          default:
          break;
      }

      //Launch the Inventory Transaction Applet
      r += OpenModalWindow(PageUrl, 700, 636, sPageTitle);


      // Only the window Result is folded into r, because this method makes no
      // SetDefaultValuesAndViewPage call.
      return r;
    }

    /// <summary>
    /// Builds one of five transaction kinds for a given stock area and part and opens it in a modal
    /// window. The state marks the caller as the stock area manager, and each case sets PageViewer
    /// and TransactionType to match its kind.
    /// </summary>
    public Result InitView(string sStockArea, string sType, string sPartNumber)
    {
      Result r = Result.Success;
      this.SaveStateValue("FromResourceUsage", true);
      this.SaveStateValue("IsFromResourcesManager", true);
      // The saved name equals the type name matched in the stock area overload above, so both
      // paths leave the same ResourcesUsageName.
      this.SaveStateValue("ResourcesUsageName", "Welririx.ResourcesManager.StockAreaManager");
      string sPageTitle = "";
      switch (sType)
      {
        case "Reserve":

          IPartReserveTransaction irr    = (IPartReserveTransaction)this.NewComponent("Welririx.Inventory.PartReserveTransaction");
          //Load Reserve Transaction Setup Page to Inventory Transaction
          this.SaveStateValue("PageViewer", "ReserveTransactionSetup");
          this.SaveStateValue("TransactionType", "RES");

          irr.StockArea.StockArea       = sStockArea;
          irr.Part.PartNumber           = sPartNumber;
          CompList.Add(irr, m_RES_TRANSACTION);
          sPageTitle = "Create Reserve Transaction";
          break;
        case "Receipt":

          IReceiptTransaction irec      = (IReceiptTransaction)this.NewComponent("Welririx.Inventory.ReceiptTransaction");
          //Load Receipt Transaction Setup Page to Inventory Transaction
          this.SaveStateValue("PageViewer", "ReceiptTransactionSetup");
          this.SaveStateValue("TransactionType", "REC");

          irec.StockArea.StockArea       = sStockArea;
          irec.Part.PartNumber           = sPartNumber;
          CompList.Add(irec, m_REC_TRANSACTION);
          sPageTitle = "Create Receipt Transaction";
          break;
        case "Adjustment":

          IStockAdjustmentTransaction iadj  = (IStockAdjustmentTransaction)this.NewComponent("Welririx.Inventory.StockAdjustmentTransaction");
          //Load Adjustment Transaction Setup Page to Inventory Transaction
          this.SaveStateValue("PageViewer", "AdjustmentTransactionSetup");
          this.SaveStateValue("TransactionType", "ADJ");

          iadj.StockArea.StockArea       = sStockArea;
          // Adjustment and transfer put the part number on StockInformation.Part, whereas reserve,
          // receipt and issue set it on Part directly.
          iadj.StockInformation.Part.PartNumber = sPartNumber;
          CompList.Add(iadj, m_ADJ_TRANSACTION);
          sPageTitle = "Create Adjustment Transaction";
          break;
        case "Transfer":

          ITransferTransaction itran    = (ITransferTransaction)this.NewComponent("Welririx.Inventory.TransferTransaction");
          //Load Transfer Transaction Setup Page to Inventory Transaction
          this.SaveStateValue("PageViewer", "TransferTransactionSetup");
          this.SaveStateValue("TransactionType", "TFR");

          itran.StockArea.StockArea     = sStockArea;
          itran.StockInformation.Part.PartNumber   = sPartNumber;
          CompList.Add(itran, m_TFR_TRANSACTION);
          sPageTitle = "Create Transfer Transaction";
          break;
        case "Issue":

          IIssueTransaction iiss        = (IIssueTransaction)this.NewComponent("Welririx.Inventory.IssueTransaction");
          //Load Issue Transaction Setup Page to Inventory Transaction
          this.SaveStateValue("PageViewer", "IssueTransactionSetup");
          this.SaveStateValue("TransactionType", "ISS");

          iiss.StockArea.StockArea       = sStockArea;
          iiss.Part.PartNumber           = sPartNumber;
          CompList.Add(iiss, m_ISS_TRANSACTION);
          sPageTitle = "Create Issue Transaction";
          break;
        // An unrecognised sType registers no component and sets no PageViewer, yet the window
        // still opens with an empty title.
        default:
          break;
      }

      //Launch the Inventory Transaction Applet
      r += OpenModalWindow(PageUrl, 700, 636, sPageTitle);


      // The returned Result carries the window Result only. Nothing here catches exceptions from
      // NewComponent or the casts.
      return r;
    }
    #endregion
  }
}
