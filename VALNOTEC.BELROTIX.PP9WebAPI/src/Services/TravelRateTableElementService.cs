/*
 * Converts travel rate table elements into TravelRateTableElementDTOs, each with an array of
 * expenses carrying three rate sets and their override flags. The global variant finds the table
 * by name in the global library. The proposal variant opens the proposal, then its
 * TravelRateTable, and closes them in reverse order through nested finally blocks. Both are lazy
 * iterators, so opening and closing happen while the caller enumerates. Passing a proposal down
 * the chain selects the proposal-aware RateInfo.Load overload for each expense.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.BELROTIX.PP9WebAPI.DTOs;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Services
{
    public partial class TravelRateTableElementService : WorkspaceBaseService
    {
        public TravelRateTableElementService(Workspace workspace) : base(workspace)
        {
        }

        /// <summary>
        /// Returns the detail records for a travel rate table when provided a travel rate table name
        /// </summary>
        /// <param name="rateTableName"></param>
        /// <returns></returns>
        public IEnumerable<TravelRateTableElementDTO> GetTravelRateTableElements(string rateTableName)
        {
            // Matching follows the rules of TravelRateTables.Find, not an explicit
            // case-insensitive comparison like the other services use.
            var table = Workspace.GlobalLibrary.TravelRateTables.Find(rateTableName);
            if (table == null)
            {
                // An unknown table gives an empty sequence without opening anything.
                yield break;
            }
            table.Open();
            try
            {
                foreach (var element in table.Elements.Items(false))
                {
                    yield return CreateTravelRateTableElementData(element);
                }
            }
            finally
            {
                // Runs when enumeration completes or the caller disposes the enumerator early.
                table.Close();
            }
        }

        /// <summary>
        /// Returns the detail records of the travel rate table and the detail records of all the travel rate table overrides
        /// </summary>
        /// <param name="proposalId"></param>
        /// <returns></returns>
        public IEnumerable<TravelRateTableElementDTO> GetTravelRateTableElementsByProposal(Guid proposalId)
        {
            var proposal = Workspace.Proposals.Find(proposalId);
            if (proposal == null)
            {
                // Thrown on the first MoveNext, before anything is opened.
                throw new Exception(string.Format("Proposal {0} not found", proposalId));
            }
            proposal.Open();
            try
            {
                // The table is read only after the proposal is open.
                var table = proposal.TravelRateTable;
                if (table == null)
                {
                    // The outer finally still closes the proposal when there is no table.
                    yield break;
                }
                table.Open();
                try
                {
                    foreach (var element in table.Elements.Items(false))
                    {
                        // Only this proposal path skips elements without a resource; the global
                        // path passes every element through.
                        if (element.Resource != null)
                        {
                            yield return CreateTravelRateTableElementData(element, proposal);
                        }
                    }
                }
                finally
                {
                    table.Close();
                }
            }
            finally
            {
                proposal.Close();
            }
        }

        /// <summary>
        /// A null proposal picks the expense overload without a proposal; otherwise the
        /// proposal-aware one is used.
        /// </summary>
        private TravelRateTableElementDTO CreateTravelRateTableElementData(TravelRateTableElement element, Proposal proposal = null)
        {
            return new TravelRateTableElementDTO
            {
                TravelName = element.Travel.Name,
                TravelDescription = element.Travel.Description,
                ResourceName = element.Resource.GetNameOrDefault(),
                Comments = element.Comments,
                Expenses = proposal != null ? GetTravelRateTableElementExpenses(element, proposal) : GetTravelRateTableElementExpenses(element),
                ResourceFields = GetResourceFields(element.ResourceFields),
            };
        }

        /// <summary>
        /// Builds one DTO per expense of the element, in the order of element.Expenses, using a
        /// fresh RateInfo for each expense so no rates carry over.
        /// </summary>
        private TravelRateTableElementExpenseDTO[] GetTravelRateTableElementExpenses(TravelRateTableElement element)
        {
            var result = new List<TravelRateTableElementExpenseDTO>();
            foreach (var expense in element.Expenses)
            {
                var rate = new RateInfo();
                var expenseDto = new TravelRateTableElementExpenseDTO();
                expenseDto.ExpenseName = expense.Definition.Name;
                expenseDto.Position = expense.Definition.Position;
                expenseDto.IsDefaultRateOverride = false;

                // Load fills all three rate sets and their override flags at once; the lines below
                // only copy them into the DTO.
                rate.Load(Workspace, element, expense);
                // The primary default rate is a non-nullable double, while the second and third
                // defaults are nullable.
                expenseDto.RateInfo = new RateInfoDTO { DefaultRate = rate.DefaultRate, Rates = rate.Rates };
                expenseDto.RateInfo2 = new RateInfoDTO { DefaultRate = rate.DefaultRate2, Rates = rate.Rates2 };
                expenseDto.RateInfo3 = new RateInfoDTO { DefaultRate = rate.DefaultRate3, Rates = rate.Rates3 };
                expenseDto.IsDefaultRateOverride = rate.IsDefaultRateOverride;
                expenseDto.IsDefaultRate2Override = rate.IsDefaultRate2Override;
                expenseDto.IsDefaultRate3Override = rate.IsDefaultRate3Override;

                expenseDto.ResourceName = expense.Resource.GetNameOrDefault();
                expenseDto.ResourceFields = GetResourceFields(expense.ResourceFields);
                result.Add(expenseDto);
            }
            return result.ToArray();
        }

        /// <summary>
        /// Same mapping as the overload above, but passes the proposal to Load; a change to one
        /// usually needs the same change in the other.
        /// </summary>
        private TravelRateTableElementExpenseDTO[] GetTravelRateTableElementExpenses(TravelRateTableElement element, Proposal proposal)
        {
            var result = new List<TravelRateTableElementExpenseDTO>();
            foreach (var expense in element.Expenses)
            {
                var rate = new RateInfo();
                var expenseDto = new TravelRateTableElementExpenseDTO();
                expenseDto.ExpenseName = expense.Definition.Name;
                expenseDto.Position = expense.Definition.Position;

                // The proposal-aware Load is used here.
                rate.Load(Workspace, element, expense, proposal);
                expenseDto.RateInfo = new RateInfoDTO { DefaultRate = rate.DefaultRate, Rates = rate.Rates };
                expenseDto.RateInfo2 = new RateInfoDTO { DefaultRate = rate.DefaultRate2, Rates = rate.Rates2 };
                expenseDto.RateInfo3 = new RateInfoDTO { DefaultRate = rate.DefaultRate3, Rates = rate.Rates3 };
                expenseDto.IsDefaultRateOverride = rate.IsDefaultRateOverride;
                expenseDto.IsDefaultRate2Override = rate.IsDefaultRate2Override;
                expenseDto.IsDefaultRate3Override = rate.IsDefaultRate3Override;

                expenseDto.ResourceName = expense.Resource.GetNameOrDefault();
                expenseDto.ResourceFields = GetResourceFields(expense.ResourceFields);
                result.Add(expenseDto);
            }
            return result.ToArray();
        }

        /// <summary>
        /// Flattens resource fields into name to text, leaving out empty or null text.
        /// Dictionary.Add throws if two definitions have the same Name.
        /// </summary>
        private Dictionary<string, string> GetResourceFields(IResourceFieldCollection source)
        {
            var result = new Dictionary<string, string>();
            foreach (KeyValuePair<IResourceFieldDefinition, IResourceFieldStandardValue> keyValuePair in source)
            {
                if (!string.IsNullOrEmpty(keyValuePair.Value.GetText()))
                {
                    result.Add(keyValuePair.Key.Name, keyValuePair.Value.GetText());
                }
            }
            return result;
        }

        private partial class RateInfo
        {
            /// <summary>
            /// Starts at 0, unlike defaultRate2 and defaultRate3, which start as null until Load
            /// sets them.
            /// </summary>
            private double defaultRate;
            private bool isDefaultRateOverride;
            private double? defaultRate2;
            private bool isDefaultRate2Override;
            private double? defaultRate3;
            private bool isDefaultRate3Override;

            /// <summary>
            /// This RateInfo is separate from the one nested in DirectRateTableElementService, and
            /// it has three rate sets instead of one.
            /// </summary>
            public double DefaultRate => this.defaultRate;
            public bool IsDefaultRateOverride => this.isDefaultRateOverride;
            public Dictionary<DateTime, RateInfoValueDTO> Rates => this.rates;
            public double? DefaultRate2 => this.defaultRate2;
            public bool IsDefaultRate2Override => this.isDefaultRate2Override;
            public Dictionary<DateTime, RateInfoValueDTO> Rates2 => this.rates2;
            public double? DefaultRate3 => this.defaultRate3;
            public bool IsDefaultRate3Override => this.isDefaultRate3Override;
            public Dictionary<DateTime, RateInfoValueDTO> Rates3 => this.rates3;

            /// <summary>
            /// All three dictionaries start empty, so Rates, Rates2 and Rates3 are never null.
            /// </summary>
            private Dictionary<DateTime, RateInfoValueDTO> rates = new Dictionary<DateTime, RateInfoValueDTO>();
            private Dictionary<DateTime, RateInfoValueDTO> rates2 = new Dictionary<DateTime, RateInfoValueDTO>();
            private Dictionary<DateTime, RateInfoValueDTO> rates3 = new Dictionary<DateTime, RateInfoValueDTO>();
        }
    }
}
