/*
 * Creates a Proposal spanning a Period. It takes the same name, description, due date, timescale
 * and fiscal settings as ICreateProposalWithDurationService, plus a TimeUnit passed as dateType.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.ProPricer.Data;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
	public interface ICreateProposalWithPeriodService
	{
		Task<Proposal> CreateAsync(ProposalName name, StandardText description, Period period, DateTime dueDate, Timescale timescale, FiscalStartMonth fiscalStartMonth, FiscalYearDefinition fiscalYearDefinition, TimeUnit dateType);
	}
}
