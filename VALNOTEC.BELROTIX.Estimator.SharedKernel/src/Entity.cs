namespace VALNOTEC.BELROTIX.Estimator.SharedKernel
{
	/// <summary>
	/// Base for objects with an identity. The id is checked by Validate before it is stored;
	/// this base accepts any id, including null.
	/// </summary>
	public abstract class Entity<TId>
	{
		protected TId id;

		protected Entity(TId id)
		{
			this.Validate(id);
			this.id = id;
		}

		public TId Id
		{
			get { return this.id; }
		}

		protected virtual void Validate(TId id)
		{
		}

		/// <summary>
		/// Hook run by RaiseOnChanged after a change of state.
		/// </summary>
		protected virtual void OnChanged()
		{
		}

		protected void RaiseOnChanged()
		{
			this.OnChanged();
		}
	}
}
