/*
 * General-purpose name that uses every NameValue rule with a limit of 255 and converts implicitly
 * to and from string.
 */
namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects
{
    public sealed class StandardName : NameValue<StandardName>
    {
        public StandardName(string value) : base(value) { }

        protected override byte GetMaxLength()
        {
            return 255;
        }

        public static implicit operator string(StandardName value) { return value.Value; }
        public static implicit operator StandardName(string value) { return new StandardName(value); }
    }
}
