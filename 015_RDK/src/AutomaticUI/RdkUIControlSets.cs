using System;
using Eto.Drawing;
using Eto.Forms;

using Rhino;
using Rhino.Render;
using Rhino.Render.DataSources;
using Rhino.Runtime;

using RDK.Controls;
using Rhino.ApplicationSettings;
using Rhino.UI;
using Rhino.UI.Forms;
using Rhino.UI.Controls;

using Rhino.Geometry;

namespace RDK.AutomaticUI
{
  using RenderContent = Rhino.Render.RenderContent;
  /// <summary>
  /// RdkUIControlSet serves as the base class for a UI set of controls
  /// each of which controls a particular variant type or combination of such types.
  /// 
  /// Some derived classes may also hold and automatically control an 
  /// extra set of secondary controls that are based on Extra_Reqs
  /// ExtraReqs is a string field on each row. It is populated with extra control information 
  /// by the c++ Automatic UI system. Whenever ExtraReqs exists a text cue is searched for. 
  /// Each text cue is built to control a certain type of UI extra that can be added to the 
  /// automatically built UI.
  /// 
  /// An example extra is the TEXTURE extra, which adds an extra set of texturing 
  /// controls next to the actual control on each controlset.
  /// 
  /// Sequencing of Derivatives:
  /// UiRenderContent.Create ->
  ///  RdkUIContentAutomaticSection.Create->
  ///   Add a control ->
  ///     RdkUIControlSet (base)
  ///     Derived from RdkUIControlSet with ExtraReqs
  /// </summary>
  class RdkUIControlSet : Panel
  {
    protected RdkUIAutomaticUIRow m_row;
    protected RdkUIContentAutomaticSection m_section;
    readonly SubNodeCtrl m_snc = null; // 'ExtraReqs' texturing control hosted by the control set
    bool m_bMasterEnable;
    protected CheckBox m_EnableDisableCheckBox = null;

    // Only resize the label host when the widths differ by more than this many pixels.
    const int SIZE_CHANGE_THRESHOLD = 2;

    // The label column host and its natural-width function. Set via InLabelColumn();
    // null if this controlset is not in the label column. The host is resized as the
    // panel width changes.
    Control m_label_host = null;
    Func<int> m_label_width = null;

    // Optional texture-button "spacer" so a row's content button aligns with the others.
    Control m_texture_row_control = null;
    int m_texture_row_control_width = 0;
    bool m_texture_row_spacer = false;
    int m_spacer_target_width = 0;   // natural button width (texturized buttons, swatch x2)

    // Minimum width the content-name text box stays usable at; the button spacer shrinks
    // (down to 0) before the content box is squeezed below this.
    const int TEXTURE_TEXT_MIN_WIDTH = 20;

    // False until Dispose runs.
    bool disposed = false;

    /// <summary>
    /// The standard spacing between the cells of a control-set table.
    /// </summary>
    protected Size StandardSpacing()
    {
      return new Size(5, 1);
    }

    protected readonly int m_colorbutton_stepper_width = 60;

