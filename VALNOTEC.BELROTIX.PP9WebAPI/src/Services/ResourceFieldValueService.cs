/*
 * Lists the standard values of a resource field definition as ResourceFieldValueDTOs. The
 * definition is found by case-insensitive name, either in the global library or in a proposal's
 * library. Both methods are lazy iterators: an unknown field name gives an empty sequence, and an
 * unknown proposal id throws on the first MoveNext. In the proposal variant, the proposal stays
 * open while the caller enumerates and is closed by finally.
 */
using VALNOTEC.ProPricer.Model;
using VALNOTEC.BELROTIX.PP9WebAPI.DTOs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Services
{
    public class ResourceFieldValueService : WorkspaceBaseService
    {
        public ResourceFieldValueService(Workspace workspace) : base(workspace)
        {
        }

        /// <summary>
        /// Returns all the resource field values for the specified resource field in the global library
        /// </summary>
        /// <returns></returns>
        public IEnumerable<ResourceFieldValueDTO> GetResourceFieldValues(string resourceFieldName)
        {
            var resourceFieldDefinition = Workspace.GlobalLibrary.ResourceFieldDefinitions.Items(false)
                .FirstOrDefault(t => t.Name.Equals(resourceFieldName, StringComparison.InvariantCultureIgnoreCase));

            if (resourceFieldDefinition == null)
            {
                // A missing definition ends the sequence with no items; nothing was opened.
                yield break;
            }

            foreach (var value in resourceFieldDefinition.ValueList.Items(false))
            {
                yield return CreateResourceFieldValueData(value);
            }
        }

        /// <summary>
        /// Returns all the resource field values for the specified resource field in a specified proposal
        /// </summary>
        /// <returns></returns>
        public IEnumerable<ResourceFieldValueDTO> GetResourceFieldValuesByProposal(Guid proposalId, string resourceFieldName)
        {
            var proposal = Workspace.Proposals.Find(proposalId);
            if (proposal == null)
            {
                // Thrown on the first MoveNext, not when the method is called.
                throw new Exception(string.Format("Proposal {0} not found", proposalId));
            }
            proposal.Open();
            try
            {
                var resourceFieldDefinition = proposal.Library.ResourceFieldDefinitions.Items(false)
                    .FirstOrDefault(t => t.Name.Equals(resourceFieldName, StringComparison.InvariantCultureIgnoreCase));

                if (resourceFieldDefinition == null)
                {
                    // A yield break inside the try still runs the finally block, so the proposal
                    // is closed even when the field is not found.
                    yield break;
                }

                foreach (var value in resourceFieldDefinition.ValueList.Items(false))
                {
                    yield return CreateResourceFieldValueData(value);
                }
            }
            finally
            {
                proposal.Close();
            }
        }

        /// <summary>
        /// The definition's data type decides which value is filled. For a numeric type, TextValue
        /// is empty and NumericValue is copied. Otherwise TextValue is copied and NumericValue is
        /// 0.
        /// </summary>
        private ResourceFieldValueDTO CreateResourceFieldValueData(ResourceFieldStandardValue value)
        {
            return new ResourceFieldValueDTO
            {
                Description = value.Description,
                TextValue = value.Parent.DataType.IsNumber() ? string.Empty : value.TextValue,
                NumericValue = value.Parent.DataType.IsNumber() ? value.NumericValue : 0,
            };
        }
    }
}
