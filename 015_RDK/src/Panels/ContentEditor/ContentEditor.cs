/*
 * Builds an editor panel for one render-content kind. The panel has a top bar of add, navigation,
 * breadcrumb, search, menu and help controls, above a splitter that holds the thumbnail list, size
 * slider and grid/list/tree toggles beside the collapsible property sections. PanelShow builds the
 * controls and layout once, creating a native back end from the view-model pointers of those
 * controls, then hooks the view models and syncs the toggles. HideEditor unhooks them, and
 * DisposeEditor releases the back end and view models. Control handlers are attached at most once
 * per load behind a flag, and are detached while the code itself writes control state.
 */
using System;
using System.ComponentModel;

using Eto.Forms;
using Eto.Drawing;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.Render;
using Rhino.Render.UICommands;
using Rhino.Runtime;
using RDK;
using RDK_EtoUI;
using RDK.Utilities;
using RDK.Controls.Thumbnaillist;
using RDK.Controls.BreadCrumb;
using RDK.Panels.ContentEditor;
using RDK.Controls.ThumbnailUI;
using RDK.DataSources;
using RDK.Controls.BreadCrumbUI;
using Rhino.Resources;
using Eto.Forms.ThemedControls;
using Rhino;
using System.Collections.Generic;
using Rhino.Render.DataSources;
using RDK.Controls;

namespace RDK.Panels.ContentEditor
{
  using Orientation = Eto.Forms.Orientation;
  using RenderContent = Rhino.Render.RenderContent;
  /// <summary>
  /// Base class for all content editors.
  /// </summary>
  public abstract class ContentEditor : RdkPanel, IHelp
  {
    /// <summary>
    /// Central control: its view model supplies mode, size, selection and availability, and it
    /// stores the layout and splitter settings. DisposeEditor sets it to null, and OnLoadComplete
    /// treats null as "nothing built".
    /// </summary>
    private ThumbnailList m_thumbnail_list;
    private Panel m_thumbnail_list_panel;
    private TableLayout m_parent_layout;
    private TableLayout m_top_bar_layout;
    private TableLayout m_combine_layout;
    /// <summary>
    /// Panel1 holds the thumbnail list, and Panel2 holds the reference tip and the section holder.
    /// Its orientation follows the stored layout setting read through GetLayout.
    /// </summary>
    protected Splitter m_splitter_layout;
    private BreadCrumb m_breadcrumb;
    private ParentCollapsibleSectionHolder m_parent_collapsible_section_holder;
    private NavigationButton m_navigation_button;
    private SearchControl m_search_button;
    private MenuButton m_menu_button;
    private ImageButton m_help_button;
    private CheckBox m_combine_similar_textures_cb;
    /// <summary>
    /// Wraps the native handle created in InitializeComponents. PanelShow builds components and
    /// layout only while this is null, so after DisposeEditor nulls it, the next PanelShow rebuilds
    /// everything.
    /// </summary>
    private RdkBackEnd m_back_end;
    /// <summary>
    /// Filled through the ref argument of the native back-end initializer; the same value goes to
    /// the section holder.
    /// </summary>
    private Guid m_editor_uuid;
    private RenderContentKind m_kind;
    private RhinoDoc m_doc;
    private string m_combine_similar_textures_text = Localization.LocalizeString("Group similar textures", 1473);
    /// <summary>
    /// True while the control handlers are attached. It lets RegisterControlEvents and
    /// UnRegisterControlEvents be called repeatedly without double-adding or removing handlers that
    /// were never added.
    /// </summary>
    private bool m_hook_controls;
    /// <summary>
    /// Set at the end of PanelShow's activation block and cleared by HideEditor and DisposeEditor,
    /// so repeated PanelShow calls hook the view models only once per showing.
    /// </summary>
    private bool bActivated;
    private Label m_support_render_lb;
    private ThumbnailSlider m_thumb_size_slider;
    private ButtonSegmentedItem m_grid_btn;
    private ButtonSegmentedItem m_list_btn;
    private ButtonSegmentedItem m_tree_btn;
    private SegmentedButton m_buttons;
    /// <summary>
    /// Icon size passed to SvgToEtoIcon for the three mode buttons: 16, or 14 on macOS. The
    /// constructor sets it before InitializeComponents reads it.
    /// </summary>
    private int m_seg_button_size;
    /// <summary>
    /// Shown instead of the main layout when the view model reports the editor as unavailable; it
    /// holds the switch-to-custom hyperlink tip.
    /// </summary>
    private TableLayout m_not_available_table;
    /// <summary>
    /// Maps the kind to a help page path. Kinds other than material, environment and texture give
    /// an empty string.
    /// </summary>
    public string HelpUrl
    {
      get
      {
        if (m_kind == RenderContentKind.Material)
        {
          return "commands/materials.htm";
        }
        if (m_kind == RenderContentKind.Environment)
        {
          return"commands/environments.htm";
        }
        if (m_kind == RenderContentKind.Texture)
        {
          return "commands/textures.htm";
        }
        return "";
      }
    }
    /// <summary>
    /// Write-only. When components are built, its runtime serial number goes to the native back
    /// end; a null document gives 0.
    /// </summary>
    public RhinoDoc Doc { set { m_doc = value; } }
    /// <summary>
    /// Write-only. It is read when components are built (add icon, texts, checkbox, back end) and
    /// later by the help, layout and renderer checks, so it needs setting before the first
    /// PanelShow.
    /// </summary>
    public RenderContentKind Kind { set { m_kind = value; } }
    TipCtrl m_switch_to_custom_hyperlink,m_tip1;
    ImageButton m_add_button;
    /// <summary>
    /// Kept as fields so OnAppSettingsChanged can recolor these tables when the theme changes.
    /// </summary>
    TableLayout m_view_mode_button_table,m_thumb_list_table,m_buttons_table;

