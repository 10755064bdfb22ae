/*
 * Holds a cost element's name and, per project item, a set of int values. The map is created in
 * Initialize, re-cloned for copies, and emptied and dropped on Dispose.
 */
using System;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	public sealed class ProjectCostElementDataBuffer: BONameDataBuffer
	{
		internal MapBuffer<ProjectItem, SetBuffer<int>> Mappings;

		internal override void Initialize(BusinessObject owner)
		{
			base.Initialize(owner);

			Mappings = new MapBuffer<ProjectItem, SetBuffer<int>>(0);
		}

		protected override void InitializeClone()
		{
			base.InitializeClone();

			Mappings = Mappings.Clone();
		}

		internal override void Dispose()
		{
			// After Dispose Mappings is null, so MappingsDataEquals must not be called on this
			// buffer again.
			Mappings.TrimToZero();
  Mappings = null;

			base.Dispose();
		}

		internal bool MasterDataEquals(ProjectCostElementDataBuffer other)
		{
			// Only the name counts here; MappingsDataEquals compares the mappings separately.
			return	Name == other.Name;
		}

		internal bool MappingsDataEquals(ProjectCostElementDataBuffer other)
		{
			return	Mappings.Equals(other.Mappings);
		}
	}
}
