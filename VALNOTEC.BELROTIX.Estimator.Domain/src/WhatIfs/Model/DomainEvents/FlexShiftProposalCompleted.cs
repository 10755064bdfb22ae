/*
 * Domain event carrying a finished flex-shift proposal together with its report; the constructor
 * sets both, and private setters stop outside code from replacing them.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.WhatIfs.Model.DomainEvents
{
  public sealed class FlexShiftProposalCompleted : DomainEvent
  {

    public FlexShiftProposalCompleted(Proposal proposal, FlexShiftReport report)
    {
      Proposal = proposal;
      Report = report;
    }

    public Proposal Proposal { get; private set; }
    public FlexShiftReport Report { get; private set; }

  }
}
