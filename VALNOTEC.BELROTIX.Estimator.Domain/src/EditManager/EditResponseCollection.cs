using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;

namespace VALNOTEC.BELROTIX.Estimator.Domain.EditManager
{
    /// <summary>
    /// The responses of one begin-edit, one for each aggregate.
    /// </summary>
    public sealed class EditResponseCollection : IEnumerable<EditResponse>
    {
        private readonly EditResponse[] responses;

        public EditResponseCollection(params EditResponse[] responses)
        {
            this.responses = responses ?? throw new ArgumentNullException(nameof(responses));
        }

        public bool AllSucceeded => responses.All(r => r.Succeeded);

        /// <summary>
        /// The aggregates whose edit may go ahead.
        /// </summary>
        public IEnumerable<T> GetSucceeded<T>() where T : AggregateRoot =>
            responses.Where(r => r.Succeeded).Select(r => (T)r.Target).ToArray();

        /// <summary>
        /// The results of the refused edits, which carry the reason.
        /// </summary>
        public IEnumerable<T> GetFailed<T>() where T : IBeginEditResult =>
            responses.Where(r => !r.Succeeded).Select(r => (T)r.Result).ToArray();

        public IEnumerator<EditResponse> GetEnumerator() => ((IEnumerable<EditResponse>)responses).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
