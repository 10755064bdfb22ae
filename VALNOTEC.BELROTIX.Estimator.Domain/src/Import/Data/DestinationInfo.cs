/*
 * One imported destination with a required name and optional description, flagged processed and
 * conflicted through MarkAsProcessed.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Core;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Data
{
    public sealed class DestinationInfo : BaseInfo
    {
        private DestinationInfo(Guid id, string name, string description) : base(id)
        {
            // A null or empty name raises ArgumentNullException.
            if (String.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            Name = name;
            Description = description;
            // IsConflicted is not set here and stays at its default of false.
            IsProcessed = false;
        }

        public string Name { get; private set; }
        public string Description { get; private set; }
        public bool IsProcessed { get; private set; }
        public bool IsConflicted { get; private set; }

        public void MarkAsProcessed(bool isConflicted)
        {
            IsProcessed = true;
            IsConflicted = isConflicted;
        }

        public static class Factory
        {
            public static DestinationInfo Create(Guid id, string name, string description)
            {
                return new DestinationInfo(id, name, description);
            }
        }
    }
}
