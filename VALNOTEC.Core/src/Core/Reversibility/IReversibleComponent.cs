/*
 * Exposes an IReversibilityService through a read-only property on a component.
 */
namespace VALNOTEC.Core.Reversibility
{
    public interface IReversibleComponent
    {
	    IReversibilityService ReversibilityService { get; }
    }
}
