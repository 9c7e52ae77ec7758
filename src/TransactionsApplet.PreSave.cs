using System;

namespace Welririx.Inventory.Transactions
{
	#region Pre-save operations

  public partial class TransactionsApplet : TransactionBaseApplet
  {
    public Welririx.Core.Result PreSaveReceipt()
    {
      Welririx.Core.Result retVal = Welririx.Core.Result.Success;
      bool isValid       = true;
      bool isSerialized  = false;
      bool isLotTracked  = false;

      //
      // Cast the ReceiptTransaction object
      //
      IReceiptTransaction receiptTransactionCaste    = (IReceiptTransaction)CompList.GetByID(m_REC_TRANSACTION);
      IReceiptTransaction newReceiptTransactionCaste = (IReceiptTransaction)NewComponent("Welririx.Inventory.ReceiptTransaction");

      //
      // Proceed with Save
      //
      if (newReceiptTransactionCaste != null && receiptTransactionCaste != null)
      {
        //
        // Area must be valid for saving the receipt
        //
        newReceiptTransactionCaste.StockArea.StockArea = receiptTransactionCaste.StockArea.StockArea;
        newReceiptTransactionCaste.StockArea.IsDeleted = 0;
        retVal = newReceiptTransactionCaste.StockArea.LoadByID();

        //
        // Part must be valid for saving the receipt
        //
        newReceiptTransactionCaste.StockInformation.StockArea = newReceiptTransactionCaste.StockArea;
        newReceiptTransactionCaste.StockInformation.StockLocation.LocationName = receiptTransactionCaste.StockInformation.StockLocation.LocationName;
        newReceiptTransactionCaste.StockInformation.StockLocation.IsDeleted = 0;
        newReceiptTransactionCaste.StockInformation.StockLocation.StockArea = newReceiptTransactionCaste.StockArea;
        retVal += newReceiptTransactionCaste.StockInformation.StockLocation.LoadByID();

        newReceiptTransactionCaste.StockInformation.Part.PartNumber = receiptTransactionCaste.Part.PartNumber;
        newReceiptTransactionCaste.StockInformation.Part.IsDeleted = 0;
        retVal += newReceiptTransactionCaste.StockInformation.Part.LoadByID();
        
        newReceiptTransactionCaste.StockInformation.IsDeleted = 0;
        retVal += newReceiptTransactionCaste.StockInformation.LoadByID();

        if (retVal.IsNoDataFound)
        {
          isValid = false;
          string suberror_noAreaPartLoc = "NoAreaPartLoc";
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
          String TempVendorCatalog = Welririx.Core.Converter.CastToString(GetControlValueContaining("ebVendorCatalog"));

          if (TempVendorCatalog.Length > 0)
          {
            bool zentatecParamVC = true;
            //
            // Get the Vendor Code
            //
            newReceiptTransactionCaste.Vendor.Code = receiptTransactionCaste.Vendor.Code;

            if (newReceiptTransactionCaste.Vendor.Code.Length > 0)
            {
              retVal += newReceiptTransactionCaste.Vendor.Load();

              //
              // Is Vendor valid?
              //
              if (retVal.IsSuccess && !retVal.IsNoDataFound)
              {
                // 
                // Set the appropriate fields of the catalog
                //
                newReceiptTransactionCaste.VendorCatalog.VendorPartNumber  = TempVendorCatalog;
                newReceiptTransactionCaste.VendorCatalog.IsDeleted = 0;
                newReceiptTransactionCaste.VendorCatalog.Vendor.VendorKey = newReceiptTransactionCaste.Vendor.VendorKey;
                retVal += newReceiptTransactionCaste.VendorCatalog.LoadByID();

                //
                // Did we get results?
                //
                if (retVal.IsSuccess && !retVal.IsNoDataFound)
                {
                  //
                  // We got results!
                  //
                  zentatecParamVC = false;
                }
              }
            }
            if (zentatecParamVC)
            {
              isValid = false;
              string suberror_noAreaPartLoc = "VendorCatalogDoesNotExist";
              retVal += LoadLocalString(ref suberror_noAreaPartLoc, suberror_noAreaPartLoc);
              retVal += SetValidationMessage("ebVendorCatalog", suberror_noAreaPartLoc);
            }
          }
        }

        if (retVal.IsSuccess)
        {
          //
          // Do the following if EVERYTHING is valid
          //
          if (isValid)
          {
            isSerialized = newReceiptTransactionCaste.StockInformation.Part.IsSerialized;
            isLotTracked = newReceiptTransactionCaste.StockInformation.Part.IsTrackedByLotNumber;

            if (isSerialized || isLotTracked)
            {
              double doubleZentatecTemp = 0.0;
              double receivedQty = 1.0;
              Decimal decimalZentatecTemp = (decimal)0.0;

              newReceiptTransactionCaste.Quantity = receiptTransactionCaste.Quantity;
              newReceiptTransactionCaste.GetActualReceivedQty(newReceiptTransactionCaste.TransType,
                                                              ref doubleZentatecTemp,
                                                              ref decimalZentatecTemp,
                                                              ref receivedQty);



              if (isSerialized && !isLotTracked)
                retVal += CallChildApplet("Welririx.Inventory.Transactions.SerializedPartApplet", new Welririx.UI.Web.Events.EventDelegate(ReturnFromPreSaveReceipt),
                                          doubleZentatecTemp, newReceiptTransactionCaste.StockInformation.Part.PartKey);  
              else if (!isSerialized && isLotTracked)
                retVal += CallChildApplet("Welririx.Inventory.Transactions.LotTrackedPartApplet", new Welririx.UI.Web.Events.EventDelegate(ReturnFromPreSaveReceipt),
                                          doubleZentatecTemp, newReceiptTransactionCaste.StockInformation.Part.PartKey);  
              else if (isSerialized)
              {
                if (isLotTracked)
                  retVal += CallChildApplet("Welririx.Inventory.Transactions.SerializedLotTrackedPartApplet", new Welririx.UI.Web.Events.EventDelegate(ReturnFromPreSaveReceipt),
                                            doubleZentatecTemp, newReceiptTransactionCaste.StockInformation.Part.PartKey);  
              }
            }
            else
              retVal += SaveReceipt();
          }
        }

      }
      return retVal;
    }

