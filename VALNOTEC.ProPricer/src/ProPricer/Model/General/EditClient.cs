/*
 * Keeps per-thread edit clients: a lazily created default, and an optional current client that
 * falls back to the default. Disposable scopes swap each one in and restore the previous value.
 * IsActive compares the current client by reference with what GetValueOrDefault returns for the
 * argument. An EditClient answers service requests by casting itself to the requested type.
 */
using VALNOTEC.Core;
using System;

namespace VALNOTEC.ProPricer.Model.General
{
	public class EditClient : IEditClient, IClient
	{
		#region Constructors

		protected EditClient()
			: this(null)
		{
		}

		protected EditClient(IEditClient parent)
		{
			Parent = parent;
		}

		#endregion


		#region Specific Properties

		public IEditClient Parent
		{
			get;
			private set;
		}

		public IClient Client
		{
			get { return this; }
		}

		public T GetServiceCore<T>() where T : class
		{
			return this as T;
		}

		[ThreadStatic]
		private static IEditClient defaultValue;

		internal static IEditClient Default
		{
			// The backing field is thread-static, so each thread creates its own fallback instance
			// on first access.
			get { return defaultValue ?? (defaultValue = new EditClient()); }
		}

		[ThreadStatic]
		private static IEditClient currentValue;

		internal static IEditClient Current
		{
			get { return currentValue ?? Default; }
		}
		#endregion
		#region Client Methods

		public static bool IsActive(IEditClient client)
		{
			return ReferenceEquals(Current, client.GetValueOrDefault());
		}

		#endregion


		#region Current Setters

		public struct DefaultScope : IDisposable
		{
			private IEditClient previous;
			private IEditClient current;

			public static DefaultScope Open(IEditClient client)
			{
				if (client == null)
					throw new ArgumentNullException("client");

				var x = new DefaultScope();
				x.previous = defaultValue;
				defaultValue = x.current = client;
				return x;
			}

			public void Dispose()
			{
				// Restores only while this scope's client is still the default, so out-of-order
				// disposal leaves a newer default in place.
				if (!ReferenceEquals(defaultValue, current))
					return;

				defaultValue = previous;
			}
		}

		internal struct CurrentScope : IDisposable
		{
			private IEditClient previous;

			public static CurrentScope Open(IEditClient client)
			{
				var x = new CurrentScope();
				x.previous = currentValue;
				currentValue = client;
				return x;
			}

			public void Dispose()
			{
				currentValue = previous;
			}
		}

		#endregion
	}
}
