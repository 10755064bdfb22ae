/*
 * Wraps a single content string as an immutable value object. Update returns a new instance and
 * leaves the original untouched. Content is the only attribute handed to the ValueObject base.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class SOWContent : ValueObject<SOWContent>
    {
        public SOWContent(string content)
        {
            Content = content;
        }

        public string Content { get; private set; }

        /// <summary>
        /// Callers must keep the returned object, because this instance's Content never changes.
        /// </summary>
        public SOWContent Update(string content)
        {
            return new SOWContent(content);
        }

        protected override IEnumerable<object> GetValueObjectAttributes()
        {
            return new List<object>
            {
                Content,
            };
        }
    }
}
