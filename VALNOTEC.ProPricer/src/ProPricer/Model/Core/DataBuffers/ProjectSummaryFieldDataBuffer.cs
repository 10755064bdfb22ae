/*
 * Holds a summary field's name, sort type and a map giving one EntityId per project item. The map
 * is created in Initialize, re-cloned for copies and released on Dispose.
 */
using System;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	public sealed class ProjectSummaryFieldDataBuffer: BONameDataBuffer
	{
		internal SummaryFieldSortType SortType;
		internal MapBuffer<ProjectItem, EntityId> Mappings;

		internal override void Initialize(BusinessObject owner)
		{
			base.Initialize(owner);

			Mappings = new MapBuffer<ProjectItem, EntityId>(0);
		}

		protected override void InitializeClone()
		{
			base.InitializeClone();

			Mappings = Mappings.Clone();
		}

		internal override void Dispose()
		{
			Mappings.TrimToZero();
  Mappings = null;

			base.Dispose();
		}

		internal bool MasterDataEquals(ProjectSummaryFieldDataBuffer other)
		{
			// Name and sort type together form the master data; MappingsDataEquals compares the
			// mappings.
			return	Name == other.Name &&
				SortType == other.SortType;
		}

		internal bool MappingsDataEquals(ProjectSummaryFieldDataBuffer other)
		{
			return	Mappings.Equals(other.Mappings);
		}
	}
}