    public ContentEditor()
    {
      m_seg_button_size = 16;

      // Any exception from the toolbar settings is swallowed, leaving the static TopBarHeight
      // unchanged. For example, a panel button size of 24 gives 28.
      try
      {
        TopBarHeight = ToolbarSettings.Instance.Buttons.PanelButtonSize + 4;
      }
      catch { }

      if (HostUtils.RunningOnOSX)
      {
        m_seg_button_size = 14;
      }

      // Handlers start detached; OnLoadComplete attaches them through RegisterControlEvents.
      m_hook_controls = false;
      //these needs to always stay hooked even when panel is hidden, because marshal embedding will pass editor from panel to real parent, and then pass editor back into panel when it load
      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }

    /// <summary>
    /// Same setup as the parameterless constructor, except the runtime serial number is passed to
    /// the base panel.
    /// </summary>
    public ContentEditor(uint runtimserialnumber)
      : base(runtimserialnumber)
    {
      m_seg_button_size = 16;

      try
      {
        TopBarHeight = ToolbarSettings.Instance.Buttons.PanelButtonSize + 4;
      }
      catch { }


      if (HostUtils.RunningOnOSX)
      {

        m_seg_button_size = 14;
      }

      m_hook_controls = false;
      //these needs to always stay hooked even when panel is hidden, because marshal embedding will pass editor from panel to real parent, and then pass editor back into panel when it load
      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }

    /// <summary>
    /// Let editor know if editor is available or not.
    /// </summary>
    /// <param name="available"></param>
    public void NotAvailableLayout(bool available)
    {
      if (available == true)
      {
        Content = m_parent_layout;
      }
      else
      {
        Content = m_not_available_table;

      }
    }

    /// <summary>
    /// Initialize all child components
    /// </summary>
    protected void InitializeComponents()
    {
      Font font1 = SystemFonts.Default();//need to set this before passing into render backend otherwise thumbnail text size will be too big
      if (HostUtils.RunningOnOSX)
      {
       font1 =  new Font(font1.Family, font1.Size * 0.85f, font1.FontStyle, font1.FontDecoration);
      }

      // Hidden until ShowHideIsReferenceContentTip finds a reference item in the selection.
      m_tip1 = new TipCtrl()
      {
        LabelText = Localization.LocalizeString("The editor is disabled because the selection includes a reference to an item in a linked 3dm file. Double-click a linked block to edit the materials in a new Rhino window", 1121),
        Visible = false
      };
      m_grid_btn = new ButtonSegmentedItem
      {
        ToolTip = Localization.LocalizeString("Grid view",358),
        Image = RDK_EtoUIPlugIn.SvgToEtoIcon("task_mode_grid.svg", m_seg_button_size)
      };

      m_list_btn = new ButtonSegmentedItem
      {
        ToolTip = Localization.LocalizeString("List view", 389),
        Image = RDK_EtoUIPlugIn.SvgToEtoIcon("task_mode_list.svg", m_seg_button_size)
      };

      m_tree_btn = new ButtonSegmentedItem
      {
        ToolTip = Localization.LocalizeString("Tree view", 390),
        Image = RDK_EtoUIPlugIn.SvgToEtoIcon("task_mode_tree.svg", m_seg_button_size)
      };

      // With multiple selection the control doesn't clear sibling items itself. ViewModelChanged
      // and PanelShow set each item's Selected flag from the view-model mode so that one button
      // shows as selected.
      m_buttons = new SegmentedButton{ Style = "mac-small", SelectionMode = SegmentedSelectionMode.Multiple };
      m_buttons.Items.Add(m_grid_btn);
      m_buttons.Items.Add(m_list_btn);
      m_buttons.Items.Add(m_tree_btn);

      // The thumbnail list's view model reads the content-selection data source.
      var pGuid = DataSource.ProviderIds.ContentSelection;
      m_thumbnail_list = new ThumbnailList(m_kind)
      {
          ViewModel = new RdkThumbnaillistViewModel(pGuid),
          TagsEnabled = true
      };

      m_thumb_size_slider = new ThumbnailSlider();

      m_thumbnail_list_panel = new Panel();

      // The breadcrumb and the thumbnail list hold references to each other; the reverse link is
      // set just below.
      m_breadcrumb = new BreadCrumb
      {
        ViewModel = new RdkBreadCrumbViewModel(),
        ThumbList = m_thumbnail_list
      };

      m_thumbnail_list.BreadCrumb = m_breadcrumb;

      m_navigation_button = new NavigationButton();
      m_search_button = new SearchControl();
      m_menu_button = new MenuButton(m_kind);
      m_parent_collapsible_section_holder = new ParentCollapsibleSectionHolder();

      // Only texture editors get the checkbox; for other kinds it stays null, which
      // RegisterControlEvents and UnRegisterControlEvents check.
      if (m_kind == RenderContentKind.Texture)
      {
        m_combine_similar_textures_cb = new CheckBox{ ThreeState = false, Text = m_combine_similar_textures_text, Checked = CombineSimilarTextures() };
      }

      m_help_button = new ImageButton(ResourceIds.Svg_namedItemHelpSvg,Localization.LocalizeString("Help", 312));

      // For kinds other than the three handled below, the add button gets an empty icon and
      // tooltip.
      string strTip = "";
      string icon = "";
      if (m_kind == RenderContentKind.Material)
      {
        icon = ResourceIds.Tabs_PropMaterialSvg;
        strTip = Localization.LocalizeString("Add material",1186);
      }
      if (m_kind == RenderContentKind.Environment)
      {
        icon = ResourceIds.Tabs_TabEnvironmentsSvg;
        strTip = Localization.LocalizeString("Add environment",1399);
      }
      if (m_kind == RenderContentKind.Texture)
      {
        icon = ResourceIds.Tabs_TabTexturesSvg;
        strTip = Localization.LocalizeString("Add texture",1400);
      }

      m_add_button = new ImageButton(icon, strTip);
      m_add_button.UseOverlayIcon = true;

      // The null check matters because DisposeEditor sets m_thumbnail_list to null while this
      // button can still be clicked.
      m_add_button.Click += (sender, args) =>
      {
        if (m_thumbnail_list != null)
        {
          m_thumbnail_list.AddButtonMenu();
        }
      };

      // Opens the same pages that HelpUrl returns for each kind; other kinds open nothing.
      m_help_button.Click += (sender, args) =>
      {
        if (m_kind == RenderContentKind.Material)
        {
          Rhino.UI.RhinoHelp.Show("commands/materials.htm");
        }
        if (m_kind == RenderContentKind.Environment)
        {
          Rhino.UI.RhinoHelp.Show("commands/environments.htm");
        }
        if (m_kind == RenderContentKind.Texture)
        {
          Rhino.UI.RhinoHelp.Show("commands/textures.htm");
        }
      };

      // CheckSupportForCurrentRenderer toggles this label. It is placed in the layout only for
      // non-texture kinds.
      m_support_render_lb = new Label();
      m_support_render_lb.Visible = false;
      m_support_render_lb.BackgroundColor = Colors.Yellow;

      if (m_kind == RenderContentKind.Material)
      {
        m_support_render_lb.Text = Localization.LocalizeString("Current renderer does not support materials.",1633);
      }
      if (m_kind == RenderContentKind.Environment)
      {
        m_support_render_lb.Text = Localization.LocalizeString("Current renderer does not support environments.", 1664);
      }
      if (m_kind == RenderContentKind.Texture)
      {
        m_support_render_lb.Text = Localization.LocalizeString("Current renderer does not support textures.", 1678);
      }



      // Stays 0 when no document was set through Doc.
      uint doc_sn = 0;
      if (m_doc != null)
      {
          doc_sn = m_doc.RuntimeSerialNumber;
      }

      Guid uuid = Guid.Empty;

      // The back end receives the kind as a uint and the native pointers of the six view models,
      // so every control above must be constructed before this call. The native side writes the
      // editor id into uuid.
      m_back_end = new RdkBackEnd(UnsafeNativeMethods.RdkInitializeContentEditorBackEnd(doc_sn,ref uuid,(uint)m_kind, m_breadcrumb.ViewModel.CppPointer, m_thumbnail_list.ViewModel.CppPointer, m_parent_collapsible_section_holder.ViewModel.CppPointer, m_navigation_button.ViewModel.CppPointer, m_menu_button.ViewModel.CppPointer, m_search_button.ViewModel.CppPointer));
      m_editor_uuid = uuid;
      m_parent_collapsible_section_holder.SetEditorUuid(uuid);

      // Lets a layout-setting change reorient the splitter through ContentEditorSettingsChange.
      m_thumbnail_list.OnContentEdtitorSettingsChanges += ContentEditorSettingsChange;

      m_thumbnail_list.ViewModelActivated();

      m_navigation_button.InitializeNavigationButton();

      // This tip is the content of m_not_available_table, shown when the editor is unavailable.
      m_switch_to_custom_hyperlink = new TipCtrl
      {
        LabelText = Localization.LocalizeString("Environment dialog is not available when Studio render preset is active.",1240),
        HyperlinkText = Localization.LocalizeString("Click here to switch to custom render preset",1326) 
      };

      // Colors are applied only after the tip has loaded, in OnTipLoadComplete.
      m_switch_to_custom_hyperlink.LoadComplete += OnTipLoadComplete;

    }

