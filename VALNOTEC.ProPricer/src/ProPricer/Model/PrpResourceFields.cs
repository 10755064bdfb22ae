/*
 * Defines the resource field definitions owned by a Proposal, their collections, and the standard
 * values each definition owns. Each type closes a generic ResourceFieldDefinition or
 * ResourceFieldStandardValue base over these concrete types. Changes and deletions are passed on
 * to the owning proposal's resource info map through NotifyResourceInfoMap before the base handler
 * runs. Deletions are refused with a ProPricerException while a field or value is still in use.
 * Values are looked up through the definition manager's Value sub-manager, either by id or by
 * their owning definition. Permissions for both definitions and collections add those of the
 * Proposal_ResourceFieldInfo security target to the inherited ones.
 */
namespace VALNOTEC.ProPricer.Model
{
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using System.ServiceModel;
    using System.Timers;
    using VALNOTEC.Core;
    using VALNOTEC.Core.Collections;
    using VALNOTEC.Core.IO;
    using VALNOTEC.ProPricer.Data;
    using VALNOTEC.ProPricer.Data.Core;
    using VALNOTEC.ProPricer.Data.Core.DTO;
    using VALNOTEC.ProPricer.General;
    using VALNOTEC.ProPricer.Model.Core;
    using VALNOTEC.ProPricer.Model.Core.DataBuffers;
    using VALNOTEC.ProPricer.Model.Core.EntityModels;
    using VALNOTEC.ProPricer.Model.Core.Managers;
    using VALNOTEC.ProPricer.Model.Core.Security;
    using VALNOTEC.ProPricer.Model.General;
    using VALNOTEC.ProPricer.Model.General.Rules;
    using VALNOTEC.ProPricer.Model.Operations;
    using VALNOTEC.ProPricer.Registration;

    /// <summary>
    /// Collection of field definitions whose parent is a Proposal; its changes are mirrored into
    /// that proposal's resource info map.
    /// </summary>
    public sealed class PrpResourceFieldDefinitionCollection :
        ResourceFieldDefinition<Proposal, PrpResourceFieldDefinitionCollection, PrpResourceFieldDefinition>.BMCollection
    {
        private PrpResourceFieldDefinitionCollection()
        {
        }

        /// <summary>
        /// Hides the base Manager with the concrete manager type; the cast throws
        /// InvalidCastException if the base manager is of any other type.
        /// </summary>
        internal new PrpResourceFieldDefinitionManager Manager
        {
            get
            {
                return (PrpResourceFieldDefinitionManager)base.Manager;
            }
        }

        /// <summary>
        /// Combines the inherited permissions with those granted for Proposal_ResourceFieldInfo, so
        /// both sets shape what may be done with the collection.
        /// </summary>
        protected override PermissionSet GetPermissionsCore()
        {
            return SecurityDescriptor.DerivePermissions(base.GetPermissionsCore(), ComponentContext.GetPermissions(SecurityTarget.Proposal_ResourceFieldInfo));
        }

        /// <summary>
        /// Resolves a standard value by id through the manager's Value sub-manager rather than
        /// searching the loaded items.
        /// </summary>
        protected override IResourceFieldStandardValue ResolveValue(EntityId id)
        {
            return this.Manager.Value.Resolve(id);
        }

        protected override CoreDataFlags DataFlag
        {
            get
            {
                return CoreDataFlags.PrpResourceFields;
            }
        }

        /// <summary>
        /// The map is notified before the base handler runs. The sender and args travel as a tuple,
        /// and the lambda uses only its parameters, so it captures no state from this call.
        /// </summary>
        protected override void OnChanged(CoreCollectionChangedEventArgs e)
        {
            this.Parent.NotifyResourceInfoMap(
                (this, e),
                (target, args) => target.OnChanged(args.Item1, args.Item2));
            base.OnChanged(e);
        }
    }

