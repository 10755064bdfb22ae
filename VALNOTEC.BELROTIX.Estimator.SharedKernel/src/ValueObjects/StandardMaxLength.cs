/*
 * Concrete length limit that gives the base 255 as its bound, with implicit conversions to and
 * from byte. Converting from a byte runs the base validation and can throw.
 */
namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects
{
    public sealed class StandardMaxLength : MaxLength<StandardMaxLength>
    {
        public StandardMaxLength(byte value) : base(value) { }

        public static byte MaxValue => 255;

        protected override byte GetLimit()
        {
            return MaxValue;
        }

        public static implicit operator byte(StandardMaxLength value) { return value.Value; }
        public static implicit operator StandardMaxLength(byte value) { return new StandardMaxLength(value); }
    }
}