    private void OnContentEditorHelp()
    {
      if (m_kind == RenderContentKind.Material)
      {
        Rhino.UI.RhinoHelp.Show("commands/materials.htm");
      }
      if (m_kind == RenderContentKind.Environment)
      {
        Rhino.UI.RhinoHelp.Show("commands/environments.htm");
      }
      if (m_kind == RenderContentKind.Texture)
      {
        Rhino.UI.RhinoHelp.Show("commands/textures.htm");
      }
    }

    /// <summary>
    /// Runs when the hyperlink tip loads and styles both tips at that moment with custom colors,
    /// always using the hover color.
    /// </summary>
    private void OnTipLoadComplete(object sender, EventArgs e)
    {
      m_switch_to_custom_hyperlink.SetCustomColors();
      m_switch_to_custom_hyperlink.AlwaysUseHoverColor = true;

      m_tip1.SetCustomColors();
      m_tip1.AlwaysUseHoverColor = true;
    }

    /// <summary>
    /// Setup top layout, thumbnaillist panel layout and splitter panel layout
    /// </summary>
    protected void InitializeLayout()
    {
      // The orientation is read from the stored layout setting through the thumbnail list, so it
      // is fixed at build time and later changed by ContentEditorSettingsChange.
      var orientation = GetLayout();


      TableLayout cm_button_layout = TableLayout.AutoSized(m_help_button,null,true);
      cm_button_layout.Padding = new Padding(0, 0, 0, 0);

      TableLayout m_more_button_layout = new TableLayout
      {
        Rows =
          {
            new TableRow( new TableCell(m_search_button), new TableCell(m_menu_button), new TableCell(cm_button_layout))
          },
      };
      // The trailing null row takes any extra height, so the search, menu and help buttons stay at
      // the top.
      m_more_button_layout.Rows.Add(null);

      m_breadcrumb.Padding = new Padding(2, 0, 2, 0);

      // The breadcrumb cell scales horizontally, so it takes the width left after the add,
      // navigation and button groups.
      m_top_bar_layout = new TableLayout
      {
        Rows = 
        {

          new TableRow(m_add_button,m_navigation_button,new TableCell(m_breadcrumb, true), m_more_button_layout)
        }
      };
      m_top_bar_layout.Rows.Add(null);



      // The null rows above and below the slider take the extra height, centering it vertically in
      // the strip.
      TableLayout thumbsize_layout = new TableLayout()
      {
        Rows =
          {
            null,
            new TableRow(m_thumb_size_slider),
            null
          },

      };


      m_buttons_table = new TableLayout()
      {
        BackgroundColor = HostUtils.RunningOnOSX? SystemColors.ControlBackground : RdkUtilities.PanelBackgroundColor(),
        Rows = 
        {
          new TableRow(
            m_buttons
            )
        }
      };


      m_view_mode_button_table = new TableLayout()
      {
        BackgroundColor = SystemColors.ControlBackground,
        Padding = new Padding(2,0,2,0),
        Spacing = new Size(2,2),
        Rows = 
        {
          new TableRow(
              new TableCell(thumbsize_layout, true),
              new TableCell(m_buttons_table,false)
            )
          }
      };


      // Only the thumbnail row scales in height; the slider and mode-button strip keeps its
      // natural height at the bottom.
      m_thumb_list_table = new TableLayout()
      {
        BackgroundColor=SystemColors.ControlBackground,
        Spacing = new Size (0,2),
        Rows = 
        {
          new TableRow(m_thumbnail_list){ScaleHeight=true},
          new TableRow(m_view_mode_button_table){ScaleHeight=false},
        }
      };

      // On Windows the three tables take the theme's list background, overriding the colors set
      // above; OnAppSettingsChanged reapplies it when the theme changes.
      if (HostUtils.RunningOnWindows)
      {
        m_thumb_list_table.BackgroundColor = ThemeSettings.Content.List.Enabled.Background;
        m_view_mode_button_table.BackgroundColor = ThemeSettings.Content.List.Enabled.Background;
        m_buttons_table.BackgroundColor = ThemeSettings.Content.List.Enabled.Background;
      }

      m_thumbnail_list_panel.Content = m_thumb_list_table;

            
      TableLayout m_right_panel_layout = new TableLayout
      {
        Rows = 
        {
          new TableRow(m_tip1),
          new TableRow(m_parent_collapsible_section_holder)
        }
      };



      m_splitter_layout = new Splitter
      {
        Orientation = orientation,
        SplitterWidth = RhinoLayout.SplitterWidth - 1,
        Panel1 = m_thumbnail_list_panel,
        Panel2 = m_right_panel_layout,
        Panel1MinimumSize = 20,
      };

      // Restores the saved position stored under the key for the current orientation.
      m_splitter_layout.Position = SplitterPos();

      //WINDOWS ONLY!!! set min size to disable selection of thumbnaillist on double-clicking splitter
      if (HostUtils.RunningOnWindows)
      {
        m_splitter_layout.Panel2MinimumSize = RhinoLayout.SplitterWidth + 2;
      }
      // macOS uses the plain splitter width as Panel2's minimum, while Windows adds 2.
      if (HostUtils.RunningOnOSX)
      {
        m_splitter_layout.Panel2MinimumSize = RhinoLayout.SplitterWidth;
      }

      // Texture editors put the group-similar checkbox row between the top bar and the splitter.
      // Other kinds put the renderer-support warning label there.
      if (m_kind == RenderContentKind.Texture)
      {
        m_combine_layout = new TableLayout
        {
          Rows =
          {
            new TableRow(m_combine_similar_textures_cb)
          }
        };


        // Only the splitter row scales in height, so the top bar and middle row keep their natural
        // size.
        m_parent_layout = new TableLayout()
        {
          Padding = new Padding(0),
          Spacing = RhinoLayout.Spacing(RhinoLayout.SpacingType.MaterialEditors),
          Rows = 
          {
            new TableRow(){Cells = { new TableCell(m_top_bar_layout, false) }, ScaleHeight=false},  
            new TableRow(){Cells = { new TableCell(m_combine_layout, false) }, ScaleHeight=false},        
            new TableRow(){Cells = { new TableCell(m_splitter_layout, false) }, ScaleHeight=true}
          }
        };
      }
      else
      {
        m_parent_layout = new TableLayout()
        {
          Padding = new Padding(0),
          Spacing = RhinoLayout.Spacing(RhinoLayout.SpacingType.MaterialEditors),
          Rows = 
          {
            new TableRow(){Cells = { new TableCell(m_top_bar_layout, false) }, ScaleHeight=false},         
            new TableRow(){Cells = { new TableCell(m_support_render_lb, false) }, ScaleHeight=false},         
            new TableRow(){Cells = { new TableCell(m_splitter_layout, false) }, ScaleHeight=true}
          }
        };
      }

      // The hyperlink tip goes first, and a trailing null row takes the remaining space.
      m_not_available_table = new TableLayout
      {
        Spacing = new Size(20, 20),
        Rows =
        {
          new TableRow(new TableCell(m_switch_to_custom_hyperlink)),
          null
        }
      };

      // The same kind of wrapper is rebuilt by SetEditorAvailable when availability changes.
      RhinoPanelTableLayout rootLayout = new RhinoPanelTableLayout
      {
        Rows = { m_parent_layout },
      };

      Content = rootLayout;

    
    }

