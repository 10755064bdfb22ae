/*
 * Internal enumeration support that opens a Workspace synchronization scope and checks access.
 * InitializeEnumerator fills a stamp and a data object through ref parameters. ValidateEnumerator
 * takes the same pair back by value and returns a Boolean verdict. The covariant typed layer reads
 * items by position, alongside CoreCount.
 */
using System;

using VALNOTEC.ProPricer.Model;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.Security;
namespace VALNOTEC.ProPricer.Model.General
{
    internal interface ICoreEnumerable
    {
        Workspace.SynchronizationScope OpenSynchronizationScope();
        void EnsureIsAccessible();
        void InitializeEnumerator(ref Int32 dataStamp, ref Object data);
        Boolean ValidateEnumerator(Int32 dataStamp, Object data);
        Int32 CoreCount { get; }
    }

    internal interface ICoreEnumerable<out T>: ICoreEnumerable
    { T CoreGetAt(Int32 position); }
}
