/*
 * Models a named report layout owned by a RegularReport, holding the standard name and description
 * fields plus a Definition text, all kept in dataBuffer. Content moves between dataBuffer and
 * AdhocReportLayoutData through UpdateContent and PushContent, and edits are detected by comparing
 * dataBuffer with the edit context's original buffer. A layout built by InitializeDefault is
 * flagged IsDefault, which makes it non-editable and non-deletable, skips data loading and reports
 * its Definition as undefined. Outside access to the properties goes through shared descriptor
 * singletons that read and write dataBuffer directly.
 */
using System;
using System.Globalization;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;

namespace VALNOTEC.ProPricer.Model
{
	[BODescriptorType(typeof(Descriptor))]
	[BOBaseModelType(typeof(BOBaseModel.Table))]
	public sealed class AdhocReportLayout : UniqueNamedEntity<RegularReport, AdhocReportLayoutCollection, AdhocReportLayout, AdhocReportLayoutData, AdhocReportLayoutDataBuffer, BOEditContext<AdhocReportLayoutDataBuffer>>.BMObject,
		IStandardObject
	{
		public static readonly string DefaultName = MiscTexts.DefaultAdhocLayoutName;
		/// <summary>
		/// Shared by every instance through GetValidationRules: Name must be present and must pass
		/// the unique-name rule.
		/// </summary>
		private static readonly BOValidationRule[] rules= { new BORequiredPropertyRule(NameProperty.GetDescriptor()), new BOUniqueNameRule(NameProperty.GetDescriptor()) };

		/// <summary>
		/// Grants the full permission set to every layout; editing and deleting are still limited
		/// separately by IsEditableCore and IsDeletableCore.
		/// </summary>
		protected override PermissionSet GetPermissionsCore()
		{ return PermissionSet.Full; }

		protected override void OnInitializeNew()
		{
			base.OnInitializeNew();
			BOStandardDataBuffer.InitializeNew(dataBuffer);
			dataBuffer.Definition = string.Empty;
		}

		/// <summary>
		/// Builds the built-in layout in place rather than loading it: between BeginInitialize and
		/// EndInitialize it marks the object Persistent, sets IsDefault, assigns a fresh id and
		/// fills Name and Description. Definition is left untouched, and DefinitionProperty reports
		/// it as undefined for this layout.
		/// </summary>
		internal void InitializeDefault()
		{
			BeginInitialize();
			SetStateFlags(StateFlags.Persistent, true);
			IsDefault = true;
			id = EntityId.NewId();
			dataBuffer.Name = DefaultName;
			// The description is a format string filled with the owning report's name under the
			// invariant culture, so Parent must already be set when this runs.
			dataBuffer.Description = string.Format(CultureInfo.InvariantCulture, MiscTexts.DefaultAdhocLayoutDescription, Parent.Name);
			EndInitialize();
		}

		/// <summary>
		/// UpdateContent and PushContent mirror each other; a new buffer field has to be copied in
		/// both and compared in DataEquals, or it is not carried between buffer and data object.
		/// </summary>
		protected override void UpdateContent(AdhocReportLayoutData source)
		{
			BOStandardDataBuffer.UpdateContent(dataBuffer, source);
			dataBuffer.Definition = source.Definition;
		}

		protected override void PushContent(AdhocReportLayoutData target)
		{
			BOStandardDataBuffer.PushContent(dataBuffer, target);
			target.Definition = dataBuffer.Definition;
		}

		private static bool DataEquals(AdhocReportLayoutDataBuffer x, AdhocReportLayoutDataBuffer y)
		{
			return BOStandardDataBuffer.Equals(x, y) && x.Definition == y.Definition;
		}

		/// <summary>
		/// Sets the Master flag when the current buffer differs from the original; for example,
		/// changing only Definition from "A" to "B" makes DataEquals false and sets the flag.
		/// </summary>
		protected override void UpdateModificationFlags()
		{ editContext.SetModificationFlags(CoreDataFlags.Master, !DataEquals(dataBuffer, editContext.OriginalDataBuffer)); }

		/// <summary>
		/// The default layout skips the base call, so no data is requested for it; its content is
		/// whatever InitializeDefault put in the buffer.
		/// </summary>
		internal override void EnsureDataIsAvailable(CoreDataFlags dataNeeded)
		{ if (!IsDefault) base.EnsureDataIsAvailable(dataNeeded); }

		protected override bool IsEditableCore()
		{ return !IsDefault; }

		protected override bool IsDeletableCore()
		{ return !IsDefault; }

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

		public string Definition
		{
			get { return DefinitionProperty.GetDescriptor().GetValue(this); }
			set { DefinitionProperty.GetDescriptor().SetValue(this, value); }
		}

		public bool IsDefault
		{ get; private set; }

		#region Properties and property descriptors.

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

		public sealed class NameProperty : BONamePropertyDescriptor<AdhocReportLayout>
		{
			private static readonly NameProperty sharedDescriptor= new NameProperty();
			public static NameProperty GetDescriptor() { return sharedDescriptor; }
			private NameProperty() : base(PropertyIds.Name) { }
			protected override BOPropertyValue<string> CoreGetValue(AdhocReportLayout component) { return component.dataBuffer.Name; }
			protected override void CoreSetValue(AdhocReportLayout component, BOPropertyValue<string> value) { component.dataBuffer.Name= value.Value; }
		}

		public sealed class DescriptionProperty : BODescriptionPropertyDescriptor<AdhocReportLayout>
		{
			private static readonly DescriptionProperty sharedDescriptor= new DescriptionProperty();
			public static DescriptionProperty GetDescriptor() { return sharedDescriptor; }
			private DescriptionProperty() { }
			protected override BOPropertyValue<string> CoreGetValue(AdhocReportLayout component) { return component.dataBuffer.Description; }
			protected override void CoreSetValue(AdhocReportLayout component, BOPropertyValue<string> value) { component.dataBuffer.Description= value.Value; }
		}

		public sealed class DefinitionProperty : BOPlainTextPropertyDescriptor<AdhocReportLayout>
		{
			private static readonly DefinitionProperty sharedDescriptor= new DefinitionProperty();
			public static DefinitionProperty GetDescriptor() { return sharedDescriptor; }
			private DefinitionProperty() : base(PropertyIds.Definition) { }
			/// <summary>
			/// Undefinedness is decided per object: the context-level answer is a dynamic false,
			/// and the object-level override returns true only for the default layout.
			/// </summary>
			protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context) { return BOPropertyAttribute.Dynamic(false); }
			protected override bool CoreIsUndefined(AdhocReportLayout component) { return component.IsDefault; }
			protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context) { return true; }
			protected override BOPropertyValue<string> CoreGetValue(AdhocReportLayout component) { return component.dataBuffer.Definition; }
			protected override void CoreSetValue(AdhocReportLayout component, BOPropertyValue<string> value) { component.dataBuffer.Definition= value.Value; }
			/// <summary>
			/// Caps Definition at 2,097,152 characters.
			/// </summary>
			protected override int CoreGetMaxLength(IComponentContext context) { return 2097152; }
		}

		#endregion Properties and property descriptors.
	}
}
