/*
 * Holds one default three-point estimate entry: a filter that selects by a resource, a resource
 * type or a resource class, plus best- and worst-case factors and comments and a set of resource
 * field filters. Setting Type resets the dependent filter values. UpdateContent and PushContent
 * move data between the buffer and DefaultThreePointEstimateData, gated by the transfer object's
 * data flags. An "any resource" filter is sent out as the Undefined type and is read back as
 * Resource with Any, so the round trip keeps its meaning. Equality is split into non-key and key
 * parts, and only the value matching the current Type is compared.
 */
using System;
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
    public sealed class DefaultThreePointEstimateDataBuffer : BOStandardDataBuffer
    {
        #region fields

        /// <summary>
        /// Defaults start as a resource filter that matches any resource, which is the same state
        /// UpdateContent builds from an Undefined type.
        /// </summary>
        private ThreePointEstimateFilterItemType type = ThreePointEstimateFilterItemType.Resource;
        private FilterValue<Resource>? resource = Any.Value;
        private ResourceClass resourceClass;

        internal ThreePointEstimateFilterItemType Type
        {
            get { return type; }
            // Changing the kind makes the old filter value meaningless. So a resource kind resets
            // Resource to Any, other kinds set it to null, and ResourceType and ResourceClass are
            // always cleared. Assigning the same kind keeps them.
            set
            {
                if (type == value)
                    return;

                type = value;
                if (value.IsResource())
                    Resource = Any.Value;
                else
                    Resource = null;

                ResourceType = null;
                ResourceClass = null;
            }
        }

        internal Nullable<ResourceType> ResourceType;

        internal FilterValue<Resource>? Resource
        {
            get { return resource; }
            // The previous and new filter values are reduced to plain resources, with
            // ToValue(null) as the fallback, and passed through SetReferenceField. The stored
            // field is still the filter value itself.
            set
            {
                Resource res = resource.GetValueOrDefault().ToValue(null);
                SetReferenceField(ref res, value.GetValueOrDefault().ToValue(null));
                resource = value;
            }
        }

        internal ResourceClass ResourceClass
        {
            get { return resourceClass; }
            set { SetReferenceField(ref resourceClass, value); }
        }

        /// <summary>
        /// Resource field filters. They are tied to this buffer in Initialize, re-tied in
        /// InitializeClone and disposed before the base buffer.
        /// </summary>
        internal ResourceFieldsFilterBuffer ResourceFields;

        internal Nullable<double> BestCaseFactor;
        internal Nullable<double> WorstCaseFactor;

        internal string BestCaseComment;
        internal string WorstCaseComment;


        #endregion

        #region constructor

        DefaultThreePointEstimateDataBuffer() {}

        #endregion

        #region data buffer implementation

        internal override void Initialize(BusinessObject owner)
        {
            base.Initialize(owner);

            // Binds the field filters to the workspace global library's resource field
            // definitions, so the owner must already have a component context with a workspace.
            ResourceFields.Initialize(this, owner.ComponentContext.Workspace.GlobalLibrary.ResourceFieldDefinitions);
        }

        protected override void InitializeClone()
        {
            base.InitializeClone();

            ResourceFields.InitializeClone(this);
        }

        internal override void Dispose()
        {
            ResourceFields.Dispose();

            base.Dispose();
        }

        /// <summary>
        /// Casts the base owner, so this is only valid when the owner is a
        /// DefaultThreePointEstimate.
        /// </summary>
        internal new DefaultThreePointEstimate Owner
        {
            get { return (DefaultThreePointEstimate)base.Owner; }
        }

        #endregion

        #region data transfer

        /// <summary>
        /// The Master block handles the filter kind, its value and the factors. The
        /// resource-field/detail flags gate the field filters.
        /// </summary>
        internal void UpdateContent(DefaultThreePointEstimateData source)
        {
            if (source.dataFlags[CoreDataFlags.Master])
            {
                ThreePointEstimateFilterItemType sourceType = source.Type;
                // Type is assigned before the specific value because its setter clears
                // ResourceType, ResourceClass and Resource. An Undefined source becomes Resource.
                Type = sourceType.IsUndefined() ? ThreePointEstimateFilterItemType.Resource : sourceType;

                // Branches on the source type, not the stored Type. For an Undefined source this
                // reaches the last branch and sets Resource to Any.
                if (sourceType.IsType())
                    ResourceType = source.ResourceType;
                else if (sourceType.IsClass())
                    ResourceClass = source.ResourceClassId.HasValue ? Owner.LibraryEntityManager.ResourceClass.Resolve(source.ResourceClassId.Value) : null;
                else
                    Resource = sourceType.IsResource() ? FilterValue.ToFilterValue(Owner.LibraryEntityManager.Resource.Resolve(source.ResourceId.Value)) : Any.Value;

                BestCaseFactor = source.BestCaseFactor;
                WorstCaseFactor = source.WorstCaseFactor;
                BestCaseComment = source.BestCaseComment;
                WorstCaseComment = source.WorstCaseComment;
            }
            if (source.dataFlags[CoreDataFlags.ResourceFields | CoreDataFlags.Detail])
            {
                ResourceFields.UpdateContent(source.ResourceFields.Data, source.TextResourceFields);
            }
        }

        internal void PushContent(DefaultThreePointEstimateData target)
        {
            // Writes only the id or value for the current kind and leaves the other target id
            // fields untouched.
            if (target.dataFlags[CoreDataFlags.Master])
            {
                ThreePointEstimateFilterItemType sourceType = Type;
                if (sourceType.IsType())
                    target.ResourceType = ResourceType;
                else if (sourceType.IsClass())
                {
                    // With no class selected, ResourceClassId is left as the target already had
                    // it, while Type is still written as the class kind.
                    if (ResourceClass != null)
                        target.ResourceClassId = ResourceClass.Id;
                }
                else if (!Resource.IsAny())
                    target.ResourceId = Resource.GetValue().Id;
                else
                {
                    // An "any resource" filter has no id to send, so it is written as Undefined.
                    // UpdateContent maps that back to Resource with Any.
                    sourceType = ThreePointEstimateFilterItemType.Undefined;
                }

                target.Type = sourceType;
                target.BestCaseFactor = BestCaseFactor;
                target.WorstCaseFactor = WorstCaseFactor;
                target.BestCaseComment = BestCaseComment;
                target.WorstCaseComment = WorstCaseComment;
            }
            if (target.dataFlags[CoreDataFlags.ResourceFields | CoreDataFlags.Detail])
            {
                ResourceFields.PushContent(ref target.ResourceFields.Data, ref target.TextResourceFields);
            }
        }

        #endregion

        #region data equality

        internal bool DataEquals(DefaultThreePointEstimateDataBuffer other)
        {
            // Non-key data is checked first, and both halves must match.
            return NonKeyDataEquals(other) && KeyDataEquals(other);
        }

        internal bool NonKeyDataEquals(DefaultThreePointEstimateDataBuffer other)
        {
            return
                BestCaseFactor == other.BestCaseFactor &&
                WorstCaseFactor == other.WorstCaseFactor &&
                BestCaseComment == other.BestCaseComment &&
                WorstCaseComment == other.WorstCaseComment;
        }
        internal bool KeyDataEquals(DefaultThreePointEstimateDataBuffer other)
        {
            // The key consists of the filter kind and value plus the resource field filters.
            return KeyMasterDataEquals(other) && ResourceFields.DataEquals(other.ResourceFields);
        }
        internal bool KeyMasterDataEquals(DefaultThreePointEstimateDataBuffer other)
        {
            return ElementDataEquals(other);
        }
        internal bool ElementDataEquals(DefaultThreePointEstimateDataBuffer other)
        {
            // Only the value belonging to the shared kind is compared, so stale values of other
            // kinds never affect equality.
            if (Type != other.Type)
                return false;

            if (Type.IsResource())
            {
                if (Resource != other.Resource)
                    return false;
            }
            else if (Type.IsType())
            {
                if (ResourceType != other.ResourceType)
                    return false;
            }
            else
            {
                if (!ReferenceEquals(ResourceClass, other.ResourceClass))
                    return false;
            }

            return true;
        }

        #endregion
    }
}
