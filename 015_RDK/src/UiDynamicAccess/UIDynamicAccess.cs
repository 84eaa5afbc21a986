/*
 * Answers the native RDK's requests for user interface by building Eto dialogs, windows, options
 * pages and expandable content sections, and handing back either the user's choices through ref
 * parameters or native pointers to the new objects. Most section builders follow one order: wrap
 * the native UI pointer, create a section and its view model, copy the native data sources into
 * the model, add the pair, then activate the section. Dialog methods show the dialog modally over
 * the main window and write their out values only when the user confirms, with a few noted
 * exceptions. Per-document UV editor windows and mesh editor utilities are kept in two lazily
 * created lists keyed by document serial number. Two static fields persist for the life of the
 * process: the list of section-aware UIs told about loaded plug-ins, and the last open-action
 * choice.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace RDK.UiDynamicAccess
{
  /// <summary>
  /// Overrides of UiDynamicAccessBase, one per kind of UI the native side can ask for. Instance
  /// state is only the two per-document UV editor lists; everything else is created per call.
  /// </summary>
  class UIDynamicAccess : UiDynamicAccessBase
  {
    /// <summary>
    /// UV editor windows, at most one per document serial, because an editor is added only after
    /// FindUVEditor has failed for that serial. The list is null until the first show or update
    /// call creates it.
    /// </summary>
    List<Panels.UVEditor.UVEditor> m_uv_editor_list;
    /// <summary>
    /// Mesh editor utilities, one per document serial, added the first time a UV editor is shown
    /// for that document. The list is created lazily together with the UV editor list.
    /// </summary>
    List<Panels.UVEditor.MappingMeshEditorUtility> m_mesh_editor_utility_list;
    /// <summary>
    /// Public and static, so the list is shared by every instance and open to outside code.
    /// OnPlugInLoaded notifies each entry when a render plug-in loads.
    /// </summary>
    public static List<CustomSectionAwareUI> m_aware_uis = new List<CustomSectionAwareUI>();
    /// <summary>
    /// Remembered choice for the open-actions dialog. It starts as Open, and after each confirmed
    /// dialog it holds the user's pick, which then seeds the next dialog.
    /// </summary>
    static Panels.OpenActionsDlg.OpenActionsDlg.OpenActionChoice g_openactionchoice = Panels.OpenActionsDlg.OpenActionsDlg.OpenActionChoice.Open;

    public override bool ShowUnpackEmbeddedFilesDialog(ref string sFolderOut)
    {
      var dlg = new Panels.UnPackEmbeddedFilesDialog.UnpackEmbeddedFilesDlg();

      // The chosen folder is written to sFolderOut only on confirmation; on cancel the caller's
      // string is left as it was.
      if (dlg.ShowModal(Rhino.UI.RhinoEtoApp.MainWindow))
      {
        sFolderOut = dlg.Path;
        return true;
      }

      return false;
    }

    public override void AddSectionsPre(IntPtr pContent, IntPtr pUI)
    {
      // A pointer that does not resolve to a render content means no sections are added.
      var c = Rhino.Render.RenderContent.FromPointer(pContent);
      if (null == c)
        return;

      uint styles = (uint)c.Styles;

      // The name/type section is added only when the content's style flags include
      // NameTypeSection. For example, styles 0 add nothing.
      if (0 != (styles & (uint)Rhino.Render.RenderContentStyles.NameTypeSection))
      {
        var s1 = new RenderContent.RdkNameTypeSection();
        var m1 = new RenderContent.RdkNameTypeViewModel();
        var eui1 = new Rhino.UI.Controls.ExpandableContentUI(pUI);

        // The data sources are copied into the view model before the section is added and
        // activated, so the model already has the native data when the section first reads it.
        UnsafeNativeMethods.ExpandableContentUI_CopyDataSourcesTo(eui1.CppPointer, m1.CppPointer);

        eui1.AddSection(s1, m1);

        // Activation comes last so the section binds to a view model that is already filled and
        // attached.
        s1.OnViewModelActivated(this, new EventArgs());
      }
    }

    /// <summary>
    /// The notes section is always added. The details section is added only when the
    /// RendererSupport settings child exists and its ShowDetailsPanel value is true. A missing
    /// settings object or child leaves it hidden.
    /// </summary>
    public override void AddSectionsPost(IntPtr pUI)
    {
      var eui = new Rhino.UI.Controls.ExpandableContentUI(pUI);
      var s1 = new RenderContent.RdkNotesSection();
      var m1 = new RenderContent.RdkNotesViewModel();

      UnsafeNativeMethods.ExpandableContentUI_CopyDataSourcesTo(eui.CppPointer, m1.CppPointer);

      eui.AddSection(s1, m1);

      s1.OnViewModelActivated(this, new EventArgs());

      bool showd = false;
      
      var settings = Utilities.RdkUtilities.EnsureSettings();
      // The null-conditional covers EnsureSettings returning null. In that case rds is null and
      // showd stays false.
      var rds = settings?.GetChild("RendererSupport");
      if (null != rds)
        showd = rds.GetBool("ShowDetailsPanel", false);
      if (showd)
      {
        var s2 = new RenderContent.RdkDetailsSection();
        var m2 = new RenderContent.RdkDetailsViewModel();

        UnsafeNativeMethods.ExpandableContentUI_CopyDataSourcesTo(eui.CppPointer, m2.CppPointer);

        eui.AddSection(s2, m2);

        s2.OnViewModelActivated(this, new EventArgs());
      }
    }

    public override bool ShowContentNewExistingBrowser(IntPtr p)
    {
      // Parameters and results pass through this wrapper around the native pointer. The using
      // block disposes the browser on every return path.
      var pars = new DataSources.ContentNewExistingBrowserParams(p);

      using (var d = new Panels.ContentNewExistingBrowser.ContentNewExistingBrowser(pars))
      {
        IntPtr hwnd = pars.ParentWindow();

        Eto.Forms.Window window = null;
        // A non-zero native parent handle is turned into an Eto window. With no handle the main
        // window is used. If the platform service is missing, window stays null.
        if (hwnd != IntPtr.Zero)
          window = Rhino.UI.Runtime.PlatformServiceProvider.Service?.GetEtoWindow(hwnd);
        else
          window = Rhino.UI.RhinoEtoApp.MainWindow;

        if (!d.ShowModal(window))
          return false;

        // Results are gathered and passed back only after the user confirms. A cancelled browser
        // returns false before the native parameters are touched.
        var arrinstanceid = new DataSources.InstanceIdArray();
        var result = d.GetResults(arrinstanceid);

        pars.SetResults(result, arrinstanceid);

        return true;
      }
    }

    /// <summary>
    /// Each content kind maps to its own fixed editor tab id. Any kind other than material,
    /// environment or texture gets Guid.Empty.
    /// </summary>
    public override Guid ContentEditorTabId(Rhino.Render.RenderContentKind kind)
    {
      // NEVER to be changed as long as loader version checking is not done.

      if (Rhino.Render.RenderContentKind.Material == kind)
        return new Guid("6df2a957-f12d-42ea-9fa6-95d7920c1b76");

      if (Rhino.Render.RenderContentKind.Environment == kind)
        return new Guid("7df2a957-f12d-42ea-9fa6-95d7920c1b76");

      if (Rhino.Render.RenderContentKind.Texture == kind)
        return new Guid("8df2a957-f12d-42ea-9fa6-95d7920c1b76");

      return Guid.Empty;
    }

    /// <summary>
    /// These section builders follow the same wrap, copy data sources, add, activate order as
    /// AddSectionsPre. Only the section and view-model types differ.
    /// </summary>
    public override void AddTextureAdjustmentSection(IntPtr pUI)
    {
      var eui = new Rhino.UI.Controls.ExpandableContentUI(pUI);
      var s = new RenderContent.RdkTextureAdjustmentSection();
      var m = new RenderContent.RdkTextureAdjustmentViewModel();

      UnsafeNativeMethods.ExpandableContentUI_CopyDataSourcesTo(eui.CppPointer, m.CppPointer);

      eui.AddSection(s, m);

      s.OnViewModelActivated(this, new EventArgs());
    }

    public override void AddTwoColorSection(IntPtr pUI)
    {
      var eui = new Rhino.UI.Controls.ExpandableContentUI(pUI);
      var s = new RenderContent.RdkTwoColorSection();
      var m = new RenderContent.RdkTwoColorViewModel();

      UnsafeNativeMethods.ExpandableContentUI_CopyDataSourcesTo(eui.CppPointer, m.CppPointer);

      eui.AddSection(s, m);

      s.OnViewModelActivated(this, new EventArgs());
    }

    public override void AddLocalMapping2DSection(IntPtr pUI)
    {
      var eui = new Rhino.UI.Controls.ExpandableContentUI(pUI);
      var s = new RenderContent.RdkMapping2DSection();
      var m = new RenderContent.RdkMapping2DViewModel();

      UnsafeNativeMethods.ExpandableContentUI_CopyDataSourcesTo(eui.CppPointer, m.CppPointer);

      eui.AddSection(s, m);

      s.OnViewModelActivated(this, new EventArgs());
    }

    public override void AddLocalMapping3DSection(IntPtr pUI)
    {
      var eui = new Rhino.UI.Controls.ExpandableContentUI(pUI);
      var s = new RenderContent.RdkMapping3DSection();
      var m = new RenderContent.RdkMapping3DViewModel();

      UnsafeNativeMethods.ExpandableContentUI_CopyDataSourcesTo(eui.CppPointer, m.CppPointer);

      eui.AddSection(s, m);

      s.OnViewModelActivated(this, new EventArgs());
    }

    public override void AddGraphSection(IntPtr pUI)
    {
      var eui = new Rhino.UI.Controls.ExpandableContentUI(pUI);
      var s = new RenderContent.RdkGraphSection();
      var m = new RenderContent.RdkGraphViewModel();

      UnsafeNativeMethods.ExpandableContentUI_CopyDataSourcesTo(eui.CppPointer, m.CppPointer);

      eui.AddSection(s, m);

      s.OnViewModelActivated(this, new EventArgs());
    }

    /// <summary>
    /// Shown modelessly, so the method returns true at once, whatever the user later does in the
    /// editor. An owner is set only when a non-zero parent handle is given.
    /// </summary>
    public override bool OpenFloatingContentEditorDialog(DataSources.SimpleContentArray collection, IntPtr parent)
    {
      var fce = new Panels.ContentEditor.FloatingContentEditor(collection);

      if (IntPtr.Zero != parent)
        fce.Owner = Rhino.UI.Runtime.PlatformServiceProvider.Service?.GetEtoWindow(parent);

      fce.Show();

      return true;
    }

    public override bool GetTagsWindow(IntPtr pController, DataSources.SimpleContentArray collection)
    {
      // Places the window so it is centred horizontally under the mouse pointer, then shifts it
      // left if it would spill past the right edge of the pointer's screen.
      var tw = new Panels.TagsWindow.TagsWindow(pController, collection);

      // Position this window.
      var loc = new Eto.Drawing.Point(Eto.Forms.Mouse.Position); // Try under pointer, centered horizontally.
      loc.X -= tw.Width / 2;

      // But make sure it's all on screen.
      var scr = Eto.Forms.Screen.FromPoint(Eto.Forms.Mouse.Position);
      var b = scr.Bounds;
      int right = (int)b.Right;

      // The shift moves the left edge to right minus width. For example, width 400, pointer X 1800
      // and screen right 1920 give loc.X 1600. Since 1600 + 400 > 1920, loc.X drops by 400 - 320 =
      // 80 to 1520, and the window ends exactly at 1920.
      if (loc.X + tw.Width > right)
        loc.X -= (tw.Width - (right - loc.X));

      tw.Location = loc;

      // Owner and show.
      tw.Owner = Rhino.UI.RhinoEtoApp.MainWindow;
      tw.ShowActivated = true;
      tw.Topmost = true;

      tw.Focus();

      // On macOS the window is also brought to the front explicitly, after focusing.
      if (Rhino.Runtime.HostUtils.RunningOnOSX)
      {
        tw.BringToFront();
      }

      // The view model is hooked before Show, so the window already has its data when it first
      // appears.
      tw.HookViewModel();

      tw.Show();

      return true;
    }

    public override bool ShowDecalMappingStyleDialog(ref int mapping,
      ref int projection,
      ref int bMapToInside,
      ref int kind,
      ref Guid content_type)
    {
      var dlg = new Panels.DecalsPropertiesPage.DecalsMappingStyleDialog();
      // The dialog's saved position is restored before it is shown.
      dlg.RestorePosition();

      if (dlg.ShowModal(Rhino.UI.RhinoEtoApp.MainWindow))
      {
        // All five outputs are written together, and only on confirmation. On cancel every ref
        // argument keeps the caller's value.
        mapping = dlg.Mapping;
        projection = dlg.Projection;
        bMapToInside = dlg.MapToInside;
        kind = dlg.Kind;
        content_type = dlg.ContentType;
        return true;
      }

      return false;
    }

    public override bool ShowModalSunDialog(IntPtr pController,
            IntPtr caption,
            uint uShowingSections,
            uint uSectionOptions,
            bool bIgnoreOn)
    {
      // The dialog result is returned directly. The controller and section masks are passed
      // through to the dialog unchanged.
      var dlg = new Panels.SunModalDlg(pController, uShowingSections, uSectionOptions);
      return dlg.ShowModal(Rhino.UI.RhinoEtoApp.MainWindow);
    }

    public override bool ShowModalContentEditorDialog(IntPtr pBucket)
    {
      var bucket = new DataSources.ModalEditContentBucket(pBucket);

      var dlg = new Panels.ContentEditor.ModalContentEditor(bucket);
      return dlg.ShowModal(Rhino.UI.RhinoEtoApp.MainWindow);
    }

    public override bool ShowChooseLayersDlg(uint doc_serial, Guid instance_uuid)
    {
      // An unknown runtime serial number means no document, so false is returned without showing
      // the dialog.
      var doc = Rhino.RhinoDoc.FromRuntimeSerialNumber(doc_serial);
      if (null == doc)
        return false;

      var dlg = new Panels.Layers.ChooseLayersDlg(doc, instance_uuid);

      return dlg.ShowModal(Rhino.UI.RhinoEtoApp.MainWindow);
    }
    public override IntPtr NewRenderFrame(IntPtr pSdkRender, IntPtr pBackEnd, IntPtr wszRenderer, bool bCreateWindow, bool bIsClone)
    {
      // Wraps the native render and back end in a RenderFrame and returns its const pointer to the
      // native caller.
      var rf = new Panels.Render.RenderFrame(pSdkRender, pBackEnd);

      return rf.ConstPointer();
    }
    public override bool ShowRenderingOpenFileDialog(ref string sFilenameInOut)
    {
      // The filename is written back only when the dialog returns Ok. Any other result returns
      // false and leaves the ref string unchanged.
      var d = new Eto.Forms.OpenFileDialog();
      d.Filters.Add(new Eto.Forms.FileFilter("Rhino Renderings", ".rimage"));
      d.Title = "Open";

      var dlgResult = d.ShowDialog(Rhino.UI.RhinoEtoApp.MainWindow);
      if (Eto.Forms.DialogResult.Ok != dlgResult)
        return false;
      sFilenameInOut = d.FileName;
      return true;
    }

    public override bool ShowRenderingSaveFileDialog(ref string sFilenameInOut, ref bool bAlphaOut, Guid uuidRenderEngine)
    {
      // The filter order matters: index 1 (JPEG) is the default, and index 2 (PNG) is read back
      // below to request alpha.
      var d = new Eto.Forms.SaveFileDialog();
      d.Filters.Add(new Eto.Forms.FileFilter("Windows Bitmap", ".bmp"));
      d.Filters.Add(new Eto.Forms.FileFilter("JPEG - JFIF Compliant", ".jpg"));
      d.Filters.Add(new Eto.Forms.FileFilter("Portable Network Graphics", ".png"));
      d.Filters.Add(new Eto.Forms.FileFilter("Tagged Image File Format", ".tiff"));
      d.Filters.Add(new Eto.Forms.FileFilter("Truevision Targa", ".tga"));
      d.Filters.Add(new Eto.Forms.FileFilter("DDS files", ".dds"));
      d.Filters.Add(new Eto.Forms.FileFilter("Rhino Renderings", ".rimage"));
      d.CurrentFilter = d.Filters[1];
      d.Title = "Save As";

      // Set before the dialog runs, so a cancelled dialog still reports no alpha.
      bAlphaOut = false;

      var dlgResult = d.ShowDialog(Rhino.UI.RhinoEtoApp.MainWindow);
      if (Eto.Forms.DialogResult.Ok != dlgResult)
        return false;
      sFilenameInOut = d.FileName;
      // Alpha follows only from the filter chosen. Picking the PNG filter (index 2) sets it; every
      // other filter leaves it false.
      if (2 == d.CurrentFilterIndex)
        bAlphaOut = true;
      return true;
    }

    /// <summary>
    /// The render frame is found by session id. A missing frame or a frame without a panel gives
    /// false and leaves x and y unchanged.
    /// </summary>
    public override bool PepPickPointOnImage(Guid session, int type, ref int x, ref int y)
    {
      // Callback from PEP.

      var rf = Panels.Render.RenderFrame.LookUpRenderFrame(session);
      if (null == rf)
        return false;
      var panel = rf.Panel();
      if(null == panel)
        return false;
      return panel.PickPointOnImage(type, ref x, ref y);
    }
    /// <summary>
    /// Same lookup as PepPickPointOnImage; the panel fills the four edges through the ref
    /// parameters.
    /// </summary>
    public override bool PepPickRectangleOnImage(Guid session, ref int left, ref int top, ref int right, ref int bottom)
    {
      var rf = Panels.Render.RenderFrame.LookUpRenderFrame(session);
      if (null == rf)
        return false;
      var panel = rf.Panel();
      if (null == panel)
        return false;
      return panel.PickRectangleOnImage(ref left, ref top, ref right, ref bottom);
    }

    /// <summary>
    /// Showing creates the mesh editor utility and the UV editor for a document only when none
    /// exists yet for that serial. Showing again re-shows the existing editor. Hiding closes the
    /// editor unless it is already closing, then drops it from the list.
    /// </summary>
    public override void ShowTtMappingMeshEditorDockBar(bool bShow, uint doc_serial)
    {
      // The lists are created here and in the update method, because either may be the first call.
      if (null == m_uv_editor_list)
        m_uv_editor_list = new List<Panels.UVEditor.UVEditor>();

      if (null == m_mesh_editor_utility_list)
        m_mesh_editor_utility_list = new List<Panels.UVEditor.MappingMeshEditorUtility>();

      if (bShow)
      {
        if (!FindMeshEditor(doc_serial))
        {
          var meu = new Panels.UVEditor.MappingMeshEditorUtility(doc_serial);
          // The grid texture content is created once, when the utility for this document is first
          // made.
          meu.CreateGridTextureContent();
          m_mesh_editor_utility_list.Add(meu);
        }

        if (!FindUVEditor(doc_serial))
        {
          // New editors are owned by the main window and shown with the document resolved from the
          // serial.
          var uv_editor = new Panels.UVEditor.UVEditor(doc_serial) { Owner = Rhino.UI.RhinoEtoApp.MainWindow};
          var doc = Rhino.RhinoDoc.FromRuntimeSerialNumber(doc_serial);
          uv_editor.Show(doc);
          m_uv_editor_list.Add(uv_editor);
        }
        else
        {
          var uv_editor = GetUVEditor(doc_serial);
          uv_editor.Show();
        }
      }
      else
      {
        if (FindUVEditor(doc_serial))
        {
          var uv_editor = GetUVEditor(doc_serial);
          // IsClosing is checked so an editor already on its way out is not closed a second time.
          // It is still removed from the list either way.
          if (!uv_editor.IsClosing)
            uv_editor.Close();
          RemoveUVEditor(doc_serial);
        }
      }
    }

    public override void UpdateTtMappingMeshEditorDockBar(int hint, uint doc_serial)
    {
      if (null == m_uv_editor_list)
        m_uv_editor_list = new List<Panels.UVEditor.UVEditor>();
      if (null == m_mesh_editor_utility_list)
        m_mesh_editor_utility_list = new List<Panels.UVEditor.MappingMeshEditorUtility>();

      // Updates reach only an existing editor for that document. With none, the hint is ignored.
      var uv = GetUVEditor(doc_serial);
      if (null != uv)
        uv.OnSettingsChanged(hint);
    }

    public override bool PromptForSaveImageSizeParams(ref int depthOut, ref int widthOut, ref int heightOut)
    {
      // The incoming values seed the dialog. The constructor takes width, height, depth, which is
      // not the order of the parameters.
      var dlg = new Panels.ImageFileParams.ImageFileParamsDlg(widthOut, heightOut, depthOut, null);

      bool bRc = dlg.ShowModal(Rhino.UI.RhinoEtoApp.MainWindow);
      // The three outputs are overwritten only when the dialog is confirmed.
      if (bRc)
      {
        depthOut = dlg.ImageDepth;
        widthOut = dlg.ImageWidth;
        heightOut = dlg.ImageHeigth;
      }

      return bRc;
    }

    /// <summary>
    /// Removes the first editor with this serial. Callers check FindUVEditor first. With no match,
    /// rem_uvedit stays null and List.Remove(null) changes nothing.
    /// </summary>
    void RemoveUVEditor(uint doc_serial)
    {
      Panels.UVEditor.UVEditor rem_uvedit = null;

      foreach (var uvedit in m_uv_editor_list)
      {
        if (uvedit.DocSerial == doc_serial)
        {
          rem_uvedit = uvedit;
          break;
        }
      }
      m_uv_editor_list.Remove(rem_uvedit);
    }

    /// <summary>
    /// Linear search that returns the first editor whose DocSerial matches, or null when none does.
    /// </summary>
    private Panels.UVEditor.UVEditor GetUVEditor(uint doc_serial)
    {
      foreach (var uvedit in m_uv_editor_list)
      {
        if (uvedit.DocSerial == doc_serial)
        {
          return uvedit;
        }
      }
      return null;
    }

    private bool FindUVEditor(uint doc_serial)
    {
      foreach (var uvedit in m_uv_editor_list)
      {
        if (uvedit.DocSerial == doc_serial)
        {
          return true;
        }
      }
      return false;
    }

    private bool FindMeshEditor(uint doc_serial)
    {
      foreach (var meu in m_mesh_editor_utility_list)
      {
        if (meu.DocSerial == doc_serial)
        {
          return true;
        }
      }
      return false;
    }

    public override bool ShowNamedItemEditDlg(string wszCaption, string wszPrompt, ref string sFilenameInOut)
    {
      // The current value pre-fills the text box. The edited text is written back only on
      // confirmation.
      var d = new Panels.Snapshots.TextBoxDlg(wszCaption, wszPrompt)
      {
        Value = sFilenameInOut
      };

      if (!d.ShowModal(Rhino.UI.RhinoEtoApp.MainWindow))
        return false;

      sFilenameInOut = d.Value;

      return true;
    }

    public override void ShowSmartMergeNameCollisionDlg(bool is_paste, IntPtr contents, ref int choice, ref int option)
    {
      // The colliding contents are wrapped from the native array for the dialog to list.
      var samples = new DataSources.SimpleContentArray(contents);

      var dlg = new Panels.SmartMergeNameCollisionDlg.SmartMergeNameCollisionDlg(is_paste, samples, choice, option);

      // The modal result is ignored: choice and option are always copied back from the dialog,
      // even when it is closed without confirming.
      dlg.ShowModal(Rhino.UI.RhinoEtoApp.MainWindow);

      choice = dlg.Choice;
      option = dlg.Option;
    }

    public override bool ShowPreviewPropertiesDlg(IntPtr pController)
    {
      var dlg = new Panels.PreviewPropertiesDlg.PreviewPropertiesDlg(pController);
      return dlg.ShowModal(Rhino.UI.RhinoEtoApp.MainWindow);
    }

    /// <summary>
    /// The given instance is preselected. On confirmation the chosen instance id replaces it.
    /// DisposeBackEnd runs whether or not the user confirmed.
    /// </summary>
    public override bool ShowContentInstanceBrowser(uint doc_serial, ref Guid instanceId, IntPtr kinds, uint cceFlags)
    {
      var doc = Rhino.RhinoDoc.FromRuntimeSerialNumber(doc_serial);
      var rckl = new Rhino.Render.RenderContentKindList(kinds);

      var dlg = new Panels.ContentInstanceBrowser.ContentInstanceBrowser(doc, rckl, cceFlags);
      dlg.SelectInstance(instanceId);

      var rc = dlg.ShowModal(Rhino.UI.RhinoEtoApp.MainWindow);

      // The container content browser to give back to client code.
      if (rc)
        instanceId = dlg.InstanceId;

      dlg.DisposeBackEnd();

      return rc;
    }

    public override bool ShowLayerMaterialDialog(IntPtr l)
    {
      var dlg = new Panels.LayerMaterialDlg.LayerMaterialDlg(l);

      return dlg.ShowModal(Rhino.UI.RhinoEtoApp.MainWindow);
    }

    /// <summary>
    /// The incoming choice seeds the dialog and is replaced by the dialog's choice only on
    /// confirmation.
    /// </summary>
    public override bool PromptForImageDragOptionsDlg(ref int choice, bool bMultipleFiles, bool bbIsLDRBitmap)
    {
      var dlg = new Panels.ImageDragOptionsDlg.ImageDragOptionsDlg(choice, bMultipleFiles, bbIsLDRBitmap);

      var bRc = dlg.ShowModal(Rhino.UI.RhinoEtoApp.MainWindow);

      if (bRc)
        choice = (int)dlg.Choice;

      return bRc;
    }

    public override bool PromptForOpenActionsDlg(ref int choice)
    {
      // The caller's choice is always replaced by the remembered static choice. The value passed
      // in never reaches the dialog.
      if (choice != (int)g_openactionchoice)
        choice = (int)g_openactionchoice;

      var dlg = new Panels.OpenActionsDlg.OpenActionsDlg(choice);

      var bRc = dlg.ShowModal(Rhino.UI.RhinoEtoApp.MainWindow);

      if (bRc)
      {
        choice = (int)dlg.Choice;
        // The confirmed choice is stored statically, so it carries over to later calls in the same
        // process.
        g_openactionchoice = dlg.Choice;
      }

      return bRc;
    }

    /// <summary>
    /// Returns 1 only when the dialog is not confirmed and aborting is allowed. Every other path,
    /// including not showing the dialog at all, returns good_return.
    /// </summary>
    public override int DisplayMissingImagesDialog(uint doc_sn, int filter, bool allow_abort, bool force_display_if_empty, int good_return)
    {
      var f = (Panels.MissingImages.MissingImagesDlg.TextureReportFilter)filter;
      if (Panels.MissingImages.MissingImagesDlg.TextureReportFilter.AllTextures == f)
      {
        force_display_if_empty = true; // If caller specifically requests textures report, then we don't second-guess and display only if there's stuff to report.
      }

      // Unless display is forced, WantShowDialog decides from the document and filter whether
      // there is anything to show.
      if (force_display_if_empty || Panels.MissingImages.MissingImagesDlg.WantShowDialog(doc_sn, f))
      {
        using (var dlg = new Panels.MissingImages.MissingImagesDlg(doc_sn, filter, allow_abort) )
        {
          bool rc = dlg.ShowModal(Rhino.UI.RhinoEtoApp.MainWindow);
          if (!rc && allow_abort)
            return 1; // User pressed abort.
        }
      }

      return good_return;
    }

    public override bool OpenNamedViewAnimationSettingsDlg(ref bool animate, ref bool constantSpeed, ref int frames, ref double unitsPerFrame, ref int delay)
    {
      // The current settings seed the dialog. GetData writes all five back through the refs only
      // after confirmation.
      var dlg = new Panels.Snapshots.NamedViewAnimateDlg(animate, constantSpeed, frames, unitsPerFrame, delay);

      var bRc = dlg.ShowModal(Rhino.UI.RhinoEtoApp.MainWindow);
      if (!bRc)
        return false;

      dlg.GetData(ref animate, ref constantSpeed, ref frames, ref unitsPerFrame, ref delay);

      return true;
    }

    public override bool ShowContentCtrlPropDlg(bool bShowOn, bool bShowAmount, bool bShowChannel,
      ref Rhino.Render.Variant vOn, ref Rhino.Render.Variant vAmount, ref Rhino.Render.Variant vMode, ref Rhino.Render.Variant vCustom, ref Rhino.Render.Variant vStrings)
    {
      // Only the mode and custom-string variants are written back on confirmation. vOn, vAmount
      // and vStrings go into the dialog but are never changed here.
      var dlg = new Panels.ContentCtrlPropertiesDlg.ContentCtrlPropertiesDlg(bShowOn, bShowAmount, bShowChannel, vOn, vAmount, vMode, vCustom, vStrings);

      var bRc = dlg.ShowModal(Rhino.UI.RhinoEtoApp.MainWindow);
      if (bRc)
      {
        vMode = dlg.Mode;
        vCustom = dlg.CustomString;
      }

      return bRc;
    }

    public override void CreateInPlaceRenderView(IntPtr pBackEnd, Guid session_id, uint doc_serial, int x, int y, int w, int h, IntPtr parent_wnd)
    {
      // The in-place view gets a rectangle built from x, y, w and h and is shown modelessly.
      var rect = new System.Drawing.Rectangle(x, y, w, h);

      var riw = new Panels.Render.RenderInWindow(pBackEnd, session_id, doc_serial, rect);

      riw.Show();
    }

    public override void AddContentAutomaticUISection(IntPtr pUI, Guid uuidPlugIn, IntPtr localCaption, IntPtr englishCaption, Int32 identifier, IntPtr pCon, IntPtr pDS)
    {
      // Both captions come from native string pointers.
      string sLocalCaption = Rhino.Runtime.InteropWrappers.StringWrapper.GetStringFromPointer(localCaption);
      string sEnglishCaption = Rhino.Runtime.InteropWrappers.StringWrapper.GetStringFromPointer(englishCaption);

      var eui = new Rhino.UI.Controls.ExpandableContentUI(pUI);
      // The section is built with no automatic-UI pointer and with the given data source. Its view
      // model is marked as content UI and gets its data sources from the controller pCon rather
      // than from the expandable UI.
      var aui = new AutomaticUI.RdkUIContentAutomaticSection(IntPtr.Zero, pDS,
        uuidPlugIn, 1 /*AutomaticUi.USE_LARGE_UI*/, identifier, sLocalCaption, sEnglishCaption, null);
      var m = new AutomaticUI.RdkUIContentAutomaticViewModel(null, identifier) { IsContentUi = true };
      UnsafeNativeMethods.ControllerCopyDataSources(pCon, m.CppPointer);

      eui.AddSection(aui, m);

      aui.OnViewModelActivated(this, new EventArgs());
    }

    public override bool ShowNamedViewPropertiesDlg(uint doc_serial, IntPtr pView)
    {
      var dlg = new Panels.NamedItems.NamedItemsPanel.NamedViewPropertiesDlg(doc_serial, pView);
      return dlg.ShowModal(Rhino.UI.RhinoEtoApp.MainWindow);
    }

    /// <summary>
    /// Only plug-ins that are loaded render plug-ins are passed on, and each registered
    /// section-aware UI is told in list order.
    /// </summary>
    public override void OnPlugInLoaded(Guid uuidPlugIn)
    {
      var pi = Rhino.PlugIns.PlugIn.GetLoadedPlugIn(uuidPlugIn) as Rhino.PlugIns.RenderPlugIn;
      if (null != pi)
      {
        foreach (var csui in m_aware_uis)
        {
          csui.OnPlugInLoaded(pi);
        }
      }
    }

    /// <summary>
    /// Each post-effect builder creates its section and hands the section's native pointer to the
    /// native post-effect UI, which adds it.
    /// </summary>
    public override void AddPostEffectUISectionsFog(IntPtr ui)
    {
      var sec = new Panels.Render.PostEffectFogSection();
      UnsafeNativeMethods.RhRdkPostEffectUI_AddUISections(ui, sec.CppPointer);
    }
    public override void AddPostEffectUISectionsGlow(IntPtr ui)
    {
      var sec = new Panels.Render.PostEffectGlowSection();
      UnsafeNativeMethods.RhRdkPostEffectUI_AddUISections(ui, sec.CppPointer);
    }
    public override void AddPostEffectUISectionsBloom(IntPtr ui)
    {
      var sec = new Panels.Render.PostEffectBloomSection();
      UnsafeNativeMethods.RhRdkPostEffectUI_AddUISections(ui, sec.CppPointer);
    }
    public override void AddPostEffectUISectionsDOF(IntPtr ui)
    {
      var sec = new Panels.Render.PostEffectDofSection();
      UnsafeNativeMethods.RhRdkPostEffectUI_AddUISections(ui, sec.CppPointer);
    }
    public override void AddPostEffectUISectionsGamma(IntPtr ui)
    {
      var sec = new Panels.Render.PostEffectGammaSection();
      UnsafeNativeMethods.RhRdkPostEffectUI_AddUISections(ui, sec.CppPointer);
    }
    public override void AddPostEffectUISectionsNoise(IntPtr ui)
    {
      var sec = new Panels.Render.PostEffectNoiseSection();
      UnsafeNativeMethods.RhRdkPostEffectUI_AddUISections(ui, sec.CppPointer);
    }
    public override void AddPostEffectUISectionsGaussianBlur(IntPtr ui)
    {
      var sec = new Panels.Render.PostEffectGaussianBlurSection();
      UnsafeNativeMethods.RhRdkPostEffectUI_AddUISections(ui, sec.CppPointer);
    }
    public override void AddPostEffectUISectionsHueSatLum(IntPtr ui)
    {
      var sec = new Panels.Render.PostEffectHueSatLumSection();
      UnsafeNativeMethods.RhRdkPostEffectUI_AddUISections(ui, sec.CppPointer);
    }
    public override void AddPostEffectUISectionsBriCon(IntPtr ui)
    {
      var sec = new Panels.Render.PostEffectBriConSection();
      UnsafeNativeMethods.RhRdkPostEffectUI_AddUISections(ui, sec.CppPointer);
    }
    public override void AddPostEffectUISectionsMultiplier(IntPtr ui)
    {
      var sec = new Panels.Render.PostEffectMultiplierSection();
      UnsafeNativeMethods.RhRdkPostEffectUI_AddUISections(ui, sec.CppPointer);
    }
    public override void AddPostEffectUISectionsDespeckle(IntPtr ui)
    {
      var sec = new Panels.Render.PostEffectDespeckleSection();
      UnsafeNativeMethods.RhRdkPostEffectUI_AddUISections(ui, sec.CppPointer);
    }
    public override void AddPostEffectUISectionsDithering(IntPtr ui)
    {
      var sec = new Panels.Render.PostEffectDitheringSection();
      UnsafeNativeMethods.RhRdkPostEffectUI_AddUISections(ui, sec.CppPointer);
    }
    public override void AddPostEffectUISectionsWatermark(IntPtr ui)
    {
      var sec = new Panels.Render.PostEffectWatermarkSection();
      UnsafeNativeMethods.RhRdkPostEffectUI_AddUISections(ui, sec.CppPointer);
    }
    public override void AddPostEffectUISectionsToneMappingNone(IntPtr ui)
    {
    }
    public override void AddPostEffectUISectionsToneMappingBlackWhitePoint(IntPtr ui)
    {
        var sec = new Panels.Render.PostEffectToneMappingBlackWhitePointSection();
        UnsafeNativeMethods.RhRdkPostEffectUI_AddUISections(ui, sec.CppPointer);
    }
    public override void AddPostEffectUISectionsToneMappingLogarithmic(IntPtr ui)
    {
      var sec = new Panels.Render.PostEffectToneMappingLogarithmicSection();
      UnsafeNativeMethods.RhRdkPostEffectUI_AddUISections(ui, sec.CppPointer);
    }
    public override void AddPostEffectUISectionsToneMappingFilmic(IntPtr ui)
    {
      var sec = new Panels.Render.PostEffectToneMappingFilmicSection();
      UnsafeNativeMethods.RhRdkPostEffectUI_AddUISections(ui, sec.CppPointer);
    }
    public override void AddPostEffectUISectionsToneMappingFilmicAdvanced(IntPtr ui)
    {
    }

    /// <summary>
    /// Returns the native options-page pointer for the render settings page. IntPtr.Zero means the
    /// document was not found or the page hook returned zero.
    /// </summary>
    public override IntPtr NewRenderSettingsPage(uint doc_serial)
    {
      var doc = Rhino.RhinoDoc.FromRuntimeSerialNumber(doc_serial);
      if (null != doc)
      {
        var dlg = new Panels.RenderSettingsOptionsDialog.RenderSettingsOptionsDialogPage(doc);
        var host = Rhino.UI.RhinoPageHooks.NewIRhinoOptionsPagePointer(dlg, doc_serial);

        if (host != IntPtr.Zero)
        {
          return host;
        }
      }
      return IntPtr.Zero;
    }

    /// <summary>
    /// The post-effects page is attached as a child of the given native host. False when the
    /// document is missing or no page pointer was made; otherwise the native AddChild result.
    /// </summary>
    public override bool AttachRenderPostEffectsPage(uint doc_serial, IntPtr pHost)
    {
      var doc = Rhino.RhinoDoc.FromRuntimeSerialNumber(doc_serial);
      if (null != doc)
      {
        var page = new Panels.Render.RenderingPostEffectsOptionsDialogPage(doc_serial);
        var host = Rhino.UI.RhinoPageHooks.NewIRhinoOptionsPagePointer(page, doc_serial);
        if (host == IntPtr.Zero)
          return false;

        return UnsafeNativeMethods.IRhinoOptionsPageHost_AddChild(pHost, host);
      }
      return false;
    }

    public override IntPtr NewRenderChannelsSection(Rhino.Render.Controls.Definitions.RhRdkUiModalities m)
    {
      // The new section's native pointer is returned to the caller.
      var section = new Rendering.RdkRenderingRenderChannelsSection();

      return section.CppPointer;
    }

    public override IntPtr CreatePBRFromFiles(uint doc_serial, DataSources.StringArray aFiles, Rhino.Render.RenderContentCollection aContents)
    {
      return Utilities.RdkUtilities.CreatePBRFromFiles(doc_serial, aFiles, aContents);
    }

    /// <summary>
    /// Like AddContentAutomaticUISection, but with id -1 and a fixed Texture Summary caption
    /// (localized and English). The section's native pointer is returned.
    /// </summary>
    public override IntPtr AddTextureSummarySection(IntPtr pIRhRdkExpandableContentUI, Guid uuidPlugIn, IntPtr pController, IntPtr pDS)
    {
      var eui = new Rhino.UI.Controls.ExpandableContentUI(pIRhRdkExpandableContentUI);
      var section = new AutomaticUI.RdkUIContentAutomaticSection(IntPtr.Zero, pDS,
        uuidPlugIn,
        1, // uiType: USE_LARGE_UI
        -1,
        Rhino.UI.Localization.LocalizeString("Texture Summary", 1793),
        "Texture Summary",
        null);

      var m = new AutomaticUI.RdkUIContentAutomaticViewModel(null, -1) { IsContentUi = true };
      UnsafeNativeMethods.ControllerCopyDataSources(pController, m.CppPointer);

      eui.AddSection(section, m);

      section.OnViewModelActivated(this, new EventArgs());

      return section.CppPointer;
    }

    /// <summary>
    /// The reverse of the content-section case: the automatic-UI pointer is given and the data
    /// source is IntPtr.Zero. The view model wraps the same automatic UI.
    /// </summary>
    public override IntPtr NewAutomaticSection(IntPtr pAutoUI, Guid uuidPlugIn, uint flags, int id, string sLocalCaption, string sEnglishCaption, IntPtr pHBH)
    {
      Rhino.UI.Controls.IHeaderButtonHandler hbh = null;
      // A header button handler is wrapped only when a native one is supplied; otherwise the
      // section gets null.
      if (pHBH != IntPtr.Zero)
        hbh = new Rhino.UI.Controls.NativeHeaderButtonHandler(pHBH);

      var section = new AutomaticUI.RdkUIContentAutomaticSection(pAutoUI, IntPtr.Zero,
        uuidPlugIn,
        flags,
        id,
        sLocalCaption,
        sEnglishCaption,
        hbh);

      AutomaticUI.AutomaticUi ui = new AutomaticUI.AutomaticUi(pAutoUI);
      section.ViewModel = new AutomaticUI.RdkUIContentAutomaticViewModel(ui, id);

      return section.CppPointer;
    }

    public override IntPtr NewPlainAutomaticHolder()
    {
      // Returns the holder's native pointer. IntPtr.Zero is returned if the holder does not
      // implement ICollapsibleSectionHolder.
      var holder = new Rhino.UI.Controls.EtoCollapsibleSectionHolder2();
      var r = holder as Rhino.UI.Controls.ICollapsibleSectionHolder;

      if (null != r)
        return r.CppPointer;

      return IntPtr.Zero;
    }

    public override bool AskUserForChildSlot(Panels.AskUserForChildSlot.ChildSlotInfoArray array, Rhino.Render.RenderContent newContent, Rhino.Render.RenderContent oldContent, ref string sChildSlotNameOut)
    {
      // A null new content gives the dialog an empty type name. The chosen slot name is written
      // only on confirmation, and the using block disposes the dialog on both paths.
      string sNewType = "";
      if (null != newContent)
        sNewType = newContent.TypeName;

      using (var dlg = new Panels.AskUserForChildSlot.AskUserForChildSlotDlg(sNewType, array))
      {
        if (!dlg.ShowModal(Rhino.UI.RhinoEtoApp.MainWindow))
          return false;

        sChildSlotNameOut = dlg.ChildSlotName;
      }
      return true;
    }
  }

}
