/*
 * Contract for items that expose a checked state that can be set.
 */
namespace VALNOTEC
{
    public interface ICheckable
    {
        bool IsChecked { get; set; }
    }
}
