namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    using System;
    using System.Threading.Tasks;
    using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
    using VALNOTEC.BELROTIX.Estimator.SharedKernel;
    using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

    /// <summary>Defines the <see cref="CopyTaskSOWService" /></summary>
    public sealed class CopyTaskSOWService : ICopyTaskSOWService
    {
        /// <summary>Defines the provider</summary>
        private readonly IServiceProvider provider;

        /// <summary>Initializes a new instance of the <see cref="CopyTaskSOWService"/> class.</summary>
        /// <param name="provider">The provider<see cref="IServiceProvider"/></param>
        /// <returns>The <see cref="{CopyTaskSOWService}"/></returns>
        public CopyTaskSOWService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }
        /// <summary>The CopyAsync</summary>
        /// <param name="source">The source<see cref="TaskSOW"/></param>
        /// <param name="targetTask">The targetTask<see cref="EntityId"/></param>
        /// <returns>The <see cref="Task{TaskSOW}"/></returns>
        public async Task<TaskSOW> CopyAsync(TaskSOW source, EntityId targetTask)
        {
            if (source is null)
                throw new ArgumentNullException(nameof(source));

            if (targetTask is null)
                throw new ArgumentNullException(nameof(targetTask));

            // The repository is resolved from the provider on each call, not held as a field.
            var taskSOWRepository = provider.GetService<ITaskSOWRepository>();
            // The copy gets a new id and targets the given task; the source document is not
            // changed.
            var taskSOW = TaskSOW.Factory.CopyFrom(
                source,
                EntityId.NextId(),
                targetTask);

            // The document record must exist before CopyContentAsync copies the source content
            // into it.
            await taskSOWRepository.CreateAsync(taskSOW);

            await taskSOWRepository.CopyContentAsync(source, taskSOW);

            return taskSOW;
        }
    }
}
