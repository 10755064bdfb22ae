/*
 * A composite undo command that stores nested commands in a deque. `Push` lets the pushed command
 * choose how it is added. Since this list does not override `PushInto`, a pushed list stays as one
 * nested entry, while `MergeInto` flattens a list into another.
 */
namespace VALNOTEC.ProPricer.Data.Core
{
    using VALNOTEC.Core.Collections;
    using Model;
    using Model.General;
    using System;
    using System.Diagnostics;

    [DebuggerDisplay("Count = {items.Count}")]
    public sealed class UndoCommandList : UndoCommand, IUndoContext
    {
        DequeBuffer<UndoCommand> items;

        public UndoCommandList()
        {
            items = new DequeBuffer<UndoCommand>();
        }

        public int Count => items.Count;

        public UndoCommand this[int index] => items[index];

        public DequeBuffer<UndoCommand>.Enumerator GetEnumerator() => items.GetEnumerator();

        public void Push(UndoCommand command)
        {
            command.PushInto(this);
        }

        internal void PushCore(UndoCommand command)
        {
            items.Add(command);
        }

        internal override bool PrepareJoinNewObjectEditScope(BusinessObject parent)
        {
            // Walks from the back so that `RemoveAt` does not shift indices still to be visited.
            // Returns whether any command remains.
            for (int i = items.Count - 1; i >= 0; i--)
            {
                if (!items[i].PrepareJoinNewObjectEditScope(parent))
                    items.RemoveAt(i);
            }

            return items.Count != 0;
        }

        internal override void MergeInto(UndoCommandList commands)
        {
            // Drains from the front, so the merged commands keep their order. Each is merged in
            // turn, which flattens nested lists.
            while (items.Count != 0)
                items.RemoveFromFront().MergeInto(commands);
        }

        /// <summary>
        /// Runs commands newest first and removes each one, so the list is empty afterwards.
        /// Commands matched by `skip` are removed without being run.
        /// </summary>
        public void Execute(Predicate<UndoCommand> skip)
        {
            while (items.Count != 0)
            {
                var command = items.RemoveFromBack();

                if (skip == null || !skip(command))
                    command.Execute();
            }
        }

        public override void Execute()
        {
            Execute(null);
        }

        public override void Dispose()
        {
            // Removes and disposes the commands from newest to oldest, leaving the list empty.
            while (items.Count != 0)
                items.RemoveFromBack().Dispose();
        }
    }
}
