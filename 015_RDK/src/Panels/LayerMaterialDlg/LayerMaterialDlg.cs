/*
 * Builds the layer material dialog over a native layer-info pointer. The constructor creates the
 * controls, the view model, a native back end built from the view model's pointer, the new-content
 * control and the layout. Once loaded, DisplayData reads each layer item's material, sets the
 * title and selects the matching render contents. View model DataChanged events then keep the
 * layer items and the embedded content UI in step with the user's selection. OK passes the chosen
 * material to LayerInfo.OnOK. Closing unhooks the handlers and disposes the back end before the
 * view model.
 */
using System;
using System.ComponentModel;
using Eto.Drawing;
using Eto.Forms;

using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Render;
using Rhino.Render.DataSources;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.UI.Controls;

using RDK.Controls;
using RDK.Controls.NewContentControl;
using RDK.DataSources;


namespace RDK.Panels.LayerMaterialDlg
{
  using RenderContent = Rhino.Render.RenderContent;
  class LayerMaterialDlg : RdkDialog
  {

    /// <summary>
    /// Numeric ids passed to Localization.LocalizeString with the English text for the title, the
    /// buttons, the varies marker and the match prompt.
    /// </summary>
    private const int ID_LAYER_MATERIAL_PROPERTIES_DIALOG = 955;
    private const int ID_MATCH = 956;
    private const int ID_HELP = 957;
    private const int ID_VARIES = 959;
    private const int ID_MATCH_MATERIAL = 960;

    /// <summary>
    /// Each access queries the view model again rather than caching, and the as-cast yields null if
    /// the provider returns another type.
    /// </summary>
    public RdkContentUIs RdkContentUisReader { get { return m_view_model.GetData(DataSource.ProviderIds.ContentUIs, false, false) as RdkContentUIs; } }
    public RenderContentCollection ContentSelectionReader { get { return m_view_model.GetData(DataSource.ProviderIds.ContentSelection, false, false) as RenderContentCollection; } }
    /// <summary>
    /// The writer asks GetData with both flags true, while the readers pass both false.
    /// </summary>
    protected RdkContentLookup RenderContentLookupWriter { get { return m_view_model.GetData(DataSource.ProviderIds.ContentLookup, true, true) as RdkContentLookup; } }
    protected RdkContentLookup RenderContentLookupReader { get { return m_view_model.GetData(DataSource.ProviderIds.ContentLookup, false, false) as RdkContentLookup; } }

    // Attributes
    private readonly IntPtr m_pLayerInfo;
    private LayerMaterialViewModel m_view_model;
    /// <summary>
    /// Guards RegisterControlEvents and UnRegisterControlEvents so button handlers are attached at
    /// most once.
    /// </summary>
    private bool m_control_hook;
    /// <summary>
    /// Guards HookViewModel and UnHookViewModel so DataChanged is subscribed at most once.
    /// </summary>
    private bool m_hook;
    private TableLayout m_buttons_table;
    private ContentUIArray m_contentUIs;
    private Panel m_contentui_panel;
    private NewContentCtrl m_ncc;
    private RdkBackEnd m_back_end;
    private LayerInfo m_layer_info;
    /// <summary>
    /// Set from the first layer item in DisplayData or from a picked object in GetObjectForMatch,
    /// and handed to LayerInfo.OnOK when OK is clicked.
    /// </summary>
    private Material m_PlugInMaterial;
    private Button m_match_btn;
    private Button m_help_btn;
    /// <summary>
    /// Written by UpdateSharedStatus and read by EnableDisableControls to decide whether the
    /// shared-material tip is shown.
    /// </summary>
    private bool m_bSharedMaterial;
    private TipCtrl m_tip;
    public LayerMaterialViewModel ViewModel { get { return m_view_model; } }

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="pLayerInfo">Pointer to the native layer info.</param>
    public LayerMaterialDlg(IntPtr pLayerInfo)
    {
      m_pLayerInfo = pLayerInfo;

      // InitializeBackEnd creates the buttons, panel, tip and m_ncc first, because
      // InitializeLayout places them into rows and would otherwise add nulls.
      InitializeBackEnd();
      InitializeLayout();

      // Control handlers are attached on load rather than here, and OnUnLoad detaches them again.
      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }


