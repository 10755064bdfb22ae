/*
 * Carries an optional default rate and rates keyed by period date; Rates stays null until
 * assigned.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal.Sync
{
    public class RateInfoSyncDTO
    {
        public double? DefaultRate;

        public Dictionary<DateTime, RateInfoValueSyncDTO> Rates;
    }
}
