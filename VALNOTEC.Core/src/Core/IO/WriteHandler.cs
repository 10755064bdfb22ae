/*
 * Delegate shaped like Stream.Write: byte buffer, start index and count, returning nothing.
 */
namespace VALNOTEC.Core.IO
{
	public delegate void WriteHandler(byte[] buffer, int index, int count);
}
