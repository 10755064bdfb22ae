/*
 * Copies factor rate table rows into the counterparts of their source tables. A row is matched in
 * the target table by its resolved factor. ImportContent sets the factor id to a resolved or
 * renamed one for new rows, or to the target's own for existing rows, and then imports.
 * Compatibility is a timescale equality, applied the same way for skip and overwrite.
 */
using System;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Replication
{
    using DataTransferObject = Data.Core.DTO.FactorRateTableElementData;
    using ParentEntity = Data.Core.DTO.FactorRateTableData;
    using Manager = Core.Managers.LibraryEntityManager;

    /// <summary>
    /// Copies factor rate table rows, keyed by factor.
    /// </summary>
    internal class FactorRateTableElementReplicator : LibraryEntityReplicator<FactorRateTable, FactorRateTableElement>
    {
        protected override Func<FactorRateTableElement, bool> GetFilter()
        {
            Func<FactorRateTableElement, bool> filter = Filters.FactorRateTableElement;
            return filter;
        }

        protected override DuplicateOptionCallback<FactorRateTableElement> GetDuplicateOptionCallback()
        {
            DuplicateOptionCallback<FactorRateTableElement> callback = DuplicateOptions.FactorRateTableElement;
            return callback;
        }

        protected override IBusinessObjectCollection<FactorRateTableElement> GetCollection(FactorRateTable parent)
        {
            return parent.Elements;
        }

        protected override Core.Managers.BOManager<FactorRateTableElement> GetManager(Manager container)
        {
            return container.FactorRateTable.Element;
        }

        /// <summary>
        /// Rows go into the table their source table was copied to, so that table must already have
        /// a target counterpart.
        /// </summary>
        protected override FactorRateTable ResolveParent(FactorRateTable source)
        {
            return Services.FactorRateTable.Resolve(source);
        }

        protected override IBusinessObject FindTarget(FactorRateTableElement source, FactorRateTable targetParent)
        {
            // The source factor is resolved to its target counterpart before the lookup.
            Factor tempItem = Services.Factor.Resolve(source.Factor);
            return targetParent.Elements.Find(tempItem);
        }

        /// <summary>
        /// A row is identified by the name of its factor.
        /// </summary>
        protected override string GetItemIdentification(FactorRateTableElement item)
        {
            string result = item.Factor.Name;
            return result;
        }

        protected override void ImportContent(FactorRateTableElement source, FactorRateTableElement target, bool withNewName, bool promptForNewName, IBusinessObject newNameOriginator)
        {
            DataTransferObject dto = source.ExportContent();
            // New rows take the resolved or renamed factor; existing rows keep the factor they
            // have.
            if (target.IsNew())
            {
                if (withNewName)
                {
                    // When renaming, the factor is mapped to a newly named counterpart; the prompt
                    // flag and originator are passed through.
                    dto.FactorId = Services.Factor.ResolveNewId(dto.FactorId, promptForNewName, newNameOriginator);
                }
                else
                {
                    dto.FactorId = Services.Factor.ResolveId(dto.FactorId);
                }
            }
            else
            {
                // The existing row was found by this factor, so keeping its own id leaves the row
                // on the same factor.
                dto.FactorId = target.DataBuffer.Factor.Id;
            }

            // Only the factor id is rewritten; the rest of the DTO is imported as exported.
            target.ImportContent(dto);
        }

        /// <summary>
        /// The skip flag is ignored, so both directions use the same test.
        /// </summary>
        protected override bool IsCompatible(FactorRateTableElement source, FactorRateTableElement target, bool forSkip)
        {
            // Rows are compatible only when timescales match.
            return target.Timescale == source.Timescale;
        }
    }
}
