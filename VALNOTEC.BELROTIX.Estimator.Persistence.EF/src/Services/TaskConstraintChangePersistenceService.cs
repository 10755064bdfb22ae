/*
 * Applies the state of task domain objects to their tracked database rows. PersistAsync loads the
 * rows for the given task ids. For each row it removes custom field values whose definitions no
 * longer appear in the task's snapshot, then maps the snapshot onto the row through DataHelper.
 * Nothing is saved here, so the removals and updates stay pending in the context.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories;
using System.Linq;
using Microsoft.EntityFrameworkCore;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Services
{
    public class TaskConstraintChangePersistenceService : BaseContextProvider, ITaskConstraintChangePersistenceService
    {
        public TaskConstraintChangePersistenceService(EstimatorDatabaseContext context) : base(context)
        {
        }

        /// <summary>
        /// Task here is the domain task type, so the returned task type is written with its full
        /// System name.
        /// </summary>
        public virtual async System.Threading.Tasks.Task PersistAsync(params Task[] tasks)
        {
            if (tasks == null)
                throw new ArgumentNullException(nameof(tasks));

            var ids = tasks.Select(t => t.Id.Value).ToList();
            var taskDatas = await Context.TaskSet.Where(d => ids.Any(id => id == d.Id)).ToArrayAsync();
            var snapshots = tasks.Select(t => t.GetSnapshot()).ToDictionary(t => t.Id);
            foreach (var data in taskDatas)
            {
                // The query does not Include TaskCustomFieldValues, so the collection may be null,
                // and pruning runs only when it is loaded.
                if (data.TaskCustomFieldValues != null)
                {
                    RemoveDeletedTaskCustomFieldValues(data.TaskCustomFieldValues, snapshots[data.Id].TaskCustomFieldValues);
                }

                DataHelper.Map(data, snapshots[data.Id]);
            }
        }

        private void RemoveDeletedTaskCustomFieldValues(ICollection<TaskCustomFieldValueData> fieldValues, IList<TaskCustomFieldValueSnapshot> values)
        {
            // For example, stored values for definitions A, B and C, checked against snapshot
            // values for A and C, mark only the B value for removal.
            var fieldsToDelete = fieldValues.Where(v => values.Any(v2 => v2.Definition == v.TaskCustomFieldDefinitionId) == false);
            Context.TaskCustomFieldValueSet.RemoveRange(fieldsToDelete);
        }
    }
}
