/*
 * Saves an average cost adjustment transaction and runs the popup round trips of the transactions
 * page. Transaction components are taken from CompList by the ids m_CAD_TRANSACTION,
 * m_REC_TRANSACTION and m_RTV_TRANSACTION, so these handlers read and change the same component
 * state as the rest of the applet. Each popup opener reads the current control values and calls a
 * child applet with an EventDelegate. Its matching Closed handler receives the returned values as
 * an object array and writes them back into page controls. After a save, the transaction type and
 * number are kept in state, and OpenInfoviewer and RestartProcess later read them back.
 */
using System;
using System.Collections.Generic;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Core.DependencyInjection;
using Welririx.Inventory;
using Welririx.Inventory.IDClasses;
using Welririx.Inventory.MaterialsManagement;
using Welririx.Inventory.Transactions.Properties;
using Welririx.Inventory.Transactions.UIBusinessRules;
using Welririx.Resources;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Widgets;
using Welririx.Utility;

namespace Welririx.Inventory.Transactions
{
	/// <summary>
	/// This is the main applet for selecting the transactions to be processed.
	/// </summary>
	public partial class TransactionsApplet : TransactionBaseApplet
	{
		#region Cost Adjustment Transaction

    /// <summary>
    /// Save cost adjustment trans
    /// </summary>
    /// <returns>Status</returns>
    public Result SaveCostAdjustment()
    {
      // Stays Success if no cost adjustment component is registered, because the whole body is
      // skipped when the lookup returns null.
      Result result = Result.Success;

      // The component is shared with the rest of the applet, so values bound from the page are
      // already on it when this runs.
      IAverageCostAdjustmentTransaction cadTransaction = (IAverageCostAdjustmentTransaction)CompList.GetByID(m_CAD_TRANSACTION);
      if (cadTransaction != null)
      {
        //get stock area for this part & loc
        cadTransaction.StockArea.IsDeleted = 0; //just in case someone's put this as part of an instance ID
        // Uses assignment rather than +=, so the stock area load starts a fresh result; the loads
        // that follow are combined into it.
        result = cadTransaction.StockArea.LoadByID();

        //look for a StockInfo record with this part & location - either or both of these can be wrong.
        cadTransaction.StockInformation.StockArea = cadTransaction.StockArea;
        cadTransaction.StockInformation.StockLocation.IsDeleted = 0;
        // The location is tied to the stock area just loaded before its own LoadByID, so it is
        // looked up within that area.
        cadTransaction.StockInformation.StockLocation.StockArea = cadTransaction.StockArea; //just in case someone's put this as part of an instance ID
        result += cadTransaction.StockInformation.StockLocation.LoadByID();
        cadTransaction.StockInformation.Part.IsDeleted = 0; //just in case someone's put this as part of an instance ID
        result += cadTransaction.StockInformation.Part.LoadByID();
        cadTransaction.StockInformation.IsDeleted = 0; //just in case someone's put this as part of an instance ID
        // Stock information is loaded last, after its area, location and part have been set on it.
        result += cadTransaction.StockInformation.LoadByID();
        // Tested on the combined result of all four loads, so any one of them finding no data
        // shows a single message against the part number field.
        if (result.IsNoDataFound)
        {
          string tmpMessage = "NoAreaPartLoc";
          // The key is passed by ref so LoadLocalString can replace it with the text to show; the
          // key itself is also passed as the second argument.
          LoadLocalString(ref tmpMessage, tmpMessage);
          SetValidationMessage("ebPartNumber", tmpMessage);
        }
        else
        {
          //stock info and area both load which means part exists in SA, now check record life
          if (HaveStockAreaAccRight(cadTransaction.StockInformation.StockArea.StockAreaKey))
          {
            // Page control validation runs before the child applets are checked; if it fails,
            // nothing more is done and the earlier load result is returned.
            if (ValidatePageControls())
            {
              result += ValidateChildApplets();
              // Processing continues only when the combined result succeeds and its severity is
              // exactly Information.
              if (result.IsSuccess && result.Severity==ResultSeverity.Information)
              {
                bool bContinue = true;
                //if location is required and there is no location, show error and stop
                if (cadTransaction.StockArea.LocationsRequired)
                {
                  string location = cadTransaction.StockInformation.StockLocation.LocationName;

                  // A null, empty or whitespace-only location name counts as missing, for example
                  // "  " trims to length 0.
                  if (location == null || location.Trim().Length==0)
                  {
                    string tmpMessage = "LocationRequired";
                    LoadLocalString(ref tmpMessage, tmpMessage);
                    SetValidationMessage("ebLocationName", tmpMessage);
                    bContinue = false;
                  }
                }

                if (bContinue)
                {
                  try{
                    //start trans
                    cadTransaction.BeginTransaction("SaveCostAdjustment");
                    // Set before AddCostAdjustment so the add works on the transaction's child
                    // collections as well.
                    cadTransaction.ProcessCollectionsRecursively = true;
                    result = cadTransaction.AddCostAdjustment();
                    if (result.IsSuccess)
                    {
                      result += cadTransaction.CommitTransaction("SaveCostAdjustment");
                      if (result.IsSuccess)
                      {
                        // The type text "Average Cost Adjustment" is a key in
                        // GetTranTypeForInitView, so RestartProcess can map it back to "CAD" and
                        // reopen the same view.
                        SaveStateValue("TransactionType", "Average Cost Adjustment");
                        SaveStateValue("TransactionNumber", cadTransaction.TransactionNumber);
                        SaveStateValue("NewUnitCost", cadTransaction.AdjustedCost);
                        // Navigation to the post-add page happens only after both the add and the
                        // commit succeed.
                        result += SetViewPage(PagePath + "/PostAddTransaction.aspx");
                      }
                    }
                    else
                    {
                      // A code of 80500 puts the error description on the unit cost field instead
                      // of a message box.
                      if (result.Code == 80500)
                        result += Page.AddCommand(new CmdSetValidationMsg("ebUnitCost", result.Description));
                      if (result.Code == 1078999) //ReceiptPreviouslyReversed
                        OpenMessageBox(result.Description);
                      // On a failed add the rollback result is combined into the failure and
                      // returned.
                      result += cadTransaction.RollBackTransaction("SaveCostAdjustment");
                    }
                  }catch(Exception ex){
                    // Any exception between BeginTransaction and commit is shown in an error box
                    // and the transaction is rolled back, so the method still returns instead of
                    // throwing.
                    OpenErrorBox(ex);
                    result += cadTransaction.RollBackTransaction("SaveCostAdjustment");
                  }
                }
              }
            }
          }
          else
          {
            string tmpMessage = "NoStockAreaAccess";
            LoadLocalString(ref tmpMessage, tmpMessage);
            OpenMessageBox(tmpMessage);
          }
        }
      }

      return result;
    }

