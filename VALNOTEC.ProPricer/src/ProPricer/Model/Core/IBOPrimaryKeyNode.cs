/*
 * Contract for business objects chained by primary key: each node extends IIdProvider and has a
 * settable link to the next node of the same type.
 */
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core
{
    internal interface IBOPrimaryKeyNode<TObject> : IIdProvider where TObject : BusinessObject, IBOPrimaryKeyNode<TObject>
    {
        TObject NextNode { get; set; }
    }
}
