/*
 * A company record with only an Id and a name.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Data.SystemSettings
{
    public sealed class CompanyDataSnapshot
    {
        public Guid Id;
        public string Name;
    }
}