		#endregion

		/// <summary>
		/// To open applet for view the transaction information
		/// </summary>
		/// <returns></returns>
		public Result OpenInfoviewer()
		{
			// Any exception is shown in an error box and swallowed; the method then returns
			// Success unless CallChildApplet had already set a result.
			Result result = Result.Success;
			try
			{
        // Reads the transaction number saved in state by a successful save, and passes it to the
        // info viewer as its parameter.
        object objTransNo = GetStateValue("TransactionNumber");               
				result = CallChildApplet("Welririx.Inventory.Transactions.TransactionInfoViewerApplet",null, objTransNo);
			}
			catch (Exception exc)
			{
				OpenErrorBox(exc);
			}
			return result;
		}

		public Result RestartProcess()
		{
			Result result = Result.Success;
			try
			{
        // The saved type text is turned into a short code before SetDefaultValues runs, and
        // InitView is called only if the defaults are set successfully.
        object TransType = GetTranTypeForInitView(GetStateValue("TransactionType"));
				result = SetDefaultValues();
				if (result.IsSuccess)
				{
					result = InitView(TransType);
				}
			}
			catch (Exception exc)
			{
				OpenErrorBox(exc);
			}
			return result;
		}

    public object GetTranTypeForInitView(object objKey)
		{
      // Stays null when the key matches none of the cases.
      object objReturnValue = null;

