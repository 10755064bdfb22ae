/*
 * Replicates curves between libraries, but only user-defined ones get copied. IsSelected drops
 * system curves, and ProcessItem maps a system curve to the curve with the same Id already in the
 * target library instead of copying it. User curves follow the base flow: they are matched in the
 * target by name among user curves and copied through an exported DTO with a resolved name.
 */
using System;
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Replication
{
    internal class CurveReplicator : LibraryEntityReplicator<Library, Curve>
    {
        protected override Func<Curve, bool> GetFilter() => Filters.Curve;
        protected override DuplicateOptionCallback<Curve> GetDuplicateOptionCallback() => DuplicateOptions.Curve;
        protected override NamePromptCallback<Curve> GetNamePromptCallback() => DuplicateOptions.CurveNamePrompt;
        protected override IBusinessObjectCollection<Curve> GetCollection(Library parent) => parent.Curves;
        protected override BOManager<Curve> GetManager(LibraryEntityManager container) => container.Curve;
        protected override Library ResolveParent(Library source) => Replicator.Target;

        protected override void ImportContent(Curve source, Curve target, Boolean withNewName, Boolean promptForNewName, IBusinessObject newNameOriginator)
        {
            var dto = source.ExportContent();
            dto.Name = ResolveName(source, target, withNewName, promptForNewName, newNameOriginator);
            target.ImportContent(dto, Data.Core.CoreDataFlags.None);
        }

        protected override Int32 GetNameMaxLength(Curve item) => Curve.NameProperty.GetDescriptor().GetMaxLength(item);

        /// <summary>
        /// A system curve is never selected, whatever the base selection says; the base check runs
        /// only for user curves.
        /// </summary>
        public override Boolean IsSelected(Curve source) => source.Type == CurveType.User && base.IsSelected(source);

        protected override IBusinessObject FindTarget(Curve source, Library targetParent)
        {
            // Restricting the lookup to CurveType.User keeps a user curve from matching a system
            // curve that has the same name.
            return targetParent.Curves.Find(source.Name, CurveType.User);
        }

        protected override Boolean IsDuplicateName(String name, Curve source, Library parent)
        {
            return parent.Curves.Find(name, false) != null;
        }

        /// <summary>
        /// System curves are looked up by Id in the target library, with no copy, rename or
        /// duplicate handling; every other curve goes through the base processing.
        /// </summary>
        protected override Curve ProcessItem(Curve source, Library targetParent, Boolean userSelected, Boolean resolved)
        {
            if (source.Type == CurveType.System)
            {
                return Optional.Value(targetParent.Curves.Find(source.Id));
            }

            return base.ProcessItem(source, targetParent, userSelected, resolved);
        }
    }
}
