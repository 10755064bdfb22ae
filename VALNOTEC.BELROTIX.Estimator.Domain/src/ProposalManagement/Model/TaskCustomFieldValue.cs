/*
 * Holds a task's value for one custom field definition as an immutable value object. The value is
 * either a list value id or a date, and the other field is null. The Update overloads return a new
 * instance on the same definition and pick the constructor by argument type. GetSnapshot flattens
 * the value for storage, and equality compares definition, list value and date together.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class TaskCustomFieldValue : ValueObject<TaskCustomFieldValue>
    {
        private EntityId definition;
        private EntityId listValue;
        private DateTime? date;

        public TaskCustomFieldValue(EntityId definition, EntityId listValue)
        {
            if (definition == null) { throw new ArgumentNullException(nameof(definition)); }
            if (listValue == null) { throw new ArgumentNullException(nameof(listValue)); }

            this.definition = definition;
            this.listValue = listValue;
            this.date = null;
        }

        public TaskCustomFieldValue(EntityId definition, DateTime date)
        {
            this.definition = definition;
            this.date = date;
            this.listValue = null;
        }

        public EntityId Definition => definition;
        public EntityId ListValue => listValue;
        public DateTime? Date => date;

        /// <summary>
        /// A null newListValue throws ArgumentNullException from the list constructor.
        /// </summary>
        public TaskCustomFieldValue Update(EntityId newListValue)
        {
            return new TaskCustomFieldValue(definition, newListValue);
        }

        public TaskCustomFieldValue Update(DateTime newDate)
        {
            return new TaskCustomFieldValue(definition, newDate);
        }

        /// <summary>
        /// False means the instance was built from a date.
        /// </summary>
        public bool HasListValue => listValue != null;


        public TaskCustomFieldValueSnapshot GetSnapshot()
        {
            return new TaskCustomFieldValueSnapshot
            {
                Definition = definition,
                ListValue = listValue?.Value,
                Date = date

            };
        }

        protected override IEnumerable<object> GetValueObjectAttributes()
        {

            // All three take part, so the same definition with different dates gives unequal
            // values.
            return new List<object> { Definition, ListValue, Date };
        }
    }
}
