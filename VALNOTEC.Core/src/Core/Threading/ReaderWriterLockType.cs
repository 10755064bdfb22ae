/*
 * Three lock kinds; None is zero, so it is the default value.
 */
namespace VALNOTEC.Core.Threading
{
    public enum ReaderWriterLockType
    {
	    None = 0,
	    Reader = 1,
	    Writer = 2
    }
}
