/*
 * Shows and edits curve piping settings for selected curves on an object-properties page backed by
 * an Eto panel. The page appears only when the Eto UI command flag is on, a document exists and
 * the selection holds curves. Activating the page turns on native hooks through a static flag
 * shared with DisplacementUI, and deactivating turns them off. Refresh requests start a short
 * timer whose handler reloads the panel once. The panel fetches a parameters object for the
 * document, copies its values into controls with handlers detached, then reattaches them so each
 * edit calls one setter on that object.
 */
using System;

using Eto.Drawing;
using Eto.Forms;

using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.UI;

using RDK_EtoUI;

namespace RDK.Panels.MeshModifiers.EdgeSoftening
{
  /// <summary>
  /// Properties-page wrapper: decides visibility, tracks the current document and active state, and
  /// forwards reloads to the single CurvePipingSection it owns.
  /// </summary>
  public class CurvePipingPropertiesPage : RdkPropertiesPage
  {
    private CurvePipingSection m_page;
    /// <summary>
    /// Last document seen by ShouldDisplay or UpdatePage. While it is null the timer handler skips
    /// the reload.
    /// </summary>
    private RhinoDoc m_doc;
    /// <summary>
    /// Fixed to Curve in the constructor and used both as SupportedTypes and as the selection
    /// filter in ShouldDisplay.
    /// </summary>
    private ObjectType m_types;

    /// <summary>
    /// Coalesces refresh requests: UpdateDisplay only starts it, and its handler reloads once and
    /// stops it.
    /// </summary>
    private readonly UITimer m_display_ui_timer;

    /// <summary>
    /// Set by OnActivate. UpdatePage does nothing while this is false, so a hidden page does no
    /// reload work.
    /// </summary>
    private bool m_active;
    private uint[] m_selected_serial_numbers = new uint[0];
    
    public CurvePipingPropertiesPage() : base()
    {
      m_page = new CurvePipingSection();
      m_types = ObjectType.Curve;

      // Interval is in seconds, so several UpdateDisplay calls within 0.1 s cause a single
      // DisplayData call.
      m_display_ui_timer = new UITimer { Interval = 0.1 };
      m_display_ui_timer.Elapsed += OnUpdateDisplay;
    }

    /// <summary>
    /// EnglishPageTitle populates the 'Page' name when you are building your components 
    /// in a Non-English language. Components query here to have their page filled
    /// in with English text, then during serialization is translated as an identifier. 
    /// </summary>
    public override string EnglishPageTitle
    {
      get { return "Curve Piping"; }
    }

    /// <summary>
    /// Icon shown in the properties tab
    /// </summary>
    /// <returns>pageTabIcon.</returns>
    public override System.Drawing.Icon PageIcon(System.Drawing.Size sizeInPixels)
    {
      return DrawingUtilities.LoadIconWithScaleDown("RDK.Resources.CurvePiping.ico", sizeInPixels.Width, GetType().Assembly);
    }

    public override PropertyPageType PageType
    {
      get { return PropertyPageType.Object; }
    }
    
    public sealed override object PageControl 
    { 
      get { return CurvePipingSection; } 
    }

    public override ObjectType SupportedTypes
    {
      get { return m_types; }
    }

    private CurvePipingSection CurvePipingSection
    {
      get
      {
        return m_page;
      }
    }

    /// <summary>
    /// Timer tick: reloads the panel from the stored document. The Stop sits in a finally so the
    /// reload runs once per Start even when DisplayData throws.
    /// </summary>
    private void OnUpdateDisplay(object sender, EventArgs e)
    {
      if (m_doc != null)
      {
        try
        {
          m_page.DisplayData(m_doc);
        }
        finally
        {
          m_display_ui_timer.Stop();
        }
      }
    }

    /// <summary>
    /// Restarts the timer only when it is idle, so calls made while it is already running do not
    /// reset it.
    /// </summary>
    public override void UpdateDisplay()
    {
      base.UpdateDisplay();

      if (!m_display_ui_timer.Started)
        m_display_ui_timer.Start(); 
    }

