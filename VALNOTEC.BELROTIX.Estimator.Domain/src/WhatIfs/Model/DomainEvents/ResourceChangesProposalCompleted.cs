/*
 * Domain event pairing a proposal with the resource-changes report built for it; the constructor
 * stores both, and private setters keep them fixed from outside.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.WhatIfs.Model.DomainEvents
{
  public sealed class ResourceChangesProposalCompleted : DomainEvent
  {

    public ResourceChangesProposalCompleted(Proposal proposal, ResourceChangesReport report)
    {
      Proposal = proposal;
      Report = report;
    }

    public Proposal Proposal { get; private set; }
    public ResourceChangesReport Report { get; private set; }

  }
}
