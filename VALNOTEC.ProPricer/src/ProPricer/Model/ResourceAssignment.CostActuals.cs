/*
 * Extends the resource assignment with a data flag set that adds cost actuals, and with property
 * descriptors for Name and Comments that read and write the assignment's data buffer. The
 * Descriptor, linked to the class by the BODescriptorType attribute, maps the Name and Comments
 * property ids to their shared descriptors and hands every other id to the base descriptor.
 * Whether Name is undefined or read-only is decided from the proposal's resource id type in the
 * component context.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Operations;
using BMObject = VALNOTEC.ProPricer.Model.Core.EntityModels.ResourceAssignment<VALNOTEC.ProPricer.Model.Task, VALNOTEC.ProPricer.Model.ResourceAssignmentCollection, VALNOTEC.ProPricer.Model.ResourceAssignment, VALNOTEC.ProPricer.Data.Core.DTO.ResourceAssignmentData, VALNOTEC.ProPricer.Model.Core.DataBuffers.ResourceAssignmentDataBuffer>.BMObject;

namespace VALNOTEC.ProPricer.Model
{
    [BODescriptorType(typeof(Descriptor))]
    public sealed partial class ResourceAssignment : BMObject, IResourceAssignmentSource, ICostActualsContainer, ICopyProcessor<ResourceAssignment, ResourceAssignmentCopyOptions>, ICopyable<ResourceAssignment>
    {
        /// <summary>
        /// Abstract with a protected constructor, so it is never instantiated; it only carries
        /// constants that hide the base ones when referenced through this class.
        /// </summary>
        internal abstract new class DataFlags : BMObject.DataFlags
        {
            /// <summary>
            /// Cost actuals travel under the Detail1 flag, so All has to include Detail1 or a full
            /// load or save would drop them.
            /// </summary>
            public const CoreDataFlags CostActuals = CoreDataFlags.Detail1;
            /// <summary>
            /// The flags are bitwise-ORed, so their order does not matter and a flag listed twice
            /// changes nothing.
            /// </summary>
            internal new const CoreDataFlags All = CoreDataFlags.Master | CoreDataFlags.ResourceFields | CoreDataFlags.PrpResourceFields | CoreDataFlags.SpreadInfo | CoreDataFlags.Distribution | CoreDataFlags.Detail1;

            protected DataFlags()
            {
            }
        }

        private sealed class Descriptor : BMObject.Descriptor
        {
            /// <summary>
            /// Only Name and Comments are declared in this class; every other property id falls
            /// through to the base descriptor.
            /// </summary>
            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
            {
                // Each matched id returns the same singleton instance on every call, so callers
                // may compare descriptors by reference.
                if (propertyId == PropertyIds.Name)
                    return Properties.NameProperty.GetDescriptor();
                else if (propertyId == PropertyIds.Comments)
                    return Properties.CommentsProperty.GetDescriptor();

                return base.GetPropertyDescriptor(propertyId);
            }
        }

        public new abstract class Properties : BMObject.Properties
        {
            #region Name

            public sealed class NameProperty : BONamePropertyDescriptor<ResourceAssignment>
            {
                /// <summary>
                /// The descriptor holds no per-component state; the values always come from the
                /// component passed to the get and set overrides.
                /// </summary>
                public static NameProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                /// <summary>
                /// Created once during type initialization; the private constructor below keeps
                /// this the only instance.
                /// </summary>
                private static readonly NameProperty sharedDescriptor = new NameProperty();

                private NameProperty() { }

                protected override BOPropertyAttribute<string> CoreGetDescription(IComponentContext context)
                {
                    // The description is taken from the ResourceId entry, so the name is presented
                    // to users as the resource id.
                    return BOPropertyDescription.ResourceId.Value;
                }

                /// <summary>
                /// When the proposal's resource id type is None, the name is undefined and is not
                /// edited at all.
                /// </summary>
                protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
                {
                    return context.Proposal.ResourceIdTypeInternal.IsNone();
                }

                /// <summary>
                /// Auto-numbered names are assigned by the parent task's counter, so users cannot
                /// type one.
                /// </summary>
                protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
                {
                    return context.Proposal.ResourceIdTypeInternal.IsAutoNumber();
                }

                protected override BOPropertyValue<string> CoreGetValue(ResourceAssignment component)
                {
                    // Returned straight from the data buffer with no conversion, so whatever the
                    // buffer holds, including null, is passed on.
                    return component.dataBuffer.Name;
                }

                protected override void CoreSetValue(ResourceAssignment component, BOPropertyValue<string> value)
                {
                    // The incoming Value is stored exactly as given, with no trimming or
                    // validation in this method.
                    component.dataBuffer.Name = value.Value;
                }
            }

            #endregion

            #region Comments

            /// <summary>
            /// Unlike Name, no description, undefined or read-only override is given here, so those
            /// answers come from the base descriptor.
            /// </summary>
            public sealed class CommentsProperty : BOCommentsPropertyDescriptor<ResourceAssignment>
            {
                public static CommentsProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                private static readonly CommentsProperty sharedDescriptor = new CommentsProperty();

                private CommentsProperty() { }

                protected override BOPropertyValue<string> CoreGetValue(ResourceAssignment component)
                {
                    // Read directly from the same data buffer that holds Name, with no conversion.
                    return component.dataBuffer.Comments;
                }

                protected override void CoreSetValue(ResourceAssignment component, BOPropertyValue<string> value)
                {
                    // Overwrites the buffer's comments with the given Value unchanged.
                    component.dataBuffer.Comments = value.Value;
                }
            }

            #endregion
        }
    }
}