			// Matching is on the exact text, case and spaces included. For example "Return From
			// Issue" gives "RFI", while "return from issue" gives null.
			string ltTransactionType = objKey.ToString();
			switch(ltTransactionType)
			{
				case "Issue" :
					objReturnValue = "ISS";
					break;
				case "Receipt" :
					objReturnValue = "REC";
					break;
				case "Transfer" :
					objReturnValue = "TFR";
					break;
				case "Reserve" :
					objReturnValue = "RES";
					break;
				case "Adjustment" :
					objReturnValue = "ADJ";
					break;
				case "Direct Shipment" :
					objReturnValue = "DIR";
					break;
				case "Return From Issue" :
					objReturnValue = "RFI";
					break;
				case "Return From Reserve" :
					objReturnValue = "RFR";
					break;
				case "Return To Vendor" :
					objReturnValue = "RTV";
					break;
				case "Return From Direct Shipment" :
					objReturnValue = "RFD";
					break;
				case "Assemble":
					objReturnValue = "ASS";
					break;
				case "Disassemble":
					objReturnValue = "DIS";
					break;
				case "Reverse":
					objReturnValue = "REV";
					break;
        case "Average Cost Adjustment":
          objReturnValue = "CAD";
          break;
			}
      return objReturnValue;
    }

		#region Add Vendor Popup
		public Result OnVendorCatalogPopup()
		{
			Result result = Result.Success;
			// Both values are read before the vendor is loaded, so the popup opens on whatever the
			// user has typed so far.
			string ltPartVendor = (string)GetControlValueContaining("ebVendorCatalog");
			string ltVendor = (string)GetControlValueContaining("ebVendor");
			IVendor vendor = (IVendor)NewComponent("Welririx.Resources.Vendor");
			vendor.Code = ltVendor;
			// The vendor is looked up by code, and its key is passed to the popup together with
			// the vendor part number.
			result += vendor.LoadByID();
			
			result += CallChildApplet("Welririx.Inventory.VendorPartCatalog.VendorLookupPopupApplet",new EventDelegate(OnReturnFromVendorCatalogPopup),vendor.VendorKey,ltPartVendor);

			return result;
		}
		public Result OnReturnFromVendorCatalogPopup(params Object[] parameters)
		{
			Result result = Result.Success;

			// Acts only when the first returned value is a boxed Int32 vendor catalog key; any
			// other reply leaves the controls unchanged.
			if (parameters!=null && parameters.Length>0 && parameters[0] is Int32)
			{
				int vendorCatKey = (Int32)parameters[0];
				IVendorCatalog vendorCat = (IVendorCatalog)NewComponent("Welririx.Inventory.VendorCatalog");
				vendorCat.VendorCatalogKey = vendorCatKey;
				// Vendor, vendor part number, quantity per unit of purchase and purchase unit are
				// all filled from this single catalog record.
				result += vendorCat.LoadByKey();
				result += SetControlValueContaining("ebVendor", vendorCat.Vendor.Code);
				result += SetControlValueContaining("ebVendorCatalog", vendorCat.VendorPartNumber);
				result += SetControlValueContaining("ebQtyPerUOP", vendorCat.QuantityPerUnitOfPurchase);
				result += SetControlValueContaining("ebUnitOfPurchase", vendorCat.PurchaseUnitOfMeasure.Code);
			}
			return result;
		}
		#endregion

