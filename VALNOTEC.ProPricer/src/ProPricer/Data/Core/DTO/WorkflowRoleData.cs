/*
 * Holds a workflow role's admin switch and allowed actions. Both are serialized after the base
 * content with no flag test, the actions through DataUnitSerializer. ReadContent reads them in the
 * same order.
 */
using System;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
	[Serializable]
	public sealed class WorkflowRoleData : StandardEntityData
	{
		internal bool IsAdmin;

		internal WorkflowAllowedActions AllowedActions;

		internal WorkflowRoleData()
		{
		}

		protected override void WriteContent(DataUnitWriter writer)
		{
			base.WriteContent(writer);
			writer.Write(this.IsAdmin);
			DataUnitSerializer.Write(writer, this.AllowedActions);
		}

		protected override void ReadContent(DataUnitReader reader)
		{
			base.ReadContent(reader);
			reader.Read(out this.IsAdmin);
			DataUnitSerializer.Read(reader, out this.AllowedActions);
		}
	}
}