    public Welririx.Core.Result ReturnFromPreSaveReceipt(params object[] info)
    {
      Welririx.Core.Result retVal = Welririx.Core.Result.Success;
      //
      // Retrieve all the serials
      //
      if (info !=  null && info.Length > 0 && info[0] is String)
      {
        String serialArrayKey               = (String)info[0];

        object serialPartObject = Welririx.UI.Web.SessionUtils.GetDatabaseSessionValue(VContext.Session, CurrentUser, serialArrayKey);
        IReceiptTransaction receiptTransactionCaste  = (IReceiptTransaction)CompList.GetByID(m_REC_TRANSACTION);

        if (serialPartObject != null)
        {
          //
          // Set the serial tracking of the Receipt Transaction
          //
          object[,] trackedParts = (object[,])serialPartObject;

          receiptTransactionCaste.OverrideSerial = true;
          receiptTransactionCaste.TrackedParts   = trackedParts;

          if (trackedParts != null)
          {
            //
            // Save the receipt
            //
            retVal = SaveReceipt();

            if (retVal.IsSuccess)
            {
              System.Collections.Hashtable htParts = new System.Collections.Hashtable();
              htParts.Add(receiptTransactionCaste.StockInformation.Part.PartNumber, trackedParts);
              SaveStateValue("SV_TrackedParts",htParts);
            }
          }
        }
      }

      return retVal;
    }

