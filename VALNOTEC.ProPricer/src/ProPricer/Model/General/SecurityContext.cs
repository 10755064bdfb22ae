/*
 * Resolves security services per thread, first from a thread-static context object and then from
 * the current edit client. A disposable scope swaps in a suppressing context and restores the
 * previous one on dispose. A restriction applies when no suppressing service is found.
 */
using VALNOTEC.ProPricer.Model.Core;

namespace VALNOTEC.ProPricer.Model.General
{
	public sealed class SecurityContext
	{
		#region Specific Properties

		[System.ThreadStatic]
		private static object currentContext;

		internal static ISecurityController SecurityController
		{
			get { return GetService<ISecurityController>(); }
		}

		internal static bool ApplyWorkflowRestrictions
		{
			get { return GetService<ISuppressWorkflowSecurity>() == null; }
		}

		internal static bool ApplyPropertyRestrictions
		{
			get { return GetService<ISuppressPropertySecurity>() == null; }
		}

		private static T GetService<T>() where T : class
		{
			// The context overrides only the services it implements, e.g. the property-suppressing
			// context leaves the controller and workflow checks to EditClient.Current.
			var x = currentContext as T;
			if (x == null)
				x = EditClient.Current.GetService<T>();
			return x;
		}
		#endregion


		#region Current Setters

		public struct CurrentScope : System.IDisposable
		{
			private object prevContext;

			public static CurrentScope SuppressPropertySecurity()
			{
				return Open(SuppressPropertySecurityContext.Instance);
			}

			internal static CurrentScope SuppressSecurity()
			{
				return Open(SuppressSecurityContext.Instance);
			}

			private static CurrentScope Open(object context)
			{
				var x = new CurrentScope();
				x.prevContext = SecurityContext.currentContext;
				SecurityContext.currentContext = context;
				return x;
			}

			public void Dispose()
			{
				SecurityContext.currentContext = prevContext;
			}
		}

		#endregion
	}
}
