/*
 * Creates a Model.Task with a given id from aggregate info and a CreateTaskInfo bundle, returned
 * asynchronously.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
	public interface ICreateTaskService
	{
		Task<Model.Task> CreateAsync(EntityId id, TaskAggregateInfo aggregateInfo, CreateTaskInfo info);
	}
}
