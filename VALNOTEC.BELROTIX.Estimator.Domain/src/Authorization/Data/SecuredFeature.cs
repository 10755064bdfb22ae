/*
 * Lists the secured features of the application, groups them into categories and defines the
 * permission bits that can apply to each. Attributes on FeatureId members tie a feature to a
 * FeatureCategory, to a PermissionMask drawn from PermissionSet, or to both. A few members carry
 * neither attribute.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Data
{
	/// <summary>
	/// Only ProposalText has an explicit value, so every member after it is numbered by counting on
	/// from 4. ProposalIntegration is 5 and LocalCustomResourceFields is 6. Inserting or reordering
	/// a member shifts the value of every member that follows it.
	/// </summary>
	public enum FeatureId
	{
		Proposals,
		[PermissionMask(PermissionSet.Access_Edit)]
		ProposalProperties,
		[PermissionMask(PermissionSet.Access_Edit)]
		ProposalInformation,
		[PermissionMask(PermissionSet.Access_Edit)]
		ProposalText = 4,
		[PermissionMask(PermissionSet.Access_Edit)]
		ProposalIntegration,
		LocalCustomResourceFields,
		LocalCustomTaskFields,
		[FeatureCategory(FeatureCategory.Estimates)]
		ProposalBreakdownStructure,
		[FeatureCategory(FeatureCategory.Estimates)]
		Tasks,
		[FeatureCategory(FeatureCategory.Estimates)]
		Resources,
		[FeatureCategory(FeatureCategory.Estimates)]
		ResourceEstimates,
		[FeatureCategory(FeatureCategory.Estimates), PermissionMask(PermissionSet.Access_Edit)]
		SOW,
        [FeatureCategory(FeatureCategory.Estimates), PermissionMask(PermissionSet.Access_Edit)]
        BOE,
        [FeatureCategory(FeatureCategory.Admin)]
		Users,
		[FeatureCategory(FeatureCategory.Admin)]
		Roles,
		[FeatureCategory(FeatureCategory.Admin), PermissionMask(PermissionSet.Access_Delete)]
		ActiveSessions,
		[FeatureCategory(FeatureCategory.Collaboration)]
		ActivityFeed,
		[FeatureCategory(FeatureCategory.Collaboration)]
		SystemFeed,
		[FeatureCategory(FeatureCategory.Estimates)]
		Travels,
		[PermissionMask(PermissionSet.Access_Edit)]
		ProposalConfiguration,
		[PermissionMask(PermissionSet.Access)]
		DirectCost,
		[FeatureCategory(FeatureCategory.Estimates), PermissionMask(PermissionSet.Access)]
		UpdateFromExternalData,
		[FeatureCategory(FeatureCategory.Estimates)]
		TravelEstimates,
		[FeatureCategory(FeatureCategory.Estimates), PermissionMask(PermissionSet.Edit)]
		TravelExpenseQuantity,
		[FeatureCategory(FeatureCategory.Estimates), PermissionMask(PermissionSet.Edit)]
		TravelExpenseRate,
		[FeatureCategory(FeatureCategory.Estimates), PermissionMask(PermissionSet.Edit)]
		TravelDistribution,
		[FeatureCategory(FeatureCategory.Estimates), PermissionMask(PermissionSet.Access_Edit)]
		IndirectPools,
		[FeatureCategory(FeatureCategory.Estimates), PermissionMask(PermissionSet.Access_Edit)]
		RateBands,
		[FeatureCategory(FeatureCategory.Estimates), PermissionMask(PermissionSet.Access_Edit)]
		AccountingCalendars,
		[PermissionMask(PermissionSet.Access)]
		TotalPrice,
		[FeatureCategory(FeatureCategory.Estimates), PermissionMask(PermissionSet.Access_Edit)]
		OverrideProfitFee,
		[PermissionMask(PermissionSet.Access)]
		ProposalLockStatus,
		[FeatureCategory(FeatureCategory.Admin), PermissionMask(PermissionSet.Access_Edit)]
		ProposalDefaults,
		[FeatureCategory(FeatureCategory.Admin), PermissionMask(PermissionSet.Access_Edit)]
		CompanyData,
		[FeatureCategory(FeatureCategory.Admin)]
		AccessTags,
		[FeatureCategory(FeatureCategory.Proposals), PermissionMask(PermissionSet.Access_Edit)]
		AccessTagInfo,
		[FeatureCategory(FeatureCategory.Admin)]
		Licensing,
		[FeatureCategory(FeatureCategory.Admin)]
		ProposalTemplates,
		[PermissionMask(PermissionSet.Access_Edit)]
		ProposalWorkflow,
		[FeatureCategory(FeatureCategory.Estimates), PermissionMask(PermissionSet.Access)]
		WorkflowAdmin,
		[FeatureCategory(FeatureCategory.Estimates), PermissionMask(PermissionSet.Access)]
		WorkflowAdvance,
		[FeatureCategory(FeatureCategory.Estimates), PermissionMask(PermissionSet.Access)]
		WorkflowReject,
		[FeatureCategory(FeatureCategory.Estimates), PermissionMask(PermissionSet.Access)]
		WorkflowOverride,
		[FeatureCategory(FeatureCategory.Estimates), PermissionMask(PermissionSet.Access)]
		ProposalBreakdownStructureLock,
		[FeatureCategory(FeatureCategory.Estimates), PermissionMask(PermissionSet.Access)]
		TaskLock,
		[FeatureCategory(FeatureCategory.Admin)]
		RegisterApplication,
	}

	/// <summary>
	/// Members take the default values 0 to 3 in the order they are declared.
	/// </summary>
	public enum FeatureCategory
	{
		Proposals,
		Estimates,
		Collaboration,
		Admin
	}

	/// <summary>
	/// Stored as a short. Each single permission is one bit, and the combined members are bitwise
	/// ORs of them. For example, Access_Edit_Delete is 1 | 2 | 8 = 11 and Full is 1 | 2 | 4 | 8 =
	/// 15.
	/// </summary>
	public enum PermissionSet : short
	{
		Access = 1, // 00001
		Edit = 2, // 00010
		Add = 4, //  00100
		Delete = 8, // 01000
		Empty = 0, // 00000
		Full = 15, // 01111
		Access_Edit = 3, // 00011
		Access_Edit_Add = 7, // 00111
		Access_Edit_Delete = 11, // 01011
		Access_Add = 5, // 00101
		/// <summary>
		/// Access_Add_Delete is 13, and 13 &amp; 2 is 0, so it lacks the Edit bit even though it
		/// holds three permissions.
		/// </summary>
		Access_Add_Delete = 13, // 01101
		Access_Delete = 9, // 01001
	}
}
