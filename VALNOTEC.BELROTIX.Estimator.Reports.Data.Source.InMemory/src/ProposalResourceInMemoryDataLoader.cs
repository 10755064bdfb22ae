/*
 * Builds the sample Resource list from static Data values and returns it as an already-completed
 * task. GetDataCore calls Add once for each resource, from R1 to R8. Add copies the name,
 * description, rate type, type and class onto a new Resource, stores the alias Guid as SourceId
 * and the breakdown item as PBSId, and then appends the Resource. Each PBSId is one of the
 * breakdown ids that the breakdown loader also uses, which links each resource to an item in that
 * tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Source
{
    /// <summary>
    /// Supplies eight sample resources, each tied to one breakdown item.
    /// </summary>
    [DataLoaderName(nameof(Resource))]
    public class ProposalResourceInMemoryDataLoader : EstimatorDataLoader<IEnumerable<Resource>>
    {
        /// <summary>
        /// The context is never read, so every call returns the same eight resources.
        /// </summary>
        protected override Task<IEnumerable<Resource>> GetDataCore(EstimatorDataRuntimeContext context)
        {
            // A new list and new Resource objects are made on each call, so a change a caller
            // makes to one result does not show in the next.
            List<Resource> result = new List<Resource>();

            // Three resources sit on 1.1.1 and two on 1.1.2. 1.2, 1.2.2 and 2.1.1 get one each,
            // and 1, 1.1, 1.2.1, 2 and 2.1 get none.
            Add(result, Data.R1AliasId, Data.R1Name, Data.R1Description, Data.R1RateType, Data.R1Type, Data.R1Class, Data.PBS111Id);
            Add(result, Data.R2AliasId, Data.R2Name, Data.R2Description, Data.R2RateType, Data.R2Type, Data.R2Class, Data.PBS111Id);
            Add(result, Data.R3AliasId, Data.R3Name, Data.R3Description, Data.R3RateType, Data.R3Type, Data.R3Class, Data.PBS111Id);
            // R4 and R5 go on 1.1.2, the sibling of 1.1.1 under 1.1.
            Add(result, Data.R4AliasId, Data.R4Name, Data.R4Description, Data.R4RateType, Data.R4Type, Data.R4Class, Data.PBS112Id);
            Add(result, Data.R5AliasId, Data.R5Name, Data.R5Description, Data.R5RateType, Data.R5Type, Data.R5Class, Data.PBS112Id);
            // R6 is the only resource on an item that has children: 1.2 is the parent of 1.2.1 and
            // 1.2.2.
            Add(result, Data.R6AliasId, Data.R6Name, Data.R6Description, Data.R6RateType, Data.R6Type, Data.R6Class, Data.PBS12Id);
            Add(result, Data.R7AliasId, Data.R7Name, Data.R7Description, Data.R7RateType, Data.R7Type, Data.R7Class, Data.PBS122Id);
            // R8 is the only resource in the second root tree, and it sits on that tree's deepest
            // item, 2.1.1.
            Add(result, Data.R8AliasId, Data.R8Name, Data.R8Description, Data.R8RateType, Data.R8Type, Data.R8Class, Data.PBS211Id);

            // AsEnumerable only changes the static type to match the loader's result type. The
            // same list object is returned.
            return System.Threading.Tasks.Task.FromResult(result.AsEnumerable());
        }

        /// <summary>
        /// The pbs parameter is an EntityId while the breakdown ids are Guids, so each call relies
        /// on a conversion from Guid to EntityId.
        /// </summary>
        private void Add(List<Resource> list, Guid alias, string name, string description, string rateType,
                         string type, string className, EntityId pbs)
        {
            // The alias goes into SourceId. No Id is set, so Id keeps whatever value the Resource
            // type gives it by default.
            var item = new Resource
                           {
                               Name = name,
                               Description = description,
                               RateType = rateType,
                               Type = type,
                               Class = className,
                               PBSId = pbs,
                               SourceId = alias
                           };
            // Items are appended in call order, so the result lists R1 through R8 in that order.
            list.Add(item);
        }
    }
}
