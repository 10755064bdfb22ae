/*
 * Defines the domain errors raised around proposals, each building its user-facing text by
 * overriding a message hook of its base. EstimatorException subclasses override GetMessage, while
 * the duplicate error supplies an entity type and a name to DuplicatedException. Errors that carry
 * data check it for null in the constructor, so the message hooks can dereference it later without
 * checks. The parameterless errors return fixed text. The two period-of-performance errors share a
 * base that fixes the message layout and leaves only the reason to subclasses.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class ProposalNotFoundException : EstimatorException
    {
        /// <summary>
        /// Rejecting null here keeps GetMessage from failing when it reads Id.Value.
        /// </summary>
        public ProposalNotFoundException(EntityId id) : base()
        {
            if (id == null)
            {
                throw new ArgumentNullException("id");
            }
            this.Id = id;
        }

        public EntityId Id { get; private set; }

        protected override string GetMessage()
        {
            // For an id whose Value is 7, this gives "Proposal '7' not found".
            return "Proposal '" + this.Id.Value + "' not found";
        }
    }

    /// <summary>
    /// Supplies the entity type and the name that DuplicatedException's hooks ask for; the stored
    /// name is read only through GetName.
    /// </summary>
    public sealed class DuplicatedProposalException : DuplicatedException
    {
        private ProposalName name;

        public DuplicatedProposalException(ProposalName name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            this.name = name;
        }

        protected override string GetEntityType()
        {
            return "Proposal";
        }

        protected override string GetName()
        {
            return this.name.ToString();
        }
    }

    /// <summary>
    /// Template for errors about whether a proposal has a period of performance. GetMessage is
    /// sealed and wraps the subclass's GetReason in the proposal's name.
    /// </summary>
    public abstract class ProposalDurationException : EstimatorException
    {
        public ProposalDurationException(Proposal proposal) : base()
        {
            if (proposal == null)
            {
                throw new ArgumentNullException("proposal");
            }
            this.Proposal = proposal;
        }

        public Proposal Proposal { get; private set; }

        protected abstract string GetReason();

        protected sealed override string GetMessage()
        {
            // For a proposal named Alpha, ProposalPeriodNotDefinedException yields "Proposal
            // 'Alpha' doesn't have period of performance".
            return "Proposal '" + this.Proposal.Name + "' " + this.GetReason();
        }
    }

    public sealed class ProposalPeriodDefinedException : ProposalDurationException
    {
        public ProposalPeriodDefinedException(Proposal proposal) : base(proposal) { }

        protected override string GetReason()
        {
            return "has period of performance";
        }
    }

    public sealed class ProposalPeriodNotDefinedException : ProposalDurationException
    {
        public ProposalPeriodNotDefinedException(Proposal proposal) : base(proposal) { }

        protected override string GetReason()
        {
            return "doesn't have period of performance";
        }
    }

    /// <summary>
    /// Carries no data, so its message is the same every time it is thrown.
    /// </summary>
    public sealed class ProposalTasksOutsideOfNewDurationException : EstimatorException
    {
        public ProposalTasksOutsideOfNewDurationException() : base() { }

        protected override string GetMessage()
        {
            return "Unable to modify the proposal. The existing tasks must remain within the proposal’s new duration.";
        }
    }

    public sealed class ProposalTasksOutsideOfNewPeriodException : EstimatorException
    {
        public ProposalTasksOutsideOfNewPeriodException() : base() { }

        protected override string GetMessage()
        {
            return "Unable to modify the proposal. The existing tasks must remain within the proposal’s new dates.";
        }
    }

    public sealed class ProposalIsLockedException : EstimatorException
    {
        public ProposalIsLockedException(ProposalName name) : base()
        {
            // The throw expression rejects null before the assignment, matching the explicit
            // checks in the other constructors.
            Name = name ?? throw new ArgumentNullException("name");
        }

        public ProposalName Name { get; private set; }

        protected override string GetMessage()
        {
            return "Unable to change a locked proposal. Unlock '" + this.Name + "' and try again.";
        }
    }

    /// <summary>
    /// This error and the next two share one condition, timescaled input in the proposal, and
    /// differ only in which setting the message names.
    /// </summary>
    public sealed class ProposalTimescaleWithDiscreteException : EstimatorException
    {
        public ProposalTimescaleWithDiscreteException() : base() { }

        protected override string GetMessage()
        {
            return "The timescale cannot be changed because the proposal contains timescaled input.";
        }
    }

    public sealed class ProposalFiscalStartMonthWithDiscreteException : EstimatorException
    {
        public ProposalFiscalStartMonthWithDiscreteException() : base() { }

        protected override string GetMessage()
        {
            return "The fiscal year period cannot be changed because the proposal contains timescaled input.";
        }
    }

    public sealed class ProposalFiscalYearDefinitionWithDiscreteException : EstimatorException
    {
        public ProposalFiscalYearDefinitionWithDiscreteException() : base() { }

        protected override string GetMessage()
        {
            return "The fiscal year determined cannot be changed because the proposal contains timescaled input.";
        }
    }

    /// <summary>
    /// Paired with the next error: both block a Start/End Date Type change, this one because tasks
    /// exist and the next because no period is set.
    /// </summary>
    public sealed class ProposalDateTypeWithTasksException : EstimatorException
    {
        public ProposalDateTypeWithTasksException() : base() { }

        protected override string GetMessage()
        {
            return "The Start/End Date Type cannot be changed because the proposal contains tasks.";
        }
    }

    public sealed class ProposalDateTypeWithDurationException : EstimatorException
    {
        public ProposalDateTypeWithDurationException() : base() { }

        protected override string GetMessage()
        {
            return "The Start/End Date Type cannot be changed because the proposal doesn't contains period.";
        }
    }
}
