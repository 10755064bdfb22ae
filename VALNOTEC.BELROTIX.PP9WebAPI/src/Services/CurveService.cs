/*
 * Maps curves into CurveDTO objects, taken either from the global library or from one proposal's
 * library. Both public methods are iterators, so no work is done until the caller enumerates. In
 * the proposal variant, the lookup, the "not found" exception and Open all run on the first
 * MoveNext. Close runs in the finally block when enumeration ends, is abandoned (the enumerator is
 * disposed) or throws.
 */
using VALNOTEC.ProPricer.Model;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.BELROTIX.PP9WebAPI.DTOs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Services
{
    public class CurveService : WorkspaceBaseService
    {
        public CurveService(Workspace workspace) : base(workspace)
        {
        }

        /// <summary>
        /// Returns all the curves in the global library
        /// </summary>
        /// <returns></returns>
        public IEnumerable<CurveDTO> GetCurves()
        {
            foreach (var curve in Workspace.GlobalLibrary.Curves.Items(false))
            {
                yield return CreateCurveDTO(curve);
            }
        }

        /// <summary>
        /// Returns all the curves in the specified proposal
        /// </summary>
        /// <returns></returns>
        public IEnumerable<CurveDTO> GetCurvesByProposal(Guid proposalId)
        {
            // Because this is an iterator, an unknown id throws only when enumeration starts, not
            // when the method is called.
            var proposal = Workspace.Proposals.Find(proposalId);
            if (proposal == null)
            {
                throw new Exception(string.Format("Proposal {0} not found", proposalId));
            }
            proposal.Open();
            try
            {
                // The proposal stays open for as long as the caller keeps enumerating.
                foreach (var curve in proposal.Library.Curves.Items(false))
                {
                    yield return CreateCurveDTO(curve);
                }
            }
            finally
            {
                proposal.Close();
            }
        }

        private CurveDTO CreateCurveDTO(Curve curve)
        {
            var curveDto = new CurveDTO();
            curveDto.Name = curve.Name;
            curveDto.Description = curve.Description;
            curveDto.Type = curve.Type.ToString();
            // ToArray gives the DTO its own new array of the weights.
            curveDto.Weights = curve.Weights.ToArray();
            return curveDto;
        }
    }
}
