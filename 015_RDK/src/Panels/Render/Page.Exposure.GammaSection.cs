/*
 * Builds the gamma part of the render panel's exposure page: a numeric box, four preset buttons, a
 * slider and a curve graph, all editing one gamma value. Every edit from these controls goes
 * through SetGamma, which writes via the view model's gamma writer and commits it. The view
 * model's GammaChanged event comes back into DisplayData, which refreshes the controls. Control
 * events are hooked between LoadComplete and UnLoad, and DisplayData detaches them while it pushes
 * values so its own updates are not written back as new edits. The current gamma comes from the
 * view model's reader, or from the render window's adjustment settings when there is no reader.
 */
using System;
using System.ComponentModel;
using Eto.Forms;
using Eto.Drawing;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.Render;
using RDK.Controls;

namespace RDK.Panels.Render
{
  class GammaSection : EtoCollapsibleSection
  {
    readonly RenderWindow m_render_window;
    readonly RenderViewModel m_view_model;

    /// <summary>
    /// The numeric box and the slider share the 0.2 to 5.0 range, and all four preset values fall
    /// inside it.
    /// </summary>
    NumericUpDownWithUnitParsing m_gamma;
    Button m_button_1_0, m_button_1_5, m_button_1_8, m_button_2_2;
    GraphSectionFunction m_graph_funtion;
    GraphControl m_graph_control;
    GenericSlider m_slider;

    public GammaSection(RenderPanel panel)
    {
      m_render_window = panel.RenderWindow;
      m_view_model = panel.ViewModel;

      InitializeComponents();
      InitializeLayout();

      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }

    public override LocalizeStringPair Caption => new LocalizeStringPair("Gamma", Localization.LocalizeString("Gamma", 1339));

    public override int SectionHeight => Content.Height + 2;

    void InitializeComponents()
    {
      m_gamma = new NumericUpDownWithUnitParsing(true) { AlternateText = Localization.LocalizeString("Varies", 354), HideAlternateTextWhenValueChanges = true, MinValue = 0.2, MaxValue = 5.0, DecimalPlaces = 2, MaximumDecimalPlaces = 2, Increment = 0.01 };

      m_button_1_0 = new Button { Text = "1.0" };
      m_button_1_5 = new Button { Text = "1.5" };
      m_button_1_8 = new Button { Text = "1.8" };
      m_button_2_2 = new Button { Text = "2.2" };

      // The graph function reads gamma straight from the render window rather than from the view
      // model reader, so the curve shows the window's adjustment each time the graph is
      // invalidated.
      m_graph_funtion = new GraphSectionFunction(m_render_window);
      m_graph_control = new GraphControl();
      m_graph_control.Height = 150;
      m_graph_control.Width = 150;
      m_graph_control.SetGraphFunction(m_graph_funtion);

      m_slider = new GenericSlider("0.2", "5.0", this, false);
      m_slider.SetMinMax(0.2, 5.0);
    }

    void InitializeLayout()
    {
      var gamma_row = new TableRow(new TableCell(m_gamma, true), new TableCell(m_button_1_0, true), new TableCell(m_button_1_5, true), new TableCell(m_button_1_8, true), new TableCell(m_button_2_2, true));

      var layout = new TableLayout
      {
        Padding = new Padding(2, 2),
        Spacing = new Size(5, 5),
        Rows =
        {
          new TableRow(gamma_row),
          new TableRow(new TableCell(m_graph_control, false)),
          new TableRow(m_slider),
        }
      };

      Content = layout;
    }

    void OnLoadComplete(object sender, EventArgs e)
    {
      // Register controls events.
      RegisterControlEvents();

      // Initialize controls with data.
      DisplayData();
    }

    void OnUnLoad(object sender, EventArgs e)
    {
      // Unregister events.
      UnRegisterControlEvents();
    }

    void RegisterControlEvents()
    {
      // Register user interface events.
      m_button_1_0.Click += OnButton10Click;
      m_button_1_5.Click += OnButton15Click;
      m_button_1_8.Click += OnButton18Click;
      m_button_2_2.Click += OnButton22Click;

      m_gamma.ValueChanged += OnEditChanged;

      m_slider.PropertyChanged += OnSliderChanged;

      if (null != m_view_model)
      {
        m_view_model.GammaChanged += OnGammaChanged;
      }
    }