    /// <summary>
    /// Returns false when the Eto UI is switched off, no document is given, or the event holds no
    /// curve objects. It also stores the document, which later timer reloads use.
    /// </summary>
    public override bool ShouldDisplay(ObjectPropertiesPageEventArgs e)
    {
      if (!RdkEtoUiEnableCommand.Instance.Use)
        return false;

      m_doc = e.Document;

      if (m_doc == null)
        return false;

      var objects = e.GetObjects(m_types);

      if (objects.GetLength(0) == 0)
        return false;

      return true;
    }

    /// <summary>
    /// Reloads immediately rather than through the timer, but only while the page is active and a
    /// document exists. It makes sure the native hooks are on first.
    /// </summary>
    public override void UpdatePage(ObjectPropertiesPageEventArgs e)
    {
      if (!RdkEtoUiEnableCommand.Instance.Use)
        return;

      if (!m_active)
        return;

      m_doc = e.Document;

      if (m_doc == null)
        return;

      // The flag is set before SetCppHooks. If the call throws, the flag is reset so the next
      // UpdatePage or OnActivate tries again.
      if (!DisplacementUI.rdk_displacement_page_hook)
      {
        try
        {
          DisplacementUI.rdk_displacement_page_hook = true;
          DisplacementUI.SetCppHooks(true);
        }
        catch
        {
          DisplacementUI.rdk_displacement_page_hook = false;
        }
      }

      m_page.DisplayData(m_doc);
    }

    /// <summary>
    /// Returns false only when the Eto UI is off. Activation turns hooks on and fills the panel
    /// only when the flag was clear; if the hooks were already on, no reload happens here.
    /// Deactivation turns the hooks off.
    /// </summary>
    public override bool OnActivate(bool active)
    {
      if (!RdkEtoUiEnableCommand.Instance.Use)
        return false;

      m_active = active;

      if (m_active)
      {
        if (!DisplacementUI.rdk_displacement_page_hook)
        {
          try
          {
            DisplacementUI.rdk_displacement_page_hook = true;
            DisplacementUI.SetCppHooks(true);
          }
          catch
          {
            DisplacementUI.rdk_displacement_page_hook = false;
          }

          m_page.DisplayData(m_doc);
        }
      }
      else
      {
        // Mirrors activation: the flag is cleared first and restored if SetCppHooks throws, so it
        // keeps matching the last call that succeeded.
        if (DisplacementUI.rdk_displacement_page_hook)
        {
          try
          {
            DisplacementUI.rdk_displacement_page_hook = false;
            DisplacementUI.SetCppHooks(false);
          }
          catch
          {
            DisplacementUI.rdk_displacement_page_hook = true;
          }
        }
      }

      return true;
    }
  }

  /// <summary>
  /// Eto panel holding the On checkbox and a settings group for radius, segments, facets, cap type
  /// and accuracy. Each control writes through to m_parameters.
  /// </summary>
  class CurvePipingSection : Panel
  {
    private bool m_hooks;
    /// <summary>
    /// Null until DisplayData gets parameters. Every value handler checks it and skips writing
    /// while it is null.
    /// </summary>
    private CurvePipingParameters m_parameters;

    // Controls

    private CheckBox m_is_on_cb;

    private GroupBox m_group;

    private Label m_radius_label;
    private Rhino.UI.Controls.NumericUpDownWithUnitParsing m_radius_stepper;

    private Label m_segments_label;
    private Rhino.UI.Controls.NumericUpDownWithUnitParsing m_segments_stepper;

    private CheckBox m_faceted_cb;

    private DropDown m_cap_type_dd;
    private Label m_cap_type_label;

    private Label m_accuracy_label;
    private Slider m_accuracy_slider;
    private Label m_accuracy_low_label;
    private Label m_accuracy_high_label;

    /// <summary>
    /// Controls must exist before layout and handler registration. EnableDisableControls then runs
    /// with no parameters, so enablement depends only on the On checkbox.
    /// </summary>
    public CurvePipingSection() : base()
    {
      m_hooks = false;

      InitializeControls();
      InitializeLayout();

      RegisterControls();
      EnableDisableControls();
    }

