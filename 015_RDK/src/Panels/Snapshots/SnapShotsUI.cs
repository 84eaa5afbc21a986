/*
 * Connects native snapshot commands in RhinoCore to Eto dialogs by registering managed callbacks
 * through one P/Invoke call. Each callback checks its native pointer, wraps it in a managed data
 * object and shows a modal dialog owned by the Rhino main window. It then returns the dialog's
 * result to native code, or a fixed value when the pointer is zero. The delegates live in static
 * fields so they stay reachable while native code may call them, and SetCppHooks(false) clears
 * every registration at once.
 */
using System;
using System.Runtime.InteropServices;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.UI;
using Rhino.PlugIns;
using Rhino.UI.Controls;
using Rhino.UI.Forms;
using Rhino.Resources;
using Rhino.Runtime.InteropWrappers;
using Rhino.Render;
using Rhino.Render.DataSources;

namespace RDK.Panels.Snapshots
{
  class SnapshotsUI
  {
    /// <summary>
    /// Registers the six callbacks native code uses to open snapshot dialogs; passing all nulls
    /// unregisters them.
    /// </summary>
    [DllImport("RhinoCore", CallingConvention = CallingConvention.Cdecl)]
    internal static extern bool RhSnapshotsSetEtoUiAccess(
      STARTSNAPSHOTUIPROC p, 
      SNAPSHOTETOSAVEASPROC pSaveAs, 
      SNAPSHOTETOUISLIDESHOWSETTINGSPROC pSlideshowSettings, 
      SNAPSHOTETOUIANIMATIONSETTINGSPROC pAnimationSettings,
      SNAPSHOTETOUISLIDECONTROLLERPROC pSlideshowController,
      SNAPSHOTETOUIUNSAVEDDATACONTROLLERPROC pUnsavedDataController
      );

    /// <param name="mode">
    /// 0 = Save, 1 = Delete, 2 = Restore
    /// </param>
    internal delegate bool STARTSNAPSHOTUIPROC(
      uint serial_number,
      IntPtr pON_ClassArray,
      int mode,
      [MarshalAs(UnmanagedType.U1)] ref bool warning
      );

    /// <summary>
    /// Held in a static field, like the other callbacks, so the delegate whose pointer native code
    /// keeps can't be garbage collected.
    /// </summary>
    internal static STARTSNAPSHOTUIPROC startsnapshotui_proc = StartSnapshotUI;

    // pass true to get to the main UI proc
    internal static void SetCppHooks(bool bInitialize)
    {
      if (bInitialize)
      {
        // Static fields are initialized before any static method of the class runs, so all six
        // delegates are non-null here.
        RhSnapshotsSetEtoUiAccess(startsnapshotui_proc, saveasdlg_proc, slideshowsettings_proc, animationsettings_proc, slideshowcontroller_proc, unsaveddatacontroller_proc);
      }
      else
      {
        RhSnapshotsSetEtoUiAccess(null, null, null, null, null, null);
      }
    }

    // returns true if user confirmed the operation
    static bool StartSnapshotUI(uint serial_number, IntPtr pON_ClassArray, int iMode, ref bool warning)
    {
      if (pON_ClassArray != IntPtr.Zero)
      {
        SnapShotsClientDataArray snapshotsclient_array = new SnapShotsClientDataArray(pON_ClassArray);
        if (snapshotsclient_array != null)
        {
          // Mode 1 opens the delete dialog and round-trips the warning flag through the ref
          // parameter.
          if(1 == iMode)
          {
            SnapShotsDeleteDlg dlg = new SnapShotsDeleteDlg(snapshotsclient_array);
            dlg.ShowWarning = warning;
            dlg.RestorePosition();
            bool res = dlg.ShowModal(RhinoEtoApp.MainWindow);
            // Written back so the native side keeps a never-show-again choice made in the
            // confirmation dialog.
            warning = dlg.ShowWarning;

            return res;
          }
          else
          {
            // Mode 0 selects save; any other value, such as 2, opens the restore dialog.
            SnapShotsSaveRestoreDlg.UiMmode mode = (iMode == 0)
              ? SnapShotsSaveRestoreDlg.UiMmode.eSnapshotsSave
              : SnapShotsSaveRestoreDlg.UiMmode.eSnapshotsRestore;

            SnapShotsSaveRestoreDlg dlg = new SnapShotsSaveRestoreDlg(snapshotsclient_array, mode);
            dlg.RestorePosition();
            bool rc = dlg.ShowModal(RhinoEtoApp.MainWindow);
            return rc;
          }
        }
      }
      // A zero array pointer returns false without showing any dialog.
      return false;
    }

