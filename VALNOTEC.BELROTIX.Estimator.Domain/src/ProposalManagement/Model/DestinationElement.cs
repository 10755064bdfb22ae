/*
 * An immutable value object that pairs a destination with a resource, the resource's field values,
 * an optional comment and the expenses for that pairing, and turns them into a rate-table
 * snapshot. The constructor indexes field values by definition id and expenses by expense id.
 * Lookups by id go through those dictionaries and throw a domain exception when an id is missing.
 * Update keeps the destination and swaps everything else by building a new instance. Equality
 * comes from the attribute list handed to the ValueObject base.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using SharedKernel = VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class DestinationElement: SharedKernel.ValueObjects.ValueObject<DestinationElement>
    {
        private DestinationInfo destination;
        private ResourceInfo resource;
        /// <summary>
        /// Keyed by each ResourceFieldInfo.Definition, so there is at most one value per field
        /// definition.
        /// </summary>
        private IDictionary<EntityId, ResourceFieldInfo> resourceFields;
        private Content comment;
        private IDictionary<EntityId, ElementExpense> elementExpenses;
        #region Constructors
        public DestinationElement(DestinationInfo destination, ResourceInfo resource, IEnumerable<ResourceFieldInfo> resourceFields,
                Content comment, IEnumerable<ElementExpense> elementExpenses)
        {
            // This check runs before the destination and resource checks, so when several
            // arguments are null, elementExpenses is the one reported.
            if (elementExpenses == null)
                throw new ArgumentNullException(nameof(elementExpenses));
            this.destination = destination ?? throw new ArgumentNullException(nameof(destination));
            this.resource = resource ?? throw new ArgumentNullException(nameof(resource));
            // A null field list counts as no fields, so GetResourceFieldInfo later reports a
            // not-found exception rather than failing on null.
            resourceFields = resourceFields ?? Enumerable.Empty<ResourceFieldInfo>();
            // ToDictionary throws ArgumentException if two fields share a definition, so
            // duplicates are rejected when the object is built.
            this.resourceFields = resourceFields.ToDictionary(rf => rf.Definition);
            // The comment may be null; the snapshot then carries a null Comment.
            this.comment = comment;
            // Expense ids must be unique; a repeated id makes ToDictionary throw.
            this.elementExpenses = elementExpenses.ToDictionary(e => e.Expense);
        }
        #endregion

        #region Properties
        public DestinationInfo Destination => destination;
        public ResourceInfo Resource => resource;
        public IEnumerable<ResourceFieldInfo> GetResourceFieldInfoList()
		{
            return resourceFields.Values;
		}
        public ResourceFieldInfo GetResourceFieldInfo(EntityId definition)
        {
            if (!resourceFields.TryGetValue(definition, out var resourceFieldInfo))
            {
                // The exception takes a Guid, so the definition's value is cast to Guid before it
                // is passed on.
                throw new ResourceFieldNotFoundException((Guid)definition.Value);
            }
            return resourceFieldInfo;
        }
        public Content Comment => comment;
        public ElementExpense GetElementExpenseBy(EntityId expenseId)
        {
            if (!elementExpenses.TryGetValue(expenseId, out var element))
            {
                // Expense misses use a different exception from field misses, and it receives the
                // EntityId itself rather than a Guid.
                throw new TravelExpenseNotFoundException(expenseId);
            }
            return element;
        }
        public IEnumerable<ElementExpense> GetElementExpenses()
        {
            return elementExpenses.Values;
        }
        #endregion

        /// <summary>
        /// The parameter Resource hides the property of the same name, and the new instance takes
        /// the parameter. Because the new object goes through the constructor, it gets the same
        /// null and duplicate checks.
        /// </summary>
        public DestinationElement Update(ResourceInfo Resource, IEnumerable<ResourceFieldInfo> resourceFieldsInfo, Content comment
            , IEnumerable<ElementExpense> elementExpenses)
        {
            return new DestinationElement(destination, Resource, resourceFieldsInfo, comment, elementExpenses);
        }

        #region ValueObject Impl
        protected override IEnumerable<object> GetValueObjectAttributes()
        {
            // The dictionaries are listed as whole objects next to the scalar attributes, so
            // equality depends on how the base compares these entries.
            return new List<object> { destination, Resource, resourceFields, comment, elementExpenses };
        }

        /// <summary>
        /// Each field value is copied into a fresh list. Each expense is converted through
        /// ElementExpense.GetSnapshot.
        /// </summary>
        public TravelRateTableSnapshot.DestinationElementSnapshot GetSnapshot()
        {
            var snapshot = new TravelRateTableSnapshot.DestinationElementSnapshot
            {
                Destination = GetDestinationSnapshot(),
                Resource = GetResourceSnapshot(),
                ResourceFields = new List<ResourceIdentitySnapshot.ResourceFieldSnapshot>(GetResourceFieldSnapshots()),
                Comment = comment?.Value,
                ElementExpenses = elementExpenses?.Values.Select(e => e.GetSnapshot()).ToList()
            };

            return snapshot;
        }

        /// <summary>
        /// Only the destination's id, as a nullable value, and its conflict flag go into the
        /// snapshot.
        /// </summary>
        private TravelSnapshot.DestinationSnapshot GetDestinationSnapshot()
            => new TravelSnapshot.DestinationSnapshot
            {
                Id = destination.Id.Nullable,
                Conflicted = destination.Conflicted
            };
        private ResourceIdentitySnapshot.ResourceSnapshot GetResourceSnapshot()
            => new ResourceIdentitySnapshot.ResourceSnapshot
            {
                Id = resource.Id.Nullable,
                InputType = resource.InputType?.Value,
                Conflicted = resource.Conflicted
            };
        /// <summary>
        /// Each field becomes a snapshot holding the raw value of its definition id, the raw value
        /// of its selected value id, and its conflict flag.
        /// </summary>
        private IEnumerable<ResourceIdentitySnapshot.ResourceFieldSnapshot> GetResourceFieldSnapshots()
            => resourceFields?.Values.Select(
                    rf => new ResourceIdentitySnapshot.ResourceFieldSnapshot
                    {
                        Definition = rf.Definition.Value,
                        Value = rf.Value.Value,
                        Conflicted = rf.Conflicted
                    }) ?? Enumerable.Empty<ResourceIdentitySnapshot.ResourceFieldSnapshot>();
        #endregion
    }
}
