/*
 * Public filter kinds for resource field values, stored in one byte; Any is value 0.
 */
namespace VALNOTEC.ProPricer.Model
{
    public enum ResourceFieldValueFilterType : byte
    {
        Any,
        Value,
        Empty,
        PlainText,
        TextPattern
    }
}
