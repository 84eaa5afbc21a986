/*
 * Edits the amount and direction of a blur post effect, using a 0 to 40 slider and three radio
 * buttons for horizontal, vertical or both. Any change calls SetParameters, which writes the
 * amount, a horizontal flag and a vertical flag, then commits. "Both" is stored as both flags
 * true, and DisplayData maps the two stored flags back onto a single radio button. The radio
 * handlers clear the other two buttons themselves, with handlers detached so those changes don't
 * re-enter.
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
  internal class PostEffectGaussianBlurSection : PostEffectSection
  {
    public PostEffectGaussianBlurSection()
    {
      this.InitializeComponents();
      this.InitializeLayout();
      this.LoadComplete += OnLoadComplete;
      this.UnLoad += OnUnLoad;
    }

    public override LocalizeStringPair Caption { get { return new LocalizeStringPair("Gaussian Blur", Localization.LocalizeString("Gaussian Blur", 547)); } }
    public override int SectionHeight { get { return Content.Height + 2; } }

    public override string BuiltInName()
    {
      return SS_PEP_GAUSSIAN_BLUR;
    }

    public override PostEffectType Type()
    {
      return PostEffectType.Late;
    }

    void InitializeComponents()
    {
      m_radio_horz = new RadioButton { Text = Localization.LocalizeString("Horizontal", 548) };
      m_radio_vert = new RadioButton { Text = Localization.LocalizeString("Vertical", 549) };
      m_radio_both = new RadioButton { Text = Localization.LocalizeString("Both", 550) };

      // The slider labels and SetMinMax both use the 0 to 40 range.
      m_slider = new Slider(this, false, "0.0", "40.0");
      m_slider.SetMinMax(0.0, 40.0);
    }

    void InitializeLayout()
    {
      var layout = new TableLayout { Spacing = RhinoLayout.Spacing(RhinoLayout.SpacingType.Medium) };
      layout.Rows.Add(new TableRow(m_slider));
      layout.Rows.Add(new TableRow(m_radio_horz));
      layout.Rows.Add(new TableRow(m_radio_vert));
      layout.Rows.Add(new TableRow(m_radio_both));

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
      if (!this.events_registered)
      {
        m_slider.PropertyChanged += OnSliderChanged;
        m_radio_horz.CheckedChanged += OnRadioHorzChanged;
        m_radio_vert.CheckedChanged += OnRadioVertChanged;
        m_radio_both.CheckedChanged += OnRadioBothChanged;

        this.events_registered = true;
      }
    }

    void UnRegisterControlEvents()
    {
      if (this.events_registered)
      {
        m_slider.PropertyChanged -= OnSliderChanged;
        m_radio_horz.CheckedChanged -= OnRadioHorzChanged;
        m_radio_vert.CheckedChanged -= OnRadioVertChanged;
        m_radio_both.CheckedChanged -= OnRadioBothChanged;

        this.events_registered = false;
      }
    }

    /// <summary>
    /// CheckedChanged fires on both checking and unchecking. The handler clears the other two
    /// radios and writes, with events detached so those programmatic changes don't run the other
    /// radios' handlers.
    /// </summary>
    void OnRadioHorzChanged(object sender, EventArgs e)
    {
      UnRegisterControlEvents();

      m_radio_vert.Checked = false;
      m_radio_both.Checked = false;
      SetParameters();

      RegisterControlEvents();
    }

    void OnRadioVertChanged(object sender, EventArgs e)
    {
      UnRegisterControlEvents();

      m_radio_horz.Checked = false;
      m_radio_both.Checked = false;
      SetParameters();

      RegisterControlEvents();
    }

    void OnRadioBothChanged(object sender, EventArgs e)
    {
      UnRegisterControlEvents();

      m_radio_horz.Checked = false;
      m_radio_vert.Checked = false;

      SetParameters();
      
      RegisterControlEvents();
    }

    /// <summary>
    /// Uses the same detach, write and reattach pattern as the radio handlers.
    /// </summary>
    void OnSliderChanged(object sender, PropertyChangedEventArgs e)
    {
      UnRegisterControlEvents();

      SetParameters();

      RegisterControlEvents();
    }

    /// <summary>
    /// Writes all three parameters on every change and commits whenever a writer exists; the
    /// SetParameter results are not checked.
    /// </summary>
    void SetParameters()
    {
      var controller = Controller();
      if (null == controller)
        return;

      var peps = controller.PostEffectsWriter;
      if (null == peps)
        return;

      // "Both" sets both flags. For example, only Horizontal checked gives horz true and vert
      // false, and nothing checked gives both false.
      var both = m_radio_both.Checked;
      var horz = m_radio_horz.Checked || both;
      var vert = m_radio_vert.Checked || both;
      var amt = (float)m_slider.Value1.Value;

      peps.SetParameter(PepId(), SS_PEP_GAUSSIAN_BLUR_AMOUNT, new Variant(amt));
      peps.SetParameter(PepId(), SS_PEP_GAUSSIAN_BLUR_HORZ, new Variant(horz));
      peps.SetParameter(PepId(), SS_PEP_GAUSSIAN_BLUR_VERT, new Variant(vert));
      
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

      // Detaching keeps the slider and radio updates below from calling SetParameters.
      UnRegisterControlEvents();

      var v = new Variant();
      // The slider is updated only when the amount can be read; otherwise it keeps its previous
      // value.
      if (peps.GetParameter(PepId(), SS_PEP_GAUSSIAN_BLUR_AMOUNT, ref v))
      {
        var amt = (float)v.ToDouble();
        m_slider.Value1 = amt;
      }

      peps.GetParameter(PepId(), SS_PEP_GAUSSIAN_BLUR_HORZ, ref v);
      var horz = v.ToBoolean();

      peps.GetParameter(PepId(), SS_PEP_GAUSSIAN_BLUR_VERT, ref v);
      var vert = v.ToBoolean();

      // Each combination of flags checks at most one radio. When both flags are false, all three
      // stay unchecked.
      m_radio_horz.Checked =  horz && !vert;
      m_radio_vert.Checked = !horz &&  vert;
      m_radio_both.Checked =  horz &&  vert;
      
      RegisterControlEvents();
    }

    /// <summary>
    /// The first string is the built-in name. The other three are the parameter names written under
    /// PepId().
    /// </summary>
    static readonly string SS_PEP_GAUSSIAN_BLUR = "gaussian-blur";
    static readonly string SS_PEP_GAUSSIAN_BLUR_AMOUNT = "gaussian-blur-amount";
    static readonly string SS_PEP_GAUSSIAN_BLUR_HORZ = "gaussian-blur-horz";
    static readonly string SS_PEP_GAUSSIAN_BLUR_VERT = "gaussian-blur-vert";

    #region UI variables.

    Slider m_slider;
    RadioButton m_radio_horz, m_radio_vert, m_radio_both;

    bool events_registered;

    #endregion
  }
}
