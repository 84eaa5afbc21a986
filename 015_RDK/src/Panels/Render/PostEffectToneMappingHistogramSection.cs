/*
 * Builds a collapsible tone mapping histogram section that draws two graphs, "Before" and "After",
 * from the rendering histogram. When the selected tone mapping effect is the built-in
 * black-white-point effect, it also shows a two-marker slider for the black and white points and
 * an Auto Levels button. It works on its own view model, filled by copying the caller's data
 * sources. DisplayData rebuilds the layout, loads the black and white points into the slider and
 * widens the histogram range when needed. Slider drags and Auto Levels write new points through
 * the post-effects writer and commit them, and the resulting change notification leads back to
 * DisplayData.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using Rhino.DocObjects;
using Rhino.Render;
using Rhino.Render.PostEffects;
using Rhino.Runtime;
using RDK.Utilities;
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;
using Rhino.UI.Controls;
using Slider = Rhino.UI.Controls.Slider;
// ReSharper disable NotAccessedField.Local
// ReSharper disable InconsistentNaming

namespace RDK.Panels.Render
{
  using Rendering = Rhino.Render.DataSources.Rendering;

  class PostEffectToneMappingHistogramSection : EtoCollapsibleSection
  {
    /// <summary>
    /// Small legend swatch: a label filled with the given color, placed inside a light grey panel.
    /// </summary>
    public class ColorPanel : Panel
    {
      Color m_background_color;
      Label m_label;

      public ColorPanel(Color cr)
      {
        m_background_color = cr;
        m_label = new Label { BackgroundColor = cr };

        BackgroundColor = Colors.LightGrey;

        Content = m_label;
      }

      protected override void OnLoadComplete(EventArgs e)
      {
        base.OnLoadComplete(e);
        m_label.BackgroundColor = m_background_color;
      }
    }

    /// <summary>
    /// Histogram control whose data comes from the view model's rendering histogram reader; it
    /// returns an empty array when either the view model or the reader is missing.
    /// </summary>
    public class HistogramX : RDK.Controls.Histogram
    {
      readonly RenderViewModel m_view_model;

      public HistogramX(RenderViewModel vm)
      {
        m_view_model = vm;
      }

      public override int[] GetHistogram(int width, int height, float fMin, float fMax, uint graph, bool bPhotometric, bool bUseAlpha, bool bLogarithmic)
      {
        if (m_view_model == null)
        {
          return new int[0];
        }

        RenderingHistogram history = m_view_model.RenderingHistogramReader;

        if (history == null)
        {
          return new int[0];
        }

        // Each true option adds one flag to Simple; for example, photometric and logarithmic both
        // true give Simple | Photometric | Logarithmic.
        RenderingHistogram.HistogramFlags flags = RenderingHistogram.HistogramFlags.Simple;

        if (bPhotometric)
          flags |= RenderingHistogram.HistogramFlags.Photometric;

        if (bUseAlpha)
          flags |= RenderingHistogram.HistogramFlags.UseAlpha;

        if (bLogarithmic)
          flags |= RenderingHistogram.HistogramFlags.Logarithmic;

        RenderingHistogram.HistogramType graphtype = RenderingHistogram.HistogramType.Color;

        // Graph index 1 selects the luminance histogram, and every other index, including 0, uses
        // the color histogram.
        if (1u == graph)
        {
          graphtype = RenderingHistogram.HistogramType.Luminance;
        }

        return history.GetHistogram(width, height, fMin, fMax, graphtype, flags);
      }
    }

    /// <summary>
    /// Semi-transparent colors used both for the two graphs, in the order they are added, and for
    /// the Before and After legend swatches.
    /// </summary>
    private static readonly Color col_early_peps = new Color(Colors.Blue, 0.4f);
    private static readonly Color col_tone_mapping_peps = new Color(Colors.Red, 0.4f);

    /// <summary>
    /// Parameter names of the black and white points on the tone mapping effect.
    /// </summary>
    static readonly string wszBlackPoint = "tm-black-point";
    static readonly string wszWhitePoint = "tm-white-point";

    /// <summary>
    /// Fixed id used as the settings tag when no tone mapping effect is selected, and mixed into
    /// the tag otherwise.
    /// </summary>
    static readonly Guid idHistorySection = new Guid("EACE6BA4-6C65-47F7-B7BF-FC9DD198356A");

    HistogramX m_histogram;
    readonly ToneMappingPanel m_panel;
    readonly RenderViewModel m_view_model;
    Slider m_black_white_slider;
    Button m_bt_auto_levels;
    bool m_events_enabled;

    bool _isDisposed;

    public PostEffectToneMappingHistogramSection(ToneMappingPanel panel, RenderViewModel vm)
    {
      m_panel = panel;

      m_view_model = new RenderViewModel();
      UnsafeNativeMethods.ControllerCopyDataSources(vm.CppPointer, m_view_model.CppPointer);

      InitializeComponents();
      InitializeLayout();
      DisplayData();
      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }

    protected override void Dispose(bool disposing)
    {
      if (_isDisposed)
        return;

      m_view_model?.Dispose();
      _isDisposed = true;

      base.Dispose(disposing);
    }

    public override LocalizeStringPair Caption => new LocalizeStringPair("Histogram", Localization.LocalizeString("Histogram", 1522));
    /// <summary>
    /// The height reported to the section host is the content height plus two.
    /// </summary>
    public override int SectionHeight { get { return Content.Height + 2; } }
    public override bool Hidden { get { return false; } }
    public override bool Collapsible { get { return true; } }

    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);

      // Resizes that happen before loading, while hidden or with empty bounds do not redraw the
      // histogram.
      if (Bounds.IsZero || Bounds.IsEmpty || false == Visible || false == Loaded)
      {
        return;
      }

      if (m_panel != null && m_panel.IsVisible)
      {
        m_histogram.Refresh();
      }
    }

    public override string SettingsTag
    {
      get
      {
        // Each selected effect gets its own tag by XORing its id bytes with this section's id byte
        // by byte; because XOR with a fixed key is reversible, different effect ids always give
        // different tags.
        Guid id = PepId();

        if (Guid.Empty == id)
        {
          return idHistorySection.ToString();
        }

        byte[] id_ba = id.ToByteArray();
        byte[] idsht_ba = idHistorySection.ToByteArray();

        int len = id_ba.Length;
        byte[] result = new byte[len];

        for (int i = 0; i < len; i++)
        {
          result[i] = (byte) (id_ba[i] ^ idsht_ba[i]);
        }

        var result_id = new Guid(result);

        return result_id.ToString();
      }
    }

    RenderViewModel Controller()
    {
      return m_view_model;
    }

    /// <summary>
    /// Advanced controls are shown only when the selected tone mapping effect is the built-in
    /// black-white-point effect; without a reader this returns false.
    /// </summary>
    bool SupportsAdvancedControl()
    {
      RenderingPostEffects peps = Controller().PostEffectsReader;

      if (peps == null)
      {
        return false;
      }

      return peps.BuiltInPepId("black-white-point") == PepId();
    }

    /// <summary>
    /// Returns the id of the selected tone mapping effect, or Guid.Empty when no reader is
    /// available.
    /// </summary>
    Guid PepId()
    {
      RenderingPostEffects peps = Controller().PostEffectsReader;

      if (peps == null)
      {
        return Guid.Empty;
      }

      return peps.GetSelection(PostEffectType.ToneMapping);
    }

    void InitializeComponents()
    {
      m_histogram = new HistogramX(m_view_model)
      {
        Size = new Size(200, 100)
      };

      // The initial range of 0 to 1.5 matches the slider's initial range below; DisplayData widens
      // both together.
      m_histogram.SetLogarithmic(true);
      m_histogram.SetRange(0, 1.5f, false);
      m_histogram.AddGraph(col_early_peps);
      m_histogram.AddGraph(col_tone_mapping_peps);

      // Value1 holds the black point and Value2 the white point, as DisplayData and
      // OnBlackWhiteChanged read and write them.
      m_black_white_slider = new Slider(this, false)
      {
        MarkerPointColor1 = Colors.Black,
        MarkerPointColor2 = Colors.White,
        MultipleValues = true,
        AllowValuesToCrossRange = true,
        AllowValuesToCross = false,
        NewUIStyle = false,
        DrawBarColor = false
      };

      m_black_white_slider.SetMinMax(0, 1.5);

      m_bt_auto_levels = new Button { Text = Localization.LocalizeString("Auto Levels", 1363) };
    }

    void InitializeLayout()
    {
      Size spacing = RhinoLayout.Spacing(RhinoLayout.SpacingType.Control);

      var layout = new TableLayout { Spacing = spacing };

      layout.Rows.Add(new TableRow(new TableCell(m_histogram)));

      int width = spacing.Width;

      TableCell[] row =
      {
          new ColorPanel(col_early_peps) { Size = new Eto.Drawing.Size(10, 10) },
          new Label { Text = Localization.LocalizeString("Before", 1523), VerticalAlignment = VerticalAlignment.Center },
          new ColorPanel(col_tone_mapping_peps) { Size = new Eto.Drawing.Size(10,10) },
          new Label { Text = Localization.LocalizeString("After", 1524), VerticalAlignment = VerticalAlignment.Center },
          null
      };

      layout.Rows.Add(TableLayout.Horizontal(width, row));

      // The slider and Auto Levels rows are added only for the black-white-point effect; because
      // DisplayData calls this method again, these rows follow the current selection.
      if (SupportsAdvancedControl())
      {
        layout.Rows.Add(new TableRow(new TableCell(m_black_white_slider)));

        row = new TableCell[] { m_bt_auto_levels, null };

        layout.Rows.Add(TableLayout.Horizontal(spacing.Width, row));
      }

      Content = layout;
    }

    void OnLoadComplete(object sender, EventArgs e)
    {
      RegisterControlEvents();
    }

    void OnUnLoad(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
    }

    public void DisplayData()
    {
      RenderingPostEffects peps = Controller().PostEffectsReader;

      // Without a post-effects reader nothing is updated, and handler registration is left as it
      // was.
      if (peps == null)
      {
        return;
      }

      UnRegisterControlEvents();

      InitializeLayout();

      // The defaults of 1 are overwritten only when GetParameter succeeds; the white point is not
      // read if the black point fails, and the values are applied only when both reads succeed.
      Variant bp = new Variant((float)1);

      Variant wp = new Variant((float)1);

      bool ok1 = peps.GetParameter(peps.BuiltInPepId("black-white-point"), wszBlackPoint, ref bp);

      bool ok2 = ok1 && peps.GetParameter(peps.BuiltInPepId("black-white-point"), wszWhitePoint, ref wp);

      if (ok1 && ok2)
      {
        double dbp = bp.ToDouble(null);
        double dwp = wp.ToDouble(null);

        const double scale = 1.5;

        // The slider range is at least 0 to 1.5 and grows to fit a larger white point: a white
        // point of 2.0 gives 0 to 2.0, while 0.8 keeps 0 to 1.5.
        var max = Math.Max(scale, dwp);

        m_black_white_slider.SetMinMax(0, max);
        m_black_white_slider.Value1 = dbp;
        m_black_white_slider.Value2 = dwp;

        const float start = 0;

        float dstart = 0;
        float dend = 0;

        // Reads the histogram's current range so that it is reset and redrawn only when its upper
        // end actually changes.
        m_histogram.Range(ref dstart, ref dend);

        // Reduce chances of unintended graph refreshes and maintain responsiveness.
        if ((float)max != dend)
        {
          m_histogram.SetRange(start, (float)max, false);
          m_histogram.Refresh();
        }
      }

      // Auto Levels is shown only when a rendering exists to measure luminance from.
      bool hasRendering = Controller().RenderingReader != null;

      m_bt_auto_levels.Visible = hasRendering;

      RegisterControlEvents();
    }

    /// <summary>
    /// The m_events_enabled flag prevents double subscription; the handlers themselves are attached
    /// only while a view model exists.
    /// </summary>
    public virtual void RegisterControlEvents()
    {
      if (false == m_events_enabled)
      {
        if (m_view_model != null)
        {
          m_bt_auto_levels.Click += OnAutoLevelsClicked;

          m_black_white_slider.PropertyChanged += OnBlackWhiteChanged;

          m_view_model.RegisterControlEvents();

          m_view_model.PostEffectsChanged += OnPostEffectsChanged;

          m_view_model.RenderingHistogramChanged += OnRenderingHistogramChanged;
        }

        m_events_enabled = true;
      }
    }

    void UnRegisterControlEvents()
    {
      if (m_events_enabled)
      {
        if (m_view_model != null)
        {
          m_bt_auto_levels.Click -= OnAutoLevelsClicked;

          m_black_white_slider.PropertyChanged -= OnBlackWhiteChanged;

          m_view_model.UnRegisterControlEvents();

          m_view_model.PostEffectsChanged -= OnPostEffectsChanged;

          m_view_model.RenderingHistogramChanged -= OnRenderingHistogramChanged;
        }

        m_events_enabled = false;
      }
    }

    /// <summary>
    /// Rebuilds the controls and redraws the histogram even when its range did not change.
    /// </summary>
    public void ForceFullUpdate()
    {
      DisplayData();
      m_histogram.Refresh();
    }

    void OnRenderingHistogramChanged(object sender, PropertyChangedEventArgs e)
    {
      // Histogram updates, and post-effect updates below, are ignored while the owning tone
      // mapping panel is not visible.
      if (m_panel != null && m_panel.IsVisible)
      {
        m_histogram.Refresh();
      }
    }

    void OnPostEffectsChanged(object sender, PropertyChangedEventArgs e)
    {
      if (m_panel != null && m_panel.IsVisible)
      {
        // Data source update will do this.
        DisplayData();
      }
    }

    void OnAutoLevelsClicked(object sender, EventArgs e)
    {
      Rendering frame = Controller().RenderingReader;

      if (frame == null)
      {
        return;
      }

      // The black point becomes the rendering's minimum luminance and the white point its maximum.
      // For example, luminances from 0.02 to 3.4 give a black point of 0.02 and a white point of
      // 3.4, and once the change notification reaches DisplayData the slider widens to 0 to 3.4.
      float min = 0;
      float max = 0;

      frame.GetMinMaxLuminance(ref min, ref max);

      var PEPs = Controller().PostEffectsWriter;

      if (PEPs != null)
      {
        Variant wp = new Variant(max);
        PEPs.SetParameter(PepId(), wszWhitePoint, wp);

        Variant bp = new Variant(min);
        PEPs.SetParameter(PepId(), wszBlackPoint, bp);

        // Data source update will do this.
        Controller().Commit(DataSource.ProviderIds.RdkRenderingPostEffects);
      }
    }

    void OnBlackWhiteChanged(object sender, PropertyChangedEventArgs e)
    {
      // Only the slider's end-of-change notification is acted on, so a drag writes and commits the
      // points once when it finishes, not at every intermediate position.
      if (e.PropertyName.CompareTo("OnEndChanged") == 0)
      {
        RenderingPostEffects peps = Controller().PostEffectsWriter;

        if (peps != null)
        {
          // Both points are written before a single commit, so observers receive one update
          // containing both.
          float black_point = (float)m_black_white_slider.Value1.Value;
          Variant bp = new Variant(black_point);
          peps.SetParameter(PepId(), wszBlackPoint, bp);

          float white_point = (float)m_black_white_slider.Value2.Value;
          Variant wp = new Variant(white_point);
          peps.SetParameter(PepId(), wszWhitePoint, wp);

          // Data source update will do this.
          Controller().Commit(DataSource.ProviderIds.RdkRenderingPostEffects);
        }
      }
    }
  }
}
