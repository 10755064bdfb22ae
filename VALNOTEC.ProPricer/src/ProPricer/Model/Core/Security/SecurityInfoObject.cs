/*
 * Builds, once per process, a table that describes every security category and target from the
 * attributes on their enum values, and turns that table into cached per-type permission providers.
 * The static constructor fills CategoryInfo and TargetInfo, links child targets to their parents,
 * and maps item, container and component types to the target that governs them. GetPermissions
 * finds or builds the provider for a component's runtime type. That provider either asks the
 * matched target, through its entity-info object or the data buffer, or takes a fixed base set and
 * narrows it with DerivePermissions using the parent component's permissions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.Security
{
	internal abstract class SecurityItemInfo
	{
		public SecurityItemId Id;
        public abstract bool IsDefinedFor(PermissionInfoType target);
        /// <summary>
        /// The descriptor clears this when the data model does not define the enum value, or when a
        /// child's parent is undefined.
        /// </summary>
        public bool IsDefined = true;
	}

	internal sealed class SecurityCategoryInfo : SecurityItemInfo
	{
		public SecurityCategory Key;
		public bool LockedProposalRelevant;
		public List<SecurityTargetInfo> Items = new List<SecurityTargetInfo>();

        public override bool IsDefinedFor(PermissionInfoType target)
		{
			// Standard always counts as defined; any other PermissionInfoType counts only when the
			// category is marked relevant.
			return target == PermissionInfoType.Standard || LockedProposalRelevant;
		}

		public override string ToString()
		{
			return Key.ToString();
		}
	}

	internal sealed class SecurityTargetInfo : SecurityItemInfo
	{
		public SecurityTarget Key;
		public SecurityCategoryInfo Category;
		public SecurityTargetInfo Parent;
		public List<SecurityTargetInfo> Children;
		/// <summary>
		/// Forced to NotRelevant when the parent target or the category is not relevant, so
		/// IsDefinedFor can test this field alone.
		/// </summary>
		public LockedProposalRelevance LockedProposalRelevance;
		public PermissionSet ItemSet;
		public PermissionSet ContainerSet;
		public Type ItemType;
		public Type ContainerType;
		public EntitySecurityInfo EntityInfo;

        public override bool IsDefinedFor(PermissionInfoType target)
		{
			return target == PermissionInfoType.Standard || LockedProposalRelevance != LockedProposalRelevance.NotRelevant;
		}

		public PermissionSet GetItemSet(PermissionInfoType target)
		{
			// For the Proposal target under any non-Standard info type, Delete is removed, so an
			// ItemSet of Edit|Delete yields Edit; the container set below becomes Empty under the
			// same condition.
			if (Key == SecurityTarget.Proposal && target != PermissionInfoType.Standard)
				return ItemSet & ~PermissionSet.Delete;

			return ItemSet;
		}

		public PermissionSet GetContainerSet(PermissionInfoType target)
		{
			if (Key == SecurityTarget.Proposal && target != PermissionInfoType.Standard)
				return PermissionSet.Empty;

			return ContainerSet;
		}

		internal PermissionSet GetCollectionPermissions(ICorePermissionInfo source, ISecureComponent component)
		{
			// A target with an entity-info object computes permissions per instance and needs the
			// component cast to the collection interface; otherwise the data buffer's container
			// permissions for this target are used.
			if (EntityInfo != null)
				return EntityInfo.GetPermissions(source, this, (ICoreCollection<object>)component);

			return source.DataBuffer.GetContainerPermissions(this);
		}

		internal PermissionSet GetObjectPermissions(ICorePermissionInfo source, ISecureComponent component)
		{
			if (EntityInfo != null)
				return EntityInfo.GetPermissions(source, this, (ICoreObject)component);

			return source.DataBuffer.GetItemPermissions(this);
		}

		internal PermissionSet GetComponentPermissions(ICorePermissionInfo source, ISecureComponent component)
		{
			if (EntityInfo != null)
				return EntityInfo.GetPermissions(source, this, (IBOComponent)component);

			return source.DataBuffer.GetItemPermissions(this);
		}

		public override string ToString()
		{
			return Key.ToString();
		}
	}

	internal static class SecurityDescriptor
	{
		internal static readonly SecurityCategoryInfo[] CategoryInfo;
		private static readonly SecurityTargetInfo[] TargetInfo;

		private static readonly VALNOTEC.Core.Collections.Map<Type, SecurityTargetInfo> ComponentInfo;
		private static readonly VALNOTEC.Core.Collections.Map<Type, PermissionProvider> ProviderInfo;

		static SecurityDescriptor()
		{
			var categories = EnumDescriptor.GetValues<SecurityCategory>();
			// The first enum value is skipped, and each remaining value v lands at index (int)v -
			// 1, the formula GetInfo also uses, so the values must run 1, 2, 3 and so on in the
			// order GetValues returns them.
			CategoryInfo = new SecurityCategoryInfo[categories.Length - 1];

			for (var i = 0; i < CategoryInfo.Length; ++i)
			{
				var info = new SecurityCategoryInfo() { Key = categories[i + 1] };
				info.IsDefined = (DataModel.IsDefined(info.Key));

				var attribute = EnumDescriptor.GetAttribute<SecurityCategoryInfoAttribute>(info.Key);
				info.Id = attribute.Id;
				info.LockedProposalRelevant = attribute.LockedProposalRelevant;

				CategoryInfo[i] = info;
			}

			ComponentInfo = new VALNOTEC.Core.Collections.Map<Type, SecurityTargetInfo>();
			ProviderInfo = new VALNOTEC.Core.Collections.Map<Type, PermissionProvider>();

			var targets = EnumDescriptor.GetValues<SecurityTarget>();
			TargetInfo = new SecurityTargetInfo[targets.Length - 1];

			for (var i = 0; i < TargetInfo.Length; ++i)
			{
				// A target may already exist because an earlier child built its parent on demand;
				// building it again would add it a second time to its category or parent and to
				// ComponentInfo.
				if (TargetInfo[i] == null)
				{
					CreateInfo(targets[i + 1]);
				}
			}

			SecurityTargetInfo CreateInfo(SecurityTarget target)
			{
				int index = (int)target - 1;
				return TargetInfo[index] = CreateInfoCore(target);
			}

			SecurityTargetInfo CreateInfoCore(SecurityTarget target)
			{
				var info = new SecurityTargetInfo() { Key = target };
				info.IsDefined = (DataModel.IsDefined(info.Key));

				var attribute = EnumDescriptor.GetAttribute<SecurityTargetInfoAttribute>(info.Key);
				info.Id = attribute.Id;

				if (attribute.Parent != SecurityTarget.Undefined)
				{
					SecurityTargetInfo parent;

					// A parent may come later in the enum than its child, so a missing parent is
					// built here recursively before the child is linked to it.
					info.Parent = parent = GetInfo(attribute.Parent) ?? CreateInfo(attribute.Parent);

					if (!parent.IsDefined)
					{
						info.IsDefined = (false);
					}

					// Children inherit the parent's category and never set ContainerSet or
					// ContainerType, so only their item type is registered.
					info.Category = parent.Category;
					info.LockedProposalRelevance = parent.LockedProposalRelevance == LockedProposalRelevance.NotRelevant
						? LockedProposalRelevance.NotRelevant : attribute.LockedProposalRelevance;
					info.ItemSet = attribute.ItemSet;
					info.ItemType = attribute.ItemType;

					if (info.ItemType != null)
					{
						ComponentInfo.Add(info.ItemType, info);
					}

					if (parent.Children == null)
					{
						parent.Children = new List<SecurityTargetInfo>();
					}

					parent.Children.Add(info);
					return info;
				}
				else
				{
					info.Category = CategoryInfo[(int)attribute.Category - 1];

					if (attribute.EntityInfoType == null)
					{
						info.LockedProposalRelevance = info.Category.LockedProposalRelevant
							? attribute.LockedProposalRelevance : LockedProposalRelevance.NotRelevant;
						info.ItemSet = attribute.ItemSet;
						info.ContainerSet = attribute.ContainerSet;
						info.ItemType = attribute.ItemType;
						info.ContainerType = attribute.ContainerType;

						if (info.ItemType != null)
						{
							ComponentInfo.Add(info.ItemType, info);
						}
						if (info.ContainerType != null)
						{
							ComponentInfo.Add(info.ContainerType, info);
						}
					}
					else
					{
						// Activator.CreateInstance needs a public parameterless constructor, and
						// the cast needs an EntitySecurityInfo. The instance then supplies the
						// sets, the types and every component type mapped to this target.
						info.EntityInfo = (EntitySecurityInfo)Activator.CreateInstance(attribute.EntityInfoType);
						info.LockedProposalRelevance = info.Category.LockedProposalRelevant
							? info.EntityInfo.GetLockedProposalRelevance() : LockedProposalRelevance.NotRelevant;
						info.ItemSet = info.EntityInfo.GetItemSet();
						info.ContainerSet = info.EntityInfo.GetContainerSet();
						info.ItemType = info.EntityInfo.GetItemType();
						info.ContainerType = info.EntityInfo.GetContainerType();

						foreach (var componentType in info.EntityInfo.GetComponentTypes())
						{
							ComponentInfo.Add(componentType, info);
						}
					}

					info.Category.Items.Add(info);
					return info;
				}
			}
		}

		internal static SecurityTargetInfo GetInfo(this SecurityTarget source)
		{
			return TargetInfo[(int)source - 1];
		}

		private static SecurityTargetInfo FindInfo(Type componentType)
		{
			// Tries the exact type first and then each base class, so the most derived registered
			// class wins. Interfaces are tried only when no class in the chain matches, and the
			// first assignable one in the map's enumeration is returned.
			for (var info = componentType; info != null; info = info.BaseType)
			{
				SecurityTargetInfo result;
				if (ComponentInfo.TryGetValue(info, out result))
					return (result);
			}

			foreach (var entry in ComponentInfo)
			{
				if (entry.Key.IsInterface && entry.Key.IsAssignableFrom(componentType))
					return (entry.Value);
			}

			return null;
		}

		private static PermissionProvider CreateProvider(Type componentType)
		{
			var info = FindInfo(componentType);

			if (typeof(CoreCollection).IsAssignableFrom(componentType))
			{
				if (info != null)
					return (new PermissionProvider(info.GetCollectionPermissions));

				if (typeof(BusinessObjectCollection).IsAssignableFrom(componentType))
				{
					return (new PermissionProvider((source, component) =>
					{
						// A business-object collection without a target takes the Collection set,
						// narrowed by its parent component's permissions.
						return DerivePermissions(PermissionSet.Collection, ((CoreComponent)component).Parent);
					}));
				}
			}
			else if (typeof(CoreObject).IsAssignableFrom(componentType))
			{
				if (info != null)
					return (new PermissionProvider(info.GetObjectPermissions));

				if (typeof(BusinessObject).IsAssignableFrom(componentType))
				{
					return (new PermissionProvider((source, component) =>
					{
						return DerivePermissions(PermissionSet.Entity, ((CoreComponent)component).Parent);
					}));
				}
			}
			else
			{
				if (info != null)
					return (new PermissionProvider(info.GetComponentPermissions));

				// Any other component type without a target takes BaseComponent, narrowed by the
				// component it belongs to.
				return (new PermissionProvider((source, component) =>
				{
					return DerivePermissions(PermissionSet.BaseComponent, ((IBOComponent)component).Component);
				}));
			}

			// Reached only by CoreCollection or CoreObject types that match no target and are not
			// business-object types.
			return (new PermissionProvider((source, component) =>
			{
				return DerivePermissions(PermissionSet.Default, ((CoreComponent)component).Parent);
			}));
		}

		private static PermissionProvider GetProvider(Type componentType)
		{
			PermissionProvider result;

			// The lock makes lookup and insertion one step, so concurrent callers share one
			// provider per concrete type, and CreateProvider runs inside it.
			lock (ProviderInfo)
			{
				if (!ProviderInfo.TryGetValue(componentType, out result))
				{
					ProviderInfo.Add(componentType, result = CreateProvider(componentType));
				}
			}

			return (result);
		}

		internal static PermissionSet GetPermissions(this ISecureComponent component, ICorePermissionInfo source)
		{
			// Without a permission source, nothing is granted.
			if (source == null)
				return (PermissionSet.Empty);

			return (GetProvider(component.GetType()).Invoke(source, component));
		}

		private static PermissionSet DerivePermissions(PermissionSet items, CoreComponent parent)
		{
			// A component without a parent keeps the base set unchanged.
			return parent == null ? items : DerivePermissions(items, parent.GetPermissions());
		}

		internal static PermissionSet DerivePermissions(this PermissionSet items, PermissionSet parentSet)
		{
			var result = items;

			// If the parent denies access, nothing survives. Otherwise Print and Edit are each
			// removed when the parent lacks them; for example, a parent allowing access and print
			// but not edit turns Collection into Collection without Edit, with all other bits
			// kept.
			if (!parentSet.AllowAccess())
			{
				result = PermissionSet.Empty;
			}
			else
			{
				if (!parentSet.AllowPrint())
				{
					result &= ~PermissionSet.Print;
				}
				if (!parentSet.AllowEdit())
				{
					result &= ~PermissionSet.Edit;
				}
			}

			return (result);
		}
	}
}
