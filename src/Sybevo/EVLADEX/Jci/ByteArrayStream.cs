/*
 * Memory stream with an initial capacity; reset cuts the length to zero, which also rewinds the
 * position.
 */
namespace Sybevo.EVLADEX.Jci
{
    public class ByteArrayStream : System.IO.MemoryStream
    {
        public ByteArrayStream(int size)
            : base(size)
        {
        }

        public void reset()
        {
            base.SetLength(0L);
        }
    }
}
