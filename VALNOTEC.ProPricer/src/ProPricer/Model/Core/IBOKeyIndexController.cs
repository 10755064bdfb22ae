/*
 * Contract that lets a key index store a handle on each object, read the object's key, and hash
 * and compare keys through its own methods.
 */
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core
{
    internal interface IBOKeyIndexController<TKey, TObject> where TObject : CoreObject
    {
        BOKeyIndex<TKey, TObject>.Handle GetHandle(TObject item);
        void SetHandle(TObject item, BOKeyIndex<TKey, TObject>.Handle value);
        TKey GetKey(TObject item);
        int GetHashCode(TKey key);
        bool Equals(TKey x, TKey y);
    }
}
