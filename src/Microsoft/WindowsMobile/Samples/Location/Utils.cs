/*
 * Wraps the native Windows CE heap calls so that failures become managed exceptions. LocalAlloc
 * asks for a zero-filled block and throws OutOfMemoryException when the native call returns a null
 * pointer. LocalFree throws ArgumentException instead of passing on an error result.
 */
using System;
using System.Runtime.InteropServices;

namespace Microsoft.WindowsMobile.Samples.Location
{
    public class Utils
    {
        public Utils()
        {
        }

 

        public static IntPtr LocalAlloc(int byteCount)
        {
            IntPtr pBuffer = Win32.LocalAlloc(Win32.LMEM_ZEROINIT, byteCount);
            if (pBuffer == IntPtr.Zero)
                throw new OutOfMemoryException();
            return pBuffer;
        }

 

        public static void LocalFree(IntPtr hMem)
        {
            IntPtr hResult = Win32.LocalFree(hMem);
            // The native LocalFree returns zero on success and gives the handle back on failure,
            // so any non-zero result is treated as a failed free.
            if (hResult != IntPtr.Zero)
                throw new ArgumentException();
        }
    }

 

    public class Win32
    {
        public const int LMEM_ZEROINIT = 0x0040;

 

        [DllImport("coredll.dll", SetLastError = true, EntryPoint = "#33")]
        public static extern IntPtr LocalAlloc(int flags, int byteCount);

 

        [DllImport("coredll.dll", SetLastError = true, EntryPoint = "#36")]
        public static extern IntPtr LocalFree(IntPtr hMem);
    }
}
