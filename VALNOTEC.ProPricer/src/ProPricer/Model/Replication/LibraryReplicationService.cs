using VALNOTEC.ProPricer.Model.Core;

namespace VALNOTEC.ProPricer.Model.Replication
{
	/// <summary>
	/// Represents an abstract library replication service.
	/// </summary>
	abstract class LibraryReplicationService
	{
		protected Proposal Proposal
		{
			get { return Replicator.Proposal; }
		}

		public LibraryReplicator Replicator
		{
			get { return Services.Replicator; }
		}

		/// <summary>
		/// Gets or sets the service provider.
		/// </summary>
		public LibraryReplicator.ServiceProvider Services { get; set; }

		/// <summary>
		/// Performs centralized source preprocessing and/or target initialization.
		/// </summary>
		/// <remarks>The library replicator guarantees that this method is called in topological order - where applicable - starting after the first preprocessor services have been called.</remarks>
		public virtual void Initialize() { }

		/// <summary>
		/// Performs centralized source processing (happens before specific replicators run).
		/// </summary>
		/// <remarks>The library replicator guarantees that this method is called in topological order - where applicable - happens before any specific replicators run.</remarks>
		public virtual void Prepare() { }

		/// <summary>
		/// Performs centralized post-process (processing replicated entities).
		/// </summary>
		/// <remarks>The library replicator guarantees that this method is called after all specific replicators have run.</remarks>
		public virtual void Postprocess() { }

		/// <summary>
		/// Cleans up processing.
		/// </summary>
		/// <remarks>The library replicator guarantees that this method is called after all replication has finished (not necessarily successful). The order of cleanup is reverse from the order in which services are initialized.</remarks>
		/// <seealso cref="Initialize"/>
		public virtual void Cleanup() { }
	}
}
