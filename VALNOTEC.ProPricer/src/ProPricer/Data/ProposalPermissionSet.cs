using System;
using VALNOTEC.ProPricer.Model.Core.Security;

namespace VALNOTEC.ProPricer.Data {
	/// <summary>Meaningful set of <see cref="PermissionSet"/> values for proposals.</summary>
	/// <remarks>
	/// This enumeration is similar to the <see cref="ProposalAccessLevel"/> enumeration, but it derives from the <see cref="PermissionSet"/> enumeration.
	/// </remarks>
	[Flags]
	public enum ProposalPermissionSet: Int16 {
		/// <summary>Permission set for viewing the item.</summary>
		View    = (Int16)PermissionSet.Access,
		/// <summary>Permission set for locking the item.</summary>
		Lock    = (Int16)PermissionSet.Edit,
		/// <summary>Null (no) permissions.</summary>
		Empty   = (Int16)PermissionSet.Empty,
		/// <summary>Full (all) permissions.</summary>
		Full    = View | Lock,
		/// <summary>Default permissions for a proposal.</summary>
		Default = (Int16)PermissionSet.Access,
	}
}
