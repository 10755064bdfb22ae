/*
 * Manages the Workspace's proposals and, for the length of one collection load, keeps a dictionary
 * of master library data keyed by id. PrepareLoaderDataSet fills the dictionary and GetLibraryData
 * reads it during loading. LoadCollection clears it once the base load ends, then checks that the
 * workspace's projects are loaded or loading.
 */
namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	using System.Linq;
	using VALNOTEC.Core;
	using VALNOTEC.Core.Collections;
	using VALNOTEC.ProPricer.Data;
	using VALNOTEC.ProPricer.Data.Core;
	using VALNOTEC.ProPricer.Data.Core.DTO;
    using VALNOTEC.ProPricer.Model.Core.DataBuffers;
    using VALNOTEC.ProPricer.Model.Core.EntityModels;
    using System.Collections.Generic;

    internal sealed class ProposalManager : BusinessEntity<Workspace, 
													   ProposalCollection, 
													   Proposal, 
													   ProposalData,
                                                       ProposalDataBuffer,
                                                       BOEditContext<ProposalDataBuffer>>.BMManager 
	{
		/// <summary>
		/// Null outside a load, so GetLibraryData calls made then return null.
		/// </summary>
		private Dictionary<EntityId, LibraryData> libraryDataSet;


		private ProposalManager() { }

		protected override ProposalCollection GetCollectionValue(Workspace parent) 
		{
			return parent.proposals;
		}		

		protected override void SetCollectionValue(Workspace parent, ProposalCollection value) 
		{
			parent.proposals = value;
		}


		internal override void LoadCollection(ProposalCollection target)
		{
			try {
				// The finally clears the cache even when the base load throws. The project state
				// check below runs only if the base load returned normally.
				base.LoadCollection(target);
			}
			finally {
				libraryDataSet = null;
			}

			// Checking whether Workspace.Projects are loaded
			target.Parent.Projects.EnsureStateIsAnyOf(VALNOTEC.ProPricer.Model.General.StateFlags.Loaded | VALNOTEC.ProPricer.Model.General.StateFlags.Loading);
		}


		protected override void PrepareLoaderDataSet<TDataRecord>(ref DataContainer<TDataRecord> dataSet)
		{
			// Ignores the incoming records. ToDictionary throws if two libraries share an id.
			libraryDataSet = DataManager.GetEntityDataSet<Library, LibraryData>(Null.Value, CoreDataFlags.Master).ToDictionary(e => e.Id, e => e.Data);
		}


		/// <summary>
		/// Gets the cached libraryData for the given id.
		/// </summary>
		/// <remarks>
		/// This method should be used ONLY by <see cref="Proposal"/> loader when preparing <see cref="SummaryFieldDefinition"/> for loading.
		/// </remarks>
		internal LibraryData GetLibraryData(EntityId id)
		{
			return libraryDataSet != null && libraryDataSet.TryGetValue(id, out LibraryData data) ? data : null;
		}
	}
}
