/*
 * Lists the travel entries of the global library or fetches one by name, copying only the name and
 * description into a DTO.
 */
using VALNOTEC.ProPricer.Model;
using VALNOTEC.BELROTIX.PP9WebAPI.DTOs;
using VALNOTEC.ProPricer.General;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Services
{
    public class TravelService : WorkspaceBaseService
    {
        public TravelService(Workspace workspace) : base(workspace)
        {
        }

        /// <summary>
        /// Iterator: the library is read lazily as the caller enumerates.
        /// </summary>
        public IEnumerable<TravelDTO> GetTravels()
        {
            foreach (var travel in Workspace.GlobalLibrary.Travels.Items())
            {
                yield return CreateTravelData(travel);
            }
        }

        public TravelDTO GetTravel(string travelName)
        {
            Travel travel = Workspace.GlobalLibrary.Travels.Find(travelName);

            // A name that Find does not match throws ProPricerException carrying that name,
            // instead of returning null.
            if (travel == null) { throw new ProPricerException($"Travel Rate Table '{travelName}' not found."); }

            return CreateTravelData(travel);
        }

        private TravelDTO CreateTravelData(VALNOTEC.ProPricer.Model.Travel travel)
        {
            return new TravelDTO()
            {
                Name = travel.Name,
                Description = travel.Description
            };
        }
    }
}
