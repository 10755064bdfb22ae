/*
 * True when an int is at least the minimum stored at construction.
 */
namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Specifications
{
    public class ValuesIsGreaterThanOrEqualToMinimumSpecification : CompositePropertySpecification<int>
    {
        private readonly int minimum;
        public ValuesIsGreaterThanOrEqualToMinimumSpecification(int minimum)
        {
            this.minimum = minimum;
        }

        /// <summary>
        /// The minimum itself passes: with minimum 3, the value 3 gives true.
        /// </summary>
        public override bool IsSatisfiedBy(int value) => value >= minimum;
    }
}
