using System;
using System.Collections;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Inventory;
using Welririx.Resources;

namespace Welririx.CRM
{
	/// <summary>A service request that parts are issued to.</summary>
	public interface IServiceRequest : IComponent
	{
		int ServiceRequestNumber { get; set; }
		IMaterialInspectionCostCollection MaterialInspectionCosts { get; }
	}

	/// <summary>Material usage charged to a service request by an issue.</summary>
	public interface IMaterialInspectionCost : IComponent
	{
		IIssueTransaction TransactionNumber { get; }
		IIssueTransaction DirectShipmentTransaction { get; }
		IServiceRequest ServiceRequest { get; }
		IStockInformation StockInformation { get; }
		IPartCatalog Part { get; set; }
		double QuantityUsed { get; set; }
		decimal Rate { get; set; }
		decimal TotalCost { get; set; }
		DateTime ChargeDateTime { get; set; }
		string Comments { get; set; }
		IBudgetNumber SourceBudgetKey { get; }
		IBudgetNumber DestinationBudgetKey { get; }
		Result Delete();
	}

	/// <summary>Service request material costs filtered by issue, direct shipment, service request, part or stock bucket.</summary>
	public interface IMaterialInspectionCostCollection : IComponentCollection, IEnumerable
	{
		int TransactionNumber { get; set; }
		int DirectShipmentTransaction { get; set; }
		int ServiceRequest { get; set; }
		int Part { get; set; }
		int StockInformation { get; set; }
		Result Load();
		Result Add(IComponent materialCost);
	}
}
