/*
 * Lists the expense quantity period choices: None, Weekly or Monthly, with explicit values 0, 1
 * and 2.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
	public enum ExpenseQuantityType
	{
		None = 0,
		Weekly = 1,
		Monthly = 2
	}
}