    public Welririx.Core.Result PreSaveReturnToVendor()
    {
      Welririx.Core.Result      retVal  = Welririx.Core.Result.Success;

      //
      // Cast the ReturnToVendorTransaction object
      //
      IReturnToVendorTransaction newReturnToVendorTransactionCaste = (IReturnToVendorTransaction)NewComponent("Welririx.Inventory.ReturnToVendorTransaction");
      IReturnToVendorTransaction receiptTransactionCaste           = (IReturnToVendorTransaction)CompList.GetByID(m_RTV_TRANSACTION);

      //
      // Proceed with Save
      //
      if (newReturnToVendorTransactionCaste != null && receiptTransactionCaste != null)
      {
        //
        // Area must be valid for saving the return
        //
        newReturnToVendorTransactionCaste.StockArea.StockArea = receiptTransactionCaste.StockArea.StockArea;
        newReturnToVendorTransactionCaste.StockArea.IsDeleted = 0;
        retVal                        = newReturnToVendorTransactionCaste.StockArea.LoadByID();

        //
        // Part must be valid for saving the return
        //
        newReturnToVendorTransactionCaste.StockInformation.StockArea = newReturnToVendorTransactionCaste.StockArea;
        newReturnToVendorTransactionCaste.StockInformation.StockLocation.LocationName = receiptTransactionCaste.StockInformation.StockLocation.LocationName;
        newReturnToVendorTransactionCaste.StockInformation.StockLocation.IsDeleted = 0;
        newReturnToVendorTransactionCaste.StockInformation.StockLocation.StockArea = newReturnToVendorTransactionCaste.StockArea;
        retVal                        += newReturnToVendorTransactionCaste.StockInformation.StockLocation.LoadByID();

        newReturnToVendorTransactionCaste.StockInformation.Part.PartNumber = receiptTransactionCaste.Part.PartNumber;
        newReturnToVendorTransactionCaste.StockInformation.Part.IsDeleted = 0;
        retVal                        += newReturnToVendorTransactionCaste.StockInformation.Part.LoadByID();
        
        newReturnToVendorTransactionCaste.StockInformation.IsDeleted = 0;
        retVal                          += newReturnToVendorTransactionCaste.StockInformation.LoadByID();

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
          bool isSerialized = newReturnToVendorTransactionCaste.StockInformation.Part.IsSerialized;
          bool isLotTracked = newReturnToVendorTransactionCaste.StockInformation.Part.IsTrackedByLotNumber;

          if (isSerialized && !isLotTracked)
            retVal += CallChildApplet("Welririx.Inventory.Transactions.SerializedPartPopupApplet", new Welririx.UI.Web.Events.EventDelegate(ReturnFromPreSaveReturnToVendor),
                                      newReturnToVendorTransactionCaste.StockInformation.StockInformationKey);  
          else if (!isSerialized && isLotTracked)
            retVal += CallChildApplet("Welririx.Inventory.Transactions.LotTrackedPartPopupApplet", new Welririx.UI.Web.Events.EventDelegate(ReturnFromPreSaveReturnToVendor),
                                      newReturnToVendorTransactionCaste.StockInformation.StockInformationKey);
          else if (isSerialized && isLotTracked)
          {
            if (isLotTracked)
              retVal += CallChildApplet("Welririx.Inventory.Transactions.SerializedLotTrackedPopupApplet", new Welririx.UI.Web.Events.EventDelegate(ReturnFromPreSaveReturnToVendor),
                                        newReturnToVendorTransactionCaste.StockInformation.StockInformationKey);  
          }
          else
            retVal = SaveReturnToVendor();
        }
      }    

      return retVal;
    }

