/*
 * Holds a byte payload together with the EntityId of its owner.
 */
namespace VALNOTEC.BELROTIX.Estimator.SharedKernel
{
	using System;
	using ValueObjects;

	public abstract class ContentBase
	{
		protected EntityId ownerId;
		protected byte[] content;

		protected ContentBase(EntityId ownerId, byte[] content)
		{
			// The owner is required, but content may be null.
			this.ownerId = ownerId ?? throw new ArgumentNullException(nameof(ownerId));
			this.content = content;
		}

		public EntityId OwnerId
		{
			get { return ownerId; }
		}

		public byte[] Content
		{
			// Returns the stored array reference, so changes to it show in the object.
			get { return content; }
		}
	}
}
