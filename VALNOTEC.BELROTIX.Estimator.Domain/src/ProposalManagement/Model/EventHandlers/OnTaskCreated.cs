namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.EventHandlers
{
    using System;
    using System.Threading.Tasks;
    using DomainEvents;
    using SharedKernel;
    using SharedKernel.Events;
    using SharedKernel.ValueObjects;

    /// <summary>
    /// Defines the <see cref="OnTaskCreated" />
    /// </summary>
    public sealed class OnTaskCreated : IDomainEventHandler<TaskCreated>
    {
        /// <summary>
        /// Defines the provider
        /// </summary>
        private readonly IServiceProvider provider;

        /// <summary>
        /// Initializes a new instance of the <see cref="OnTaskCreated"/> class.
        /// </summary>
        /// <param name="provider">The provider<see cref="IServiceProvider"/></param>
        public OnTaskCreated(IServiceProvider provider)
        {
            // Fails at construction when no provider is given, so a handler never runs without a
            // way to resolve its repositories.
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        /// <summary>
        /// The HandleAsync
        /// </summary>
        /// <param name="event">The event<see cref="TaskCreated"/></param>
        /// <param name="context">The context<see cref="IDomainContext"/></param>
        /// <returns>The <see cref="Task{DomainEventResponse}"/></returns>
        public async Task<DomainEventResponse> HandleAsync(TaskCreated @event, IDomainContext context)
        {
            var taskBoeRepository = provider.GetService<ITaskBOERepository>();

            // The basis-of-estimate record gets a fresh id and is keyed to the task's id, so there
            // is one per created task.
            var taskBoe = TaskBOE.Factory.Create(EntityId.NextId(), @event.Task.Id);

            // Creation is awaited first, so the statement-of-work record is written only after
            // this one succeeded.
            await taskBoeRepository.CreateAsync(taskBoe);

            var taskSowRepository = provider.GetService<ITaskSOWRepository>();

            var taskSow = TaskSOW.Factory.Create(EntityId.NextId(), @event.Task.Id);

            await taskSowRepository.CreateAsync(taskSow);

            // Both new records go back in the response in the same order they were created.
            return new DomainEventResponse(taskBoe, taskSow);
        }
    }
}
