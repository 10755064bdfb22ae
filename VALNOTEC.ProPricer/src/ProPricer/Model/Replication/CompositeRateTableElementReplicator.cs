/*
 * Replicates the elements of a composite rate table into the matching table in the target. An
 * element is identified by its resource, not by a name. ResolveParent maps the source table to its
 * target counterpart, and FindTarget looks for the element whose resource maps to the source
 * element's resource. ImportContent copies the exported data after rewriting its resource and rate
 * references to target ids. IsCompatible compares BTL position, rate type and currency to decide
 * whether one element can take the place of another.
 */
using System;
using System.Linq;
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Replication
{
    using DataTransferObject = Data.Core.DTO.CompositeRateTableElementData;
    using ParentEntity = Data.Core.DTO.CompositeRateTableData;
    using Manager = Core.Managers.LibraryEntityManager;

    internal class CompositeRateTableElementReplicator : LibraryEntityReplicator<CompositeRateTable, CompositeRateTableElement>
    {
        protected override Func<CompositeRateTableElement, bool> GetFilter()
        {
            Func<CompositeRateTableElement, bool> filter = Filters.CompositeRateTableElement;
            return filter;
        }

        protected override DuplicateOptionCallback<CompositeRateTableElement> GetDuplicateOptionCallback()
        {
            DuplicateOptionCallback<CompositeRateTableElement> callback = DuplicateOptions.CompositeRateTableElement;
            return callback;
        }

        protected override IBusinessObjectCollection<CompositeRateTableElement> GetCollection(CompositeRateTable parent)
        {
            return parent.Elements;
        }

        protected override Core.Managers.BOManager<CompositeRateTableElement> GetManager(Manager container)
        {
            return container.ResourceRateTable.CompositeRateTable.Element;
        }

        protected override CompositeRateTable ResolveParent(CompositeRateTable source)
        {
            return Services.CompositeRateTable.Resolve(source);
        }

        /// <summary>
        /// An element has no name of its own, so the match is made by mapping the source resource
        /// into the target first and then searching the target table's elements for that resource.
        /// </summary>
        protected override IBusinessObject FindTarget(CompositeRateTableElement source, CompositeRateTable targetParent)
        {
            Resource tempItem = Services.Resource.Resolve(source.Resource);
            return targetParent.Elements.Find(tempItem);
        }

        protected override string GetItemIdentification(CompositeRateTableElement item)
        {
            string result = item.Resource.Name;
            return result;
        }

        protected override void ImportContent(CompositeRateTableElement source, CompositeRateTableElement target, bool withNewName, bool promptForNewName, IBusinessObject newNameOriginator)
        {
            DataTransferObject dto = source.ExportContent();
            // A new element takes the source resource, mapped either to a newly named copy or to
            // its existing counterpart. An element that already exists keeps its own resource, so
            // overwriting never moves it to another resource.
            if (target.IsNew())
            {
                if (withNewName)
                {
                    dto.ResourceId = Services.Resource.ResolveNewId(dto.ResourceId, promptForNewName, newNameOriginator);
                }
                else
                {
                    dto.ResourceId = Services.Resource.ResolveId(dto.ResourceId);
                }
            }
            else
            {
                dto.ResourceId = target.DataBuffer.Resource.Id;
            }

            PrepareContent(dto, source, target);
            target.ImportContent(dto);
        }

        /// <summary>
        /// Rates refer to resources by source id. Each id is rewritten by finding that resource's
        /// element in the source parent's base rate table, resolving the element into the target
        /// and taking its resource id, so the rates follow the target's base table.
        /// </summary>
        private void PrepareContent(DataTransferObject dto, CompositeRateTableElement source, CompositeRateTableElement target)
        {
            Services.PrepareDto(dto, source);
            Services.PrepareDto(ref dto.Rates, sourceResourceId =>
            {
                Resource sourceResource = Services.Resource.GetSource(sourceResourceId);
                IResourceRateTableElement baseElement = source.Parent.BaseRateTable.Elements.Find(sourceResource).Value();
                return Services.Resolve(baseElement).Resource.Id;
            });
        }

        /// <summary>
        /// For a skip the source must be able to switch to the target; otherwise the direction is
        /// reversed. For example, overwriting a target at BTL position 3 with a source at 2 checks
        /// CanSwitch(target, source), which gives 3 &gt;= 2.
        /// </summary>
        protected override bool IsCompatible(CompositeRateTableElement source, CompositeRateTableElement target, bool forSkip)
        {
            if (!forSkip)
                return CanSwitch(target, source);
            return CanSwitch(source, target);
        }

        /// <summary>
        /// All three must hold: the position may not rise, CanSafeSwitchTo must accept the rate
        /// type change, and the currencies must be equal.
        /// </summary>
        private static bool CanSwitch(CompositeRateTableElement from, CompositeRateTableElement to)
        {
            bool result = from.BTLPosition >= to.BTLPosition &&
                          Data.DataExtensions.CanSafeSwitchTo(from.RateType, to.RateType) &&
                          from.RateCurrency == to.RateCurrency;
            return result;
        }
    }
}