		#region Add Vendor Popup with no Parameter
		public Result OnVendorPopup()
		{
			string strVendor = (string) GetControlValContaining("ebVendor");
			// The typed vendor code is passed to the popup, and OnVendorPopupClosed receives the
			// selection.
			return CallChildApplet("Welririx.Resources.VendorPopupApplet", new EventDelegate(OnVendorPopupClosed), strVendor);
		}
		public Result OnVendorPopupClosed(params Object[] parameters)
		{
			Result loResult = Result.Success;
			if(parameters!=null && parameters.Length > 0)
			{
				// Only the first returned value is used, and its text becomes the vendor code.
				String strVendor = parameters[0].ToString();
				string controlName = GetDecoratedName("ebVendor");
				// Writes through the decorated name from GetDecoratedName rather than through the
				// Containing lookup used elsewhere.
				loResult= loResult + SetControlValue(controlName, strVendor);
			}
			return loResult;
		}

		#endregion

		#region Add Manufacturer Popup
		public Result OnManufacturerPopup()
		{
			string strManufacturer = (string)GetControlValContaining("ebManufacturer");
			return CallChildApplet("Welririx.Resources.ManufacturerPopupApplet",new EventDelegate(OnManufacturerPopupClosed), strManufacturer);
		}
		public Result OnManufacturerPopupClosed(params Object[] parameters)
		{
			Result loResult = Result.Success;
			if(parameters!=null && parameters.Length > 0)
			{
				String strManufacturer = parameters[0].ToString();
				string decnName = GetDecoratedName("ebManufacturer");
				// Same pattern as the vendor popup: the first returned value's text is written to
				// the decorated manufacturer control.
				loResult= loResult + SetControlValue(decnName, strManufacturer);
			}
			return loResult;
		}

		#endregion

		#region Requisition PopUp
		public Result OnRequisitionPopup()
		{
      // No argument is passed, so the popup opens without a starting requisition.
      return CallChildApplet("Welririx.Inventory.Transactions.RequisitionLineItemPopupApplet", new EventDelegate(OnRequisitionPopupClosed), null);
    }
    public Result OnRequisitionPopupClosed(params Object[] val)
    {
      Result result = Result.Success;
      if(val!=null && val.Length > 0)
      {
        // Reads two entries: the requisition number at index 0 and the line item at index 1.
        int lineItem = val[1].CastToInt();
        int req = val[0].CastToInt();
        // The results of these writes are not combined, so the method returns Success.
        SetControlValue("ebRequisition", req);
        SetControlValue("ebRequisitionLineItem", lineItem);
      } 
      return result;
    }
		#endregion

		#region Set the Process Type values
		public Result SaveIssueDecision(params Object[] val)
		{
			Result result = Result.Success;
			// Acts only when the first value is the string "Ok"; any other reply, or none, does
			// nothing.
			if (val != null && val.Length > 0 && (string)val[0] == "Ok")
			{
				// Its result is not kept, so this method always returns Success.
				SaveIssueReturnFromPrompt();
			}
			return result;
		}
		#endregion