    void UnRegisterControlEvents()
    {
      // Unregister events.
      m_button_1_0.Click -= OnButton10Click;
      m_button_1_5.Click -= OnButton15Click;
      m_button_1_8.Click -= OnButton18Click;
      m_button_2_2.Click -= OnButton22Click;

      m_gamma.ValueChanged -= OnEditChanged;

      m_slider.PropertyChanged -= OnSliderChanged;

      if (null != m_view_model)
      {
        m_view_model.GammaChanged -= OnGammaChanged;
      }
    }

    void OnGammaChanged(object sender, PropertyChangedEventArgs e)
    {
      DisplayData();
    }

    void OnEditChanged(object sender, EventArgs e)
    {
      double d = m_gamma.Value;
      SetGamma((float)d);
    }

    /// <summary>
    /// Any PropertyChanged notification from the slider writes the slider's current value as the
    /// new gamma.
    /// </summary>
    void OnSliderChanged(object sender, PropertyChangedEventArgs e)
    {
      var value = m_slider.Value;
      SetGamma((float)value);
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
    /// Uses the view model's reader when it is not null; otherwise the render window's adjustment
    /// supplies the gamma.
    /// </summary>
    public float Gamma()
    {
      var reader = m_view_model.GammaReader;

      if (null != reader)
      {
        float gamma = reader.Gamma;
        return gamma;
      }

      return m_render_window.GetAdjust().Gamma;
    }

    public void DisplayData()
    {
      // Detached first so that setting m_gamma and m_slider below does not fire OnEditChanged or
      // OnSliderChanged and send the same value back through SetGamma.
      UnRegisterControlEvents();

      float gamma = Gamma();
      m_gamma.Value = gamma;
      m_slider.Value = gamma;

      // Redraws the curve, which reads the gamma again when it draws.
      m_graph_control.Invalidate();

      EnableDisableControls();

      RegisterControlEvents();
    }

    /// <summary>
    /// A preset button is disabled while the current gamma already equals its value. For example,
    /// gamma 2.2 greys out the 2.2 button and leaves the other three enabled.
    /// </summary>
    void EnableDisableControls()
    {
      float gamma = Gamma();

      bool enable = !LBPIsFloatEqual(gamma, 1.0f);
      m_button_1_0.Enabled = enable;

      enable = !LBPIsFloatEqual(gamma, 1.5f);
      m_button_1_5.Enabled = enable;

      enable = !LBPIsFloatEqual(gamma, 1.8f);
      m_button_1_8.Enabled = enable;

      enable = !LBPIsFloatEqual(gamma, 2.2f);
      m_button_2_2.Enabled = enable;
    }

    /// <summary>
    /// Compares with an absolute tolerance of 1e-6 instead of exact float equality.
    /// </summary>
    bool LBPIsFloatEqual(float f1, float f2)
    {
      float diff = Math.Abs(f1 - f2);
      if (diff < 0.000001) return true;

      return false;
    }

    /// <summary>
    /// Without a writer the value is dropped silently; otherwise it is stored and then committed
    /// under the RdkRenderingGamma provider id.
    /// </summary>
    void SetGamma(float f)
    {
      RenderingGamma writer = m_view_model.GammaWriter;

      if (null != writer)
      {
        writer.Gamma = f;

        // Tell anything and everything.
        m_view_model.Commit(Rhino.UI.Controls.DataSource.ProviderIds.RdkRenderingGamma);
      }
    }

    class GraphSectionFunction : GraphFunction
    {
      readonly RenderWindow m_render_window;

      public GraphSectionFunction(RenderWindow wnd)
      {
        m_render_window = wnd;
      }

      /// <summary>
      /// Maps input d to d raised to 1/gamma, with gamma clamped to 0.1 to 5.0. For gamma 2.2 and d
      /// = 0.5 the result is about 0.73, so gammas above 1 bow the curve upward.
      /// </summary>
      public override double CalculateV(double d)
      {
        float gamma = m_render_window.GetAdjust().Gamma;
        double igamma = Math.Min(5.0, Math.Max(0.1, gamma));

        return Math.Pow(d, 1.0 / igamma);
      }
    }
  }
}
