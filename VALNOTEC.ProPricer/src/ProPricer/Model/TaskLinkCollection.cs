/*
 * Holds every task link of one proposal and keeps a secondary index keyed by successor. That index
 * is updated in step with item storage through the Core* overrides and TaskLink.UpdateIndexes. Add
 * checks the endpoints, type, lag type and lag before it creates a link, and commits or cancels
 * the edit. Removal goes through Delete with a predicate. Each change notifies the predecessor and
 * successor views of the affected tasks, so that TaskDependencyCollection subscribers see it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model
{
    internal sealed class TaskLinkCollection : BusinessEntity<Proposal, TaskLinkCollection, TaskLink, TaskLinkData, TaskLinkDataBuffer, BOEditContext<TaskLinkDataBuffer>>.BMCollection
    {
        private TaskLinkCollection() { }

        internal TaskLinkManager Manager
        {
            get { return (TaskLinkManager)base.Manager; }
        }

        /// <summary>
        /// For a single link, only the predecessor's Successors view and the successor's
        /// Predecessors view are raised. With no item, every task in the proposal is notified on
        /// both sides.
        /// </summary>
        protected override void OnChanged(CoreCollectionChangedEventArgs e)
        {
            base.OnChanged(e);
            var item = (TaskLink)e.Item;

            // item == null: очистка коллекции
            if (item == null)
            {
                foreach (Task task in Parent.Tasks.items)
                {
                    task.Predecessors.OnChanged();
                    task.Successors.OnChanged();
                }
            }
            else
            {
                item.Predecessor.Successors.OnChanged();
                item.Successor.Predecessors.OnChanged();
            }
        }

        /// <summary>
        /// Walks every link in the collection and marks as changed each link that has the task at
        /// either end.
        /// </summary>
        internal void OnTaskChanged(Task task)
        {
            foreach (var link in FindLinks(task))
                ItemChanged(link);
        }

        #region Индекс Successor

        /// <summary>
        /// Keys the index by a link's Successor and compares tasks by reference. Each link's handle
        /// is stored in the link itself.
        /// </summary>
        private sealed class SuccessorIndexController : IBOKeyIndexController<Task, TaskLink>
        {
            private SuccessorIndexController() { }

            public BOKeyIndex<Task, TaskLink>.Handle GetHandle(TaskLink item)
            {
                return item.successorIndexHandle;
            }

            public void SetHandle(TaskLink item, BOKeyIndex<Task, TaskLink>.Handle value)
            {
                item.successorIndexHandle = value;
            }

            public Task GetKey(TaskLink item)
            {
                return item.Successor;
            }

            public int GetHashCode(Task key)
            {
                return key.GetHashCode();
            }

            public bool Equals(Task x, Task y)
            {
                return x == y;
            }

            public static readonly SuccessorIndexController Instance = new SuccessorIndexController();
        }

        /// <summary>
        /// Created in CoreInitializeItemStorage and kept in step with the items by the add, remove,
        /// clear and dispose overrides below.
        /// </summary>
        internal BOKeyIndex<Task, TaskLink> successorIndex;

        protected override void CoreInitializeItemStorage(int capacity)
        {
            base.CoreInitializeItemStorage(capacity);
            successorIndex = new BOKeyIndex<Task, TaskLink>(SuccessorIndexController.Instance);
        }

        protected override void CoreClearItemStorage()
        {
            base.CoreClearItemStorage();
            successorIndex.Clear();
        }

        protected override void CoreDisposeItemStorage()
        {
            base.CoreDisposeItemStorage();
            successorIndex.TrimToZero();
        }

        protected override void CoreAddItem(TaskLink item)
        {
            base.CoreAddItem(item);
            successorIndex.Add(item);
        }

        protected override void CoreRemoveItem(TaskLink item)
        {
            base.CoreRemoveItem(item);
            successorIndex.Remove(item);
        }

        /// <summary>
        /// Links into the task are found through the successor index. Links out of the task are
        /// found by a linear scan.
        /// </summary>
        internal IEnumerable<TaskLink> FindPredecessors(Task task)
        {
            EnsureIsAccessible();
            return successorIndex.FindAll(task);
        }

        internal IEnumerable<TaskLink> FindSuccessors(Task task)
        {
            EnsureIsAccessible();
            // Returns a deferred Where query that is evaluated only when enumerated;
            // TaskDependencyCollection enumerates it under a synchronization scope.
            return items.Where(item => item.Predecessor == task);
        }

        private IEnumerable<TaskLink> FindLinks(Task task)
        {
            return items.Where(item => item.Predecessor == task || item.Successor == task);
        }

        #endregion

        #region Интерфейс

        /// <summary>
        /// Removes links into the task. ClearSuccessors removes links out of it, and ClearLinks
        /// removes both.
        /// </summary>
        internal void ClearPredecessors(Task task)
        {
            Delete(item => item.Successor == task);
        }

        internal void ClearSuccessors(Task task)
        {
            Delete(item => item.Predecessor == task);
        }

        internal void ClearLinks(Task task)
        {
            Delete(item => item.Predecessor == task || item.Successor == task);
        }

        /// <summary>
        /// All checks run before anything is created. The TaskLinkInfo object carries the endpoints
        /// to TaskLink.OnInitializeNew. If filling the buffer or EndEdit throws, CancelEdit
        /// discards the new link and the exception is rethrown.
        /// </summary>
        public TaskLink Add(Task predecessor, Task successor, TaskLinkType type, TaskLinkLagType lagType, int lag)
        {
            using (OpenAccessibleScope())
            {
                ValidatePredecessorAndSuccessor(predecessor, successor);
                ValidateType(type);
                ValidateLagType(lagType);
                ValidateLag(lagType, lag);

                var taskLink = AddNewCore(null, new TaskLinkInfo { Predecessor = predecessor, Successor = successor });
                try
                {
                    TaskLinkDataBuffer dataBuffer = taskLink.DataBuffer;
                    dataBuffer.Type = type;
                    dataBuffer.LagType = lagType;
                    dataBuffer.Lag = lag;

                    taskLink.EndEdit(null);
                }
                catch
                {
                    taskLink.CancelEdit(null);
                    throw;
                }

                return taskLink;
            }
        }

        /// <summary>
        /// Checks run in this order: nulls, accessibility, edit state, same proposal, no summary
        /// tasks, two distinct tasks, and no circular reference. The first check that fails decides
        /// which exception is thrown.
        /// </summary>
        private void ValidatePredecessorAndSuccessor(Task predecessor, Task successor)
        {
            if (predecessor == null) throw new ArgumentNullException("predecessor");
            if (successor == null) throw new ArgumentNullException("successor");

            if (!predecessor.IsAccessible() || !successor.IsAccessible())
                throw new InvalidOperationException(AssertionMessage.ReferenceToInaccessible);

            if (predecessor.IsEditing() || successor.IsEditing())
                throw new InvalidOperationException(AssertionMessage.ReferenceToObjectInEdit);

            if (predecessor.Parent != Parent || successor.Parent != Parent)
                throw new InvalidOperationException(AssertionMessage.ReferenceProposalToDifferentProposalObject);

            if (predecessor.DataBuffer.Type == TaskType.Summary || successor.DataBuffer.Type == TaskType.Summary)
                throw new InvalidOperationException(BOExceptionMessage.TaskLink_SummaryTaskCannotParticipateInLinks);

            if (predecessor == successor)
                throw new InvalidOperationException(BOExceptionMessage.TaskLink_PredecessorAndSuccessorCannotBeTheSame);

            // A link is refused when predecessor.IsSuccessorOf(successor) is true, and the
            // circular-reference message is raised.
            if (predecessor.IsSuccessorOf(successor))
                throw new InvalidOperationException(BOExceptionMessage.TaskLink_CircularReferenceBetweenPredecessorAndSuccessor);
        }

        private static void ValidateType(TaskLinkType value)
        {
            if (!Enum.IsDefined(typeof(TaskLinkType), value))
                throw new ArgumentOutOfRangeException("type");
        }

        private static void ValidateLagType(TaskLinkLagType value)
        {
            if (!Enum.IsDefined(typeof(TaskLinkLagType), value))
                throw new ArgumentOutOfRangeException("lagType");
        }

        /// <summary>
        /// Percent lag types accept ±346,896,000 and all other types accept ±34,689,600, with both
        /// bounds inclusive. For example, a lag of 40,000,000 passes with Percents but throws with
        /// Hours.
        /// </summary>
        private static void ValidateLag(TaskLinkLagType lagType, int value)
        {
            ValueRange<int> lagRange;
            switch (lagType)
            {
                case TaskLinkLagType.Percents:
                case TaskLinkLagType.PercentsEstimated:
                case TaskLinkLagType.ElapsedPercents:
                case TaskLinkLagType.ElapsedPercentsEstimated:
                    lagRange = new ValueRange<int>(-346896000, 346896000, RangeBounds.Inclusive);
                    break;

                default:
                    lagRange = new ValueRange<int>(-34689600, 34689600, RangeBounds.Inclusive);
                    break;
            }

            if (!lagRange.Contains(value))
                throw new ArgumentOutOfRangeException("lag");
        }

        #endregion
    }
}
