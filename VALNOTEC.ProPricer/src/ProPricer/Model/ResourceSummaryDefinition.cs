/*
 * Models resource summary definitions kept in a Workspace, either user-defined ones stored with a
 * Definition text or system ones tied to a SystemResourceSummary. Type is derived, not stored: it
 * is System exactly when Source is set, and Source is filled only in OnInitialize when the
 * incoming content says System. The editing paths check Type, so system items are not editable or
 * deletable, never report master changes and skip data loading. Master fields move between
 * dataBuffer and ResourceSummaryDefinitionData only when the data object's Master flag is set,
 * while other flags are left to the base class.
 */
using System;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;
using VALNOTEC.ProPricer.Model.Operations;

namespace VALNOTEC.ProPricer.Model
{
	public sealed class ResourceSummaryDefinitionCollection : UniqueNamedEntity<Workspace, ResourceSummaryDefinitionCollection, ResourceSummaryDefinition, ResourceSummaryDefinitionData, ResourceSummaryDefinitionDataBuffer, BOEditContext<ResourceSummaryDefinitionDataBuffer>>.BMCollection
	{
		private ResourceSummaryDefinitionCollection() { }
		/// <summary>
		/// Returns false, so the collection's loaded content is not unloaded.
		/// </summary>
		internal override bool CanUnloadContent() { return false; }
	}