    /// <summary>
    /// Initializes all the components.
    /// </summary>
    void InitializeComponents()
    {
      WindowState = WindowState.Normal;
      Title = Localization.LocalizeString("Layer Material", ID_LAYER_MATERIAL_PROPERTIES_DIALOG);
      Resizable = true;
      // Stays false unless OnOkClick closes the dialog with true.
      Result = false;

      MinimumSize = new Size(300, 300); // Same as MFC

      // The default button reads OK on Windows and Apply elsewhere, matching the platform-specific
      // button order in InitializeLayout.
      DefaultButton = new Button {Text = HostUtils.RunningOnWindows ? Localization.LocalizeString("OK", 222) : Localization.LocalizeString("Apply", 223)};
      AbortButton = new Button {Text = Localization.LocalizeString("Cancel", 224)};
      m_match_btn = new Button {Text = Localization.LocalizeString("Match", ID_MATCH)};
      m_help_btn = new Button {Text = Localization.LocalizeString("Help", ID_HELP)};

      m_contentui_panel = new Panel();

      m_tip = new TipCtrl
      {
        LabelText = Localization.LocalizeString("This material is shared by one or more other objects.", 1060),
        HyperlinkText = Localization.LocalizeString("Create a unique editable copy", 1059)
      };
    }

    void InitializeBackEnd()
    {
      InitializeComponents();

      m_view_model = new LayerMaterialViewModel();
      // The back end is built from the view model's native pointer, so OnClosing disposes it
      // before the view model.
      m_back_end = new RdkBackEnd(UnsafeNativeMethods.RdkInitializeLayerMaterialEditorBackEnd(m_view_model.CppPointer, m_pLayerInfo));

      // The new-content control shares the same view model pointer and is limited to material
      // content.
      m_ncc = new NewContentCtrl(ViewModel.CppPointer, RenderContentKind.Material, Usage.kAny, 50, 50, false);

      m_layer_info = new LayerInfo(m_pLayerInfo);

      // Comes after m_ncc is created because HookViewModel also hooks the new-content control.
      HookViewModel();
    }

    /// <summary>
    /// Initializes layout of the dialog.
    /// </summary>
    void InitializeLayout()
    {
      m_buttons_table = new TableLayout { Spacing = new Size(5, 5)};

      // Windows puts the buttons as OK, Cancel, Help, and other platforms as Cancel, Apply, Help;
      // the leading empty scaling cell pushes them to the right edge.
      if (HostUtils.RunningOnWindows)
      {
        m_buttons_table.Rows.Add(new TableRow
          (
            new TableCell(null, true),
            DefaultButton,
            AbortButton,
            m_help_btn
          )
        );
      }
      else
      {
        m_buttons_table.Rows.Add(new TableRow
        (
          new TableCell(null, true),
          AbortButton,
          DefaultButton,
          m_help_btn
        )
        );
      }

      // ScaleHeight lets the content UI row take up any extra height when the dialog is resized.
      var contentui_row = new TableRow {ScaleHeight = true};
      contentui_row.Cells.Add(m_contentui_panel);

      var layout = new TableLayout { Padding = 5, Spacing = new Size(5, 5)};
      layout.Rows.Add(m_ncc);
      layout.Rows.Add(m_tip);
      layout.Rows.Add(contentui_row);
      layout.Rows.Add(m_match_btn);
      layout.Rows.Add(m_buttons_table);

      Content = layout;
    }

    /// <summary>
    /// Hooks into the view model notification system.
    /// </summary>
    public void HookViewModel()
    {
      if (!m_hook)
      {
        m_view_model.DataChanged += OnDataChanged;
        m_ncc.HookViewModel();
        m_hook = true;
      }
    }

