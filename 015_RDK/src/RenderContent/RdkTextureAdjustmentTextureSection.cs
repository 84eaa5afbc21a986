/*
 * Builds the editor panel for a texture adjustment content: an input texture sub-node, plus
 * clamping, color adjustment and flip controls. On Windows each group is drawn as a header label
 * with a divider line; on macOS each group sits in a group box. Data moves both ways. Control
 * events write into ViewModel properties, and ViewModel property notifications reach
 * ViewModelChanged, which calls a setter that refreshes one control. Each setter unhooks the
 * control events around its write, so filling in a control does not echo back into the ViewModel.
 * On activation, the sub-node is prepared first, then every value is displayed, and then the
 * clamp-dependent controls are enabled or disabled from the clamp checkbox.
 */
using Eto.Drawing;
using Eto.Forms;
using RDK.Controls;
using Rhino.Render;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.UI.Controls;
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using static Rhino.UI.Localization;

namespace RDK.RenderContent
{
  /// <summary>
  /// Fixed type GUID for this section; ViewModelId below pairs the section with its view model by
  /// reading that type's GUID the same way.
  /// </summary>
  [Guid("AE8251D8-4701-4A7F-8271-83A1DCF40FE2")]
  class RdkTextureAdjustmentTextureSection : TextureAdjustmentTextureSection
  {
    /// <summary>
    /// Type.GUID returns the value of the Guid attribute on the view model class, so this id stays
    /// stable across runs.
    /// </summary>
    public override Guid ViewModelId => typeof(RdkTextureAdjustmentTextureViewModel).GUID;
    /// <summary>
    /// The first string is the untranslated caption; the second is its localized form looked up by
    /// number.
    /// </summary>
    public override LocalizeStringPair Caption => new LocalizeStringPair("Adjustment Texture Section", LocalizeString("Adjustment Texture Section", 1828));
    /// <summary>
    /// Fixed height this section reports to its host.
    /// </summary>
    public override int SectionHeight => 200;

    /// <summary>
    /// Controls must exist before the layout is built, because InitializeLayout places the fields
    /// created by InitializeComponents; reversing the two calls would put null controls in the
    /// tables.
    /// </summary>
    public RdkTextureAdjustmentTextureSection()
    {
      InitializeComponents();
      InitializeLayout();
      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }

    #region Section Creation

    /// <summary>
    /// The four header labels are created only on Windows; on macOS they stay null and are never
    /// placed.
    /// </summary>
    private Label m_clamping_lb, m_geometry_lb, m_min_lb, m_max_lb, m_gamma_lb, m_multiplier_lb, m_gain_lb,
                  m_saturation_lb, m_hue_shift_lb, m_input_lb, m_color_adjustment_lb;
    private CheckBox m_clamp_cb, m_grayscale_cb, m_invert_cb, m_scale_to_clamp_range_cb, m_flip_vertically_cb, m_flip_horizontally_cb;
    private NumericUpDownWithUnitParsing m_min_ud, m_max_ud, m_gamma_ud, m_multiplier_ud, m_gain_ud, m_saturation_ud, m_hue_shift_ud;
    /// <summary>
    /// Divider lines drawn beside the Windows header labels; null on macOS.
    /// </summary>
    private Divider m_line1, m_line2, m_line3, m_line4;
    /// <summary>
    /// Group boxes used only on macOS; null on Windows.
    /// </summary>
    private GroupBox m_input_group, m_clamping_group, m_color_adjustement_group, m_geometry_group;
    /// <summary>
    /// The input texture picker; this section creates it and disposes it.
    /// </summary>
    private SubNodeCtrl m_input_texture_subnode;
    /// <summary>
    /// Set once Dispose has run, so later calls return at once.
    /// </summary>
    private bool bDisposed;

    /// <summary>
    /// Releases the sub-node control a single time, then lets the base class finish; a repeated
    /// call exits before reaching base.Dispose again.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (bDisposed) { return; }

      //
      // UI
      //

      if (m_input_texture_subnode != null)
      {
        m_input_texture_subnode.Dispose();
        // Clearing the field makes the null-conditional calls in HookViewModel and UnHookViewModel
        // skip the disposed control.
        m_input_texture_subnode = null;
      }

      bDisposed = true;

      base.Dispose(disposing);
    }

