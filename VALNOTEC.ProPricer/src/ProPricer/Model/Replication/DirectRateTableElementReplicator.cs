/*
 * Copies the rows of direct rate tables into the target library's counterpart tables, through the
 * hooks the LibraryEntityReplicator base calls. A row's target table is its source table's
 * resolved counterpart, and the row is matched there by its resolved resource. ImportContent
 * exports the source row, rewrites the resource id and any rate band id to target ids, and imports
 * the result. The parent lookup and the band remap both resolve through tables and band rows that
 * already have target counterparts. Skip and overwrite compatibility compare BTL position, actual
 * rate type and currency.
 */
using System;
using System.Linq;
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Replication
{
    using DataTransferObject = Data.Core.DTO.DirectRateTableElementData;
    using ParentEntity = Data.Core.DTO.DirectRateTableData;
    using Manager = Core.Managers.LibraryEntityManager;

    /// <summary>
    /// Copies direct rate table rows, keyed by resource.
    /// </summary>
    internal class DirectRateTableElementReplicator : LibraryEntityReplicator<DirectRateTable, DirectRateTableElement>
    {
        protected override Func<DirectRateTableElement, bool> GetFilter()
        {
            Func<DirectRateTableElement, bool> filter = Filters.DirectRateTableElement;
            return filter;
        }

        protected override DuplicateOptionCallback<DirectRateTableElement> GetDuplicateOptionCallback()
        {
            DuplicateOptionCallback<DirectRateTableElement> callback = DuplicateOptions.DirectRateTableElement;
            return callback;
        }

        protected override IBusinessObjectCollection<DirectRateTableElement> GetCollection(DirectRateTable parent)
        {
            return parent.Elements;
        }

        protected override Core.Managers.BOManager<DirectRateTableElement> GetManager(Manager container)
        {
            return container.ResourceRateTable.DirectRateTable.Element;
        }

        /// <summary>
        /// The row goes into the table its source table was copied to, so that table must already
        /// have a target counterpart.
        /// </summary>
        protected override DirectRateTable ResolveParent(DirectRateTable source)
        {
            return Services.DirectRateTable.Resolve(source);
        }

        /// <summary>
        /// The resource is mapped to its target counterpart first, because the target table's rows
        /// refer to target-library resources.
        /// </summary>
        protected override IBusinessObject FindTarget(DirectRateTableElement source, DirectRateTable targetParent)
        {
            Resource tempItem = Services.Resource.Resolve(source.Resource);
            return targetParent.Elements.Find(tempItem);
        }

        /// <summary>
        /// A row is identified by the name of its resource.
        /// </summary>
        protected override string GetItemIdentification(DirectRateTableElement item)
        {
            string result = item.Resource.Name;
            return result;
        }

        protected override void ImportContent(DirectRateTableElement source, DirectRateTableElement target, bool withNewName, bool promptForNewName, IBusinessObject newNameOriginator)
        {
            DataTransferObject dto = source.ExportContent();
            // New rows take the resolved or renamed resource; existing rows keep theirs.
            if (target.IsNew())
            {
                if (withNewName)
                {
                    // When renaming, the resource is mapped to a newly named counterpart; the
                    // prompt flag and originator are passed through for that rename.
                    dto.ResourceId = Services.Resource.ResolveNewId(dto.ResourceId, promptForNewName, newNameOriginator);
                }
                else
                {
                    dto.ResourceId = Services.Resource.ResolveId(dto.ResourceId);
                }
            }
            else
            {
                // An existing row was found by this resource in FindTarget, so its own resource id
                // is kept and the row stays on the same resource.
                dto.ResourceId = target.DataBuffer.Resource.Id;
            }

            // Runs after the resource id is set and before import, so the DTO carries target ids
            // when it is applied.
            PrepareContent(dto, source, target);
            target.ImportContent(dto);
        }

        private void PrepareContent(DataTransferObject dto, DirectRateTableElement source, DirectRateTableElement target)
        {
            // Shared DTO preparation from the source row runs before the band-specific remap.
            Services.PrepareDto(dto, source);
            // A band reference is remapped through the source band table's row to the matching row
            // in the target band table.
            if (dto.RateBandId.HasValue)
            {
                // The band id is still a source id, so the band is looked up in the source row's
                // library.
                RateBand sourceRateBand = source.ParentLibrary.RateBands.Find(dto.RateBandId.Value).Value();
                BandRateTableElement baseElement = source.Parent.BandRateTable.Elements.Find(sourceRateBand).Value();
                // The source band row is mapped to its copy; for example, a source id of 7 leads
                // to band B, then to B's row in the source band table, then to that row's target
                // copy, whose band id (say 12) replaces 7.
                BandRateTableElement resolvedElement = Services.BandRateTableElement.Resolve(baseElement);
                dto.RateBandId = resolvedElement.RateBand.Id;
            }
        }

        protected override bool IsCompatible(DirectRateTableElement source, DirectRateTableElement target, bool forSkip)
        {
            // Skip checks source to target; overwrite checks the reverse.
            if (!forSkip)
                return CanSwitch(target, source);
            // For example, a from-row at BTL position 3 can switch to a row at 2, but a from-row
            // at 1 cannot switch to one at 2.
            return CanSwitch(source, target);
        }

        private static bool CanSwitch(DirectRateTableElement from, DirectRateTableElement to)
        {
            bool result = from.BTLPosition >= to.BTLPosition &&
                          Data.DataExtensions.CanSafeSwitchTo(from.ActualRateType, to.ActualRateType) &&
                          from.RateCurrency == to.RateCurrency;
            return result;
        }
    }
}
