/*
 * Parent-bound content contract. It receives the parent's BOManager through Initialize. It then
 * takes per-parent calls to set up new content, delete, unload, dispose or refresh it.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.General;
namespace VALNOTEC.ProPricer.Model.Core.Managers
{
    internal interface IBOSubItemManager<TParent> where TParent: class, ICoreObject, IIdProvider
    {
        void Initialize(BOManager<TParent> parentManager);
        void InitializeNewContent(TParent parent);
        /// <summary>
        /// Deletion is the only step that takes an IUndoContext.
        /// </summary>
        void DeleteContent(TParent parent, IUndoContext undoContext);
        void UnloadContent(TParent parent);
        void DisposeContent(TParent parent);
        void RefreshContent(TParent parent);
    }
}
