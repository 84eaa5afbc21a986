/*
 * Shows and edits the gamma value of a post effect through a numeric box, four preset buttons, a
 * slider and a curve preview. Every edit goes through SetGamma, which writes the value through the
 * controller's post-effects writer and then commits or discards. DisplayData reads the stored
 * value back through Gamma and pushes it into the box and slider while the control handlers are
 * detached, so loading a value does not write it straight back. Handlers are attached on
 * LoadComplete and removed on UnLoad, and the events_registered flag keeps repeated calls from
 * subscribing twice.
 */
using Eto.Drawing;
using Eto.Forms;

using Rhino.Render;
using Rhino.Render.PostEffects;
using Rhino.UI;
using Rhino.UI.Controls;
using static Rhino.UI.Controls.DataSource;
using EventArgs = System.EventArgs;

using RDK.Controls;

using RDK.Utilities;

using System;
using System.ComponentModel;
using System.Linq;
using Slider = Rhino.UI.Controls.Slider;

namespace RDK.Panels.Render
{
  internal class PostEffectGammaSection : PostEffectSection
  {
    public PostEffectGammaSection()
    {
      this.InitializeComponents();
      this.InitializeLayout();
      // The LoadComplete and UnLoad pair keeps the control handlers attached only while the
      // section is loaded.
      this.LoadComplete += OnLoadComplete;
      this.UnLoad += OnUnLoad;
    }

    public override LocalizeStringPair Caption { get { return new LocalizeStringPair("Gamma", Localization.LocalizeString("Gamma", 1339)); } }
    /// <summary>
    /// The height follows the laid-out content plus a 2-pixel margin.
    /// </summary>
    public override int SectionHeight { get { return Content.Height + 2; } }

    public override string BuiltInName()
    {
      return SS_PEP_GAMMA;
    }

    public override PostEffectType Type()
    {
      return PostEffectType.Late;
    }

    void InitializeComponents()
    {
      // The 0.2 to 5.0 range matches the slider's range. ValueChanged update mode makes typed
      // edits raise ValueChanged, which OnEditChanged handles.
      m_gamma = new NumericUpDownWithUnitParsing(true) { AlternateText = Localization.LocalizeString("Varies", 354), HideAlternateTextWhenValueChanges = true, MinValue = 0.2, MaxValue = 5.0, DecimalPlaces = 2, MaximumDecimalPlaces = 2, Increment = 0.01, ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.ValueChanged, TextAlignment = TextAlignment.Left };
      // All four preset buttons share one width: the text "2.2" measured in the default font plus
      // 10 pixels, so the buttons line up evenly.
      var width = (int)RdkUtilities.MeasureString("2.2", SystemFonts.Default()).Width + 10;
      m_button_1_0 = new Button { Text = "1.0", Width = width };
      m_button_1_5 = new Button { Text = "1.5", Width = width };
      m_button_1_8 = new Button { Text = "1.8", Width = width };
      m_button_2_2 = new Button { Text = "2.2", Width = width };

      // The graph function keeps a reference back to this section so that it can read the current
      // stored gamma on every evaluation.
      m_graph_function = new GraphSectionFunction(this);
      m_graph_control = new GraphControl { Width = 150, Height = 150 };
      m_graph_control.SetGraphFunction(m_graph_function);

      m_slider = new Slider(this, false, "0.2", "5.0");
      m_slider.SetMinMax(0.2, 5.0);
    }

    void InitializeLayout()
    {
      var spacing = RhinoLayout.Spacing(RhinoLayout.SpacingType.Medium);

      var top_layout = new TableLayout { Spacing = spacing };
      // The numeric box's cell is the only one set to scale, so it takes the leftover width while
      // the buttons keep their fixed widths.
      top_layout.Rows.Add(new TableRow(new TableCell(m_gamma, true), new TableCell(m_button_1_0, false), new TableCell(m_button_1_5, false), new TableCell(m_button_1_8, false), new TableCell(m_button_2_2, false)));

      var layout = new TableLayout { Spacing = spacing };
      layout.Rows.Add(top_layout);
      layout.Rows.Add(new TableRow(m_graph_control));
      layout.Rows.Add(new TableRow(m_slider));

      this.Content = layout;
    }

    void OnLoadComplete(object sender, EventArgs e)
    {
      RegisterControlEvents();
    }

    void OnUnLoad(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
    }

    void RegisterControlEvents()
    {
      // The flag makes registering idempotent, because both OnLoadComplete and DisplayData call
      // this method.
      if (!this.events_registered)
      {
        m_button_1_0.Click += OnButton10Click;
        m_button_1_5.Click += OnButton15Click;
        m_button_1_8.Click += OnButton18Click;
        m_button_2_2.Click += OnButton22Click;
        m_gamma.ValueChanged += OnEditChanged;
        m_slider.PropertyChanged += OnSliderChanged;

        this.events_registered = true;
      }
    }

    void UnRegisterControlEvents()
    {
      if (this.events_registered)
      {
        m_button_1_0.Click -= OnButton10Click;
        m_button_1_5.Click -= OnButton15Click;
        m_button_1_8.Click -= OnButton18Click;
        m_button_2_2.Click -= OnButton22Click;
        m_gamma.ValueChanged -= OnEditChanged;
        m_slider.PropertyChanged -= OnSliderChanged;

        this.events_registered = false;
      }
    }

