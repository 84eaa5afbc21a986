/*
 * Binds functions exported by the host process itself ("__Internal") using the C calling
 * convention. One call hands native code managed delegates for block properties, file drops, block
 * attribute reads and writes, text fields, and annotation style page checks. The two others
 * register a raw function pointer, keyed by a Guid, for displaying and loading properties editor
 * pages.
 */
#pragma warning disable 1591

using System;
using System.Runtime.InteropServices;
using static Commands.Commands.ShowBlockProperties;
using Rhino;
using Rhino.Runtime.InteropWrappers;
using static Commands.Commands.InsertCommand;
using Commands.UI.AnnotationStyles;
using Rhino.Geometry;


namespace Commands
{
  internal static class CommandsUnsafeNativeMethods
  {
    /// <summary>
    /// The marshaler does not root these delegates, so each must stay referenced while native code
    /// can call it.
    /// </summary>
    [DllImport("__Internal", CallingConvention=CallingConvention.Cdecl)]
    internal static extern void CRhCmnCommandsCallbacks_SetHooks(ShowBlockPropertiesCallback blockProperties, DropFileOnRhinoCallback dropFileOnRhino, GetBlockAttributeValuesCallback getBlockAttributeValues, SetBlockAttributeValuesCallback setBlockAttributeValues, CommandsPlugIn.GetTextFieldCallback getTextField, StyleOptionsDialogPage.IsAnnotationStylePageDelegate isAnnotationStylePage);

    [DllImport("__Internal", CallingConvention=CallingConvention.Cdecl)]
    internal static extern void RhCmn_PropertiesEditor_SetDisplayPageHook(Guid id, IntPtr proc);

    [DllImport("__Internal", CallingConvention=CallingConvention.Cdecl)]
    internal static extern void RhCmn_PropertiesEditor_SetLoadPagesHook(Guid id, IntPtr proc);
  }
}

#pragma warning restore 1591