		#region PO POPUP Changed
    /// <summary>
    /// Get POLineItem record on liit changed event.
    /// </summary>
    /// <returns>Status</returns>
    public Result OnPOLineItemChanged()
    {
      Result result = Result.Success;
      IPurchaseOrderLineItem oPOLineItem = (IPurchaseOrderLineItem)NewComponent("Welririx.Inventory.MaterialsManagement.PurchaseOrderLineItem");
      IReceiptTransaction oReceipt = (IReceiptTransaction)CompList.GetByID(m_REC_TRANSACTION);
      int iPOKey = 0;
      // Control values are unboxed with (int), so a non-null value must be a boxed int; null
      // leaves the key at 0.
      if (GetControlValue("ebPurchaseOrder") != null)
      {
        iPOKey = (int)GetControlValue("ebPurchaseOrder");
      }
      int iPOLn = 0;
      if (GetControlValue("ebPOLineItem") != null)
      {
        iPOLn = (int)GetControlValue("ebPOLineItem");
      }

      // A zero purchase order or line number skips the lookup and clears the receipt's unit of
      // purchase code and quantity per unit.
      if (iPOLn != 0 && iPOKey!=0)
      {
        oPOLineItem.PurchaseOrder.PurchaseOrderKey = iPOKey;
        oPOLineItem.POLineNumber = iPOLn;
        // The line item is found by purchase order key and line number together.
        result = oPOLineItem.Load();

        if (result.IsSuccess && !result.IsNoDataFound)
        {
          oReceipt.PurchaseOrderItem.UnitOfPurchase.Code = oPOLineItem.UnitOfPurchase.Code;
          oReceipt.PurchaseOrderItem.PurchaseOrderLineItemKey = oPOLineItem.PurchaseOrderLineItemKey;
          // The receipt's own purchase order item is reloaded by the key just copied, so it
          // matches the chosen line.
          result += oReceipt.PurchaseOrderItem.LoadByKey();

          oReceipt.VendorCatalog.QuantityPerUnitOfPurchase = oPOLineItem.VendorPartCatalog.QuantityPerUnitOfPurchase;
        }
        else
        {
          oReceipt.PurchaseOrderItem.UnitOfPurchase.Code = "";
          oReceipt.VendorCatalog.QuantityPerUnitOfPurchase = 0;
        }
      }
      else
      {
        oReceipt.PurchaseOrderItem.UnitOfPurchase.Code = "";
        oReceipt.VendorCatalog.QuantityPerUnitOfPurchase = 0;
      }

      // Always runs, even after a failed or skipped load, and then shows values from the freshly
      // created line item component.
      result += SetControlValueContaining("ebQtyPerUOP", oPOLineItem.VendorPartCatalog.QuantityPerUnitOfPurchase);

      result += SetControlValueContaining("ebVendorCatalog", oPOLineItem.VendorPartCatalog.VendorPartNumber);
      // The receipt vendor comes from the line's vendor part catalog, while the vendor control is
      // filled from the purchase order's vendor.
      oReceipt.Vendor.Code = oPOLineItem.VendorPartCatalog.Vendor.Code;
      result += SetControlValueContaining("ebVendor", oPOLineItem.PurchaseOrder.Vendor.Code);

      return result;
    }

    /// <summary>
    /// Check if the Delivery exists
    /// </summary>
    /// <param name="oReceipt"></param>
    /// <returns></returns>
    protected bool DoesDeliveryHavePOLineItem(ref IReceiptTransaction oReceipt)
    {
      bool bExists = false;
      Result result = Result.Success;
      IPurchaseOrderDeliveryCollection oPODcol = (IPurchaseOrderDeliveryCollection)NewComponent("Welririx.Inventory.MaterialsManagement.PurchaseOrderDeliveryCollection");
      if (oPODcol != null)
      {
        DBOperativeCollection conditions = new DBOperativeCollection();
        // Deliveries are filtered by the receipt's delivery number and its purchase order key.
        conditions.Add(new IDOperativeByCommonID("Inventory.MaterialsManagement", "PurchaseOrderDelivery.DeliveryNumber", ComparisonOperator.Equal, oReceipt.PurchaseOrderDelivery.DeliveryNumber));
        conditions.Add(new IDOperativeByCommonID("Inventory.MaterialsManagement", "PurchaseOrderDelivery.PurchaseOrder", ComparisonOperator.Equal, oReceipt.PurchaseOrder.PurchaseOrderKey));
        result = oPODcol.Load(conditions);

        if (result.IsSuccess)
        {
          foreach(IPurchaseOrderDelivery oPOD in oPODcol)
          {
            // The first delivery whose line number equals the receipt's line number wins. Its
            // delivery key and line item key are written into the receipt, and true is returned.
            if (oPOD.PurchaseOrderLineItem.POLineNumber == oReceipt.PurchaseOrderItem.POLineNumber)
            {
              oReceipt.PurchaseOrderDelivery.PurchaseOrderDeliveryKey = oPOD.PurchaseOrderDeliveryKey;
              oReceipt.PurchaseOrderItem.PurchaseOrderLineItemKey = oPOD.PurchaseOrderLineItem.PurchaseOrderLineItemKey;
              bExists = true;
              break;
            }
          }
        }
      }
      // False when the collection cannot be created, the load fails, or no delivery matches the
      // line.
      return bExists;
    }

