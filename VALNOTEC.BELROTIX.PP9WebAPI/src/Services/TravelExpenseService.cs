/*
 * Exposes travel expense definitions from the global library, from a single proposal's library, or
 * one at a time by name. Each is mapped to a DTO that carries its type and default quantity
 * formula as text.
 */
using VALNOTEC.ProPricer.Model;
using VALNOTEC.BELROTIX.PP9WebAPI.DTOs;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Services
{
    public class TravelExpenseService : WorkspaceBaseService
    {
        public TravelExpenseService(Workspace workspace) : base(workspace)
        {
        }

        public IEnumerable<TravelExpenseDTO> GetTravelExpenses()
        {
            foreach (var expense in Workspace.GlobalLibrary.TravelExpenseDefinitions.Items())
            {
                yield return CreateTravelExpenseData(expense);
            }
        }

        /// <summary>
        /// Being an iterator, nothing here runs until enumeration begins. Then the proposal is
        /// looked up (or an Exception is thrown), opened, and closed in the finally once
        /// enumeration finishes or is abandoned through Dispose.
        /// </summary>
        public IEnumerable<TravelExpenseDTO> GetTravelExpensesByProposal(Guid proposalId)
        {
            var proposal = Workspace.Proposals.Find(proposalId);

            if (proposal == null) { throw new Exception($"Proposal {proposalId} not found"); }

            proposal.Open();
            try
            {
                foreach (var expense in proposal.Library.TravelExpenseDefinitions.Items())
                {
                    yield return CreateTravelExpenseData(expense);
                }
            }
            finally
            {
                proposal.Close();
            }
        }

        public TravelExpenseDTO GetTravelExpense(string expenseName)
        {
            // Unlike the list methods, a missing name throws ProPricerException at call time
            // rather than during enumeration.
            var expense = Workspace.GlobalLibrary.TravelExpenseDefinitions.Find(expenseName);

            if(expense == null) { throw new ProPricer.General.ProPricerException($"TravelExpense Rate Table '{expenseName}' not found."); }

            return CreateTravelExpenseData(expense);
        }

        /// <summary>
        /// Type and DefaultQtyFormula are converted with ToString, so the DTO carries plain
        /// strings.
        /// </summary>
        private TravelExpenseDTO CreateTravelExpenseData(VALNOTEC.ProPricer.Model.TravelExpenseDefinition expense)
        {
            return new TravelExpenseDTO()
            {
                Index = expense.Index,
                Name = expense.Name,
                Position = expense.Position,
                Type = expense.Type.ToString(),
                DefaultQuantityFormula = expense.DefaultQtyFormula.ToString()
            };
        }
    }
}
