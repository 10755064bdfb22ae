/*
 * Abstract base for task-id errors. It stores a non-null TaskIdName and builds the message from
 * the name's value, a space, and the subclass's GetReason text, for example "T1 exists as PBS
 * Label".
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
	public abstract class TaskIdException : EstimatorException
	{
		protected abstract string GetReason();

		public TaskIdException(TaskIdName name)
		{
			if (name == null)
				throw new ArgumentNullException(nameof(name));

			Name = name;
		}

		public TaskIdName Name { get; private set; }

		protected override string GetMessage()
		{
			return (Name.Value) + " " + GetReason();
		}
	}
}
