/*
 * Pairs two contracts: a manager that activates and deactivates a BOLoader for a BusinessEntity
 * type, and a target that builds one object from one data record.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.General;
namespace VALNOTEC.ProPricer.Model.Core.Managers
{
    internal interface IBOLoadManager<TObject> where TObject: BusinessEntity
    {
        void Activate(BOLoader<TObject> loader);
        void Deactivate(BOLoader<TObject> loader);
    }
    internal interface IBOLoadTarget<TObject, TDataRecord>
    {
        TObject LoadItem(TDataRecord content);
    }
}