    /// <summary>
    /// RdkUIControlSet constructor. Creates the texturing SubNodeCtrl or the
    /// enable/disable checkbox when the row's extra requirements ask for one.
    /// </summary>
    /// <param name="row"></param>
    /// <param name="section"></param>
    public RdkUIControlSet(RdkUIAutomaticUIRow row, RdkUIContentAutomaticSection section)
    {
      m_row = row;
      m_section = section;

      // The texturing extra takes precedence: when it is present the constructor returns early, so
      // "enable-disable" is never honoured on a texturing row and m_EnableDisableCheckBox stays
      // null.
      if (m_row.ExtraReqs() != null)
      {
        if (m_row.ExtraReqs().ToLower().Contains("texturing"))
        {
          // The context keys "texture-on-shown" and "texture-amount-shown" default to true when
          // the context gives no value.
          Variant v = GetContextValue(m_row.ParamName(), "texture-on-shown");
          bool bCheckBoxShown = true;
          if (!v.IsNull)
            bCheckBoxShown = v.ToBoolean();

          v = GetContextValue(m_row.ParamName(), "texture-amount-shown");
          bool bAmountShown = true;
          if (!v.IsNull)
            bAmountShown = v.ToBoolean();

          m_snc = new SubNodeCtrl(string.Empty, m_section.ContentType, m_section, m_row.ChildSlotName(), bCheckBoxShown, false, bAmountShown, true, false) { Kind = RenderContentKind.Texture };

          v = GetContextValue(m_row.ParamName(), "child-slot-kind");
          if (!v.IsNull)
          {
            // Codes 1 to 3 choose the slot kind. Any other value keeps the Texture kind set in the
            // initializer.
            switch (v.ToInt32())
            {
              case 1:
                m_snc.Kind = RenderContentKind.Material;
                break;
              case 2:
                m_snc.Kind = RenderContentKind.Environment;
                break;
              case 3:
                m_snc.Kind = RenderContentKind.Texture;
                break;
            }
          }

          // The kind has to be final before the view model is initialised, which is why the switch
          // comes first.
          m_snc.InitializeViewModel();

          // The amount range defaults to 0 to 100 when the context does not supply bounds.
          double lowerBound = 0.0;
          v = GetContextValue(m_row.ParamName(), "texture-lower-bound");
          if (!v.IsNull)
            lowerBound = v.ToDouble();

          double upperBound = 100.0;
          v = GetContextValue(m_row.ParamName(), "texture-upper-bound");
          if (!v.IsNull)
            upperBound = v.ToDouble();

          m_snc.MinValue = (float)lowerBound;
          m_snc.MaxValue = (float)upperBound;
          return;
        }

        if (m_row.ExtraReqs().ToLower().Contains("enable-disable"))
        {
          m_EnableDisableCheckBox = new CheckBox { ThreeState = false };
          m_EnableDisableCheckBox.CheckedChanged += OnEnabledCheckedChanged;
        }
      }
    }

    /// <summary>
    /// Disposes the extra SubNodeCtrl, if any, when the control set is disposed.
    /// </summary>
    /// <param name="disposing"></param>
    protected override void Dispose(bool disposing)
    {
      if (!disposed)
      {
        // The flag is set before anything else so that a repeated Dispose call neither disposes
        // m_snc twice nor calls the base twice.
        disposed = true;
        if (m_snc != null && !m_snc.IsDisposed)
          m_snc.Dispose();

        base.Dispose(disposing);
      }
    }

    /// <summary>
    /// Keep the label column's width in step with the control-set panel's actual width.
    /// </summary>
    /// <param name="e">Event arguments.</param>
    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);

