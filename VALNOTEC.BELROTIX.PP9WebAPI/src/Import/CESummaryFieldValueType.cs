/*
 * Byte-sized codes for the kind of value a summary field holds. Empty is zero, the default value.
 */
namespace VALNOTEC.BELROTIX.PP9WebAPI.Import
{
    public enum CESummaryFieldValueType : byte
    {
        Empty = 0,
        Title = 1,
        StandardValue = 2,
        Text = 3,
        Number = 4,
        Date = 5
    }
}
