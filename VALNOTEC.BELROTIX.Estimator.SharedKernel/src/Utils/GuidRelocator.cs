/*
 * Maps source Guids to replacement Guids and remembers each mapping, so every later reference to a
 * source resolves to the same new id.
 */
namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Utils
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	public class GuidRelocator
	{
		private Dictionary<Guid, Guid> references = new Dictionary<Guid, Guid>();

		public virtual Guid Relocate(Guid source, Guid? target = null)
		{
			// The first call for a source fixes its mapping; later calls return it and ignore
			// target.
			if (!this.references.TryGetValue(source, out Guid reference))
			{
				// If no target is given, a fresh Guid is generated.
				reference = target.HasValue ? target.Value : Guid.NewGuid();
				this.references.Add(source, reference);
			}

			return reference;
		}

		public virtual Guid Resolve(Guid source)
		{
			if (!this.references.TryGetValue(source, out Guid reference))
			{
				// Resolve never creates a mapping; an unknown source throws.
				throw new Exception("Unable to resolve reference");
			}

			return reference;
		}

		/// <summary>
		/// Scans every mapping in turn. An unknown id yields Guid.Empty, and if several sources map
		/// to it, the first one found is returned.
		/// </summary>
		public virtual Guid GetOriginal(Guid newId) => this.references.FirstOrDefault(x => x.Value == newId).Key;

		public int Count { get { return this.references.Count; } }
		public IEnumerable<Guid> Sources { get { return this.references.Keys; } }
	}
}
