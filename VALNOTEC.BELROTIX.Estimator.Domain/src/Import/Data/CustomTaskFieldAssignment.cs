/*
 * Assigns a value to a custom task field definition, either as a text value object or as a date.
 * CreateText takes the definition from the value. CreateDate stores the definition and the date
 * without a value object. Update later replaces the content with a text value of the same
 * definition and clears any date.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Core;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Data
{
    public sealed class CustomTaskFieldAssignment
    {
        private CustomTaskFieldAssignment(CustomTaskFieldValueInfo value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            Definition = value.Definition;
            Value = value;
        }

        /// <summary>
        /// The date form performs no checks, so it accepts any definition, including Guid.Empty.
        /// </summary>
        private CustomTaskFieldAssignment(Guid definition, DateTime value)
        {
            Definition = definition;
            Date = value;
        }

        public Guid Definition { get; private set; }
        public CustomTaskFieldValueInfo Value { get; private set; }
        public DateTime? Date { get; private set; }
        /// <summary>
        /// IsText and IsDate are separate checks; after Update only IsText holds.
        /// </summary>
        public bool IsText { get { return Value != null; } }
        public bool IsDate { get { return Date.HasValue; } }

        public void Update(CustomTaskFieldValueInfo value)
        {
            // A change of definition is refused, so an assignment stays bound to the field it was
            // created for; a null value fails here with NullReferenceException.
            if (value.Definition != Definition)
            {
                throw new InvalidOperationException();
            }

            Value = value;
            Date = null;
        }

        public static class Factory
        {
            public static CustomTaskFieldAssignment CreateText(CustomTaskFieldValueInfo value)
            {
                return new CustomTaskFieldAssignment(value);
            }

            public static CustomTaskFieldAssignment CreateDate(Guid definition, DateTime value)
            {
                return new CustomTaskFieldAssignment(definition, value);
            }
        }
    }
}
