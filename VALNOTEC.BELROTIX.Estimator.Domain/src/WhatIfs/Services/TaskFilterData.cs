/*
 * Identifies a task and its PBS node for task filter predicates.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;


namespace VALNOTEC.BELROTIX.Estimator.Domain.WhatIfs.Services
{
	public sealed class TaskFilterData
	{
		public EntityId taskId;
		public EntityId pbsId;
	}
}
