/*
 * Holds a library's resource field definitions, each with a list of standard values, and forwards
 * changes to the library's open resource info maps. The definition collection and each value list
 * pass collection changes on through NotifyOpenResourceInfoMaps before the base OnChanged runs,
 * and deletions of a definition or a value are reported through OnDeleting before the base
 * deletion. Definitions extend the unique-key rule so a name also clashes with proposal-level
 * resource fields.
 */
using System.Diagnostics;

using DataCore = VALNOTEC.ProPricer.Data.Core;

using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;

namespace VALNOTEC.ProPricer.Model
{
	/// <summary>
	/// Also serves as the default-value provider, answering by position in the collection.
	/// </summary>
	public sealed class ResourceFieldDefinitionCollection : ResourceFieldDefinition<Library, ResourceFieldDefinitionCollection, ResourceFieldDefinition>.BMCollection, IResourceFieldDefaultValueProvider
	{
	    ResourceFieldDefinitionCollection() { }
	    internal new ResourceFieldDefinitionManager Manager
	    {
	        get { return (ResourceFieldDefinitionManager)base.Manager; }
	    }

	    /// <summary>
	    /// Value ids are resolved through the Value sub-manager of this collection's manager.
	    /// </summary>
	    protected override IResourceFieldStandardValue ResolveValue(EntityId id)
		{
			return Manager.Value.Resolve(id); 
		}

		protected override DataCore.CoreDataFlags DataFlag
		{
			get { return DataCore.CoreDataFlags.ResourceFields; }
		}

		public IResourceFieldStandardValue GetDefaultValue(int index)
		{
			return this[index].DefaultValue;
		}

		IResourceFieldStandardValue IResourceFieldDefaultValueProvider.GetDefaultResourceFieldValue(int index)
		{
			return GetDefaultValue(index);
		}

		protected override void OnChanged(CoreCollectionChangedEventArgs e)
		{
		    // The collection and the event args are bundled in an anonymous object and handed to
		    // each open map's OnChanged.
		    Parent.NotifyOpenResourceInfoMaps(new {coll = this, e = e }, (target, args) => target.OnChanged(args.coll, args.e));
			base.OnChanged(e);
		}
	}

	public sealed class ResourceFieldDefinition : ResourceFieldDefinition<Library, ResourceFieldDefinitionCollection, ResourceFieldDefinition>.BMObject
	{
		internal ResourceFieldStandardValueList valueList;

	    ResourceFieldDefinition() {}

	    internal new ResourceFieldDefinitionManager 
            SubEntityManager
	    {
	        get { return parentCollection.Manager; }
	    }

        /// <summary>
        /// Fails at once if the base unique-key check fails. For a global library the name must not
        /// exist as a proposal resource field in the data manager; otherwise it must not match a
        /// definition of the parent's proposal. A clash sets the error info through the rule and
        /// returns false.
        /// </summary>
        internal override bool ValidateUniqueKeyRule(BOUniqueKeyRule sender, ref BOValidationRuleError errorInfo)
		{
			if(base.ValidateUniqueKeyRule(sender, ref errorInfo) == false)
			{
				return false;
			}

			if(Parent.IsGlobal)
			{
				if(DataManager.ProposalResourceFieldExists(this.Name) == false)
				{
					return true;
				}
			}
			else
			{
				if (Parent.ParentProposal.ResourceFieldDefinitions.Find(this.Name) == null)
				{
					return true;
				}
			}
			
			sender.SetErrorInfo(this, ref errorInfo);
			return false;
		}

		protected override void OnDelete(Transaction transaction)
		{
		    // Open maps hear of the deletion, with its transaction, before the base deletion runs.
		    Parent.NotifyOpenResourceInfoMaps(new { rfd = this, transaction = transaction }, (target, args) => target.OnDeleting(args.rfd, args.transaction));
			base.OnDelete(transaction);
		}

		protected override bool AnyTextPatterns()
		{
			// True when an active text pattern exists or the data manager reports
			// regular-expression usage for this field's id.
			return AnyActiveTextPatterns() 
				|| DataManager.ResourceField_HasRegExUsage(id);
		}

        #region Properties
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public ResourceFieldStandardValueList ValueList
		{
			// Resolved through the manager on every access; GetValueList returns the same list.
			get { return SubEntityManager.Value.ResolveCollection(this); }
		}

		[DebuggerStepThrough]
		protected override IResourceFieldStandardValueList<IResourceFieldStandardValue> GetValueList()
		{
		    return this.ValueList;
		}

		#endregion // Properties
	}


    public sealed class ResourceFieldStandardValueList : ResourceFieldStandardValue<ResourceFieldDefinition, ResourceFieldStandardValueList, ResourceFieldStandardValue>.BMCollection
	{
	    ResourceFieldStandardValueList() { }

		protected override void OnChanged(CoreCollectionChangedEventArgs e)
		{
		    // Parent.Parent is the library that owns the definition, so value-list changes reach
		    // the same maps as definition changes.
		    Parent.Parent.NotifyOpenResourceInfoMaps(new { coll = this, e = e }, (target, args) => target.OnChanged(args.coll, args.e));
			base.OnChanged(e);
		}
	}

    public sealed class ResourceFieldStandardValue : ResourceFieldStandardValue<ResourceFieldDefinition, ResourceFieldStandardValueList, ResourceFieldStandardValue>.BMObject
	{
	    ResourceFieldStandardValue() {}

		protected override void OnDelete(Transaction transaction)
		{
		    // As with definitions, the maps are told of a value's deletion before the base
		    // deletion runs.
		    Parent.Parent.NotifyOpenResourceInfoMaps(new { rfd = this, transaction = transaction }, (target, args) => target.OnDeleting(args.rfd, args.transaction));
			base.OnDelete(transaction);
		}
	}
}
