/*
 * Reads resource field definitions either from the workspace's global library or from one
 * proposal's own library. Each definition is mapped to a DTO that blanks the settings which do not
 * apply to it.
 */
using VALNOTEC.ProPricer.Model;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.ServiceModel;
using VALNOTEC.BELROTIX.PP9WebAPI.DTOs;
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Services
{
    public class ResourceFieldService: WorkspaceBaseService
    {
        public ResourceFieldService(Workspace workspace) : base(workspace)
        {
        }

        public IEnumerable<ResourceFieldDTO> GetResourceFields()
        {
            foreach (var resourceField in Workspace.GlobalLibrary.ResourceFieldDefinitions.Items())
            {
                yield return CreateResourceFieldData(resourceField);
    }
}

        /// <summary>
        /// Because this is an iterator, the lookup, the not-found exception and proposal.Open all
        /// run only on first enumeration. The finally closes the proposal when enumeration ends or
        /// the enumerator is disposed.
        /// </summary>
        public IEnumerable<ResourceFieldDTO> GetResourceFieldsByProposal(Guid proposalId)
        {
            var proposal = Workspace.Proposals.Find(proposalId);

            if(proposal == null) { throw new Exception($"Proposal {proposalId} not found"); }

            proposal.Open();
            try
            {
                foreach (var resourceField in proposal.Library.ResourceFieldDefinitions.Items())
                {
                    yield return CreateResourceFieldData(resourceField);
                }
            }
            finally
            {
                proposal.Close();
            }
        }

        private ResourceFieldDTO CreateResourceFieldData(ResourceFieldDefinition resourceField)
        {
            // Decimals is kept only for numeric data types, and PromptToAdd only when AddToList is
            // set. For example, a text field stored with 2 decimals reports 0.
            return new ResourceFieldDTO()
            {
                Name = resourceField.Name,
                Position = resourceField.Position,
                DataType = resourceField.DataType.ToString(),
                Decimals = resourceField.DataType.IsNumber() ? resourceField.Decimals : (byte)0,
                AddToList = resourceField.AddToList,
                PromptToAdd = resourceField.AddToList ? resourceField.PromptToAdd : false
            };
        }
    }
}