    private void InitializeControls()
    {
      m_is_on_cb = new CheckBox { Text = Localization.LocalizeString("On", 253) };

      m_group = new GroupBox { Text = Localization.LocalizeString("Settings", 254) };

      m_radius_label = new Label
      {
        Text = Localization.LocalizeString("Radius:", 255),
        TextAlignment = TextAlignment.Left,
        VerticalAlignment = VerticalAlignment.Center
      };
      // Radius may not go below 0. It shows three decimals and steps by 0.1. The alternate text
      // replaces the number when selected curves differ and hides once the user changes the value.
      m_radius_stepper = new Rhino.UI.Controls.NumericUpDownWithUnitParsing(true)
      {
        HideAlternateTextWhenValueChanges = true,
        Height = 20,
        DecimalPlaces = 3,
        Increment = 0.10f,
        MinValue = 0.0,
        AlternateText = Localization.LocalizeString("Varies", 256)
      };

      m_segments_label = new Label
      {
        Text = Localization.LocalizeString("Segments:", 257),
        TextAlignment = TextAlignment.Left,
        VerticalAlignment = VerticalAlignment.Center
      };
      // Segments run from 3 to 1000 in whole steps, matching the int cast in OnSegmentsChanged.
      m_segments_stepper = new Rhino.UI.Controls.NumericUpDownWithUnitParsing(true)
      {
        HideAlternateTextWhenValueChanges = true,
        Height = 20,
        DecimalPlaces = 0,
        Increment = 1.0,
        MinValue = 3.0,
        MaxValue = 1000.0,
        AlternateText = Localization.LocalizeString("Varies", 258)
      };

      m_faceted_cb = new CheckBox { Text = Localization.LocalizeString("Faceted", 259) };

      m_cap_type_label = new Label
      {
        Text = Localization.LocalizeString("Cap type", 260),
        TextAlignment = TextAlignment.Left,
        VerticalAlignment = VerticalAlignment.Center
      };

      // Item keys are what SetCapType receives and what GetCapType is matched against through
      // SelectedKey. For example, "Flat, extended" maps to key "box".
      m_cap_type_dd = new DropDown();

      m_cap_type_dd.Items.Add(Localization.LocalizeString("None", 261), "none");
      m_cap_type_dd.Items.Add(Localization.LocalizeString("Flat", 262), "flat");
      m_cap_type_dd.Items.Add(Localization.LocalizeString("Flat, extended", 263), "box");
      m_cap_type_dd.Items.Add(Localization.LocalizeString("Dome", 264), "dome");

      m_accuracy_label = new Label
      {
        Text = Localization.LocalizeString("Accuracy", 265),
        TextAlignment = TextAlignment.Left,
        VerticalAlignment = VerticalAlignment.Center
      };
      // The 0–100 slider value is passed unchanged to SetAccuracy.
      m_accuracy_slider = new Slider { MaxValue = 100, MinValue = 0, Orientation = Orientation.Horizontal };
      m_accuracy_low_label = new Label
      {
        Text = Localization.LocalizeString("Low", 266),
        TextAlignment = TextAlignment.Left,
        VerticalAlignment = VerticalAlignment.Top
      };

      m_accuracy_high_label = new Label
      {
        Text = Localization.LocalizeString("High", 267),
        TextAlignment = TextAlignment.Right,
        VerticalAlignment = VerticalAlignment.Top
      };
    }

    /// <summary>
    /// The outer table puts the On checkbox above the group. The group stacks the settings rows
    /// over the accuracy block, and the final null row takes up any extra height.
    /// </summary>
    private void InitializeLayout()
    {
      var table = new TableLayout
      {
        Padding = new Padding(5),
        Spacing = new Size(5, 5)
      };

      // Group

      var settings_group_layout = new TableLayout
      {
        Spacing = new Size(10, 10),
        Rows =
        {
          // Radius
          new TableRow(m_radius_label, m_radius_stepper),
          
          // Segments
          new TableRow(m_segments_label, m_segments_stepper),

          // Faceted checkbox
          new TableRow(null, m_faceted_cb),

          // Cap type
          new TableRow(new TableCell(m_cap_type_label, true), m_cap_type_dd)
        }
      };

      var accuracy_slider_layout = new TableLayout
      {
        Rows =
        {
          new TableRow(m_accuracy_slider)
        }
      };

      // The empty stretching cell pushes Low and High to opposite ends under the slider.
      var accuracy_low_high_layout = new TableLayout
      {
        Rows =
        {
          new TableRow(new TableCell(m_accuracy_low_label, false), new TableCell(null, true), new TableCell(m_accuracy_high_label, false))
        }
      };

      var accuracy_contents_layout = new TableLayout
      {
        Rows =
        {
          new TableRow(accuracy_slider_layout),
          new TableRow(accuracy_low_high_layout)
        }
      };

      var accuracy_group_layout = new TableLayout
      {
        Spacing = new Size(10, 10),
        Rows =
        {
          new TableRow(m_accuracy_label),
          new TableRow(accuracy_contents_layout)
        }
      };

      var group_contents_layout = new TableLayout
      {
        Spacing = new Size(10, 10),
        Rows =
        {
          new TableRow(settings_group_layout),
          new TableRow(accuracy_group_layout),
          null
        }
      };

      m_group.Content = group_contents_layout;

      table.Rows.Add(m_is_on_cb);
      table.Rows.Add(m_group);

      Content = table;
    }