    /// <summary>
    /// Starts from enabled with the label hidden, then disables the whole panel and shows the label
    /// when the current renderer lacks the feature for this kind. Texture editors are never
    /// disabled here. For example, a renderer without environment support disables an environment
    /// editor, while a material editor stays enabled.
    /// </summary>
    private void CheckSupportForCurrentRenderer()
    {
      m_support_render_lb.Visible = false;
      Enabled = true;

      // Both features are queried whatever the kind; the kind test decides whether the result
      // applies.
      bool has = UnsafeNativeMethods.RdkCurrentRendererSupportsFeature(UnsafeNativeMethods.CRhinoRenderPlugInFeatures.kMaterials);
      if (has == false && m_kind==RenderContentKind.Material)//materials dialog
      {
        Enabled = false;
        m_support_render_lb.Visible = true;
      }

      has = UnsafeNativeMethods.RdkCurrentRendererSupportsFeature(UnsafeNativeMethods.CRhinoRenderPlugInFeatures.kEnvironments);
      if (has == false && m_kind==RenderContentKind.Environment)//environments dialog
      {
        Enabled = false;
        m_support_render_lb.Visible = true;
      }
    }

    /// <summary>
    /// Once form is loaded, wait till handler hooked up for panel restore, once loaded initialize components and layout
    /// </summary>
    private void OnLoadComplete(object sender, EventArgs e)
    {
      //we would get it when unloading without first loading, skip that as this is most probably QuadPropertiesPanel not Quad window restoring process
      if (m_thumbnail_list == null)
      {
        return;
      }

      SetHost();

      // Guarded by m_hook_controls, so a repeated LoadComplete doesn't add handlers twice.
      RegisterControlEvents();

      // RendererChanged is detached while unloaded, so the renderer may have changed in between;
      // support is re-evaluated here.
      CheckSupportForCurrentRenderer();

      // Reapplies the stored position for the current orientation each time the panel loads.
      m_splitter_layout.Position = SplitterPos();


      // The theme subscription is tracked separately from the control handlers and is used only on
      // Windows.
      if (HostUtils.RunningOnWindows && !m_appsettings_hook)
      {
        ThemeSettings.ThemeChanged += OnAppSettingsChanged;
        m_appsettings_hook = true;
      }
    }

