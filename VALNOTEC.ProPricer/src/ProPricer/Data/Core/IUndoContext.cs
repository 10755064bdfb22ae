/*
 * Public contract for a sink that receives undo commands pushed one at a time.
 */
namespace VALNOTEC.ProPricer.Data.Core
{
    public interface IUndoContext
    {
        void Push(UndoCommand command);
    }
}
