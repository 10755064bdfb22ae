/*
 * Carries one link between two tasks: the predecessor and successor ids, a link type, a lag type
 * and an int lag. All five are appended after the base content with no flag checks and read back
 * in the same order.
 */
using System;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
	[Serializable]
	internal sealed class TaskLinkData : CoreEntityData
	{
		internal EntityId PredecessorId;

		internal EntityId SuccessorId;

		internal TaskLinkType Type;

		internal TaskLinkLagType LagType;

		internal int Lag;

		/// <summary>
		/// Links the predecessor to the successor. Lag is an int whose meaning depends on LagType.
		/// </summary>
		protected override void WriteContent(DataUnitWriter writer)
		{
			base.WriteContent(writer);
			writer.Write(this.PredecessorId);
			writer.Write(this.SuccessorId);
			DataUnitSerializer.Write(writer, this.Type);
			DataUnitSerializer.Write(writer, this.LagType);
			writer.Write(this.Lag);
		}

		protected override void ReadContent(DataUnitReader reader)
		{
			base.ReadContent(reader);
			reader.Read(out this.PredecessorId);
			reader.Read(out this.SuccessorId);
			// Both enums go through DataUnitSerializer, as in WriteContent, and Type must come
			// before LagType.
			DataUnitSerializer.Read(reader, out this.Type);
			DataUnitSerializer.Read(reader, out this.LagType);
			reader.Read(out this.Lag);
		}
	}
}
