/*
 * Footer text value that gives the TextValue base a max length of 250 and can be converted
 * implicitly from a string.
 */
namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects
{
    public sealed class ReportFooter : TextValue<ReportFooter>
    {
        public ReportFooter(string value) : base(value) { }

        protected override int GetMaxLength()
        {
            return 250;
        }

        public static implicit operator ReportFooter(string value) { return new ReportFooter(value); }
    }
}