    /// <summary>
    /// Creates the platform header controls first, then the controls shared by both layouts.
    /// </summary>
    private void InitializeComponents()
    {
      //
      // WINDOWS
      //

      if (HostUtils.RunningOnWindows)
      {
        // Twenty wide and one tall, so each divider is a thin horizontal rule beside its label.
        var divider_size = new Size(20, 1);

        m_line1 = new Divider { ForceHorizontalLine = true, Size = divider_size };
        m_line2 = new Divider { ForceHorizontalLine = true, Size = divider_size };
        m_line3 = new Divider { ForceHorizontalLine = true, Size = divider_size };
        m_line4 = new Divider { ForceHorizontalLine = true, Size = divider_size };

        m_input_lb = new Label { Text = LocalizeString("Input", 1831), VerticalAlignment = VerticalAlignment.Center, Wrap = WrapMode.None };

        m_clamping_lb = new Label { Text = LocalizeString("Clamping", 397), VerticalAlignment = VerticalAlignment.Center, Wrap = WrapMode.None };

        m_color_adjustment_lb = new Label { Text = LocalizeString("Color adjustment", 402), VerticalAlignment = VerticalAlignment.Center, Wrap = WrapMode.None };

        m_geometry_lb = new Label { Text = LocalizeString("Geometry", 1832), VerticalAlignment = VerticalAlignment.Center, Wrap = WrapMode.None };
      }

      //
      // MACOS
      //

      if (HostUtils.RunningOnOSX)
      {
        // All four group boxes share the normal system font so their titles match.
        Font font = Rhino.Resources.EtoFonts.NormalFont;

        m_input_group = new GroupBox { Font = font, Text = LocalizeString("Input", 1833) };

        m_clamping_group = new GroupBox { Font = font, Text = LocalizeString("Clamping", 1322) };

        m_color_adjustement_group = new GroupBox { Font = font, Text = LocalizeString("Color adjustment", 1323) };

        m_geometry_group = new GroupBox { Font = font, Text = LocalizeString("Geometry", 1834) };
      }

      //
      // CROSS-PLATFORM
      //

      m_input_texture_subnode = new SubNodeCtrl(string.Empty, ContentUuids.TextureAdjustmentTextureType, this, "input-texture", false, false, false, true, false);

      // Only the Min label is right-aligned; it sits in a scaling cell, so right alignment keeps
      // it next to its spin box.
      m_min_lb = new Label { Text = LocalizeString("Min:", 398), TextAlignment = TextAlignment.Right, VerticalAlignment = VerticalAlignment.Center, Wrap = WrapMode.None };

      m_max_lb = new Label { Text = LocalizeString("Max:", 399), VerticalAlignment = VerticalAlignment.Center, Wrap = WrapMode.None };

      // The checkbox allows a null (indeterminate) state only while CanVary is set; CanVaries
      // re-applies this later.
      m_clamp_cb = new CheckBox { ThreeState = CanVary, Text = LocalizeString("Clamp", 400) };

      m_scale_to_clamp_range_cb = new CheckBox { ThreeState = CanVary, Text = LocalizeString("Scale to clamp range", 401) };

      // Min and Max both cover 0 to 1 in steps of 0.1. The alternate text "Varies" is shown
      // instead of a number when a setter finds a null value.
      m_min_ud = new NumericUpDownWithUnitParsing(true)
      {
        MinValue = 0.0,
        MaxValue = 1.0,
        DecimalPlaces = 1,
        Increment = 0.1,
        AlternateText = LocalizeString("Varies", 1315),
        ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.Always,
        TextAlignment = TextAlignment.Left,
        EscKeyDeletesValue = false
      };

      m_max_ud = new NumericUpDownWithUnitParsing(true)
      {
        MinValue = 0.0,
        MaxValue = 1.0,
        DecimalPlaces = 1,
        Increment = 0.1,
        AlternateText = LocalizeString("Varies", 1316),
        ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.Always,
        TextAlignment = TextAlignment.Left,
        EscKeyDeletesValue = false
      };

      m_gamma_lb = new Label { Text = LocalizeString("Gamma:", 403), VerticalAlignment = VerticalAlignment.Center, Wrap = WrapMode.None };

      m_multiplier_lb = new Label { Text = LocalizeString("Multiplier:", 404), VerticalAlignment = VerticalAlignment.Center, Wrap = WrapMode.None };

      m_gain_lb = new Label { Text = LocalizeString("Gain:", 405), VerticalAlignment = VerticalAlignment.Center, Wrap = WrapMode.None };

      m_saturation_lb = new Label { Text = LocalizeString("Saturation:", 406), VerticalAlignment = VerticalAlignment.Center, Wrap = WrapMode.None };

      m_hue_shift_lb = new Label { Text = LocalizeString("Hue shift:", 407), VerticalAlignment = VerticalAlignment.Center, Wrap = WrapMode.None };

      m_invert_cb = new CheckBox { ThreeState = CanVary, Text = LocalizeString("Invert", 408) };

      m_grayscale_cb = new CheckBox { ThreeState = CanVary, Text = LocalizeString("Grayscale", 409) };

      // Gamma is kept between 0.2 and 5.0, so a zero or negative gamma cannot be entered.
      m_gamma_ud = new NumericUpDownWithUnitParsing(true)
      {
        MinValue = 0.2,
        MaxValue = 5.0,
        DecimalPlaces = 1,
        Increment = 0.1,
        AlternateText = LocalizeString("Varies", 1317),
        ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.Always,
        TextAlignment = TextAlignment.Left,
        EscKeyDeletesValue = false
      };

      // Only a lower bound of 0 is set for the multiplier here; no upper bound is given.
      m_multiplier_ud = new NumericUpDownWithUnitParsing(true)
      {
        MinValue = 0.0,
        DecimalPlaces = 1,
        Increment = 0.1,
        AlternateText = LocalizeString("Varies", 1318),
        ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.Always,
        TextAlignment = TextAlignment.Left,
        EscKeyDeletesValue = false
      };

      // Gain covers 0 to 1, like Min and Max.
      m_gain_ud = new NumericUpDownWithUnitParsing(true)
      {
        MinValue = 0.0,
        MaxValue = 1.0,
        DecimalPlaces = 1,
        Increment = 0.1,
        AlternateText = LocalizeString("Varies", 1319),
        ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.Always,
        TextAlignment = TextAlignment.Left,
        EscKeyDeletesValue = false
      };

      // Saturation covers 0 to 10 in steps of 0.1.
      m_saturation_ud = new NumericUpDownWithUnitParsing(true)
      {
        MinValue = 0.0,
        MaxValue = 10.0,
        DecimalPlaces = 1,
        Increment = 0.1,
        AlternateText = LocalizeString("Varies", 1320),
        ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.Always,
        TextAlignment = TextAlignment.Left,
        EscKeyDeletesValue = false
      };

      // Hue shift is entered in degrees from -360 to 360 in whole-degree steps; it is converted to
      // radians before it reaches the ViewModel.
      m_hue_shift_ud = new NumericUpDownWithUnitParsing(true)
      {
        MinValue = -360.0,
        MaxValue = 360.0,
        DecimalPlaces = 1,
        Increment = 1.0,
        AlternateText = LocalizeString("Varies", 1321),
        ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.Always,
        TextAlignment = TextAlignment.Left,
        EscKeyDeletesValue = false
      };

      // The two flip checkboxes are three-state under the same CanVary rule as the other
      // checkboxes.
      m_flip_vertically_cb = new CheckBox { ThreeState = CanVary, Text = LocalizeString("Flip vertically", 1829) };

      m_flip_horizontally_cb = new CheckBox { ThreeState = CanVary, Text = LocalizeString("Flip horizontally", 1830) };
    }

