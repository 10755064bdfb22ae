/*
 * Exception carrying both the current StandardMaxLength and the requested one when a task id
 * length decrease is refused while tasks exist. Both lengths are required to be non-null, and
 * GetMessage returns a fixed text that does not include either length.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
	public sealed class TaskLengthDecreaseWithTasksException : EstimatorException
	{
		public TaskLengthDecreaseWithTasksException(StandardMaxLength current, StandardMaxLength newLength)
		{
			if (current == null)
				throw new ArgumentNullException(nameof(current));
			if (newLength == null)
				throw new ArgumentNullException(nameof(newLength));

			Current = current;
			NewLength = newLength;
		}

		public StandardMaxLength Current { get; private set; }

		public StandardMaxLength NewLength { get; private set; }

		protected override string GetMessage()
		{
			return "Cannot decreate Task Id length when having tasks";
		}
	}
}
