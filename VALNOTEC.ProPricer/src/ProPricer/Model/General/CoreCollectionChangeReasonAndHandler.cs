/*
 * Byte change reasons numbered 1 to 5, with no zero member. Also declares the handler delegate
 * that receives the observable collection and the event args.
 */
namespace VALNOTEC.ProPricer.Model.General
{
    public enum CoreCollectionChangeReason : byte
    {
        ItemAdded = 0x01,
        ItemRemoved = 0x02,
        ItemChanged = 0x03,
        Refresh = 0x04,
        Reset = 0x05
    }

    public delegate void CoreCollectionChangedEventHandler(ICoreObservableCollection sender, CoreCollectionChangedEventArgs e);
}
