/*
 * Holds validation flags for each part of identity data and folds them into one HasErrors answer,
 * which CreateResourceIdentityService checks before building.
 */
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class ValidateIdentityDataResult
    {
        /// <summary>
        /// True if any of the four flags is false or any field entry is false. Both field lists
        /// must be set first, since Any on a null sequence throws ArgumentNullException.
        /// </summary>
        public bool HasErrors
        {
            get
            {
                if(!this.Resource ||
                   !this.IndirectPool ||
                   !this.RateBand ||
                   !this.AccountingCalendar) { return true; }
                if(this.ResourceFields.Any(kv => kv.Value == false)) { return true; }
                if(this.LocalFields.Any(kv => kv.Value == false)) { return true; }

                return false;
            }
        }
        /// <summary>
        /// Flags start false, so any part a validator leaves unset counts as an error.
        /// </summary>
        public bool Resource { get; set; } = false;
        public bool IndirectPool { get; set; } = false;
        public bool RateBand { get; set; } = false;
        public bool AccountingCalendar { get; set; } = false;
        public IEnumerable<KeyValuePair<EntityId, bool>> ResourceFields { get; set; }
        public IEnumerable<KeyValuePair<EntityId, bool>> LocalFields { get; set; }
    }
}
