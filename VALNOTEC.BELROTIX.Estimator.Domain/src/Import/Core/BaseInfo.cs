/*
 * Abstract base for imported records that carry a Guid identity; the constructor and Update both
 * reject Guid.Empty, so a derived object never holds an empty id.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Core
{
    public abstract class BaseInfo
    {
        private Guid id;
        protected BaseInfo(Guid id)
        {
            if (id == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(id));
            }

            Id = id;
        }

        public Guid Id
        {
            get
            {
                return id;
            }

            private set
            {
                id = value;
            }
        }

        public void Update(Guid id)
        {
            if (id == Guid.Empty)
            {
                throw new ArgumentException(nameof(id));
            }

            // Passing the current id leaves the object untouched.
            if (this.id == id)
            {
                return;
            }

            this.id = id;
        }
    }
}
