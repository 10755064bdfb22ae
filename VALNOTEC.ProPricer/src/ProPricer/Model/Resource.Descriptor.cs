/*
 * Maps each Resource property id to a shared, singleton descriptor that reads and writes one field
 * of the resource's dataBuffer. Descriptor.GetPropertyDescriptor resolves an id in a fixed order:
 * the named properties first, then default fields, then the base descriptor. The Type descriptor
 * adds a rule: while the stored type is Labor, a persistent resource may only change type after a
 * synchronous server usage query reports no blocking usages. Work schedule support depends on a
 * global data-model flag, and DataFlags names the data areas a resource loads and saves.
 */
using System;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;
using static VALNOTEC.ProPricer.Data.Core.ServerCommand;
using VALNOTEC.ProPricer.Model.General.Rules;
using VALNOTEC.ProPricer.Model.Operations;
using System.Diagnostics.CodeAnalysis;

namespace VALNOTEC.ProPricer.Model
{
	public sealed partial class Resource
	{
		/// <summary>
		/// Resolves property ids for Resource; each named property returns the same shared
		/// descriptor instance on every call.
		/// </summary>
		private sealed class Descriptor : BODescriptor
		{
			#region Methods

			/// <summary>
			/// Each check is an equality test against one fixed id, so the order among the named
			/// properties does not change the result.
			/// </summary>
			public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
			{
				if (propertyId == PropertyIds.Name)
					return NameProperty.GetDescriptor();

				if (propertyId == PropertyIds.Description)
					return DescriptionProperty.GetDescriptor();

				if (propertyId == PropertyIds.Type)
					return TypeProperty.GetDescriptor();

				if (propertyId == PropertyIds.Calendar)
					return CalendarProperty.GetDescriptor();

				if (propertyId == PropertyIds.ResourceClass)
					return ResourceClassProperty.GetDescriptor();

				if (propertyId == PropertyIds.WorkSchedule)
					return WorkScheduleProperty.GetDescriptor();

				// Checked after the fixed properties, since default-field ids can carry an index
				// and are not matched by equality.
				if (DefaultFieldProperty.TryGetDescriptor(propertyId, out IBOPropertyDescriptor value))
					return value;

				// Ids that match no named property and no default field are left to the base
				// descriptor.
				return base.GetPropertyDescriptor(propertyId);
			}

			#endregion
		}

		public sealed class NameProperty : BONamePropertyDescriptor<Resource>
		{
			#region Descriptor management

			/// <summary>
			/// Built once when the type is initialized; the private constructor means this is the
			/// only instance.
			/// </summary>
			private static readonly NameProperty sharedDescriptor = new NameProperty();

			public static NameProperty GetDescriptor()
			{
				return sharedDescriptor;
			}
			private NameProperty()
			{
			}

			#endregion

			#region Inherited members

			/// <summary>
			/// The getter and setter touch only the resource's dataBuffer, and the setter stores
			/// the unwrapped Value.
			/// </summary>
			protected override BOPropertyValue<String> CoreGetValue(Resource component)
			{
				return component.dataBuffer.Name;
			}

			protected override void CoreSetValue(Resource component, BOPropertyValue<String> value)
			{
				component.dataBuffer.Name = value.Value;
			}

			#endregion
		}

		public sealed class DescriptionProperty : BODescriptionPropertyDescriptor<Resource>
		{
			#region Descriptor management

			private static readonly DescriptionProperty sharedDescriptor = new DescriptionProperty();

			public static DescriptionProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private DescriptionProperty()
			{
			}
			#endregion

			#region Inherited members

			protected override BOPropertyValue<String> CoreGetValue(Resource component)
			{
				return component.dataBuffer.Description;
			}

			protected override void CoreSetValue(Resource component, BOPropertyValue<String> value)
			{
				component.dataBuffer.Description = value.Value;
			}

			#endregion
		}

		public sealed class TypeProperty : BOEnumPropertyDescriptor<Resource, ResourceType>
		{
			#region Descriptor management

			private static readonly TypeProperty sharedDescriptor = new TypeProperty();

			public static TypeProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			/// <summary>
			/// Passes its id to the base constructor, unlike Name and Description, which call no
			/// base constructor explicitly.
			/// </summary>
			private TypeProperty()
				: base(PropertyIds.Type)
			{
			}

			#endregion

			#region Inherited members

			/// <summary>
			/// The context is ignored; every resource gets the same shared description text.
			/// </summary>
			protected override BOPropertyAttribute<String> CoreGetDescription(IComponentContext context)
			{
				return BOPropertyDescription.Type.Value;
			}

			protected override BOPropertyValue<ResourceType> CoreGetValue(Resource component)
			{
				return component.dataBuffer.Type;
			}

			/// <summary>
			/// The check runs only while the stored type is still Labor, so moving between
			/// non-labor types needs no server query.
			/// </summary>
			protected override void EnsureValidValue(Resource component, BOPropertyValue<ResourceType> value)
			{
				// Base validation runs first, so a value it rejects throws before any server query
				// is made.
				base.EnsureValidValue(component, value);

				// Only the stored type is tested, not the new value, so assigning Labor to a
				// persistent Labor resource also runs the usage query.
				if (component.dataBuffer.Type == ResourceType.Labor) {
					EnsureCanSwitchToNonLabor(component);
				}
			}

			protected override void CoreSetValue(Resource component, BOPropertyValue<ResourceType> value)
			{
				component.dataBuffer.Type = value.Value;
			}

			#endregion

			#region CanSwitchToNonLabor

