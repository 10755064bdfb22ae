/*
 * Base for domain logs that are also value objects, so DomainLogger can store them.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Logger;

namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects
{
		public abstract class DomainLog<T> : ValueObject<T>, IDomainLog where T : ValueObject<T>
		{
				protected DomainLog() { }
		}
}
