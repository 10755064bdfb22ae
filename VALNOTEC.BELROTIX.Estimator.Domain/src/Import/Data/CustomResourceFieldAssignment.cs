/*
 * Wraps a single custom resource field value so it can be held in a
 * CustomResourceFieldAssignmentCollection.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Core;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Data
{
    public sealed class CustomResourceFieldAssignment
    {
        private CustomResourceFieldAssignment(CustomResourceFieldValueInfo value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            Value = value;
        }

        /// <summary>
        /// Read from the wrapped value on each access, so the two never disagree; the constructor's
        /// null check keeps this from dereferencing null.
        /// </summary>
        public Guid Definition { get { return Value.Definition; } }
        public CustomResourceFieldValueInfo Value { get; private set; }

        public static class Factory
        {
            public static CustomResourceFieldAssignment Create(CustomResourceFieldValueInfo value)
            {
                return new CustomResourceFieldAssignment(value);
            }
        }
    }
}