    /// <summary>
    /// No range check is done here; the box's MinValue and MaxValue bound what it reports.
    /// </summary>
    void OnEditChanged(object sender, EventArgs e)
    {
      var gamma = m_gamma.Value;
      SetGamma((float)gamma);
    }

    void OnSliderChanged(object sender, PropertyChangedEventArgs e)
    {
      SetGamma((float)m_slider.Value1.Value);
    }

    void OnButton10Click(object sender, EventArgs e)
    {
      SetGamma(1.0f);
    }

    void OnButton15Click(object sender, EventArgs e)
    {
      SetGamma(1.5f);
    }

    void OnButton18Click(object sender, EventArgs e)
    {
      SetGamma(1.8f);
    }

    void OnButton22Click(object sender, EventArgs e)
    {
      SetGamma(2.2f);
    }

    /// <summary>
    /// Falls back to 1.0 when there is no controller, no reader, or the parameter can't be read.
    /// EnableDisableControls, DisplayData and the graph function each call this to get the stored
    /// value.
    /// </summary>
    float Gamma()
    {
      var gamma = 1.0f;

      var controller = Controller();
      if (null == controller)
        return gamma;

      var peps = controller.PostEffectsReader;
      if (null == peps)
        return gamma;

      var v = new Variant();
      if (!peps.GetParameter(PepId(), SS_PEP_GAMMA, ref v))
        return gamma;

      gamma = (float)v.ToDouble();

      return gamma;
    }

    /// <summary>
    /// When SetParameter fails, the controller's pending changes for the post-effects provider are
    /// discarded instead of committed.
    /// </summary>
    void SetGamma(float gamma)
    {
      var controller = Controller();
      if (null == controller)
        return;

      var peps = controller.PostEffectsWriter;
      if (null == peps)
        return;

      var v = new Variant(gamma);
      if (peps.SetParameter(PepId(), SS_PEP_GAMMA, v))
      {
        controller.Commit(ProviderIds.RdkRenderingPostEffects);
      }
      else
      {
        controller.Discard(ProviderIds.RdkRenderingPostEffects);
      }
    }

    public override void DisplayData()
    {
      base.DisplayData();

      // Detaching first stops the writes to m_gamma and m_slider below from raising ValueChanged
      // or PropertyChanged, which would call SetGamma and commit the same value again.
      UnRegisterControlEvents();

      var gamma = Gamma();
      m_gamma.Value = gamma;
      m_slider.Value1 = gamma;

      // Invalidate forces a redraw, and the redraw recomputes the curve through CalculateV from
      // the stored gamma.
      m_graph_control.Invalidate();
      EnableDisableControls();
      RegisterControlEvents();
    }

    /// <summary>
    /// Each preset button is disabled when the stored gamma matches its value within 1e-6. For
    /// example, a stored 2.2 disables only the "2.2" button.
    /// </summary>
    public override void EnableDisableControls()
    {
      var gamma = Gamma();

      var for_both_enabled = !(LBPIsFloatEqual(gamma, 1.0f)); m_button_1_0.Enabled = for_both_enabled;
      for_both_enabled = !(LBPIsFloatEqual(gamma, 1.5f)); m_button_1_5.Enabled = for_both_enabled;
      for_both_enabled = !(LBPIsFloatEqual(gamma, 1.8f)); m_button_1_8.Enabled = for_both_enabled;
      for_both_enabled = !(LBPIsFloatEqual(gamma, 2.2f)); m_button_2_2.Enabled = for_both_enabled;
    }

    /// <summary>
    /// Treats two floats as equal when their absolute difference is below 1e-06, so 1.8f and
    /// 1.8000001f compare equal.
    /// </summary>
    bool LBPIsFloatEqual(float f1, float f2)
    {
      var c = System.Math.Abs(f1 - f2);
      if (c < 1e-06)
        return true;
      return false;
    }

    class GraphSectionFunction : GraphFunction
    {
      readonly PostEffectGammaSection m_gamma_section;
      public GraphSectionFunction(PostEffectGammaSection sec) { m_gamma_section = sec; }
      /// <summary>
      /// Maps d to d raised to 1/g, with the stored gamma clamped to [0.1, 5.0]. For gamma 2.2 and
      /// d 0.5 this gives 0.5^0.4545, about 0.73; gamma 1.0 gives a straight line.
      /// </summary>
      public override double CalculateV(double d)
      {
        var gamma = m_gamma_section.Gamma();
        var g = System.Math.Min(5.0, System.Math.Max(0.1, gamma));
        return System.Math.Pow(d, 1.0 / g);
      }
    }

    /// <summary>
    /// The same string serves both as the built-in name and as the parameter name read and written
    /// under PepId().
    /// </summary>
    static readonly string SS_PEP_GAMMA = "gamma";

    #region UI variables.

    NumericUpDownWithUnitParsing m_gamma;

    Button m_button_1_0, m_button_1_5, m_button_1_8, m_button_2_2;

    GraphSectionFunction m_graph_function;
    GraphControl m_graph_control;

    Slider m_slider;

    /// <summary>
    /// Records whether the control handlers are currently attached.
    /// </summary>
    bool events_registered;

    #endregion
  }
}