    /// <summary>
    /// Unhooks from the view model notification system.
    /// </summary>
    public void UnHookViewModel()
    {
      if (m_hook)
      {
        m_ncc.UnHookViewModel();
        m_view_model.DataChanged -= OnDataChanged;
        m_hook = false;
      }
    }

    /// <summary>
    /// Gets the user content for the selected material.
    /// </summary>
    public void GetContentUI(bool force = false)
    {
      // Replaces m_contentUIs with the current UI list from the view model on every call.
      var rdk_content_uis = RdkContentUisReader;

      var array = rdk_content_uis.GetUIs();
      m_contentUIs = array;

      // Every shown content UI queues a UI-thread update that replaces the panel's content with
      // its control.
      for( int i = 0; i < m_contentUIs.Count(); i++)
      {
        var content_ui = m_contentUIs.At(i);

        if (content_ui.IsShown())
        {
          // The ids are copied to locals so the deferred lambda uses values read during this pass,
          // not content_ui itself.
          var content_ui_uuid = content_ui.Uuid();
          var content_ui_editor_uuid = content_ui.EditorUuid();

          Application.Instance.AsyncInvoke(() =>
          {
            // Layout is suspended around the swap so the dialog re-lays out once after the new
            // control is set.
            SuspendLayout();
            var ctrl = RDK_EtoUI.ContentUI.GetControl(content_ui_uuid, content_ui_editor_uuid);
            m_contentui_panel.Content = ctrl;
            ResumeLayout();
          });
        }
      }
    }

    /// <summary>
    /// Called when the dialogs controls have been initialized and added to its owner and the dialog is ready to be rendered.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    void OnLoadComplete(object sender, EventArgs e)
    {
      // DisplayData detaches and reattaches these same handlers itself, so the m_control_hook
      // guard keeps them from doubling.
      RegisterControlEvents();
      DisplayData();
    }

    /// <summary>
    /// Called when the dialog is no longer part of the application.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    void OnUnLoad(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
    }

    /// <summary>
    /// Registers event handlers for all controls.
    /// </summary>
    void RegisterControlEvents()
    {
      if (!m_control_hook)
      {
        AbortButton.Click += OnCancelClick;
        DefaultButton.Click += OnOkClick;
        DefaultButton.MouseDown += OnOkMouseDown;
        m_match_btn.Click += OnMatchClick;
        m_help_btn.Click += OnHelpClick;
        m_tip.OnClickHyperlink += OnHyperLinkClick;

        m_control_hook = true;
      }
    }

    /// <summary>
    /// UnRegisters event handlers for all controls.
    /// </summary>
    void UnRegisterControlEvents()
    {
      if (m_control_hook)
      {
        AbortButton.Click -= OnCancelClick;
        DefaultButton.Click -= OnOkClick;
        DefaultButton.MouseDown -= OnOkMouseDown;
        m_match_btn.Click -= OnMatchClick;
        m_help_btn.Click -= OnHelpClick;
        m_tip.OnClickHyperlink -= OnHyperLinkClick;

        m_control_hook = false;
      }
    }

    /// <summary>
    /// On a content selection change, the first selected content becomes the instance id for the
    /// layer info and for every layer item. A content UI change rebuilds the embedded panel.
    /// </summary>
    void OnDataChanged(object sender, DataSource.EventInfoArgs args)
    {
      if (args.DataType.Equals(DataSource.ProviderIds.ContentSelection))
      {
        var content_collection = m_ncc.GetSelection();

        if (content_collection != null)
        {
          var i = content_collection.Iterator();
          if (i != null)
          {
            var content = i.First();
            if (content != null)
            {
              var instance_id = content.Id;

              // tell the layer info about the material we are interested in.

              m_layer_info.SetInterestInstanceId(instance_id);
              // Every item gets the same id; for example, three layer items all end up pointing at
              // the one selected material.
              int n = m_layer_info.LayerItemsCount();
              for (int j = 0; j < n; j++)
                m_layer_info.SetItemsInstanceId(j, instance_id);

              // Shared status and the tip are refreshed only when a first content exists.
              UpdateSharedStatus(content);

              EnableDisableControls();
            }
          }
          // The iterator is disposed even when First returned null.
          i?.Dispose();
        }
      }

      if (args.DataType == DataSource.ProviderIds.ContentUIs)
      {
        GetContentUI(false);
      }
    }