    /// <summary>
    /// Detaches the control and theme handlers while the panel is unloaded; OnLoadComplete
    /// re-attaches them on the next load.
    /// </summary>
    private void OnUnLoad(object sender, EventArgs e)
    {
      UnRegisterControlEvents();

      if (HostUtils.RunningOnWindows && m_appsettings_hook)
      {
        ThemeSettings.ThemeChanged -= OnAppSettingsChanged;
        m_appsettings_hook = false;
      }

    }

    /// <summary>
    /// True while OnAppSettingsChanged is subscribed to ThemeSettings.ThemeChanged.
    /// </summary>
    bool m_appsettings_hook;
    /// <summary>
    /// Recolors the three tables to the theme's list background. The null checks cover a theme
    /// change before InitializeLayout has built them, and each color is assigned only when it
    /// differs.
    /// </summary>
    void OnAppSettingsChanged(object sender, EventArgs e)
    {
      var backColor = ThemeSettings.Content.List.Enabled.Background;

      if(m_view_mode_button_table!=null)
      {
        if(m_view_mode_button_table.BackgroundColor!=backColor)
        {
          m_view_mode_button_table.BackgroundColor = backColor;
        }
      }
      if(m_thumb_list_table!=null)
      {
        if(m_thumb_list_table.BackgroundColor!=backColor)
        {
          m_thumb_list_table.BackgroundColor = backColor;
        }
      }
      if (m_buttons_table != null)
      {
        if (m_buttons_table.BackgroundColor != backColor)
        {
          m_buttons_table.BackgroundColor = backColor;
        }
      }
    }

    private void SetHost()
    {
 
    }

    /// <summary>
    /// The slider and the mode buttons are not null-checked, so this expects InitializeComponents
    /// to have run. OnLoadComplete ensures this by returning early while m_thumbnail_list is null.
    /// </summary>
    private void RegisterControlEvents()
    {
      if (m_hook_controls == false)
      {
        if (m_search_button != null)
        {
          m_search_button.SearchButtonClicked += SearchButtonClicked;
        }
        if (m_breadcrumb != null)
        {
          m_breadcrumb.SearchESC += SearchESC;
          m_breadcrumb.BeginSearch += BeginSearch;
        }
        if (m_combine_similar_textures_cb != null)
        {
          m_combine_similar_textures_cb.CheckedChanged += OnCombineSimilarTextures;
        }
        if (m_splitter_layout != null)
        {
          m_splitter_layout.PositionChanged += SplitterPositionChangeCompleted;
        }

        m_thumb_size_slider.PropertyChanged += ThumbSizeChanged;

        // RendererChanged is a static event, so the panel stays referenced by it until
        // UnRegisterControlEvents removes the handler.
        RhinoApp.RendererChanged += RenderChanged;

        m_grid_btn.Click += GridModeClick;
        m_list_btn.Click += ListModeClick;
        m_tree_btn.Click += TreeModeClick;

        if (m_thumbnail_list != null)
        {
          if (m_thumbnail_list.ViewModel != null)
          {
            m_thumbnail_list.ViewModel.PropertyChanged += ViewModelChanged;
          }
        }

        m_hook_controls = true;
      }
    }

    /// <summary>
    /// Removes exactly the handlers RegisterControlEvents adds, and only when the flag says they
    /// are attached.
    /// </summary>
    private void UnRegisterControlEvents()
    {
      if (m_hook_controls)
      {
        if (m_search_button != null)
        {
          m_search_button.SearchButtonClicked -= SearchButtonClicked;
        }
        if (m_breadcrumb != null)
        {
          m_breadcrumb.SearchESC -= SearchESC;
          m_breadcrumb.BeginSearch -= BeginSearch;
        }
        if (m_combine_similar_textures_cb != null)
        {
          m_combine_similar_textures_cb.CheckedChanged -= OnCombineSimilarTextures;
        }
        if (m_splitter_layout != null)
        {
          m_splitter_layout.PositionChanged -= SplitterPositionChangeCompleted;
        }

        m_thumb_size_slider.PropertyChanged -= ThumbSizeChanged;

        RhinoApp.RendererChanged -= RenderChanged;

        m_grid_btn.Click -= GridModeClick;
        m_list_btn.Click -= ListModeClick;
        m_tree_btn.Click -= TreeModeClick;

        if (m_thumbnail_list != null)
        {
          if (m_thumbnail_list.ViewModel != null)
          {
            m_thumbnail_list.ViewModel.PropertyChanged -= ViewModelChanged;
          }
        }

        m_hook_controls = false;
      }
    }

    /// <summary>
    /// Switches to grid mode by running the grid task-mode UI command. The command is found by id,
    /// an origin is built that points at the thumbnail view model's native controller as an on-item
    /// section origin, and the command is executed with it. It returns silently when the view
    /// model, command or origin is missing.
    /// </summary>
    private void GridModeClick(object sender, EventArgs e)
    {
      if (m_thumbnail_list.ViewModel == null)
      {
        return;
      }
      var tm = new TaskManager();
      var uic = tm.Find(RdkUUIDs.uuidTaskModeGrid);
      if (uic == null)
      {
        return;
      }

      var origin_fac = new MenuTaskOriginFactory();
      origin_fac.UserControl = RenderUICommandContext.ControllerSection;
      origin_fac.OnItem = true;
      origin_fac.SetController(m_thumbnail_list.ViewModel.CppPointer);
      var origin = origin_fac.Origin();
      if (origin == null)
      {
        return;
      }

      uic.UserExecute(origin);
      // Keeps origin alive until UserExecute has returned.
      GC.KeepAlive(origin);
    }

