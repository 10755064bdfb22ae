/*
 * Delegate shaped like Stream.Read: byte buffer, start index and count, returning int.
 */
namespace VALNOTEC.Core.IO
{
	public delegate int ReadHandler(byte[] buffer, int index, int count);
}
