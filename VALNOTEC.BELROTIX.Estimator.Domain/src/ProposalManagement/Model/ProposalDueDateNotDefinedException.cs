/*
 * Exception that keeps the ProposalGeneralInfo whose due date is missing. The constructor rejects
 * a null proposal, and GetMessage returns a fixed text that does not include any proposal details.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
	public sealed class ProposalDueDateNotDefinedException : EstimatorException
	{
		public ProposalDueDateNotDefinedException(ProposalGeneralInfo proposal)
		{
			if (proposal == null)
				throw new ArgumentNullException(nameof(proposal));

			Proposal = proposal;
		}

		public ProposalGeneralInfo Proposal
		{
			get; private set;
		}

		protected override string GetMessage()
		{
			return "Due date is not defined";
		}
	}
}
