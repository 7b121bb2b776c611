/*
 * Declares the cdecl callback signature through which native code passes back one opaque pointer.
 */
using System;
using System.Runtime.InteropServices;
namespace ThridLibray
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Auto)]
    internal delegate void CameraStatusDelegate(IntPtr param);
}
