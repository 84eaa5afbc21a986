/*
 * Shows a brightness slider, a contrast slider and a restore-defaults button for one post effect,
 * and keeps them in step with that effect's parameters through the section's controller.
 * DisplayData reads each parameter through Get and writes it into its slider while the handlers
 * are detached. After that, a slider change flows through SetBri or SetCon into Set, which writes
 * the parameter and then commits or discards. The events_registered flag is shared by load, unload
 * and DisplayData, so the handlers are attached at most once.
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
  internal class PostEffectBriConSection : PostEffectSection
  {
    public PostEffectBriConSection()
    {
      InitializeComponents();
      InitializeLayout();
      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }

    /// <summary>
    /// Pairs the untranslated caption with its localized form.
    /// </summary>
    public override LocalizeStringPair Caption
    {
      get
      {
        return new LocalizeStringPair("Brightness/Contrast", Localization.LocalizeString("Brightness/Contrast", 1511));
      }
    }

    /// <summary>
    /// The height reported to the host is the laid-out content height plus 2.
    /// </summary>
    public override int SectionHeight { get { return Content.Height + 2; } }

    private static readonly string SS_PEP_BRICON = "bri-con";
    public override string BuiltInName()
    {
      return SS_PEP_BRICON;
    }

    /// <summary>
    /// Reports this effect as PostEffectType.Late; the multiplier section reports Early.
    /// </summary>
    public override PostEffectType Type()
    {
      return PostEffectType.Late;
    }

    #region data members

    Slider m_slider_bri;
    Slider m_slider_con;

    Button m_button_restore_defaults;

    #endregion

    #region initialization

    void InitializeComponents()
    {
      // Brightness spans -1 to 1 and contrast spans 0 to 5; both sliders also set
      // AllowValuesToCrossMaxRange.
      m_slider_bri = new Slider(this, false, "-1.0", "1.0");
      m_slider_bri.SetMinMax(-1, 1);
      m_slider_bri.AllowValuesToCrossMaxRange = true;
      m_slider_con = new Slider(this, false, "0.0", "5.0");
      m_slider_con.SetMinMax(0, 5);
      m_slider_con.AllowValuesToCrossMaxRange = true;

      var button_text = Localization.LocalizeString("Restore Defaults", 1512);
      // The width is the measured text width times 1.4, truncated to int; for example, a text
      // width of 60.5 gives 84.
      var button_width = (int)(RdkUtilities.MeasureString(button_text, SystemFonts.Default()).Width * 1.4f);
      m_button_restore_defaults = new Button { Text = button_text, Width = button_width };
    }

    private void InitializeLayout()
    {
      var spacing = RhinoLayout.Spacing(RhinoLayout.SpacingType.NewLine);
      var measured_size = RdkUtilities.MeasureString("BriCon:", SystemFonts.Default());
      // The label height is 1.2 times the measured height of the sample text, so 15 becomes 18;
      // both labels share it so their rows line up.
      var label_height = (int)(measured_size.Height * 1.2f);
      var b_label = new Label { Text = Localization.LocalizeString("Bri:", 1513), VerticalAlignment = VerticalAlignment.Center, Height = label_height };
      var c_label = new Label { Text = Localization.LocalizeString("Con:", 1514), VerticalAlignment = VerticalAlignment.Center, Height = label_height };
      var bri_ctrls = new TableLayout { Spacing = spacing, Rows = { new TableRow(new TableCell(b_label), new TableCell(m_slider_bri, true)) } };
      var con_ctrls = new TableLayout { Spacing = spacing, Rows = { new TableRow(new TableCell(c_label), new TableCell(m_slider_con, true)) } };
      // The empty stretching cell after the button takes the spare width, so the button keeps its
      // measured width at the left.
      var revert_button = new TableLayout { Spacing = spacing, Rows = { new TableRow(new TableCell(m_button_restore_defaults), new TableCell(null, true)) } };
      Content = new TableLayout
      {
        Spacing = spacing,
        Rows =
        {
          bri_ctrls,
          con_ctrls,
          revert_button
        }
      };
    }

    #endregion

    #region control event registration

    /// <summary>
    /// Handlers are attached only once the section has finished loading, and they are detached
    /// again on unload.
    /// </summary>
    void OnLoadComplete(object sender, EventArgs e)
    {
      RegisterControlEvents();
    }

    void OnUnLoad(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
    }

    /// <summary>
    /// Without this guard, a second += would subscribe the same handler twice, and each slider
    /// change would be written and committed twice.
    /// </summary>
    bool events_registered;

    private void RegisterControlEvents()
    {
      if (!events_registered)
      {
        m_slider_bri.PropertyChanged += OnSliderChanged_Bri;
        m_slider_con.PropertyChanged += OnSliderChanged_Con;
        m_button_restore_defaults.Click += OnButtonRestoreDefaults;
        events_registered = true;
      }
    }

    private void UnRegisterControlEvents()
    {
      if (events_registered)
      {
        m_slider_bri.PropertyChanged -= OnSliderChanged_Bri;
        m_slider_con.PropertyChanged -= OnSliderChanged_Con;
        m_button_restore_defaults.Click -= OnButtonRestoreDefaults;
        events_registered = false;
      }
    }

    /// <summary>
    /// Runs on any PropertyChanged from the slider without checking the property name, so every
    /// notification writes the current Value1.
    /// </summary>
    private void OnSliderChanged_Bri(object sender, PropertyChangedEventArgs e)
    {
      SetBri((float)m_slider_bri.Value1);
    }

    private void OnSliderChanged_Con(object sender, PropertyChangedEventArgs e)
    {
      SetCon((float)m_slider_con.Value1);
    }

    #endregion

    #region parameter manip.

    static readonly string SS_PEP_BRICON_BRI = "brightness";
    static readonly string SS_PEP_BRICON_CON = "contrast";

    /// <summary>
    /// Returns the stored parameter named item as a float, or dv when there is no controller, no
    /// reader, or GetParameter returns false; for example, Bri() with no controller gives 0.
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
    /// Each call fetches the controller and writer afresh; when there is no writer, the value is
    /// dropped silently.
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

    /// <summary>
    /// Resets every parameter of this effect and commits; the sliders are not reloaded here.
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

    float Bri()
    {
      return Get(0.0f, SS_PEP_BRICON_BRI);
    }

    float Con()
    {
      // Falls back to 1 when contrast cannot be read.
      return Get(1.0f, SS_PEP_BRICON_CON);
    }

    void SetBri(float v)
    {
      Set(v, SS_PEP_BRICON_BRI);
    }

    void SetCon(float v)
    {
      Set(v, SS_PEP_BRICON_CON);
    }

    #endregion

    #region overrides

    public override void DisplayData()
    {
      base.DisplayData();

      // Handlers are detached while Value1 is set, so loading the stored values does not raise
      // notifications that would write them straight back and commit.
      UnRegisterControlEvents();

      var v = Bri();
      m_slider_bri.Value1 = v;

      v = Con();
      m_slider_con.Value1 = v;

      EnableDisableControls();
      RegisterControlEvents();
    }

    public override void EnableDisableControls()
    {
      var controller = Controller();
      // The button's visibility depends on RenderingReader rather than PostEffectsReader; the
      // sliders are left unchanged.
      var read_permitted = (controller != null && controller.RenderingReader != null);
      m_button_restore_defaults.Visible = read_permitted;
    }

    #endregion
  }
}
