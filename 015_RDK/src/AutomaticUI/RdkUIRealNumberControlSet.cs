/*
 * Edits a float or double parameter through either a slider or a numeric up/down field. The
 * constructor chooses the control once from the row's limits, and m_use_slider then decides which
 * control every later method touches. Only the chosen control is created, and the layout follows
 * the same three cases as the other control sets: title with an extra-requirements control, title
 * alone, or the bare control. DisplayData loads Float or Double values with the change handler
 * detached. The slider handler also passes begin and end notifications to the row, and both
 * handlers write values back in the row's stored type.
 */
using System;
using System.Linq;
using System.ComponentModel;
using Eto.Forms;
using Eto.Drawing;

using Rhino.UI.Controls;
using RDK.Controls;
using Rhino.Runtime;
using Rhino.Render;
using Slider = Rhino.UI.Controls.Slider;

namespace RDK.AutomaticUI {
  class RdkUIRealNumberControlSet : RdkUIControlSet {
    readonly NumericUpDownWithUnitParsing m_ud;
    readonly Slider m_slider;
    readonly Title m_label;
    /// <summary>
    /// Set only by the constructor; exactly one of m_slider and m_ud is created, depending on this
    /// flag.
    /// </summary>
    readonly bool m_use_slider;
    bool m_control_hook = false;

    public RdkUIRealNumberControlSet(RdkUIAutomaticUIRow row, RdkUIContentAutomaticSection section) : base(row, section) {
      Variant max = m_row.Max();
      Variant min = m_row.Min();

      // The limits are converted before any null check; the slider path uses them as they are,
      // while the up/down path applies only non-null bounds.
      double dMax = max.ToDouble();
      double dMin = min.ToDouble();

      m_label = new Title(m_EnableDisableCheckBox);

      if (m_row.DisplayName() != null) { 
        m_label.Text = m_row.DisplayName(); 
      }
      else {
        m_label.Text = "";
      }

      // Choose whether to use slider or numeric up/down controls
      if ((dMin > -10.0) && (dMax < 10.0) && (dMin != dMax)) {
        m_use_slider = true;
      }

      if (m_use_slider) { // slider solution
        // The slider is named after the display name with "Slider" appended, and it starts at two
        // decimals.
        m_slider = new Slider(m_row.DisplayName() + "Slider") {
          UsePercentageSign = false,
          Decimals = 2
        };

        // A fixed decimal-places context value replaces the slider's default of 2 when it is
        // present and does not vary.
        Variant decs = GetContextValue(m_row.ParamName(), "fixed-decimal-places-amount");
        if (!decs.IsNull)
          if (!decs.Varies)
            m_slider.Decimals = decs.ToInt32();

        m_slider.MinValue = (float)dMin;
        m_slider.MaxValue = (float)dMax;
        // Without a fixed control width, the slider keeps its own width.
        if (HasFixedControlWidth()) 
          m_slider.Width = ControlWidth(0);

      }
      else { // numeric up down solution

        m_ud = new NumericUpDownWithUnitParsing(true) { TextAlignment = TextAlignment.Left, AlternateText = Rhino.UI.Localization.LocalizeString("varies", 1603),
                                                   Width = ControlWidth(m_colorbutton_stepper_width) };

        m_ud.ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.IdleNoFocus;
        if (!max.IsNull)
          m_ud.MaxValue = max.ToDouble();
        if (!min.IsNull)
          m_ud.MinValue = min.ToDouble();

        // The default is a 0.1 step with one decimal, or a 0.01 step with two decimals when
        // texturing; the context value applied next overrides only the decimals, so texturing with
        // a context of 3 gives a 0.01 step shown to three decimals.
        m_ud.Increment = 0.1;
        m_ud.DecimalPlaces = 1;

        if (HasTexturing()) {
          m_ud.Increment = 0.01;
          m_ud.DecimalPlaces = 2;
        }

        Variant decs = GetContextValue(m_row.ParamName(), "fixed-decimal-places-amount");
        if (!decs.IsNull)
          if (!decs.Varies)
            m_ud.DecimalPlaces = decs.ToInt32();
      }

      RegisterControl();
      var extra_reqs_control = ExtraReqsControl();

      if (extra_reqs_control != null && m_label.Text.Length > 0) {
        if (m_label.Text.Length > 0) {
          // Whichever control was created goes into the textured cell.
          Eto.Forms.Control row_control = m_ud;
          if (m_use_slider)
            row_control = m_slider;

          var layout_content_label = new TableLayout() {
            Spacing = StandardSpacing(),
            Rows =
            {
              null, // Preceding spacing row
              new TableRow(new TableCell(InLabelColumn(m_label), false), new TableCell(TexturedRowControl(row_control), false)),
              null // Trailing spacing row
            }
          };
          // Only the up/down layout has its padding set to zero; the slider layout keeps the
          // default padding.
          if (!m_use_slider)
            layout_content_label.Padding = new Padding(0, 0, 0, 0);

          var layout_content_trailing = new TableLayout() {
            Spacing = StandardSpacing(),
            Rows =
            {
              null, // Preceding spacing row
              new TableRow(new TableCell(extra_reqs_control)),
              null // Trailing spacing row
            }
           };

          var layout_content_row = new TableLayout
          {
            Rows =
            {
              new TableRow(new TableCell(layout_content_label, false), new TableCell(layout_content_trailing, true)),
              null // Trailing spacing row
            }
          };

          this.Content = layout_content_row;
        }
      }
      else  if (extra_reqs_control == null && m_label.Text.Length > 0) {
        // With a title but no extra control, the label row holds whichever control exists.
        if (m_use_slider) {
          var layout_content_slider = new TableLayout() {
            Spacing = LabelControlSpacing(),
            Rows =
            {
              null, // Preceding spacing row
              LabelControlRow(InLabelColumn(m_label), m_slider),
              null // Trailing spacing row
            }
          };

          this.Content = layout_content_slider;
        }
        else {
          var layout_content_ud = new TableLayout() {
            Spacing = LabelControlSpacing(),
            Rows =
              {
              null, // Preceding spacing row
              LabelControlRow(InLabelColumn(m_label), m_ud),
              null // Trailing spacing row
            }
          };

          this.Content = layout_content_ud;
        }

      }
      else {
        if (m_use_slider)
          this.Content = m_slider;
        else
          this.Content = m_ud;
      }

    }

