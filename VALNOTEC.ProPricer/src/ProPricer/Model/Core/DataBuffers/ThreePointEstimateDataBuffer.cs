/*
 * Holds the editable state of a three-point estimate: the task selection it applies to, a filter
 * that picks resources by a single resource, a resource type or a resource class, two resource
 * field filters, and best and worst case factors with comments. The Type setter resets the filter
 * fields whenever the kind changes, so UpdateContent sets Type first and only then writes the
 * field for that kind. UpdateContent and PushContent move data to and from ThreePointEstimateData
 * under the Master and field filter data flags. Equality is split into non-key data, the factors
 * and comments, and key data, meaning the task selection, the resource filter and both field
 * filters.
 */
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
    /// <summary>
    /// Buffers the local state of a business object derived from <see cref="ThreePointEstimate" />.
    /// </summary>
    public sealed class ThreePointEstimateDataBuffer : BOStandardDataBuffer
    {
        private TaskSelection taskSelection;

        internal ResourceType? ResourceType;

        private ThreePointEstimateFilterItemType type = ThreePointEstimateFilterItemType.Resource;
        /// <summary>
        /// By default the filter matches any resource.
        /// </summary>
        private FilterValue<Resource>? resource = (FilterValue<Resource>)VALNOTEC.Core.Any.Value;
        private ResourceClass resourceClass;
        /// <summary>
        /// Bound to the library's resource field definitions in Initialize, while
        /// ResourceAssignmentFields is bound to the proposal's.
        /// </summary>
        internal ResourceFieldsFilterBuffer ResourceFields;
        internal ResourceFieldsFilterBuffer ResourceAssignmentFields;
        internal double? BestCaseFactor;
        internal double? WorstCaseFactor;
        internal string BestCaseComment;
        internal string WorstCaseComment;

        internal TaskSelection TaskSelection { get => taskSelection; set => SetReferenceField(ref taskSelection, value); }

        internal ThreePointEstimateFilterItemType Type
        {
            get => type;
            set
            {
            // Setting the same kind is a no-op, so the existing filter values survive.
            if (type == value)
                return;
            type = value;
            // Resource kinds reset the resource to Any and other kinds set it to null;
            // ResourceType and ResourceClass are cleared for every change.
            if (value.IsResource())
                Resource = (FilterValue<Resource>)VALNOTEC.Core.Any.Value;
            else
                Resource = null;
            ResourceType = default;
            ResourceClass = null;
            }
        }

        internal FilterValue<Resource>? Resource
        {
            get => resource;
            set
            {
          // Only the Resource taken from the filter by ToValue goes through SetReferenceField,
          // using a local copy of the old one, while the field keeps the whole filter value, null
          // included.
          Resource reference = resource.GetValueOrDefault().ToValue(null);
          SetReferenceField(ref reference, value.GetValueOrDefault().ToValue(null));
          resource = value;
            }
        }

        internal ResourceClass ResourceClass { get => resourceClass; set => SetReferenceField(ref resourceClass, value); }

        internal bool HasValidResourceFilter()
        {
            // A type kind is valid only once ResourceType is set; every other kind is always
            // valid.
            return !Type.IsType() || ResourceType != null;
        }

        private ThreePointEstimateDataBuffer() { }

        internal override void Initialize(BusinessObject owner)
        {
            // Base initialization runs first, before the field filters are bound to the owner's
            // library and proposal.
            base.Initialize(owner);
            ResourceFields.Initialize(this, owner.ComponentContext.Library.ResourceFieldDefinitions);
            ResourceAssignmentFields.Initialize(this, owner.GetProposal().ResourceFieldDefinitions);
        }

        protected override void InitializeClone()
        {
            base.InitializeClone();
            ResourceFields.InitializeClone(this);
            ResourceAssignmentFields.InitializeClone(this);
        }

        internal override void Dispose()
        {
            // Field filters are disposed in reverse order of initialization, then the base.
            ResourceAssignmentFields.Dispose();
            ResourceFields.Dispose();
            base.Dispose();
        }

        internal new ThreePointEstimate Owner { get => (ThreePointEstimate)base.Owner; }

        internal void UpdateContent(ThreePointEstimateData source)
        {
            if (source.dataFlags[CoreDataFlags.Master])
            {
                // A missing TaskSelectionId clears the selection.
                TaskSelection = source.TaskSelectionId != null ? Owner.ProposalEntityManager.TaskSelection.Resolve(source.TaskSelectionId.Value) : null;
                ThreePointEstimateFilterItemType type = source.Type;
                // An undefined kind becomes Resource; the branch below still tests the raw source
                // kind, and a kind that is neither a type, a class nor a resource kind leaves the
                // filter at Any.
                Type = !type.IsUndefined() ? type : ThreePointEstimateFilterItemType.Resource;
                if (type.IsType())
                    ResourceType = source.ResourceType;
                else if (type.IsClass())
                    ResourceClass = source.ResourceClassId != null ? Owner.LibraryEntityManager.ResourceClass.Resolve(source.ResourceClassId.Value) : null;
                else
                    Resource = type.IsResource() ? Owner.LibraryEntityManager.Resource.Resolve(source.ResourceId.Value).ToFilterValue() : (FilterValue<Resource>)VALNOTEC.Core.Any.Value;
                BestCaseFactor = source.BestCaseFactor;
                WorstCaseFactor = source.WorstCaseFactor;
                BestCaseComment = source.BestCaseComment;
                WorstCaseComment = source.WorstCaseComment;
            }
            // Field filters are updated under their own flags, separately from Master.
            if (source.dataFlags[CoreDataFlags.ResourceFields | CoreDataFlags.Detail])
                ResourceFields.UpdateContent(source.ResourceFields.Data, source.TextResourceFields);
            if (source.dataFlags[CoreDataFlags.PrpResourceFields | CoreDataFlags.Detail1])
                ResourceAssignmentFields.UpdateContent(source.ResourceAssignmentFields.Data, source.TextResourceAssignmentFields);
        }

        internal void PushContent(ThreePointEstimateData target)
        {
            if (target.dataFlags[CoreDataFlags.Master])
            {
                target.TaskSelectionId = TaskSelection?.Id;
                ThreePointEstimateFilterItemType type = Type;
                if (type.IsType())
                    target.ResourceType = ResourceType;
                else if (type.IsClass())
                {
                    // A class kind with no class writes no ResourceClassId but still writes the
                    // kind.
                    if (ResourceClass != null)
                        target.ResourceClassId = ResourceClass.Id;
                }
                else if (!VALNOTEC.Core.FilterValue.IsAny(Resource))
                    target.ResourceId = VALNOTEC.Core.FilterValue.GetValue(Resource).Id;
                else
                    type = ThreePointEstimateFilterItemType.Undefined;
                target.Type = type;
                target.BestCaseFactor = BestCaseFactor;
                target.WorstCaseFactor = WorstCaseFactor;
                target.BestCaseComment = BestCaseComment;
                target.WorstCaseComment = WorstCaseComment;
            }
            if (target.dataFlags[CoreDataFlags.ResourceFields | CoreDataFlags.Detail])
                ResourceFields.PushContent(ref target.ResourceFields.Data, ref target.TextResourceFields);
            if (target.dataFlags[CoreDataFlags.PrpResourceFields | CoreDataFlags.Detail1])
                ResourceAssignmentFields.PushContent(ref target.ResourceAssignmentFields.Data, ref target.TextResourceAssignmentFields);
        }

        internal bool DataEquals(ThreePointEstimateDataBuffer other)
        {
            // The non-key fields are compared first.
            return NonKeyDataEquals(other) && KeyDataEquals(other);
        }
        internal bool NonKeyDataEquals(ThreePointEstimateDataBuffer other)
        {
            return BestCaseFactor == other.BestCaseFactor && WorstCaseFactor == other.WorstCaseFactor && BestCaseComment == other.BestCaseComment && WorstCaseComment == other.WorstCaseComment;
        }
        internal bool KeyDataEquals(ThreePointEstimateDataBuffer other)
        {
            return KeyMasterDataEquals(other) && ResourceFields.DataEquals(other.ResourceFields) && ResourceAssignmentFields.DataEquals(other.ResourceAssignmentFields);
        }
        internal bool KeyMasterDataEquals(ThreePointEstimateDataBuffer other)
        {
            // The task selection is compared by reference.
            return TaskSelection == other.TaskSelection && ElementDataEquals(other);
        }

        private bool ElementDataEquals(ThreePointEstimateDataBuffer other)
        {
            // Different kinds are never equal; a class kind compares references, and a type kind
            // counts two unset ResourceType values as equal.
            if (Type == other.Type)
            {
                if (!Type.IsResource())
                {
                    if (!Type.IsType())
                        return ResourceClass == other.ResourceClass;
                    else
                    {
                        ResourceType? v0 = ResourceType;
                        ResourceType? v = other.ResourceType;
                        return v0.GetValueOrDefault() == v.GetValueOrDefault() && v0.HasValue == v.HasValue;
                    }
                }
                else
                {
                    FilterValue<Resource>? filterValue0 = Resource;
                    FilterValue<Resource>? filterValue1 = other.Resource;
                    // Two null filters are equal and one null filter is not; otherwise the filter
                    // values are compared with ==.
                    if (filterValue0.HasValue != filterValue1.HasValue)
                        return false;
                    else if (!filterValue0.HasValue)
                        return true;
                    else
                        return filterValue0.GetValueOrDefault() == filterValue1.GetValueOrDefault();
                }
            }
            else
                return false;
        }
    }
}
