/*
 * Contract that reads and writes a business object's index entry and supplies the object's hash
 * code for the index.
 */
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core
{
    internal interface IBOIndexController<TObject> where TObject : BusinessObject
    {
        BOIndexEntry<TObject> GetEntry(TObject item);
        void SetEntry(TObject item, BOIndexEntry<TObject> value);
        int GetHashCode(TObject item);
    }
}
