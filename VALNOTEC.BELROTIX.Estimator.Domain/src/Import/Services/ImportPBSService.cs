/*
 * Imports one breakdown element of a proposal from a collection of incoming descriptions,
 * importing its ancestors first by recursion so that each child is built under its parent's id.
 * Elements already built in this run are found by name in the caller's totalPBSImported
 * dictionary, which both paths read and add to. The async path also looks up elements already
 * stored in the proposal and checks access to them. A matched element is skipped, and the
 * collection's children of the incoming element are re-pointed to the match. The sync path only
 * consults totalPBSImported.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Services;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
    public sealed class ImportPBSService : IImportPBSService
    {
        private readonly IServiceProvider provider;
        /// <summary>
        /// Resolved once in the constructor and shared by every call on this instance.
        /// </summary>
        private IProposalBreakdownStructureRepository repository;
        private IVerifyCanImportPBSService verifyService;
        private IProposalBreakdownStructureCache cache;

        public ImportPBSService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(IServiceProvider));

            Initialize();
        }

        private void Initialize()
        {
            repository = provider.GetService<IProposalBreakdownStructureRepository>();
            verifyService = provider.GetService<IVerifyCanImportPBSService>();
            cache = provider.GetService<IProposalBreakdownStructureCache>();
        }

        public async Task<ImportPBSResultCollection> ImportAsync(PBSInfo pbs, PBSInfoCollection pbsCollection, IDictionary<ProposalBreakdownStructure, bool> totalPBSImported, Proposal proposal, TaskCustomFieldTextLink textLinkType, IDictionary<string, bool> validExistingPBSByTags = null)
        {
            if (pbs == null)
            {
                throw new ArgumentNullException(nameof(pbs));
            }

            if (pbsCollection == null)
            {
                throw new ArgumentNullException(nameof(pbsCollection));
            }

            if (proposal == null)
            {
                throw new ArgumentNullException(nameof(proposal));
            }

            if (!pbsCollection.Contains(pbs))
            {
                throw new InvalidOperationException("PBSInfo doesn't exists in SharedInfo");
            }

            var results = new ImportPBSResultCollection();
            // The same results collection is passed down, so each ancestor's result is added
            // before the requested one; importing B under Root→A→B gives Root, A, B.
            results.Add(await ImportCoreAsync(pbs, pbsCollection, totalPBSImported, proposal, textLinkType, results, validExistingPBSByTags));

            return results;
        }

        private async Task<ImportPBSResult> ImportCoreAsync(PBSInfo pbs, PBSInfoCollection pbsCollection, IDictionary<ProposalBreakdownStructure, bool> totalPBSImported, Proposal proposal, TaskCustomFieldTextLink textLink, ImportPBSResultCollection results, IDictionary<string, bool> validExistingPBSByTags)
        {
            ElementName name = new ElementName(pbs.Name);
            StandardText description = !string.IsNullOrEmpty(pbs.Description) ? new StandardText(pbs.Description) : null;

            // Repeated because recursive calls for parents reach this method without the public
            // checks.
            if (!pbsCollection.Contains(pbs))
            {
                return ImportPBSResult.Factory.Fail(pbs, name.Value + " doesn't exists in SharedInfo");
            }

            // Matching is by name, so a second incoming element named like one already built in
            // this run is skipped rather than built again.
            ProposalBreakdownStructure existingPBS = totalPBSImported.Keys.FirstOrDefault(p => p.Name == name);

            if (existingPBS == null)
            {
                // Only when this run has no match is the proposal's stored element with this name
                // looked up, through the cache.
                existingPBS = await repository.FindByNameAsync(proposal.Id, name, cache);

                // The access check runs only when the caller passed a dictionary and a stored
                // element was found; matches from totalPBSImported are not checked.
                if (validExistingPBSByTags != null && existingPBS != null)
                {
                    bool canImport = true;

                    // The decision is kept by name, so the verify service is called at most once
                    // per name for all calls sharing the dictionary.
                    if (!validExistingPBSByTags.TryGetValue(name.Value, out canImport))
                    {
                        canImport = await verifyService.VerifyAsync(existingPBS);
                        validExistingPBSByTags.Add(name.Value, canImport);
                    }

                    if (!canImport)
                    {
                        return ImportPBSResult.Factory.Fail(pbs, "User does not have access to the PBS.");
                    }
                }
            }

            if (existingPBS != null)
            {
                // Children are re-pointed in the shared pbsCollection, so any later import of them
                // links to the existing element instead of the incoming id.
                foreach(PBSInfo item in pbsCollection)
                {
                    if (item.Parent != null && item.Parent == pbs.Id)
                    {
                        item.UpdateParent(existingPBS.Id.Value);
                    }
                }

                return ImportPBSResult.Factory.Skip(pbs, name.Value + " already exists", existingPBS.Id.Value);
            }

            var pbsToImport = ProposalBreakdownStructure.Factory.Import(new EntityId(pbs.Id), proposal.Id, name, description);

            // A root needs no parent: it is recorded in totalPBSImported and succeeds; nothing is
            // written to the repository here.
            if (pbs.IsRoot)
            {
                totalPBSImported.Add(pbsToImport, false);
                return ImportPBSResult.Factory.Success(pbsToImport);
            }

            // A non-root with a null Parent makes this cast throw.
            PBSInfo parent = pbsCollection.Find((Guid)pbs.Parent);
            // A parent id that is not in the collection fails the element. A parent re-pointed to
            // an existing element is still found, because its skip takes that element's id.
            if (parent == null)
            {
                return ImportPBSResult.Factory.Fail(pbs, name.Value + " parent doesn't exists in SharedInfo");
            }

            // The recursion climbs one ancestor per call until it reaches a root, a skipped
            // element or a failure.
            var parentImportResult = await ImportCoreAsync(parent, pbsCollection, totalPBSImported, proposal, textLink, results, validExistingPBSByTags);
            results.Add(parentImportResult);
            // A successful parent gives its new Id, a skipped one the existing Id it carries; a
            // failed parent gives null.
            var importedPBSId = parentImportResult.Success?.Id ?? (parentImportResult.Skipped != null ? new EntityId(parentImportResult.Skipped.Id) : null);

            if (importedPBSId == null)
            {
                // A failure high in the chain fails every descendant below it with this message.
                return ImportPBSResult.Factory.Fail(pbs, name.Value + " parent creation failed");
            }

            // The child keeps its incoming id and hangs under the parent id found above.
            var pbsSubToImport = ProposalBreakdownStructure.Factory.ImportSub(new EntityId(pbs.Id), importedPBSId, proposal.Id, new ElementName(pbs.Name), new StandardText(pbs.Description));
            totalPBSImported.Add(pbsSubToImport, false);
            return ImportPBSResult.Factory.Success(pbsSubToImport);
        }

        /// <summary>
        /// Same flow as ImportAsync, without the repository lookup or the access check: only
        /// elements already in totalPBSImported are skipped.
        /// </summary>
        public ImportPBSResultCollection Import(PBSInfo pbs, PBSInfoCollection pbsCollection, IDictionary<ProposalBreakdownStructure, bool> totalPBSImported, Proposal proposal, TaskCustomFieldTextLink textLinkType)
        {
            if (pbs == null)
            {
                throw new ArgumentNullException(nameof(pbs));
            }

            if (pbsCollection == null)
            {
                throw new ArgumentNullException(nameof(pbsCollection));
            }

            if (proposal == null)
            {
                throw new ArgumentNullException(nameof(proposal));
            }

            if (!pbsCollection.Contains(pbs))
            {
                throw new InvalidOperationException("PBSInfo doesn't exists in SharedInfo");
            }

            var results = new ImportPBSResultCollection();
            results.Add(ImportCore(pbs, pbsCollection, totalPBSImported, proposal, textLinkType, results));

            return results;
        }

        private ImportPBSResult ImportCore(PBSInfo pbs, PBSInfoCollection pbsCollection, IDictionary<ProposalBreakdownStructure, bool> totalPBSImported, Proposal proposal, TaskCustomFieldTextLink textLink, ImportPBSResultCollection results)
        {
            ElementName name = new ElementName(pbs.Name);
            StandardText description = !string.IsNullOrEmpty(pbs.Description) ? new StandardText(pbs.Description) : null;

            if (!pbsCollection.Contains(pbs))
            {
                return ImportPBSResult.Factory.Fail(pbs, name.Value + " doesn't exists in SharedInfo");
            }

            var existingPBS = totalPBSImported.Keys.FirstOrDefault(p => p.Name == name);

            if (existingPBS != null)
            {
                foreach (PBSInfo item in pbsCollection)
                {
                    if (item.Parent != null && item.Parent == pbs.Id)
                    {
                        item.UpdateParent(existingPBS.Id.Value);
                    }
                }

                return ImportPBSResult.Factory.Skip(pbs, name.Value + " already exists", existingPBS.Id.Value);
            }

            var pbsToImport = ProposalBreakdownStructure.Factory.Import(new EntityId(pbs.Id), proposal.Id, name, description);

            if (pbs.IsRoot)
            {
                totalPBSImported.Add(pbsToImport, false);
                return ImportPBSResult.Factory.Success(pbsToImport);
            }

            // The parent is not null-checked here, so it must be in pbsCollection; otherwise the
            // recursive call throws on pbs.Name.
            PBSInfo parent = pbsCollection.Find((Guid)pbs.Parent);
            var parentImportResult = ImportCore(parent, pbsCollection, totalPBSImported, proposal, textLink, results);
            results.Add(parentImportResult);
            var importedPBSId = parentImportResult.Success?.Id ?? (parentImportResult.Skipped != null ? new EntityId(parentImportResult.Skipped.Id) : null);

            if (importedPBSId == null)
            {
                return ImportPBSResult.Factory.Fail(pbs, name.Value + " parent creation failed");
            }

            var pbsSubToImport = ProposalBreakdownStructure.Factory.ImportSub(new EntityId(pbs.Id), importedPBSId, proposal.Id, new ElementName(pbs.Name), new StandardText(pbs.Description));
            totalPBSImported.Add(pbsSubToImport, false);
            return ImportPBSResult.Factory.Success(pbsSubToImport);
        }
    }
}
