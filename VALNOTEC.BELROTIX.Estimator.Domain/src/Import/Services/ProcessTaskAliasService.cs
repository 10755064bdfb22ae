using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
    /// <summary>
    /// Represents a service used to execute a processing task about resource alias
    /// </summary>
    public sealed class ProcessTaskAliasService : IProcessTaskAliasService
    {
        /// <summary>
        /// Initializes a new instance of task process alias service
        /// </summary>
        /// <param name="provider">The service provider</param>
        /// <exception cref="ArgumentNullException">if <paramref name="provider"/> is null</exception>
        public ProcessTaskAliasService(IServiceProvider provider)
        {
            if (provider == null)
            {
                throw new ArgumentNullException("provider");
            }
            this.provider = provider;
        }
        /// <summary>
        /// Executes a task for process alias information
        /// </summary>
        /// <param name="aliasInfo">The alias information to process</param>
        /// <param name="identity">The resource identity that owned the alias</param>
        /// <param name="aliasIds">The collection of alias identifiers processed in same task</param>
        /// <param name="pbsAliases">The collection of pbs aliases processed in same task</param>
        /// <returns>The result of process task</returns>
        /// <exception cref="ArgumentNullException">if <paramref name="aliasInfo"/> is null, 
        /// or if <paramref name="identity"/> is null
        /// or if <paramref name="aliasIds"/> is null
        /// or if <paramref name="pbsAliases"/> is null</exception>
        public async Task<ProcessTaskAliasResult> Process(AliasInfo aliasInfo,ResourceIdentity identity,
            IList<Guid> aliasIds,            
            IList<ResourceAlias> pbsAliases)
        {
            // These checks run before any repository access, so bad arguments fail fast and no
            // database call is made.
            if (aliasInfo == null)
            {
                throw new ArgumentNullException("aliasInfo");
            }
            if (aliasIds == null)
            {
                throw new ArgumentNullException("aliasIds");
            }
            if (identity == null)
            {
                throw new ArgumentNullException("identity");
            }
            if (pbsAliases == null)
            {
                throw new ArgumentNullException("pbsAliases");
            }

            // gets the repositories used in the process
            var aliasRepository = provider.GetService<IResourceAliasRepository>();

            // retrieves all aliases associated to the PBS
            var retrievedAliases = await aliasRepository.FindByPBSAsync(aliasInfo.PBS.Id);

            // gets total aliases and generate the alias name
            var totalAliases = pbsAliases.Concat(retrievedAliases);
            // The name must be generated before the match loop, since the loop compares against
            // AliasName.
            aliasInfo.GenerateAliasName(totalAliases, identity);

            // verify if the alias information is already used, in this case copies
            // the value retrieved from the database
            var update = false;
            // The first alias with an equal name wins; in-task aliases are checked before stored
            // ones because they come first in the sequence.
            foreach (var item in totalAliases)
            {
                // The name comparison is ordinal and case-sensitive, and item.Name must not be
                // null.
                if (item.Name.Equals(aliasInfo.AliasName))
                {
                    // update the alias information using the identifier of the alias found
                    aliasInfo.Update(item.Id);
                    update = true;
                    break;
                }
            }

            // verify the Id of alias retrieved is already used in the same task
            var exists = aliasIds.Contains(aliasInfo.Id);
            // A duplicate returns a failure result without adding the Id, so aliasIds lists only
            // the aliases accepted so far.
            if (exists)
            {
                // there is a duplicated id into same file
                return new ProcessTaskAliasResult("Duplicated alias Id found in same task");
            }

            // store the id of alias
            aliasIds.Add(aliasInfo.Id);
            // process completed with success
            return new ProcessTaskAliasResult(aliasInfo, update);
        }
        // the service provider
        private readonly IServiceProvider provider;
    }
}
