/*
 * Links a workflow role entry to one user id, which is written and read right after the base
 * content without any flag test.
 */
using System;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
	[Serializable]
	public sealed class WorkflowRoleUserData : CoreEntityData
	{
		internal EntityId UserId;

		internal WorkflowRoleUserData()
		{
		}

		protected override void WriteContent(DataUnitWriter writer)
		{
			base.WriteContent(writer);
			writer.Write(this.UserId);
		}

		protected override void ReadContent(DataUnitReader reader)
		{
			base.ReadContent(reader);
			reader.Read(out this.UserId);
		}
	}
}
