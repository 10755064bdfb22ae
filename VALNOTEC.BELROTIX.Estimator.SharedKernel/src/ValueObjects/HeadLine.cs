/*
 * Headline text value that gives the TextValue base a max length of 50 and can be converted
 * implicitly from a string.
 */
namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects
{
    public sealed class HeadLine : TextValue<HeadLine>
    {
        public HeadLine(string value) : base(value) { }

        protected override int GetMaxLength()
        {
            return 50;
        }

        public static implicit operator HeadLine(string value) { return new HeadLine(value); }
    }
}
