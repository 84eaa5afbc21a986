/*
 * Shows and edits a document's curve piping settings on an object properties page: on, radius,
 * segments, faceted, cap type and accuracy. DisplayData fetches the parameters for the document's
 * serial number through DisplacementDynamicAccess and copies them into the controls, showing a
 * mixed state where values vary. Each control's handler writes its value back inside a callback
 * passed to the owning page's ModifyPage, then calls ReDraw. Handlers are detached while
 * DisplayData fills the controls and reattached afterwards, so values being displayed are not
 * written back.
 */
using Eto.Forms;
using Rhino.UI;
using Rhino.UI.Controls;
using static Rhino.UI.Localization;
using System;
using System.ComponentModel;
using Slider = Rhino.UI.Controls.Slider;

///<summary>
/// Source for the curve piping page.
///</summary>
namespace RDK.Panels.MeshModifiers.CurvePiping
{
  class CurvePipingSection : MeshModifierSection
  {
    /// <summary>
    /// Toggled only by EnableBindings after the constructor clears it.
    /// </summary>
    bool m_hooks;
    /// <summary>
    /// Null until DisplayData finds parameters, and null again if a later document has none; every
    /// handler checks it before writing.
    /// </summary>
    CurvePipingParameters m_parameters;
    private ToggleSwitch m_is_on_cb;
    private TableLayout m_is_on_cb_table;
    private NumericUpDownWithUnitParsing m_radius_stepper;
    private NumericUpDownWithUnitParsing m_segments_stepper;
    private CheckBox m_faceted_cb;
    private DropDown m_cap_type_dd;
    private Slider m_accuracy_slider;
    private Label m_accuracy_low_label;
    private Label m_accuracy_high_label;
    private CurvePipingPropertiesPage m_page;

    public CurvePipingSection(CurvePipingPropertiesPage page)
    {
      // Handlers are attached here, before any data is shown; their null checks on m_parameters
      // cover edits made before DisplayData supplies parameters.
      m_hooks = false;
      m_page = page;

      InitializeControls();
      InitializeLayout();
      RegisterControls();
      EnableDisableControls();
    }

    void InitializeControls()
    {
      m_is_on_cb = new ToggleSwitch();
      m_is_on_cb_table = new TableLayout { Rows = { new TableRow(new TableCell(m_is_on_cb, false), null) } };

      // Radius has three decimals, a 0.1 step and a 0.001 floor; segments are whole numbers from 3
      // to 1000. Both show their alternate text for varying values and hide it once the user
      // changes the value.
      m_radius_stepper = new NumericUpDownWithUnitParsing(true) { HideAlternateTextWhenValueChanges = true, Height = 20, DecimalPlaces = 3, Increment = 0.1f, MinValue = 0.001, AlternateText = LocalizeString("Varies", 256), TextAlignment = TextAlignment.Left };
      m_segments_stepper = new NumericUpDownWithUnitParsing(true) { HideAlternateTextWhenValueChanges = true, Height = 20, DecimalPlaces = 0, Increment = 1, MinValue = 3, MaxValue = 1000, AlternateText = LocalizeString("Varies", 258), TextAlignment = TextAlignment.Left };
      m_faceted_cb = new CheckBox { };
      m_cap_type_dd = new DropDown { };
      // The second argument is the key that DisplayData matches against GetCapType and that
      // SetCapType receives; the "Flat, extended" entry uses the key "box".
      m_cap_type_dd.Items.Add(LocalizeString("None", 261), "none");
      m_cap_type_dd.Items.Add(LocalizeString("Flat", 262), "flat");
      m_cap_type_dd.Items.Add(LocalizeString("Flat, extended", 263), "box");
      m_cap_type_dd.Items.Add(LocalizeString("Dome", 264), "dome");

      // Accuracy runs from 0 at the Low label to 100 at the High label.
      m_accuracy_slider = new Slider { MaxValue = 100, MinValue = 0, Orientation = Orientation.Horizontal };
      m_accuracy_low_label = new Label { Text = LocalizeString("Low", 266), TextAlignment = TextAlignment.Left, VerticalAlignment = VerticalAlignment.Stretch };
      m_accuracy_high_label = new Label { Text = LocalizeString("High", 267), TextAlignment = TextAlignment.Right, VerticalAlignment = VerticalAlignment.Stretch };

    }