    public Welririx.Core.Result ReturnFromPreSaveReturnToVendor(params object[] info)
    {
      Welririx.Core.Result retVal  = Welririx.Core.Result.Success;

      if (info !=  null && info.Length > 0 && info[0] is Welririx.UI.Web.Controls.GridState)
      {
        Welririx.UI.Web.Controls.GridState gridState = null;
        gridState = (Welririx.UI.Web.Controls.GridState)info[0];

        if (gridState != null && gridState.SelectedRows.Count > 0)
        {
          IReturnToVendorTransaction issueTransactionCaste  = (IReturnToVendorTransaction)CompList.GetByID(m_RTV_TRANSACTION);
          if (issueTransactionCaste != null)
          {
            //
            // Get the tracked Parts
            //
            object[,] trackedParts = null;

            bool isSerialized, isLotTracked;

            // Load Part's information
			      retVal = LoadTrackedInfo(issueTransactionCaste.Part.PartNumber, out isSerialized, out isLotTracked);
			      // Retrieve the tracked parts
            trackedParts = GetTrackedInfo(gridState, isSerialized, isLotTracked);

            if (retVal.IsSuccess && trackedParts != null)
            {
              //
              // Set the serial tracking of the Return to Vendor Transaction
              //
              issueTransactionCaste.TrackedParts   = trackedParts;

              //
              // Save the return to vendor
              //
              retVal = SaveReturnToVendor();

              if (retVal.IsSuccess)
              {
                System.Collections.Hashtable htParts = new System.Collections.Hashtable();
                htParts.Add(issueTransactionCaste.StockInformation.Part.PartNumber, trackedParts);
                SaveStateValue("SV_TrackedParts",htParts);
              }
            }
          }
        }
      }

      return retVal;
    }

    public Welririx.Core.Result PreSaveIssue()
    {
      Welririx.Core.Result      retVal  = Welririx.Core.Result.Success;

      //
      // Cast the IssueTransaction object
      //
      IIssueTransaction newIssueTransactionCaste = (IIssueTransaction)NewComponent("Welririx.Inventory.IssueTransaction");
      IIssueTransaction issueTransactionCaste    = (IIssueTransaction)CompList.GetByID(m_ISS_TRANSACTION);

      //
      // Proceed with Save
      //
      if (newIssueTransactionCaste != null && issueTransactionCaste != null)
      {
        //
        // Area must be valid for saving the issue
        //
        newIssueTransactionCaste.StockArea.StockArea = issueTransactionCaste.StockArea.StockArea;
        newIssueTransactionCaste.StockArea.IsDeleted = 0;
        retVal                                        = newIssueTransactionCaste.StockArea.LoadByID();

        //
        // Part must be valid for saving the issue
        //
        newIssueTransactionCaste.StockInformation.StockArea = newIssueTransactionCaste.StockArea;
        newIssueTransactionCaste.StockInformation.StockLocation.LocationName = issueTransactionCaste.StockInformation.StockLocation.LocationName;
        newIssueTransactionCaste.StockInformation.StockLocation.IsDeleted = 0;
        newIssueTransactionCaste.StockInformation.StockLocation.StockArea = newIssueTransactionCaste.StockArea;
        retVal                                          += newIssueTransactionCaste.StockInformation.StockLocation.LoadByID();

        newIssueTransactionCaste.StockInformation.Part.IsDeleted = 0;
        newIssueTransactionCaste.StockInformation.Part.PartNumber = issueTransactionCaste.Part.PartNumber;
        retVal                                          += newIssueTransactionCaste.StockInformation.Part.LoadByID();
        
        newIssueTransactionCaste.StockInformation.IsDeleted = 0;
        retVal                                          += newIssueTransactionCaste.StockInformation.LoadByID();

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
          bool isSerialized = newIssueTransactionCaste.StockInformation.Part.IsSerialized;
          bool isLotTracked = newIssueTransactionCaste.StockInformation.Part.IsTrackedByLotNumber;

          if (isSerialized && !isLotTracked)
            retVal += CallChildApplet("Welririx.Inventory.Transactions.SerializedPartPopupApplet", new Welririx.UI.Web.Events.EventDelegate(ReturnFromPreSaveIssue),
                                      newIssueTransactionCaste.StockInformation.StockInformationKey);
          else if (!isSerialized && isLotTracked)
            retVal += CallChildApplet("Welririx.Inventory.Transactions.LotTrackedPartPopupApplet", new Welririx.UI.Web.Events.EventDelegate(ReturnFromPreSaveIssue),
                                      newIssueTransactionCaste.StockInformation.StockInformationKey);
          else if (isSerialized && isLotTracked)
          {
            if (isLotTracked)
              retVal += CallChildApplet("Welririx.Inventory.Transactions.SerializedLotTrackedPopupApplet", new Welririx.UI.Web.Events.EventDelegate(ReturnFromPreSaveIssue),
                                        newIssueTransactionCaste.StockInformation.StockInformationKey);
          }
          else
            retVal = SaveIssue();
        }
      }    

