/*
 * Bundles the input for creating a comment or reply: the new item's id, its content, the id of the
 * user writing it, and the zone passed on to the created item. The constructor requires id,
 * collaborator and zone, and the properties cannot be set from outside the class.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Services
{
	public sealed class CommentReplyInfo
	{
		public CommentReplyInfo(EntityId id, Content content,
			EntityId collaborator, ZoneInfo zone)
		{
			if (id == null)
			{
				throw new ArgumentNullException(nameof(id));
			}

			if (collaborator == null)
			{
				throw new ArgumentNullException(nameof(collaborator));
			}

			if (zone == null)
			{
				throw new ArgumentNullException(nameof(zone));
			}

			this.Id = id;
			this.Content = content;
			this.Collaborator = collaborator;
			this.Zone = zone;
		}

		public EntityId Id { get; private set; }

		public Content Content { get; private set; }

		public EntityId Collaborator { get; private set; }

		public ZoneInfo Zone { get; private set; }
	}
}
