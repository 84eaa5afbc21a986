/*
 * Bridges native RhinoCore callbacks to the Eto displacement UI. Delegates held in static fields
 * are passed to the native registration functions, and passing null removes a registration. The
 * static fields keep the delegates reachable while native code can call them. The property-changed
 * callback refreshes every page in rdk_displacement_pages_list, and the open-dialog callback shows
 * the modal displacement dialog.
 */
using Rhino;
using Rhino.UI;
using System.Collections.Generic;

using System;
using System.Runtime.InteropServices;

using Eto.Drawing;
using Eto.Forms;

namespace RDK.Panels.MeshModifiers
{
  public class DisplacementUI
  {
    [DllImport("RhinoCore", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void RhDisplacementOnPropertyChanged(Action p);

    public static Dictionary<int, RdkPropertiesPage> rdk_displacement_pages_list = new Dictionary<int, RdkPropertiesPage>();
    public static int rdk_displacement_page_sn = 0;
    /// <summary>
    /// Shared with the property pages, which set it before calling SetCppHooks and reset it if the
    /// call throws.
    /// </summary>
    public static bool rdk_displacement_page_hook = false;

    internal static Action startdisplacementui_proc = StartDisplacementUI;

    internal delegate int OPENDISPLACEMENTMODALDIALOGUIPROC(uint doc_serial_number);

    [DllImport("RhinoCore", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void RhDisplacementOpenDialog(OPENDISPLACEMENTMODALDIALOGUIPROC p);
    internal static OPENDISPLACEMENTMODALDIALOGUIPROC opendisplacementmodaldialogui_proc = OpenDisplacementModalDialogUI;

    static void StartDisplacementUI()
    {
      foreach (var dp in rdk_displacement_pages_list)
      {
        dp.Value.UpdateDisplay();
      }
    }

    /// <summary>
    /// Returns 1 when ShowModal reports true and 0 otherwise. For example, a dialog closed with a
    /// false result gives 0 to the native caller.
    /// </summary>
    static int OpenDisplacementModalDialogUI(uint doc_serial_number)
    {
      // WARNING: do not dispose the dialog here.
      // This is intentional, we must have this dialog
      // continue to be around so it can be called from outside
      // after being called once.

      var dlg = new RDK.Panels.MeshModifiers.Displacement.DisplacementDlg(doc_serial_number);
      bool rc = dlg.ShowModal(RhinoEtoApp.MainWindow);

      return (rc ? 1 : 0);
    }

    internal static void SetCppHooks(bool bInitialize)
    {
      if (bInitialize)
      {
        RhDisplacementOnPropertyChanged(startdisplacementui_proc);
      }
      else
      {
        RhDisplacementOnPropertyChanged(null);
      }
    }

    internal static void SetMeshModifierOpenDialogCppHooks(bool bInitialize)
    {
      if (bInitialize)
      {
        RhDisplacementOpenDialog(opendisplacementmodaldialogui_proc);
      }
      else
      {
        RhDisplacementOpenDialog(null);
      }
    }
  }
}
