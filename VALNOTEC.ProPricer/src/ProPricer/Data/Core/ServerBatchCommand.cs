/*
 * Combines several server commands into one. Parameters are serialized as a count followed by each
 * item. Results are written and read item by item in list order with no count of their own.
 * Execute runs the items one after another. The batch is data-version sensitive when any item
 * added to it is.
 */
using System.Collections.Generic;
using VALNOTEC.Core.IO;

namespace VALNOTEC.ProPricer.Data.Core
{
    internal sealed class ServerBatchCommand : ServerCommand
    {
        private List<ServerCommand> items;
        /// <summary>
        /// Only accumulated in Add and never cleared, so it tells whether any item added so far is
        /// sensitive.
        /// </summary>
        private bool isDataVersionSensitive;

        // Initialization

        internal ServerBatchCommand()
        {
            this.items = new List<ServerCommand>();
        }

        // List access

        internal int Count
        {
            get { return this.items.Count; }
        }

        internal ServerCommand this[int index]
        {
            get { return this.items[index]; }
        }

        internal void Add(ServerCommand item)
        {
            this.items.Add(item);
            // For example, adding one sensitive item among several insensitive ones makes the
            // whole batch sensitive.
            this.isDataVersionSensitive |= item.IsDataVersionSensitive;
        }

        // Command behavior

        public override bool IsDataVersionSensitive
        {
            get { return this.isDataVersionSensitive; }
        }

        internal override void WriteParameters(DataUnitWriter writer)
        {
            base.WriteParameters(writer);

            ((CoreBinaryWriter)writer).Write(this.items.Count);
            foreach (var item in this.items)
                Write(writer, item);
        }

        internal override void ReadParameters(DataUnitReader reader)
        {
            base.ReadParameters(reader);

            int count = reader.ReadInt32();
            // Replaces the list; items are added through Add so that the sensitivity flag is
            // rebuilt from the items read.
            this.items = new List<ServerCommand>(count);
            for (int index = 0; index < count; ++index)
                this.Add(Read(reader));
        }

        internal override void WriteResult(DataUnitWriter writer)
        {
            // No count or separators are written, so ReadResult depends on the reader holding
            // exactly the same items in the same order.
            foreach (var item in this.items)
                item.WriteResult(writer);
        }

        internal override void ReadResult(DataUnitReader reader)
        {
            foreach (var item in this.items)
                item.ReadResult(reader);
        }

        public override void Execute(IServerContext context)
        {
            // Items run in order on the same context; an exception from one item stops the items
            // after it.
            foreach (var item in this.items)
                item.Execute(context);
        }
    }
}
