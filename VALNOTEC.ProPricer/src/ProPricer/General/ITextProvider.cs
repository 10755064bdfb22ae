/*
 * Public contract that returns a text value for a string key.
 */
namespace VALNOTEC.ProPricer.General
{
    public interface ITextProvider
    {
        string GetValue(string key);
    }
}
