using System;
using System.Collections;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Inventory;
using Welririx.Resources;

namespace Welririx.WorkManagement
{
	/// <summary>A work order that parts are issued to.</summary>
	public interface IWorkOrder : IComponent
	{
		int WorkOrderNumber { get; set; }
		IMaterialCostCollection MaterialCosts { get; }
	}

	/// <summary>A group project that parts are issued to.</summary>
	public interface IGroupProject : IComponent
	{
		int GroupProjectKey { get; set; }
		IGroupProjectPartCostCollection GroupProjectPartCosts { get; }
	}

	/// <summary>Parts an issue charged to a work: what the material costs of work orders, group projects and service requests share.</summary>
	public interface IPartUsageCost : IComponent
	{
		IIssueTransaction TransactionNumber { get; }
		IIssueTransaction DirectShipmentTransaction { get; }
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

	/// <summary>Material usage charged to a work order by an issue.</summary>
	public interface IMaterialCost : IPartUsageCost
	{
		IWorkOrder WorkOrder { get; }
	}

	/// <summary>Material costs filtered by issue, direct shipment, work order, part or stock bucket.</summary>
	public interface IMaterialCostCollection : IComponentCollection, IEnumerable
	{
		int TransactionNumber { get; set; }
		int DirectShipmentTransaction { get; set; }
		int WorkOrder { get; set; }
		int Part { get; set; }
		int StockInformation { get; set; }
		Result Load();
		Result Add(IMaterialCost materialCost);
	}

	/// <summary>Part usage charged to a group project by an issue.</summary>
	public interface IGroupProjectPartCost : IPartUsageCost
	{
		IGroupProject GroupProject { get; }
	}

	/// <summary>Group project part costs filtered by issue, direct shipment, group project, part or stock bucket.</summary>
	public interface IGroupProjectPartCostCollection : IComponentCollection, IEnumerable
	{
		int TransactionNumber { get; set; }
		int DirectShipmentTransaction { get; set; }
		int GroupProject { get; set; }
		int Part { get; set; }
		int StockInformation { get; set; }
		Result Load();
		Result Add(IComponent partCost);
	}
}
