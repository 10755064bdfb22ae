/*
 * Models one role entry under a default workflow step. The data buffer holds a resolved
 * DefaultWorkflowRole object. UpdateContent turns the stored RoleId into that object through the
 * proposal defaults' workflow-role manager, and PushContent writes the role's Id back. All reads
 * and writes go through the single shared RoleProperty descriptor. The descriptor makes the role
 * required and rejects administrator roles. The static rule list adds a required check and a
 * unique-key check on the same property.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EditContexts;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;

namespace VALNOTEC.ProPricer.Model
{
    [BODescriptorType(typeof(Descriptor))]
    public sealed class DefaultWorkflowStepRole : ChildEntity<DefaultWorkflowStep, DefaultWorkflowStepRoleCollection, DefaultWorkflowStepRole, DefaultWorkflowStepData.Role, DefaultWorkflowStepDataBuffer.StepRole, BOSpreadEditContext<DefaultWorkflowStepDataBuffer.StepRole>>.BMObject
    {
        DefaultWorkflowStepRole() { }

        protected override void UpdateContent(DefaultWorkflowStepData.Role source)
        {
            // Resolves the stored id to the role object using the workspace's proposal defaults;
            // the id is read through .Value.
            dataBuffer.Role = ParentWorkspace.SubEntityManager.ProposalDefaults.WorkflowRole.Resolve(source.RoleId.Value);
        }

        protected override void PushContent(ref DefaultWorkflowStepData.Role target)
        {
            // Dereferences the buffered role, so a role must be set before content is pushed.
            target.RoleId = dataBuffer.Role.Id;
        }

        protected override bool DataEquals(DefaultWorkflowStepDataBuffer.StepRole x, DefaultWorkflowStepDataBuffer.StepRole y)
        {
            // Two buffers count as equal when == holds for their roles.
            return x.Role == y.Role;
        }

        protected override BOValidationRule[] GetValidationRules()
        {
            return rules;
        }

        /// <summary>
        /// One static array is shared by every instance and returned as-is from GetValidationRules.
        /// </summary>
        static readonly BOValidationRule[] rules = new BOValidationRule[]
        {
            new BORequiredPropertyRule(RoleProperty.GetDescriptor()),
            new BOUniqueKeyRule<DefaultWorkflowRole>(RoleProperty.GetDescriptor()),
        };

        /// <summary>
        /// Maps the Role property id to the shared descriptor and defers every other id to the base
        /// descriptor.
        /// </summary>
        private sealed class Descriptor : BODescriptor
        {
            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
            {
                if (propertyId == PropertyIds.Role)
                    return RoleProperty.GetDescriptor();
                return base.GetPropertyDescriptor(propertyId);
            }
        }

        public DefaultWorkflowRole Role
        {
            get { return RoleProperty.GetDescriptor().GetValue(this); }
            set { RoleProperty.GetDescriptor().SetValue(this, value); }
        }

        /// <summary>
        /// Describes the <see cref="Role"/> property.
        /// </summary>
        public sealed class RoleProperty : BOReferencePropertyDescriptor<DefaultWorkflowStepRole, DefaultWorkflowRole>
        {
            public static RoleProperty GetDescriptor()
            {
                return sharedDescriptor;
            }

            /// <summary>
            /// The constructor is private, so this field holds the only RoleProperty instance and
            /// GetDescriptor always returns it.
            /// </summary>
            static readonly RoleProperty sharedDescriptor = new RoleProperty();
            RoleProperty()
                : base(PropertyIds.Role)
            { }

            protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
            {
                return true;
            }

            protected override BOPropertyValue<DefaultWorkflowRole> CoreGetValue(DefaultWorkflowStepRole component)
            {
                return component.dataBuffer.Role;
            }

            /// <summary>
            /// Runs the base checks first; after that, any role whose IsAdministrator is true is
            /// rejected with an InvalidValue exception.
            /// </summary>
            protected override void EnsureValidValue(DefaultWorkflowStepRole component, BOPropertyValue<DefaultWorkflowRole> value)
            {
                base.EnsureValidValue(component, value);
                if (value.Value.IsAdministrator)
                    throw BOPropertyExceptions.InvalidValue(component, this, value, BOExceptionMessage.WorkflowStepRole_CannotBeAdministrator);
            }

            protected override void CoreSetValue(DefaultWorkflowStepRole component, BOPropertyValue<DefaultWorkflowRole> value)
            {
                component.dataBuffer.Role = value.Value;
            }
        }
    }
}
