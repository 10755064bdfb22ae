/*
 * Carries a workflow role's admin flag and allowed-action set, appending both after the base
 * entity content on write and reading them back in the same order.
 */
using System;
using VALNOTEC.Core.IO;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
    [Serializable]
    public sealed class DefaultWorkflowRoleData : StandardEntityData
    {
        internal bool IsAdmin;
        internal WorkflowAllowedActions AllowedActions;

        internal DefaultWorkflowRoleData() {}

        protected override void WriteContent(DataUnitWriter writer)
        {
            // Base content goes first in both directions, so this order must match ReadContent or
            // every later value is misread.
            base.WriteContent(writer);

            writer.Write(this.IsAdmin);
            DataUnitSerializer.Write(writer, AllowedActions);
        }

        protected override void ReadContent(DataUnitReader reader)
        {
            base.ReadContent(reader);

            reader.Read(out this.IsAdmin);
            DataUnitSerializer.Read(reader, out AllowedActions);
        }
    }
}
