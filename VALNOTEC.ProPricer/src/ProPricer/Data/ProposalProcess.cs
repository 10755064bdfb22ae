using System;
using VALNOTEC.ProPricer.Model;
using static VALNOTEC.ProPricer.Data.DataModelSupport;

namespace VALNOTEC.ProPricer.Data {
	/// <summary>Defines the internal process in which a proposal table is used.</summary>
	/// <remarks>
	/// 
	/// This enumeration is used by <see cref="ProposalTableUse"/> objects to specify the internal process in which a <see cref="ProposalTable"/> object
	/// is used by a proposal. Most processes correspond (directly or indirectly) to one or more <see cref="ProposalBlock"/> types.
	/// 
	/// </remarks>
	/// <seealso cref="ProposalTableUse"/>
	/// <seealso cref="ProposalProcessExtension"/>
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1028:EnumStorageShouldBeInt32")]
	[Serializable]
	public enum ProposalProcess: byte {
		/// <summary>No process.</summary>
		Undefined = 0,
		/// <summary>Used in the <see cref="ResourceAdjustment"/> process.</summary>
		ResourceChanges,
		/// <summary>Used in the <see cref="ResourceDistribution"/> process.</summary>
		ResourceDistribution,
		/// <summary>Used in the <see cref="ResourceSwitch"/> process.</summary>
		ResourceSwitching,
		/// <summary>Used in the <see cref="MaterialCostAdjustment"/> process.</summary>
		MaterialChanges,
		/// <summary>Used in the <see cref="TravelRateSwitch"/> process.</summary>
		TravelSwitching,
		/// <summary>Used in the <see cref="FlexShift"/> process.</summary>
		FlexShift,
		/// <summary>Used in the <see cref="TaskFieldEdit"/> process.</summary>
		TaskFieldEditing,
		/// <summary>Used in the <see cref="ResourceFieldEdit"/> process.</summary>
		ResourceFieldEditing,
		/// <summary>Used in the <see cref="TargetPricing"/> process.</summary>
		TargetPricing,
		/// <summary>Used in the <see cref="MaterialTargetFactor"/> process.</summary>
		MaterialTargetFactor,
		/// <summary>Used in the <see cref="MaterialCostVolume"/> process.</summary>
		MaterialVolumeAdjustment,
		/// <summary>Used in the <see cref="MaterialRollup"/> process.</summary>
		MaterialConsolidation,
		/// <summary>Used in the <see cref="FeeScaling"/> process.</summary>
		[BurdenRateOverride]
		TargetFee,
	}
}
