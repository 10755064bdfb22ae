using System;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Data.Core;

namespace VALNOTEC.ProPricer.Data {
	/// <summary>Defines the access level to a proposal.</summary>
	/// <remarks>
	/// <para>Application users can access a proposal with full control, or with limited rights and permissions. The access depends on the proposal's
	/// <see cref="Workflow"/> data, so full access is often granted to several users, each one being able to modify the proposal only when the
	/// <see cref="Workflow"/> process advances to their level. In this case, only one user should have the proposal opened in full access mode, the other
	/// ones should open it in limited access mode. For example, a user can open a proposal in limited access mode to view it and find out if their work
	/// is required.</para>
	/// <para>Business rules can restrict the user rights depending on the access level. For example, a user may only view the number of resources
	/// it takes for people responsible for pricing, but the number of resources combined with rates, travel, and material for people responsible
	/// for costing. Another example corresponds to a case when a user can edit a limited number of items, like stop date for a task,
	/// but they can modify anything after that task is locked by someone else.</para>
	/// <para>The API can be used to determine both access levels (<see cref="ProposalAccessLevel.Full"/> or <see cref="ProposalAccessLevel.Limited"/>). For
	/// example, the <c>Undefined</c> value of the <see cref="ProposalProcess"/> enumeration indicates that all work triggering events can be used.
	/// On the other hand, the remaining members indicate that particular work trigger events (a process) can be performed concurrently by users who
	/// opened a proposal with the <c>limited access</c> level. Note that users who opened a proposal with the <c>limited access</c> level can always
	/// perform any read-only or informational work trigger events, however, access to them is determined by security
	/// service as well as trigger event availability mentioned in the paragraph above.</para>
	/// <para>Trigger events are often available in groups that define the process. For example, the <see cref="ResourceChanges"/> member of the
	/// <see cref="ProposalProcess"/> enumeration is used for performing most of the resource adjustment operations. The access levels to a proposal
	/// are not arranged to match other access permissions, such as the ones in the <see cref="PermissionSet"/>, <see cref="ProposalPermissionSet"/>,
	/// and <see cref="TablePermissionSet"/> enumerations.</para>
	/// </remarks>
	/// <seealso cref="ProposalProcess"/>
	[Serializable]
	[EnumTextProvider(typeof(DataEnumDisplay))]
	public enum ProposalAccessLevel: byte {
		/// <summary>Users can perform all work.</summary>
		Full = 1,
		/// <summary>Users can only perform work trigger events that belong to the user's assigned work process.</summary>
		Limited,
	}
}