    /// <summary>
    /// This updates the dialog controls with the properties of the layer under
    /// inspection.
    /// </summary>
    void DisplayData()
    {
      // Button handlers stay detached while the controls are refilled and are reattached on the
      // last line.
      UnRegisterControlEvents();

      if (m_layer_info == null)
      {
        return;
      }

      bool bCurrent = false;
      string csName = "";
      bool bVariesCurrent = false;
      bool bVariesName = false;

      // The first item's material becomes m_PlugInMaterial and the reference name, and each later
      // item only compares its name. For example, names A, A, B set bVariesName.
      var n = m_layer_info.LayerItemsCount();
      for ( int i = 0; i < n; i++)
      {
        var pMat = m_layer_info.ItemsLayerMaterial(i);

        bool b = true;
        string csN = pMat.Name;
        if (i == 0)
        {
          bCurrent = b;
          m_PlugInMaterial = pMat;
          csName = csN;
        }// if (i ==0)
        else
        {
          if (bCurrent != b)
            bVariesCurrent = true;
          if (csName != csN)
            bVariesName = true;
        }// else (i == 0 )
      }// for ( i )

      // With no layer items csName stays empty, so the title is empty; the ?? covers a null
      // material name.
      Title = (bVariesName ? Localization.LocalizeString("(varies)", ID_VARIES) : csName) ?? "";

      m_ncc.SetAssignBy(AssignBys.Object);

      // Instance ids are gathered first and then looked up; ids the lookup cannot resolve are left
      // out of the selection.
      var instance_id_array = new InstanceIdArray();
      n = m_layer_info.LayerItemsCount();
      for (int i = 0; i < n; i++)
      {
        var instance_id = m_layer_info.ItemsInstanceId(i);
        instance_id_array.Append(instance_id);
      }// for(i)

      var render_content_collection_2 = new RenderContentCollection();

      // After the loop pMat_2 holds the last item's lookup result, or null if that one was not
      // found, and that value drives UpdateSharedStatus.
      RenderContent pMat_2  = null;
      for ( int i = 0; i < instance_id_array.Count(); i++)
      {
        var render_content_lookup = RenderContentLookupReader;
        pMat_2 = render_content_lookup.LookUpContent(instance_id_array.At(i));

        if (pMat_2 != null)
        {
          render_content_collection_2.Append(pMat_2);
        }
      }// for ( i )
      m_ncc.SelectContents(render_content_collection_2);

      GetContentUI();

      UpdateSharedStatus(pMat_2);

      EnableDisableControls();
      RegisterControlEvents();
    }

    void UpdateSharedStatus(RenderContent content)
    {
      if (null != content)
      {
        var is_default_instance = content.IsDefaultInstance;
        var use_count = content.UseCount();
        var item_cnt = m_layer_info.LayerItemsCount();
        // Shared means a non-default instance used more times than there are layer items. For
        // example, 2 items with use count 3 is shared, but use count 2 is not. A null content
        // clears the flag.
        m_bSharedMaterial = (!is_default_instance) && (use_count > item_cnt);
      }
      else
      {
        m_bSharedMaterial = false;
      }
    }

    /// <summary>
    /// Called when the help button is clicked.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    void OnHelpClick(object sender, EventArgs e)
    {
      RhinoHelp.Show("commands/materials.htm");
    }

    void OnOkMouseDown(object sender, EventArgs e)
    {
      // Moves focus to the OK button on press, before its Click fires.
      DefaultButton.Focus();
    }

    /// <summary>
    /// Called when the ok button is clicked.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    void OnOkClick(object sender, EventArgs e)
    {
      // Any exception from OnOK is swallowed, so the dialog still closes with a true result.
      try
      {
        if (m_view_model != null)
        {
          m_layer_info.OnOK(m_view_model.CppPointer, false, m_PlugInMaterial);
        }
      }
      catch
      {
      }

      Close(true); // Set the result so ShowSemiModal will return true.
    }

