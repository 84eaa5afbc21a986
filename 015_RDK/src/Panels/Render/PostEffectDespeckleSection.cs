/*
 * Shows a threshold slider limited to 1–10 and a restore-defaults button for a despeckle post
 * effect, both bound to that effect's parameters through the render view model returned by
 * Controller(). DisplayData reads the stored threshold into the slider, using 2.0 when it can't be
 * read. It detaches the handlers while it does so, so that filling the slider doesn't write the
 * value back. Slider moves go through Set, which commits the post-effects data source when
 * SetParameter reports a change and discards it otherwise. Handlers are attached on LoadComplete
 * and removed on UnLoad.
 */
using System;
using Rhino.Render.PostEffects;
using Eto.Forms;
using Eto.Drawing;
using Rhino.UI.Controls;
using Rhino.UI;

using RDK.Utilities;

namespace RDK.Panels.Render
{
  class PostEffectDespeckleSection : PostEffectSection
  {
    private Rhino.UI.Controls.Slider m_slider_threshold;
    private Button m_button_restore_defaults;
    /// <summary>
    /// True while the slider and button handlers are attached; both register methods check it so a
    /// handler is never added twice or removed when absent.
    /// </summary>
    private bool events_registered;

    static readonly string SS_PEP_DESPECKLE = "despeckle";
    /// <summary>
    /// Parameter name used for both reading and writing the threshold through the post-effect
    /// reader and writer.
    /// </summary>
    static readonly string SS_PEP_DESPECKLE_THRESHOLD = "despeckle-threshold";

    public PostEffectDespeckleSection()
    {
      InitializeComponents();
      InitializeLayout();

      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }

    public override LocalizeStringPair Caption { get { return new LocalizeStringPair("Despeckle", Localization.LocalizeString("Despeckle", 1791)); } }

    /// <summary>
    /// The two extra pixels pad the section beyond its content height.
    /// </summary>
    public override int SectionHeight { get { return Content.Height + 2; } }

    public override string BuiltInName() { return SS_PEP_DESPECKLE; }

    public override PostEffectType Type()
    {
      return PostEffectType.Early;
    }

    private void InitializeComponents()
    {
      m_slider_threshold = new Rhino.UI.Controls.Slider(this, false, "1.0", "10.0");
      // The slider's end labels show "1.0" and "10.0", and SetMinMax holds its value to that same
      // range.
      m_slider_threshold.SetMinMax(1.0, 10.0);

      var restore_str = Localization.LocalizeString("Restore Defaults", 1792);
      // Text width is scaled by 1.4 to leave room for the button's padding; for example, 50 px of
      // text gives a 70 px button.
      int width = (int)(RdkUtilities.MeasureString(restore_str, SystemFonts.Default()).Width * 1.4f);
      m_button_restore_defaults = new Button { Text = restore_str, Width = width };
    }

    private void InitializeLayout()
    {
      // Use a table layout to align values and control
      Size spacing = RhinoLayout.Spacing(RhinoLayout.SpacingType.SpacedWithinGroup);
      var threshold_text = Localization.LocalizeString("Threshold:", 2222);
      SizeF threshold_label_size = RdkUtilities.MeasureString("Threshold:", SystemFonts.Default());
      // Label height is 1.2 times the measured text height, e.g. 15 px text gives an 18 px label.
      int threshold_height = (int)(threshold_label_size.Height * 1.2f);
      var threshold_label = new Label { Text = threshold_text, VerticalAlignment = VerticalAlignment.Top, Height = threshold_height };

      var threshold = new TableLayout
      {
        Spacing = spacing,
        Rows = { new TableRow { Cells = { new TableCell(threshold_label, false),
                                          new TableCell(m_slider_threshold, true) } } }
      };

      // The empty stretching cell after the button takes up the spare width, so the button keeps
      // its measured width instead of filling the row.
      var restore_button = new TableLayout
      {
        Spacing = spacing,
        Rows = { new TableRow { Cells = { new TableCell(m_button_restore_defaults, false),
                                          new TableCell(null, true) } } }
      };

      Content = new TableLayout
      {
        Spacing = spacing,
        Rows = { threshold, restore_button }
      };
    }

    private void OnLoadComplete(object sender, EventArgs e)
    {
      RegisterControlEvents();
    }

    private void OnUnLoad(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
    }

    private void RegisterControlEvents()
    {
      if (!events_registered)
      {
        m_slider_threshold.PropertyChanged += OnSliderChanged;
        m_button_restore_defaults.Click += OnButtonRestoreDefaults;
        events_registered = true;
      }
    }

    private void UnRegisterControlEvents()
    {
      if (events_registered)
      {
        m_slider_threshold.PropertyChanged -= OnSliderChanged;
        m_button_restore_defaults.Click -= OnButtonRestoreDefaults;
        events_registered = false;
      }
    }

    private void OnSliderChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      SetThreshold((float)m_slider_threshold.Value1.Value);
    }

    /// <summary>
    /// Falls back to dv when there is no controller, no reader, or GetParameter returns false;
    /// otherwise it converts the stored variant to float.
    /// </summary>
    float Get(float dv, string item)
    {
      var v = dv;
      var controller = Controller();
      if (controller != null)
      {
        var effects = controller.PostEffectsReader;
        if (effects != null)
        {
          var value = new Rhino.Render.Variant();
          if (effects.GetParameter(PepId(), item, ref value))
            v = (float)value.ToDouble(null);
        }
      }
      return v;
    }

    void Set(float v, string item)
    {
      var controller = Controller();
      if (controller != null)
      {
        var effects = controller.PostEffectsWriter;
        if (effects != null)
        {
          // SetParameter reports whether the stored value changed; committing only then, and
          // discarding otherwise, drops the pending edit when nothing differs.
          bool something_changed = effects.SetParameter(PepId(), item, new Rhino.Render.Variant(v));
          if (something_changed)
            controller.Commit(DataSource.ProviderIds.RdkRenderingPostEffects);
          else
            controller.Discard(DataSource.ProviderIds.RdkRenderingPostEffects);
        }
      }
    }

    float Threshold()
    {
      // 2.0 is what the slider shows when the threshold can't be read.
      return Get(2.0f, SS_PEP_DESPECKLE_THRESHOLD);
    }
    void SetThreshold(float v)
    {
      Set(v, SS_PEP_DESPECKLE_THRESHOLD);
    }

    private void OnButtonRestoreDefaults(object sender, EventArgs e)
    {
      var controller = Controller();
      if (controller != null)
      {
        var effects = controller.PostEffectsWriter;
        if (effects != null)
        {
          // Resets every parameter of this effect and then commits without checking for a change.
          effects.ResetToFactoryDefaults(PepId());
          controller.Commit(DataSource.ProviderIds.RdkRenderingPostEffects);
        }
      }
    }

    public override void DisplayData()
    {
      // We don't want to be notified about changes
      // which we've done ourselves
      base.DisplayData();

      // Detaching first keeps the Value1 assignment below from firing OnSliderChanged and writing
      // the value it just read back through Set.
      UnRegisterControlEvents();
      {
        float threshold = Threshold();
        m_slider_threshold.Value1 = threshold;

        EnableDisableControls();
      }
      RegisterControlEvents();
    }

    public override void EnableDisableControls()
    {
      RenderViewModel c = Controller();
      // The restore button is shown only when a controller exists and has a rendering reader.
      bool enable = (c != null) && (c.RenderingReader != null);
      m_button_restore_defaults.Visible = enable;
    }
  }
}
