/*
 * Shows hue, saturation and luminance sliders plus a restore-defaults button for one post effect,
 * and mirrors them to that effect's stored parameters. Reading goes DisplayData → Hue/Sat/Lum →
 * Get, which falls back to a default when nothing can be read. Writing goes slider PropertyChanged
 * → SetHue/SetSat/SetLum → Set, which commits on success and discards on failure. Handlers attach
 * on LoadComplete, detach on UnLoad, and are briefly detached inside DisplayData. The
 * events_registered flag keeps those paths from double-subscribing.
 */
using System;
using System.ComponentModel;
using Eto.Drawing;
using Eto.Forms;
using Rhino.Render;
using Rhino.Render.PostEffects;
using Rhino.UI;
using Rhino.UI.Controls;
using RDK.Utilities;
using Slider = Rhino.UI.Controls.Slider;

namespace RDK.Panels.Render
{
  internal class PostEffectHueSatLumSection : PostEffectSection
  {
    public PostEffectHueSatLumSection()
    {
      InitializeComponents();
      InitializeLayout();
      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }

    public override LocalizeStringPair Caption
    {
      get
      {
        // The first string is the untranslated caption, and the second is its localized form.
        return new LocalizeStringPair("Hue/Saturation/Luminance", Localization.LocalizeString("Hue/Saturation/Luminance", 1506));
      }
    }

    /// <summary>
    /// Content height plus 2 is what the host uses for this section's height.
    /// </summary>
    public override int SectionHeight { get { return Content.Height + 2; } }

    private static readonly string SS_PEP_HUESATLUM = "hue-sat-lum";
    public override string BuiltInName()
    {
      return SS_PEP_HUESATLUM;
    }

    public override PostEffectType Type()
    {
      // Reports this effect as a Late post effect.
      return PostEffectType.Late;
    }

    #region data members

    Slider m_slider_hue;
    Slider m_slider_sat;
    Slider m_slider_lum;
    Button m_button_restore_defaults;

    #endregion

    #region initialization

    void InitializeComponents()
    {
      // Hue spans 0 to 360 and, unlike saturation and luminance, does not set
      // AllowValuesToCrossMaxRange.
      m_slider_hue = new Slider(this, false, "0.0", "360.0");
      m_slider_hue.SetMinMax(0, 360);

      // Saturation and luminance both span 0 to 2, which puts the neutral value 1 at mid-slider.
      m_slider_sat = new Slider(this, false, "0.0", "2.0");
      m_slider_sat.SetMinMax(0, 2);
      m_slider_sat.AllowValuesToCrossMaxRange = true;

      m_slider_lum = new Slider(this, false, "0.0", "2.0");
      m_slider_lum.SetMinMax(0, 2);
      m_slider_lum.AllowValuesToCrossMaxRange = true;

      var button_text = Localization.LocalizeString("Restore Defaults", 1507);
      // The measured text width is scaled by 1.4 and truncated; for example, 55 becomes 77.
      var button_width = (int)(RdkUtilities.MeasureString(button_text, SystemFonts.Default()).Width * 1.4f);
      m_button_restore_defaults = new Button { Text = button_text, Width = button_width };
    }

    private void InitializeLayout()
    {
      var spacing = RhinoLayout.Spacing(RhinoLayout.SpacingType.NewLine);
      var measured_size = RdkUtilities.MeasureString("HueSatLum:", SystemFonts.Default());
      // One height, 1.2 times the sample text height (for example, 15 gives 18), is used for all
      // three labels so the rows match.
      var label_height = (int)(measured_size.Height * 1.2f);
      var hue_label = new Label { Text = Localization.LocalizeString("Hue:", 1508), VerticalAlignment = VerticalAlignment.Center, Height = label_height };
      var sat_label = new Label { Text = Localization.LocalizeString("Sat:", 1509), VerticalAlignment = VerticalAlignment.Center, Height = label_height };
      var lum_label = new Label { Text = Localization.LocalizeString("Lum:", 1510), VerticalAlignment = VerticalAlignment.Center, Height = label_height };
      var hue_ctrls = new TableLayout { Spacing = spacing, Rows = { new TableRow(new TableCell(hue_label), new TableCell(m_slider_hue, true)) } };
      var sat_ctrls = new TableLayout { Spacing = spacing, Rows = { new TableRow(new TableCell(sat_label), new TableCell(m_slider_sat, true)) } };
      var lum_ctrls = new TableLayout { Spacing = spacing, Rows = { new TableRow(new TableCell(lum_label), new TableCell(m_slider_lum, true)) } };
      // The null cell stretches to fill the row, keeping the button at its own width on the left.
      var revert_button = new TableLayout { Spacing = spacing, Rows = { new TableRow(new TableCell(m_button_restore_defaults), new TableCell(null, true)) } };
      Content = new TableLayout
      {
        Spacing = spacing,
        Rows =
        {
          hue_ctrls,
          sat_ctrls,
          lum_ctrls,
          revert_button
        }
      };
    }
    #endregion

    #region control event registration

    void OnLoadComplete(object sender, EventArgs e)
    {
      RegisterControlEvents();
    }

    void OnUnLoad(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
    }

