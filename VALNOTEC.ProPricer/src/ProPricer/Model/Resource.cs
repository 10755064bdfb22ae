/*
 * Resource is a library entity with a name, description and type, optional links to an accounting
 * calendar, resource class and work schedule, and default field values addressed by index.
 * UpdateContent and PushContent move content between the ResourceData DTO and the data buffer.
 * Master fields are copied only when the DTO carries the Master flag, while default fields are
 * always handed over together with the DTO's flags. UpdateModificationFlags compares the buffer
 * with the edit context's original and sets the Master and ResourceFields flags separately.
 * Copying exports this resource's content and imports it into the target.
 */
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using static VALNOTEC.ProPricer.Data.Core.ServerCommand;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;
using VALNOTEC.ProPricer.Model.Operations;
using System;

namespace VALNOTEC.ProPricer.Model
{
	/// <summary>
	/// Provides an overview and access to resource library settings.
	/// </summary>
	/// <seealso cref="Library.Resources"/>
	/// <seealso cref="Library.ResourceFieldDefinitions"/>
	[BODescriptorType(typeof( Descriptor ))]
	[BOBaseModelType(typeof( BOBaseModel.Library ))]
	[BMCollectionSupportsPartialContent(false)]
	public sealed partial class Resource
		: UniqueNamedEntity<Library, ResourceLibrary, Resource, ResourceData, ResourceDataBuffer, BOEditContext<ResourceDataBuffer>>.BMObject,
			IBaseResource, ICopyProcessor<Resource, CopyOptions>, IAccessTagTarget, IResourceFieldDefaultValueProvider
	{
		#region Constructors

		private Resource()
		{
		}

		#endregion

		#region Event Handlers

		protected override void OnInitializeNew()
		{
			base.OnInitializeNew();

			BOStandardDataBuffer.InitializeNew(dataBuffer);
			// New resources start as Labor, so DefaultRateType reports Hours until the type is
			// changed.
			dataBuffer.Type = ResourceType.Labor;
		}

		#endregion

		#region Methods

		protected override void UpdateContent(ResourceData source)
		{
			if (source.dataFlags[CoreDataFlags.Master]) {
				BOStandardDataBuffer.UpdateContent(dataBuffer, source);
				dataBuffer.Type = source.Type;
				// Stored ids are resolved to library entities, and a null id leaves the reference
				// null; PushContent turns the references back into ids through SafeGetId.
				dataBuffer.Calendar = source.CalendarId == null ? null : LibraryEntityManager.AccountingCalendar.Resolve(source.CalendarId.Value);
				dataBuffer.ResourceClass = source.ResourceClassId == null ? null : LibraryEntityManager.ResourceClass.Resolve(source.ResourceClassId.Value);
				dataBuffer.WorkSchedule = source.WorkScheduleId == null ? null : LibraryEntityManager.WorkSchedule.Resolve(source.WorkScheduleId.Value);
			}
			// Sits outside the Master check, so default fields are exchanged even when only
			// resource field data is present; the DTO flags are passed through to the buffer.
			dataBuffer.DefaultFields.UpdateContent(source.DefaultFields.Data, source.DataFlags);
			base.UpdateContent(source);
		}
		
		protected override void PushContent(ResourceData target)
		{
			if (target.dataFlags[CoreDataFlags.Master]) {
				BOStandardDataBuffer.PushContent(dataBuffer, target);
				target.Type = dataBuffer.Type;
				target.CalendarId = CoreComponent.SafeGetId(dataBuffer.Calendar);
				target.ResourceClassId = CoreComponent.SafeGetId(dataBuffer.ResourceClass);
				target.WorkScheduleId = CoreComponent.SafeGetId(dataBuffer.WorkSchedule);
			}
			dataBuffer.DefaultFields.PushContent(ref target.DefaultFields.Data, target.DataFlags);
			base.PushContent(target);
		}

		/// <summary>
		/// Linked entities are compared by reference, so switching to a different calendar instance
		/// counts as a change even if its content matches.
		/// </summary>
		private static Boolean MasterDataEquals(ResourceDataBuffer x, ResourceDataBuffer y)
		{
			return BOStandardDataBuffer.Equals(x, y) &&
					x.Type == y.Type &&
					ReferenceEquals(x.Calendar, y.Calendar) &&
					ReferenceEquals(x.ResourceClass, y.ResourceClass) &&
					ReferenceEquals(x.WorkSchedule, y.WorkSchedule);
		}

		private static Boolean DefaultFieldDataEquals(ResourceDataBuffer x, ResourceDataBuffer y)
		{
			return x.DefaultFields.Equals(y.DefaultFields);
		}

		protected override void UpdateModificationFlags()
		{
			// Each flag is set when its own comparison finds a difference from the original. For
			// example, changing only Type sets Master, while ResourceFields depends only on the
			// DefaultFields comparison.
			editContext.SetModificationFlags(CoreDataFlags.Master, !MasterDataEquals(dataBuffer, editContext.OriginalDataBuffer));
			editContext.SetModificationFlags(CoreDataFlags.ResourceFields, !DefaultFieldDataEquals(dataBuffer, editContext.OriginalDataBuffer));
			base.UpdateModificationFlags();
		}

		#endregion

		#region IBOComponent Members

		/// <summary>
		/// One array shared by all resources: Name and Type are required, and Name must be unique.
		/// </summary>
		private static readonly BOValidationRule[] rules = new BOValidationRule[] {
			new BORequiredPropertyRule(NameProperty.GetDescriptor()),
			new BORequiredPropertyRule(TypeProperty.GetDescriptor()),
			new BOUniqueNameRule(NameProperty.GetDescriptor())
		};

		protected override BOValidationRule[] GetValidationRules()
		{
			return rules;
		}

		#endregion

		#region Properties

		public String Name
		{
			get { return NameProperty.GetDescriptor().GetValue(this); }
			set { NameProperty.GetDescriptor().SetValue(this, value); }
		}

		public String Description
		{
			get { return DescriptionProperty.GetDescriptor().GetValue(this); }
			set { DescriptionProperty.GetDescriptor().SetValue(this, value); }
		}

		public ResourceType Type
		{
			get { return TypeProperty.GetDescriptor().GetValue(this); }
			set { TypeProperty.GetDescriptor().SetValue(this, value); }
		}

		public AccountingCalendar Calendar
		{
			get {
				// When the data model does not support accounting calendars, the getter returns
				// null without reading the stored value.
				if (!DataModel.SupportsAccountingCalendar)
					return null;

				return CalendarProperty.GetDescriptor().GetValue(this);
			}
			set { CalendarProperty.GetDescriptor().SetValue(this, value); }
		}

		public ResourceClass ResourceClass
		{
			get { return ResourceClassProperty.GetDescriptor().GetValue(this); }
			set { ResourceClassProperty.GetDescriptor().SetValue(this, value); }
		}

		public WorkSchedule WorkSchedule
		{
			get {
				// The same guard as Calendar, based on work schedule support.
				if (!DataModel.SupportsWorkSchedule)
					return null;

				return WorkScheduleProperty.GetDescriptor().GetValue(this);
			}
			set { WorkScheduleProperty.GetDescriptor().SetValue(this, value); }
		}

		public RateType DefaultRateType
		{
			get {
				// Reads the buffer directly inside a synchronization scope after the accessibility
				// check. For example, Material maps to Cost, Labor maps to Hours, and any type not
				// listed maps to Undefined.
				using (this.OpenSynchronizationScope()) {
					EnsureIsAccessible();

					switch (dataBuffer.Type) {
						case ResourceType.Labor:
							return RateType.Hours;
						case ResourceType.Other:
						case ResourceType.Travel:
						case ResourceType.Material:
						case ResourceType.Subcontractor:
						case ResourceType.Interdivisional:
							return RateType.Cost;
						default:
							return RateType.Undefined;
					}
				}
			}
		}

		public DefaultFieldCollection DefaultFields
		{
			get {
				using (OpenAccessibleScope()) {
					// Makes sure resource field data is loaded before the cached collection is
					// returned.
					EnsureDataIsAvailable(CoreDataFlags.ResourceFields);

					return defaultFields ?? (defaultFields = new DefaultFieldCollection(this));
				}
			}
		}

		public IResourceFieldStandardValue GetDefaultFieldValue(Int32 index)
		{
			// Falls back to the library's field definition default when the resource has no value
			// of its own at that index. For example, a null entry at index 2 yields the library
			// default for index 2.
			return DefaultFields[index] ?? ParentLibrary.ResourceFieldDefinitions.GetDefaultValue(index);
		}

		IResourceFieldStandardValue IResourceFieldDefaultValueProvider.GetDefaultResourceFieldValue(Int32 index)
		{
			return GetDefaultFieldValue(index);
		}

		#endregion

		#region Object cloning

		public void CopyTo(Resource target)
		{
			this.DoCopyTo(target, CopyOptions.Default);
		}

		public void CopyTo(Resource target, CopyOptions options)
		{
			this.DoCopyTo(target, options);
		}

		/// <summary>
		/// Does nothing unless options.Content is set. Otherwise it requires both resources to
		/// share a component context and imports the full exported content with CoreDataFlags.None.
		/// </summary>
		void ICopyProcessor<Resource, CopyOptions>.CopyTo(Resource target, CopyOptions options)
		{
			if (!options.Content)
				return;

			this.EnsureSameComponentContext(target);
			target.ImportContent(ExportContent(), CoreDataFlags.None);
		}

		#endregion

		#region IAccessTagTarget Members

		public AccessTagSet AccessTags {
			get { return CoreGetAccessTags(); }
		}

		public void SetAccessTags(SetBuffer<AccessTag> accessTags)
		{
			CoreSetAccessTags(accessTags);
		}

		#endregion
	}
}
