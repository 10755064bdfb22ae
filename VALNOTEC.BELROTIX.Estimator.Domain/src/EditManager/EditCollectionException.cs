using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;

namespace VALNOTEC.BELROTIX.Estimator.Domain.EditManager
{
    /// <summary>
    /// Raised once for all the aggregates of a call whose edits were refused; the others of that
    /// call went through.
    /// </summary>
    public sealed class EditCollectionException : Exception
    {
        private readonly EditException[] exceptions;

        public EditCollectionException(IEnumerable<EditException> exceptions)
        {
            this.exceptions = exceptions?.ToArray() ??
                throw new ArgumentNullException(nameof(exceptions));
        }

        public override string Message =>
            string.Join(Environment.NewLine, exceptions.Select(e => e.Message).Distinct());

        public EditException[] GetExceptions() => exceptions.ToArray();

        /// <summary>
        /// The given items less those whose id has a refused edit, in their given order.
        /// </summary>
        public IEnumerable<T> GetSucceededItems<T>(IEnumerable<T> items) where T : AggregateRoot =>
            items.Where(i => !exceptions.Any(e => e.Id == i.Id)).ToArray();
    }
}