    /// <summary>
    /// True while the four handlers are subscribed, so register and unregister each act only once
    /// in a row.
    /// </summary>
    bool events_registered;

    private void RegisterControlEvents()
    {
      if (!events_registered)
      {
        m_slider_hue.PropertyChanged += OnSliderChanged_Hue;
        m_slider_sat.PropertyChanged += OnSliderChanged_Sat;
        m_slider_lum.PropertyChanged += OnSliderChanged_Lum;
        m_button_restore_defaults.Click += OnButtonRestoreDefaults;
        events_registered = true;
      }
    }

    private void UnRegisterControlEvents()
    {
      if (events_registered)
      {
        m_slider_hue.PropertyChanged -= OnSliderChanged_Hue;
        m_slider_sat.PropertyChanged -= OnSliderChanged_Sat;
        m_slider_lum.PropertyChanged -= OnSliderChanged_Lum;
        m_button_restore_defaults.Click -= OnButtonRestoreDefaults;
        events_registered = false;
      }
    }

    /// <summary>
    /// Fires for any property change on the slider, and each firing writes and commits the current
    /// Value1.
    /// </summary>
    private void OnSliderChanged_Hue(object sender, PropertyChangedEventArgs e)
    {
      SetHue((float)m_slider_hue.Value1);
    }

    private void OnSliderChanged_Sat(object sender, PropertyChangedEventArgs e)
    {
      SetSat((float)m_slider_sat.Value1);
    }

    private void OnSliderChanged_Lum(object sender, PropertyChangedEventArgs e)
    {
      SetLum((float)m_slider_lum.Value1);
    }

    /// <summary>
    /// Resets all of this effect's parameters to factory values and commits; the sliders change
    /// only when DisplayData runs again.
    /// </summary>
    private void OnButtonRestoreDefaults(object sender, EventArgs e)
    {
      var controller = Controller();
      var writer = controller?.PostEffectsWriter;
      if (writer != null)
      {
        writer.ResetToFactoryDefaults(PepId());
        controller.Commit(DataSource.ProviderIds.RdkRenderingPostEffects);
      }
    }

    #endregion

    #region parameter manip.

    static readonly string SS_PEP_HUESATLUM_HUE = "hue";
    static readonly string SS_PEP_HUESATLUM_SAT = "saturation";
    static readonly string SS_PEP_HUESATLUM_LUM = "luminance";

    /// <summary>
    /// If the controller, the reader or GetParameter is missing or fails, dv is returned unchanged;
    /// otherwise, the Variant is read as a double and narrowed to float.
    /// </summary>
    float Get(float dv, string item)
    {
      var rc = dv;
      var controller = Controller();
      var reader = controller?.PostEffectsReader;
      if (reader != null)
      {
        var Val = new Variant();
        if (reader.GetParameter(PepId(), item, ref Val))
        {
          rc = (float)Val.ToDouble();
        }
      }
      return rc;
    }

    /// <summary>
    /// A false return from SetParameter leads to Discard rather than Commit, and when there is no
    /// writer nothing is written or discarded.
    /// </summary>
    void Set(float v, string item)
    {
      var controller = Controller();
      var writer = controller?.PostEffectsWriter;
      if (writer != null)
      {
        // If sucessful, commit changes. Otherwise, roll back.
        if (writer.SetParameter(PepId(), item, new Variant(v)))
        {
          controller.Commit(DataSource.ProviderIds.RdkRenderingPostEffects);
        }
        else
        {
          controller.Discard(DataSource.ProviderIds.RdkRenderingPostEffects);
        }
      }
    }

    float Hue()
    {
      // Hue falls back to 0, while saturation and luminance fall back to 1 when they cannot be
      // read.
      return Get(0.0f, SS_PEP_HUESATLUM_HUE);
    }

    float Sat()
    {
      return Get(1.0f, SS_PEP_HUESATLUM_SAT);
    }

    float Lum()
    {
      return Get(1.0f, SS_PEP_HUESATLUM_LUM);
    }

    void SetHue(float v)
    {
      Set(v, SS_PEP_HUESATLUM_HUE);
    }

    void SetSat(float v)
    {
      Set(v, SS_PEP_HUESATLUM_SAT);
    }

    void SetLum(float v)
    {
      Set(v, SS_PEP_HUESATLUM_LUM);
    }

    #endregion

    #region overrides

    public override void DisplayData()
    {
      base.DisplayData();

      // Assigning Value1 with handlers attached would call Set for each slider and commit the
      // values just read, so handlers are detached first and re-attached at the end.
      UnRegisterControlEvents();

      var v = Hue();
      m_slider_hue.Value1 = v;

      v = Sat();
      m_slider_sat.Value1 = v;

      v = Lum();
      m_slider_lum.Value1 = v;

      EnableDisableControls();
      RegisterControlEvents();
    }

    public override void EnableDisableControls()
    {
      var controller = Controller();
      // Only the restore button follows the RenderingReader check; the sliders are always left as
      // they are.
      var read_permitted = (controller != null && controller.RenderingReader != null);
      m_button_restore_defaults.Visible = read_permitted;
    }

    #endregion
  }
}
