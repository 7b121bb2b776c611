/*
 * Thin static wrappers over the kernel32 memory routines: the pointers and byte count go straight
 * to the native call. Memset takes its byte before its length, while the native fill routine takes
 * the length first, so the wrapper swaps them.
 */
using System;
using System.Runtime.InteropServices;

namespace ThridLibray
{
    public static class Memory
    {
        [DllImport("kernel32.dll", EntryPoint = "RtlMoveMemory", CharSet = CharSet.Ansi)]
        private static extern void CopyMemory(IntPtr dst, IntPtr src, int len);
        [DllImport("kernel32.dll", EntryPoint = "RtlFillMemory", CharSet = CharSet.Ansi)]
        private static extern void FillMemory(IntPtr dst, int len, byte val);
        [DllImport("kernel32.dll", EntryPoint = "RtlZeroMemory", CharSet = CharSet.Ansi)]
        private static extern void CleanMemory(IntPtr dst, int len);

        /// <summary>
        /// RtlMoveMemory also copies correctly when the two ranges overlap.
        /// </summary>
        public static void Memcpy(IntPtr dst, IntPtr src, int len)
        {
            CopyMemory(dst, src, len);
        }

        public static void Memset(IntPtr dst, byte val, int len)
        {
            FillMemory(dst, len, val);
        }

        public static void ZeroMemory(IntPtr dst, int len)
        {
            CleanMemory(dst, len);
        }
    }

}