    /// <summary>
    /// Check if the Delivery exists
    /// </summary>
    /// <returns></returns>
    protected bool RTVDoesDeliveryHavePOLineItem()
    {
      bool bExists = false;
      Result result = Result.Success;
      // Works the same way as DoesDeliveryHavePOLineItem, but on the shared return-to-vendor
      // transaction instead of a passed receipt.
      IReturnToVendorTransaction oReturnToVendor = (IReturnToVendorTransaction)CompList.GetByID(m_RTV_TRANSACTION);
      IPurchaseOrderDeliveryCollection oPODcol = (IPurchaseOrderDeliveryCollection)NewComponent("Welririx.Inventory.MaterialsManagement.PurchaseOrderDeliveryCollection");
      if (oPODcol != null)
      {
        DBOperativeCollection conditions = new DBOperativeCollection();
        conditions.Add(new IDOperativeByCommonID("Inventory.MaterialsManagement", "PurchaseOrderDelivery.DeliveryNumber", ComparisonOperator.Equal, oReturnToVendor.PurchaseOrderDelivery.DeliveryNumber));
        conditions.Add(new IDOperativeByCommonID("Inventory.MaterialsManagement", "PurchaseOrderDelivery.PurchaseOrder", ComparisonOperator.Equal, oReturnToVendor.PurchaseOrder.PurchaseOrderKey));
        result = oPODcol.Load(conditions);

        if (result.IsSuccess)
        {
          foreach(IPurchaseOrderDelivery oPOD in oPODcol)
          {
            if (oPOD.PurchaseOrderLineItem.POLineNumber == oReturnToVendor.PurchaseOrderItem.POLineNumber)
            {
              // On a match the return-to-vendor transaction receives the delivery key and line
              // item key.
              oReturnToVendor.PurchaseOrderDelivery.PurchaseOrderDeliveryKey = oPOD.PurchaseOrderDeliveryKey;
              oReturnToVendor.PurchaseOrderItem.PurchaseOrderLineItemKey = oPOD.PurchaseOrderLineItem.PurchaseOrderLineItemKey;
              bExists = true;
              break;
            }
          }
        }
      }
      return bExists;
    }
		#endregion

		#region POLineItem Popup call
		public Result OnPOLineItemPopup()
		{
			Result result= Result.Success;
			// CastToInt turns each control value into an int, so empty fields are passed to the
			// popup as whatever CastToInt yields.
			int iPO = GetControlValueContaining("ebPurchaseOrder").CastToInt();
			int iPOLn = GetControlValueContaining("ebPOLineItem").CastToInt();
      int iPODel = GetControlValueContaining("ebPODelivery").CastToInt();
			object oPartNum = GetControlValueContaining("ebPartNumber");
			// An empty part number control is passed as "" rather than null.
			string sPartNum = "";
      if (oPartNum != null)
      {
        sPartNum = oPartNum.ToString();
      }

			// The popup receives the purchase order, line, delivery and part number in that order,
			// and OnPOLineItemPopupClosed handles the reply.
			result = CallChildApplet("Welririx.Inventory.Transactions.POLineItemPopupApplet",new EventDelegate(OnPOLineItemPopupClosed),iPO, iPOLn, iPODel, sPartNum);
			return result;
		}

