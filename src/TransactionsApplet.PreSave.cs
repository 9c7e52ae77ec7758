/*
 * Validates a pending inventory transaction held in CompList before it is saved, by copying its
 * area, location, part and related keys into a freshly created component and loading each record
 * from the database. If the loaded part is neither serialized nor lot tracked, the matching Save
 * method runs at once. Otherwise a child applet is opened to collect serial or lot details, and a
 * ReturnFrom callback finishes the save. Receipt and direct-shipment callbacks read the tracked
 * parts as an object[,] from the database session, under a key the child returns; issue and return
 * callbacks build them from a returned GridState. After a successful save, a one-entry table keyed
 * by part number is stored as state under SV_TrackedParts.
 */
using System;

namespace Welririx.Inventory.Transactions
{
	#region Pre-save operations

  public partial class TransactionsApplet : TransactionBaseApplet
  {
    /// <summary>
    /// Validates the receipt held under m_REC_TRANSACTION. It looks up area, location, part, stock
    /// information and, when one is entered, the vendor catalog. It then either saves at once or
    /// defers the save to ReturnFromPreSaveReceipt through a tracking child applet.
    /// </summary>
    public Welririx.Core.Result PreSaveReceipt()
    {
      // This starting value is replaced, not combined, by the first LoadByID below; every later
      // lookup is added with +=.
      Welririx.Core.Result retVal = Welririx.Core.Result.Success;
      // Tracks validation failures apart from retVal, so a missing vendor catalog stops the save
      // through isValid even while the accumulated result still reports success.
      bool isValid       = true;
      bool isSerialized  = false;
      bool isLotTracked  = false;

      //
      // Cast the ReceiptTransaction object
      //
      IReceiptTransaction receiptTransaction    = (IReceiptTransaction)CompList.GetByID(m_REC_TRANSACTION);
      // Lookups run on this new component. The entered component from CompList only supplies key
      // values (area, location name, part number, vendor code, quantity) and is not loaded into
      // here.
      IReceiptTransaction newReceiptTransaction = (IReceiptTransaction)NewComponent("Welririx.Inventory.ReceiptTransaction");

      //
      // Proceed with Save
      //
      if (newReceiptTransaction != null && receiptTransaction != null)
      {
        //
        // Area must be valid for saving the receipt
        //
        newReceiptTransaction.StockArea.StockArea = receiptTransaction.StockArea.StockArea;
        // IsDeleted is set to 0 before each LoadByID in this method, for the area, location, part
        // and stock information alike.
        newReceiptTransaction.StockArea.IsDeleted = 0;
        retVal = newReceiptTransaction.StockArea.LoadByID();

        //
        // Part must be valid for saving the receipt
        //
        newReceiptTransaction.StockInformation.StockArea = newReceiptTransaction.StockArea;
        // The location gets the already loaded area object (set again below), together with the
        // entered location name, before it is loaded.
        newReceiptTransaction.StockInformation.StockLocation.LocationName = receiptTransaction.StockInformation.StockLocation.LocationName;
        newReceiptTransaction.StockInformation.StockLocation.IsDeleted = 0;
        newReceiptTransaction.StockInformation.StockLocation.StockArea = newReceiptTransaction.StockArea;
        retVal += newReceiptTransaction.StockInformation.StockLocation.LoadByID();

        // The part number comes from the entered transaction's Part, not from its
        // StockInformation.Part.
        newReceiptTransaction.StockInformation.Part.PartNumber = receiptTransaction.Part.PartNumber;
        newReceiptTransaction.StockInformation.Part.IsDeleted = 0;
        retVal += newReceiptTransaction.StockInformation.Part.LoadByID();
        
        newReceiptTransaction.StockInformation.IsDeleted = 0;
        // Stock information is loaded last, after its area, location and part have all been filled
        // in on the same object.
        retVal += newReceiptTransaction.StockInformation.LoadByID();

        // One check on the accumulated result covers all four lookups. Whichever record was
        // missing, the same NoAreaPartLoc message is attached to ebPartNumber.
        if (retVal.IsNoDataFound)
        {
          isValid = false;
          string suberror_noAreaPartLoc = "NoAreaPartLoc";
          // The key string is passed by ref, and what it holds afterwards is the text handed to
          // SetValidationMessage; the result of this call is not kept.
          LoadLocalString(ref suberror_noAreaPartLoc, suberror_noAreaPartLoc);
          SetValidationMessage("ebPartNumber", suberror_noAreaPartLoc);
        }

        //
        // If already validated, validate part-vendor configurations
        // We need to check whether the Vendor Catalog Number is 
        // Valid or not if there is any entered
        //
        if (isValid)
        {
          // The catalog number is read from the form control, not from the transaction. An empty
          // value skips the whole vendor check, so a receipt with no catalog entry passes this
          // stage.
          String TempVendorCatalog = Welririx.Core.Converter.CastToString(GetControlValueContaining("ebVendorCatalog"));

          if (TempVendorCatalog.Length > 0)
          {
            // Starts as true and is cleared only when both the vendor and the catalog load.
            // Example: catalog "X1" entered with an empty vendor code skips Load, the flag stays
            // true, and the VendorCatalogDoesNotExist message is shown.
            bool vendorCatalogMissing = true;
            //
            // Get the Vendor Code
            //
            newReceiptTransaction.Vendor.Code = receiptTransaction.Vendor.Code;

            if (newReceiptTransaction.Vendor.Code.Length > 0)
            {
              // The vendor is loaded by code through Load, not LoadByID, and its result joins the
              // accumulated retVal.
              retVal += newReceiptTransaction.Vendor.Load();

              //
              // Is Vendor valid?
              //
              if (retVal.IsSuccess && !retVal.IsNoDataFound)
              {
                // 
                // Set the appropriate fields of the catalog
                //
                newReceiptTransaction.VendorCatalog.VendorPartNumber  = TempVendorCatalog;
                newReceiptTransaction.VendorCatalog.IsDeleted = 0;
                // The catalog lookup uses the vendor part number plus the VendorKey of the vendor
                // just loaded, so the vendor load must come first.
                newReceiptTransaction.VendorCatalog.Vendor.VendorKey = newReceiptTransaction.Vendor.VendorKey;
                // Because retVal accumulates, the check that follows also reflects every earlier
                // lookup in this method, not only the catalog load.
                retVal += newReceiptTransaction.VendorCatalog.LoadByID();

                //
                // Did we get results?
                //
                if (retVal.IsSuccess && !retVal.IsNoDataFound)
                {
                  //
                  // We got results!
                  //
                  vendorCatalogMissing = false;
                }
              }
            }
            // This flags the field and blocks the save through isValid. Here the results of
            // LoadLocalString and SetValidationMessage are added into retVal, unlike in the
            // area/part message above.
            if (vendorCatalogMissing)
            {
              isValid = false;
              string suberror_vendorCatalogDoesNotExist = "VendorCatalogDoesNotExist";
              retVal += LoadLocalString(ref suberror_vendorCatalogDoesNotExist, suberror_vendorCatalogDoesNotExist);
              retVal += SetValidationMessage("ebVendorCatalog", suberror_vendorCatalogDoesNotExist);
            }
          }
        }

        // Saving or opening a child needs both a successful accumulated result and no validation
        // failure recorded in isValid.
        if (retVal.IsSuccess)
        {
          //
          // Do the following if EVERYTHING is valid
          //
          if (isValid)
          {
            // Tracking flags are read from the part as loaded from the database, not from the
            // entered transaction.
            isSerialized = newReceiptTransaction.StockInformation.Part.IsSerialized;
            isLotTracked = newReceiptTransaction.StockInformation.Part.IsTrackedByLotNumber;

            if (isSerialized || isLotTracked)
            {
              // GetActualReceivedQty fills these three by ref, using the transaction type and the
              // quantity copied just below. Only partsReceived is passed on to the child applet.
              double partsReceived = 0.0;
              double partsPerPurchaseUnit = 1.0;
              Decimal purchaseQty = (decimal)0.0;

              // The quantity must be copied onto the scratch component before GetActualReceivedQty
              // runs, since it is the only entered value given to that call.
              newReceiptTransaction.Quantity = receiptTransaction.Quantity;
              newReceiptTransaction.GetActualReceivedQty(newReceiptTransaction.TransType,
                                                              ref partsReceived,
                                                              ref purchaseQty,
                                                              ref partsPerPurchaseUnit);



              // Serialized only opens SerializedPartApplet, lot tracked only opens
              // LotTrackedPartApplet, and both open SerializedLotTrackedPartApplet. Each gets
              // partsReceived and the part key, and ReturnFromPreSaveReceipt as its callback. The
              // save is then left to that callback.
              if (isSerialized && !isLotTracked)
                retVal += CallChildApplet("Welririx.Inventory.Transactions.SerializedPartApplet", new Welririx.UI.Web.Events.EventDelegate(ReturnFromPreSaveReceipt),
                                          partsReceived, newReceiptTransaction.StockInformation.Part.PartKey);  
              else if (!isSerialized && isLotTracked)
                retVal += CallChildApplet("Welririx.Inventory.Transactions.LotTrackedPartApplet", new Welririx.UI.Web.Events.EventDelegate(ReturnFromPreSaveReceipt),
                                          partsReceived, newReceiptTransaction.StockInformation.Part.PartKey);  
              else if (isSerialized)
              {
                // Only reached when both flags are true, because the two single-flag cases are
                // taken above.
                if (isLotTracked)
                  retVal += CallChildApplet("Welririx.Inventory.Transactions.SerializedLotTrackedPartApplet", new Welririx.UI.Web.Events.EventDelegate(ReturnFromPreSaveReceipt),
                                            partsReceived, newReceiptTransaction.StockInformation.Part.PartKey);  
              }
            }
            else
              retVal += SaveReceipt();
          }
        }

      }
      // When a child applet was opened, this result covers the lookups and the child call only;
      // the receipt has not been saved yet.
      return retVal;
    }