    /// <summary>
    /// Called when the cancel button is clicked.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    void OnCancelClick(object sender, EventArgs e)
    {
      Close(false); // Set the result so ShowSemiModal will return false.
    }

    void OnMatchClick(object sender, EventArgs e)
    {
      // Hands GetObjectForMatch to the parent window, which calls it to run the viewport pick.
      ParentWindow.PushPickButton(GetObjectForMatch);
    }

    void GetObjectForMatch(object sender, EventArgs e)
    {
      using (var go = new GetObject())
      {
        go.SetCommandPrompt(Localization.LocalizeString("Select object to match", ID_MATCH_MATERIAL));
        go.AcceptNothing(true);
        go.InactiveDetailPickEnabled = true;
        go.SubObjectSelect = false;
        go.DisablePreSelect();
        go.Get();
        // Any result other than Success leaves the dialog's state unchanged.
        if (go.CommandResult() != Rhino.Commands.Result.Success)
        {
          return;
        }// command was not successful

        var objref = go.Object(0);
        var obj = objref.Object();

        // The object reference is disposed as soon as the object is taken from it, and only obj is
        // used afterwards.
        objref.Dispose();

        if (null == obj)
        {
          return;
        }// object is null

        var material = obj.GetMaterial(true);
        if (null == material)
        {
          return;
        }// material is null

        // m_PlugInMaterial takes the picked material even when the instance id below is empty or
        // the lookup finds nothing.
        m_PlugInMaterial = material;
        var instance_id = UnsafeNativeMethods.RhRdkUiMaterialInstanceId(ViewModel.CppPointer, material.ConstPointer(), 3);

        // An empty id means no RDK content was resolved, so the current selection is kept.
        if (instance_id != System.Guid.Empty)
        {
          var render_content_collection_2 = new RenderContentCollection();

          var render_content_lookup = RenderContentLookupReader;
          var pMat_2 = render_content_lookup.LookUpContent(instance_id);

          if (pMat_2 != null)
          {
            render_content_collection_2.Append(pMat_2);
            m_ncc.SelectContents(render_content_collection_2);
          }
        }
      }// dynamic GetObject using block
    }

    void OnHyperLinkClick(object sender, EventArgs e)
    {
      // Only the native call runs here, and no managed field is updated by this handler.
      UnsafeNativeMethods.RdkLayerMaterialDlg_CreateNewEditableCopy();
    }

    void EnableDisableControls()
    {
      // The tip is visible only while the current material is shared.
      m_tip.Visible = m_bSharedMaterial;
      m_tip.SetCustomColors(); // to force the label to be repainted to make the link visible/not-visible correctly
      m_tip.AlwaysUseHoverColor = true; // show in hover color since there is no actual hyperlink item
    }

    /// <summary>
    /// Comes from the type's GUID.
    /// </summary>
    public static Guid PanelId => typeof(LayerMaterialDlg).GUID;
    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
    }
    protected override void OnShown(EventArgs e)
    {
      base.OnShown(e);
    }
    /// <summary>
    /// Runs in addition to the UnLoad event handler, and nulls m_ncc after disposing it so a later
    /// unload does not dispose it again.
    /// </summary>
    protected override void OnUnLoad(EventArgs e)
    {
      base.OnUnLoad(e);

      if (m_ncc != null)
      {
        m_ncc.Dispose();
        m_ncc = null;
      }
    }
    protected override void OnClosing(CancelEventArgs e)
    {
      // The back end, which was created from the view model's pointer, is disposed before the view
      // model. The handlers are detached first, so no notification reaches a disposed model.
      base.OnClosing(e);
      UnHookViewModel();

      if (m_back_end != null)
      {
        m_back_end.Dispose();
        m_back_end = null;
      }

      if (m_view_model != null)
      {
        m_view_model.Dispose();
        m_view_model = null; // so dangling pointer is not used.
      }
    }
  }
}
