/*
 * Holds a project resource's name and, per project item, a set of EntityId values. The map is made
 * in Initialize, re-cloned for copies, and emptied and nulled on Dispose.
 */
using System;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	public sealed class ProjectResourceDataBuffer: BONameDataBuffer
	{
		internal MapBuffer<ProjectItem, SetBuffer<EntityId>> Mappings;

		internal override void Initialize(BusinessObject owner)
		{
			base.Initialize(owner);

			Mappings = new MapBuffer<ProjectItem, SetBuffer<EntityId>>(0);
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

		/// <summary>
		/// Compares names only; the mappings have their own check in MappingsDataEquals, which must
		/// not run after Dispose.
		/// </summary>
		internal bool MasterDataEquals(ProjectResourceDataBuffer other)
		{
			return	Name == other.Name;
		}

		internal bool MappingsDataEquals(ProjectResourceDataBuffer other)
		{
			return	Mappings.Equals(other.Mappings);
		}
	}
}
