/*
 * Enumerates a proposal's summary field definitions as DTOs carrying id, name, data type text and
 * a Required flag, keeping the proposal collection and the proposal open while the sequence is
 * read.
 */
using System.Collections.Generic;
using VALNOTEC.ProPricer.Model;
using VALNOTEC.BELROTIX.PP9WebAPI.Import.DTOs.CE;
using System;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Import.Services
{
    public class SummaryFieldService : PP9WebAPI.Services.WorkspaceBaseService
    {
        public SummaryFieldService(Workspace workspace) : base(workspace) { }

        /// <summary>
        /// This is a deferred iterator: opening happens on the first MoveNext, and a proposal id
        /// that is not found ends the sequence empty instead of throwing.
        /// </summary>
        public IEnumerable<SummaryFieldDTO> GetSummaryFields(Guid proposalId)
        {
            Workspace.Proposals.Open();
            try
            {
                var proposal = Workspace.Proposals.Find(proposalId);

                if (proposal == null)
                {
                    yield break;
                }

                proposal.Open();

                try
                {
                    foreach (var summaryField in proposal.SummaryFieldDefinitions.Items())
                    {
                        var wbs = new SummaryFieldDTO();
                        wbs.Id = summaryField.Id.Value;
                        wbs.Name = summaryField.Name;
                        // The data type is sent as text through ToString, so the caller sees a
                        // name, not a number.
                        wbs.DataType = summaryField.DataType.ToString();
                        wbs.Required = false;

                        yield return wbs;
                    }
                }
                finally
                {
                    proposal.Close();
                }
            }
            finally
            {
                Workspace.Proposals.Close();
            }
        }
    }
}
