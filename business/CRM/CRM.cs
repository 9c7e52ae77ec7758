using System.Collections;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.WorkManagement;

namespace Welririx.CRM
{
	/// <summary>A service request that parts are issued to.</summary>
	public interface IServiceRequest : IComponent
	{
		int ServiceRequestNumber { get; set; }
		IMaterialInspectionCostCollection MaterialInspectionCosts { get; }
	}

	/// <summary>Material usage charged to a service request by an issue.</summary>
	public interface IMaterialInspectionCost : IPartUsageCost
	{
		IServiceRequest ServiceRequest { get; }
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