    /// <summary>
    /// Callback from the receipt tracking applets. info[0] must be a string key under which the
    /// tracked parts were stored in the database session. Anything else, or no stored value,
    /// returns Success without saving.
    /// </summary>
    public Welririx.Core.Result ReturnFromPreSaveReceipt(params object[] info)
    {
      Welririx.Core.Result retVal = Welririx.Core.Result.Success;
      //
      // Retrieve all the serials
      //
      if (info !=  null && info.Length > 0 && info[0] is String)
      {
        String serialArrayKey               = (String)info[0];

        // The stored value is cast to object[,] below, so a value of another type would raise
        // InvalidCastException.
        object serialPartObject = Welririx.UI.Web.SessionUtils.GetDatabaseSessionValue(VContext.Session, CurrentUser, serialArrayKey);
        IReceiptTransaction receiptTransaction  = (IReceiptTransaction)CompList.GetByID(m_REC_TRANSACTION);

        if (serialPartObject != null)
        {
          //
          // Set the serial tracking of the Receipt Transaction
          //
          object[,] trackedParts = (object[,])serialPartObject;

          // The tracked parts and OverrideSerial are set on the CompList component, not on the
          // scratch copy built in PreSaveReceipt, before SaveReceipt is called.
          receiptTransaction.OverrideSerial = true;
          receiptTransaction.TrackedParts   = trackedParts;

          if (trackedParts != null)
          {
            //
            // Save the receipt
            //
            retVal = SaveReceipt();

            // Tracked parts are kept as state only after the save reports success; a failed save
            // leaves SV_TrackedParts untouched.
            if (retVal.IsSuccess)
            {
              // A new table with one entry, keyed by part number, is built each time. Add
              // therefore cannot meet a duplicate key, and the saved state value holds only this
              // save's part.
              System.Collections.Hashtable htParts = new System.Collections.Hashtable();
              htParts.Add(receiptTransaction.StockInformation.Part.PartNumber, trackedParts);
              SaveStateValue("SV_TrackedParts",htParts);
            }
          }
        }
      }

      return retVal;
    }

