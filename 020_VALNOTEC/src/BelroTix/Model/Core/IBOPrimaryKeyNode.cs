using VALNOTEC.Core;
using VALNOTEC.BelroTix.Data;
using VALNOTEC.BelroTix.Model.General;

namespace VALNOTEC.BelroTix.Model.Core
{
    /// <summary>
    /// The self-referencing constraint links nodes of one type into a chain through NextNode.
    /// </summary>
    internal interface IBOPrimaryKeyNode<TObject> : IIdProvider where TObject : BusinessObject, IBOPrimaryKeyNode<TObject>
    {
        /// <summary>
        /// A null NextNode is taken here as the end of the chain.
        /// </summary>
        TObject NextNode { get; set; }
    }
}
