/*
 * Enumerates an ICoreEnumerable by index through CoreGetAt, up to a count fixed at construction.
 * In safe mode, construction and each step open the target's synchronization scope and check
 * accessibility. Each step also validates the stamp and data captured at construction and throws
 * if that check fails. Unsafe mode reads directly, with none of these checks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Model.Core;

namespace VALNOTEC.ProPricer.Model.General
{
	public struct CoreEnumerator<T> : IEnumerator<T>
	{
		#region Fields

		private ICoreEnumerable<T> target;
		private bool safeMode;
		private int dataStamp;
		private object data;
		private int count;
		private int next;
		private T current;

		#endregion


		#region Constructors

		internal CoreEnumerator(ICoreEnumerable<T> target, bool safeMode, int hiddenCount = 0)
			: this()
		{
			this.target = target;
			this.safeMode = safeMode;

			if (!safeMode)
			{
				// Hidden elements are cut from the end, e.g. with CoreCount 5 and hiddenCount 2
				// only indexes 0 to 2 are visited.
				count = target.CoreCount - hiddenCount;
				return;
			}

			using (var scope = target.OpenSynchronizationScope())
			{
				target.EnsureIsAccessible();
				target.InitializeEnumerator(ref dataStamp, ref data);
				count = target.CoreCount - hiddenCount;
			}
		}

		#endregion


		#region IEnumerator<T>

		public T Current
		{
			get { return current; }
		}

		object IEnumerator.Current
		{
			get { return Current; }
		}

		public bool MoveNext()
		{
			if (next == count)
			{
				current = default(T);
				return false;
			}

			if (!safeMode)
			{
				current = target.CoreGetAt(next);
			}
			else
			{
				using (var scope = target.OpenSynchronizationScope())
				{
					target.EnsureIsAccessible();

					if (!target.ValidateEnumerator(dataStamp, data))
						throw new InvalidOperationException(AssertionMessage.InvalidEnumerator);

					current = target.CoreGetAt(next);
				}
			}

			next++;
			return true;
		}

		/// <summary>
		/// Rewinds the index but keeps the captured stamp, so a collection changed since
		/// construction still fails validation in safe mode.
		/// </summary>
		public void Reset()
		{
			next = 0;
			current = default(T);
		}

		public void Dispose()
		{ }

		#endregion
	}
}