    /// <summary>
    /// Validates the return to vendor under m_RTV_TRANSACTION with the same four lookups as a
    /// receipt, but without a vendor catalog check. It then opens a popup applet for tracked parts
    /// or saves directly.
    /// </summary>
    public Welririx.Core.Result PreSaveReturnToVendor()
    {
      Welririx.Core.Result      retVal  = Welririx.Core.Result.Success;

      //
      // Cast the ReturnToVendorTransaction object
      //
      IReturnToVendorTransaction newReturnToVendorTransaction = (IReturnToVendorTransaction)NewComponent("Welririx.Inventory.ReturnToVendorTransaction");
      IReturnToVendorTransaction returnToVendorTransaction    = (IReturnToVendorTransaction)CompList.GetByID(m_RTV_TRANSACTION);

      //
      // Proceed with Save
      //
      if (newReturnToVendorTransaction != null && returnToVendorTransaction != null)
      {
        //
        // Area must be valid for saving the return
        //
        newReturnToVendorTransaction.StockArea.StockArea = returnToVendorTransaction.StockArea.StockArea;
        newReturnToVendorTransaction.StockArea.IsDeleted = 0;
        // As in PreSaveReceipt, this assignment discards the initial Success, and later lookups
        // add to it.
        retVal                        = newReturnToVendorTransaction.StockArea.LoadByID();

        //
        // Part must be valid for saving the return
        //
        newReturnToVendorTransaction.StockInformation.StockArea = newReturnToVendorTransaction.StockArea;
        newReturnToVendorTransaction.StockInformation.StockLocation.LocationName = returnToVendorTransaction.StockInformation.StockLocation.LocationName;
        newReturnToVendorTransaction.StockInformation.StockLocation.IsDeleted = 0;
        newReturnToVendorTransaction.StockInformation.StockLocation.StockArea = newReturnToVendorTransaction.StockArea;
        retVal                        += newReturnToVendorTransaction.StockInformation.StockLocation.LoadByID();

        newReturnToVendorTransaction.StockInformation.Part.PartNumber = returnToVendorTransaction.Part.PartNumber;
        newReturnToVendorTransaction.StockInformation.Part.IsDeleted = 0;
        retVal                        += newReturnToVendorTransaction.StockInformation.Part.LoadByID();
        
        newReturnToVendorTransaction.StockInformation.IsDeleted = 0;
        retVal                          += newReturnToVendorTransaction.StockInformation.LoadByID();

        // The else branch runs whenever the accumulated result is not NoDataFound; there is no
        // separate IsSuccess test before it.
        if (retVal.IsNoDataFound)
        {
          string suberror_noAreaPartLoc = "NoAreaPartLoc";
          LoadLocalString(ref suberror_noAreaPartLoc, suberror_noAreaPartLoc);
          SetValidationMessage("ebPartNumber", suberror_noAreaPartLoc);
        }
        else
        {
          //
          // Do the following if EVERYTHING is valid
          //
          bool isSerialized = newReturnToVendorTransaction.StockInformation.Part.IsSerialized;
          // Flags come from the part loaded through StockInformation.
          bool isLotTracked = newReturnToVendorTransaction.StockInformation.Part.IsTrackedByLotNumber;

          // The popup applets receive the stock information key, not a quantity and part key.
          // Their results come back as a GridState to ReturnFromPreSaveReturnToVendor. With
          // neither flag set, SaveReturnToVendor runs and its result replaces retVal.
          if (isSerialized && !isLotTracked)
            retVal += CallChildApplet("Welririx.Inventory.Transactions.SerializedPartPopupApplet", new Welririx.UI.Web.Events.EventDelegate(ReturnFromPreSaveReturnToVendor),
                                      newReturnToVendorTransaction.StockInformation.StockInformationKey);  
          else if (!isSerialized && isLotTracked)
            retVal += CallChildApplet("Welririx.Inventory.Transactions.LotTrackedPartPopupApplet", new Welririx.UI.Web.Events.EventDelegate(ReturnFromPreSaveReturnToVendor),
                                      newReturnToVendorTransaction.StockInformation.StockInformationKey);
          else if (isSerialized && isLotTracked)
          {
            if (isLotTracked)
              retVal += CallChildApplet("Welririx.Inventory.Transactions.SerializedLotTrackedPopupApplet", new Welririx.UI.Web.Events.EventDelegate(ReturnFromPreSaveReturnToVendor),
                                        newReturnToVendorTransaction.StockInformation.StockInformationKey);  
          }
          else
            retVal = SaveReturnToVendor();
        }
      }    

      return retVal;
    }

