/*
 * One imported value of a custom resource field, tied to its field definition by Guid and marked
 * processed, and possibly conflicted, once handled.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Core;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Data
{
    public sealed class CustomResourceFieldValueInfo : BaseInfo
    {
        private CustomResourceFieldValueInfo(Guid id, Guid definition, string value, string description) : base(id)
        {
            // An empty definition Guid counts as missing and raises ArgumentNullException; a null
            // or empty value does the same.
            if (definition == Guid.Empty)
            {
                throw new ArgumentNullException("definition");
            }
            if (String.IsNullOrEmpty(value))
            {
                throw new ArgumentNullException("value");
            }

            Definition = definition;
            Value = value;
            Description = description;

            IsProcessed = false;
            IsConflicted = false;
        }

        public Guid Definition { get; private set; }
        public string Value { get; private set; }
        public string Description { get; private set; }
        public bool IsConflicted { get; private set; }
        public bool IsProcessed { get; private set; }

        /// <summary>
        /// With no argument it records processing without a conflict; passing true flags the value
        /// as conflicted.
        /// </summary>
        public void MarkAsProcessed(bool isConflicted = false)
        {
            IsProcessed = true;
            IsConflicted = isConflicted;
        }

        public static class Factory
        {
            public static CustomResourceFieldValueInfo Create(Guid id, Guid definition, string value, string description)
            {
                return new CustomResourceFieldValueInfo(id, definition, value, description);
            }
        }
    }
}
