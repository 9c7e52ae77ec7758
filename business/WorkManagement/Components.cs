/*
 * Maps work orders, group projects and the part-cost rows that issues charge to them. Each work
 * creates its cost collection on first read, preset with the work's key, and keeps it so that
 * added costs are saved with the work. PartUsageCost holds the columns both cost tables share,
 * along with an Add that resolves a part given only by ID and a Delete. Delete builds its
 * statement from the subclass's mapped table and key column.
 */
using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Inventory;
using Welririx.Resources;

namespace Welririx.WorkManagement
{
	[Table("WKORD", "WONO")]
	public class WorkOrder : Component, IWorkOrder
	{
		[Column("WONO")] public int WorkOrderNumber { get { return Get<int>(); } set { Set(value); } }

		/// <summary>The work order's material costs (load to read them); one added is saved with the work order.</summary>
		public IMaterialCostCollection MaterialCosts
		{
			get
			{
				// Created on first read and stored with Set, so later reads return the same
				// collection. The work order number is copied in at that moment, so a number set
				// later does not reach it.
				MaterialCostCollection costs = Get<MaterialCostCollection>();
				if (costs == null)
				{
					Set(costs = new MaterialCostCollection { WorkOrder = WorkOrderNumber });
				}
				return costs;
			}
		}
	}

	[Table("GRPPRJ", "GPKEY")]
	public class GroupProject : Component, IGroupProject
	{
		[Column("GPKEY")] public int GroupProjectKey { get { return Get<int>(); } set { Set(value); } }

		/// <summary>The group project's part costs (load to read them); one added is saved with the group project.</summary>
		public IGroupProjectPartCostCollection GroupProjectPartCosts
		{
			get
			{
				GroupProjectPartCostCollection costs = Get<GroupProjectPartCostCollection>();
				if (costs == null)
				{
					// The group project key is copied in only when the collection is first
					// created.
					Set(costs = new GroupProjectPartCostCollection { GroupProject = GroupProjectKey });
				}
				return costs;
			}
		}
	}

	/// <summary>Parts an issue charged to a work (work order, group project or service request): what the three cost records share.</summary>
	public abstract class PartUsageCost : Component
	{
		[Column("TRNNO")] public IIssueTransaction TransactionNumber { get { return Nav<IIssueTransaction>(); } set { Set(value); } }
		/// <summary>
		/// A second issue link in column DSTRNNO, separate from TRNNO; the collections can filter
		/// on either one.
		/// </summary>
		[Column("DSTRNNO")] public IIssueTransaction DirectShipmentTransaction { get { return Nav<IIssueTransaction>(); } set { Set(value); } }
		[Column("STKKEY")] public IStockInformation StockInformation { get { return Nav<IStockInformation>(); } set { Set(value); } }
		[Column("PRTKEY")] public IPartCatalog Part { get { return Nav<IPartCatalog>(); } set { Set(value); } }
		[Column("QTYUSED")] public double QuantityUsed { get { return Get<double>(); } set { Set(value); } }
		[Column("RATE")] public decimal Rate { get { return Get<decimal>(); } set { Set(value); } }
		/// <summary>
		/// Stored as given; nothing here derives it from QuantityUsed times Rate.
		/// </summary>
		[Column("TOTCOST")] public decimal TotalCost { get { return Get<decimal>(); } set { Set(value); } }
		[Column("CHGDT")] public DateTime ChargeDateTime { get { return Get<DateTime>(); } set { Set(value); } }
		[Column("COMMENTS")] public string Comments { get { return Get<string>(); } set { Set(value); } }
		[Column("SRCBGTNO")] public IBudgetNumber SourceBudgetKey { get { return Nav<IBudgetNumber>(); } set { Set(value); } }
		[Column("DSTBGTNO")] public IBudgetNumber DestinationBudgetKey { get { return Nav<IBudgetNumber>(); } set { Set(value); } }

		/// <summary>Inserts the record; a part given by its number only is looked up first.</summary>
		public override Result Add()
		{
			// A part key of 1 or less counts as unset, so the part is looked up with LoadByID. A
			// failed lookup is returned without inserting.
			Result result = Part.PartKey > 1 ? Result.Success : Part.LoadByID();
			return result.IsSuccess ? result + base.Add() : result;
		}

		/// <summary>Removes the record.</summary>
		public Result Delete()
		{
			DBParameterCollection parameters = new DBParameterCollection();
			parameters.Add(new DBParameter("@key", PrimaryKey));
			// Map.Table and Map.KeyColumn name the table, prefixed with the INVENTORY schema, and
			// the key column; the primary key is passed as a parameter.
			return DataProvider.Current.Execute("DELETE FROM INVENTORY." + Map.Table + " WHERE " + Map.KeyColumn + " = @key", parameters);
		}
	}

	[Table("MATCOST", "MATCOSTKEY")]
	public class MaterialCost : PartUsageCost, IMaterialCost
	{
		[Column("MATCOSTKEY")] public int MaterialCostKey { get { return Get<int>(); } set { Set(value); } }
		[Column("WONO")] public IWorkOrder WorkOrder { get { return Nav<IWorkOrder>(); } set { Set(value); } }
	}

	public class MaterialCostCollection : ComponentCollection<MaterialCost>, IMaterialCostCollection
	{
		public int TransactionNumber { get; set; }
		public int DirectShipmentTransaction { get; set; }
		/// <summary>
		/// Filters the collection by this number; the WorkOrder getter sets it on creation.
		/// </summary>
		public int WorkOrder { get; set; }
		public int Part { get; set; }
		public int StockInformation { get; set; }

		public Result Add(IMaterialCost materialCost)
		{
			// Casting to IComponent sends the call to the collection's general Add rather than
			// back into this overload.
			return Add((IComponent)materialCost);
		}
	}

	[Table("GPPRTCOST", "GPCOSTKEY")]
	public class GroupProjectPartCost : PartUsageCost, IGroupProjectPartCost
	{
		[Column("GPCOSTKEY")] public int GroupProjectPartCostKey { get { return Get<int>(); } set { Set(value); } }
		[Column("GPKEY")] public IGroupProject GroupProject { get { return Nav<IGroupProject>(); } set { Set(value); } }
	}

	/// <summary>
	/// Has no typed Add overload; the interface's Add(IComponent) is met by the inherited
	/// collection.
	/// </summary>
	public class GroupProjectPartCostCollection : ComponentCollection<GroupProjectPartCost>, IGroupProjectPartCostCollection
	{
		public int TransactionNumber { get; set; }
		public int DirectShipmentTransaction { get; set; }
		public int GroupProject { get; set; }
		public int Part { get; set; }
		public int StockInformation { get; set; }
	}
}