    /// <summary>
    /// Callback from the return-to-vendor popups. It acts only on a GridState with at least one
    /// selected row; otherwise it returns Success without saving.
    /// </summary>
    public Welririx.Core.Result ReturnFromPreSaveReturnToVendor(params object[] info)
    {
      Welririx.Core.Result retVal  = Welririx.Core.Result.Success;

      if (info !=  null && info.Length > 0 && info[0] is Welririx.UI.Web.Controls.GridState)
      {
        Welririx.UI.Web.Controls.GridState gridState = null;
        gridState = (Welririx.UI.Web.Controls.GridState)info[0];

        if (gridState != null && gridState.SelectedRows.Count > 0)
        {
          // Works on the CompList component, the one later saved, rather than on a new component.
          IReturnToVendorTransaction returnToVendorTransaction  = (IReturnToVendorTransaction)CompList.GetByID(m_RTV_TRANSACTION);
          if (returnToVendorTransaction != null)
          {
            //
            // Get the tracked Parts
            //
            object[,] trackedParts = null;

            // LoadTrackedInfo reloads the tracking flags by part number, and GetTrackedInfo turns
            // the selected grid rows into the tracked-parts array using those flags.
            // GetTrackedInfo runs even if the reload failed.
            bool isSerialized, isLotTracked;

            // Load Part's information
			      retVal = LoadTrackedInfo(returnToVendorTransaction.Part.PartNumber, out isSerialized, out isLotTracked);
			      // Retrieve the tracked parts
            trackedParts = GetTrackedInfo(gridState, isSerialized, isLotTracked);

            // Saving needs both a successful reload and a non-null array from the grid rows.
            if (retVal.IsSuccess && trackedParts != null)
            {
              //
              // Set the serial tracking of the Return to Vendor Transaction
              //
              returnToVendorTransaction.TrackedParts   = trackedParts;

              //
              // Save the return to vendor
              //
              retVal = SaveReturnToVendor();

              // State is stored only after a successful save, under the same SV_TrackedParts key
              // the other callbacks use.
              if (retVal.IsSuccess)
              {
                System.Collections.Hashtable htParts = new System.Collections.Hashtable();
                htParts.Add(returnToVendorTransaction.StockInformation.Part.PartNumber, trackedParts);
                SaveStateValue("SV_TrackedParts",htParts);
              }
            }
          }
        }
      }

      return retVal;
    }

    /// <summary>
    /// Validates the issue under m_ISS_TRANSACTION, following the same lookup and popup dispatch as
    /// PreSaveReturnToVendor. The popups call back to ReturnFromPreSaveIssue.
    /// </summary>
    public Welririx.Core.Result PreSaveIssue()
    {
      Welririx.Core.Result      retVal  = Welririx.Core.Result.Success;

      //
      // Cast the IssueTransaction object
      //
      IIssueTransaction newIssueTransaction = (IIssueTransaction)NewComponent("Welririx.Inventory.IssueTransaction");
      // The entered issue only supplies keys; all loads go into newIssueTransaction.
      IIssueTransaction issueTransaction    = (IIssueTransaction)CompList.GetByID(m_ISS_TRANSACTION);

      //
      // Proceed with Save
      //
      if (newIssueTransaction != null && issueTransaction != null)
      {
        //
        // Area must be valid for saving the issue
        //
        newIssueTransaction.StockArea.StockArea = issueTransaction.StockArea.StockArea;
        newIssueTransaction.StockArea.IsDeleted = 0;
        retVal                                        = newIssueTransaction.StockArea.LoadByID();

        //
        // Part must be valid for saving the issue
        //
        newIssueTransaction.StockInformation.StockArea = newIssueTransaction.StockArea;
        newIssueTransaction.StockInformation.StockLocation.LocationName = issueTransaction.StockInformation.StockLocation.LocationName;
        newIssueTransaction.StockInformation.StockLocation.IsDeleted = 0;
        newIssueTransaction.StockInformation.StockLocation.StockArea = newIssueTransaction.StockArea;
        retVal                                          += newIssueTransaction.StockInformation.StockLocation.LoadByID();

        // Here IsDeleted is set before the part number, which leaves the values used by LoadByID
        // the same as in the other methods.
        newIssueTransaction.StockInformation.Part.IsDeleted = 0;
        newIssueTransaction.StockInformation.Part.PartNumber = issueTransaction.Part.PartNumber;
        retVal                                          += newIssueTransaction.StockInformation.Part.LoadByID();
        
        newIssueTransaction.StockInformation.IsDeleted = 0;
        retVal                                          += newIssueTransaction.StockInformation.LoadByID();

        // One NoAreaPartLoc message on ebPartNumber covers a missing area, location, part or stock
        // record.
        if (retVal.IsNoDataFound)
        {
          string suberror_noAreaPartLoc = "NoAreaPartLoc";
          LoadLocalString(ref suberror_noAreaPartLoc, suberror_noAreaPartLoc);
          SetValidationMessage("ebPartNumber", suberror_noAreaPartLoc);
        }
        else
        {
          //
          // Do the following if EVERYTHING is valid
          //
          bool isSerialized = newIssueTransaction.StockInformation.Part.IsSerialized;
          bool isLotTracked = newIssueTransaction.StockInformation.Part.IsTrackedByLotNumber;

          // Serialized only, lot only and both flags each pick a different popup, all passing the
          // stock information key. With neither flag set, SaveIssue runs directly and replaces
          // retVal.
          if (isSerialized && !isLotTracked)
            retVal += CallChildApplet("Welririx.Inventory.Transactions.SerializedPartPopupApplet", new Welririx.UI.Web.Events.EventDelegate(ReturnFromPreSaveIssue),
                                      newIssueTransaction.StockInformation.StockInformationKey);
          else if (!isSerialized && isLotTracked)
            retVal += CallChildApplet("Welririx.Inventory.Transactions.LotTrackedPartPopupApplet", new Welririx.UI.Web.Events.EventDelegate(ReturnFromPreSaveIssue),
                                      newIssueTransaction.StockInformation.StockInformationKey);
          else if (isSerialized && isLotTracked)
          {
            if (isLotTracked)
              retVal += CallChildApplet("Welririx.Inventory.Transactions.SerializedLotTrackedPopupApplet", new Welririx.UI.Web.Events.EventDelegate(ReturnFromPreSaveIssue),
                                        newIssueTransaction.StockInformation.StockInformationKey);
          }
          else
            retVal = SaveIssue();
        }
      }    

        // When a popup was opened, the issue is saved later by ReturnFromPreSaveIssue, not here.
        return retVal;
    }

