/*
 * Declares a delegate type for native function pointers that take one pointer-sized integer.
 */
using System;
using System.Runtime.InteropServices;

namespace Eto.Mac.Forms.Controls
{
    /// <summary>
    /// Cdecl makes native calls through a marshaled Blar use the C calling convention.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void Blar(nint block);
}
