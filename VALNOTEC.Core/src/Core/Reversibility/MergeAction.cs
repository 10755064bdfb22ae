/*
 * Four merge outcomes; DiscardBoth's value 3 equals Discard | DiscardPrev numerically.
 */
#region Using


#endregion

namespace VALNOTEC.Core.Reversibility
{
    public enum MergeAction
    {
	    None = 0,
	    Discard = 1,
	    DiscardPrev = 2,
	    DiscardBoth = 3
    }
}