    internal static SNAPSHOTETOSAVEASPROC saveasdlg_proc = SaveAsDlg;
    internal delegate bool SNAPSHOTETOSAVEASPROC(
      IntPtr wszCaption, 
      IntPtr wszPrompt, 
      IntPtr sFilenameInOut 
      );
    // returns true if the user confirmed and sets sFilenameInOut to the filename
    static bool SaveAsDlg(
      IntPtr wszCaption,
      IntPtr wszPrompt,
      IntPtr sFilenameInOut
      )
    {
      string strCaption = StringWrapper.GetStringFromPointer(wszCaption);
      string strPrompt = StringWrapper.GetStringFromPointer(wszPrompt);
      // The buffer's current text becomes the initial value of the string box.
      string strFilenameInOut = StringWrapper.GetStringFromPointer(sFilenameInOut);
      StringBoxDialog dlg = new StringBoxDialog(strCaption, strPrompt, false);
      dlg.Value = strFilenameInOut;

      if (dlg.ShowModal(RhinoEtoApp.MainWindow))
      {
        // The buffer is overwritten only on confirmation; on cancel it keeps its original text.
        StringWrapper.SetStringOnPointer(sFilenameInOut, dlg.Value);

        return true;
      }
      return false;

    }

    internal static SNAPSHOTETOUISLIDECONTROLLERPROC slideshowcontroller_proc = SlideshowControllerUI;
    internal delegate bool SNAPSHOTETOUISLIDECONTROLLERPROC(IntPtr controller);
    static bool SlideshowControllerUI(IntPtr controller)
    {
      if (controller != IntPtr.Zero)
      {
        SnapShotsSlideshowController slideshowcontroller = new SnapShotsSlideshowController(controller);
        if (slideshowcontroller != null)
        {
          SnapShotsSlideshowControllerDlg dlg = new SnapShotsSlideshowControllerDlg(slideshowcontroller);

          dlg.RestorePosition();
          bool rc = dlg.ShowModal(RhinoEtoApp.MainWindow);
          // Position is saved here, after the modal dialog returns.
          dlg.SavePosition();
          
          return rc;
        }
      }
      return false;
    }

    internal static SNAPSHOTETOUISLIDESHOWSETTINGSPROC slideshowsettings_proc = SlideshowSettingsUI;
    internal delegate bool SNAPSHOTETOUISLIDESHOWSETTINGSPROC(IntPtr pSettings);

    static bool SlideshowSettingsUI(IntPtr pSettings)
    {
      if (pSettings != IntPtr.Zero)
      {
        SnapShotsSlideshowSettings settings = new SnapShotsSlideshowSettings(pSettings);
        if (settings != null)
        {
          SnapShotsSlideshowSettingsDlg dlg = new SnapShotsSlideshowSettingsDlg(settings);
          dlg.RestorePosition();
          bool rc = dlg.ShowModal(RhinoEtoApp.MainWindow);
          return rc;
        }
      }
      return false;
    }

    internal static SNAPSHOTETOUIANIMATIONSETTINGSPROC animationsettings_proc = AnimationSettingsUI;
    internal delegate bool SNAPSHOTETOUIANIMATIONSETTINGSPROC(IntPtr pSettings);

    static bool AnimationSettingsUI(IntPtr pSettings)
    {
      if (pSettings != IntPtr.Zero)
      {
        SnapShotsAnimationSettings settings = new SnapShotsAnimationSettings(pSettings);
        if (settings != null)
        {
          SnapShotsAnimationSettingsDlg dlg = new SnapShotsAnimationSettingsDlg(settings);
          dlg.RestorePosition();
          bool rc = dlg.ShowModal(RhinoEtoApp.MainWindow);
          return rc;
        }
      }
      return false;
    }


    internal static SNAPSHOTETOUIUNSAVEDDATACONTROLLERPROC unsaveddatacontroller_proc = UnsavedDataControllerUI;
    /// <summary>
    /// Unlike the other callbacks this returns an int, passed straight through from the dialog's
    /// ShowModal result.
    /// </summary>
    internal delegate int SNAPSHOTETOUIUNSAVEDDATACONTROLLERPROC(IntPtr controller);
    static int UnsavedDataControllerUI(IntPtr controller)
    {
      if (controller != IntPtr.Zero)
      {
        SnapShotsUnsavedDataController unsaveddatacontroller = new SnapShotsUnsavedDataController(controller);
        if (unsaveddatacontroller != null)
        {
          SnapShotsUnsavedDataControllerDlg dlg = new SnapShotsUnsavedDataControllerDlg(unsaveddatacontroller);

          dlg.RestorePosition();
          int rc = dlg.ShowModal(RhinoEtoApp.MainWindow);

          return rc;
        }
      }

      // Returned without showing any dialog when the controller pointer is zero.
      return 2;
    }
  }
}
