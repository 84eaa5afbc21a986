/*
 * Declares native entry points used by the exporter: an advanced setting reader, a print info
 * array with its item queries, page size and crop queries, the print/export dialog and a font path
 * lookup. All use cdecl and bind to "__Internal", which under Mono resolves symbols from the host
 * process itself.
 */
using System;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Security;
using Rhino.Runtime;

namespace ExportPDF
{
    /// <summary>
    /// SuppressUnmanagedCodeSecurity skips the security stack walk on each call.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    class UnsafeNativeMethods
    {
        const string libname = "__Internal";

        [DllImport(libname, CallingConvention = CallingConvention.Cdecl)]
        internal static extern Int32 CRhAdvancedSettings_GetInt(AdvancedSetting setting);

        // CRhinoPrintInfoArray
        [DllImport(libname, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr CRhinoPrintInfoArray_New();
        /// <summary>
        /// Pairs with CRhinoPrintInfoArray_New to release the array it returned.
        /// </summary>
        [DllImport(libname, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void CRhinoPrintInfoArray_Delete(IntPtr p);
        [DllImport(libname, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int CRhinoPrintInfoArray_Count(IntPtr p);
        [DllImport(libname, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr CRhinoPrintInfoArray_Item(IntPtr p, int index);

        // CRhinoPrintInfo
        [DllImport(libname, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void CRhinoPrintInfo_PageSize(IntPtr constPrintInfo, ref int pageWidth, ref int pageHeight, ref double dpi, ref int cropLeft,
            ref int cropTop, ref int cropRight, ref int cropBottom);

        /// <summary>
        /// The title is marshaled as a UTF-16 string and the flag as a one-byte bool.
        /// </summary>
        [DllImport(libname, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr RhinoPrintExportDialog_Show2([MarshalAs(UnmanagedType.LPWStr)] string title, [MarshalAs(UnmanagedType.U1)] bool exportSelected, IntPtr constPtrPrintInfo);

        [DllImport(libname, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void ON_Font_GetFontPath(IntPtr ptrNsFont, IntPtr ptrString);
    }
}