    void InitializeLayout()
    {
      var list = new OptionsList(true, 0, false);
      list.AddSection(LocalizeString("Curve piping", 254), 0);
      list.AddSectionItem(LocalizeString("On", 253), m_is_on_cb_table, 2);
      list.AddSectionItem(LocalizeString("Radius:", 255), m_radius_stepper, 2);
      list.AddSectionItem(LocalizeString("Segments:", 257), m_segments_stepper, 2);
      list.AddSectionItem(LocalizeString("Faceted", 259), m_faceted_cb, 2);
      list.AddSectionItem(LocalizeString("Cap type", 260), m_cap_type_dd, 2);

      list.AddSection(LocalizeString("Accuracy", 265), 0);
      // The Low and High labels sit under the slider's two ends, separated by a stretching empty
      // cell.
      var accuracy_slider_table = new TableLayout { Rows = { new TableRow(m_accuracy_slider) } };
      var low_high_labels_table = new TableLayout { Rows = { new TableRow(new TableCell(m_accuracy_low_label, false), new TableCell(null, true), new TableCell(m_accuracy_high_label, false)) } };
      var accuracy_table = new TableLayout { Rows = { new TableRow(accuracy_slider_table), new TableRow(low_high_labels_table) } };
      var light_layout = new TableLayout { Rows = { new TableRow(accuracy_table) } };

      var overall_layout = new TableLayout { Rows = { new TableRow(list), new TableRow(light_layout), null } };

      Content = new RhinoPropertiesPageTableLayout { Rows = { overall_layout, null } };
    }

    /// <summary>
    /// Only flips m_hooks; it attaches and detaches nothing, as that is done by RegisterControls
    /// and UnRegisterControls.
    /// </summary>
    void EnableBindings(bool enable)
    {
      if (enable)
      {
        if (!m_hooks)
        {
          m_hooks = true;
          return;
        }
      }
      else
      {
        if (m_hooks)
        {
          m_hooks = false;
          return;
        }
      }
    }

    public override void DisplayData(Rhino.RhinoDoc doc)
    {
      DisplacementDynamicAccess ddac = new DisplacementDynamicAccess();
      // UpdatePluginNotLoadedWarning runs before the null check, so it is called whether or not
      // parameters were found.
      m_parameters = ddac.CurvePipingParameters(doc.RuntimeSerialNumber);
      // Remember runtime serial number - used elsewehere in this class
      m_doc = doc;

      UpdatePluginNotLoadedWarning();

      // An early return leaves the controls holding their previous values with handlers still
      // attached.
      if (null == m_parameters)
        return;

      // Unregister callback handlers before updating data displayed
      UnRegisterControls();

      // Each value follows one pattern: when it varies, the control shows a mixed state
      // (indeterminate toggle, Varies text, null check box, no selection, slider left as is)
      // instead of a value.
      if (m_parameters.IsVariesOn())
      {
        m_is_on_cb.Indeterminate = true;
      }
      else
      {
        m_is_on_cb.Indeterminate = false;
        m_is_on_cb.IsOn = m_parameters.GetOn();
      }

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

      if (m_parameters.IsVariesFaceted())
      {
        // Faceted's enabled state is refreshed only when its value does not vary.
        m_faceted_cb.Checked = null;
      }
      else
      {
        m_faceted_cb.Checked = m_parameters.GetFaceted();
        m_faceted_cb.Enabled = m_parameters.IsEnabledFaceted();
      }

      var cap_type = m_parameters.GetCapType();
      // SelectedIndex -1 clears the selection to show mixed cap types.
      if (m_parameters.IsVariesCapType())
        m_cap_type_dd.SelectedIndex = -1;
      else
        m_cap_type_dd.SelectedKey = cap_type;
      m_cap_type_dd.Enabled = m_parameters.IsEnabledCapType();

      var accuracy = m_parameters.GetAccuracy();
      // Accuracy is only valid if it's not showing varies.
      if (!m_parameters.IsVariesAccuracy())
        m_accuracy_slider.Value = accuracy;
      m_accuracy_slider.Enabled = m_parameters.IsEnabledAccuracy();

      // Register callback handlers after updated data displayed
      RegisterControls();

      EnableDisableControls();
    }

    public override void PageOpening(bool bOpening)
    {
      // Do nothing - was drawing big ugly tubes
    }

