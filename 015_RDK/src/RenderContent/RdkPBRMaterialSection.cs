/*
 * Shows and edits the main settings of a physically based material: base color, metallic,
 * roughness, opacity and opacity IOR, plus buttons that add parameter groups or texture files. The
 * constructor builds the controls and then lays them out into m_table, whose height drives
 * SectionHeight. When the holder becomes visible the section hooks the view model and subscribes
 * its control handlers, which push user edits into the view model. In the other direction,
 * ViewModelChanged and DisplayData call the Set methods, and these detach the control handlers
 * while they write so a refresh is not written straight back. The static methods map parameter and
 * group names to localized labels of four lengths.
 */
using Eto.Drawing;
using Eto.Forms;
using OpenFileDialog = Eto.Forms.OpenFileDialog;
using Rhino.Render;
using Rhino.UI;
using Rhino.UI.Controls;
using RDK.Controls;
using RDK.Utilities;
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;

namespace RDK.RenderContent
{
  /// <summary>
  /// Section panel for the physically based material. The Guid attribute identifies this section
  /// type, while ViewModelId names the separate view model type it binds to.
  /// </summary>
  [System.Runtime.InteropServices.Guid("4FBBDDB0-9E03-4A74-91AA-CD522E2BCEE1")]
  class RdkPBRMaterialSection : PBRMaterialBaseSection
  {
    /// <summary>
    /// Pairs the English caption with its localized text, so the host can use either one.
    /// </summary>
    public override Rhino.UI.LocalizeStringPair Caption
    {
      get
      {
        Rhino.UI.LocalizeStringPair pair = new Rhino.UI.LocalizeStringPair("Physically Based Material",
          Localization.LocalizeString("Physically Based Material", 1556));
        return pair;
      }
    }

    /// <summary>
    /// Height the host should reserve: the layout table's height plus padding above and below. On
    /// Windows the sum is scaled by the parent window's logical pixel size, or by 1 while there is
    /// no parent, and then truncated. For example, a table height of 200, a padding of 4 and a
    /// factor of 1.5 give (200 + 8) * 1.5 = 312.
    /// </summary>
    public override int SectionHeight
    {
      get
      {
        if (Rhino.Runtime.HostUtils.RunningOnWindows)
        {
          float factor = ParentWindow == null ? 1.0f : ParentWindow.LogicalPixelSize;
          return (int)((m_table.Height + 2 * Section.m_table_padding_int_value) * factor);
        }
        return m_table.Height + 2 * Section.m_table_padding_int_value;
      }
    }

    /// <summary>
    /// The view model is found by the GUID of the RdkPBRMaterialViewModel type, not by this
    /// section's own Guid.
    /// </summary>
    public override Guid ViewModelId
    {
      get
      {
        return typeof(RdkPBRMaterialViewModel).GUID;
      }
    }
    #region MembersVars

    Label m_ior_text;
    ColorButton m_color_picker;
    Label m_color_text;
    Rhino.UI.Controls.Slider m_roughness_slider;
    Rhino.UI.Controls.Slider m_opacity_slider;

    Button m_add_btn;
    ContextMenu m_context_menu_add;

    /// <summary>
    /// Width of the fixed IOR column. InitializeComponents widens it from 90 to 95 on macOS.
    /// </summary>
    int m_column_width = 90;

    /// <summary>
    /// Root layout of the section. SectionHeight reads its Height, so it has to exist from the
    /// constructor on.
    /// </summary>
    TableLayout m_table;
    Rhino.UI.Controls.NumericUpDownWithUnitParsing m_ior_ud;
    IORButton m_ior_menu_button;
    /// <summary>
    /// Menu last opened by the IOR button, kept so the close handler can read the command the user
    /// chose.
    /// </summary>
    RDK.Controls.Menu m_menu;
    Button m_pbr_from_files_btn;
    /// <summary>
    /// After InitializeLayout this holds the outer IOR row, which EnableDisableControls shows or
    /// hides as a whole.
    /// </summary>
    TableLayout m_ior_row;

    /// <summary>
    /// Icon size for the metallic segment: 20, or 14 on macOS.
    /// </summary>
    int m_seg_button_size;
    SegmentedButton m_buttons;
    ButtonSegmentedItem m_metallic_btn;

    /// <summary>
    /// Normal metallic icon, used whenever the metallic state is known or the user has just
    /// clicked.
    /// </summary>
    Image m_metallic_img;
    /// <summary>
    /// Alternative icon that SetMetallic shows while the view model reports no single Metallic
    /// value.
    /// </summary>
    Image m_metallic_img_varies;

    /// <summary>
    /// Undo records opened when a slider drag begins and disposed when it ends, so each drag
    /// becomes one undo step.
    /// </summary>
    InternalRdkViewModel.NewUndoRecord m_opacity_undo;
    InternalRdkViewModel.NewUndoRecord m_roughness_undo;
    #endregion MembersVars

    #region Methods
    /// <summary>
    /// Set by the first Dispose call so that any later call returns at once.
    /// </summary>
    bool bDisposed = false;

