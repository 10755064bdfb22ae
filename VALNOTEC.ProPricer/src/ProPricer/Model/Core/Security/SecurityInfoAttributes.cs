/*
 * Declares the metadata attached to enum fields, which the security descriptor reads once to build
 * its category and target tables. A category field carries an id and a flag for locked-proposal
 * relevance, which is true unless set otherwise. A target field carries either a category, for a
 * top-level target, or a parent target, for a child. The constructor overloads differ only in
 * which permission sets, item and container types or entity-info type they fill in, and supply
 * defaults for the rest.
 */
using System;

using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.Core.Security
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
	internal abstract class SecurityItemInfoAttribute : Attribute
	{
		protected SecurityItemInfoAttribute(SecurityItemId id)
		{
			Id = id;
		}

		public SecurityItemId Id
		{
			get;
			private set;
		}
	}

	internal sealed class SecurityCategoryInfoAttribute : SecurityItemInfoAttribute
	{
		public SecurityCategoryInfoAttribute(SecurityItemId id) : base(id)
		{
			LockedProposalRelevant = true;
		}

		public bool LockedProposalRelevant
		{
			get;
			set;
		}
	}

	internal sealed class SecurityTargetInfoAttribute : SecurityItemInfoAttribute
	{
		/// <summary>
		/// This is a public field rather than a constructor parameter, so it is set as a named
		/// argument and otherwise keeps the enum's default value; the descriptor overrides it with
		/// NotRelevant under a not-relevant parent or category.
		/// </summary>
		public LockedProposalRelevance LockedProposalRelevance;

		public SecurityTargetInfoAttribute(SecurityCategory category, SecurityItemId id, PermissionSet itemSet) : this(category, id, itemSet, PermissionSet.Empty)
		{
		}

		public SecurityTargetInfoAttribute(SecurityCategory category, SecurityItemId id, Type itemType, PermissionSet itemSet) : this(category, id, itemSet, PermissionSet.Empty)
		{
			ItemType = itemType;
		}

		/// <summary>
		/// Shorthand for a target with both an item and a container type: the item gets
		/// PermissionSet.Component and the container gets PermissionSet.Collection.
		/// </summary>
		public SecurityTargetInfoAttribute(SecurityCategory category, SecurityItemId id, Type itemType, Type containerType) : this(category, id, itemType, containerType, PermissionSet.Component, PermissionSet.Collection)
		{
		}

		public SecurityTargetInfoAttribute(SecurityCategory category, SecurityItemId id, Type itemType, Type containerType, PermissionSet containerSet) : this(category, id, itemType, containerType, PermissionSet.Empty, containerSet)
		{
		}

		/// <summary>
		/// Both sets stay Empty because the descriptor takes the sets and types from the created
		/// entity-info instance instead of from these properties.
		/// </summary>
		public SecurityTargetInfoAttribute(SecurityCategory category, SecurityItemId id, Type entityInfoType) : this(category, id, PermissionSet.Empty, PermissionSet.Empty)
		{
			EntityInfoType = entityInfoType;
		}

		public SecurityTargetInfoAttribute(SecurityCategory category, SecurityItemId id, PermissionSet itemSet, PermissionSet containerSet) : base(id)
		{
			Category = category;
			ItemSet = itemSet;
			ContainerSet = containerSet;
		}

		public SecurityTargetInfoAttribute(SecurityCategory category, SecurityItemId id, Type itemType, Type containerType, PermissionSet itemSet, PermissionSet containerSet) : this(category, id, itemSet, containerSet)
		{
			ItemType = itemType;
			ContainerType = containerType;
		}

		/// <summary>
		/// Child-target form: Category and ContainerSet keep their defaults, since the descriptor
		/// copies the category from the parent and never reads ContainerSet for children.
		/// </summary>
		public SecurityTargetInfoAttribute(SecurityTarget parent, SecurityItemId id, PermissionSet itemSet = PermissionSet.BaseComponent) : base(id)
		{
			Parent = parent;
			ItemSet = itemSet;
		}

		public SecurityTargetInfoAttribute(SecurityTarget parent, SecurityItemId id, Type itemType, PermissionSet itemSet = PermissionSet.BaseComponent) : this(parent, id, itemSet)
		{
			ItemType = itemType;
		}

		public SecurityCategory Category
		{
			get;
			private set;
		}

		public SecurityTarget Parent
		{
			get;
			private set;
		}

		public PermissionSet ItemSet
		{
			get;
			private set;
		}

		public PermissionSet ContainerSet
		{
			get;
			private set;
		}

		public Type ItemType
		{
			get;
			private set;
		}

		public Type ContainerType
		{
			get;
			private set;
		}

		public Type EntityInfoType
		{
			get;
			private set;
		}
	}
}