    /// <summary>
    /// Same as GridModeClick but runs the list task-mode command.
    /// </summary>
    private void ListModeClick(object sender, EventArgs e)
    {
      if (m_thumbnail_list.ViewModel == null)
      {
        return;
      }
      var tm = new TaskManager();
      var uic = tm.Find(RdkUUIDs.uuidTaskModeList);
      if (uic == null)
      {
        return;
      }

      var origin_fac = new MenuTaskOriginFactory();
      origin_fac.UserControl = RenderUICommandContext.ControllerSection;
      origin_fac.OnItem = true;
      origin_fac.SetController(m_thumbnail_list.ViewModel.CppPointer);
      var origin = origin_fac.Origin();
      if (origin == null)
      {
        return;
      }

      uic.UserExecute(origin);
      GC.KeepAlive(origin);
    }

    /// <summary>
    /// Same as GridModeClick but runs the tree task-mode command.
    /// </summary>
    private void TreeModeClick(object sender, EventArgs e)
    {
      if (m_thumbnail_list.ViewModel == null)
      {
        return;
      }
      var tm = new TaskManager();
      var uic = tm.Find(RdkUUIDs.uuidTaskModeTree);
      if (uic == null)
      {
        return;
      }

      var origin_fac = new MenuTaskOriginFactory();
      origin_fac.UserControl = RenderUICommandContext.ControllerSection;
      origin_fac.OnItem = true;
      origin_fac.SetController(m_thumbnail_list.ViewModel.CppPointer);
      var origin = origin_fac.Origin();
      if (origin == null)
      {
        return;
      }

      uic.UserExecute(origin);
      GC.KeepAlive(origin);
    }

    /// <summary>
    /// Handles the slider's three notifications. OnBeginChange turns preview creation off for the
    /// drag, and each Value1 change resizes the thumbnails live. OnEndChanged applies the final
    /// size, turns previews back on and marks items dirty so previews are regenerated at the new
    /// size. The value is truncated to an int, so 49.7 becomes 49 percent.
    /// </summary>
    private void ThumbSizeChanged(object sender, PropertyChangedEventArgs e)
    {
      if(e.PropertyName.Equals("OnBeginChange"))
      {
        m_thumbnail_list.ViewModel.CreatePreviews = false;
        m_thumbnail_list.CreatePreviews = false;
      }
      if (e.PropertyName.Equals("OnEndChanged"))
      {
        m_thumbnail_list.ViewModel.SetSizePercentage((int)m_thumb_size_slider.Value1.Value);
        m_thumbnail_list.ViewModel.CreatePreviews = true;
        m_thumbnail_list.CreatePreviews = true;
        m_thumbnail_list.MarkItemsAsDirty();

      }
      if(e.PropertyName.Equals("Value1"))
      {
        m_thumbnail_list.ViewModel.SetSizePercentage((int)m_thumb_size_slider.Value1.Value);
      }
    }

    /// <summary>
    /// On GetPreviewSettings it copies the size percentage and mode into the slider and mode
    /// buttons. Handlers are detached while doing so, so these writes don't fire ThumbSizeChanged
    /// or the mode commands.
    /// </summary>
    private void ViewModelChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName.Equals("GetPreviewSettings"))
      {
        UnRegisterControlEvents();

        m_thumb_size_slider.Value1 = (double)m_thumbnail_list.ViewModel.GetSizePercentage();

        if(m_thumbnail_list.ViewModel.Mode== Modes.Grid)
        {
          m_grid_btn.Selected = true;
          m_list_btn.Selected = false;
          m_tree_btn.Selected = false;
        }
        if(m_thumbnail_list.ViewModel.Mode==Modes.List)
        {
          m_grid_btn.Selected = false;
          m_list_btn.Selected = true;
          m_tree_btn.Selected = false;
        }
        if(m_thumbnail_list.ViewModel.Mode==Modes.Tree)
        {
          m_grid_btn.Selected = false;
          m_list_btn.Selected = false;
          m_tree_btn.Selected = true;
        }

        RegisterControlEvents();
      }

      // A new selection may add or remove reference items, so the tip's visibility is recomputed.
      if (e.PropertyName.Equals("Selection"))
      {
        ShowHideIsReferenceContentTip();
      }

