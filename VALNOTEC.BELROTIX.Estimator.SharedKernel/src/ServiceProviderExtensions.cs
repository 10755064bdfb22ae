/*
 * Adds a generic, typed form of IServiceProvider.GetService.
 */
namespace VALNOTEC.BELROTIX.Estimator.SharedKernel
{
    using System;

	public static class ServiceProviderExtensions
	{
		public static TService GetService<TService>(this IServiceProvider provider)
		{
			if (provider == null)
				throw new ArgumentNullException(nameof(provider));

			// An unregistered service comes back as null, which casts to null for reference types.
			return (TService)provider.GetService(typeof(TService));
		}
	}
}