    [BMCollectionIsAutoLoadable(false)]
    public sealed class PrpResourceFieldDefinition :
        ResourceFieldDefinition<Proposal, PrpResourceFieldDefinitionCollection, PrpResourceFieldDefinition>.BMObject
    {
        internal PrpResourceFieldStandardValueList valueList;

        private PrpResourceFieldDefinition()
        {
        }

        /// <summary>
        /// Reached through the parent collection, so each definition in a collection uses that
        /// collection's manager.
        /// </summary>
        internal PrpResourceFieldDefinitionManager SubEntityManager
        {
            get
            {
                return this.parentCollection.Manager;
            }
        }

        protected override PermissionSet GetPermissionsCore()
        {
            return SecurityDescriptor.DerivePermissions(base.GetPermissionsCore(), ComponentContext.GetPermissions(SecurityTarget.Proposal_ResourceFieldInfo));
        }

        /// <summary>
        /// A duplicate name is checked only after the base unique-key rule passes. If the base rule
        /// fails, false is returned without calling SetErrorInfo here. For example, take a local
        /// library whose own definitions lack "Skill" while the global library has it: the second
        /// Find returns non-null, so the error is set and false is returned. For a global library,
        /// only the first Find is checked.
        /// </summary>
        internal override bool ValidateUniqueKeyRule(BOUniqueKeyRule sender, ref BOValidationRuleError errorInfo)
        {
            if (base.ValidateUniqueKeyRule(sender, ref errorInfo))
            {
                // If the library is global, we need to check that there's no field with the same name in the Standard library
                // If the library is a proposal-local library, we need to check that there's no field with the same name in the Standard library AND in the global library
                if (this.Parent.Library.ResourceFieldDefinitions.Find(this.Name) == null
                    && (this.Parent.Library.IsGlobal || this.ParentWorkspace.GlobalLibrary.ResourceFieldDefinitions.Find(this.Name) == null))
                    return true;
                else
                    sender.SetErrorInfo(this, ref errorInfo);
            }

            return false;
        }

        /// <summary>
        /// The checks run in order, and any that fails throws before the map is notified or the
        /// base deletion runs. Relations in the resource info map are checked first, then text
        /// patterns and values once the references have been loaded.
        /// </summary>
        protected override void OnDelete(Transaction transaction)
        {
            if (this.Parent.ResourceInfoMap.Fields[this].HasRelations())
                throw new ProPricerException(ExceptionMessage.Format(BOExceptionMessage.PrpResourceFieldDefinition_UsedInCorrelations, this.dataBuffer.Name));

            // The active-pattern and active-value checks run after this call, so they see the
            // proposal's tasks, autogroups and allocations loaded.
            this.EnsureReferencesLoaded();

            if (this.AnyActiveTextPatterns() || this.AnyActiveValues())
                throw new ProPricerException(ExceptionMessage.Format(BOExceptionMessage.PrpResourceFieldDefinition_Used, this.dataBuffer.Name));

            // The map hears of the deletion with the same transaction before the base deletion
            // runs.
            this.Parent.NotifyResourceInfoMap(
                (this, transaction),
                (target, args) => target.OnDeleting(args.Item1, args.Item2));

            base.OnDelete(transaction);
        }

        /// <summary>
        /// A field that still has relations in the proposal's resource info map cannot be added to
        /// the list.
        /// </summary>
        protected override bool AllowAddToList()
        {
            return this.Parent.ResourceInfoMap.Fields[this].HasRelations() == false;
        }

        /// <summary>
        /// Loads the proposal's referencing data first, as OnDelete does, so the answer covers
        /// tasks, autogroups and allocations.
        /// </summary>
        protected override bool AnyTextPatterns()
        {
            this.EnsureReferencesLoaded();
            return this.AnyActiveTextPatterns();
        }

        /// <summary>
        /// Loads every collection on the parent proposal that the active pattern and value checks
        /// may look at.
        /// </summary>
        private void EnsureReferencesLoaded()
        {
            this.Parent.Tasks.EnsureIsLoaded();
            this.Parent.Autogroups.EnsureIsLoaded();
            this.Parent.ResourceAllocations.EnsureIsLoaded();
        }

        /// <summary>
        /// Each read asks the manager to resolve the collection for this definition, and the
        /// valueList field is not consulted. Hiding the property from debugger windows means
        /// inspecting a definition does not run this resolve.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public PrpResourceFieldStandardValueList ValueList
        {
            get
            {
                return this.SubEntityManager.Value.ResolveCollection(this);
            }
        }

        /// <summary>
        /// Exposes ValueList under the interface type the base expects; the attribute makes the
        /// debugger step over this trivial accessor.
        /// </summary>
        [DebuggerStepThrough]
        protected override IResourceFieldStandardValueList<IResourceFieldStandardValue> GetValueList() => this.ValueList;
    }

    public sealed class PrpResourceFieldStandardValueList :
        ResourceFieldStandardValue<PrpResourceFieldDefinition, PrpResourceFieldStandardValueList, PrpResourceFieldStandardValue>.BMCollection
    {
        private PrpResourceFieldStandardValueList()
        {
        }

        /// <summary>
        /// A value list notifies the proposal above its definition, using the same tuple-and-lambda
        /// pattern, before the base handler runs.
        /// </summary>
        protected override void OnChanged(CoreCollectionChangedEventArgs e)
        {
            this.ParentProposal.NotifyResourceInfoMap(
                (this, e),
                (target, args) => target.OnChanged(args.Item1, args.Item2));
            base.OnChanged(e);
        }
    }

    [BMCollectionIsAutoLoadable(false)]
    public sealed class PrpResourceFieldStandardValue :
        ResourceFieldStandardValue<PrpResourceFieldDefinition, PrpResourceFieldStandardValueList, PrpResourceFieldStandardValue>.BMObject
    {
        private PrpResourceFieldStandardValue()
        {
        }

        /// <summary>
        /// Only the proposal's tasks are loaded before HasActiveReferences is checked. A value in
        /// use throws with its text, and the map is notified only once the check passes.
        /// </summary>
        protected override void OnDelete(Transaction transaction)
        {
            this.ParentProposal.Tasks.EnsureIsLoaded();

            if (this.HasActiveReferences())
                throw new ProPricerException(ExceptionMessage.Format(BOExceptionMessage.PrpResourceFieldStandardValue_Used, this.dataBuffer.Value));

            this.ParentProposal.NotifyResourceInfoMap(
                (this, transaction),
                (target, args) => target.OnDeleting(args.Item1, args.Item2));

            base.OnDelete(transaction);
        }
    }
}