    private void EnableBindings(bool enable)
    {
      if (enable)
      {
        if (!m_hooks)
          m_hooks = true;
      }
      else
      {
        if (m_hooks)
          m_hooks = false;
      }
    }

    /// <summary>
    /// Returns without touching controls when the access object gives no parameters for the
    /// document's runtime serial number. Otherwise it loads every control and re-derives
    /// enablement.
    /// </summary>
    public void DisplayData(RhinoDoc doc)
    {
      var access = new DisplacementDynamicAccess();

      m_parameters = access.CurvePipingParameters(doc.RuntimeSerialNumber);

      if (m_parameters == null)
        return;

      // Detaching the handlers stops the value assignments below from being written straight back
      // through the setters. RegisterControls reattaches them at the end.
      UnRegisterControls();

      // A mixed value across the selection shows as the indeterminate (null) checkbox state.
      if (m_parameters.IsVariesOn())
        m_is_on_cb.Checked = null;
      else
        m_is_on_cb.Checked = m_parameters.GetOn();
      
      if (m_parameters.IsVariesRadius())
      {
        m_radius_stepper.IsAlternateTextVisible = true;
      }
      else
      {
        m_radius_stepper.IsAlternateTextVisible = false;
        m_radius_stepper.Value = m_parameters.GetRadius();
      }

      m_radius_stepper.Enabled = m_parameters.IsEnabledRadius();

      if (m_parameters.IsVariesSegments())
      {
        m_segments_stepper.IsAlternateTextVisible = true;
      }
      else
      {
        m_segments_stepper.IsAlternateTextVisible = false;
        m_segments_stepper.Value = m_parameters.GetSegments();
      }

      m_segments_stepper.Enabled = m_parameters.IsEnabledSegments();

      // When faceted varies, its Enabled is not set here. EnableDisableControls at the end still
      // recomputes it while On is checked or indeterminate.
      if (m_parameters.IsVariesFaceted())
      {
        m_faceted_cb.Checked = null;
      }
      else
      {
        m_faceted_cb.Checked = m_parameters.GetFaceted();
        m_faceted_cb.Enabled = m_parameters.IsEnabledFaceted();
      }

      var value = m_parameters.GetCapType();

      // Index -1 clears the dropdown so a mixed cap type shows no item.
      if (m_parameters.IsVariesCapType())
        m_cap_type_dd.SelectedIndex = -1;
      else
        m_cap_type_dd.SelectedKey = value;

      m_cap_type_dd.Enabled = m_parameters.IsEnabledCapType();

      var accuracy = m_parameters.GetAccuracy();

      // When accuracy varies, the slider keeps whatever value it already had, because a slider has
      // no "varies" display.
      if (!m_parameters.IsVariesAccuracy())
        m_accuracy_slider.Value = accuracy;

      m_accuracy_slider.Enabled = m_parameters.IsEnabledAccuracy();

      RegisterControls();
      // Runs last so a false On state overrides the per-property enablement set above and disables
      // the whole group.
      EnableDisableControls();
    }

    private void RegisterControls()
    {
      m_is_on_cb.CheckedChanged += OnCurvePipingOnChanged;

      m_radius_stepper.ValueChanged += OnRadiusChanged;

      m_segments_stepper.ValueChanged += OnSegmentsChanged;

      m_faceted_cb.CheckedChanged += OnFacetedChanged;

      m_cap_type_dd.SelectedKeyChanged += OnCapTypeChanged;

      m_accuracy_slider.ValueChanged += OnAccuracyChanged;
    }

