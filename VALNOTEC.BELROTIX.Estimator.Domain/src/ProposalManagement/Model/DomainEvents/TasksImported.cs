/*
 * Batch event that wraps several TaskImported events, passing them to BatchDomainEvent and
 * exposing them again under their specific type.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class TasksImported : BatchDomainEvent
    {
        public TasksImported(IEnumerable<TaskImported> innerEvents)
             : base(innerEvents)
        { }

        /// <summary>
        /// The new modifier hides the base property, so callers get TaskImported elements without
        /// casting themselves.
        /// </summary>
        public new IEnumerable<TaskImported> InnerEvents
        {
            get { return (IEnumerable<TaskImported>)base.InnerEvents; }
        }
    }
}
