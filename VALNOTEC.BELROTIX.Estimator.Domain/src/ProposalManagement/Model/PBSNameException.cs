/*
 * Base for exceptions about a PBS name. The base receives null, and the text is built by
 * GetMessage from the name's value followed by the subclass's GetReason, e.g. "X exists as Custom
 * Task Field".
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
  public abstract class PBSNameException : EstimatorException
  {
    public PBSNameException(PBSName name) : base(null)
    {
      if (name is null) throw new ArgumentNullException(nameof(name));

      Name = name;
    }

    public PBSName Name { get; private set; }

    protected override string GetMessage() => $"{Name.Value} {GetReason()}";

    protected abstract string GetReason();
  }
}
