/*
 * Supplies the metadata behind LaborCategory: a descriptor that maps each property id to its
 * property descriptor, the validation rules, and one shared descriptor object per property. Each
 * descriptor reads and writes a field of the category's dataBuffer, and the public properties of
 * LaborCategory call these descriptors. The rules require a name and require it to be unique. The
 * work schedule descriptor reports itself as undefined when the data model does not support work
 * schedules, matching the null returned by LaborCategory.WorkSchedule in that case.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;

using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;

namespace VALNOTEC.ProPricer.Model {
	public sealed partial class LaborCategory {
		/// <summary>
		/// Maps the six category property ids to their shared descriptors; any other id is left to
		/// the base descriptor.
		/// </summary>
		private sealed class Descriptor : BODescriptor {
			public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId) {
				if (propertyId == PropertyIds.Name) return Properties.NameProperty.GetDescriptor();
				if (propertyId == PropertyIds.Description) return Properties.DescriptionProperty.GetDescriptor();
				if (propertyId == PropertyIds.Comments) return Properties.CommentsProperty.GetDescriptor();

				if (propertyId == PropertyIds.WorkSchedule) return Properties.WorkScheduleProperty.GetDescriptor();
				if (propertyId == PropertyIds.ResourceClass) return Properties.ResourceClassProperty.GetDescriptor();
				if (propertyId == PropertyIds.EffectiveDate) return Properties.EffectiveDateProperty.GetDescriptor();

				return base.GetPropertyDescriptor(propertyId);
			}
		}

		/// <summary>
		/// Abstract with an internal constructor, so it cannot be created and serves only as a
		/// holder for the static rule array.
		/// </summary>
		public abstract class Rules {
			internal Rules() {}

			/// <summary>
			/// Returns the same static array on every call, so every LaborCategory shares it and
			/// callers must not change its items.
			/// </summary>
			internal static BOValidationRule[] GetRules() {
				return rules;
			}

			/// <summary>
			/// The required-name rule comes before the unique-name rule, both built on the shared
			/// Name descriptor.
			/// </summary>
			private static readonly BOValidationRule[] rules = {
				new BORequiredPropertyRule(Properties.NameProperty.GetDescriptor()),
				new BOUniqueNameRule(Properties.NameProperty.GetDescriptor())
			};
		}

		/// <summary>
		/// Hides BusinessObject.Properties with new so that the LaborCategory versions are found
		/// first; the protected constructor keeps it from being instantiated.
		/// </summary>
		public new abstract class Properties : BusinessObject.Properties {
			protected Properties() {}

			#region NameProperty

			/// <summary>
			/// A single instance exists, held in the static field and reached through
			/// GetDescriptor; the private constructor blocks any other.
			/// </summary>
			public sealed class NameProperty : BONamePropertyDescriptor<LaborCategory> {
				public static NameProperty GetDescriptor() { return sharedDescriptor; }
				private NameProperty() {}

				protected override BOPropertyValue<string> CoreGetValue(LaborCategory component) { return component.dataBuffer.Name; }
				protected override void CoreSetValue(LaborCategory component, BOPropertyValue<string> value) { component.dataBuffer.Name = value.Value; }

				private static readonly NameProperty sharedDescriptor = new NameProperty();
			}
			#endregion

			#region DescriptionProperty

			public sealed class DescriptionProperty : BODescriptionPropertyDescriptor<LaborCategory> {
				public static DescriptionProperty GetDescriptor() { return sharedDescriptor; }
				private DescriptionProperty() {}

				protected override BOPropertyValue<string> CoreGetValue(LaborCategory component) { return component.dataBuffer.Description; }
				protected override void CoreSetValue(LaborCategory component, BOPropertyValue<string> value) { component.dataBuffer.Description = value.Value; }

				private static readonly DescriptionProperty sharedDescriptor = new DescriptionProperty();
			}
			#endregion

			#region CommentsProperty

			public sealed class CommentsProperty : BOCommentsPropertyDescriptor<LaborCategory> {
				public static CommentsProperty GetDescriptor() { return sharedDescriptor; }
				private CommentsProperty() {}

				protected override BOPropertyValue<string> CoreGetValue(LaborCategory component) { return component.dataBuffer.Comments; }
				protected override void CoreSetValue(LaborCategory component, BOPropertyValue<string> value) { component.dataBuffer.Comments = value.Value; }

				private static readonly CommentsProperty sharedDescriptor = new CommentsProperty();
			}
			#endregion

			#region WorkScheduleProperty

			/// <summary>
			/// A reference descriptor registered under PropertyIds.WorkSchedule; the same
			/// single-instance pattern as NameProperty applies.
			/// </summary>
			public sealed class WorkScheduleProperty : BOReferencePropertyDescriptor<LaborCategory, WorkSchedule> {
				public static WorkScheduleProperty GetDescriptor() { return sharedDescriptor; }
				private WorkScheduleProperty() : base(PropertyIds.WorkSchedule) {}

				/// <summary>
				/// Marks the property undefined whenever DataModel.SupportsWorkSchedule is false,
				/// for any context.
				/// </summary>
				protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context) {
					return !DataModel.SupportsWorkSchedule;
				}

				protected override BOPropertyValue<WorkSchedule> CoreGetValue(LaborCategory component) { return component.dataBuffer.WorkSchedule; }
				protected override void CoreSetValue(LaborCategory component, BOPropertyValue<WorkSchedule> value) { component.dataBuffer.WorkSchedule = value.Value; }

				private static readonly WorkScheduleProperty sharedDescriptor = new WorkScheduleProperty();
			}
			#endregion

			#region ResourceClassProperty

			/// <summary>
			/// Registered under PropertyIds.ResourceClass and stores the reference itself in the
			/// buffer, not an id.
			/// </summary>
			public sealed class ResourceClassProperty : BOReferencePropertyDescriptor<LaborCategory, ResourceClass> {
				public static ResourceClassProperty GetDescriptor() { return sharedDescriptor; }
				private ResourceClassProperty() : base(PropertyIds.ResourceClass) {}

				protected override BOPropertyValue<ResourceClass> CoreGetValue(LaborCategory component) { return component.dataBuffer.ResourceClass; }
				protected override void CoreSetValue(LaborCategory component, BOPropertyValue<ResourceClass> value) { component.dataBuffer.ResourceClass = value.Value; }

				private static readonly ResourceClassProperty sharedDescriptor = new ResourceClassProperty();
			}
			#endregion

			#region EffectiveDateProperty

			/// <summary>
			/// The buffer holds a nullable TimeFrame; reads wrap it with
			/// BOPropertyValue.ToPropertyValue and writes unwrap it with
			/// BOPropertyValue.ToNullable.
			/// </summary>
			public class EffectiveDateProperty : BOEffectiveDatePropertyDescriptor<LaborCategory> {
				public static EffectiveDateProperty GetDescriptor() { return sharedDescriptor; }
				private EffectiveDateProperty() : base(null) {}

				protected override BOPropertyValue<TimeFrame> CoreGetValue(LaborCategory component) { return BOPropertyValue.ToPropertyValue(component.dataBuffer.EffectiveDate); }
				protected override void CoreSetValue(LaborCategory component, BOPropertyValue<TimeFrame> value) { component.dataBuffer.EffectiveDate = BOPropertyValue.ToNullable(value); }

				private static readonly EffectiveDateProperty sharedDescriptor = new EffectiveDateProperty();
			}
			#endregion
		}
	}
}
