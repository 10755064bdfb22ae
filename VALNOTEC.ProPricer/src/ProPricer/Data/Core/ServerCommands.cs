/*
 * Bases for server commands and the response shape. ServerAction returns no result, so its result
 * serialization is sealed and empty. ServerFunction carries a typed Result that is serialized
 * through DataUnitSerializer and always reports itself as data-version sensitive. ServerResponse
 * holds modification lists and/or an exception.
 */
using System;
using VALNOTEC.Core.IO;

namespace VALNOTEC.ProPricer.Data.Core
{
    internal abstract class ServerAction : ServerCommand
    {
        internal sealed override void WriteResult(DataUnitWriter writer) { /* none */ }
        internal sealed override void ReadResult(DataUnitReader reader) { /* none */ }
    }
    internal abstract class ServerFunction<TResult> : ServerCommand where TResult : IDataUnit
    {
        public TResult Result;

        // Command behavior

        public override bool IsDataVersionSensitive
        {
            // Every function is treated as sensitive, whatever its subclass.
            get { return true; }
        }

        internal sealed override void WriteResult(DataUnitWriter writer)
        {
            DataUnitSerializer.Write<TResult>(writer, this.Result);
        }

        internal sealed override void ReadResult(DataUnitReader reader)
        {
            DataUnitSerializer.Read<TResult>(reader, out this.Result);
        }
    }
    internal struct ServerResponse
    {
        public ModificationList[] Modifications;
        public Exception Exception;

        /// <summary>
        /// Empty only when both parts are null; an empty Modifications array still counts as
        /// content.
        /// </summary>
        public bool IsEmpty { get { return this.Modifications == null && this.Exception == null; } }
    }
}
