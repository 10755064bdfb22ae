using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Context
{
	/// <summary>
	/// Reads the dispatcher's context as the domain's own context.
	/// </summary>
	public static class ContextHelpers
	{
		public static DomainContext GetDomainContext(this IDomainContext context) =>
			context.GetContextAs<DomainContext>();

		/// <summary>
		/// Throws when there is no context or it is of another kind.
		/// </summary>
		public static T GetContextAs<T>(this IDomainContext context) where T : class, IDomainContext
		{
			if (context == null)
			{
				throw new ArgumentNullException(nameof(context));
			}

			return context as T ??
				throw new InvalidOperationException($"The domain context is not a {typeof(T).Name}.");
		}
	}
}