    /// <summary>
    /// Default constructor
    /// </summary>
    public RdkPBRMaterialSection()
    {
      // The segment icon is smaller on macOS, and both icons are rendered at this size.
      m_seg_button_size = 20;
      if (Rhino.Runtime.HostUtils.RunningOnOSX)
      {
        m_seg_button_size = 14;
      }

      // Controls have to exist before InitializeLayout places them into tables, so this order is
      // fixed.
      InitializeComponents();

      InitializeLayout();

      // The LoadComplete and UnLoad handlers have empty bodies. Wiring to the view model follows
      // HolderVisible instead.
      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }

    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);
    }

    /// <summary>
    /// Visibility drives all wiring. Showing the holder hooks the view model and subscribes the
    /// control handlers; hiding it reverses both in the same pairing.
    /// </summary>
    public override void HolderVisible(bool visible)
    {
      base.HolderVisible(visible);
      if (visible)
      {
        HookViewModel();
        RegisterControlEvents();
        return;
      }
      UnHookViewModel();
      UnRegisterControlEvents();
    }

    /// <summary>
    /// Disposes the base first and then the color picker. The picker is nulled so that the ?. calls
    /// in HookViewModel and UnHookViewModel skip it afterwards.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (bDisposed)
        return;

      bDisposed = true;

      base.Dispose(disposing);

      if (m_color_picker != null)
      {
        m_color_picker.Dispose();
        m_color_picker = null;
      }
    }

    /// <summary>
    /// Builds the controls for this UI section.
    /// </summary>
    void InitializeComponents()
    {
      // On macOS the IOR column grows from 90 to 95.
      if (Rhino.Runtime.HostUtils.RunningOnOSX)
        m_column_width += 5;

      Font section_level1_font = SystemFonts.Default();
      // On macOS the slider titles use the default font at 85 percent of its size; for example, 13
      // pt becomes 11.05 pt. Family, style and decoration are kept.
      if (Rhino.Runtime.HostUtils.RunningOnOSX)
      {
        section_level1_font = new Font(section_level1_font.Family, section_level1_font.Size * 0.85f, section_level1_font.FontStyle, section_level1_font.FontDecoration);
      }

      // Both metallic icons are rendered at m_seg_button_size, so they swap in place without
      // changing the button's size.
      m_metallic_img = RDK_EtoUI.RDK_EtoUIPlugIn.SvgToEtoIcon("Material_Panel_Fresnel_reflectivity.svg", m_seg_button_size);
      m_metallic_img_varies = RDK_EtoUI.RDK_EtoUIPlugIn.SvgToEtoIcon("Material_Panel_Metallic_Varies.svg", m_seg_button_size);

      m_color_text = new Label() { Text = Localization.LocalizeString("Base color:", 1557) };
      m_color_picker = new ColorButton() { AllowDrop = true, Height = 25, Width = 45 };

      m_metallic_btn = new ButtonSegmentedItem() { ToolTip = Localization.LocalizeString("Metallic", 1560), Image = m_metallic_img };
      // Multiple selection mode is used with a single item, so its Selected state works as an
      // on/off toggle, which OnMetallicChanged reads.
      m_buttons = new SegmentedButton() { SelectionMode = SegmentedSelectionMode.Multiple };
      m_buttons.Items.Add(m_metallic_btn);

      m_ior_text = new Label()
      {
        Text = "IOR:",
        TextAlignment = TextAlignment.Left,
        VerticalAlignment = VerticalAlignment.Center,
        Wrap = WrapMode.None
      };

      // Roughness is shown on a 0 to 100 scale. RoughnessValueChanged divides by 100 and
      // SetRoughness multiplies back, so the view model holds 0 to 1.
      m_roughness_slider = new Rhino.UI.Controls.Slider("PBRMaterialRoughnessSlider", null, true);
      m_roughness_slider.SetMinMax(0, 100);
      m_roughness_slider.DrawTextOnTop = true;
      m_roughness_slider.Title = Rhino.UI.Localization.LocalizeString("Roughness", 1881);
      m_roughness_slider.TitleFont = section_level1_font;
      m_roughness_slider.NewUIStyle = true;

      // No range is set for opacity here. Its value goes to ViewModel.Opacity without scaling, and
      // EnableDisableControls treats 100 as fully opaque.
      m_opacity_slider = new Rhino.UI.Controls.Slider("PBRMaterialOpacitySlider", null, true);
      m_opacity_slider.DrawTextOnTop = true;
      m_opacity_slider.Title = Rhino.UI.Localization.LocalizeString("Opacity", 1882);
      m_opacity_slider.TitleFont = section_level1_font;
      m_opacity_slider.NewUIStyle = true;

      m_add_btn = new Button()
      {
        Text = Localization.LocalizeString("Detailed settings", 1569),
        Image = (Icon.FromResource("RDK.Resources.ico_tree_arrow_expanded_mac.ico")).WithSize(12, 12),
        ImagePosition = ButtonImagePosition.Right
      };

      // The IOR field is limited to 0.01 through 5.0, in steps of 0.01 with two decimals. It shows
      // the localized "Varies" text until the value changes, and Esc does not clear it.
      m_ior_ud = new NumericUpDownWithUnitParsing(true)
      {
        Width = 50,
        MinValue = 0.01,
        MaxValue = 5.0,
        DecimalPlaces = 2,
        Increment = 0.01,
        AlternateText = Rhino.UI.Localization.LocalizeString("Varies", 1570),
        HideAlternateTextWhenValueChanges = true,
        ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.Default | NumericUpDownWithUnitParsingUpdateMode.NegativeIncrement,
        TextAlignment = TextAlignment.Left,
        EscKeyDeletesValue = false
      };

      // Small button that opens the IOR preset menu on mouse up, through OnIORMenuButtonClicked.
      m_ior_menu_button = new IORButton()
      {
        Width = 16,
        Height = 16
      };

      // Opens the texture file dialog through OnCreatePBRFromFiles.
      m_pbr_from_files_btn = new Button()
      {
        Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_taskCreatePbrFromFilesSvg, new Size(24, 24)),
        Size = new Size(26, 26),
        ToolTip = Localization.LocalizeString("Add textures to current Physically Based Material", 1412)
      };
    }

    /// <summary>
    /// Layout the sub-controls we have created
    /// </summary>
    void InitializeLayout()
    {
      // This first m_ior_row puts the IOR field and its menu button between two null rows that
      // share any spare height, which centres them vertically. It is nested into column_ior below
      // before the field is reassigned.
      m_ior_row = new TableLayout()
      {
        Rows =
        {
          null,
          new TableRow(
            new TableCell(m_ior_ud, false),
            new TableCell(m_ior_menu_button, false)
            ),
          null

        }

      };

      // Fixed-width IOR column. Its first cell scales to take the spare width, which pushes the
      // IOR label and the field to the right edge.
      var column_ior = new TableLayout()
      {
        Width = m_column_width,
        Rows =
        {
          new TableRow(new TableCell("", true),
          new TableCell(m_ior_text, false),
          new TableCell(m_ior_row, false)
              )
          }
      };

      // First row: the base color label, a color button that stretches, then the metallic toggle
      // at its natural size.
      var column_main_row = new TableLayout()
      {
        Spacing = new Size(5, 0),
        Rows =
        {
          new TableRow(
      new TableCell(m_color_text, false),
      new TableCell(m_color_picker, true),
      new TableCell(m_buttons, false)
            ),
          null
        }
      };

      // m_ior_row is reassigned here to this outer row, which right-aligns column_ior. From here
      // on, hiding m_ior_row hides the whole IOR line, including its label.
      m_ior_row = new TableLayout()
      {
        Spacing = new Size(5, 0),
        Rows =
          {
            new TableRow(
        new TableCell(null, true),
        new TableCell(column_ior, false)
              ),
            null
          }
      };

      // Roughness and opacity sliders both scale, so they split the row width between them.
      var roughspec2_row = new TableLayout()
      {
        Spacing = new Size(5, 0),
        Rows =
          {
            new TableRow(
        new TableCell(m_roughness_slider, true),
        new TableCell(m_opacity_slider, true)
              ),
            null
          }
      };

      // Sliders above the IOR line. A trailing null row absorbs any extra height.
      var controls = new TableLayout
      {
        Spacing = new Size(5, 0),
        Rows =
        {
          roughspec2_row,
          m_ior_row,
          null
        }
      };

      // A top padding of 2 separates the bottom buttons. The "Detailed settings" button stretches,
      // while the texture button keeps its 26 by 26 size.
      var bottom_row = new TableLayout()
      {
        Padding = new Padding(0, 2, 0, 0),
        Spacing = new Size(5, 0),
        Rows =
          {
            new TableRow(
        new TableCell(m_add_btn, true),
        new TableCell(m_pbr_from_files_btn, false)
              ),
            null
          }
      };

      // Stacks the color row, the sliders with the IOR line, and the buttons, with 5 pixels
      // between rows. This table's Height feeds SectionHeight.
      m_table = new TableLayout
      {
        Spacing = new Size(5, 5),
        Rows = {
          column_main_row,
          controls,
          bottom_row,
          null
        }
      };

      Content = m_table;
    }
    #endregion 

    #region ExternalEventHandlers

    /// <summary>
    /// Fires when the Rhino Section container receives the LoadComplete event
    /// from the Rhino application.
    /// </summary>
    void OnLoadComplete(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Fires when the Rhino Section container receives the UnLoad event from
    /// the Rhino application.
    /// </summary>
    void OnUnLoad(object sender, System.EventArgs e)
    {
    }

    #region HookButtons
    /// <summary>
    /// Runs the base hook first, then starts the color picker's listeners. After Dispose the picker
    /// is null and is skipped.
    /// </summary>
    public override void HookViewModel()
    {
      base.HookViewModel();
      m_color_picker?.HookListeners();
    }


    /// <summary>
    /// Reverses HookViewModel in the same order: the base first, then the color picker.
    /// </summary>
    public override void UnHookViewModel()
    {
      base.UnHookViewModel();
      m_color_picker?.UnHookListeners();
    }


    /// <summary>
    /// The m_control_hook flag keeps each handler subscribed at most once, however often this is
    /// called by HolderVisible and the Set methods.
    /// </summary>
    public override void RegisterControlEvents()
    {
      if (m_control_hook == false)
      {
        m_ior_menu_button.MouseUp += OnIORMenuButtonClicked;
        m_pbr_from_files_btn.Click += OnCreatePBRFromFiles;
        m_ior_ud.ValueChanged += OnIORChanged;
        m_add_btn.Click += OnAddClick;
        m_buttons.SelectedIndexChanged += OnMetallicChanged;
        m_roughness_slider.PropertyChanged += RoughnessValueChanged;
        m_opacity_slider.PropertyChanged += OpacityValueChanged;

        m_control_hook = true;
      }
    }


    /// <summary>
    /// Removes exactly the handlers that RegisterControlEvents adds. The flag makes a second call
    /// do nothing.
    /// </summary>
    public override void UnRegisterControlEvents()
    {
      if (m_control_hook == true)
      {
        m_ior_menu_button.MouseUp -= OnIORMenuButtonClicked;
        m_pbr_from_files_btn.Click -= OnCreatePBRFromFiles;
        m_ior_ud.ValueChanged -= OnIORChanged;
        m_add_btn.Click -= OnAddClick;
        m_buttons.SelectedIndexChanged -= OnMetallicChanged;
        m_roughness_slider.PropertyChanged -= RoughnessValueChanged;
        m_opacity_slider.PropertyChanged -= OpacityValueChanged;
        m_control_hook = false;
      }
    }
    #endregion  
    /// <summary>
    /// Lets the user pick one or more image or zip files and passes them to
    /// RdkUtilities.CreatePBRFromFiles with the view model's render content collection, inside a
    /// single undo record.
    /// </summary>
    void OnCreatePBRFromFiles(object sender, EventArgs e)
    {
      OpenFileDialog ofd = new OpenFileDialog() { Title = Rhino.UI.Localization.LocalizeString("Select textures", 1708) };

      FileFilter all_filter = new FileFilter
      {
        Name = Rhino.UI.Localization.LocalizeString("All supported formats", 1709),
        Extensions = new string[] { ".bmp", ".jpg", ".jpeg", ".jpe", ".png", ".tif", ".tiff", ".tga", ".dds", ".hdr", ".hdri", ".exr", ".zip" }
      };
      FileFilter bmp_filter = new FileFilter
      {
        Name = Rhino.UI.Localization.LocalizeString("Windows Bitmap (*.bmp)", 1710),
        Extensions = new string[] { ".bmp" }
      };
      FileFilter jpg_filter = new FileFilter
      {
        Name = Rhino.UI.Localization.LocalizeString("JPEG - JFIF Compliant (*.jpg, *.jpeg, *.jpe)", 1711),
        Extensions = new string[] { ".jpg", ".jpeg", ".jpe" }
      };
      FileFilter png_filter = new FileFilter
      {
        Name = Rhino.UI.Localization.LocalizeString("Portable Network Graphics (*.png)", 1712),
        Extensions = new string[] { ".png" }
      };
      FileFilter tif_filter = new FileFilter
      {
        Name = Rhino.UI.Localization.LocalizeString("Tagged Image File Format (*.tif, *.tiff)", 1713),
        Extensions = new string[] { ".tif", ".tiff" }
      };
      FileFilter tga_filter = new FileFilter
      {
        Name = Rhino.UI.Localization.LocalizeString("Truevision Targa (*.tga)", 1714),
        Extensions = new string[] { ".tga" }
      };
      FileFilter dds_filter = new FileFilter
      {
        Name = Rhino.UI.Localization.LocalizeString("DDS files (*.dds)", 1715),
        Extensions = new string[] { ".dds" }
      };
      FileFilter hdr_filter = new FileFilter
      {
        Name = Rhino.UI.Localization.LocalizeString("HDRi files (*.hdri, *.hdri)", 1716),
        Extensions = new string[] { ".hdr", ".hdri" }
      };
      FileFilter exr_filter = new FileFilter
      {
        Name = Rhino.UI.Localization.LocalizeString("OpenEXR files (*.exr)", 1717),
        Extensions = new string[] { ".exr" }
      };
      FileFilter zip_filter = new FileFilter
      {
        Name = Rhino.UI.Localization.LocalizeString("Zip files (*.zip)", 1718),
        Extensions = new string[] { ".zip" }
      };
      // The combined filter is listed first and then made current, so every supported format is
      // visible when the dialog opens.
      ofd.Filters.Add(all_filter);
      ofd.Filters.Add(bmp_filter);
      ofd.Filters.Add(jpg_filter);
      ofd.Filters.Add(png_filter);
      ofd.Filters.Add(tif_filter);
      ofd.Filters.Add(tga_filter);
      ofd.Filters.Add(dds_filter);
      ofd.Filters.Add(hdr_filter);
      ofd.Filters.Add(exr_filter);
      ofd.Filters.Add(zip_filter);

      ofd.CurrentFilter = all_filter;
      // Multi-select lets a whole texture set be added in one pass.
      ofd.MultiSelect = true;

      // The dialog is modal to the main window. Any result other than OK, such as cancel, ends
      // without changes.
      DialogResult dr = ofd.ShowDialog(RhinoEtoApp.MainWindow);
      if (dr != DialogResult.Ok)
        return;

      // The chosen file names are copied into a StringArray, the collection type that
      // CreatePBRFromFiles takes.
      var paths = new DataSources.StringArray();

      foreach (var path in ofd.Filenames)
        paths.Append(path);

      // An empty selection returns before any undo record is opened.
      if (paths.Count() == 0)
        return;

      // The using block ends the undo record after creation, so all the added textures undo as one
      // step.
      using (ViewModel.NewUndoHelper(Localization.LocalizeString("Add textures to PBR material", 1571)))
      {

        RdkUtilities.CreatePBRFromFiles(0, paths, ViewModel.RenderContentCollection);
      }
    }

    /// <summary>
    /// Fires when the user clicks on the IOR button on
    /// the PBR material UI.
    /// </summary>
    void OnIORMenuButtonClicked(object sender, EventArgs e)
    {
      // Without a view model there is no IOR menu to show.
      if (ViewModel == null)
        return;

      // The menu comes from the view model and is stored in m_menu so that OnIORContextMenuClosed
      // can read the chosen command from it.
      m_menu = ViewModel.Menu;

      if (m_menu != null)
      {
        ContextMenu = m_menu.ContextMenu;

        // Closed is attached before Show, so the handler is in place when the menu closes.
        ContextMenu.Closed += new EventHandler<EventArgs>(OnIORContextMenuClosed);
        ContextMenu.Show();
      }
    }

    /// <summary>
    /// Runs after the IOR menu closes. If a command was chosen, it is converted to an IOR value and
    /// shown in the IOR field; closing with no command leaves the field unchanged. In both cases
    /// the handler is detached and ContextMenu is cleared.
    /// </summary>
    public void OnIORContextMenuClosed(object sender, EventArgs e)
    {
      if (ViewModel == null)
        return;

      if (ContextMenu != null)
      {
        // Removing a new delegate instance works because delegates compare equal by target and
        // method.
        ContextMenu.Closed -= new EventHandler<EventArgs>(OnIORContextMenuClosed);

        if (m_menu.Cmd.HasValue)
        {
          // The chosen command id is cast to ushort, and GetIOR fills ior through its ref
          // argument.
          ushort value = (ushort)m_menu.Cmd;
          double ior = 0.0;
          ViewModel.GetIOR(value, ref ior);

          // Only the IOR field is set here. OnIORChanged, the field's ValueChanged handler, is the
          // code that writes OpacityIOR into the view model.
          m_ior_ud.Value = ior;
        }

        ContextMenu = null;
      }
    }

    /// <summary>
    /// Fires when user clicks on the "Add" parameters button
    /// </summary>
    void OnAddClick(object sender, EventArgs e)
    {
      // Builds a fresh menu on each click: "All", a separator, then one entry per parameter group,
      // labelled through GetLocalizedGroupParamName. Each AddParamCommand receives the view model
      // it acts on.
      if (ViewModel == null)
        return;

      m_context_menu_add = new ContextMenu();
      m_context_menu_add.Items.Add(new AddParamCommand(Localization.LocalizeString("All", 1572), "All", ViewModel));
      m_context_menu_add.Items.AddSeparator();
      m_context_menu_add.Items.Add(new AddParamCommand(GetLocalizedGroupParamName(UIParamGroup.BasicMetalRough), UIParamGroup.BasicMetalRough, ViewModel));
      m_context_menu_add.Items.Add(new AddParamCommand(GetLocalizedGroupParamName(UIParamGroup.Subsurface), UIParamGroup.Subsurface, ViewModel));
      m_context_menu_add.Items.Add(new AddParamCommand(GetLocalizedGroupParamName(UIParamGroup.Specularity), UIParamGroup.Specularity, ViewModel));
      m_context_menu_add.Items.Add(new AddParamCommand(GetLocalizedGroupParamName(UIParamGroup.Anisotropy), UIParamGroup.Anisotropy, ViewModel));
      m_context_menu_add.Items.Add(new AddParamCommand(GetLocalizedGroupParamName(UIParamGroup.Sheen), UIParamGroup.Sheen, ViewModel));
      m_context_menu_add.Items.Add(new AddParamCommand(GetLocalizedGroupParamName(UIParamGroup.Clearcoat), UIParamGroup.Clearcoat, ViewModel));
      m_context_menu_add.Items.Add(new AddParamCommand(GetLocalizedGroupParamName(UIParamGroup.Opacity), UIParamGroup.Opacity, ViewModel));
      m_context_menu_add.Items.Add(new AddParamCommand(GetLocalizedGroupParamName(UIParamGroup.Emission), UIParamGroup.Emission, ViewModel));
      m_context_menu_add.Items.Add(new AddParamCommand(GetLocalizedGroupParamName(UIParamGroup.BumpDisplacement), UIParamGroup.BumpDisplacement, ViewModel));
      m_context_menu_add.Items.Add(new AddParamCommand(GetLocalizedGroupParamName(UIParamGroup.AmbientOcclusion), UIParamGroup.AmbientOcclusion, ViewModel));

      ContextMenu = m_context_menu_add;

      // The menu is shown relative to the parent window, and its Closed handler is attached right
      // after Show.
      ContextMenu.Show(ParentWindow);

      ContextMenu.Closed += new EventHandler<EventArgs>(OnContextMenuClosed);
    }

    /// <summary>
    /// Detaches itself and clears ContextMenu so that the next menu starts from null.
    /// </summary>
    public void OnContextMenuClosed(object sender, EventArgs e)
    {
      if (ContextMenu != null)
      {
        ContextMenu.Closed -= new EventHandler<EventArgs>(OnContextMenuClosed);
        // On Windows only the reference is dropped, and the menu is not disposed.
        if (Rhino.Runtime.HostUtils.RunningOnWindows)
        {
          ContextMenu = null;
          return;
        }
        // the contextMenu creates a NSMenu - and OSX doesn't always release that,
        // (NSGestureRecognizer). So explicitly dispose it after use
        ContextMenu.Dispose();
        ContextMenu = null;
      }
    }

    /// <summary>
    /// The opacity slider reports changes by property name: "Value1" for a new value, and
    /// "OnBeginChange" and "OnEndChanged" around a drag. ViewPortUpdate receives every notification
    /// before any of them is handled.
    /// </summary>
    void OpacityValueChanged(object sender, PropertyChangedEventArgs e)
    {
      if (ViewModel == null)
        return;

      ViewPortUpdate(e);

      if (e.PropertyName.CompareTo("Value1") == 0)
      {
        // The assignment runs under EventPriority.DoNotPropagate. The previous priority returned
        // by SetEventPriority is restored right after, so only this write uses the lowered
        // priority.
        var priority = ViewModel.SetEventPriority(InternalRdkViewModel.EventPriority.DoNotPropagate);
        ViewModel.Opacity = m_opacity_slider.Value1;
        ViewModel.SetEventPriority(priority);
      }

      if (e.PropertyName.Equals("OnBeginChange"))
      {
        // Opening a record at drag start and disposing it at drag end gathers all Value1 writes of
        // one drag into one undo step.
        m_opacity_undo = new InternalRdkViewModel.NewUndoRecord(Rhino.UI.Localization.LocalizeString("PBR Material opacity change", 1929), ViewModel);
      }
      if (e.PropertyName.Equals("OnEndChanged"))
      {
        if (m_opacity_undo != null)
          m_opacity_undo.Dispose();
      }
      // Runs after every notification, so the IOR line hides as soon as opacity reaches 100 and
      // reappears when it drops below.
      EnableDisableControls();

    }

    /// <summary>
    /// Same pattern as OpacityValueChanged, except that the value is rescaled and the IOR line is
    /// not re-evaluated.
    /// </summary>
    void RoughnessValueChanged(object sender, PropertyChangedEventArgs e)
    {
      if (ViewModel == null)
        return;

      ViewPortUpdate(e);

      if (e.PropertyName.CompareTo("Value1") == 0)
      {
        var priority = ViewModel.SetEventPriority(InternalRdkViewModel.EventPriority.DoNotPropagate);
        // Converts the slider's 0 to 100 scale to the view model's 0 to 1; for example, a slider
        // at 35 stores 0.35.
        ViewModel.Roughness = m_roughness_slider.Value1 / 100;
        ViewModel.SetEventPriority(priority);
      }

      if (e.PropertyName.Equals("OnBeginChange"))
      {
        m_roughness_undo = new InternalRdkViewModel.NewUndoRecord(Rhino.UI.Localization.LocalizeString("PBR Material roughness change", 1930), ViewModel);
      }
      if (e.PropertyName.Equals("OnEndChanged"))
      {
        if (m_roughness_undo != null)
          m_roughness_undo.Dispose();
      }
    }

    /// <summary>
    /// Writes the toggle state into Metallic. The icon and tooltip are reset to the normal ones
    /// because a click replaces any varies display that SetMetallic may have shown.
    /// </summary>
    void OnMetallicChanged(object sender, EventArgs e)
    {
      if (ViewModel == null)
        return;

      ViewModel.Metallic = m_metallic_btn.Selected;

      m_metallic_btn.Image = m_metallic_img;
      m_metallic_btn.ToolTip = Localization.LocalizeString("Metallic", 1560);
    }

    /// <summary>
    /// Fires when the IOR value changes.
    /// </summary>
    void OnIORChanged(object sender, EventArgs e)
    {
      if (ViewModel == null)
        return;

      // Copies the IOR field's value into OpacityIOR.
      ViewModel.OpacityIOR = m_ior_ud.Value;
    }
    #endregion

    #region PrimaryMethods
    public override void OnViewModelActivated(object sender, EventArgs e)
    {
      // So it finds the good properties so when a undo or redo happens it knows what to fetch
      string _BaseColor = Rhino.Render.ParameterNames.PhysicallyBased.BaseColor;
      // The color picker is bound to the BaseColor parameter before base activation. DisplayData
      // then fills every control from the view model.
      m_color_picker.SetController(this, _BaseColor, _BaseColor, false);

      base.OnViewModelActivated(sender, e);

      DisplayData();
    }

    /// <summary>
    /// Each recognised property name refreshes only its own control, and other names are handled by
    /// the base alone. EnableDisableControls runs after every change, so the IOR line tracks
    /// opacity.
    /// </summary>
    public override void ViewModelChanged(object sender, PropertyChangedEventArgs e)
    {
      if (ViewModel == null)
        return;

      base.ViewModelChanged(sender, e);

      if (e.PropertyName.Equals("Metallic"))
        SetMetallic();

      if (e.PropertyName.Equals("Roughness"))
        SetRoughness();

      if (e.PropertyName.Equals("Opacity"))
        SetOpacity();

      if (e.PropertyName.Equals("OpacityIOR"))
        SetOpacityIOR();

      EnableDisableControls();
    }

    /// <summary>
    /// Empty override, so the can flag has no effect on this section.
    /// </summary>
    public override void CanVaries(bool can)
    {
    }
    #endregion

    #region UpdateViewModel

    /// <summary>
    /// Sets the Metallic value based on the ViewModel params. If they return null, 
    /// the value is set to Varies. If not, the value is false or true.
    /// </summary>
    void SetMetallic()
    {
      // A null Metallic from the view model is shown as Varies: the toggle is unselected and shows
      // the varies icon and tooltip. Otherwise the toggle follows the value, with the normal icon.
      if (ViewModel == null)
        return;

      // Handlers are detached while Selected is set, so the programmatic change does not run
      // OnMetallicChanged and write the value back.
      UnRegisterControlEvents();

      if (ViewModel.Metallic == null)
      {
        m_metallic_btn.Selected = false;
        m_metallic_btn.Image = m_metallic_img_varies;
        m_metallic_btn.ToolTip = Localization.LocalizeString("Metallic varies", 1883);
      }
      else
      {
        m_metallic_btn.Selected = ViewModel.Metallic.Value;
        m_metallic_btn.Image = m_metallic_img;
        m_metallic_btn.ToolTip = Localization.LocalizeString("Metallic", 1560);
      }

      RegisterControlEvents();
    }

    /// <summary>
    /// Sets the Roughness value based on the ViewModel params. If it returns null, the value
    /// is set to Varies. If not, the value is the value times 100 from the parameter.
    /// </summary>
    void SetRoughness()
    {
      // Converts back to the slider scale, so 0.35 shows as 35. A null roughness puts the slider
      // into its varies state instead. Handlers are detached meanwhile so the write does not echo
      // back.
      if (ViewModel == null)
        return;

      UnRegisterControlEvents();

      if (ViewModel.Roughness != null)
        m_roughness_slider.Value1 = ViewModel.Roughness * 100;
      else
        m_roughness_slider.SetVaries(true);

      RegisterControlEvents();
    }

    /// <summary>
    /// Sets the Opacity value based on the ViewModel params. If it returns null, the value
    /// is set to Varies.
    /// </summary>
    void SetOpacity()
    {
      if (ViewModel == null)
        return;

      UnRegisterControlEvents();

      // Opacity is passed through unscaled. A null value puts the slider into its varies state.
      if (ViewModel.Opacity != null)
        m_opacity_slider.Value1 = ViewModel.Opacity;
      else
        m_opacity_slider.SetVaries(true);

      RegisterControlEvents();
    }

    void SetOpacityIOR()
    {
      if (ViewModel == null)
        return;

      UnRegisterControlEvents();

      // A null OpacityIOR leaves the field's current value in place.
      if (ViewModel.OpacityIOR != null)
        m_ior_ud.Value = (double)ViewModel.OpacityIOR;

      RegisterControlEvents();
    }
    #endregion

    /// <summary>
    /// Hides the IOR line when opacity equals 100 at three-digit precision and shows it otherwise;
    /// for example, 100 hides it and 99.5 shows it. Without an opacity value, visibility stays as
    /// it was. ViewModel is read without a null check, and the callers in this class check it
    /// first.
    /// </summary>
    public override void EnableDisableControls()
    {
      if (ViewModel.Opacity.HasValue == true)
      {
        if (RdkUtilities.Equals3DigitPrecision(100, (double)(ViewModel.Opacity.Value)))
        {
          m_ior_row.Visible = false;
        }
        else
        {
          m_ior_row.Visible = true;
        }
      }

    }

    /// <summary>
    /// The view model refreshes its own data first, then the color picker, then each control is
    /// loaded from the view model. EnableDisableControls runs last so the IOR line matches the
    /// opacity just shown.
    /// </summary>
    public override void DisplayData()
    {
      if (ViewModel == null)
        return;

      ViewModel.DisplayData();
      m_color_picker.DisplayData();


      SetMetallic();
      SetRoughness();
      SetOpacity();
      SetOpacityIOR();
      EnableDisableControls();
    }

    #region Static

    /// <summary>
    /// Maps a parameter group id to its menu label for OnAddClick. Matching uses string Equals on
    /// param, so a null argument throws NullReferenceException.
    /// </summary>
    public static string GetLocalizedGroupParamName(string param)
    {
      if (param.Equals(UIParamGroup.BasicMetalRough))
        return Localization.LocalizeString("Base Color /  Metallic / Roughness", 1573);
      else if (param.Equals(UIParamGroup.Subsurface))
        return Localization.LocalizeString("Subsurface", 1574);
      else if (param.Equals(UIParamGroup.Specularity))
        return Localization.LocalizeString("Specularity", 1575);
      else if (param.Equals(UIParamGroup.Anisotropy))
        return Localization.LocalizeString("Anisotropy", 1576);
      else if (param.Equals(UIParamGroup.Sheen))
        return Localization.LocalizeString("Sheen", 1577);
      else if (param.Equals(UIParamGroup.Clearcoat))
        return Localization.LocalizeString("Clearcoat", 1578);
      else if (param.Equals(UIParamGroup.Opacity))
        return Localization.LocalizeString("Opacity", 1579);
      else if (param.Equals(UIParamGroup.Emission))
        return Localization.LocalizeString("Emission", 1580);
      else if (param.Equals(UIParamGroup.BumpDisplacement))
        return Localization.LocalizeString("Bump / Normal and displacement", 1474);
      else if (param.Equals(UIParamGroup.AmbientOcclusion))
        return Localization.LocalizeString("Ambient Occlusion", 1582);
      // An unrecognised group id yields an empty label.
      return "";
    }

    /// <summary>
    /// Normal-length labels are meant to be read inside their group, so several parameters share
    /// plain words such as "Amount", "Tint" or "Roughness". Specular returns "F0" unlocalized here
    /// and in the Small and Tiny variants.
    /// </summary>
    public static string GetLocalizedParamNameNormal(string param)
    {
      if (param.Equals(ParameterNames.PhysicallyBased.BaseColor))
        return Localization.LocalizeString("Base Color", 1583);
      else if (param.Equals(ParameterNames.PhysicallyBased.Subsurface))
        return Localization.LocalizeString("Amount", 1585);
      else if (param.Equals(ParameterNames.PhysicallyBased.SubsurfaceScatteringColor))
        return Localization.LocalizeString("Scattering Color", 1587);
      else if (param.Equals(ParameterNames.PhysicallyBased.SubsurfaceScatteringRadius))
        return Localization.LocalizeString("Scattering Radius", 1588);
      else if (param.Equals(ParameterNames.PhysicallyBased.Specular))
        return "F0";
      else if (param.Equals(ParameterNames.PhysicallyBased.SpecularTint))
        return Localization.LocalizeString("Tint", 1590);
      else if (param.Equals(ParameterNames.PhysicallyBased.Metallic))
        return Localization.LocalizeString("Metallic", 1591);
      else if (param.Equals(ParameterNames.PhysicallyBased.Roughness))
        return Localization.LocalizeString("Roughness", 1592);
      else if (param.Equals(ParameterNames.PhysicallyBased.Anisotropic))
        return Localization.LocalizeString("Amount", 1593);
      else if (param.Equals(ParameterNames.PhysicallyBased.AnisotropicRotation))
        return Localization.LocalizeString("Rotation", 1595);
      else if (param.Equals(ParameterNames.PhysicallyBased.Sheen))
        return Localization.LocalizeString("Amount", 1596);
      else if (param.Equals(ParameterNames.PhysicallyBased.SheenTint))
        return Localization.LocalizeString("Tint", 1598);
      else if (param.Equals(ParameterNames.PhysicallyBased.Clearcoat))
        return Localization.LocalizeString("Amount", 1599);
      else if (param.Equals(ParameterNames.PhysicallyBased.ClearcoatRoughness))
        return Localization.LocalizeString("Roughness", 1601);
      else if (param.Equals(ParameterNames.PhysicallyBased.ClearcoatBump))
        return Localization.LocalizeString("Bump / Normal", 1536);
      else if (param.Equals(ParameterNames.PhysicallyBased.OpacityIor))
        return Localization.LocalizeString("IOR", 885);
      else if (param.Equals(ParameterNames.PhysicallyBased.Opacity))
        return Localization.LocalizeString("Amount", 1604);
      else if (param.Equals(ParameterNames.PhysicallyBased.OpacityRoughness))
        return Localization.LocalizeString("Roughness", 1360);
      else if (param.Equals(ParameterNames.PhysicallyBased.Emission))
        return Localization.LocalizeString("Color", 1607);
      else if (param.Equals(RdkPBRMaterialViewModel.EmissionMultiplierParamName))
        return Localization.LocalizeString("Intensity", 1861);
      else if (param.Equals(ParameterNames.PhysicallyBased.AmbientOcclusion))
        return Localization.LocalizeString("Ambient Occlusion Map", 1611);
      else if (param.Equals(ParameterNames.PhysicallyBased.Displacement))
        return Localization.LocalizeString("Displacement Map", 1612);
      else if (param.Equals(ParameterNames.PhysicallyBased.Bump))
        return Localization.LocalizeString("Bump / Normal Map", 1581);
      else if (param.Equals(ParameterNames.PhysicallyBased.Alpha))
        return Localization.LocalizeString("Alpha", 663);
      else if (param.Equals(RdkPBRMaterialViewModel.AlphTransparencyParamName))
        return Localization.LocalizeString("Alpha transparency", 676);
      // Any name not listed yields an empty string.
      return "";
    }

    /// <summary>
    /// Long labels carry their group, so a label stands alone; for example, the clearcoat roughness
    /// parameter reads "Clearcoat Roughness" here but "Roughness" in the normal set.
    /// </summary>
    public static string GetLocalizedParamNameLong(string param)
    {
      if (param.Equals(ParameterNames.PhysicallyBased.BaseColor))
        return Localization.LocalizeString("Base Color", 1614);
      else if (param.Equals(ParameterNames.PhysicallyBased.Subsurface))
        return Localization.LocalizeString("Subsurface", 1616);
      else if (param.Equals(ParameterNames.PhysicallyBased.SubsurfaceScatteringColor))
        return Localization.LocalizeString("Subsurface Scattering Color", 1617);
      else if (param.Equals(ParameterNames.PhysicallyBased.SubsurfaceScatteringRadius))
        return Localization.LocalizeString("Subsurface Scattering Radius", 1618);
      else if (param.Equals(ParameterNames.PhysicallyBased.Specular))
        return Localization.LocalizeString("Specular F0", 1619);
      else if (param.Equals(ParameterNames.PhysicallyBased.SpecularTint))
        return Localization.LocalizeString("Specular Tint", 1620);
      else if (param.Equals(ParameterNames.PhysicallyBased.Metallic))
        return Localization.LocalizeString("Metallic", 1621);
      else if (param.Equals(ParameterNames.PhysicallyBased.Roughness))
        return Localization.LocalizeString("Roughness", 1622);
      else if (param.Equals(ParameterNames.PhysicallyBased.Anisotropic))
        return Localization.LocalizeString("Anisotropic", 1623);
      else if (param.Equals(ParameterNames.PhysicallyBased.AnisotropicRotation))
        return Localization.LocalizeString("Anisotropic Rotation", 1625);
      else if (param.Equals(ParameterNames.PhysicallyBased.Sheen))
        return Localization.LocalizeString("Sheen", 1626);
      else if (param.Equals(ParameterNames.PhysicallyBased.SheenTint))
        return Localization.LocalizeString("Sheen Tint", 1628);
      else if (param.Equals(ParameterNames.PhysicallyBased.Clearcoat))
        return Localization.LocalizeString("Clearcoat", 1629);
      else if (param.Equals(ParameterNames.PhysicallyBased.ClearcoatRoughness))
        return Localization.LocalizeString("Clearcoat Roughness", 1631);
      else if (param.Equals(ParameterNames.PhysicallyBased.ClearcoatBump))
        return Localization.LocalizeString("Clearcoat Bump / Normal", 1584);
      else if (param.Equals(ParameterNames.PhysicallyBased.Opacity))
        return Localization.LocalizeString("Opacity", 1634);
      else if (param.Equals(ParameterNames.PhysicallyBased.OpacityIor))
        return Localization.LocalizeString("Opacity IOR", 1388);
      else if (param.Equals(ParameterNames.PhysicallyBased.OpacityRoughness))
        return Localization.LocalizeString("Opacity Roughness", 1636);
      else if (param.Equals(ParameterNames.PhysicallyBased.Emission))
        return Localization.LocalizeString("Emission", 1637);
      else if (param.Equals(RdkPBRMaterialViewModel.EmissionMultiplierParamName))
        return Localization.LocalizeString("Intensity", 1862);
      else if (param.Equals(ParameterNames.PhysicallyBased.AmbientOcclusion))
        return Localization.LocalizeString("Ambient Occlusion Map", 1641);
      else if (param.Equals(ParameterNames.PhysicallyBased.Displacement))
        return Localization.LocalizeString("Displacement Map", 1642);
      else if (param.Equals(ParameterNames.PhysicallyBased.Bump))
        return Localization.LocalizeString("Bump / Normal Map", 1586);
      else if (param.Equals(ParameterNames.PhysicallyBased.Alpha))
        return Localization.LocalizeString("Alpha", 688);
      else if (param.Equals(RdkPBRMaterialViewModel.AlphTransparencyParamName))
        return Localization.LocalizeString("Alpha transparency", 814);
      // Any name not listed yields an empty string.
      return "";
    }

    /// <summary>
    /// Small labels shorten the normal ones with abbreviations such as "Sc. Color" and "Amb. Oc.
    /// Map" for narrow layouts.
    /// </summary>
    public static string GetLocalizedParamNameSmall(string param)
    {
      if (param.Equals(ParameterNames.PhysicallyBased.BaseColor))
        return Localization.LocalizeString("Base Color", 1644);
      else if (param.Equals(ParameterNames.PhysicallyBased.Subsurface))
        return Localization.LocalizeString("Amount", 1646);
      else if (param.Equals(ParameterNames.PhysicallyBased.SubsurfaceScatteringColor))
        return Localization.LocalizeString("Sc. Color", 1648);
      else if (param.Equals(ParameterNames.PhysicallyBased.SubsurfaceScatteringRadius))
        return Localization.LocalizeString("Sc. Radius", 1649);
      else if (param.Equals(ParameterNames.PhysicallyBased.Specular))
        return "F0";
      else if (param.Equals(ParameterNames.PhysicallyBased.SpecularTint))
        return Localization.LocalizeString("Tint", 1651);
      else if (param.Equals(ParameterNames.PhysicallyBased.Metallic))
        return Localization.LocalizeString("Metallic", 1652);
      else if (param.Equals(ParameterNames.PhysicallyBased.Roughness))
        return Localization.LocalizeString("Roughness", 1653);
      else if (param.Equals(ParameterNames.PhysicallyBased.Anisotropic))
        return Localization.LocalizeString("Amount", 1654);
      else if (param.Equals(ParameterNames.PhysicallyBased.AnisotropicRotation))
        return Localization.LocalizeString("Rotation", 1656);
      else if (param.Equals(ParameterNames.PhysicallyBased.Sheen))
        return Localization.LocalizeString("Amount", 1657);
      else if (param.Equals(ParameterNames.PhysicallyBased.SheenTint))
        return Localization.LocalizeString("Tint", 1659);
      else if (param.Equals(ParameterNames.PhysicallyBased.Clearcoat))
        return Localization.LocalizeString("Amount", 1660);
      else if (param.Equals(ParameterNames.PhysicallyBased.ClearcoatRoughness))
        return Localization.LocalizeString("Roughness", 1662);
      else if (param.Equals(ParameterNames.PhysicallyBased.ClearcoatBump))
        return Localization.LocalizeString("Bump / Normal", 1589);
      else if (param.Equals(ParameterNames.PhysicallyBased.OpacityIor))
        return Localization.LocalizeString("IOR", 1396);
      else if (param.Equals(ParameterNames.PhysicallyBased.Opacity))
        return Localization.LocalizeString("Amount", 1665);
      else if (param.Equals(ParameterNames.PhysicallyBased.OpacityRoughness))
        return Localization.LocalizeString("Rough.", 1667);
      else if (param.Equals(ParameterNames.PhysicallyBased.Emission))
        return Localization.LocalizeString("Color", 1668);
      else if (param.Equals(RdkPBRMaterialViewModel.EmissionMultiplierParamName))
        return Localization.LocalizeString("Intensity", 1863);
      else if (param.Equals(ParameterNames.PhysicallyBased.AmbientOcclusion))
        return Localization.LocalizeString("Amb. Oc. Map", 1672);
      else if (param.Equals(ParameterNames.PhysicallyBased.Displacement))
        return Localization.LocalizeString("Disp. Map", 1673);
      else if (param.Equals(ParameterNames.PhysicallyBased.Bump))
        return Localization.LocalizeString("Bump / Normal", 1594);
      else if (param.Equals(ParameterNames.PhysicallyBased.Alpha))
        return Localization.LocalizeString("Alpha", 819);
      else if (param.Equals(RdkPBRMaterialViewModel.AlphTransparencyParamName))
        return Localization.LocalizeString("Alpha trans.", 826);
      // Any name not listed yields an empty string.
      return "";
    }

    /// <summary>
    /// Tiny labels are the shortest set, mostly abbreviations of a few letters such as "Col.",
    /// "Amnt." and "Rough.".
    /// </summary>
    public static string GetLocalizedParamNameTiny(string param)
    {
      if (param.Equals(ParameterNames.PhysicallyBased.BaseColor))
        return Localization.LocalizeString("Col.", 1675);
      else if (param.Equals(ParameterNames.PhysicallyBased.Subsurface))
        return Localization.LocalizeString("Amnt.", 1677);
      else if (param.Equals(ParameterNames.PhysicallyBased.SubsurfaceScatteringColor))
        return Localization.LocalizeString("S.Col", 1679);
      else if (param.Equals(ParameterNames.PhysicallyBased.SubsurfaceScatteringRadius))
        return Localization.LocalizeString("S.Rad", 1680);
      else if (param.Equals(ParameterNames.PhysicallyBased.Specular))
        return "F0";
      else if (param.Equals(ParameterNames.PhysicallyBased.SpecularTint))
        return Localization.LocalizeString("Tint", 1682);
      else if (param.Equals(ParameterNames.PhysicallyBased.Metallic))
        return Localization.LocalizeString("Met.", 1683);
      else if (param.Equals(ParameterNames.PhysicallyBased.Roughness))
        return Localization.LocalizeString("Rough.", 1684);
      else if (param.Equals(ParameterNames.PhysicallyBased.Anisotropic))
        return Localization.LocalizeString("Amnt.", 1685);
      else if (param.Equals(ParameterNames.PhysicallyBased.AnisotropicRotation))
        return Localization.LocalizeString("Rot.", 1687);
      else if (param.Equals(ParameterNames.PhysicallyBased.Sheen))
        return Localization.LocalizeString("Amnt.", 1688);
      else if (param.Equals(ParameterNames.PhysicallyBased.SheenTint))
        return Localization.LocalizeString("Tint", 1690);
      else if (param.Equals(ParameterNames.PhysicallyBased.Clearcoat))
        return Localization.LocalizeString("Amnt.", 1691);
      else if (param.Equals(ParameterNames.PhysicallyBased.ClearcoatRoughness))
        return Localization.LocalizeString("Rough.", 1693);
      else if (param.Equals(ParameterNames.PhysicallyBased.ClearcoatBump))
        return Localization.LocalizeString("Bump / Normal", 1597);
      else if (param.Equals(ParameterNames.PhysicallyBased.OpacityIor))
        return Localization.LocalizeString("IOR", 1397);
      else if (param.Equals(ParameterNames.PhysicallyBased.Opacity))
        return Localization.LocalizeString("Amnt.", 1696);
      else if (param.Equals(ParameterNames.PhysicallyBased.OpacityRoughness))
        return Localization.LocalizeString("Rough.", 1398);
      else if (param.Equals(ParameterNames.PhysicallyBased.Emission))
        return Localization.LocalizeString("Col.", 1699);
      else if (param.Equals(RdkPBRMaterialViewModel.EmissionMultiplierParamName))
        return Localization.LocalizeString("Int.", 1864);
      else if (param.Equals(ParameterNames.PhysicallyBased.AmbientOcclusion))
        return Localization.LocalizeString("A.O. Map", 1703);
      else if (param.Equals(ParameterNames.PhysicallyBased.Displacement))
        return Localization.LocalizeString("D. Map", 1704);
      else if (param.Equals(ParameterNames.PhysicallyBased.Bump))
        return Localization.LocalizeString("B/N Map", 1705);
      else if (param.Equals(ParameterNames.PhysicallyBased.Alpha))
        return Localization.LocalizeString("Alpha", 884);
      else if (param.Equals(RdkPBRMaterialViewModel.AlphTransparencyParamName))
        return Localization.LocalizeString("Alpha Tr.", 1418);
      // Any name not listed yields an empty string.
      return "";

    }
    #endregion
  }
}
