/*
 * Value object for the author of a comment or reply, compared by its Id and Name. A collaborator
 * without an id counts as deleted, and the name-only constructor makes one. The constructor
 * refuses only when id and name are both null.
 */
using System.Collections.Generic;

using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model
{
    public sealed class Collaborator : ValueObject<Collaborator>
    {
        public EntityId Id { get; private set; }
        public StandardName Name { get; private set; }
        public bool IsDeleted
        {
            get
            {
                return (Id == null);
            }
        }


        public Collaborator(StandardName name)
            : this(null, name)
        {
        }
        public Collaborator(EntityId id, StandardName name)
        {
            if ((id == null) && (name == null))
            {
                throw new global::System.ArgumentNullException("id, name");
            }
            Id = id;
            Name = name;
        }


        protected override IEnumerable<object> GetValueObjectAttributes()
        {
            yield return Id;
            yield return Name;
        }
    }
}
