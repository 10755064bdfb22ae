/*
 * Holds the innermost active transaction; following each Parent from it gives the stack of open
 * transactions. PendingTransactions counts that chain, and Items lists it from innermost to
 * outermost.
 */
using System;
using System.Collections.Generic;

using VALNOTEC.ProPricer.Data.Core;

namespace VALNOTEC.ProPricer.Data
{
	[System.Diagnostics.DebuggerDisplay("PendingTransactions={" + nameof(PendingTransactions) + "}")]
	public abstract class TransactionManager
	{
		/// <summary>
		/// Set by Transaction.Open and Close; null when no transaction is open.
		/// </summary>
		internal Transaction ActiveTransaction;


		internal Int32 PendingTransactions
		{
			get
			{
				Int32 count = 0;

				for (Transaction current = this.ActiveTransaction; current != null; current = current.Parent)
					count++;

				return count;
			}
		}


		protected Transaction[] Items
		{
			get
			{
				var items = new List<Transaction>();

				for (Transaction current = this.ActiveTransaction; current != null; current = current.Parent)
					items.Add(current);

				return items.ToArray();
			}
		}
	}
}