			/// <summary>
			/// Server query asking whether this resource has usages that block leaving the labor
			/// type.
			/// </summary>
			private sealed class CanSetNonLaborTypeUsageInfo : ServerObjectUsageInfo
			{
				#region Constructors

				/// <summary>
				/// Passes the resource as the target together with a null second argument.
				/// </summary>
				public CanSetNonLaborTypeUsageInfo(Resource target)
					: base(target, null)
				{
					// Loaded in the constructor, so creating the object already does the server
					// round trip.
					LoadSynchronized();
				}

				#endregion

				#region Inherited message processing

				internal override ObjectUsageFunction GetCommand()
				{
					// The command is built from the target's Id, and both callers construct this
					// query only for persistent resources.
					return new Resource_CanSetNonLaborTypeUsageInfo(Target.Id);
				}

				#endregion
			}

			/// <summary>
			/// Nothing is cached; every call creates a new query object and so makes a new server
			/// round trip.
			/// </summary>
			private static ObjectUsageInfo GetCanSwitchToNonLaborInfo(Resource target)
			{
				return new CanSetNonLaborTypeUsageInfo(target);
			}

			/// <summary>
			/// A resource that is not yet persistent can always switch, with no server call.
			/// </summary>
			internal static Boolean CanSwitchToNonLabor(Resource target)
			{
				// Short-circuits: for a resource that is not persistent, the left operand is true
				// and the usage query is never built.
				return !target.IsPersistent() || !ObjectUsageInfo.AnyUsage(GetCanSwitchToNonLaborInfo(target));
			}

			/// <summary>
			/// Unlike CanSwitchToNonLabor, this reports a blocking usage by throwing rather than
			/// returning false.
			/// </summary>
			internal static void EnsureCanSwitchToNonLabor(Resource target)
			{
				// Throws through EnsureNoUsage when usages exist; unsaved resources skip the
				// check.
				if (target.IsPersistent()) {
					ObjectUsageInfo.EnsureNoUsage(GetCanSwitchToNonLaborInfo(target));
				}
			}

			#endregion
		}

		public sealed class CalendarProperty : BOCalendarPropertyDescriptor<Resource>
		{
			#region Descriptor management

			private static readonly CalendarProperty sharedDescriptor = new CalendarProperty();

			public static CalendarProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			/// <summary>
			/// Passes null to the base constructor, whereas ResourceClass and WorkSchedule pass
			/// their property ids.
			/// </summary>
			private CalendarProperty()
				: base(null)
			{
			}

			#endregion

			#region Inherited members

			protected override BOPropertyValue<AccountingCalendar> CoreGetValue(Resource component)
			{
				return component.dataBuffer.Calendar;
			}

			protected override void CoreSetValue(Resource component, BOPropertyValue<AccountingCalendar> value)
			{
				component.dataBuffer.Calendar = value.Value;
			}

			#endregion
		}

		public sealed class ResourceClassProperty : BOReferencePropertyDescriptor<Resource, ResourceClass>
		{
			#region Descriptor management

			private static readonly ResourceClassProperty sharedDescriptor = new ResourceClassProperty();

			public static ResourceClassProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private ResourceClassProperty()
				: base(PropertyIds.ResourceClass)
			{
			}

			#endregion

			#region Inherited members

			protected override BOPropertyValue<ResourceClass> CoreGetValue(Resource component)
			{
				return component.dataBuffer.ResourceClass;
			}

			protected override void CoreSetValue(Resource component, BOPropertyValue<ResourceClass> value)
			{
				component.dataBuffer.ResourceClass = value.Value;
			}

			#endregion
		}

		public sealed class WorkScheduleProperty : BOReferencePropertyDescriptor<Resource, WorkSchedule>
		{
			#region Descriptor management

			private static readonly WorkScheduleProperty sharedDescriptor = new WorkScheduleProperty();

			public static WorkScheduleProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private WorkScheduleProperty()
				: base(PropertyIds.WorkSchedule)
			{
			}

			#endregion

			#region Inherited members

			/// <summary>
			/// The context is ignored, so every resource reports the same undefined state under one
			/// data model.
			/// </summary>
			protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
			{
				// The property counts as undefined whenever the data model lacks work-schedule
				// support.
				return !DataModel.SupportsWorkSchedule;
			}

			protected override BOPropertyValue<WorkSchedule> CoreGetValue(Resource component)
			{
				return component.dataBuffer.WorkSchedule;
			}

			protected override void CoreSetValue(Resource component, BOPropertyValue<WorkSchedule> value)
			{
				component.dataBuffer.WorkSchedule = value.Value;
			}

			#endregion
		}


		#region Changed flags

		/// <summary>
		/// Resources add default fields to the master and access-tag content tracked by the base
		/// entity.
		/// </summary>
		internal new sealed class DataFlags : BusinessEntity.DataFlags
		{
			/// <summary>
			/// Default fields are tracked under the ResourceFields data area.
			/// </summary>
			internal const CoreDataFlags DefaultFields = CoreDataFlags.ResourceFields;
			internal new const CoreDataFlags AccessTags = CoreDataFlags.AccessTags;

			/// <summary>
			/// Everything a resource can load or save; a new data area must be added here too.
			/// </summary>
			internal new const CoreDataFlags All = CoreDataFlags.Master |
					CoreDataFlags.ResourceFields |
					CoreDataFlags.AccessTags;

			/// <summary>
			/// Private, so the class only groups constants and is never instantiated.
			/// </summary>
			private DataFlags()
			{
			}
		}

		#endregion
	}
}