    public override void HookListeners()
    {
      base.HookListeners();
    }

    public override void UnHookListeners()
    {
      base.UnHookListeners();
    }

    public override void DisplayData()
    {
      // Detaching first stops the value assignments below from raising change events and writing
      // the value back to the row.
      UnRegisterControl();

      base.DisplayData();

      Variant val = m_row.Value();
      if (m_use_slider)
      {
        if (val.Varies)
        {
          m_slider.Varies = true;
        }
        else
        {
          m_slider.Varies = false;
          // Float and Double values are loaded, and the slider receives doubles narrowed to float;
          // any other type leaves the control unchanged.
          if (val.Type == Variant.Types.Float)
          {
            m_slider.Value = val.ToSingle();
          }
          if (val.Type == Variant.Types.Double)
          {
            double d = val.ToDouble();
            m_slider.Value = (float)d;
          }
        }
      }
      else // so m_ud
      {
        if (val.Varies)
        {
          m_ud.IsAlternateTextVisible = true;
        }
        else
        {
          m_ud.IsAlternateTextVisible = false;
          if (val.Type == Variant.Types.Float)
          {
            m_ud.Value = val.ToSingle();
          }
          if (val.Type == Variant.Types.Double)
          {
            m_ud.Value = val.ToDouble();
          }
        }
      }

      RegisterControl();

    }

    public override void EnableDisable(bool bEnabled)
    {
      base.EnableDisable(bEnabled);
      if (m_use_slider)
        m_slider.Enabled = bEnabled;
      else
        m_ud.Enabled = bEnabled;
    }

    /// <summary>
    /// Only the created control is subscribed, and the shared hook flag keeps the attach and detach
    /// calls paired.
    /// </summary>
    void RegisterControl()
    {
      if (m_control_hook == false)
      {
        if (m_use_slider)
        {
          m_slider.PropertyChanged += SliderValueChanged;
        }
        else
        { // so m_ud
          m_ud.ValueChanged += OnNumericValueChanged;
        }
        m_control_hook = true;
      }
    }
    void UnRegisterControl()
    {
      if (m_control_hook == true)
      {
        if (m_use_slider)
        {
          m_slider.PropertyChanged -= SliderValueChanged;
        }
        else
        { // so m_ud
          m_ud.ValueChanged -= OnNumericValueChanged;
        }
        m_control_hook = false;
      }
    }
    void SliderValueChanged(object sender, PropertyChangedEventArgs e)
    {
      // A "Value" change is written back only when it differs from the stored value, using the
      // row's stored type, and is reported as RowChanged("Value").
      if (e.PropertyName.CompareTo("Value") == 0)
      {
        Variant value = m_row.Value();
        if (value.Type == Variant.Types.Float)
        {
          if (!value.ToSingle().Equals((float)m_slider.Value))
          {
            m_row.SetValue(new Variant((float)m_slider.Value));
            m_row.RowChanged("Value");
          }
        }
        if (value.Type == Variant.Types.Double)
        {
          if (!value.ToDouble().Equals(m_slider.Value))
          {
            m_row.SetValue(new Variant((double)m_slider.Value));
            m_row.RowChanged("Value");
          }
        }
      }
      else
      {
        // Begin and end notifications are passed to the row under the same names; any other
        // property name is ignored.
        if (e.PropertyName.Equals("OnBeginChange"))
        {
          m_row.RowChanged("OnBeginChange");
        }
        else if (e.PropertyName.Equals("OnEndChanged"))
        {
          m_row.RowChanged("OnEndChanged");
        }
      }
    }
    /// <summary>
    /// Only Float and Double rows are updated, each keeping its own type; a row of any other type
    /// gets no write and no RowChanged.
    /// </summary>
    void OnNumericValueChanged(object sender, EventArgs e)
    {
      Variant value = m_row.Value();
      if (value.Type == Variant.Types.Float)
      {
        if (!value.ToSingle().Equals(m_ud.Value))
        {
          m_row.SetValue(new Variant((float)m_ud.Value));
          m_row.RowChanged("");
        }
      }
      if (value.Type == Variant.Types.Double)
      {
        if (!value.ToDouble().Equals(m_ud.Value))
        {
          m_row.SetValue(new Variant((double)m_ud.Value));
          m_row.RowChanged("");
        }
      }
    }
  }
}
