/*
 * Collects the ids of the entities touched by an algorithm change, in six groups: burden, direct,
 * composite and tm rate tables, work schedule tables and proposals. The constructor stores the six
 * buffers as given. WriteContent and ReadContent serialize the groups in one fixed order with no
 * flag gating, so every group is always present in the stream.
 */
#region Using directives
using VALNOTEC.Core.IO;
using VALNOTEC.Core.Collections;
#endregion

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
	internal sealed class AlgorithmChangeResult : IDataUnit
	{
		internal DequeBuffer<EntityId> burdenRateTableIds;
		internal DequeBuffer<EntityId> directRateTableIds;
		internal DequeBuffer<EntityId> compositeRateTableIds;
		internal DequeBuffer<EntityId> tmRateTableIds;
		internal DequeBuffer<EntityId> workScheduleTableIds;
		internal DequeBuffer<EntityId> proposalIds;

		public AlgorithmChangeResult( DequeBuffer<EntityId> burdenRateTableIds, DequeBuffer<EntityId> directRateTableIds, DequeBuffer<EntityId> compositeRateTableIds, DequeBuffer<EntityId> tmRateTableIds, DequeBuffer<EntityId> workScheduleTableIds, DequeBuffer<EntityId> proposalIds )
		{
			this.burdenRateTableIds = burdenRateTableIds;
			this.directRateTableIds = directRateTableIds;
			this.compositeRateTableIds = compositeRateTableIds;
			this.tmRateTableIds = tmRateTableIds;
			this.workScheduleTableIds = workScheduleTableIds;
			this.proposalIds = proposalIds;
		}

		/// <summary>
		/// This order must match ReadContent exactly, because the buffers carry no field tags.
		/// </summary>
		void IDataUnit.WriteContent( DataUnitWriter writer )
		{
			DataUnitSerializer.Write(writer, burdenRateTableIds);
			DataUnitSerializer.Write(writer, directRateTableIds);
			DataUnitSerializer.Write(writer, compositeRateTableIds);
			DataUnitSerializer.Write(writer, tmRateTableIds);
			DataUnitSerializer.Write(writer, workScheduleTableIds);
			DataUnitSerializer.Write(writer, proposalIds);
		}

		/// <summary>
		/// Each read replaces the whole buffer, so buffers passed to the constructor are discarded.
		/// </summary>
		void IDataUnit.ReadContent( DataUnitReader reader )
		{
			DataUnitSerializer.Read(reader, out burdenRateTableIds);
			DataUnitSerializer.Read(reader, out directRateTableIds);
			DataUnitSerializer.Read(reader, out compositeRateTableIds);
			DataUnitSerializer.Read(reader, out tmRateTableIds);
			DataUnitSerializer.Read(reader, out workScheduleTableIds);
			DataUnitSerializer.Read(reader, out proposalIds);
		}
	}
}