    /// <summary>
    /// Callback from the issue popups. It builds tracked parts from the selected grid rows, saves
    /// the issue, and on success stores them under SV_TrackedParts.
    /// </summary>
    public Welririx.Core.Result ReturnFromPreSaveIssue(params object[] info)
    {
      Welririx.Core.Result retVal  = Welririx.Core.Result.Success;

      if (info !=  null && info.Length > 0 && info[0] is Welririx.UI.Web.Controls.GridState)
      {
        Welririx.UI.Web.Controls.GridState gridState = null;
        gridState = (Welririx.UI.Web.Controls.GridState)info[0];

        if (gridState != null && gridState.SelectedRows.Count > 0)
        {
          IIssueTransaction issueTransaction  = (IIssueTransaction)CompList.GetByID(m_ISS_TRANSACTION);
          if (issueTransaction != null)
          {
            //
            // Get the tracked Parts
            //
            object[,] trackedParts = null;

            // Flags are reloaded from the part number instead of being carried over from
            // PreSaveIssue, since this runs on a later call.
            bool isSerialized, isLotTracked;

            // Load Part's information
            retVal = LoadTrackedInfo(issueTransaction.Part.PartNumber, out isSerialized, out isLotTracked);
            // Retrieve the tracked parts
            trackedParts = GetTrackedInfo(gridState, isSerialized, isLotTracked);

            // Unlike the receipt and return-from-issue callbacks, OverrideSerial is not set here;
            // only TrackedParts is assigned.
            if (retVal.IsSuccess && trackedParts != null)
            {
              //
              // Set the serial tracking of the Issue Transaction
              //
              issueTransaction.TrackedParts   = trackedParts;

              //
              // Save the issue
              //
              retVal = SaveIssue();

              // Only a successful SaveIssue leads to the state value being written.
              if (retVal.IsSuccess)
              {
                System.Collections.Hashtable htParts = new System.Collections.Hashtable();
                htParts.Add(issueTransaction.StockInformation.Part.PartNumber, trackedParts);
                SaveStateValue("SV_TrackedParts",htParts);
              }
            }
          }
        }
      }

      return retVal;
    }

