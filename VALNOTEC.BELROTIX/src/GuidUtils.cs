/*
 * Guid checks that treat Guid.Empty as having no value, plus guards that throw a caller-chosen
 * exception when a Guid is empty.
 */
using System;
using System.Diagnostics;

namespace VALNOTEC.BELROTIX
{
    public static class GuidUtils
    {
        [DebuggerStepThrough]
        public static bool HasValue(this Guid? source)
        {
            // Both a null Guid and Guid.Empty give false.
            return source.HasValue && !source.Value.IsEmpty();
        }

        [DebuggerStepThrough]
        public static bool IsEmpty(this Guid source)
        {
            return source == Guid.Empty;
        }

        public static void EnsureHasValue<TException>(this Guid source)
            where TException : Exception, new()
        {
            // The new() constraint lets the guard build the exception lazily, so nothing is
            // allocated when the Guid is set.
            source.EnsureHasValue(() => new TException());
        }

        public static void EnsureHasValue(this Guid source, Func<Exception> exceptionFactory)
        {
            if (source.IsEmpty())
            {
                throw exceptionFactory();
            }
        }
    }
}
