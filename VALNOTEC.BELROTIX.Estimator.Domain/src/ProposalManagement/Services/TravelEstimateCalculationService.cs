using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.ProPricer.Data;
using System;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed partial class TravelEstimateCalculationService
    {
        /// <summary>
        /// Stays null until Load runs, and EnsureCanCalculate depends on that to detect a service
        /// that was never loaded.
        /// </summary>
        private TravelEstimateCostCalculator calculator;
        private TravelRateTableSnapshot travelRateTable;
        private TravelExpenseLibrarySnapshot expenseLibrary;
        /// <summary>
        /// The proposal period, fiscal offset and time frame are only stored here and are not
        /// passed on to the calculator built in Load.
        /// </summary>
        private Period proposalPeriod;
        private int fiscalOffset;


        private TimeFrame timeFrame = TimeFrame.Undefined;

        /// <summary>
        /// Creates a new instance of <see cref="TravelEstimateCalculationService"/> class.
        /// </summary>
        public TravelEstimateCalculationService()
        {
        }

        /// <summary>
        /// Load the data to make calculations. 
        /// </summary>
        public void Load(
              EntityId proposalId
            , TravelRateTableSnapshot travelRateTable
            , TravelExpenseLibrarySnapshot expenseLibrary
            , ProposalTravelInfoSnapshot proposalTravelInfo)
        {
            this.travelRateTable = travelRateTable ?? throw new ArgumentNullException(nameof(travelRateTable));
            this.expenseLibrary = expenseLibrary ?? throw new ArgumentNullException(nameof(expenseLibrary));
            // The travel info is passed straight to the calculator, so it has to be checked before
            // the calculator is constructed.
            var settings = proposalTravelInfo ?? throw new ArgumentNullException(nameof(proposalTravelInfo));
            // Every call to Load builds a new calculator, so nothing left from an earlier
            // calculation carries over.
            this.calculator = new TravelEstimateCostCalculator(this.travelRateTable, this.expenseLibrary, settings);
        }




        /// <summary>
        /// Set the current <see cref="TimeFrame"/> of the proposal.
        /// </summary>
        /// <param name="timeFrame">Time frame</param>
        public void SetTimeFrame(TimeFrame timeFrame)
        {
            this.timeFrame = timeFrame;
        }


        /// <summary>
        /// Set proposal properties
        /// </summary>
        /// <param name="proposalStart"> Proposal start </param>
        /// <param name="proposalEnd"> Proposal end </param>
        /// <param name="fiscalOffset"> Fiscal offset </param>
        public void SetProposalProperties(DateTime proposalStart, DateTime proposalEnd, int fiscalOffset)
        {
            proposalPeriod = new Period(proposalStart, proposalEnd, TimeUnit.Day);
            this.fiscalOffset = fiscalOffset;
        }

        /// <summary>
        /// Ensure that the calculation data are loaded.
        /// </summary>
        private void EnsureCanCalculate()
        {
            // The calculator is checked first because Load creates it last, so a failed or missing
            // Load surfaces here.
            if (calculator == null)
            {
                throw new InvalidOperationException("Travel Estimate Cost Calculator not loaded. Did you forget to call Load?.");
            }

            if (travelRateTable == null)
            {
                throw new InvalidOperationException("No travel rate table data to calcualte travel estimate. Did you forget to call Load?.");
            }

            if (expenseLibrary == null)
            {
                throw new InvalidOperationException("No expense library data to calcualte travel estimate. Did you forget to call Load?.");
            }
        }

        /// <summary>
        /// Get estimate information for <paramref name="estimate"/> based on destination from <paramref name="travel"/>.
        /// </summary>
        /// <param name="estimate">Estimate</param>
        /// <param name="travel">Travel</param>
        /// <param name="trips">Number of trips.</param>
        /// <returns>
        /// <see cref="TravelEstimateCostInfo"/> that contains calculation information.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// estimate was null.
        /// travel was null.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// travel rate table zone was null.
        /// travel rate table element was null for destination of travel.
        /// expense library was null.
        /// expense with id of travel expense info was not found.
        /// </exception>
        public TravelEstimateCostInfo GetCostInfo(TravelEstimateSnapshot estimate, TravelSnapshot travel, double trips = 0d)
        {
            // The loaded state is checked before the travel argument, so calling without Load
            // gives InvalidOperationException even when travel is null.
            this.EnsureCanCalculate();

            if (travel == null)
            {
                throw new ArgumentNullException(nameof(travel));
            }

            // The travel's destination id is read without a null check, so the travel must have a
            // destination with a value.
            return GetCostInfo(estimate, travel.Destination.Id.Value, trips);
        }

        /// <summary>
        /// Get estimate information for <paramref name="estimate"/> based on <paramref name="destination"/> id.
        /// </summary>
        /// <param name="estimate">Estimate</param>
        /// <param name="destination">Destination id</param>
        /// <param name="trips">Number of trips.</param>
        /// <returns>
        /// <see cref="TravelEstimateCostInfo"/> that contains the calculation information.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// estimate was null.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// travel rate table zone was null.
        /// travel rate table element was null for <paramref name="destination"/>.
        /// expense library was null.
        /// expense with id of travel expense info was not found.
        /// </exception>
        public TravelEstimateCostInfo GetCostInfo(TravelEstimateSnapshot estimate, Guid destination, double trips = 0d)
        {
            this.EnsureCanCalculate();

            // An unknown destination id produces a null element, which the element-based overload
            // has to deal with.
            var element = travelRateTable.Destinations.FirstOrDefault(d => d.Destination.Id == destination);
            return GetCostInfo(estimate, element, trips);
        }

        /// <summary>
        /// Get estimate information for <paramref name="estimate"/> with the rates of <paramref name="element"/>.
        /// </summary>
        /// <exception cref="InvalidOperationException">
        /// travel rate table element was null.
        /// </exception>
        public TravelEstimateCostInfo GetCostInfo(TravelEstimateSnapshot estimate, TravelRateTableSnapshot.DestinationElementSnapshot element, double trips = 0d)
        {
            this.EnsureCanCalculate();

            if (element == null)
            {
                throw new InvalidOperationException("No travel rate table element for the destination.");
            }

            calculator.Set(estimate, element);

            var result = calculator.GetCostInfo();
            result.Trips = trips;

            return result;
        }

        /// <summary>
        /// Get travel estimate cost info for <paramref name="people"/> and <paramref name="days"/> at
        /// the destination, with no estimate values.
        /// </summary>
        /// <exception cref="InvalidOperationException">
        /// travel rate table element was null for <paramref name="destinationId"/>.
        /// </exception>
        public TravelEstimateCostInfo GetCostInfoByDestination(Guid destinationId, short people = 1, double days = 1, double trips = 0)
        {
            this.EnsureCanCalculate();

            var element = travelRateTable.Destinations.FirstOrDefault(d => d.Destination.Id == destinationId) ??
                throw new InvalidOperationException("No travel rate table element for the destination.");

            calculator.Set(element, people, days);

            var result = calculator.GetCostInfo();
            result.Trips = trips;

            return result;
        }

        /// <summary>
        /// Get travel estimate cost info with parameters.
        /// </summary>
        /// <param name="destinationId">Destination id</param>
        /// <param name="people">people</param>
        /// <param name="days">days</param>
        /// <param name="trips">Trips</param>
        /// <exception cref="InvalidOperationException">
        /// travel rate table zone was null.
        /// travel rate table element was null for destination of travel.
        /// expense library was null.
        /// expense with id of travel expense info was not found.
        /// </exception>
        public TravelEstimateCostInfo GetCostInfoByTrip(Guid destinationId, short people = 1, double days = 1, double trips = 0)
        {
            // The defaults describe one person for one day, and zero trips gives a TotalCost of 0
            // while TripCost still holds the per-trip amount.
            this.EnsureCanCalculate();

            return GetCostInfoByDestination(destinationId, people, days, trips);
        }
    }
}
