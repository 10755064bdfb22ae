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
    /// Represents a service used to execute a processing task about travel
    /// </summary>
    public sealed class ProcessTaskTravelService : IProcessTaskTravelService
    {
        /// <summary>
        /// Initializes a new instance of task process travel service
        /// </summary>
        /// <param name="provider">The service provider</param>
        /// <exception cref="ArgumentNullException">if <paramref name="provider"/> is null</exception>
        public ProcessTaskTravelService(IServiceProvider provider)
        {
            // The provider is required because every Process call resolves the travel repository
            // from it.
            if (provider == null)
            {
                throw new ArgumentNullException("provider");
            }
            this.provider = provider;
        }
        /// <summary>
        /// Executes a task for process travel information
        /// </summary>
        /// <param name="travelInfo">The travel information to process</param>            
        /// <param name="travelIds">The collection of travel identifiers processed in same task</param>
        /// <param name="pbsTravels">The collection of pbs travels processed in same task</param>
        /// <returns>The result of process task</returns>
        /// <exception cref="ArgumentNullException">if <paramref name="travelInfo"/> is null, 
        /// or if <paramref name="travelIds"/> is null</exception>
        public async Task<ProcessTaskTravelResult> Process(TravelInfo travelInfo,
            IList<Guid> travelIds,            
            IList<Travel> pbsTravels)
        {
            // pbsTravels is not checked, unlike the other arguments; a null one throws when it is
            // concatenated below.
            if (travelInfo == null)
            {
                throw new ArgumentNullException("travelInfo");
            }
            if (travelIds == null)
            {
                throw new ArgumentNullException("travelIds");
            }
            
            // gets the repositories used in the process
            var travelRepository = provider.GetService<ITravelRepository>();

            // retrieves all travels associated to the PBS
            var retrievedTravels = await travelRepository.FindByPBSAsync(travelInfo.PBS.Id);


            // concat pbs travels in the process and travels retrieved from database
            var concatTravels = pbsTravels.Concat(retrievedTravels);

            // verify if travel info is already used into same task/PBS (same name)
            // in this case assign the retrieved travel info from the database            
            var update = false;
            // The first name match wins; if several share a name, only the first one's Id is used.
            foreach (var item in concatTravels)
            {
                // The cast allows item.Name to be a non-string type, and == compares with ordinal,
                // case-sensitive string equality.
                if ((string)item.Name == travelInfo.Name)
                {
                    // update the travel information using the identifier of the travel found
                    travelInfo.Update(item.Id);
                    update = true;
                    break;
                }
            }

            // verify the Id of travel retrieved is already used in the same task
            var exists = travelIds.Contains(travelInfo.Id);
            // A duplicate is rejected without adding the Id again, so travelIds holds only
            // accepted travels.
            if (exists)
            {
                // there is a duplicated id into same file
                return new ProcessTaskTravelResult("Duplicated travel Id found in same task");
            }

            // store the id of travel
            travelIds.Add(travelInfo.Id);
            // process completed with success
            return new ProcessTaskTravelResult(travelInfo, update);
        }
        // the service provider
        private readonly IServiceProvider provider;
    }
}
