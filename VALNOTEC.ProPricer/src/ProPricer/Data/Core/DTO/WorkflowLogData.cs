/*
 * Holds one workflow log entry: a time, an action, the previous and next step ids with their
 * statuses and override flags, a signed flag, a role id, an optional user id and three strings.
 * WriteContent appends every field after the base content with no flag checks. ReadContent has to
 * consume them in exactly the same order, since the stream carries no field names.
 */
using System;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
	[Serializable]
	public sealed class WorkflowLogData : CoreEntityData
	{
		internal DateTime Time;

		internal WorkflowAction Action;

		internal EntityId PrevStepId;

		internal WorkflowBreakStatus PrevStatus;

		internal bool PrevStepOverridden;

		internal EntityId NextStepId;

		internal WorkflowBreakStatus NextStatus;

		internal bool NextStepOverridden;

		internal bool Signed;

		internal EntityId RoleId;

		internal EntityId? UserId;

		internal string UserName;

		internal string UserDescription;

		internal string Comments;

		internal WorkflowLogData()
		{
		}

		/// <summary>
		/// A flat record with no optional sections. All fourteen fields are always written in this
		/// order.
		/// </summary>
		protected override void WriteContent(DataUnitWriter writer)
		{
			base.WriteContent(writer);
			writer.Write(this.Time);
			// Action and both statuses are enums written through DataUnitSerializer, and
			// ReadContent reads each one back the same way.
			DataUnitSerializer.Write(writer, this.Action);
			writer.Write(this.PrevStepId);
			DataUnitSerializer.Write(writer, this.PrevStatus);
			writer.Write(this.PrevStepOverridden);
			writer.Write(this.NextStepId);
			DataUnitSerializer.Write(writer, this.NextStatus);
			writer.Write(this.NextStepOverridden);
			writer.Write(this.Signed);
			writer.Write(this.RoleId);
			// UserId may be absent, while the user name and description are stored alongside as
			// strings.
			writer.Write(this.UserId);
			writer.Write(this.UserName);
			writer.Write(this.UserDescription);
			writer.Write(this.Comments);
		}

		protected override void ReadContent(DataUnitReader reader)
		{
			base.ReadContent(reader);
			reader.Read(out this.Time);
			DataUnitSerializer.Read(reader, out this.Action);
			reader.Read(out this.PrevStepId);
			DataUnitSerializer.Read(reader, out this.PrevStatus);
			reader.Read(out this.PrevStepOverridden);
			reader.Read(out this.NextStepId);
			DataUnitSerializer.Read(reader, out this.NextStatus);
			reader.Read(out this.NextStepOverridden);
			reader.Read(out this.Signed);
			// RoleId is a plain id, so it always has a value.
			reader.Read(out this.RoleId);
			// Read as a nullable id to match the nullable write, so an entry with no user keeps
			// UserId empty.
			reader.Read(out this.UserId);
			reader.Read(out this.UserName);
			reader.Read(out this.UserDescription);
			reader.Read(out this.Comments);
		}
	}
}
