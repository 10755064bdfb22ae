/*
 * One imported text value of a custom task field, linked to its definition by Guid. Unlike the
 * resource field value, it tracks only whether it has been processed, not conflicts.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Core;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Data
{
    public sealed class CustomTaskFieldValueInfo : BaseInfo
    {
        private CustomTaskFieldValueInfo(Guid id, Guid definition, string value, string description) : base(id)
        {
            if (definition == Guid.Empty)
            {
                throw new ArgumentNullException("definition");
            }
            // Both an empty definition Guid and a null or empty value raise ArgumentNullException.
            if (String.IsNullOrEmpty(value))
            {
                throw new ArgumentNullException("value");
            }

            Definition = definition;
            Value = value;
            Description = description;
        }

        public Guid Definition { get; private set; }
        public string Value { get; private set; }
        public string Description { get; private set; }
        public bool IsProcessed { get; private set; }

        public void MarkAsProcessed()
        {
            IsProcessed = true;
        }

        public static class Factory
        {
            public static CustomTaskFieldValueInfo Create(Guid id, Guid definition, string value, string description)
            {
                return new CustomTaskFieldValueInfo(id, definition, value, description);
            }
        }
    }
}
