/*
 * Lets native code open Eto dialogs that edit settings for four kinds of animation: path,
 * turntable, season and day. SetCppHooks hands native code four callbacks. Each callback receives
 * a pointer to a native settings object and a pointer to the document's animation properties,
 * wraps both, and shows a modal dialog over the main window, returning whether the user accepted.
 * AnimationToolsPathAnimation is a thin wrapper whose string lists and selection indexes are read
 * and written straight through to the native object. The path dialog loads those lists, the
 * animation name and the frame count once it has loaded, and writes them back only when OK is
 * clicked.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Rhino.Runtime.InteropWrappers;
using Rhino.UI;
using Rhino.UI.Controls;

#region animationtools namespace
namespace RDK.AnimationTools
{
  #region AnimationToolsAccess class
  /// <summary>
  /// Holds the managed callbacks that native code calls to show the animation dialogs, plus the
  /// call that registers or clears them.
  /// </summary>
  class AnimationToolsAccess
  {
    /// <summary>
    /// Native registration entry point, taking one callback per animation kind; SetCppHooks passes
    /// all four as null to clear them.
    /// </summary>
    [DllImport("RhinoCore", CallingConvention = CallingConvention.Cdecl)]
    internal static extern bool RhAnimationToolsSetEtoUiAccess(
      ANIMATIONTOOLSPROC pAnimationPath,
      ANIMATIONTOOLSPROC pTurnTable,
      ANIMATIONTOOLSPROC pSeason,
      ANIMATIONTOOLSPROC pDay);

    /// <summary>
    /// Callback for path animations. Both pointers must be non-zero, otherwise no dialog is shown
    /// and false is returned. The result is true only when the dialog closes through OK, because
    /// the dialog's result starts as false.
    /// </summary>
    private static bool AimationPathUI(IntPtr pSettings, IntPtr pDocAnimationProps)
    {
      if (pSettings != IntPtr.Zero && pDocAnimationProps != IntPtr.Zero)
      {
        AnimationToolsPathAnimation settings = new AnimationToolsPathAnimation(pSettings);
        Rhino.DocObjects.AnimationProperties ap = new Rhino.DocObjects.AnimationProperties(pDocAnimationProps);
        AnimationToolsPathAnimationDlg dlg = new AnimationToolsPathAnimationDlg(settings, ap, AnimationToolsPathAnimationDlg.UiType.Path);
        dlg.RestorePosition(null);
        return dlg.ShowModal(RhinoEtoApp.MainWindow);
      }
      return false;
    }

    /// <summary>
    /// Same flow as the path callback, but the dialog is built in turntable mode, which adds the
    /// Direction row and changes the title.
    /// </summary>
    private static bool TurnTableUI(IntPtr pSettings, IntPtr pDocAnimationProps)
    {
      if (pSettings != IntPtr.Zero && pDocAnimationProps != IntPtr.Zero)
      {
        AnimationToolsPathAnimation settings = new AnimationToolsPathAnimation(pSettings);
        Rhino.DocObjects.AnimationProperties ap = new Rhino.DocObjects.AnimationProperties(pDocAnimationProps);
        AnimationToolsPathAnimationDlg dlg = new AnimationToolsPathAnimationDlg(settings, ap, AnimationToolsPathAnimationDlg.UiType.TurnTable);
        dlg.RestorePosition(null);
        return dlg.ShowModal(RhinoEtoApp.MainWindow);
      }
      return false;
    }

    /// <summary>
    /// Season animation callback; it reuses the path settings wrapper but shows the sun animation
    /// dialog in season mode.
    /// </summary>
    private static bool SeasonUI(IntPtr pSettings, IntPtr pDocAnimationProps)
    {
      if (pSettings != IntPtr.Zero && pDocAnimationProps != IntPtr.Zero)
      {
        AnimationToolsPathAnimation settings = new AnimationToolsPathAnimation(pSettings);
        Rhino.DocObjects.AnimationProperties ap = new Rhino.DocObjects.AnimationProperties(pDocAnimationProps);
        AnimationToolsSunAnimationDlg dlg = new AnimationToolsSunAnimationDlg(settings, ap, AnimationToolsSunAnimationDlg.UiType.Season);
        dlg.RestorePosition(null);
        return dlg.ShowModal(RhinoEtoApp.MainWindow);
      }
      return false;
    }

    /// <summary>
    /// Day animation callback; it is the same as the season callback except that the sun dialog
    /// opens in day mode.
    /// </summary>
    private static bool DayUI(IntPtr pSettings, IntPtr pDocAnimationProps)
    {
      if (pSettings != IntPtr.Zero && pDocAnimationProps != IntPtr.Zero)
      {
        AnimationToolsPathAnimation settings = new AnimationToolsPathAnimation(pSettings);
        Rhino.DocObjects.AnimationProperties ap = new Rhino.DocObjects.AnimationProperties(pDocAnimationProps);
        AnimationToolsSunAnimationDlg dlg = new AnimationToolsSunAnimationDlg(settings, ap, AnimationToolsSunAnimationDlg.UiType.Day);
        dlg.RestorePosition(null);
        return dlg.ShowModal(RhinoEtoApp.MainWindow);
      }
      return false;
    }

    /// <summary>
    /// Signature shared by all four callbacks: a native settings pointer and a native document
    /// animation properties pointer, returning whether the user accepted.
    /// </summary>
    internal delegate bool ANIMATIONTOOLSPROC(IntPtr pSettings, IntPtr pDocAnimationProps);

    /// <summary>
    /// The delegates live in static fields so they stay reachable for as long as native code may
    /// hold their function pointers. A temporary delegate could be garbage-collected, leaving
    /// native code calling into freed memory.
    /// </summary>
    internal static ANIMATIONTOOLSPROC animationpath_proc = AimationPathUI;
    internal static ANIMATIONTOOLSPROC turntable_proc = TurnTableUI;
    internal static ANIMATIONTOOLSPROC season_proc = SeasonUI;
    internal static ANIMATIONTOOLSPROC day_proc = DayUI;

    /// <summary>
    /// Pass true to register the four callbacks and false to clear them; the boolean returned by
    /// the native call is ignored.
    /// </summary>
    internal static void SetCppHooks(bool bInitialize)
    {
      if (bInitialize)
      {
        RhAnimationToolsSetEtoUiAccess(
          animationpath_proc,
          turntable_proc,
          season_proc,
          day_proc);
      }
      else
      {
        RhAnimationToolsSetEtoUiAccess(null, null, null, null);
      }
    }
  }
  #endregion

  #region AnimationToolsPathAnimation
  /// <summary>
  /// Wraps a native animation settings pointer supplied by the caller. It never allocates or frees
  /// the native object. Every list and selection member forwards to a native getter or setter on
  /// each access, so nothing is cached on the managed side.
  /// </summary>
  class AnimationToolsPathAnimation : IDisposable
  {
    IntPtr m_cpp = IntPtr.Zero;
    public IntPtr CppPointer
    {
      get { return m_cpp; }
    }
    public AnimationToolsPathAnimation(IntPtr p)
    {
      m_cpp = p;
    }
    ~AnimationToolsPathAnimation()
    {
      Dispose(false);
    }
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
    /// <summary>
    /// Disposing only forgets the pointer and does not release the native object, which this
    /// wrapper does not own. After disposal, any member call passes a zero pointer to native code.
    /// </summary>
    void Dispose(bool bDisposing)
    {
      if (m_cpp != IntPtr.Zero)
        m_cpp = IntPtr.Zero;
    }

    /// <summary>
    /// Native code fills a temporary native string array, which is converted to a managed array
    /// before the using block frees it. The other three list getters follow the same pattern.
    /// </summary>
    public string[] FileList()
    {
      using (ClassArrayString items = new ClassArrayString())
      {
        IntPtr pItems = items.NonConstPointer();
        UnsafeNativeMethods.AnimationTools_PathAnimation_FileList(m_cpp, pItems);
        return items.ToArray();
      }
    }

    /// <summary>
    /// Copies the strings into a temporary native array and hands it to native code, which must
    /// copy what it keeps because the array is freed when the using block ends. A null items
    /// argument throws.
    /// </summary>
    public void SetFileList(IEnumerable<string> items)
    {
      using (ClassArrayString list = new ClassArrayString())
      {
        foreach (var item in items)
        {
          list.Add(item);
        }
        IntPtr pList = list.NonConstPointer();
        UnsafeNativeMethods.AnimationTools_PathAnimation_SetFileList(m_cpp, pList);
      }
    }

    /// <summary>
    /// Index into the file list as stored natively; the dialog treats an index at or past the end
    /// of the list as no selection.
    /// </summary>
    public int FileListSelection
    {
      get { return UnsafeNativeMethods.AnimationTools_PathAnimation_FileListSelection(m_cpp); }
      set { UnsafeNativeMethods.AnimationTools_PathAnimation_SetFileListSelection(m_cpp, value); }
    }

    public string[] CaptureList()
    {
      using (ClassArrayString items = new ClassArrayString())
      {
        IntPtr pItems = items.NonConstPointer();
        UnsafeNativeMethods.AnimationTools_PathAnimation_CaptureList(m_cpp, pItems);
        return items.ToArray();
      }
    }

    public void SetCaptureList(IEnumerable<string> items)
    {
      using (ClassArrayString list = new ClassArrayString())
      {
        foreach (var item in items)
        {
          list.Add(item);
        }
        IntPtr pList = list.NonConstPointer();
        UnsafeNativeMethods.AnimationTools_PathAnimation_SetCaptureList(m_cpp, pList);
      }
    }

    public int CaptureListSelection
    {
      get { return UnsafeNativeMethods.AnimationTools_PathAnimation_CaptureListSelection(m_cpp); }
      set { UnsafeNativeMethods.AnimationTools_PathAnimation_SetCaptureListSelection(m_cpp, value); }
    }

    public string[] ViewportList()
    {
      using (ClassArrayString items = new ClassArrayString())
      {
        IntPtr pItems = items.NonConstPointer();
        UnsafeNativeMethods.AnimationTools_PathAnimation_ViewportList(m_cpp, pItems);
        return items.ToArray();
      }
    }

    public void SetViewportList(IEnumerable<string> items)
    {
      using (ClassArrayString list = new ClassArrayString())
      {
        foreach (var item in items)
        {
          list.Add(item);
        }
        IntPtr pList = list.NonConstPointer();
        UnsafeNativeMethods.AnimationTools_PathAnimation_SetViewportList(m_cpp, pList);
      }
    }

    public int ViewportListSelection
    {
      get { return UnsafeNativeMethods.AnimationTools_PathAnimation_ViewportListSelection(m_cpp); }
      set { UnsafeNativeMethods.AnimationTools_PathAnimation_SetViewportListSelection(m_cpp, value); }
    }

    public string[] DirectionList()
    {
      using (ClassArrayString items = new ClassArrayString())
      {
        IntPtr pItems = items.NonConstPointer();
        UnsafeNativeMethods.AnimationTools_PathAnimation_DirectionList(m_cpp, pItems);
        return items.ToArray();
      }
    }

    public void SetDirectionList(IEnumerable<string> items)
    {
      using (ClassArrayString list = new ClassArrayString())
      {
        foreach (var item in items)
        {
          list.Add(item);
        }
        IntPtr pList = list.NonConstPointer();
        UnsafeNativeMethods.AnimationTools_PathAnimation_SetDirectionList(m_cpp, pList);
      }
    }

    public int DirectionListSelection
    {
      get { return UnsafeNativeMethods.AnimationTools_PathAnimation_DirectionListSelection(m_cpp); }
      set { UnsafeNativeMethods.AnimationTools_PathAnimation_SetDirectionListSelection(m_cpp, value); }
    }
  }
  #endregion

  #region AnimationToolsPathAnimationDlg
  /// <summary>
  /// Modal dialog for path and turntable animations. Its result is true on OK and false on Cancel
  /// or when it is closed any other way.
  /// </summary>
  class AnimationToolsPathAnimationDlg : Eto.Forms.Dialog<Boolean>
  {
    public enum UiType
    {
      Path = 100,
      TurnTable = 101
    }

    /// <summary>
    /// Native-backed document animation properties; this dialog reads and writes only the name and
    /// frame count.
    /// </summary>
    private Rhino.DocObjects.AnimationProperties m_animation_properties;
    private AnimationToolsPathAnimation m_settings;
    #region members
    Eto.Forms.DropDown m_files;
    Eto.Forms.DropDown m_captures;
    Eto.Forms.DropDown m_viewports;
    Eto.Forms.DropDown m_directions;
    Eto.Forms.NumericStepper m_frames;
    Eto.Forms.TextBox m_name;
    /// <summary>
    /// Chooses the title and whether the Direction row is laid out. It is read in the constructor
    /// and in InitializeLayout, so it must be set before the layout is built.
    /// </summary>
    UiType m_type;
    #endregion

    #region construction & initialization
    public AnimationToolsPathAnimationDlg(AnimationToolsPathAnimation settings, Rhino.DocObjects.AnimationProperties ap, UiType type)
    {
      WindowState = Eto.Forms.WindowState.Normal;

      m_animation_properties = ap;
      m_settings = settings;
      m_type = type;
      Title = (UiType.TurnTable == m_type) ? Localization.LocalizeString("Turntable Animation", 240) : Localization.LocalizeString("Path Animation", 887);
      Resizable = false;
      this.UseRhinoStyle();
      // Default result, so closing the window without pressing OK reports false to the native
      // caller.
      Result = false;

      InitializeControls();
      InitializeLayout();

      // Data is loaded and button handlers are attached only after the dialog has loaded, and the
      // handlers are detached again on unload.
      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }

    void InitializeControls()
    {
      DefaultButton = new Eto.Forms.Button { Text = Localization.LocalizeString("OK", 24) };
      AbortButton = new Eto.Forms.Button { Text = Localization.LocalizeString("Cancel", 89) };
      m_name = new Eto.Forms.TextBox { Text = "", Width = 160 };
      m_files = new Eto.Forms.DropDown { Width = 160 };
      m_captures = new Eto.Forms.DropDown { Width = 160 };
      m_viewports = new Eto.Forms.DropDown { Width = 160 };
      m_directions = new Eto.Forms.DropDown { Width = 160 };
      // The frame count is a whole number of at least 1 that steps by one.
      m_frames = new Eto.Forms.NumericStepper { MinValue = 1, DecimalPlaces = 0, Increment = 1, Width = 160 };
    }

    void InitializeLayout()
    {
      Eto.Drawing.Size spacing = RhinoLayout.Spacing(RhinoLayout.SpacingType.Tiny);
      Eto.Forms.TableLayout fields = new Eto.Forms.TableLayout { Spacing = spacing };
      // Adds one row per field: a top-aligned label, then a scaling empty cell that pushes the
      // input to the right edge, then the input.
      void AddField(string text, Eto.Forms.Control input)
      {
        fields.Rows.Add(new Eto.Forms.TableRow(new Eto.Forms.Label { Text = text, VerticalAlignment = Eto.Forms.VerticalAlignment.Top }, new Eto.Forms.TableCell(null, true), input));
      }
      AddField(Localization.LocalizeString("Number of frames", 888), m_frames);
      // The direction drop-down exists in both modes but is placed in the layout only for
      // turntables.
      if (UiType.TurnTable == m_type)
      {
        AddField(Localization.LocalizeString("Direction", 889), m_directions);
      }
      AddField(Localization.LocalizeString("File types", 890), m_files);
      AddField(Localization.LocalizeString("Capture method", 891), m_captures);
      AddField(Localization.LocalizeString("Viewport", 892), m_viewports);
      AddField(Localization.LocalizeString("Animation name", 893), m_name);

      // On macOS Cancel is placed before OK; elsewhere OK comes first. The leading null cell takes
      // the spare width so the buttons sit on the right.
      Eto.Forms.TableLayout buttons = new Eto.Forms.TableLayout
      {
        Spacing = spacing,
        Rows =
                {
                    Rhino.Runtime.HostUtils.RunningOnOSX
                        ? new Eto.Forms.TableRow(null, AbortButton, DefaultButton)
                        : new Eto.Forms.TableRow(null, DefaultButton, AbortButton)
                }
      };

      Content =
         new Eto.Forms.TableLayout
         {
           Padding = RhinoLayout.Padding(RhinoLayout.PaddingType.MediumControl),
           Spacing = new Eto.Drawing.Size(spacing.Width, 2 * spacing.Height),
           Rows =
                    {
                        fields,
                        buttons
                    }
         };
    }


    #endregion

    #region methods
    /// <summary>
    /// Fills every control from the native settings and the document properties. Each drop-down is
    /// cleared before it is refilled, so loading again does not duplicate entries.
    /// </summary>
    void DisplayData()
    {
      m_name.Text = m_animation_properties.AnimationName;
      m_frames.Value = m_animation_properties.FrameCount;

      m_files.Items.Clear();
      var slist = m_settings.FileList();
      foreach (var file in slist)
      {
        m_files.Items.Add(file);
      }

      var sel = m_settings.FileListSelection;
      // A stored index past the end of the list shows no selection: with three files and a stored
      // index of 5, the drop-down gets -1. A negative stored index is passed through unchanged.
      m_files.SelectedIndex = (sel < slist.Length) ? sel : -1;

      m_captures.Items.Clear();
      slist = m_settings.CaptureList();
      foreach (var item in slist)
      {
        m_captures.Items.Add(item);
      }

      sel = m_settings.CaptureListSelection;
      m_captures.SelectedIndex = (sel < slist.Length) ? sel : -1;

      m_viewports.Items.Clear();
      slist = m_settings.ViewportList();
      foreach (var item in slist)
      {
        m_viewports.Items.Add(item);
      }

      sel = m_settings.ViewportListSelection;
      m_viewports.SelectedIndex = (sel < slist.Length) ? sel : -1;

      m_directions.Items.Clear();
      slist = m_settings.DirectionList();
      foreach (var item in slist)
      {
        m_directions.Items.Add(item);
      }

      sel = m_settings.DirectionListSelection;
      m_directions.SelectedIndex = (sel < slist.Length) ? sel : -1;
    }
    void EnableDisableControls()
    {
    }
    #endregion

    #region callbacks
    /// <summary>
    /// Handlers are attached first, then the data is displayed, then the control state is updated.
    /// </summary>
    void OnLoadComplete(object sender, EventArgs e)
    {
      RegisterControlEvents();
      DisplayData();
      EnableDisableControls();
    }

    void OnUnLoad(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
    }

    void RegisterControlEvents()
    {
      AbortButton.Click += OnCancelClick;
      DefaultButton.Click += OnOkClick;
    }

    void UnRegisterControlEvents()
    {
      AbortButton.Click -= OnCancelClick;
      DefaultButton.Click -= OnOkClick;
    }

    /// <summary>
    /// Writes every selection back to the native settings. This includes the direction index in
    /// path mode, where that drop-down is hidden but still holds the value DisplayData loaded. When
    /// nothing is selected, -1 is written.
    /// </summary>
    void OnOkClick(object sender, EventArgs e)
    {
      m_settings.FileListSelection = m_files.SelectedIndex;
      m_settings.CaptureListSelection = m_captures.SelectedIndex;
      m_settings.ViewportListSelection = m_viewports.SelectedIndex;
      m_settings.DirectionListSelection = m_directions.SelectedIndex;

      m_animation_properties.AnimationName = m_name.Text;
      // The stepper value is a double; the cast truncates it, which keeps the whole number shown
      // because the stepper has zero decimal places.
      m_animation_properties.FrameCount = (int)m_frames.Value;

      // Closing with true makes ShowModal return true, which the native callback then returns to
      // its caller.
      Close(true);
    }

    /// <summary>
    /// Leaves the settings and the document properties untouched.
    /// </summary>
    void OnCancelClick(object sender, EventArgs e)
    {
      Close(false);
    }
    #endregion
  }
  #endregion
}
#endregion