      if (e.PropertyName.Equals("EditorAvailable"))
      {
        SetEditorAvailable();
      }
    }

    /// <summary>
    /// Shows the tip if any selected content is a reference, stopping at the first one found. An
    /// empty selection hides the tip, while a null selection leaves it as it was.
    /// </summary>
    private void ShowHideIsReferenceContentTip()
    {
      if (m_thumbnail_list != null && m_thumbnail_list.ViewModel != null)
      {
        RenderContentCollection selection = m_thumbnail_list.ViewModel.GetSelectionDirectlyFromDataSource;

        if (null != selection)
        {
          bool bFound = false;
          foreach (RenderContent rc in selection)
          {
            if (rc.IsReference())
            {
              bFound = true;
              break;
            }
          }
          m_tip1.Visible = bFound;
        }
      }
    }

    /// <summary>
    /// Builds a new wrapper around whichever layout matches the view model's EditorAvailable flag
    /// each time it is called.
    /// </summary>
    private void SetEditorAvailable()
    {
      if (m_thumbnail_list.ViewModel.EditorAvailable == true)
      {
        Content = new RhinoPanelTableLayout
        {
          Rows = { m_parent_layout },
        };
      }
      else
      {
         Content = new RhinoPanelTableLayout
        {
          Rows = { m_not_available_table },
        }; 
      }
    }

    /// <summary>
    /// Saves the new position under the setting key for the current orientation, with handlers
    /// detached during the save. The save is skipped when the thumbnail list or its view model is
    /// gone.
    /// </summary>
    private void SplitterPositionChangeCompleted(object sender, EventArgs e)
    {
      UnRegisterControlEvents();

      if (m_thumbnail_list != null && m_thumbnail_list.ViewModel != null)
      {
        SetSplitterPos(m_splitter_layout.Position);
      }

      RegisterControlEvents(); 
    }

    protected override void OnKeyUp(KeyEventArgs e)
    {
      base.OnKeyUp(e);
    }

    /// <summary>
    /// Runs through the static RendererChanged event, which is attached only between load and
    /// unload.
    /// </summary>
    private void RenderChanged(object sender, System.EventArgs e)
    {
      CheckSupportForCurrentRenderer(); 
    }

    /// <summary>
    /// Reads the stored option through a disposable options object, which is released before
    /// returning.
    /// </summary>
    private bool CombineSimilarTextures()
    {
      using (RendererSupportOptions supp_opt = new RendererSupportOptions())
      {
        return supp_opt.CombineSimilarTextures();
      }
    }

    /// <summary>
    /// Stores the checkbox state, sends the native custom event for the option change, then
    /// redisplays the thumbnail list. Checked.Value is used directly because the checkbox is
    /// created with ThreeState false.
    /// </summary>
    private void OnCombineSimilarTextures(object sender, EventArgs e)
    {
      using (RendererSupportOptions supp_opt = new RendererSupportOptions())
      {
        supp_opt.SetCombineSimilarTextures(m_combine_similar_textures_cb.Checked.Value);
      }
      UnsafeNativeMethods.RdkSendCustomEvent(RdkUUIDs.uuidOnCombineSimilarTextures);
      m_thumbnail_list.ViewModel.DisplayData(false);
    }

    /// <summary>
    /// Puts both the breadcrumb and the search control into search mode, then shows the
    /// breadcrumb's search context menu.
    /// </summary>
    private void BeginSearch(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName.Equals("BeginSearch"))
      {
        m_breadcrumb.SearchMode = true;
        m_search_button.SearchMode = true;

        m_breadcrumb.DisplaySearchModeContextMenu();
      }
    }

    /// <summary>
    /// Leaves search mode on both controls and clears the search pattern, so the unfiltered
    /// contents return.
    /// </summary>
    private void SearchESC(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName.Equals("SearchESC"))
      {
        m_breadcrumb.SearchMode = false;
        m_breadcrumb.ViewModel.SetSearchPattern("");
        m_search_button.SearchMode = false;
      }
    }

    /// <summary>
    /// The breadcrumb follows the search control's new state. Turning search off clears the pattern
    /// and returns, while turning it on shows the search context menu.
    /// </summary>
    private void SearchButtonClicked(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName.Equals("Search"))
      {
        m_breadcrumb.SearchMode = m_search_button.SearchMode;

        if (m_breadcrumb.SearchMode == false)
        {
          m_breadcrumb.ViewModel.SetSearchPattern("");
          return;
        }
        else
        {
          m_breadcrumb.DisplaySearchModeContextMenu();
        }
      }
    }

    /// <summary>
    /// Picks the stored setting by orientation: Vertical reads BreadCrumbVert and Horizontal reads
    /// BreadCrumbHorz. Any other orientation falls back to BreadCrumbVert.
    /// </summary>
    private int SplitterPos()
    {
      Orientation orientation = GetLayout();
      ContentEditorSettings.Splitters spliter=ContentEditorSettings.Splitters.BreadCrumbVert;
      if(orientation==Orientation.Vertical)
      {
        spliter=ContentEditorSettings.Splitters.BreadCrumbVert;
      }
      if (orientation == Orientation.Horizontal)
      {
        spliter=ContentEditorSettings.Splitters.BreadCrumbHorz;
      }
      int SplitterPos = m_thumbnail_list.SplitterPos(spliter);
        return SplitterPos;
    }

    /// <summary>
    /// Writes pos under the same orientation-based key that SplitterPos reads, so each orientation
    /// keeps its own position.
    /// </summary>
    private void SetSplitterPos(int pos)
    {
      Orientation orientation = GetLayout();
      ContentEditorSettings.Splitters spliter = ContentEditorSettings.Splitters.BreadCrumbVert;
      if (orientation == Orientation.Vertical)
      {
        spliter = ContentEditorSettings.Splitters.BreadCrumbVert;
      }
      if (orientation == Orientation.Horizontal)
      {
        spliter = ContentEditorSettings.Splitters.BreadCrumbHorz;
      }
        m_thumbnail_list.SetSplitterPos(spliter, pos);
    }

    // The settings have changed
    private void ContentEditorSettingsChange(object sender, EventArgs e)
    {
      // Alter the layout
      var orientation = GetLayout();

      // Only the orientation changes here; OnLoadComplete reloads the position from settings on
      // the next load.
      m_splitter_layout.Orientation = orientation;
    }

    // Return the orientation of the layout
    private Orientation GetLayout()
    {
      // Vert maps to Vertical and Horz to Horizontal; any other layout value keeps the Vertical
      // default.
      ContentEditorSettings.Layouts layout = m_thumbnail_list.Layout();
      Orientation orientation = Orientation.Vertical; // Breadcrumb and thumbnails are vertical

      if (layout == ContentEditorSettings.Layouts.Vert)
      {
        orientation = Orientation.Vertical;
      }

      if (layout == ContentEditorSettings.Layouts.Horz)
      {
        orientation = Orientation.Horizontal;
      }

      return orientation;
    }





    #region RDK methods

    // Get the panel ID GUID based on the type of content editor
    public static Guid PanelId { get { return typeof(EtoMaterialEditorDlg).GUID; } }

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
    }

    protected override void OnShown(EventArgs e)
    {
      base.OnShown(e);
    }

    protected override void OnUnLoad(EventArgs e)
    {
      base.OnUnLoad(e);
    }


    /// <summary>
    /// The first call, or the first after DisposeEditor, builds components and layout. The
    /// activation block then runs once per showing while bActivated is false: it unhides and
    /// activates the thumbnail view model, starts previews, hooks the other view models, and syncs
    /// the slider and mode buttons.
    /// </summary>
    public override void PanelShow( uint documentSerialNumber)
    {
   
      if(m_back_end==null)
      {
        InitializeComponents();
        InitializeLayout();
      }

      if(m_thumbnail_list!=null && m_breadcrumb!=null && m_menu_button!=null && m_parent_collapsible_section_holder!=null && bActivated==false)
      {
        m_thumbnail_list.ViewModel.SetHidden(false);
        m_thumbnail_list.ViewModelActivated();
        m_thumbnail_list.StartPreviewTimer();

        // Only environment editors re-check availability here; other kinds swap layouts when
        // EditorAvailable is reported.
        if(m_kind == RenderContentKind.Environment)
        {
          SetEditorAvailable();
        }

        m_breadcrumb.HookViewModel();
        m_navigation_button.HookViewModel();
        m_menu_button.HookViewModel();
        m_search_button.HookViewModel();
        m_parent_collapsible_section_holder.HookViewModel();
        m_parent_collapsible_section_holder.ViewModelActivated();
        m_breadcrumb.ViewModelActivated();

        // Handlers are detached so the slider and button writes below don't loop back as user
        // changes.
        UnRegisterControlEvents();

        m_thumb_size_slider.Value1 = (double)m_thumbnail_list.ViewModel.GetSizePercentage();

        if (m_thumbnail_list.ViewModel.Mode == Modes.Grid)
        {
          m_grid_btn.Selected = true;
          m_list_btn.Selected = false;
          m_tree_btn.Selected = false;
        }
        if (m_thumbnail_list.ViewModel.Mode == Modes.List)
        {
          m_grid_btn.Selected = false;
          m_list_btn.Selected = true;
          m_tree_btn.Selected = false;
        }
        if (m_thumbnail_list.ViewModel.Mode == Modes.Tree)
        {
          m_grid_btn.Selected = false;
          m_list_btn.Selected = false;
          m_tree_btn.Selected = true;
        }

        RegisterControlEvents();

        // The selection may have changed while hidden, so the reference tip is recomputed.
        ShowHideIsReferenceContentTip();

        bActivated = true;
      }
    }

    /// <summary>
    /// Stops previews, unhooks the view models and marks the thumbnail view model hidden, but keeps
    /// every control alive. Clearing bActivated lets the next PanelShow re-activate.
    /// </summary>
    public override void HideEditor( uint documentSerialNumber)
    {
      if (m_thumbnail_list != null && m_breadcrumb != null && m_menu_button != null && m_parent_collapsible_section_holder != null && m_search_button != null)
      {
        bActivated = false;

        m_thumbnail_list.ResetToolTips();
        m_thumbnail_list.StopPreviewTimer();
        m_thumbnail_list.UnHookViewModel();
        m_thumbnail_list.ThumbListHidden();
        m_thumbnail_list.ViewModel.SetHidden(true);


        m_breadcrumb.UnHookViewModel();
        m_navigation_button.UnHookViewModel();
        m_menu_button.UnHookViewModel();
        m_search_button.UnHookViewModel();
        m_parent_collapsible_section_holder.UnHookViewModel();
      }
    }

    /// <summary>
    /// Detaches the content first, unhooks the view models, then disposes the back end and each
    /// view model. Each field is nulled only when its view model existed, and with m_back_end null
    /// the next PanelShow builds a fresh editor.
    /// </summary>
    public override void DisposeEditor()
    {
      bActivated = false;

      Content = new Panel();
      
      if (m_thumbnail_list != null && m_breadcrumb != null && m_menu_button != null && m_parent_collapsible_section_holder != null)
      {
        m_thumbnail_list.ResetToolTips();
        m_thumbnail_list.StopPreviewTimer();
        m_thumbnail_list.UnHookViewModel();
        m_thumbnail_list.ThumbListHidden();
        m_breadcrumb.UnHookViewModel();
        m_navigation_button.UnHookViewModel();
        m_menu_button.UnHookViewModel();
        m_search_button.UnHookViewModel();
        m_parent_collapsible_section_holder.UnHookViewModel();
        m_parent_collapsible_section_holder.CleanResources();
      }


      if (m_back_end != null)
      {
        //unregister from c++ events
        m_back_end.Dispose();
        m_back_end = null;
      }

      if (m_thumbnail_list != null)
      {
        if (m_thumbnail_list.ViewModel != null)
        {
          //un-register from RhinoCommon render events
          m_thumbnail_list.ViewModel.SetHidden(true);
          m_thumbnail_list.ViewModel.Dispose();
          m_thumbnail_list = null;
        }
      }

      if (m_breadcrumb != null)
      {
        if (m_breadcrumb.ViewModel != null)
        {
          //unregister from c++ events
          m_breadcrumb.ViewModel.Dispose();
          m_breadcrumb = null;
        }
      }

      if (m_parent_collapsible_section_holder != null)
      {
        if (m_parent_collapsible_section_holder.ViewModel != null)
        {
          //un-register from RhinoCommon render events
          m_parent_collapsible_section_holder.CleanResources();
          m_parent_collapsible_section_holder.ViewModel.Dispose();
          m_parent_collapsible_section_holder = null;
        }
      }

      if (m_navigation_button != null)
      {
        if (m_navigation_button.ViewModel != null)
        {
          m_navigation_button.ViewModel.Dispose();
          m_navigation_button = null;
        }
      }

      if (m_search_button != null)
      {
        if (m_search_button.ViewModel != null)
        {
          m_search_button.ViewModel.Dispose();
          m_search_button = null;
        }
      }

      if (m_menu_button != null)
      {
        if (m_menu_button.ViewModel != null)
        {
          m_menu_button.ViewModel.Dispose();
          m_menu_button = null;
        }
      }
    }
    #endregion

    /// <summary>
    /// Static, so it is shared by every editor; each constructor overwrites it with the panel
    /// button size plus 4 when the settings can be read.
    /// </summary>
    public static int TopBarHeight = 20;
  }
}
