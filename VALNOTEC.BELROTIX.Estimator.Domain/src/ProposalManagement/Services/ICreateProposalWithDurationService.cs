/*
 * Creates a Proposal whose span is a DurationValue instead of a Period. It also takes the name,
 * description, due date, timescale and fiscal start and year settings.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
	public interface ICreateProposalWithDurationService
	{
		Task<Proposal> CreateAsync(ProposalName name, StandardText description, DurationValue duration, DateTime dueDate, Timescale timescale, FiscalStartMonth fiscalStartMonth, FiscalYearDefinition fiscalYearDefinition);
	}
}
