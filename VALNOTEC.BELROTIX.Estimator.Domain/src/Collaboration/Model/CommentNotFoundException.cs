/*
 * Exception carrying the id of a comment that could not be found. A null id is refused, and
 * GetMessage gives text such as Comment '7' not found.
 */
using System;

using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model
{

    public sealed class CommentNotFoundException : EstimatorException
    {
        public EntityId Id { get; private set; }


        public CommentNotFoundException(EntityId id)
        {
            if (id == null)
            {
                throw new ArgumentNullException("id");
            }
            Id = id;
        }


        protected override string GetMessage()
        {
            return "Comment '" + Id.Value + "' not found";
        }
    }
}
