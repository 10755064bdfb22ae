/*
 * Wraps one notification entry of a workflow step as an editable child business object whose state
 * is a role and an address bar type held in a data buffer. UpdateContent fills the buffer from a
 * stored record, and PushContent writes it back, saving the role by its Id. The public properties
 * do not touch the buffer themselves; they go through shared property descriptors, which the
 * nested Descriptor hands out by property id, and those descriptors read and write the buffer. The
 * Role must be present and passes a unique-key rule as well.
 */
namespace VALNOTEC.ProPricer.Model
{
    using VALNOTEC.ProPricer.Data;
    using VALNOTEC.ProPricer.Data.Core.DTO;
    using VALNOTEC.ProPricer.Model.Core;
    using VALNOTEC.ProPricer.Model.Core.DataBuffers;
    using VALNOTEC.ProPricer.Model.Core.EditContexts;
    using VALNOTEC.ProPricer.Model.Core.EntityModels;
    using VALNOTEC.ProPricer.Model.General;
    using VALNOTEC.ProPricer.Model.General.Rules;

    [BODescriptorType(typeof(WorkflowStepNotification.Descriptor))]
    public sealed class WorkflowStepNotification :
        ChildEntity<WorkflowStep, WorkflowStepNotificationCollection, WorkflowStepNotification,
            WorkflowStepData.Notification, WorkflowStepDataBuffer.Notification,
            BOSpreadEditContext<WorkflowStepDataBuffer.Notification>>.BMObject
    {
        private WorkflowStepNotification()
        {
        }

        protected override void UpdateContent(WorkflowStepData.Notification source)
        {
            // The stored role id is read through RoleId.Value, cast to EntityId and turned back
            // into a WorkflowRole object by the proposal entity manager's role lookup.
            this.dataBuffer.Role = ProposalEntityManager.WorkflowRole.Resolve((VALNOTEC.ProPricer.Data.EntityId)source.RoleId.Value);
            this.dataBuffer.AddressBarType = source.AddressBarType;
        }

        protected override void PushContent(ref WorkflowStepData.Notification target)
        {
            // Only the role's Id is persisted, so Role must be non-null here; the required rule on
            // RoleProperty is what enforces a role before saving.
            target.RoleId = this.dataBuffer.Role.Id;
            target.AddressBarType = this.dataBuffer.AddressBarType;
        }

        protected override bool DataEquals(WorkflowStepDataBuffer.Notification x, WorkflowStepDataBuffer.Notification y)
        {
            // Two buffers count as equal only when both fields match; Role is compared with the ==
            // operator, AddressBarType by enum value.
            return (x.Role == y.Role)
                && (x.AddressBarType == y.AddressBarType);
        }

        /// <summary>
        /// Returns the same static array on every call, so callers must not modify it.
        /// </summary>
        protected override BOValidationRule[] GetValidationRules()
        {
            return rules;
        }

        /// <summary>
        /// Built once for the type and shared by every instance: Role must be set, and the
        /// unique-key rule is applied to the same Role descriptor.
        /// </summary>
        private static readonly BOValidationRule[] rules =
        {
            new BORequiredPropertyRule(RoleProperty.GetDescriptor()),
            new BOUniqueKeyRule<WorkflowRole>(RoleProperty.GetDescriptor()),
        };

        /// <summary>
        /// Maps the two property ids of this class to their shared descriptors; any other id is
        /// passed to the base descriptor.
        /// </summary>
        private sealed class Descriptor : BODescriptor
        {
            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
            {
                if (propertyId == PropertyIds.Role)
                {
                    return RoleProperty.GetDescriptor();
                }
                if (propertyId == PropertyIds.AddressBarType)
                {
                    return AddressBarTypeProperty.GetDescriptor();
                }
                return base.GetPropertyDescriptor(propertyId);
            }
        }

        /// <summary>
        /// Get and set go through the descriptor rather than the buffer, so whatever the descriptor
        /// base adds around CoreGetValue and CoreSetValue also applies here.
        /// </summary>
        public WorkflowRole Role
        {
            get
            {
                return RoleProperty.GetDescriptor().GetValue(this);
            }
            set
            {
                RoleProperty.GetDescriptor().SetValue(this, value);
            }
        }

        public NotificationAddressBarType AddressBarType
        {
            get
            {
                return AddressBarTypeProperty.GetDescriptor().GetValue(this);
            }
            set
            {
                AddressBarTypeProperty.GetDescriptor().SetValue(this, value);
            }
        }

        public sealed class RoleProperty :
                BOReferencePropertyDescriptor<WorkflowStepNotification, WorkflowRole>
        {
            public static RoleProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            private RoleProperty()
                : base(PropertyIds.Role)
            {
            }

            /// <summary>
            /// Reports Role as required in every context, with no check of the component or
            /// context.
            /// </summary>
            protected override BOPropertyAttribute<bool> CoreIsRequired(
                                                         IComponentContext context)
            {
                return true;
            }

            protected override BOPropertyValue<WorkflowRole> CoreGetValue(WorkflowStepNotification component)
            {
                return component.dataBuffer.Role;
            }

            protected override void CoreSetValue(
                                        WorkflowStepNotification component,
                                        BOPropertyValue<WorkflowRole> value)
            {
                // Only the wrapped Value is kept in the buffer.
                component.dataBuffer.Role = value.Value;
            }

            /// <summary>
            /// Created once when the class is first used; the private constructor keeps
            /// GetDescriptor returning this single instance.
            /// </summary>
            private static readonly RoleProperty sharedDescriptor = new RoleProperty();
        }

        public sealed class AddressBarTypeProperty :
            BOEnumPropertyDescriptor<WorkflowStepNotification, NotificationAddressBarType>
        {
            public static AddressBarTypeProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            private AddressBarTypeProperty()
                : base(PropertyIds.AddressBarType)
            {
            }

            protected override BOPropertyValue<NotificationAddressBarType> CoreGetValue(WorkflowStepNotification component)
            {
                return component.dataBuffer.AddressBarType;
            }

            protected override void CoreSetValue(
                WorkflowStepNotification component,
                BOPropertyValue<NotificationAddressBarType> value)
            {
                // Stores the enum value unchanged; no range check is made on it here.
                component.dataBuffer.AddressBarType = value.Value;
            }

            private static readonly AddressBarTypeProperty sharedDescriptor = new AddressBarTypeProperty();
        }
    }
}
