/*
 * Shows one slider for a post effect's multiplier amount plus a restore-defaults button, and links
 * the slider to the stored multiplier-value parameter. DisplayData reads the value through
 * Multiplier and Get into the slider with handlers detached. Slider changes go through
 * SetMultiplier into Set, which writes the value and commits or discards. The events_registered
 * flag, shared by the load, unload and DisplayData paths, keeps the handlers from being attached
 * twice.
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
  internal class PostEffectMultiplierSection : PostEffectSection
  {
    public PostEffectMultiplierSection()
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
        // Pairs the untranslated caption with its localized counterpart.
        return new LocalizeStringPair("Multiplier", Localization.LocalizeString("Multiplier", 1515));
      }
    }

    /// <summary>
    /// The host gets the content height plus 2 as this section's height.
    /// </summary>
    public override int SectionHeight { get { return Content.Height + 2; } }

    private static readonly string SS_PEP_MULTIPLIER = "multiplier";
    public override string BuiltInName()
    {
      return SS_PEP_MULTIPLIER;
    }

    public override PostEffectType Type()
    {
      // Reports this effect as an Early post effect, unlike the brightness/contrast and
      // hue/saturation/luminance sections.
      return PostEffectType.Early;
    }

    #region data members

    Slider m_slider_mult;
    Button m_button_restore_defaults;

    #endregion

    #region initialization

    void InitializeComponents()
    {
      // The amount slider spans 0 to 5 and sets AllowValuesToCrossMaxRange.
      m_slider_mult = new Slider(this, false, "0.0", "5.0");
      m_slider_mult.SetMinMax(0, 5);
      m_slider_mult.AllowValuesToCrossMaxRange = true;

      var button_text = Localization.LocalizeString("Restore Defaults", 1516);
      // The button width is 1.4 times the measured text width, truncated; for example, 70 gives
      // 98.
      var button_width = (int)(RdkUtilities.MeasureString(button_text, SystemFonts.Default()).Width * 1.4f);
      m_button_restore_defaults = new Button { Text = button_text, Width = button_width };
    }

    private void InitializeLayout()
    {
      var spacing = RhinoLayout.Spacing(RhinoLayout.SpacingType.NewLine);
      var measured_size = RdkUtilities.MeasureString("Amount:", SystemFonts.Default());
      // The label height is 1.2 times the measured height of "Amount:", so 15 gives 18.
      var label_height = (int)(measured_size.Height * 1.2f);
      var m_label = new Label { Text = Localization.LocalizeString("Amount:", 1517), VerticalAlignment = VerticalAlignment.Center, Height = label_height };
      var multiplier_ctrls = new TableLayout { Spacing = spacing, Rows = { new TableRow(new TableCell(m_label), new TableCell(m_slider_mult, true)) } };
      // The stretching null cell absorbs spare width so the button stays at its measured size.
      var revert_button = new TableLayout { Spacing = spacing, Rows = { new TableRow(new TableCell(m_button_restore_defaults), new TableCell(null, true)) } };
      Content = new TableLayout
      {
        Spacing = spacing,
        Rows =
        {
          multiplier_ctrls,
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
    /// Prevents a second subscription, which would make each slider change write and commit twice.
    /// </summary>
    bool events_registered;

    private void RegisterControlEvents()
    {
      if (!events_registered)
      {
        m_slider_mult.PropertyChanged += OnSliderChanged;
        m_button_restore_defaults.Click += OnButtonRestoreDefaults;
        events_registered = true;
      }
    }

    private void UnRegisterControlEvents()
    {
      if (events_registered)
      {
        m_slider_mult.PropertyChanged -= OnSliderChanged;
        m_button_restore_defaults.Click -= OnButtonRestoreDefaults;
        events_registered = false;
      }
    }

    /// <summary>
    /// Fires on every PropertyChanged of the slider, whatever property changed, and writes the
    /// current Value1.
    /// </summary>
    private void OnSliderChanged(object sender, PropertyChangedEventArgs e)
    {
      SetMultiplier((float)m_slider_mult.Value1);
    }

    #endregion

    #region parameter manip.

    static readonly string SS_PEP_MULTIPLIER_VALUE = "multiplier-value";

    /// <summary>
    /// Yields dv unless a reader exists and GetParameter succeeds, in which case the stored Variant
    /// is converted to double and then to float.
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
    /// When there is no controller or writer, the call does nothing; otherwise, the write is
    /// committed if accepted and discarded if not.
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

    float Multiplier()
    {
      // Falls back to 0 when the multiplier cannot be read.
      return Get(0, SS_PEP_MULTIPLIER_VALUE);
    }

    void SetMultiplier(float v)
    {
      Set(v, SS_PEP_MULTIPLIER_VALUE);
    }
    /// <summary>
    /// Resets all of this effect's parameters and commits; the slider is refreshed only by a later
    /// DisplayData.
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

    #region overrides

    public override void DisplayData()
    {
      base.DisplayData();

      // Detaching first stops the Value1 assignment below from calling SetMultiplier and
      // committing the value that was just read.
      UnRegisterControlEvents();

      var v = Multiplier();
      m_slider_mult.Value1 = v;

      EnableDisableControls();
      RegisterControlEvents();
    }

    public override void EnableDisableControls()
    {
      var controller = Controller();
      // The restore button is shown only when a controller with a RenderingReader exists; the
      // slider is unaffected.
      var read_permitted = (controller != null && controller.RenderingReader != null);
      m_button_restore_defaults.Visible = read_permitted;
    }

    #endregion
  }
}