      ApplyLabelColumn();
    }

    /// <summary>
    /// Put a lead-in label, or any lead-in host, into the section's label column. The
    /// host is then kept at the column width as the panel resizes.
    /// </summary>
    /// <param name="host">The host to place in the label column (usually a Label).</param>
    /// <param name="labelWidth">The host's natural width.</param>
    /// <returns>The host, so a caller can chain a TableCell around it.</returns>
    protected Control InLabelColumn(Control host, Func<int> labelWidth)
    {
      m_label_host = host;
      m_label_width = labelWidth;
      return host;
    }
    protected Control InLabelColumn(Title label) { return InLabelColumn(label, label.PreferredWidth); }

    /// <summary>
    /// The natural label-column width this controlset reports.
    /// </summary>
    /// <returns>The width in pixels, or 0 for a controlset not in the column.</returns>
    public int LabelWidth() { return m_label_width == null ? 0 : m_label_width(); }

    /// <summary>
    /// Size the label-column host to the column width -- the section's, unless the
    /// controls' own row width caps it below that. With 'exact' the host is set to that
    /// width outright instead of leaving it alone within a couple of pixels.
    /// </summary>
    /// <param name="exact">Resize whenever the width differs at all.</param>
    public void ApplyLabelColumn(bool exact = false)
    {
      if (m_label_host == null)
        return;

      // The section decides the shared column width from this panel's width, so labels line up
      // across control sets.
      int width = m_section.LabelColumnWidth(Width, StandardSpacing().Width);

      // The texture button spacer (texturized buttons, colour swatches) tracks
      // the narrower of the column and the controls' own width budget, and the
      // column is capped to the same budget: spacer + textbox + label must fit
      // the panel. As the window shrinks the spacer gives up its width first,
      // then the textbox, which never goes below TEXTURE_TEXT_MIN_WIDTH.
      if (m_texture_row_control != null && m_snc != null && Width > 0)
      {
        int spacing = StandardSpacing().Width;

        if (m_texture_row_spacer)
        {
          // This is the width the content text box needs for its current text, and it is kept free
          // before the spacer is given any room.
          int textWidth = m_snc.MinimumWidth(m_snc.AddContentTextWidth());

          // Never let the spacer widen the row beyond the panel.
          int target = Math.Max(0, Math.Min(m_spacer_target_width, Width - width - spacing - textWidth));

          if (target != m_texture_row_control_width)
          {
            m_texture_row_control.Width = target;
            m_texture_row_control_width = target;
          }
        }

        // The budget is computed after the spacer has shrunk, so the label column only gives up
        // width once the spacer reaches 0. After that the text box keeps at least
        // TEXTURE_TEXT_MIN_WIDTH. With Width 200, spacer 0, spacing 5 and a minimum of 60, the
        // label column is capped at 135.
        int budget = Width - m_texture_row_control_width - spacing - m_snc.MinimumWidth(TEXTURE_TEXT_MIN_WIDTH);
        width = Math.Max(0, Math.Min(width, budget));
      }

      int threshold = exact ? 0 : SIZE_CHANGE_THRESHOLD;

      // The threshold stops the host being resized again and again by a pixel or two as the panel
      // resizes. A negative column width from the section is ignored entirely.
      if (width >= 0 && Math.Abs(m_label_host.Width - width) > threshold)
        m_label_host.Width = width;
    }

    /// <summary>
    /// Make a control that is laid out as part of the texture button row
    /// (a texturized content button, or the pair of colour swatches), so an
    /// adjacent plain spacer can be inserted for any rows that have no 
    /// such button and the texture-name text boxes line up down the controls column.
    /// </summary>
    /// <param name="control">The section's button.</param>
    protected Control TexturedRowControl(Control control)
    {
      m_texture_row_control = control;
      // A laid-out control reports its width; otherwise record its preferred width.
      m_texture_row_control_width = (control.Width > 0) ? control.Width
        : (int)Math.Ceiling(control.GetPreferredSize().Width);

      return control;
    }

    /// <summary>
    /// The width of this control set's texture-button -- or swatch pair.
    /// 0 for a row without one, or whose spacer is standing in for it.
    /// </summary>
    public int TexturedRowControlWidth()
    {
      // A spacer stands in for a button but reports 0 here. This keeps spacer widths from being
      // counted when the widest real texture button is measured.
      return (m_texture_row_control != null && !m_texture_row_spacer) ? m_texture_row_control_width : 0;
    }

    /// <summary>
    /// The standard two-column control-set table: the label-column host on the left,
    /// the control on the right. With a fixed control width the control cell is kept
    /// at its own (minimum) size and a final spacer cell takes all the leftover width,
    /// so the control never stretches.
    /// </summary>
    /// <param name="labelHost">The host placed in the label column.</param>
    /// <param name="control">The control placed after it.</param>
    /// <returns>A two- or three-column row ready to hang in a table row.</returns>
    protected TableRow LabelControlRow(Control labelHost, Control control)
    {
      TableCell labelCell = new TableCell(labelHost);

      // With a fixed control width the control cell does not stretch, and a trailing empty cell
      // takes up the leftover width.
      if (HasFixedControlWidth())
        return new TableRow(labelCell, new TableCell(control), new TableCell(null, true));

      return new TableRow(labelCell, new TableCell(control, true));
    }

    /// <summary>
    /// The spacing between the label host and the control for LabelControlRow: same
    /// horizontal gap as the rest of the table, no vertical padding.
    /// </summary>
    protected Size LabelControlSpacing()
    {
      return new Size(StandardSpacing().Width, 0);
    }

    /// <summary>
    /// The width the texture button spacer may grow to so this row's textbox
    /// lines up with the rows that have texture buttons.
    /// </summary>
    public void SetControlSpacerWidth(int width)
    {
      m_spacer_target_width = width;
    }

    /// <summary>
    /// The spacer that stands in for this row's texture button so its textbox
    /// lines up with the content textboxes of rows that do have buttons -- and
    /// that shrinks with the panel in concert with the label column.
    /// </summary>
    protected Control ControlSpacer()
    {
      m_texture_row_spacer = true;

      Control spacer = TexturedRowControl(new Panel { Width = 0 });
      // TexturedRowControl has just recorded the preferred width of the empty panel. This resets
      // it so that ApplyLabelColumn starts the spacer from 0 and grows it toward
      // m_spacer_target_width.
      m_texture_row_control_width = 0;

      return spacer;
    }

    /// <summary>
    /// Checks if this controlset has texturing extra requirements string.
    /// </summary>
    /// <returns>The indication of texturing requirement presence, ie. true if present.</returns>
    public bool HasTexturing()
    {
      if (m_row.ExtraReqs() != null && m_row.ExtraReqs().ToLower().Contains("texturing"))
        return true;

      return false;
    }

    /// <summary>
    /// Retrieves an extra automatically created panel as an extra for the control set.
    /// </summary>
    /// <returns>The extra automatic UI panel.</returns>
    public Panel ExtraReqsControl() { return m_snc; }
    /// <summary>
    /// Hooks the extra SubNodeCtrl's listeners when this control set becomes visible.
    /// </summary>
    public virtual void HookListeners() { if (m_snc != null) m_snc.HookListeners(); }

    /// <summary>
    /// Called when this control set becomes invisible; refreshes the extra SubNodeCtrl.
    /// </summary>
    public virtual void UnHookListeners() { if (m_snc != null) m_snc.DisplayData(); }

    /// <summary>
    /// Updates the master control and the extra <see cref="RDK.Controls.SubNodeCtrl"/> (extra requirements) if any.
    /// </summary>
    public virtual void DisplayData()
    {
      // When you hook up this control, make sure you first display your Value,
      // and then redisplay the rest of your content controls.
      // (that is, give derived classes the chance to do their own display data
      // before calling the extra data aspect that displays)
      if (m_snc != null)
        m_snc.DisplayData();

      if (m_EnableDisableCheckBox != null)
      {
        var context = m_row.AutoUIContext();
        if (context != null)
        {
          Variant v = GetContextValue(m_row.ParamName(), "enable-on");
          bool enableall = false;
          if (v.Type == Variant.Types.Integer)
          {
            int i = v.ToInt32();

            // The handler is detached while the checkbox is set from the model. Otherwise setting
            // Checked would write "enable-on" straight back to the context.
            m_EnableDisableCheckBox.CheckedChanged -= OnEnabledCheckedChanged;
            if (i == 0)
            {
              m_EnableDisableCheckBox.Checked = false;
              EnableDisable(false);
              m_row.SetEnableState(false);
            }
            else if (i == 1)
            {
              m_EnableDisableCheckBox.Checked = true;
              EnableDisable(true);
              m_row.SetEnableState(true);
            }
            else if (i == 2)
            {
              // The value 2 maps to the indeterminate state (null). It disables the row the same
              // way 0 does. Any other integer leaves the checkbox as it was.
              m_EnableDisableCheckBox.Checked = null;
              EnableDisable(false);
              m_row.SetEnableState(false);
            }
            m_EnableDisableCheckBox.CheckedChanged += OnEnabledCheckedChanged;
          }

          // A null (mixed) checkbox counts as unchecked here, so controls are enabled only when
          // the master enable is on and the box is checked.
          enableall = m_bMasterEnable && m_EnableDisableCheckBox.Checked.GetValueOrDefault();

          EnableDisableControls(enableall);
        }
      }
    }

    /// <summary>
    /// Enables/Disables the specific controlset, including texturing controls if any.
    /// </summary>
    /// <param name="enable">enable state</param>
    public void EnableDisableControls(bool enable)
    {
      // The SubNodeCtrl that might hold all of our controls if we have the
      // texturing supplemental feature gets enabled/disabled by us.

      if (m_snc != null)
      {
        Variant v = GetContextValue(m_row.ParamName(), "texture-on");
        // Each texturing sub-control is enabled only when the context has a value for it.
        m_snc.CheckBoxEnabled = !v.IsNull;
        v = GetContextValue(m_row.ParamName(), "texture-amount");
        m_snc.AmountEnabled = !v.IsNull;
      }

      EnableDisable(enable);
    }

    /// <summary>
    /// Set the master enable for the whole table if there is one.
    /// </summary>
    /// <param name="bEnabled"></param>
    public void SetMasterEnable(bool bEnabled)
    {
      m_bMasterEnable = bEnabled;

      if (m_snc != null)
        m_snc.Enabled = m_bMasterEnable;

      Variant v = GetContextValue(m_row.ParamName(), "control-set-enable");
      // The context can veto enabling through a Bool "control-set-enable" that is false. m_snc has
      // already been set to the master state by that point.
      if (v.Type == Variant.Types.Bool && !v.ToBoolean())
        bEnabled = false;

      EnableDisable(bEnabled);
    }

    /// <summary>
    /// Enables/Disables the controlset itself.
    /// </summary>
    /// <param name="bEnabled"></param>
    public virtual void EnableDisable(bool bEnabled)
    {
      if (m_snc != null)
        m_snc.Enabled = bEnabled;
    }

    /// <summary>
    /// Retrieves a UIContext value.
    /// </summary>
    /// <param name="sParamName">The name of the current parameter.</param>
    /// <param name="name">The name of the value being retrieved.</param>
    /// <returns>The value that is to be retrieved, returned in a Variant type.</returns>
    public Variant GetContextValue(string sParamName, string name)
    {
      Variant vValue = new Variant();
      var context = m_row.AutoUIContext();
      if (context != null)
      {
        // With no context the Variant is returned null, so callers fall back to their defaults.
        context.GetValue(sParamName, name, ref vValue);
      }
      return vValue;
    }

    /// <summary>
    /// The control width usable by the caller -- 'set-control-width' when present.
    /// </summary>
    /// <param name="defaultWidth">The width to use if there is no control width.</param>
    /// <returns>The width to use for the control.</returns>
    protected int ControlWidth(int defaultWidth)
    {
      string extraReqs = m_row.ExtraReqs();

      if (extraReqs == null || (!extraReqs.ToLower().Contains("set-control-width")))
        return defaultWidth;

      Variant v = GetContextValue(m_row.ParamName(), "control-width");
      // A mixed value, a missing value or a width of 0 or less all fall back to the default width.
      if (!v.IsNull && !v.Varies)
      {
        int controlWidth = v.ToInt32();
        if (controlWidth > 0)
          return controlWidth;
      }

      return defaultWidth;
    }

    /// <summary>
    /// Whether the control carries a fixed supplied width -- 'set-control-width' --
    /// which LabelControlRow uses to keep the control at that size, with the column
    /// growing after it, rather than spreading it to the window.
    /// </summary>
    protected bool HasFixedControlWidth()
    {
      // Passing 0 as the default means this is true only when a positive width was supplied.
      return ControlWidth(0) > 0;
    }

    void OnEnabledCheckedChanged(object sender, EventArgs e)
    {
      if (m_row.AutoUIContext() != null)
      {
        // update value into child module
        Variant v;
        int checkedvalue = 0;
        if (!m_EnableDisableCheckBox.Checked.HasValue)
        {
          // The value written back uses 0 for off, 1 for on and 2 for indeterminate, the same
          // codes DisplayData reads from "enable-on".
          checkedvalue = 2;
          EnableDisable(false);
          m_row.SetEnableState(false);
        }
        else
        {
          if (m_EnableDisableCheckBox.Checked.GetValueOrDefault() == true)
          {
            checkedvalue = 1;
            EnableDisable(true);
            m_row.SetEnableState(true);
          }
          else
          {
            EnableDisable(false);
            m_row.SetEnableState(false);
          }
        }
        v = new Variant(checkedvalue);
        m_row.AutoUIContext().SetValue(m_row.ParamName(), "enable-on", v);
      }
    }
  }

  /// <summary>
  /// RdkUIBoolControlSet shows a checkbox which toggles a boolean method.
  /// </summary>
  class RdkUIBoolControlSet : RdkUIControlSet
  {
    readonly CheckBox m_check;
    bool m_control_hook = false;

    /// <summary>
    /// RdkUIBoolContolSet constructor
    /// </summary>
    /// <param name="row"></param>
    /// <param name="section"></param>
    public RdkUIBoolControlSet(RdkUIAutomaticUIRow row, RdkUIContentAutomaticSection section)
      : base(row, section)
    {
      m_check = new CheckBox { Text = m_row.DisplayName() };
      // The text colour follows the application paint colours only on Windows. The settings
      // handler is attached only there.
      if (HostUtils.RunningOnWindows)
      {
        m_check.TextColor = AppearanceSettings.GetPaintColor(PaintColor.TextEnabled).ToEto();
        RhinoApp.AppSettingsChanged += OnAppSettingsChanged;
      }
      RegisterControl();
      Panel p = ExtraReqsControl();

      TableLayout table1, table2, table3, table4, table5;
      if (p != null)
      {
        table1 = null;
        Control table1a = m_check;

        // If we have the enable checkbox go ahead and add it.
        if (m_EnableDisableCheckBox != null)
        {
          table4 = new TableLayout { Spacing = LabelControlSpacing() };
          table4.Rows.Add(new TableRow(new TableCell(m_EnableDisableCheckBox), new TableCell(m_check, true)));
          table1a = table4;
        }

        table4 = new TableLayout { Spacing = StandardSpacing() };
        // The check box's host takes its own natural width and no stretch, so the
        // spacer sits right next to it.
        table4.Rows.Add(new TableRow(new TableCell(InLabelColumn(table1a, CheckWidth), false), new TableCell(ControlSpacer(), false)));
        table1 = table4;

        table5 = new TableLayout { Spacing = StandardSpacing() };

        table5.Rows.Add(null);
        table5.Rows.Add(new TableRow((Control)p));
        table5.Rows.Add(null);
        table3 = table5;

        table5 = new TableLayout();
        table5.Rows.Add(new TableRow(new TableCell(table1, false), new TableCell(table3, true)));
        table5.Rows.Add(null);
        table2 = table5;

        Content = table2;
      }
      else
      {
        table3 = null;

        if (m_EnableDisableCheckBox == null)
        {
        table5 = new TableLayout();
        table5.Rows.Add(new TableRow(m_check));
        table5.Rows.Add(null);

          table3 = table5;
        }
        else
        {
        table5 = new TableLayout();
        table5.Rows.Add(new TableRow(new TableCell(m_EnableDisableCheckBox, false), new TableCell(m_check, true)));
          table5.Rows.Add(null);

          table3 = table5;
        }

        Content = table3;
      }
    }

    /// <summary>
    /// The width of the checkbox itself, plus the checkbox that can enable or disable the control set if present.
    /// </summary>
    /// <returns>The column width in pixels.</returns>
    private int CheckWidth()
    {
      int width = (int)Math.Ceiling(m_check.GetPreferredSize().Width);

      if (m_EnableDisableCheckBox != null)
        width += (int)Math.Ceiling(m_EnableDisableCheckBox.GetPreferredSize().Width) + LabelControlSpacing().Width;

      return width;
    }

    protected override void Dispose(bool disposing)
    {
      if (HostUtils.RunningOnWindows)
        RhinoApp.AppSettingsChanged -= OnAppSettingsChanged;

      base.Dispose(disposing);
    }

    void OnAppSettingsChanged(object sender, EventArgs e)
    {
      if (m_check.Enabled)
      {
        var check_color = AppearanceSettings.GetPaintColor(PaintColor.TextEnabled).ToEto();
        if (m_check.TextColor != check_color)
        {
          m_check.TextColor = check_color;
        }
      }
      else
      {
        var check_color = AppearanceSettings.GetPaintColor(PaintColor.TextDisabled).ToEto();
        if (m_check.TextColor != check_color)
        {
          m_check.TextColor = check_color;
        }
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

    /// <summary>
    /// Display SubNodeCtrl data.
    /// </summary>
    public override void DisplayData()
    {
      // The checked handler is detached while the model value is shown. Setting m_check.Checked
      // here would otherwise write the value back and raise RowChanged.
      UnRegisterControl();

      // do not make any calls here to CLOBBER OR INVALIDATE the value of the mixed checkbox
      // if you are editing or updating it to "mixed" if multiple objects are selected

      base.DisplayData();

      Variant vValue = m_row.Value();
      if (vValue.Varies)
      {
        // This will display the content checkbox in an "indeterminate state".
        m_check.Checked = null;
      }
      else
      {
        m_check.Checked = vValue.ToBoolean();
      }

      RegisterControl();
    }

    public override void EnableDisable(bool bEnabled)
    {
      base.EnableDisable(bEnabled);

      m_check.Enabled = bEnabled;
    }

    void RegisterControl()
    {
      if (!m_control_hook)
      {
        m_check.CheckedChanged += OnCheckedChanged;
        m_control_hook = true;
      }
    }

    void UnRegisterControl()
    {
      if (m_control_hook)
      {
        m_check.CheckedChanged -= OnCheckedChanged;
        m_control_hook = false;
      }
    }

    void OnCheckedChanged(object sender, EventArgs e)
    {
      m_row.SetValue(new Variant(m_check.Checked));
      m_row.RowChanged();
    }
  }

  /// <summary>
  /// RdkUILabelledControlSet displays a row containing a title (left) and the value of a variant (right).
  /// </summary>
  class RdkUILabelledControlSet : RdkUIControlSet
  {
    readonly Title m_label;
    bool m_control_hook = false;

    /// <summary>
    /// RdkUILabelledControlSet constructor
    /// </summary>
    /// <param name="row"></param>
    /// <param name="section"></param>
    public RdkUILabelledControlSet(RdkUIAutomaticUIRow row, RdkUIContentAutomaticSection section)
      : base(row, section)
    {
      m_label = new Title(m_EnableDisableCheckBox) { Text = m_row.DisplayName() };

      RegisterControl();

      Panel p1 = ExtraReqsControl();
      // A texturing row with an empty display name falls through to the else branch, which shows
      // just the label and leaves out the texturing controls.
      if (p1 != null && m_label.Text.Length > 0)
      {
        if (m_label.Text.Length > 0)
        {
          TableLayout table1, table2, table3;
          table3 = new TableLayout
          {
            Spacing = StandardSpacing()
          };

          table3.Rows.Add(null);
          table3.Rows.Add(new TableRow(new TableCell(InLabelColumn(m_label), false), new TableCell(ControlSpacer(), false)));
          table3.Rows.Add(null);
          table1 = table3;


          table3 = new TableLayout
          {
            Spacing = StandardSpacing()
          };

          table3.Rows.Add(null);
          table3.Rows.Add(new TableRow(new TableCell(p1)));
          table3.Rows.Add(null);
          table2 = table3;

          table3 = new TableLayout();

          table3.Rows.Add(new TableRow(new TableCell(table1, false), new TableCell(table2, true)));
          table3.Rows.Add(null);
          Content = table3;
        }
      }
      else
      {
        Content = m_label;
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
      UnRegisterControl();

      base.DisplayData();

      RegisterControl();
    }

    public override void EnableDisable(bool bEnabled)
    {
      base.EnableDisable(bEnabled);

      m_label.Enabled = bEnabled;
    }

    void RegisterControl()
    {
      if (!m_control_hook)
      {
        // We can hook up extra events here as you need them
        // if we had any - we never do right now.
        m_control_hook = true;
      }
    }

    void UnRegisterControl()
    {
      if (m_control_hook)
      {
        m_control_hook = false;
      }
    }


  }

  /// <summary>
  /// RdkUI3dPointControlSet uses a set of NumericUpDown controls to manage a three-dimensional point.
  /// </summary>
  class RdkUI3dPointControlSet : RdkUIControlSet
  {
    // One unit-parsing spin box per vector component.
    readonly NumericUpDownWithUnitParsing m_ud_x;
    readonly NumericUpDownWithUnitParsing m_ud_y;
    readonly NumericUpDownWithUnitParsing m_ud_z;
    readonly Title m_label;
    bool m_control_hook = false;

    /// <summary>
    /// RdkUI3dPointControlSet constructor
    /// </summary>
    /// <param name="row"></param>
    /// <param name="section"></param>
    public RdkUI3dPointControlSet(RdkUIAutomaticUIRow row, RdkUIContentAutomaticSection section)
      : base(row, section)
    {
      m_ud_x=new NumericUpDownWithUnitParsing(true) { TextAlignment = TextAlignment.Left, AlternateText = Localization.LocalizeString("varies", 503) };
      m_ud_y=new NumericUpDownWithUnitParsing(true) { TextAlignment = TextAlignment.Left, AlternateText = Localization.LocalizeString("varies", 1538) };
      m_ud_z=new NumericUpDownWithUnitParsing(true) { TextAlignment = TextAlignment.Left, AlternateText = Localization.LocalizeString("varies", 1539) };

      // If the row supplies a fixed control width ('set-control-width'), size each spin
      // box to that; otherwise keep the default width.
      int controlWidth = ControlWidth(m_colorbutton_stepper_width);
      m_ud_x.Width = controlWidth;
      m_ud_y.Width = controlWidth;
      m_ud_z.Width = controlWidth;

      m_label = new Title(m_EnableDisableCheckBox);
      var str = m_row.DisplayName();
      if (str != null) 
      {
        m_label.Text = str;
      }
      else
      {
       m_label.Text = "";
      }

      m_ud_x.ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.UponEnteringField;
      m_ud_y.ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.UponEnteringField;
      m_ud_z.ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.UponEnteringField;

      var max = m_row.Max();
      var min = m_row.Min();

      if (!max.IsNull)
      {
        m_ud_x.MaxValue = max.ToDouble();
        m_ud_y.MaxValue = max.ToDouble();
        m_ud_z.MaxValue = max.ToDouble();
      }
      if (!min.IsNull)
      {
        m_ud_x.MinValue = min.ToDouble();
        m_ud_y.MinValue = min.ToDouble();
        m_ud_z.MinValue = min.ToDouble();
      }

      // Decimal places are applied only when the value is the same across the selection.
      Variant v = GetContextValue(m_row.ParamName(), "fixed-decimal-places-amount");
      if (!v.IsNull && !v.Varies)
      {
        m_ud_x.DecimalPlaces = v.ToInt32();
        m_ud_y.DecimalPlaces = v.ToInt32();
        m_ud_z.DecimalPlaces = v.ToInt32();
      }

      RegisterControl();

      // With a fixed control width the row columns hug their contents; otherwise the
      // value column takes the leftover width.
      bool spread = !HasFixedControlWidth();

      TableLayout table = new TableLayout
      {
        Rows =
        {
          new TableRow(new TableCell(new Label{Text = "X: "}, false), new TableCell(m_ud_x, spread)),
          new TableRow(new TableCell(new Label{Text = "Y: "}, false), new TableCell(m_ud_y, spread)),
          new TableRow(new TableCell(new Label{Text = "Z: "}, false), new TableCell(m_ud_z, spread)),
        }
      };

      // An unnamed row shows only the X/Y/Z grid, with no label column.
      if (m_label.Text.Length > 0)
      {
        Content = new TableLayout
        {
          Spacing = LabelControlSpacing(),
          Rows = 
          {
            LabelControlRow(InLabelColumn(new TableLayout
              {
                Padding = new Padding(0, 3, 0, 0),
                Rows =
                {
                new TableRow(m_label),
                null
                }
              }, m_label.PreferredWidth), table),
            null
          }
        };
      }
      else
      {
        Content = table;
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
      // The spin-box handlers are detached so that writing the model values into the boxes does
      // not fire OnValueXChanged and friends.
      UnRegisterControl();

      // In DisplayData we will update the GUI, not the model.

      base.DisplayData();

      Variant v = m_row.Value();
      if (v.Varies)
      {
        m_ud_x.IsAlternateTextVisible=true;
        m_ud_y.IsAlternateTextVisible = true;
        m_ud_z.IsAlternateTextVisible = true;
      }
      else
      {
        var pt = m_row.Value();
        m_ud_x.IsAlternateTextVisible = false;
        m_ud_y.IsAlternateTextVisible = false;
        m_ud_z.IsAlternateTextVisible = false;

        // A null value leaves the spin boxes showing whatever they held before.
        if (!pt.IsNull)
        {
          var point = pt.ToVector3d();
          m_ud_x.Value = point.X;
          m_ud_y.Value = point.Y;
          m_ud_z.Value = point.Z;
        }
      }

      RegisterControl();
    }

    /// <summary>
    /// Override to enable/disable the content of the RdkUI3dPointControlset.
    /// </summary>
    /// <param name="bEnabled"></param>
    public override void EnableDisable(bool bEnabled)
    {
      base.EnableDisable(bEnabled);

      m_ud_x.Enabled = bEnabled;
      m_ud_y.Enabled = bEnabled;
      m_ud_z.Enabled = bEnabled;
    }

    void RegisterControl()
    {
      if (!m_control_hook)
      {
        m_ud_x.ValueChanged += OnValueXChanged;
        m_ud_y.ValueChanged += OnValueYChanged;
        m_ud_z.ValueChanged += OnValueZChanged;
        m_control_hook = true;
      }
    }

    void UnRegisterControl()
    {
      if (m_control_hook)
      {
        m_ud_x.ValueChanged -= OnValueXChanged;
        m_ud_y.ValueChanged -= OnValueYChanged;
        m_ud_z.ValueChanged -= OnValueZChanged;
        m_control_hook = false;
      }
    }

    void OnValueXChanged(object sender, EventArgs e)
    {
      Variant v = m_row.Value();
      var point = v.ToVector3d();
      // Only the edited component is replaced; the other two come from the current row value. The
      // comparison skips the write and RowChanged when the box already matches the model.
      if (!point.X.Equals(m_ud_x.Value))
      {
        point.X = m_ud_x.Value;
        m_row.SetValue(new Variant(point));
        m_row.RowChanged();
      }
    }

    void OnValueYChanged(object sender, EventArgs e)
    {
      Variant v = m_row.Value();
      var point = v.ToVector3d();
      // Same pattern as X: only Y changes, and the write happens only when it differs from the
      // model.
      if (!point.Y.Equals(m_ud_y.Value))
      {
        point.Y = m_ud_y.Value;
        m_row.SetValue(new Variant(point));
        m_row.RowChanged();
      }
    }

    void OnValueZChanged(object sender, EventArgs e)
    {
      Variant v = m_row.Value();
      var point = v.ToVector3d();
      // Same pattern as X: only Z changes, and the write happens only when it differs from the
      // model.
      if (!point.Z.Equals(m_ud_z.Value))
      {
        point.Z = m_ud_z.Value;
        m_row.SetValue(new Variant(point));
        m_row.RowChanged();
      }
    }
  }


}