    /// <summary>
    /// Builds the inner tables once and then wraps them for the platform. The clamping, color and
    /// geometry tables are shared between the two branches. If neither platform test passes,
    /// Content is never assigned.
    /// </summary>
    private void InitializeLayout()
    {
      // Each checkbox gets a one-row table of its own so it can sit in a scaling cell of the
      // clamping grid.
      TableLayout button_layout = new TableLayout
      {
        Rows = { new TableRow(m_clamp_cb)},
      };

      TableLayout sub_button_layout = new TableLayout
      {
        Rows = { new TableRow(m_scale_to_clamp_range_cb) },
      };

      // Both cells here scale, while the Max table uses plain cells, so the Min pair spreads
      // across its half of the row.
      TableLayout min_vlayout = new TableLayout
      {
        Spacing = new Size(5, 5),
        Rows
        = {
          new TableRow
          (
            new TableCell(m_min_lb, true), new TableCell(m_min_ud, true)
          ),
        },
      };

      TableLayout max_vlayout = new TableLayout
      {
        Spacing = new Size(5, 5),
        Rows
        = {
          new TableRow
          (
            m_max_lb, m_max_ud
          ),
        },
      };

      // Two by two grid: the Clamp and Scale checkboxes on top, the Min and Max pairs below.
      TableLayout clamping_layout = new TableLayout
      {
        Spacing = new Size(5, 5),
        Rows
        = {
          new TableRow
          (
            new TableCell(button_layout, true), new TableCell(sub_button_layout, true)
          ),
          new TableRow
          (
            new TableCell(min_vlayout, true), new TableCell(max_vlayout, true)
          ),
        },
      };

      TableLayout invert_layout = new TableLayout
      {
        Rows = { new TableRow(m_invert_cb) },
      };

      TableLayout gray_scale_layout = new TableLayout
      {
        Rows = { new TableRow(m_grayscale_cb) },
      };

      // Three rows of four cells. For example, the first row is Invert, Grayscale, the Gamma label
      // and the Gamma box; label and box pairs fill the other rows.
      TableLayout ca_layout = new TableLayout
      {
        Spacing = new Size(5, 5),
        Rows
        = {
          new TableRow
          (
            new TableCell(invert_layout, true), new TableCell(gray_scale_layout, true), new TableCell(m_gamma_lb, true), new TableCell(m_gamma_ud, true)
          ),
          new TableRow
          (
            new TableCell(m_multiplier_lb, true), new TableCell(m_multiplier_ud, true), new TableCell(m_gain_lb, true), new TableCell(m_gain_ud, true)
          ),
          new TableRow
          (
            new TableCell(m_saturation_lb, true), new TableCell(m_saturation_ud, true), new TableCell(m_hue_shift_lb, true), new TableCell(m_hue_shift_ud, true)
          )
        },
      };

      // One row holding both flip checkboxes, each in a scaling cell.
      TableLayout geometry_layout = new TableLayout
      {
        Spacing = new Size(5, 5),
        Rows
        = {
          new TableRow(new TableCell(m_flip_vertically_cb, true), new TableCell(m_flip_horizontally_cb, true))
        },
      };

      // On Windows, each group is a header row (label and divider) stacked above that group's
      // content table.
      if (HostUtils.RunningOnWindows)
      {
        TableLayout color_layout = new TableLayout
        {
          Spacing = new Size(5, 5),
          Rows
          = {
            new TableRow(m_color_adjustment_lb, m_line2),
          },
        };

        TableLayout clamping_layout_style = new TableLayout
        {
          Spacing = new Size(5, 5),
          Rows
          = {
            new TableRow(m_clamping_lb, m_line1),
          },
        };

        TableLayout input_layout = new TableLayout
        {
          Spacing = new Size(5, 5),
          Rows
          =
          {
            new TableRow(m_input_lb, m_line3)
          },
        };

        TableLayout geometry_layout_style = new TableLayout
        {
          Spacing = new Size(5, 5),
          Rows
          = {
            new TableRow(m_geometry_lb, m_line4),
          },
        };

        TableLayout input_content_layout = new TableLayout
        {
          Spacing = new Size(5, 5),
          Rows
          =
          {
            new TableRow(input_layout),
            new TableRow(m_input_texture_subnode)
          },
        };

        TableLayout clamping_content_layout = new TableLayout
        {
          Spacing = new Size(5, 5),
          Rows
          = {
            new TableRow(clamping_layout_style),
            new TableRow(clamping_layout)
          },
        };

        TableLayout color_content_layout = new TableLayout
        {
          Spacing = new Size(5, 5),
          Rows
          = {
            new TableRow(color_layout),
            new TableRow(ca_layout)
          }
        };

        TableLayout geometry_content_layout = new TableLayout
        {
          Spacing = new Size(5, 5),
          Rows
          = {
            new TableRow(geometry_layout_style),
            new TableRow(geometry_layout)
          },
        };

        // The trailing null row is an empty Eto row that takes up spare height, which keeps the
        // four groups packed at the top.
        Content = new TableLayout
        {
          Padding = m_table_padding,
          Spacing = new Size(0, 10),
          Rows
          = {
            new TableRow(input_content_layout),
            new TableRow(clamping_content_layout),
            new TableRow(color_content_layout),
            new TableRow(geometry_content_layout),
            null,
          }
        };
      }

      // On macOS, the same inner tables go inside group boxes instead of under header rows; the
      // trailing null rows again absorb extra height.
      if (HostUtils.RunningOnOSX)
      {
        // Top padding needed to account for space lost to group box label overlap.
        TableLayout input_group_layout = new TableLayout
        {
          Padding = new Padding(0, 6, 0, 0),
          Spacing = new Size(5, 5),
          Rows
          = {
            new TableRow(m_input_texture_subnode),
            null
          }
        };

        // Top padding needed to account for space lost to group box label overlap.
        TableLayout clamping_group_layout = new TableLayout
        {
          Padding = new Padding(0, 6, 0, 0),
          Spacing = new Size(5, 5),
          Rows
          = {
            new TableRow(clamping_layout),
            null
          }
        };

        // Top padding needed to account for space lost to group box label overlap.
        TableLayout color_adjustement_group_layout = new TableLayout
        {
          Padding = new Padding(0, 6, 0, 0),
          Spacing = new Size(5, 5),
          Rows
          = {
            new TableRow(ca_layout),
            null
          }
        };

        // Top padding needed to account for space lost to group box label overlap.
        TableLayout geometry_group_layout = new TableLayout
        {
          Padding = new Padding(0, 6, 0, 0),
          Spacing = new Size(5, 5),
          Rows
          = {
            new TableRow(geometry_layout),
            null
          }
        };

        // Each group box gets its padded table; the sub-node control is placed directly in the
        // input group here, not under a header row.
        m_input_group.Content = input_group_layout;
        m_clamping_group.Content = clamping_group_layout;
        m_color_adjustement_group.Content = color_adjustement_group_layout;
        m_geometry_group.Content = geometry_group_layout;

        // Tighter spacing than on Windows, because the group box frames already separate the
        // groups.
        Content = new TableLayout
        {
          Spacing = new Size(0, 2),
          Rows
          = {
            new TableRow(m_input_group),
            new TableRow(m_clamping_group),
            new TableRow(m_color_adjustement_group),
            new TableRow(m_geometry_group),
            null
          }
        };
      }
    }

