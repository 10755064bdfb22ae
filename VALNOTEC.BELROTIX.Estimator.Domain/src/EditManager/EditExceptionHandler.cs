using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace VALNOTEC.BELROTIX.Estimator.Domain.EditManager
{
    /// <summary>
    /// Collects the refused edits of every edit manager built on the same service provider, so
    /// the outermost layer of a repository chain can raise them together.
    /// </summary>
    public sealed class EditExceptionHandler
    {
        private static readonly ConditionalWeakTable<IServiceProvider, EditExceptionHandler> handlers =
            new ConditionalWeakTable<IServiceProvider, EditExceptionHandler>();

        private readonly List<EditException> exceptions = new List<EditException>();

        public static EditExceptionHandler For(IServiceProvider provider)
        {
            if (provider == null)
            {
                throw new ArgumentNullException(nameof(provider));
            }

            return handlers.GetValue(provider, p => new EditExceptionHandler());
        }

        public bool HasExceptions => exceptions.Any();

        public IEnumerable<EditException> GetExceptions() => exceptions.ToArray();

        public void Record(EditException exception)
        {
            exceptions.Add(exception ?? throw new ArgumentNullException(nameof(exception)));
        }

        public void Clear() => exceptions.Clear();

        /// <summary>
        /// Raises an EditCollectionException with everything recorded so far and starts over;
        /// does nothing when no edit was refused.
        /// </summary>
        public void ThrowIfAny()
        {
            if (!HasExceptions)
            {
                return;
            }

            var recorded = exceptions.ToArray();
            exceptions.Clear();

            throw new EditCollectionException(recorded);
        }
    }
}
