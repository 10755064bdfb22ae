/*
 * Lists the expense rate period choices, matching ExpenseQuantityType: None, Weekly or Monthly,
 * numbered 0 to 2.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
	public enum ExpenseRateType
	{
		None = 0,
		Weekly = 1,
		Monthly = 2
	}
}
