/*
 * Value struct carrying a part's lot/serial status, quantity, part key, part number and stock-info
 * key. Each shorter constructor ends in the five-argument one, which fills the defaults.
 */
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Core.Business;
using Welririx.Core.Configuration;

using Welririx.Inventory;
using Welririx.Inventory.Interfaces;



namespace Welririx.Inventory.Transactions
{
	/// <summary>
	/// Struct to hold the passed in part info
	/// </summary>
	public struct PartInfo 
	{
		public LotSerializeStatus PartStatus;
		public double Quantity;		
		public int PartKey;
		public string PartNumber;
		public int StockInfoKey;

		public PartInfo(LotSerializeStatus status, int stkInfoKey)
			:this(status, stkInfoKey, "")
		{
		}
		
		/// <summary>
		/// Quantity defaults to 0 and PartKey to 1.
		/// </summary>
		public PartInfo(LotSerializeStatus status, int stkInfoKey, string partNo)
			:this(status, stkInfoKey, partNo, 0, 1)
		{
		}

		/// <summary>
		/// StockInfoKey becomes 1 and PartNumber becomes empty. A call like (status, 5, 3) resolves
		/// here, giving Quantity 5 and PartKey 3.
		/// </summary>
		public PartInfo(LotSerializeStatus status, double Qty, int partkey)
			:this(status, 1, "", Qty, partkey)
		{
		}

		public PartInfo(LotSerializeStatus status, int stkInfoKey, string partNo, double Qty, int partkey)
		{			
			PartStatus = status;			
			Quantity = Qty;
			PartKey = partkey;
			PartNumber = partNo;
			StockInfoKey = stkInfoKey;
		}
		
	}//PartInfo
}
