/*
 * Event types describing lifecycle changes of a SecurityRole. SecurityRole records them when its
 * factory creates a role, when it is renamed, and when it is deleted. Each event holds a reference
 * to the role itself, so readers see the role's current state. That is why the rename event keeps
 * the previous name separately.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Model.DomainEvents
{
	public sealed class SecurityRoleCreated : DomainEvent
	{
		public SecurityRoleCreated(SecurityRole role)
		{
			this.Role = role;
		}

		/// <summary>
		/// Refers to the same role instance that recorded the event, not a copy of its state.
		/// </summary>
		public SecurityRole Role { get; private set; }
	}
	
	public sealed class SecurityRoleRenamed : DomainEvent
	{
		public SecurityRoleRenamed(SecurityRole role, StandardName previousName)
		{
			this.Role = role;
			this.PreviousName = previousName;
		}

		public SecurityRole Role { get; private set; }
		public StandardName PreviousName { get; private set; }
	}

	public sealed class SecurityRoleDeleted : DomainEvent
	{
		public SecurityRoleDeleted(SecurityRole role)
		{
			Role = role;
		}

		public SecurityRole Role { get; private set; }
	}	
}