    /// <summary>
    /// Validates a return from issue under m_RFI_TRANSACTION. The popups also receive the suffix
    /// "RFI" and the number of the originating issue.
    /// </summary>
    public Welririx.Core.Result PreSaveReturnFromIssue()
    {
      Welririx.Core.Result      retVal  = Welririx.Core.Result.Success;

      //
      // Cast the ReturnFromIssueTransaction object
      //
      IReturnFromIssueTransaction newReturnFromIssueTransaction = (IReturnFromIssueTransaction)NewComponent("Welririx.Inventory.ReturnFromIssueTransaction");
      // The entered component supplies the area, location, part and FromTransactionNumber used
      // below.
      IReturnFromIssueTransaction returnFromIssueTransaction    = (IReturnFromIssueTransaction)CompList.GetByID(m_RFI_TRANSACTION);

      //
      // Proceed with Save
      //
      if (newReturnFromIssueTransaction != null && returnFromIssueTransaction != null)
      {
        //
        // Area must be valid for saving the return
        //
        newReturnFromIssueTransaction.StockArea.StockArea = returnFromIssueTransaction.StockArea.StockArea;
        newReturnFromIssueTransaction.StockArea.IsDeleted = 0;
        retVal                                                   = newReturnFromIssueTransaction.StockArea.LoadByID();

        //
        // Part must be valid for saving the return
        //
        newReturnFromIssueTransaction.StockInformation.StockArea = newReturnFromIssueTransaction.StockArea;
        newReturnFromIssueTransaction.StockInformation.StockLocation.LocationName = returnFromIssueTransaction.StockInformation.StockLocation.LocationName;
        newReturnFromIssueTransaction.StockInformation.StockLocation.IsDeleted = 0;
        newReturnFromIssueTransaction.StockInformation.StockLocation.StockArea = newReturnFromIssueTransaction.StockArea;
        retVal                                                     += newReturnFromIssueTransaction.StockInformation.StockLocation.LoadByID();

        newReturnFromIssueTransaction.StockInformation.Part.IsDeleted = 0;
        newReturnFromIssueTransaction.StockInformation.Part.PartNumber = returnFromIssueTransaction.Part.PartNumber;
        retVal                                                     += newReturnFromIssueTransaction.StockInformation.Part.LoadByID();
        
        newReturnFromIssueTransaction.StockInformation.IsDeleted = 0;
        retVal                                                     += newReturnFromIssueTransaction.StockInformation.LoadByID();

        // The same combined not-found check as the other PreSave methods, with the message
        // attached to ebPartNumber.
        if (retVal.IsNoDataFound)
        {
          string suberror_noAreaPartLoc = "NoAreaPartLoc";
          LoadLocalString(ref suberror_noAreaPartLoc, suberror_noAreaPartLoc);
          SetValidationMessage("ebPartNumber", suberror_noAreaPartLoc);
        }
        else
        {
          // Suffix for returning from a popup applet
          string suffix                             = "RFI";

          // Get the issue number
          int    issueTransactionNumber             = returnFromIssueTransaction.FromTransactionNumber.TransactionNumber;

          //
          // Do the following if EVERYTHING is valid
          //
          bool isSerialized = newReturnFromIssueTransaction.StockInformation.Part.IsSerialized;
          // Tracking flags come from the loaded part.
          bool isLotTracked = newReturnFromIssueTransaction.StockInformation.Part.IsTrackedByLotNumber;

          // Each popup gets the stock information key, the "RFI" suffix and the issue number as
          // three arguments, and ReturnFromPreSaveReturnFromIssue as its callback.
          if (isSerialized && !isLotTracked)
            retVal += CallChildApplet("Welririx.Inventory.Transactions.SerializedPartPopupApplet", new Welririx.UI.Web.Events.EventDelegate(ReturnFromPreSaveReturnFromIssue),
                                      newReturnFromIssueTransaction.StockInformation.StockInformationKey, suffix, issueTransactionNumber);  
          else if (!isSerialized && isLotTracked)
            retVal += CallChildApplet("Welririx.Inventory.Transactions.LotTrackedPartPopupApplet", new Welririx.UI.Web.Events.EventDelegate(ReturnFromPreSaveReturnFromIssue),
                                      newReturnFromIssueTransaction.StockInformation.StockInformationKey, suffix, issueTransactionNumber);  
          else if (isSerialized && isLotTracked)
          {
              // Opened for parts that are both serialized and lot tracked. With neither flag set,
              // SaveReturnFromIssue runs and its result is added to retVal.
              retVal += CallChildApplet("Welririx.Inventory.Transactions.SerializedLotTrackedPopupApplet", new Welririx.UI.Web.Events.EventDelegate(ReturnFromPreSaveReturnFromIssue),
                                        newReturnFromIssueTransaction.StockInformation.StockInformationKey, suffix, issueTransactionNumber);  
          }
          else
            retVal += SaveReturnFromIssue();
        }

      }    

      return retVal;
    }

    /// <summary>
    /// Callback from the return-from-issue popups. It needs a GridState with selected rows and
    /// follows the same reload, build and save steps as the issue callback.
    /// </summary>
    public Welririx.Core.Result ReturnFromPreSaveReturnFromIssue(params object[] info)
    {
      Welririx.Core.Result retVal  = Welririx.Core.Result.Success;

      if (info !=  null && info.Length > 0 && info[0] is Welririx.UI.Web.Controls.GridState)
      {
        Welririx.UI.Web.Controls.GridState gridState = null;
        gridState = (Welririx.UI.Web.Controls.GridState)info[0];

        if (gridState != null && gridState.SelectedRows.Count > 0)
        {
          IReturnFromIssueTransaction returnFromIssueTransaction  = (IReturnFromIssueTransaction)CompList.GetByID(m_RFI_TRANSACTION);
          if (returnFromIssueTransaction != null)
          {
            //
            // Get the tracked Parts
            //
            object[,] trackedParts = null;

            bool isSerialized, isLotTracked;

            // Load Part's information
            retVal = LoadTrackedInfo(returnFromIssueTransaction.Part.PartNumber, out isSerialized, out isLotTracked);
            // Retrieve the tracked parts
            trackedParts = GetTrackedInfo(gridState, isSerialized, isLotTracked);

            if (retVal.IsSuccess && trackedParts != null)
            {
              //
              // Set the serial tracking of the Return From Issue Transaction
              //
              returnFromIssueTransaction.TrackedParts   = trackedParts;
              // This callback sets OverrideSerial alongside TrackedParts, as the receipt callback
              // does.
              returnFromIssueTransaction.OverrideSerial = true;

              //
              // Save the return from issue
              //
              retVal = SaveReturnFromIssue();

              // On success the tracked parts are stored under SV_TrackedParts, keyed by the part
              // number of the return's stock information.
              if (retVal.IsSuccess)
              {
                System.Collections.Hashtable htParts = new System.Collections.Hashtable();
                htParts.Add(returnFromIssueTransaction.StockInformation.Part.PartNumber, trackedParts);
                SaveStateValue("SV_TrackedParts",htParts);
              }
            }
          }
        }
      }

      return retVal;
    }

