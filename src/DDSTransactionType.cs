using System;
using Welririx.Core.Configuration;
using System.Xml;
using Welririx.Core;

namespace Welririx.Inventory.Transactions
{
	/// <summary>
	/// DDSTransactionType retrieves the transaction types setup.
	/// </summary>
	[Serializable]
	public class DDSTransactionType : XMLConfigSource
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public DDSTransactionType()
		{

		}

		/// <summary>
		/// Gets the XML snippet for Transactiontypes
		/// </summary>
		/// <param name="reader"></param>
		/// <returns></returns>
		public Result GetData( out XmlTextReader reader )
		{
			// The node name is passed as written, and the result and the reader come straight from
			// the base lookup.
			return base.FindNode( out reader, "TRANSACTIONTYPE" );
		}

	}
}
