/*
 * Internal contract that pairs a NeedsChange check with Change, which takes a
 * LibraryCurrencyChangeOperation.
 */
namespace VALNOTEC.ProPricer.Model.Operations
{
    using General;

    internal interface ILibraryCurrencyChangeTarget : IBusinessObject
    {
        bool NeedsChange();

        void Change(LibraryCurrencyChangeOperation operation);
    }
}
