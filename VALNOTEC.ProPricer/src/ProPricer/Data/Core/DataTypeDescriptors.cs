/*
 * Points the auto-number framework at the int counters on data classes. Each subclass returns an
 * expression that selects the counter field, one on TaskData and one on ProposalData.
 */
using System;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data.Core.DTO;

namespace VALNOTEC.ProPricer.Data.Core
{
    internal sealed class TaskResourceAutoNumberDataMemberInfo : AutoNumberDataMemberInfo<TaskData>
    {
        public override System.Linq.Expressions.Expression<Func<TaskData, int>> Member
        {
            // Returned as an expression tree and not as a delegate, so the base class can inspect
            // which member it names.
            get { return data => data.ResourceAutoNumber; }
        }
    }

    internal sealed class TaskAutoNumberDataMemberInfo : AutoNumberDataMemberInfo<ProposalData>
    {
        public override System.Linq.Expressions.Expression<Func<ProposalData, int>> Member
        {
            get { return data => data.TaskAutoNumber; }
        }
    }
}