		public Result OnPOLineItemPopupClosed(params Object[] val)
		{
			Result result= Result.Success;
			if(val!=null && val.Length > 0)
			{
				// The reply order is purchase order at index 0, line item at 1 and delivery at 2.
				int lineItem = val[1].CastToInt();
        int po = val[0].CastToInt();
        int iDelivery = val[2].CastToInt();
        SetControlValue("ebPurchaseOrder", po);
				SetControlValue("ebPOLineItem", lineItem);
				SetControlValue("ebPODelivery", iDelivery);
        // After filling the controls, the receipt fields are refreshed from the chosen line, and
        // that result replaces the Success set above.
        result = OnPOLineItemChanged();
      }
			return result;			
		}
		#endregion

    public bool HaveStockAreaAccRight(int intSA)
    {
      Result result = Result.Success;
      bool r = false;

      IStockArea Sa = (IStockArea)NewComponent("Welririx.Inventory.StockArea");
      Sa.StockAreaKey = intSA;
      // The stock area is loaded by key so its name can complete the right path.
      result = Sa.LoadByKey();
      List<string> rightVals = new List<string>();
      rightVals.Add("Inventory Control");
      rightVals.Add("Stock Area");
      // The path is "Inventory Control", then "Stock Area", then this area's name, so access is
      // checked per stock area.
      rightVals.Add(Sa.StockArea);
      // True only when the area loads, is found, and the current user has access to that path.
      if (result.IsSuccess && !result.IsNoDataFound && CurrentUser.HasAccess(rightVals))
      {
        r = true;
      }
      return r;
    }

    #region Reopen PO PopUp
    public Result OnPurchaseOrderDeliveryPopup()
    {
      int iPO = GetControlValueContaining("ebReopenPO").CastToInt();
      int iPOLn = GetControlValueContaining("ebPOLineItem").CastToInt();
      int iPODel = GetControlValueContaining("ebPODelivery").CastToInt();
      // Opens the same line item popup as OnPOLineItemPopup, but from the reopen purchase order
      // field and with true as the fourth argument instead of a part number.
      return CallChildApplet("Welririx.Inventory.Transactions.POLineItemPopupApplet",new EventDelegate(OnPurchaseOrderDeliveryPopupClosed),iPO, iPOLn, iPODel, true);
    }
    public Result OnPurchaseOrderDeliveryPopupClosed(params Object[] val)
    {
      Result result = Result.Success;
      if(val!=null && val.Length > 0)
      {
        // Same reply order as OnPOLineItemPopupClosed, but the first value goes to the reopen
        // field and no receipt refresh follows.
        int lineItem = val[1].CastToInt();
        int iPO = val[0].CastToInt();
        int iDelivery = val[2].CastToInt();
        SetControlValue("ebReopenPO", iPO);
        SetControlValue("ebPOLineItem", lineItem);
        SetControlValue("ebPODelivery", iDelivery);
      } 
      return result;
    }
    #endregion

    /// <summary>
    /// Get PArt BAsic Description from Part Number.
    /// </summary>
    /// <param name="partNumber">PArt number</param>
    /// <param name="partDescription">PArt BAsic Description</param>
    /// <returns>Result</returns>
    public Result getPartDescription(string partNumber, out string partDescription)
    {
      Result result = Result.Success;
      // Set first so the out value is "" whenever the part is not found or fails to load.
      partDescription = "";

      IPartCatalog oPart = NewComponent<IPartCatalog>();
      oPart.PartNumber = partNumber;
      // Looks only at part records with IsDeleted 0.
      oPart.IsDeleted = 0;
      result += oPart.LoadByID();
      // The description is copied only when the load succeeds and finds data; the returned result
      // lets the caller tell a missing part from a blank description.
      if(result.IsSuccess && !result.IsNoDataFound )
      {
        partDescription = oPart.Description;
      }
      return result;
    }
	}
}
