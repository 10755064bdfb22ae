/*
 * Declares no members of its own; it only fixes the item type of BatchDomainEvent to
 * NotificationDeleted.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	public sealed class NotificationDeletedBatch : BatchDomainEvent<NotificationDeleted>
	{
	}
}
