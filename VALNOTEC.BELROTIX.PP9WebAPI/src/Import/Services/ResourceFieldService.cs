/*
 * Lists a proposal's resource field definitions as DTOs: first those from a library, with IsGlobal
 * true, then the proposal's own, with IsGlobal false. The proposal collection and then the
 * proposal are opened while the sequence is read, and they are closed in finally blocks in the
 * reverse order.
 */
using System;
using System.Collections.Generic;
using VALNOTEC.ProPricer.Model;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.BELROTIX.PP9WebAPI.Import.DTOs.CE;


namespace VALNOTEC.BELROTIX.PP9WebAPI.Import.Services
{
    public class ResourceFieldService : PP9WebAPI.Services.WorkspaceBaseService
    {

        public ResourceFieldService(Workspace workspace) : base(workspace)
        { }

        /// <summary>
        /// Because this is an iterator, nothing runs until the caller starts enumerating, and the
        /// Close calls run when enumeration ends or the enumerator is disposed. An unknown proposal
        /// id gives an empty sequence, not an error.
        /// </summary>
        public IEnumerable<ResourceFieldDTO> GetResourceFields(Guid proposalId)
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
                    // A locked proposal reads from its own library, and any other proposal reads
                    // from the workspace's global library.
                    var library = proposal.Locked ? proposal.Library : Workspace.GlobalLibrary;

                    foreach (var resource in library.ResourceFieldDefinitions.Items())
                    {
                        yield return CreateImportResourceFieldData(resource);
                    }

                    foreach (var resource in proposal.ResourceFieldDefinitions.Items())
                    {
                        yield return CreateImportResourceFieldData(resource, false);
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

        private ResourceFieldDTO CreateImportResourceFieldData(IResourceFieldDefinition resourceField, bool isGlobal = true)
        {
            var importResourceFieldDTO = new ResourceFieldDTO();
            importResourceFieldDTO.Id = resourceField.Id;
            importResourceFieldDTO.Name = resourceField.Name;
            importResourceFieldDTO.IsGlobal = isGlobal;

            return importResourceFieldDTO;
        }
    }
}