    private void UnRegisterControls()
    {
      m_is_on_cb.CheckedChanged -= OnCurvePipingOnChanged;

      m_radius_stepper.ValueChanged -= OnRadiusChanged;

      m_segments_stepper.ValueChanged -= OnSegmentsChanged;

      m_faceted_cb.CheckedChanged -= OnFacetedChanged;

      m_cap_type_dd.SelectedKeyChanged -= OnCapTypeChanged;

      m_accuracy_slider.ValueChanged -= OnAccuracyChanged;
    }

    private void OnAccuracyChanged(object sender, EventArgs e)
    {
      if (m_parameters == null)
        return;

      m_parameters.SetAccuracy(m_accuracy_slider.Value);
    }

    private void OnCapTypeChanged(object sender, EventArgs e)
    {
      if (m_parameters == null)
        return;

      m_parameters.SetCapType(m_cap_type_dd.SelectedKey);
    }

    /// <summary>
    /// The indeterminate state is only for showing mixed selections. A click that lands on it is
    /// changed to false and nothing is written on that pass.
    /// </summary>
    private void OnFacetedChanged(object sender, EventArgs e)
    {
      if (m_faceted_cb.Checked == null)
      {
        m_faceted_cb.Checked = false;
        return;
      }

      if (m_parameters == null)
        return;

      var on = (bool)m_faceted_cb.Checked;
      m_parameters.SetFaceted(on);
    }

    private void OnSegmentsChanged(object sender, EventArgs e)
    {
      if (m_parameters == null)
        return;

      // The cast truncates. With zero decimal places the value is already whole, for example 12.0
      // becomes 12.
      var segments = (int)m_segments_stepper.Value;

      m_parameters.SetSegments(segments);
    }

    private void OnRadiusChanged(object sender, EventArgs e)
    {
      if (m_parameters == null)
        return;

      var radius = m_radius_stepper.Value;

      m_parameters.SetRadius(radius);
    }

    /// <summary>
    /// Enablement is updated before the null check, so the group toggles with the checkbox even
    /// when no parameters are loaded.
    /// </summary>
    private void OnCurvePipingOnChanged(object sender, EventArgs e)
    {
      // Clicking on this CheckBox cycles
      // from UnSet, to true, to false.
      // The UnSet (null) state can be
      // disabled by setting 
      // TriState = false on the CheckBox. 

      if (m_is_on_cb.Checked == null)
      {
        m_is_on_cb.Checked = false;
        return;
      }

      EnableDisableControls();

      if (m_parameters == null)
        return;

      var on = (bool)m_is_on_cb.Checked;
      m_parameters.SetOn(on);
    }

    /// <summary>
    /// Indeterminate counts as on, so mixed selections stay editable. With no parameters every
    /// control is enabled; otherwise each follows its IsEnabled query.
    /// </summary>
    private void EnableDisableControls()
    {
      if (m_is_on_cb.Checked == true || m_is_on_cb.Checked == null)
      {
        m_group.Enabled = true;

        m_radius_label.Enabled = true;
        m_radius_stepper.Enabled = m_parameters == null || m_parameters.IsEnabledRadius();

        m_segments_label.Enabled = true;
        m_segments_stepper.Enabled = m_parameters == null || m_parameters.IsEnabledSegments();

        m_faceted_cb.Enabled = m_parameters == null || m_parameters.IsEnabledFaceted();

        m_cap_type_dd.Enabled = m_parameters == null || m_parameters.IsEnabledCapType();
        m_cap_type_label.Enabled = true;

        m_accuracy_label.Enabled = true;
        m_accuracy_slider.Enabled = m_parameters == null || m_parameters.IsEnabledAccuracy();
        m_accuracy_low_label.Enabled = true;
        m_accuracy_high_label.Enabled = true;
      }
      else
      {
        m_group.Enabled = false;

        m_radius_label.Enabled = false;
        m_radius_stepper.Enabled = false;

        m_segments_label.Enabled = false;
        m_segments_stepper.Enabled = false;

        m_faceted_cb.Enabled = false;

        m_cap_type_dd.Enabled = false;
        m_cap_type_label.Enabled = false;

        m_accuracy_label.Enabled = false;
        m_accuracy_slider.Enabled = false;
        m_accuracy_low_label.Enabled = false;
        m_accuracy_high_label.Enabled = false;
      }
    }
  }
}
