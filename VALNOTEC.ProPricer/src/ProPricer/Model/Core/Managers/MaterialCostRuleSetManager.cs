/*
 * Manages the Workspace's material cost rule sets through the generic BusinessEntity manager,
 * reading and replacing parent.materialCostRuleSets. It hands out MaterialCostRuleManager as the
 * child manager for the rules inside each set.
 */
namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	using VALNOTEC.ProPricer.Data;
	using VALNOTEC.ProPricer.Data.Core;
	using VALNOTEC.ProPricer.Data.Core.DTO;
	using VALNOTEC.Core.Collections;
	using System.Diagnostics;
    using VALNOTEC.ProPricer.Model.Core.DataBuffers;
    using VALNOTEC.ProPricer.Model.Core.EntityModels;

    internal sealed class MaterialCostRuleSetManager : BusinessEntity<Workspace, 
														 MaterialCostRuleSetCollection, 
														 MaterialCostRuleSet, 
														 MaterialCostRuleSetData,
                                                         MaterialCostRuleSetDataBuffer,
                                                         BOEditContext<MaterialCostRuleSetDataBuffer>>.BMManager 
	{
		/// <summary>
		/// Holds the child manager behind the Rule property. It is touched only by reference
		/// through GetSubManager and is never assigned in this class.
		/// </summary>
		private MaterialCostRuleManager ruleManager;

		private MaterialCostRuleSetManager() { }
	
		protected override MaterialCostRuleSetCollection GetCollectionValue(Workspace parent) 
		{
			return parent.materialCostRuleSets;
		}		

		protected override void SetCollectionValue(Workspace parent, MaterialCostRuleSetCollection value) 
		{
			parent.materialCostRuleSets = value;
		}

	
		#region Sub Managers
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal MaterialCostRuleManager Rule
		{
			get { return GetSubManager(ref ruleManager); }
		}
		#endregion
	}
}
