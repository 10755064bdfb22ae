/*
 * Disposable, described scope accepting ReversibleAction items, with an explicit Commit step.
 */
#region Using

using System;

#endregion

namespace VALNOTEC.Core.Reversibility
{
	public interface IReversibleActionScope : IDisposable
	{
		string Description { get; }

		void Add(ReversibleAction item);
		void Commit();
	}
}
