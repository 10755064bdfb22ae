using System;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core.Security;
using VALNOTEC.ProPricer.Data.Core;

namespace VALNOTEC.ProPricer.Data {
	/// <summary>Defines the permissions for an item or container of items.</summary>
	[EnumTextProvider(typeof(SecurityDescription))]
	[Flags]
	public enum PermissionSet: Int16 {
		/// <summary>Can access item or container instance.</summary>
		Access     = (Int16)BasePermissionSet.ItemAccess,
		/// <summary>Can edit item or container instance.</summary>
		Edit       = (Int16)BasePermissionSet.ItemEdit,
		/// <summary>Can add item to container instance. Indicates inferred permission for item when used with container only.</summary>
		Add        = (Int16)BasePermissionSet.ItemAdd,
		/// <summary>Can delete item or container instance.</summary>
		Delete     = (Int16)BasePermissionSet.ItemDelete,
		/// <summary>Can print item or report item when container.</summary>
		Print      = (Int16)BasePermissionSet.ItemPrint,
		/// <summary>Null permission set.</summary>
		Empty      = (Int16)BasePermissionSet.Empty,
		/// <summary>Full permission set.</summary>
		Full       = (Int16)(BasePermissionSet.ItemAccess | BasePermissionSet.ItemEdit | BasePermissionSet.ItemAdd | BasePermissionSet.ItemDelete | BasePermissionSet.ItemPrint),
		/// <summary>Default permission set.</summary>
		Default    = (Int16)(BasePermissionSet.ItemAccess|BasePermissionSet.ItemPrint),
		/// <summary>Default permission set for a collection.</summary>
		Collection = (Int16)(BasePermissionSet.ItemAccess|BasePermissionSet.ItemAdd|BasePermissionSet.ItemPrint),
		/// <summary>Default permission set for the base component.</summary>
		BaseComponent = (Int16)(BasePermissionSet.ItemAccess|BasePermissionSet.ItemEdit),
		/// <summary>Default permission set for a component that is a collection.</summary>
		Component = (Int16)(BasePermissionSet.ItemAccess|BasePermissionSet.ItemEdit|BasePermissionSet.ItemPrint),
		/// <summary>Default permission set for an entity.</summary>
		Entity    = (Int16)(BasePermissionSet.ItemAccess|BasePermissionSet.ItemEdit|BasePermissionSet.ItemPrint|BasePermissionSet.ItemDelete),
	}
}
