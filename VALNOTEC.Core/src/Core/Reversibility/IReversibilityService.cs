/*
 * Accepts ReversibleAction items directly or through scopes opened with a description.
 */
#region Using


#endregion

namespace VALNOTEC.Core.Reversibility
{
	public interface IReversibilityService
	{
		void Add(ReversibleAction item);
		IReversibleActionScope OpenScope(string description);
	}
}
