/*
 * Checks a reference value before it is stored. The value must not be the owner itself. It must be
 * accessible and not being edited, and the user must have access when restrictions are on.
 * Contexts must be compatible: both in the same workspace, with scope rules for system, library
 * and other sources.
 */
using System;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;

namespace VALNOTEC.ProPricer.Model.Core
{
	public abstract partial class BOReferencePropertyDescriptor<TObject, TValue> : BOPropertyDescriptor<TObject, TValue>
		where TObject : IBOComponent
		where TValue  : ICoreEditableObject
	{
		internal BOReferencePropertyDescriptor(BOPropertyId id)
			: base(id) { }

		protected override void EnsureValidValue(TObject component, BOPropertyValue<TValue> value)
		{
			// An absent value passes. Only a present reference goes through the checks below, in
			// this order.
			base.EnsureValidValue(component, value);
			if (!value.HasValue)
				return;

			var valueObject = value.Value;
			// Both are cast to object, so the test asks whether they are the same instance,
			// whatever equality TValue defines.
			if ((object)valueObject == (object)component)
				throw BOPropertyExceptions.InvalidValue(component, this, valueObject, (string)CoreGetMessage_SelfReference());

			if (!valueObject.IsAccessible())
				throw new InvalidOperationException(AssertionMessage.ReferenceToInaccessible);

			if (valueObject.IsEditing())
				throw new InvalidOperationException(AssertionMessage.ReferenceToObjectInEdit);

			if (SecurityContext.ApplyPropertyRestrictions)
				valueObject.Component.DemandUserAccessInternal();

			var sourceContext = GetPropertyContext(component);
			var valueContext = (valueObject as IComponentContext) ?? valueObject.GetContext();
			// When both sides share a context, the scope rules are skipped.
			if (sourceContext == valueContext)
				return;

			if (sourceContext.Workspace != valueContext.Workspace)
				throw new InvalidOperationException(AssertionMessage.ReferenceToObjectFromDifferentWorkspace);

			// A workspace-level source may reference objects only in a global library, never in a
			// proposal.
			if (sourceContext is Workspace)
			{
				if (valueContext is Proposal)
					throw new InvalidOperationException(AssertionMessage.ReferenceSystemToProposalObject           );
				else if (!valueContext.Library.IsGlobal)
					throw new InvalidOperationException(AssertionMessage.ReferenceSystemToNonGlobalLibraryObject);
			}
			else if (sourceContext is Library)
			{
				if (valueContext is Proposal)
					throw new InvalidOperationException(AssertionMessage.ReferenceLibraryToProposalObject           );
				else if (valueContext is Library)
					throw new InvalidOperationException(AssertionMessage.ReferenceLibraryToDifferentLibraryObject);
			}
			else
			{
				if (valueContext is Proposal)
					throw new InvalidOperationException(AssertionMessage.ReferenceProposalToDifferentProposalObject);
				else if (valueContext is Library && valueContext.Library != sourceContext.Library)
					throw new InvalidOperationException(AssertionMessage.ReferenceProposalToDifferentLibraryObject);
			}
		}

		/// <summary>
		/// Message for a value that refers to its own owner; descriptors of self-typed references give their own.
		/// </summary>
		protected virtual TextEntry CoreGetMessage_SelfReference()
		{
			return BOPropertyExceptionMessage.SelfReference;
		}
	}
}