    /// <summary>
    /// Validates a direct shipment by loading only the area and then the part, each step nested in
    /// the one before. Literal messages mark ebStockArea or ebPartNumber. Tracked parts are
    /// collected through the receipt child applets.
    /// </summary>
    public Welririx.Core.Result PreSaveDirectShipment()
    {
      Welririx.Core.Result      retVal  = Welririx.Core.Result.Success;

      // Get the caste for the new Receipt and the old Receipt
      IReceiptTransaction newReceiptTransaction  = (IReceiptTransaction)NewComponent("Welririx.Inventory.ReceiptTransaction");
      IReceiptTransaction receiptTransaction     = (IReceiptTransaction)CompList.GetByID(m_REC_TRANSACTION);

      if (newReceiptTransaction != null && receiptTransaction != null)
      {
        // Set the area of the new receipt. Run the validation.
        newReceiptTransaction.StockArea.StockArea = receiptTransaction.StockArea.StockArea;
        newReceiptTransaction.StockArea.IsDeleted = 0;
        // Here the first load is added to the initial Success with +=, where the other methods
        // assign it.
        retVal += newReceiptTransaction.StockArea.LoadByID();

        // Area was valid, then set the part number, too.
        if (retVal.IsSuccess && retVal.IsNoDataFound == false)
        {
          // The part is loaded directly on the receipt's Part, not through StockInformation. No
          // location or stock information lookup is made for a direct shipment.
          newReceiptTransaction.Part.PartNumber = receiptTransaction.Part.PartNumber;
          newReceiptTransaction.Part.IsDeleted = 0;
          retVal += newReceiptTransaction.Part.LoadByID();

          // Part was valid, too. Then carry on.
          if (retVal.IsSuccess && retVal.IsNoDataFound == false)
          {
            // Do the following if EVERYTHING is valid
            bool isSerialized = newReceiptTransaction.Part.IsSerialized;
            bool isLotTracked = newReceiptTransaction.Part.IsTrackedByLotNumber;

            // As in PreSaveReceipt, partsReceived is worked out from the entered quantity and
            // passed to the child applet. With neither flag set, SaveDirectShipment runs at once
            // and replaces retVal.
            if (isSerialized || isLotTracked)
            {
              double partsReceived = 0.0;
              double partsPerPurchaseUnit = 1.0;
              Decimal purchaseQty = (decimal) 0.0;

              newReceiptTransaction.Quantity = receiptTransaction.Quantity;
              newReceiptTransaction.GetActualReceivedQty(newReceiptTransaction.TransType,
                                                              ref partsReceived,
                                                              ref purchaseQty,
                                                              ref partsPerPurchaseUnit);

              // The child applets match the receipt ones, but their callback is
              // ReturnFromPreSaveDirectShipment.
              if (isSerialized && !isLotTracked)
                retVal += CallChildApplet("Welririx.Inventory.Transactions.SerializedPartApplet", new Welririx.UI.Web.Events.EventDelegate(ReturnFromPreSaveDirectShipment),
                                          partsReceived, newReceiptTransaction.Part.PartKey);
              else if (!isSerialized && isLotTracked)
                retVal += CallChildApplet("Welririx.Inventory.Transactions.LotTrackedPartApplet", new Welririx.UI.Web.Events.EventDelegate(ReturnFromPreSaveDirectShipment),
                                          partsReceived, newReceiptTransaction.Part.PartKey);
              else if (isSerialized)
              {
                if (isLotTracked)
                  retVal += CallChildApplet("Welririx.Inventory.Transactions.SerializedLotTrackedPartApplet", new Welririx.UI.Web.Events.EventDelegate(ReturnFromPreSaveDirectShipment),
                                            partsReceived, newReceiptTransaction.Part.PartKey);
              }
            }
            else
              retVal = SaveDirectShipment();
          }
          else
            SetValidationMessage("ebPartNumber", "Invalid Part Number");
        }
        else
          SetValidationMessage("ebStockArea", "Invalid Stock Area");
      }

      // If a child applet was opened, the direct shipment is saved later in
      // ReturnFromPreSaveDirectShipment.
      return retVal;
    }

