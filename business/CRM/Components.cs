/*
 * Maps service request rows (SRVREQ) and their material cost rows (MATINSPCOST), which name their
 * request by the same SRNO column. A service request builds its cost collection on first read,
 * filtered to its own number, and keeps it with Set so later reads return the same collection.
 */
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.WorkManagement;

namespace Welririx.CRM
{
	[Table("SRVREQ", "SRNO")]
	public class ServiceRequest : Component, IServiceRequest
	{
		[Column("SRNO")] public int ServiceRequestNumber { get { return Get<int>(); } set { Set(value); } }

		/// <summary>The service request's material costs (load to read them); one added is saved with the service request.</summary>
		public IMaterialInspectionCostCollection MaterialInspectionCosts
		{
			get
			{
				MaterialInspectionCostCollection costs = Get<MaterialInspectionCostCollection>();
				if (costs == null)
				{
					// The number is copied when the collection is made, so changing
					// ServiceRequestNumber afterwards leaves the kept collection filtered by the
					// old number.
					Set(costs = new MaterialInspectionCostCollection { ServiceRequest = ServiceRequestNumber });
				}
				return costs;
			}
		}
	}

	[Table("MATINSPCOST", "INSPCOSTKEY")]
	public class MaterialInspectionCost : PartUsageCost, IMaterialInspectionCost
	{
		[Column("INSPCOSTKEY")] public int MaterialInspectionCostKey { get { return Get<int>(); } set { Set(value); } }
		[Column("SRNO")] public IServiceRequest ServiceRequest { get { return Nav<IServiceRequest>(); } set { Set(value); } }
	}

	public class MaterialInspectionCostCollection : ComponentCollection<MaterialInspectionCost>, IMaterialInspectionCostCollection
	{
		/// <summary>
		/// Filter values for the rows to load; each is a plain key number.
		/// </summary>
		public int TransactionNumber { get; set; }
		public int DirectShipmentTransaction { get; set; }
		public int ServiceRequest { get; set; }
		public int Part { get; set; }
		public int StockInformation { get; set; }
	}
}
