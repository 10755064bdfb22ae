/*
 * Manages the rules of a MaterialCostRuleSet and is reached through the Rule property of
 * MaterialCostRuleSetManager. Before loading, it sorts the loader's data set by ascending
 * Priority. Unloading disposes the set's content, and the order-update flag is on.
 */
namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	using System;
	using VALNOTEC.ProPricer.Data;
	using VALNOTEC.ProPricer.Data.Core;
	using VALNOTEC.ProPricer.Data.Core.DTO;
	using VALNOTEC.Core.Collections;
	using System.Collections.Generic;
    using VALNOTEC.ProPricer.Model.Core.DataBuffers;
    using VALNOTEC.ProPricer.Model.Core.EntityModels;

    internal sealed class MaterialCostRuleManager : BusinessEntity<MaterialCostRuleSet, 
															 MaterialCostRuleCollection, 
															 MaterialCostRule, 
															 MaterialCostRuleData,
                                                             MaterialCostRuleDataBuffer,
                                                             BOEditContext<MaterialCostRuleDataBuffer>>.BMManager 
	{
		private MaterialCostRuleManager() { }
	
		protected override MaterialCostRuleCollection GetCollectionValue(MaterialCostRuleSet parent) 
		{
			return parent.rules;
		}		

		protected override void SetCollectionValue(MaterialCostRuleSet parent, MaterialCostRuleCollection value) 
		{
			parent.rules = value;
		}

		/// <summary>
		/// Overrides without calling the base, so unloading a rule set runs DisposeContent on it
		/// instead of the inherited behaviour.
		/// </summary>
		protected override void UnloadContent(MaterialCostRuleSet parent)
		{
			DisposeContent(parent);
		}

		internal override bool IsOrderUpdateService
		{
			get { return true; }
		}


		/// <summary>
		/// Sorts in place through the ref container. For priorities 5, 1 and 3, the records end up
		/// ordered 1, 3, 5.
		/// </summary>
		protected override void PrepareLoaderDataSet<TDataRecord>(ref DataContainer<TDataRecord> dataSet)
		{
			dataSet.Items.Sort(PriorityComparer<TDataRecord>.Instance);
		}


		private sealed class PriorityComparer<TDataRecord> : IComparer<TDataRecord> where TDataRecord : struct, IDataRecord<MaterialCostRuleData> 
		{
			/// <summary>
			/// One shared instance per record type, since the comparer holds no state.
			/// </summary>
			internal static readonly PriorityComparer<TDataRecord> Instance = new PriorityComparer<TDataRecord>();
			
			private PriorityComparer() { }

			public int Compare(TDataRecord x, TDataRecord y)
			{
				return x.Data.Priority.CompareTo(y.Data.Priority);
			}
		}
	}
}