	[BODescriptorType(typeof(Descriptor))]
	[BOBaseModelType(typeof(BOBaseModel.Library))]
	[BMCollectionSupportsPartialContent(false)]
	public sealed class ResourceSummaryDefinition : UniqueNamedEntity<Workspace, ResourceSummaryDefinitionCollection, ResourceSummaryDefinition, ResourceSummaryDefinitionData, ResourceSummaryDefinitionDataBuffer, BOEditContext<ResourceSummaryDefinitionDataBuffer>>.BMObject,
		IStandardObject, ICopyProcessor<ResourceSummaryDefinition, CopyOptions>, ICopyable<ResourceSummaryDefinition>, IAccessTagTarget, IAccessTagNode
	{
		private static readonly BOValidationRule[] rules= { new BORequiredPropertyRule(NameProperty.GetDescriptor()), new BOUniqueNameRule(NameProperty.GetDescriptor()) };

		private ResourceSummaryDefinition() { }

		protected override void OnInitializeNew()
		{
			base.OnInitializeNew();
			BOStandardDataBuffer.InitializeNew(dataBuffer);
			dataBuffer.Definition= String.Empty;
		}

		/// <summary>
		/// For a system item, the name and description are taken from the SystemResourceSummary
		/// with this id and written into content before base.OnInitialize runs, so it sees the
		/// system values; user items pass through unchanged.
		/// </summary>
		protected override void OnInitialize(ResourceSummaryDefinitionData content)
		{
			if (content.Type == SourceType.System)
			{
				// Source must be assigned here because Type reads it; from this point Type reports
				// System for this object.
				SystemResourceSummary source= this.Source= SystemResourceSummary.Items.Find(id).Value();
				content.Name= source.Name;
				content.Description= source.Description;
			}
			base.OnInitialize(content);
		}

		protected override void UpdateContent(ResourceSummaryDefinitionData source)
		{
			base.UpdateContent(source);
			// Master fields are copied only when the incoming data carries the Master flag, so
			// data loaded for other flags leaves Name, Description and Definition as they were.
			if (source.dataFlags[CoreDataFlags.Master])
			{
				BOStandardDataBuffer.UpdateContent(dataBuffer, source);
				dataBuffer.Definition= source.Definition;
			}
		}

		protected override void PushContent(ResourceSummaryDefinitionData target)
		{
			base.PushContent(target);
			if (target.dataFlags[CoreDataFlags.Master])
			{
				// Type is derived from Source and is written out alongside the master fields.
				target.Type= Type;
				BOStandardDataBuffer.PushContent(dataBuffer, target);
				target.Definition= dataBuffer.Definition;
			}
		}

		private static bool MasterDataEquals(ResourceSummaryDefinitionDataBuffer x, ResourceSummaryDefinitionDataBuffer y)
		{
			return BOStandardDataBuffer.Equals(x, y) && x.Definition == y.Definition;
		}

		/// <summary>
		/// A system item never gets the Master modification flag, even if its buffer differs from
		/// the original; a user item gets it when any standard field or Definition differs.
		/// </summary>
		protected override void UpdateModificationFlags()
		{
			base.UpdateModificationFlags();
			editContext.SetModificationFlags(CoreDataFlags.Master, Type != SourceType.System &&
				!MasterDataEquals(dataBuffer, editContext.OriginalDataBuffer));
		}

		/// <summary>
		/// System items skip the base call, so no data is requested for them; their name and
		/// description come from OnInitialize.
		/// </summary>
		internal override void EnsureDataIsAvailable(CoreDataFlags dataNeeded)
		{ if (Type != SourceType.System) base.EnsureDataIsAvailable(dataNeeded); }

		protected override bool IsEditableCore()
		{ return Type != SourceType.System; }

		protected override bool IsDeletableCore()
		{ return Type != SourceType.System; }

		protected override BOValidationRule[] GetValidationRules()
		{ return rules; }

		public string Name
		{
			get { return NameProperty.GetDescriptor().GetValue(this); }
			set { NameProperty.GetDescriptor().SetValue(this, value); }
		}

		public string Description
		{
			get { return DescriptionProperty.GetDescriptor().GetValue(this); }
			set { DescriptionProperty.GetDescriptor().SetValue(this, value); }
		}

		public SourceType Type
		{ get { return Source == null ? SourceType.User : SourceType.System; } }

		public string Definition
		{
			get { return DefinitionProperty.GetDescriptor().GetValue(this); }
			set { DefinitionProperty.GetDescriptor().SetValue(this, value); }
		}

		public SystemResourceSummary Source
		{ get; private set; }

		#region Copy support.

		public void CopyTo(ResourceSummaryDefinition target, CopyOptions options)
		{ this.DoCopyTo<ResourceSummaryDefinition, CopyOptions>(target, options); }

		public void CopyTo(ResourceSummaryDefinition target)
		{ this.DoCopyTo<ResourceSummaryDefinition, CopyOptions>(target, CopyOptions.Default); }

		/// <summary>
		/// Does nothing when options.Content is false; otherwise the target must share this
		/// object's component context and receives this object's exported content through
		/// ImportContent with CoreDataFlags.None.
		/// </summary>
		void ICopyProcessor<ResourceSummaryDefinition, CopyOptions>.CopyTo(ResourceSummaryDefinition target, CopyOptions options)
		{
			if (!options.Content) return;
			this.EnsureSameComponentContext<ResourceSummaryDefinition>(target);
			target.ImportContent(ExportContent(), CoreDataFlags.None);
		}

		#endregion Copy support.

		#region Access Tags

		/// <summary>
		/// All hides the base constant and combines Master with AccessTags.
		/// </summary>
		internal sealed class DataFlags : Model.General.BusinessEntity.DataFlags
		{
			internal const CoreDataFlags AccessTags= CoreDataFlags.AccessTags;
			internal new const CoreDataFlags All= CoreDataFlags.Master | CoreDataFlags.AccessTags;
			private DataFlags() { }
		}

		public AccessTagSet AccessTags
		{
			get { return CoreGetAccessTags(); }
		}

		public void SetAccessTags(SetBuffer<AccessTag> accessTags)
		{
			CoreSetAccessTags(accessTags);
		}

		#endregion Access Tags

		#region Properties and property descriptors.

		/// <summary>
		/// Maps property ids to this class's shared descriptors; any other id falls through to the
		/// base descriptor.
		/// </summary>
		private sealed class Descriptor : BODescriptor
		{
			public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
			{
				if (propertyId == PropertyIds.Name) return NameProperty.GetDescriptor();
				if (propertyId == PropertyIds.Description) return DescriptionProperty.GetDescriptor();
				if (propertyId == PropertyIds.Definition) return DefinitionProperty.GetDescriptor();
				return base.GetPropertyDescriptor(propertyId);
			}
		}

		public sealed class NameProperty : BONamePropertyDescriptor<ResourceSummaryDefinition>
		{
			private static readonly NameProperty sharedDescriptor= new NameProperty();
			public static NameProperty GetDescriptor() { return sharedDescriptor; }
			private NameProperty() : base(PropertyIds.Name) { }
			protected override BOPropertyValue<string> CoreGetValue(ResourceSummaryDefinition component) { return component.dataBuffer.Name; }
			protected override void CoreSetValue(ResourceSummaryDefinition component, BOPropertyValue<string> value) { component.dataBuffer.Name= value.Value; }
		}

		public sealed class DescriptionProperty : BODescriptionPropertyDescriptor<ResourceSummaryDefinition>
		{
			private static readonly DescriptionProperty sharedDescriptor= new DescriptionProperty();
			public static DescriptionProperty GetDescriptor() { return sharedDescriptor; }
			private DescriptionProperty() { }
			/// <summary>
			/// Caps Description at 255 characters.
			/// </summary>
			protected override int CoreGetMaxLength(IComponentContext context) { return 255; }
			protected override BOPropertyValue<string> CoreGetValue(ResourceSummaryDefinition component) { return component.dataBuffer.Description; }
			protected override void CoreSetValue(ResourceSummaryDefinition component, BOPropertyValue<string> value) { component.dataBuffer.Description= value.Value; }
		}

		public sealed class DefinitionProperty : BOPlainTextPropertyDescriptor<ResourceSummaryDefinition>
		{
			private static readonly DefinitionProperty sharedDescriptor= new DefinitionProperty();
			public static DefinitionProperty GetDescriptor() { return sharedDescriptor; }
			private DefinitionProperty() : base(PropertyIds.Definition) { }
			/// <summary>
			/// Definition is required and capped at 2,097,152 characters.
			/// </summary>
			protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context) { return true; }
			protected override int CoreGetMaxLength(IComponentContext context) { return 2097152; }
			protected override BOPropertyValue<string> CoreGetValue(ResourceSummaryDefinition component) { return component.dataBuffer.Definition; }
			protected override void CoreSetValue(ResourceSummaryDefinition component, BOPropertyValue<string> value) { component.dataBuffer.Definition= value.Value; }
		}

		#endregion Properties and property descriptors.
	}
}
