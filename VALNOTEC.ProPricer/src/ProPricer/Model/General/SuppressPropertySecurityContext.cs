/*
 * Singleton marker that implements only ISuppressPropertySecurity, so as the security context it
 * lifts property restrictions alone.
 */
using VALNOTEC.ProPricer.Model.Core;

namespace VALNOTEC.ProPricer.Model.General
{
	internal sealed class SuppressPropertySecurityContext : ISuppressPropertySecurity
	{
		#region Constructors

		private SuppressPropertySecurityContext()
		{ }

		#endregion


		#region Specific Properties

		public static readonly SuppressPropertySecurityContext Instance = new SuppressPropertySecurityContext();

		#endregion
	}
}
