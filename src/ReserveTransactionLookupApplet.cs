/*
 * Search applet that narrows a reserve-transaction search to a single stock record and to rows
 * with quantity still outstanding. The caller picks the stock key through an InitView overload,
 * and the key is kept in applet state across requests. AddWhereCriteria then appends the applet's
 * two conditions after whatever the base search adds.
 */
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Search;
using System.Collections;

namespace Welririx.Inventory.Transactions
{
	/// <summary>
    ///		Search Applet for Reserve Transactions
	/// </summary>

	public class ReserveTransactionLookupApplet : Welririx.Search.SearchApplet
	{
		#region Members
        /// <summary>
        /// Stock key used in the filter. It is set only by the keyed InitView overload or restored
        /// from state, so after the parameterless InitView on a new instance it stays 0.
        /// </summary>
        private int stockInfoKey;
		#endregion
        
		#region State Functions

		protected override void SaveStateSettings (bool final)
		{
            SaveStateValue("STOCKINFO_KEY", stockInfoKey);
			base.SaveStateSettings(final);
		}

		///<inheritdoc/>
		protected override Result RetrieveStateSettings ()
		{
            // The local key is restored before the base retrieval runs, so it is in place before
            // any base search logic uses it.
            stockInfoKey = (int)GetStateValue("STOCKINFO_KEY");
			return base.RetrieveStateSettings();
		}

		///<inheritdoc/>
		protected override void CleanUpStateSettings ()
		{
            ClearStateValue("STOCKINFO_KEY");
			base.CleanUpStateSettings();
		}
        #endregion

        #region Constructor
		public ReserveTransactionLookupApplet() : base()
		{
		}
        #endregion
        
		#region Initialization
		public override Result InitView()
		{
			Result result = Result.Success;

			// Setup the applet title
			string title = "ReserveTransaction";
			result += LoadLocalString(ref title, title);
			DefaultTitle = title;

			// Initialize the applet UI
            result += base.InitView(true, true);

			return result;
		}

        public Result InitView(int StockInfoKey, bool bUseCustomMonikerBind)
        {
            Result result = Result.Success;
            stockInfoKey = StockInfoKey;
            // Setup the applet title
            string title = "ReserveTransaction";
            result += LoadLocalString(ref title, title);
            DefaultTitle = title;
            if (bUseCustomMonikerBind)
            {
                // Binds the search by transaction number instead of the base default binding. The
                // parameterless and single-argument overloads both take the default path.
                result += base.InitView(true, true, "Welririx.Inventory.PartReserveTransaction", "PartReserveTransaction.TransactionNumber");
            }
            else
            {
                result += base.InitView(true, true);
            }

            return result;
        }

        public Result InitView(int StockInfoKey)
        {
            return InitView(StockInfoKey, false);
        }
		#endregion

		#region Search Methods
        
        protected override Result AddWhereCriteria(SqlBuilder builder, ref ArrayList componentCollection)
		{
			Result result = Result.Success;
			// Keeps rows whose quantity differs from returned plus issued. With TRNQTY 10, QTYRET
			// 2 and QTYISS 8 the sums match and the row is dropped; with QTYISS 5 the sum is 7, so
			// the row stays.
			string sWhereStatementForReserve = "PRTTRNV.TRNQTY <> (PRTTRNV.QTYRET+PRTTRNV.QTYISS)";

			result = base.AddWhereCriteria(builder, ref componentCollection);
			if (result.IsSuccess)
			{
				// "AND " is prefixed only when the base already added conditions. If the base call
				// fails, neither filter is added and its result is returned.
				if(builder.WhereOperatives != null && builder.WhereOperatives.Count > 0)
				{
					const string AND = "AND ";
					sWhereStatementForReserve = AND + sWhereStatementForReserve;
				}
			    builder.AddWhereIDOperative(new IDOpFreeForm(sWhereStatementForReserve));
                builder.AddWhereIDOperative(new IDOperativeByCommonID("Inventory","PartReserveTransaction.StockInformation",ComparisonOperator.EqualTo,stockInfoKey));
			}
			return result;
		}
		#endregion
    }
}
