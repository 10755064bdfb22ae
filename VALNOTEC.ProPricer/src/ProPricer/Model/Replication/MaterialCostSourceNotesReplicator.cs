/*
 * Replicates the single notes object of a material cost source, for any parent kind that is a core
 * object and a material cost source class. There is no notes collection: GetCollection returns
 * null, and FindTarget and FindCorresponding both return the target parent's Notes. A duplicate is
 * always overwritten. ProcessItems sends the source parent's notes through ProcessItem once,
 * unless its id is already in sourceSet. Import runs InitializeCopy on the exported DTO's
 * attachments and then imports the DTO into the target.
 */
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Replication
{
    internal class MaterialCostSourceNotesReplicator<TParent> : LibraryEntityReplicator<TParent, MaterialCostSourceNotes> where TParent : class, ICoreObject, IMaterialCostSourceClass
    {
        protected override IBusinessObject FindTarget(MaterialCostSourceNotes source, TParent targetParent)
        {
            return ((IMaterialCostSource)targetParent).Notes;
        }

        protected override IBusinessObjectCollection<MaterialCostSourceNotes> GetCollection(TParent parent) { return null; }

        protected override BOManager<MaterialCostSourceNotes> GetManager(LibraryEntityManager container) { return container.MaterialLibrary.Material.CostSource.Notes; }

        protected override void ImportContent(MaterialCostSourceNotes source, MaterialCostSourceNotes target, bool withNewName, bool promptForNewName, IBusinessObject newNameOriginator)
        {
            var dto = source.ExportContent();
            dto.Attachments.InitializeCopy();
            target.ImportContent(dto, CoreDataFlags.None);
        }

        /// <summary>
        /// The parent is cast to IMaterialCostSource for resolution and the result is cast back, so
        /// Services.Resolve must return an object of the same parent type.
        /// </summary>
        protected override TParent ResolveParent(TParent source) { return (TParent)Services.Resolve((IMaterialCostSource)source); }

        protected override bool IsParentContent() { return true; }

        protected override bool ShouldProcessSkippedParentItems() { return false; }

        protected override void ProcessItems(TParent sourceParent, TParent targetParent, bool userSelected)
        {
            var notes = ((IMaterialCostSource)sourceParent).Notes;
            // Notes whose id is already in sourceSet are skipped, so the same notes are not
            // processed twice.
            if (sourceSet.Contains(notes.Id)) return;
            ProcessItem(notes, targetParent, true, false);
        }

        protected override IBusinessObject FindCorresponding(MaterialCostSourceNotes source, TParent targetParent) { return ((IMaterialCostSource)targetParent).Notes; }

        protected override Data.Replication.DuplicateOption GetDuplicateOption(MaterialCostSourceNotes source, MaterialCostSourceNotes target, IBusinessObject duplicate) { return Data.Replication.DuplicateOption.Overwrite; }
    }
}