        return retVal;
    }

    public Welririx.Core.Result ReturnFromPreSaveIssue(params object[] info)
    {
      Welririx.Core.Result retVal  = Welririx.Core.Result.Success;

      if (info !=  null && info.Length > 0 && info[0] is Welririx.UI.Web.Controls.GridState)
      {
        Welririx.UI.Web.Controls.GridState gridState = null;
        gridState = (Welririx.UI.Web.Controls.GridState)info[0];

        if (gridState != null && gridState.SelectedRows.Count > 0)
        {
          IIssueTransaction issueTransactionCaste  = (IIssueTransaction)CompList.GetByID(m_ISS_TRANSACTION);
          if (issueTransactionCaste != null)
          {
            //
            // Get the tracked Parts
            //
            object[,] trackedParts = null;

            bool isSerialized, isLotTracked;

            // Load Part's information
            retVal = LoadTrackedInfo(issueTransactionCaste.Part.PartNumber, out isSerialized, out isLotTracked);
            // Retrieve the tracked parts
            trackedParts = GetTrackedInfo(gridState, isSerialized, isLotTracked);

            if (retVal.IsSuccess && trackedParts != null)
            {
              //
              // Set the serial tracking of the Issue Transaction
              //
              issueTransactionCaste.TrackedParts   = trackedParts;

              //
              // Save the issue
              //
              retVal = SaveIssue();

              if (retVal.IsSuccess)
              {
                System.Collections.Hashtable htParts = new System.Collections.Hashtable();
                htParts.Add(issueTransactionCaste.StockInformation.Part.PartNumber, trackedParts);
                SaveStateValue("SV_TrackedParts",htParts);
              }
            }
          }
        }
      }

      return retVal;
    }

    public Welririx.Core.Result PreSaveReturnFromIssue()
    {
      Welririx.Core.Result      retVal  = Welririx.Core.Result.Success;

      //
      // Cast the ReturnFromIssueTransaction object
      //
      IReturnFromIssueTransaction newReturnFromIssueTransactionCaste = (IReturnFromIssueTransaction)NewComponent("Welririx.Inventory.ReturnFromIssueTransaction");
      IReturnFromIssueTransaction issueTransactionCaste              = (IReturnFromIssueTransaction)CompList.GetByID(m_RFI_TRANSACTION);

      //
      // Proceed with Save
      //
      if (newReturnFromIssueTransactionCaste != null && issueTransactionCaste != null)
      {
        //
        // Area must be valid for saving the return
        //
        newReturnFromIssueTransactionCaste.StockArea.StockArea = issueTransactionCaste.StockArea.StockArea;
        newReturnFromIssueTransactionCaste.StockArea.IsDeleted = 0;
        retVal                                                   = newReturnFromIssueTransactionCaste.StockArea.LoadByID();

        //
        // Part must be valid for saving the return
        //
        newReturnFromIssueTransactionCaste.StockInformation.StockArea = newReturnFromIssueTransactionCaste.StockArea;
        newReturnFromIssueTransactionCaste.StockInformation.StockLocation.LocationName = issueTransactionCaste.StockInformation.StockLocation.LocationName;
        newReturnFromIssueTransactionCaste.StockInformation.StockLocation.IsDeleted = 0;
        newReturnFromIssueTransactionCaste.StockInformation.StockLocation.StockArea = newReturnFromIssueTransactionCaste.StockArea;
        retVal                                                     += newReturnFromIssueTransactionCaste.StockInformation.StockLocation.LoadByID();

        newReturnFromIssueTransactionCaste.StockInformation.Part.IsDeleted = 0;
        newReturnFromIssueTransactionCaste.StockInformation.Part.PartNumber = issueTransactionCaste.Part.PartNumber;
        retVal                                                     += newReturnFromIssueTransactionCaste.StockInformation.Part.LoadByID();
        
        newReturnFromIssueTransactionCaste.StockInformation.IsDeleted = 0;
        retVal                                                     += newReturnFromIssueTransactionCaste.StockInformation.LoadByID();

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
          int    issueTransactionNumber             = issueTransactionCaste.FromTransactionNumber.TransactionNumber;

          //
          // Do the following if EVERYTHING is valid
          //
          bool isSerialized = newReturnFromIssueTransactionCaste.StockInformation.Part.IsSerialized;
          bool isLotTracked = newReturnFromIssueTransactionCaste.StockInformation.Part.IsTrackedByLotNumber;

          if (isSerialized && !isLotTracked)
            retVal += CallChildApplet("Welririx.Inventory.Transactions.SerializedPartPopupApplet", new Welririx.UI.Web.Events.EventDelegate(ReturnFromPreSaveReturnFromIssue),
                                      newReturnFromIssueTransactionCaste.StockInformation.StockInformationKey, suffix, issueTransactionNumber);  
          else if (!isSerialized && isLotTracked)
            retVal += CallChildApplet("Welririx.Inventory.Transactions.LotTrackedPartPopupApplet", new Welririx.UI.Web.Events.EventDelegate(ReturnFromPreSaveReturnFromIssue),
                                      newReturnFromIssueTransactionCaste.StockInformation.StockInformationKey, suffix, issueTransactionNumber);  
          else if (isSerialized && isLotTracked)
          {
              retVal += CallChildApplet("Welririx.Inventory.Transactions.SerializedLotTrackedPopupApplet", new Welririx.UI.Web.Events.EventDelegate(ReturnFromPreSaveReturnFromIssue),
                                        newReturnFromIssueTransactionCaste.StockInformation.StockInformationKey, suffix, issueTransactionNumber);  
          }
          else
            retVal += SaveReturnFromIssue();
        }

      }    

      return retVal;
    }

    public Welririx.Core.Result ReturnFromPreSaveReturnFromIssue(params object[] info)
    {
      Welririx.Core.Result retVal  = Welririx.Core.Result.Success;

      if (info !=  null && info.Length > 0 && info[0] is Welririx.UI.Web.Controls.GridState)
      {
        Welririx.UI.Web.Controls.GridState gridState = null;
        gridState = (Welririx.UI.Web.Controls.GridState)info[0];

        if (gridState != null && gridState.SelectedRows.Count > 0)
        {
          IReturnFromIssueTransaction issueTransactionCaste  = (IReturnFromIssueTransaction)CompList.GetByID(m_RFI_TRANSACTION);
          if (issueTransactionCaste != null)
          {
            //
            // Get the tracked Parts
            //
            object[,] trackedParts = null;

            bool isSerialized, isLotTracked;

            // Load Part's information
            retVal = LoadTrackedInfo(issueTransactionCaste.Part.PartNumber, out isSerialized, out isLotTracked);
            // Retrieve the tracked parts
            trackedParts = GetTrackedInfo(gridState, isSerialized, isLotTracked);

            if (retVal.IsSuccess && trackedParts != null)
            {
              //
              // Set the serial tracking of the Return From Issue Transaction
              //
              issueTransactionCaste.TrackedParts   = trackedParts;
              issueTransactionCaste.OverrideSerial = true;

              //
              // Save the return from issue
              //
              retVal = SaveReturnFromIssue();

              if (retVal.IsSuccess)
              {
                System.Collections.Hashtable htParts = new System.Collections.Hashtable();
                htParts.Add(issueTransactionCaste.StockInformation.Part.PartNumber, trackedParts);
                SaveStateValue("SV_TrackedParts",htParts);
              }
            }
          }
        }
      }

      return retVal;
    }

    public Welririx.Core.Result PreSaveDirectShipment()
    {
      Welririx.Core.Result      retVal  = Welririx.Core.Result.Success;

      // Get the caste for the new Receipt and the old Receipt
      IReceiptTransaction newReceiptTransactionCaste  = (IReceiptTransaction)NewComponent("Welririx.Inventory.ReceiptTransaction");
      IReceiptTransaction receiptTransactionCaste     = (IReceiptTransaction)CompList.GetByID(m_REC_TRANSACTION);

      if (newReceiptTransactionCaste != null && receiptTransactionCaste != null)
      {
        // Set the area of the new receipt. Run the validation.
        newReceiptTransactionCaste.StockArea.StockArea = receiptTransactionCaste.StockArea.StockArea;
        newReceiptTransactionCaste.StockArea.IsDeleted = 0;
        retVal += newReceiptTransactionCaste.StockArea.LoadByID();

        // Area was valid, then set the part number, too.
        if (retVal.IsSuccess && retVal.IsNoDataFound == false)
        {
          newReceiptTransactionCaste.Part.PartNumber = receiptTransactionCaste.Part.PartNumber;
          newReceiptTransactionCaste.Part.IsDeleted = 0;
          retVal += newReceiptTransactionCaste.Part.LoadByID();

          // Part was valid, too. Then carry on.
          if (retVal.IsSuccess && retVal.IsNoDataFound == false)
          {
            // Do the following if EVERYTHING is valid
            bool isSerialized = newReceiptTransactionCaste.Part.IsSerialized;
            bool isLotTracked = newReceiptTransactionCaste.Part.IsTrackedByLotNumber;

            if (isSerialized || isLotTracked)
            {
              double doubleZentatecTemp = 0.0;
              double receivedQty = 1.0;
              Decimal decimalZentatecTemp = (decimal) 0.0;

              newReceiptTransactionCaste.Quantity = receiptTransactionCaste.Quantity;
              newReceiptTransactionCaste.GetActualReceivedQty(newReceiptTransactionCaste.TransType,
                                                              ref doubleZentatecTemp,
                                                              ref decimalZentatecTemp,
                                                              ref receivedQty);

              if (isSerialized && !isLotTracked)
                retVal += CallChildApplet("Welririx.Inventory.Transactions.SerializedPartApplet", new Welririx.UI.Web.Events.EventDelegate(ReturnFromPreSaveDirectShipment),
                                          doubleZentatecTemp, newReceiptTransactionCaste.Part.PartKey);
              else if (!isSerialized && isLotTracked)
                retVal += CallChildApplet("Welririx.Inventory.Transactions.LotTrackedPartApplet", new Welririx.UI.Web.Events.EventDelegate(ReturnFromPreSaveDirectShipment),
                                          doubleZentatecTemp, newReceiptTransactionCaste.Part.PartKey);
              else if (isSerialized)
              {
                if (isLotTracked)
                  retVal += CallChildApplet("Welririx.Inventory.Transactions.SerializedLotTrackedPartApplet", new Welririx.UI.Web.Events.EventDelegate(ReturnFromPreSaveDirectShipment),
                                            doubleZentatecTemp, newReceiptTransactionCaste.Part.PartKey);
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

      return retVal;
    }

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
        IReceiptTransaction receiptTransactionCaste  = (IReceiptTransaction)CompList.GetByID(m_REC_TRANSACTION);
        IIssueTransaction issueTransactionCaste      = (IIssueTransaction)CompList.GetByID(m_ISS_TRANSACTION);

        if (serialPartObject != null && receiptTransactionCaste != null && issueTransactionCaste != null)
        {
          //
          // Set the serial tracking of the Receipt Transaction
          //
          object[,] trackedParts = (object[,])serialPartObject;

          receiptTransactionCaste.OverrideSerial = true;
          receiptTransactionCaste.TrackedParts   = trackedParts;

          issueTransactionCaste.OverrideSerial = true;
          issueTransactionCaste.TrackedParts   = trackedParts;

          if (retVal.IsSuccess)
          {
            //
            // Save the direct shipment
            //
            retVal = SaveDirectShipment();

            if (retVal.IsSuccess)
            {
              System.Collections.Hashtable htParts = new System.Collections.Hashtable();
              htParts.Add(receiptTransactionCaste.Part.PartNumber, trackedParts);
              SaveStateValue("SV_TrackedParts",htParts);
            }
          }
        }
      }

      return retVal;
    }

    public Welririx.Core.Result PreSaveReturnFromDirectShipment()
    {
      Welririx.Core.Result      retVal  = Welririx.Core.Result.Success;

      //
      // Cast the ReturnToVendorTransaction object
      //
      IReturnToVendorTransaction newReturnToVendorTransactionCaste = (IReturnToVendorTransaction)NewComponent("Welririx.Inventory.ReturnToVendorTransaction");
      IReturnToVendorTransaction receiptTransactionCaste           = (IReturnToVendorTransaction)CompList.GetByID(m_RTV_TRANSACTION);
      Welririx.Core.Data.DBOperativeCollection dbOperatives = new Welririx.Core.Data.DBOperativeCollection();
      //
      // Proceed with Save
      //
      if (newReturnToVendorTransactionCaste != null && receiptTransactionCaste != null)
      {
        //
        // Area must be valid for saving the return
        //
        newReturnToVendorTransactionCaste.StockArea.StockArea = receiptTransactionCaste.StockArea.StockArea;
        newReturnToVendorTransactionCaste.StockArea.IsDeleted = 0;
        retVal = newReturnToVendorTransactionCaste.StockArea.LoadByID();

        if (retVal.IsSuccess && retVal.IsNoDataFound == false)
        {
          newReturnToVendorTransactionCaste.Part.PartNumber = receiptTransactionCaste.Part.PartNumber;
          newReturnToVendorTransactionCaste.Part.IsDeleted = 0;
          retVal += newReturnToVendorTransactionCaste.Part.LoadByID();

          if (retVal.IsSuccess && retVal.IsNoDataFound == false)
          {
            int       sipKey           = newReturnToVendorTransactionCaste.StockInformation.StockInformationKey;

            // Suffix for returning from a popup applet
            string    suffix           = "RFD";
            // Get the direct shipment transaction number
            int    transactionNumber   = receiptTransactionCaste.DirectShipmentTransactionNumber.TransactionNumber;

            bool isSerialized = newReturnToVendorTransactionCaste.Part.IsSerialized;
            bool isLotTracked = newReturnToVendorTransactionCaste.Part.IsTrackedByLotNumber;

            if (isSerialized && !isLotTracked)
              retVal += CallChildApplet("Welririx.Inventory.Transactions.SerializedPartPopupApplet", new Welririx.UI.Web.Events.EventDelegate(ReturnFromSaveReturnFromDirectShipment),
                                        sipKey, suffix, transactionNumber);
            else if (!isSerialized && isLotTracked)
              retVal += CallChildApplet("Welririx.Inventory.Transactions.LotTrackedPartPopupApplet", new Welririx.UI.Web.Events.EventDelegate(ReturnFromSaveReturnFromDirectShipment),
                                        sipKey, suffix, transactionNumber);
            else if (isSerialized && isLotTracked)
            {
              if (isLotTracked)
                retVal += CallChildApplet("Welririx.Inventory.Transactions.SerializedLotTrackedPopupApplet", new Welririx.UI.Web.Events.EventDelegate(ReturnFromSaveReturnFromDirectShipment),
                                          sipKey, suffix, transactionNumber);  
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

      return retVal;
    }
  }
#endregion
}
