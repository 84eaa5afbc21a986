/*
 * Edits a noise post effect: its amount, through a 0 to 10 slider, and a monochromatic flag,
 * through a checkbox. A change to either control calls SetParameters, which writes both parameters
 * and commits. DisplayData reads both back with handlers detached, so filling the controls does
 * not write back. Handlers are attached on LoadComplete and removed on UnLoad, and a flag guards
 * against registering twice.
 */
using Eto.Forms;

using Rhino.Render;
using Rhino.Render.PostEffects;
using Rhino.UI;
using Rhino.UI.Controls;
using static Rhino.UI.Controls.DataSource;
using EventArgs = System.EventArgs;

using System;
using System.ComponentModel;
using Slider = Rhino.UI.Controls.Slider;

namespace RDK.Panels.Render
{
  internal class PostEffectNoiseSection : PostEffectSection
  {
    public PostEffectNoiseSection()
    {
      this.InitializeComponents();
      this.InitializeLayout();
      this.LoadComplete += OnLoadComplete;
      this.UnLoad += OnUnLoad;
    }

    public override LocalizeStringPair Caption { get { return new LocalizeStringPair("Noise", Localization.LocalizeString("Noise", 504)); } }
    public override int SectionHeight { get { return Content.Height + 2; } }

    public override string BuiltInName()
    {
      return SS_PEP_NOISE;
    }

    public override PostEffectType Type()
    {
      return PostEffectType.Late;
    }

    void InitializeComponents()
    {
      m_check = new CheckBox { Text = Localization.LocalizeString("Monochromatic", 505) };
      m_slider = new Slider(this, false, "0.0", "10.0");
      // The slider labels and SetMinMax both use the 0 to 10 range.
      m_slider.SetMinMax(0.0, 10.0);
    }

    void InitializeLayout()
    {
      var layout = new TableLayout { Spacing = RhinoLayout.Spacing(RhinoLayout.SpacingType.Medium) };
      layout.Rows.Add(new TableRow(m_slider));
      layout.Rows.Add(new TableRow(m_check));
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

    /// <summary>
    /// The flag makes registering idempotent, because both OnLoadComplete and DisplayData call this
    /// method.
    /// </summary>
    void RegisterControlEvents()
    {
      if (!this.events_registered)
      {
        m_slider.PropertyChanged += OnSliderChanged;
        m_check.CheckedChanged += OnCheckChanged;

        this.events_registered = true;
      }
    }

    void UnRegisterControlEvents()
    {
      if (this.events_registered)
      {
        m_slider.PropertyChanged -= OnSliderChanged;
        m_check.CheckedChanged -= OnCheckChanged;

        this.events_registered = false;
      }
    }

    void OnCheckChanged(object sender, EventArgs e)
    {
      SetParameters();
    }

    void OnSliderChanged(object sender, PropertyChangedEventArgs e)
    {
      SetParameters();
    }

    /// <summary>
    /// Writes the amount and the monochrome flag together on every change, then commits whenever a
    /// writer exists; the SetParameter results are not checked.
    /// </summary>
    void SetParameters()
    {
      var controller = Controller();
      if (null == controller)
        return;

      var peps = controller.PostEffectsWriter;
      if (null == peps)
        return;

      var amt = (float)m_slider.Value1.Value;
      peps.SetParameter(PepId(), SS_PEP_NOISE_AMOUNT, new Variant(amt));
      // CheckBox.Checked is nullable, so an indeterminate (null) state is stored as false.
      peps.SetParameter(PepId(), SS_PEP_NOISE_MONOCHROME, new Variant(m_check.Checked ?? false));

      controller.Commit(ProviderIds.RdkRenderingPostEffects);
    }

    public override void DisplayData()
    {
      base.DisplayData();

      var controller = Controller();
      if (null == controller)
        return;

      var peps = controller.PostEffectsReader;
      if (null == peps)
        return;

      // Detaching keeps the slider and checkbox updates below from calling SetParameters.
      UnRegisterControlEvents();

      var v = new Variant();
      // Each control is updated only when its own parameter can be read; otherwise it keeps its
      // previous value.
      if (peps.GetParameter(PepId(), SS_PEP_NOISE_AMOUNT, ref v))
      {
        var amt = (float)v.ToDouble();
        m_slider.Value1 = amt;
      }

      if (peps.GetParameter(PepId(), SS_PEP_NOISE_MONOCHROME, ref v))
      {
        m_check.Checked = v.ToBoolean();
      }

      RegisterControlEvents();
    }

    static readonly string SS_PEP_NOISE = "noise";
    static readonly string SS_PEP_NOISE_AMOUNT = "noise-amount";
    static readonly string SS_PEP_NOISE_MONOCHROME = "noise-monochrome";

    #region UI variables.

    Slider m_slider;
    CheckBox m_check;

    /// <summary>
    /// Records whether the slider and checkbox handlers are currently attached.
    /// </summary>
    bool events_registered;

    #endregion
  }
}
