/*
 * Sequential-layout struct wrapping one 32-bit unsigned integer for interop marshaling.
 */
using System.Runtime.InteropServices;

namespace FFmpeg.AutoGen
{
    [StructLayout(LayoutKind.Sequential)]
    public struct size_t
    {
        public uint value;
    }
}
