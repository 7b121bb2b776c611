/*
 * Declares the Winapi-convention callback that native code calls with a context pointer, a data
 * pointer, a byte length, a width and a height.
 */
using System;
using System.Runtime.InteropServices;
namespace ThridLibray
{
    [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Auto)]
    internal delegate void GrabbedDelegate(IntPtr param, IntPtr data, Int32 len, Int32 width, Int32 height);
}
