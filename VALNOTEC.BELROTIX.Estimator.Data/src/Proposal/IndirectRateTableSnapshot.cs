/*
 * Holds an indirect rate table for a proposal and keeps its timescale, asset table, algorithm data
 * and total price element name as plain strings.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal
{
	public sealed class IndirectRateTableSnapshot : DataBaseSnapshot
	{
        public Guid ProposalId;
		public String Name;
		public String Description;
		public String Timescale;
		public String AssetTable;
		public String AlgorithmData;
		public String TotalPriceElementName;
	    public bool IsOverride;
        
		public IList<IndirectRateTableElementSnapshot> Elements = new List<IndirectRateTableElementSnapshot>();

		/// <summary>
		/// Each element refers to an indirect pool by Id and Conflicted flag and lists rate info
		/// for each indirect element.
		/// </summary>
		public class IndirectRateTableElementSnapshot
		{
			public ResourceIdentitySnapshot.IndirectPoolSnapshot IndirectPool;
			public IList<IndirectRateInfoSnapshot> RatesInfo = new List<IndirectRateInfoSnapshot>();
		}
	}
}
