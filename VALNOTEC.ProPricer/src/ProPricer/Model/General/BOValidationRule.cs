/*
 * Defines the base for validation rules: subclasses supply Validate and CoreIsDependentOf, while
 * IsDependentOf adds an optional AdditionalDependency delegate to the core check.
 */
using System;
using VALNOTEC.ProPricer.Model.Core;

namespace VALNOTEC.ProPricer.Model.General
{
    public abstract class BOValidationRule
	{
        internal Func<BOPropertyId, bool> AdditionalDependency;

	    internal abstract bool Validate(BusinessObject component, ref BOValidationRuleError errorInfo);

        protected abstract bool CoreIsDependentOf(BOPropertyId propertyId);

        internal BOValidationRule()
        {
        }

        internal virtual void Invalidate(BusinessObject component)
        {
        }

        internal bool IsDependentOf(BOPropertyId propertyId)
        {
            // Since && binds tighter than ||, the delegate runs only when the core check returns
            // false and the delegate is non-null.
            return this.CoreIsDependentOf(propertyId) || this.AdditionalDependency != null
                && this.AdditionalDependency(propertyId);
        }

        internal bool IsIndependentOf(BOValidationRule other)
        {
            return this.CoreIsIndependentOf(other);
        }

        protected virtual bool CoreIsIndependentOf(BOValidationRule other)
        {
            // Returning false treats each rule as possibly dependent on any other unless a
            // subclass overrides this.
            return false;
        }
	}
}