    /// <summary>
    /// Callback from the direct-shipment applets. It reads the tracked parts from the database
    /// session under the string key in info[0] and gives the same array to both the receipt and the
    /// issue components before saving.
    /// </summary>
    public Welririx.Core.Result ReturnFromPreSaveDirectShipment(params object[] info)
    {
      Welririx.Core.Result retVal  = Welririx.Core.Result.Success;
      //
      // Retrieve all the serials
      //
      if (info !=  null && info.Length > 0 && info[0] is String)
      {
        String serialArrayKey               = (String)info[0];

        object serialPartObject = Welririx.UI.Web.SessionUtils.GetDatabaseSessionValue(VContext.Session, CurrentUser, serialArrayKey);
        IReceiptTransaction receiptTransaction  = (IReceiptTransaction)CompList.GetByID(m_REC_TRANSACTION);
        IIssueTransaction issueTransaction      = (IIssueTransaction)CompList.GetByID(m_ISS_TRANSACTION);

        // The receipt and issue components must both be present in CompList; otherwise nothing is
        // saved and Success is returned.
        if (serialPartObject != null && receiptTransaction != null && issueTransaction != null)
        {
          //
          // Set the serial tracking of the Receipt Transaction
          //
          object[,] trackedParts = (object[,])serialPartObject;

          receiptTransaction.OverrideSerial = true;
          receiptTransaction.TrackedParts   = trackedParts;

          // The issue side gets the same array instance and the same OverrideSerial setting as the
          // receipt, so both halves of the shipment carry identical tracked parts.
          issueTransaction.OverrideSerial = true;
          issueTransaction.TrackedParts   = trackedParts;

          if (retVal.IsSuccess)
          {
            //
            // Save the direct shipment
            //
            retVal = SaveDirectShipment();

            if (retVal.IsSuccess)
            {
              System.Collections.Hashtable htParts = new System.Collections.Hashtable();
              // The state entry is keyed by the receipt's Part number, since this path never loads
              // StockInformation.
              htParts.Add(receiptTransaction.Part.PartNumber, trackedParts);
              SaveStateValue("SV_TrackedParts",htParts);
            }
          }
        }
      }

      return retVal;
    }

    /// <summary>
    /// Validates a return from direct shipment: area first, then part, as in PreSaveDirectShipment.
    /// Tracked parts are collected through the popup applets with the suffix "RFD" and the direct
    /// shipment transaction number.
    /// </summary>
    public Welririx.Core.Result PreSaveReturnFromDirectShipment()
    {
      Welririx.Core.Result      retVal  = Welririx.Core.Result.Success;

      //
      // Cast the ReturnToVendorTransaction object
      //
      IReturnToVendorTransaction newReturnToVendorTransaction = (IReturnToVendorTransaction)NewComponent("Welririx.Inventory.ReturnToVendorTransaction");
      IReturnToVendorTransaction returnToVendorTransaction    = (IReturnToVendorTransaction)CompList.GetByID(m_RTV_TRANSACTION);
      Welririx.Core.Data.DBOperativeCollection dbOperatives = new Welririx.Core.Data.DBOperativeCollection();
      //
      // Proceed with Save
      //
      if (newReturnToVendorTransaction != null && returnToVendorTransaction != null)
      {
        //
        // Area must be valid for saving the return
        //
        newReturnToVendorTransaction.StockArea.StockArea = returnToVendorTransaction.StockArea.StockArea;
        newReturnToVendorTransaction.StockArea.IsDeleted = 0;
        // The initial Success is replaced by the area load result, and the part is looked up only
        // if the area was found.
        retVal = newReturnToVendorTransaction.StockArea.LoadByID();

        if (retVal.IsSuccess && retVal.IsNoDataFound == false)
        {
          newReturnToVendorTransaction.Part.PartNumber = returnToVendorTransaction.Part.PartNumber;
          newReturnToVendorTransaction.Part.IsDeleted = 0;
          retVal += newReturnToVendorTransaction.Part.LoadByID();

          if (retVal.IsSuccess && retVal.IsNoDataFound == false)
          {
            // The key is read from the scratch component's StockInformation and handed to the
            // popup together with the suffix and the transaction number.
            int       stkInfoKey       = newReturnToVendorTransaction.StockInformation.StockInformationKey;

            // Suffix for returning from a popup applet
            string    suffix           = "RFD";
            // Get the direct shipment transaction number
            int    transactionNumber   = returnToVendorTransaction.DirectShipmentTransactionNumber.TransactionNumber;

            // Tracking flags come from the part loaded directly on Part.
            bool isSerialized = newReturnToVendorTransaction.Part.IsSerialized;
            bool isLotTracked = newReturnToVendorTransaction.Part.IsTrackedByLotNumber;

            // Popups here call back to ReturnFromSaveReturnFromDirectShipment. With neither flag
            // set, SaveReturnFromDirectShipment runs and its result is added to retVal.
            if (isSerialized && !isLotTracked)
              retVal += CallChildApplet("Welririx.Inventory.Transactions.SerializedPartPopupApplet", new Welririx.UI.Web.Events.EventDelegate(ReturnFromSaveReturnFromDirectShipment),
                                        stkInfoKey, suffix, transactionNumber);
            else if (!isSerialized && isLotTracked)
              retVal += CallChildApplet("Welririx.Inventory.Transactions.LotTrackedPartPopupApplet", new Welririx.UI.Web.Events.EventDelegate(ReturnFromSaveReturnFromDirectShipment),
                                        stkInfoKey, suffix, transactionNumber);
            else if (isSerialized && isLotTracked)
            {
              if (isLotTracked)
                retVal += CallChildApplet("Welririx.Inventory.Transactions.SerializedLotTrackedPopupApplet", new Welririx.UI.Web.Events.EventDelegate(ReturnFromSaveReturnFromDirectShipment),
                                          stkInfoKey, suffix, transactionNumber);  
            }
            else
              retVal += SaveReturnFromDirectShipment();
          }
          else
            SetValidationMessage("ebPartNumber", "Invalid Part Number");
        }
        else
          SetValidationMessage("ebStockArea", "Invalid Stock Area");

      }    

      // A failed area or part lookup returns the accumulated result after setting the field
      // message.
      return retVal;
    }
  }
#endregion
}
