/*
 * Creates a taggable user with a fresh id for each newly created user and refuses to create a
 * second one for the same source user. The new object is saved and returned in the response as its
 * event recorder.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model.EventHandlers
{
    public sealed class OnUserCreated : IDomainEventHandler<UserCreated>
    {
		private readonly IServiceProvider provider;
		public OnUserCreated(IServiceProvider provider) =>
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));

        public async Task<DomainEventResponse> HandleAsync(UserCreated @event, IDomainContext context)
        {
            var repository = provider.GetService<ITaggableUserRepository>();
            var taggableUser = await repository.FindBySourceAsync(@event.User.Id);
            // An existing taggable user for this source throws InvalidOperationException, so
            // duplicates are never created.
            if (taggableUser != null)
                throw new InvalidOperationException();
            taggableUser = TaggableUser.Factory.Create(EntityId.NextId(), @event.User.Id);
            repository.Create(taggableUser);
            return new DomainEventResponse((IDomainEventRecorder)taggableUser);
        }
    }
}
