/*
 * Holds the Activity entities under one Task, using the unique-named entity collection base.
 * Whether the collection can be edited depends on settings of the parent proposal and on the type
 * of the owning task.
 */
using System;
using System.Threading.Tasks;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;

namespace VALNOTEC.ProPricer.Model
{
    public sealed class ActivityCollection
        : UniqueNamedEntity
        <
            Task,
            ActivityCollection, Activity, ActivityData, ActivityDataBuffer,
            BOEditContext<ActivityDataBuffer>
        >.BMCollection
    {
        private ActivityCollection() { }

        #region UniqueNamedEntity Overrides

        /// <summary>
        /// Read-only in three cases: the proposal has activities disabled, the proposal has no
        /// direct rate table, or the owning task is a summary task.
        /// </summary>
        protected override bool IsReadOnlyCore() =>
            !ParentProposal.EnableActivities || ParentProposal.DirectRateTable == null || Parent.Type == TaskType.Summary;

        #endregion UniqueNamedEntity Overrides
    }
}