    #endregion

    #region Events

    private void OnLoadComplete(object sender, EventArgs e)
    {
    }

    private void OnUnLoad(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// The base class hooks the section's ViewModel, then the sub-node starts listening for its own
    /// changes.
    /// </summary>
    public override void HookViewModel()
    {
      base.HookViewModel();
      m_input_texture_subnode?.HookListeners();
    }

    /// <summary>
    /// Mirrors HookViewModel, detaching the base listeners and then the sub-node listeners.
    /// </summary>
    public override void UnHookViewModel()
    {
      base.UnHookViewModel();
      m_input_texture_subnode?.UnHookListeners();
    }

    /// <summary>
    /// The m_control_hook flag makes repeated calls harmless; without it, each call would add
    /// another copy of every handler, and one edit would be written to the ViewModel several times.
    /// </summary>
    public override void RegisterControlEvents()
    {
      if (!m_control_hook)
      {
        m_clamp_cb.CheckedChanged += OnClampCheckChanged;
        m_scale_to_clamp_range_cb.CheckedChanged += OnScaleToClampCheckChanged;
        m_invert_cb.CheckedChanged += OnInvertCheckChanged;
        m_grayscale_cb.CheckedChanged += OnGreyscaleCheckChanged;

        m_min_ud.ValueChanged += OnMinChanged;
        m_max_ud.ValueChanged += OnMaxChanged;
        m_gamma_ud.ValueChanged += OnGammaChanged;
        m_multiplier_ud.ValueChanged += OnMultiplierChanged;
        m_gain_ud.ValueChanged += OnGainChanged;
        m_saturation_ud.ValueChanged += OnSaturationChanged;
        m_hue_shift_ud.ValueChanged += OnHueShiftChanged;

        m_flip_vertically_cb.CheckedChanged += OnFlipVerticallyChanged;
        m_flip_horizontally_cb.CheckedChanged += OnFlipHorizontallyChanged;

        m_control_hook = true;
      }
    }

    /// <summary>
    /// Detaches the same handlers only when they are attached, so it pairs safely with
    /// RegisterControlEvents from any state.
    /// </summary>
    public override void UnRegisterControlEvents()
    {
      if (m_control_hook)
      {
        m_clamp_cb.CheckedChanged -= OnClampCheckChanged;
        m_scale_to_clamp_range_cb.CheckedChanged -= OnScaleToClampCheckChanged;
        m_invert_cb.CheckedChanged -= OnInvertCheckChanged;
        m_grayscale_cb.CheckedChanged -= OnGreyscaleCheckChanged;

        m_min_ud.ValueChanged -= OnMinChanged;
        m_max_ud.ValueChanged -= OnMaxChanged;
        m_gamma_ud.ValueChanged -= OnGammaChanged;
        m_multiplier_ud.ValueChanged -= OnMultiplierChanged;
        m_gain_ud.ValueChanged -= OnGainChanged;
        m_saturation_ud.ValueChanged -= OnSaturationChanged;
        m_hue_shift_ud.ValueChanged -= OnHueShiftChanged;

        m_flip_vertically_cb.CheckedChanged -= OnFlipVerticallyChanged;
        m_flip_horizontally_cb.CheckedChanged -= OnFlipHorizontallyChanged;

        m_control_hook = false;
      }
    }

    /// <summary>
    /// Enabling runs before the ViewModel check, so the Min, Max and Scale controls follow the
    /// checkbox even when no ViewModel is attached.
    /// </summary>
    private void OnClampCheckChanged(object sender, EventArgs e)
    {
      EnableDisableControls();
      if (ViewModel == null) return;
      // Checked can be null for a three-state box, and that value is passed on unchanged.
      ViewModel.Clamp = m_clamp_cb.Checked;
    }

    private void OnScaleToClampCheckChanged(object sender, EventArgs e)
    {
      if (ViewModel == null) return;
      ViewModel.ScaleToClamp = m_scale_to_clamp_range_cb.Checked;
    }

    private void OnInvertCheckChanged(object sender, EventArgs e)
    {
      if (ViewModel == null) return;
      ViewModel.Invert = m_invert_cb.Checked;
    }

    private void OnFlipVerticallyChanged(object sender, EventArgs e)
    {
      if (ViewModel == null) return;
      ViewModel.FlipVertically = m_flip_vertically_cb.Checked;
    }

    private void OnFlipHorizontallyChanged(object sender, EventArgs e)
    {
      if (ViewModel == null) return;
      ViewModel.FlipHorizontally = m_flip_horizontally_cb.Checked;
    }

    private void OnGreyscaleCheckChanged(object sender, EventArgs e)
    {
      if (ViewModel == null) return;
      ViewModel.GrayScale = m_grayscale_cb.Checked;
    }

    /// <summary>
    /// Each numeric handler copies the spin box value straight into the matching ViewModel
    /// property.
    /// </summary>
    private void OnMinChanged(object sender, EventArgs e)
    {
      if (ViewModel == null) return;
      ViewModel.Min = m_min_ud.Value;
    }

    private void OnMaxChanged(object sender, EventArgs e)
    {
      if (ViewModel == null) return;
      ViewModel.Max = m_max_ud.Value;
    }

    private void OnGammaChanged(object sender, EventArgs e)
    {
      if (ViewModel == null) return;
      ViewModel.Gamma = m_gamma_ud.Value;
    }

    private void OnMultiplierChanged(object sender, EventArgs e)
    {
      if (ViewModel == null) return;
      ViewModel.Multiplier = m_multiplier_ud.Value;
    }

    private void OnGainChanged(object sender, EventArgs e)
    {
      if (ViewModel == null) return;
      ViewModel.Gain = m_gain_ud.Value;
    }

    private void OnSaturationChanged(object sender, EventArgs e)
    {
      if (ViewModel == null) return;
      ViewModel.Saturation = m_saturation_ud.Value;
    }

    /// <summary>
    /// Degrees are converted to radians on the way in; for example, 90 in the box is stored as
    /// about 1.5708.
    /// </summary>
    private void OnHueShiftChanged(object sender, EventArgs e)
    {
      if (ViewModel == null) return;
      ViewModel.HueShiftRadians = DegreesToRadians(m_hue_shift_ud.Value);
    }

    #endregion

    #region ViewModel Methods

    /// <summary>
    /// The sub-node's view model is set up first so the DisplayData call below can refresh it.
    /// EnableDisableControls comes last so it reads the clamp checkbox DisplayData has just filled.
    /// </summary>
    public override void OnViewModelActivated(object sender, EventArgs e)
    {
      m_input_texture_subnode.InitializeViewModel();
      base.OnViewModelActivated(sender, e);
      DisplayData();
      EnableDisableControls();
    }

    #region ViewModel Data Setters

    /// <summary>
    /// A null Min means the value varies, so "Varies" is shown and the box keeps its old number;
    /// otherwise the number is written. Events are unhooked around the write so OnMinChanged does
    /// not fire and send the value back. The final re-hook leaves the events registered afterward,
    /// whether or not they were before.
    /// </summary>
    private void SetMin()
    {
      if (ViewModel == null) return;

      UnRegisterControlEvents();

      if (ViewModel.Min == null)
      {
        m_min_ud.IsAlternateTextVisible = true;
      }
      else
      {
        m_min_ud.IsAlternateTextVisible = false;
        // The cast is reached only after the null check, so it always has a value.
        m_min_ud.Value = (double)ViewModel.Min;
      }

      RegisterControlEvents();
    }

    /// <summary>
    /// Same pattern as SetMin, applied to the Max box.
    /// </summary>
    private void SetMax()
    {
      if (ViewModel == null) return;

      UnRegisterControlEvents();

      if (ViewModel.Max == null)
      {
        m_max_ud.IsAlternateTextVisible = true;
      }
      else
      {
        m_max_ud.IsAlternateTextVisible = false;
        m_max_ud.Value = (double)ViewModel.Max;
      }

      RegisterControlEvents();
    }

    /// <summary>
    /// Same pattern, for Gamma; a value outside 0.2 to 5.0 meets the spin box limits.
    /// </summary>
    private void SetGamma()
    {
      if (ViewModel == null) return;

      UnRegisterControlEvents();

      if (ViewModel.Gamma == null)
      {
        m_gamma_ud.IsAlternateTextVisible = true;
      }
      else
      {
        m_gamma_ud.IsAlternateTextVisible = false;
        m_gamma_ud.Value = (double)ViewModel.Gamma;
      }

      RegisterControlEvents();
    }

    private void SetMultiplier()
    {
      if (ViewModel == null) return;

      UnRegisterControlEvents();

      if (ViewModel.Multiplier == null)
      {
        m_multiplier_ud.IsAlternateTextVisible = true;
      }
      else
      {
        m_multiplier_ud.IsAlternateTextVisible = false;
        m_multiplier_ud.Value = (double)ViewModel.Multiplier;
      }

      RegisterControlEvents();
    }

    private void SetGain()
    {
      if (ViewModel == null) return;

      UnRegisterControlEvents();

      if (ViewModel.Gain == null)
      {
        m_gain_ud.IsAlternateTextVisible = true;
      }
      else
      {
        m_gain_ud.IsAlternateTextVisible = false;
        m_gain_ud.Value = (double)ViewModel.Gain;
      }

      RegisterControlEvents();
    }

    private void SetSaturation()
    {
      if (ViewModel == null) return;

      UnRegisterControlEvents();

      if (ViewModel.Saturation == null)
      {
        m_saturation_ud.IsAlternateTextVisible = true;
      }
      else
      {
        m_saturation_ud.IsAlternateTextVisible = false;
        m_saturation_ud.Value = (double)ViewModel.Saturation;
      }

      RegisterControlEvents();
    }

    private void SetHueShift()
    {
      if (ViewModel == null) return;

      UnRegisterControlEvents();

      if (ViewModel.HueShiftRadians == null)
      {
        m_hue_shift_ud.IsAlternateTextVisible = true;
      }
      else
      {
        m_hue_shift_ud.IsAlternateTextVisible = false;
        // The stored radians are shown as degrees; for example, π becomes 180.
        m_hue_shift_ud.Value = RadiansToDegrees((double)ViewModel.HueShiftRadians);
      }

      RegisterControlEvents();
    }

    /// <summary>
    /// With handlers unhooked, OnClampCheckChanged and its EnableDisableControls call do not run
    /// when the clamp value is set from here.
    /// </summary>
    private void SetClamp()
    {
      if (ViewModel == null) return;

      UnRegisterControlEvents();
      m_clamp_cb.Checked = ViewModel.Clamp;
      RegisterControlEvents();
    }

    private void SetScaleToClamp()
    {
      if (ViewModel == null) return;

      UnRegisterControlEvents();
      m_scale_to_clamp_range_cb.Checked = ViewModel.ScaleToClamp;
      RegisterControlEvents();
    }

    private void SetInvert()
    {
      if (ViewModel == null) return;

      UnRegisterControlEvents();
      m_invert_cb.Checked = ViewModel.Invert;
      RegisterControlEvents();
    }

    private void SetGreyscale()
    {
      if (ViewModel == null) return;

      UnRegisterControlEvents();
      m_grayscale_cb.Checked = ViewModel.GrayScale;
      RegisterControlEvents();
    }

    /// <summary>
    /// The flip setters are called from DisplayData; ViewModelChanged does not route the flip
    /// properties.
    /// </summary>
    private void SetFlipVertically()
    {
      if (ViewModel == null) return;

      UnRegisterControlEvents();
      m_flip_vertically_cb.Checked = ViewModel.FlipVertically;
      RegisterControlEvents();
    }

    private void SetFlipHorizontally()
    {
      if (ViewModel == null) return;

      UnRegisterControlEvents();
      m_flip_horizontally_cb.Checked = ViewModel.FlipHorizontally;
      RegisterControlEvents();
    }

    /// <summary>
    /// The base class handles the notification first. The property name then picks the matching
    /// setter; the tests are independent, but a single name matches at most one of them.
    /// </summary>
    public override void ViewModelChanged(object sender, PropertyChangedEventArgs e)
    {
      base.ViewModelChanged(sender, e);
      if (e.PropertyName.Equals(nameof(ViewModel.Min))) SetMin();
      if (e.PropertyName.Equals(nameof(ViewModel.Max))) SetMax();
      if (e.PropertyName.Equals(nameof(ViewModel.Gamma))) SetGamma();
      if (e.PropertyName.Equals(nameof(ViewModel.Multiplier))) SetMultiplier();
      if (e.PropertyName.Equals(nameof(ViewModel.Gain))) SetGain();
      if (e.PropertyName.Equals(nameof(ViewModel.Saturation))) SetSaturation();
      if (e.PropertyName.Equals(nameof(ViewModel.HueShiftRadians))) SetHueShift();
      if (e.PropertyName.Equals(nameof(ViewModel.Clamp))) SetClamp();
      if (e.PropertyName.Equals(nameof(ViewModel.ScaleToClamp))) SetScaleToClamp();
      if (e.PropertyName.Equals(nameof(ViewModel.Invert))) SetInvert();
      if (e.PropertyName.Equals(nameof(ViewModel.GrayScale))) SetGreyscale();
    }
    #endregion

    #endregion

    #region Methods

    /// <summary>
    /// Reads the CanVary property rather than the parameter, and re-applies it to every checkbox
    /// and to the sub-node, so their null state follows the current setting.
    /// </summary>
    public override void CanVaries(bool can)
    {
      m_clamp_cb.ThreeState = CanVary;
      m_invert_cb.ThreeState = CanVary;
      m_grayscale_cb.ThreeState = CanVary;
      m_flip_vertically_cb.ThreeState = CanVary;
      m_flip_horizontally_cb.ThreeState = CanVary;
      m_scale_to_clamp_range_cb.ThreeState = CanVary;
      m_input_texture_subnode.CanVary = CanVary;
    }

    /// <summary>
    /// The ViewModel refreshes its own data first, then every control is filled from it. Each
    /// setter toggles the event hooks on its own.
    /// </summary>
    public override void DisplayData()
    {
      if (ViewModel == null) return;

      ViewModel.DisplayData();

      m_input_texture_subnode.DisplayData();
      SetMin();
      SetMax();
      SetGamma();
      SetMultiplier();
      SetGain();
      SetSaturation();
      SetHueShift();
      SetClamp();
      SetScaleToClamp();
      SetInvert();
      SetGreyscale();
      SetFlipVertically();
      SetFlipHorizontally();
    }

    /// <summary>
    /// Only the clamp-range controls depend on the clamp checkbox. An unchecked or indeterminate
    /// box disables all five of them; for example, Checked = true enables Scale, Min and Max
    /// together.
    /// </summary>
    public override void EnableDisableControls()
    {
      bool clamped = false;

      if (m_clamp_cb.Checked == null)
      {
        // This should only happen on startup with a texture that CanVary
        clamped = false;
      }
      else
      {
        // The checked state was tested for null above, so the cast here always has a value.
        clamped = (bool)m_clamp_cb.Checked;
      }

      m_scale_to_clamp_range_cb.Enabled = clamped;
      m_min_lb.Enabled = clamped;
      m_min_ud.Enabled = clamped;
      m_max_ud.Enabled = clamped;
      m_max_lb.Enabled = clamped;
    }

    #endregion
  }
}
