/*
 * Contract for maximizable items: settable IsMax, read-only CanMax and a ToggleMax action.
 */
namespace VALNOTEC
{
    public interface IMaximize
    {
        bool IsMax { get; set; }
        bool CanMax { get; }

        void ToggleMax();
    }
}