    /// <summary>
    /// Must stay paired with UnRegisterControls, since attaching a handler twice would run it twice
    /// per change.
    /// </summary>
    void RegisterControls()
    {
      m_is_on_cb.PropertyChanged += OnCurvePipingOnChanged;
      m_radius_stepper.ValueChanged += OnRadiusChanged;
      m_segments_stepper.ValueChanged += OnSegmentsChanged;
      m_faceted_cb.CheckedChanged += OnFacetedChanged;
      m_cap_type_dd.SelectedKeyChanged += OnCapTypeChanged;
      m_accuracy_slider.ValueChanged += OnAccuracyChanged;
    }
    void UnRegisterControls()
    {
      m_is_on_cb.PropertyChanged -= OnCurvePipingOnChanged;
      m_radius_stepper.ValueChanged -= OnRadiusChanged;
      m_segments_stepper.ValueChanged -= OnSegmentsChanged;
      m_faceted_cb.CheckedChanged -= OnFacetedChanged;
      m_cap_type_dd.SelectedKeyChanged -= OnCapTypeChanged;
      m_accuracy_slider.ValueChanged -= OnAccuracyChanged;
    }

    #region Event handlers
    void OnAccuracyChanged(object sender, EventArgs e)
    {
      if (m_parameters == null)
        return;

      // The slider is read inside the callback, so the value is whatever it holds when ModifyPage
      // runs it; ReDraw receives the current on state.
      m_page.ModifyPage(
     (ObjectPropertiesPageEventArgs args) =>
     {
       m_parameters.SetAccuracy(m_accuracy_slider.Value);

       ReDraw(m_parameters.GetOn());
     });
    }

    private void OnCapTypeChanged(object sender, EventArgs e)
    {
      if (m_parameters == null)
        return;

      m_page.ModifyPage(
     (ObjectPropertiesPageEventArgs args) =>
     {
       m_parameters.SetCapType(m_cap_type_dd.SelectedKey);

       ReDraw(m_parameters.GetOn());
     });
    }

    void OnFacetedChanged(object sender, EventArgs e)
    {
      if (!m_faceted_cb.Checked.HasValue)
      {
        // The user has clicked on the check box causing it to clear.
        // We are not going to allow the check box state to be cleared so lets reset it
        // to false.

        m_faceted_cb.Checked = false;
        return;
      }

      if (m_parameters == null)
        return;

      // Protect against caller passing in -1 for indeterminate state.
      var on = (bool)m_faceted_cb.Checked;

      // on is captured before the callback, unlike the other handlers, which read their control
      // inside it.
      m_page.ModifyPage(
      (ObjectPropertiesPageEventArgs args) =>
      {
        m_parameters.SetFaceted(on);

        ReDraw(m_parameters.GetOn());
      });
    }

    void OnSegmentsChanged(object sender, EventArgs e)
    {
      if (m_parameters == null)
        return;

      m_page.ModifyPage(
     (ObjectPropertiesPageEventArgs args) =>
     {
       // The stepper's double is truncated to an int; the control is set up with no decimals and a
       // 3 to 1000 range.
       m_parameters.SetSegments((int)m_segments_stepper.Value);

       ReDraw(m_parameters.GetOn());
     });
    }

    void OnRadiusChanged(object sender, EventArgs e)
    {
      if (m_parameters == null)
        return;

      m_page.ModifyPage(
     (ObjectPropertiesPageEventArgs args) =>
     {
       m_parameters.SetRadius(m_radius_stepper.Value);

       ReDraw(m_parameters.GetOn());
     });
    }

    void OnCurvePipingOnChanged(object sender, PropertyChangedEventArgs e)
    {
      // PropertyChanged fires for any property of the toggle, so only IsOn changes go on.
      if (e.PropertyName != "IsOn")
        return;

      EnableDisableControls();

      if (m_parameters == null)
        return;

      var on = m_is_on_cb.IsOn;

      m_page.ModifyPage(
     (ObjectPropertiesPageEventArgs args) =>
     {
       m_parameters.SetOn(on);

       // ReDraw is passed true even when piping is switched off, unlike the other handlers, which
       // pass GetOn().
       ReDraw(true);
     });
    }

    void EnableDisableControls()
    {
      // Empty
    }
    #endregion
  }
}
