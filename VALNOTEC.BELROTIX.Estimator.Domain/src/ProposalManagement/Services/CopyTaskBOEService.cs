/*
 * Copies a task BOE to another task. On each call the repository is resolved from the provider,
 * and a copy is built with a newly generated id and the target task. That record is created, and
 * then the repository copies the source's content into it. The new TaskBOE is returned.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class CopyTaskBOEService : ICopyTaskBOEService
    {
        #region Members

        private readonly IServiceProvider provider;

        #endregion


        #region Constructors

        public CopyTaskBOEService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        #endregion

        #region ICopyTaskBOEService Members

        public async Task<TaskBOE> CopyAsync(TaskBOE source, EntityId targetTask)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if (targetTask == null)
            {
                throw new ArgumentNullException(nameof(targetTask));
            }

            var taskBOERepository = provider.GetService<ITaskBOERepository>();
            // EntityId.NextId gives the copy its own identity, so the source BOE is left in place
            // alongside it.
            var taskBOE = TaskBOE.Factory.CopyFrom(source, EntityId.NextId(), targetTask);

            // Creation comes before the content copy, and CopyContentAsync is handed the created
            // entity as its target.
            await taskBOERepository.CreateAsync(taskBOE);
            await taskBOERepository.CopyContentAsync(source, taskBOE);

            return taskBOE;
        }

        #endregion
    }
}
