/*
 * Three panel sections edit the parameters of three tone-mapping post effects: black/white point,
 * logarithmic and filmic. Each section builds its controls and layout in its constructor and hooks
 * LoadComplete and UnLoad. DisplayData reads parameters by string key from the controller's
 * PostEffectsReader into the controls. User edits write back through
 * PostEffectsWriter.SetParameter and then Commit or Discard the post-effects provider. A
 * per-section m_events_enabled flag keeps handler attachment idempotent. DisplayData detaches
 * handlers while it sets values, so its own writes to the controls are never echoed back as edits.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI.Controls;
using Rhino;
using Rhino.Render;
using Rhino.UI;
using System;

using Rhino.Render.PostEffects;
using Rhino.Render.PostEffects;

namespace RDK.Panels.Render
{
  /// <summary>
  /// Contains edit controls for black/white point tone mapping
  /// </summary>
  internal class PostEffectToneMappingBlackWhitePointSection : PostEffectToneMappingSection
  {
    /// <summary>
    /// Parameter keys used for both GetParameter and SetParameter, so reads and writes address the
    /// same stored values of this effect.
    /// </summary>
    private static readonly string wszBlackPoint = "tm-black-point";
    private static readonly string wszWhitePoint = "tm-white-point";

    private NumericUpDownWithUnitParsing m_black_point;
    private NumericUpDownWithUnitParsing m_white_point;
    private Eto.Forms.Label m_label_black;
    private Eto.Forms.Label m_label_white;
    /// <summary>
    /// True only while both ValueChanged handlers are attached; Register and UnRegister check it so
    /// a handler is never added twice or removed when absent.
    /// </summary>
    private bool m_events_enabled;

    public PostEffectToneMappingBlackWhitePointSection() : base()
    {
      InitializeComponents();
      InitializeLayout();

      // Values first appear and handlers are first attached when loading completes; unloading
      // detaches them again.
      LoadComplete += new EventHandler<EventArgs>(OnLoadComplete);
      UnLoad += new EventHandler<EventArgs>(OnUnLoad);
    }

    public override LocalizeStringPair Caption { get { return new LocalizeStringPair("Black/White point", Localization.LocalizeString("Black/White point", 1526)); } }

    public override string BuiltInName() { return "black-white-point"; }

    private void InitializeComponents()
    {
      m_label_black = new Eto.Forms.Label() { Text = Localization.LocalizeString("Black point:", 1361), VerticalAlignment = Eto.Forms.VerticalAlignment.Center };
      m_label_white = new Eto.Forms.Label() { Text = Localization.LocalizeString("White point:", 1362), VerticalAlignment = Eto.Forms.VerticalAlignment.Center };

      var varies = Localization.LocalizeString("Varies", 354);
      // No fixed MinValue or MaxValue is set for either edit; SetEditsAndSlider bounds each edit
      // by the other's stored value.
      m_black_point = new NumericUpDownWithUnitParsing(true)
      {
        AlternateText = varies,
        HideAlternateTextWhenValueChanges = true,
        DecimalPlaces = 2,
        MaximumDecimalPlaces = 2,
        Increment = 0.01,
        ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.ValueChanged | NumericUpDownWithUnitParsingUpdateMode.Handler,
        TextAlignment = Eto.Forms.TextAlignment.Left
      };

      m_white_point = new NumericUpDownWithUnitParsing(true)
      {
        AlternateText = varies,
        HideAlternateTextWhenValueChanges = true,
        DecimalPlaces = 2,
        MaximumDecimalPlaces = 2,
        Increment = 0.01,
        ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.ValueChanged | NumericUpDownWithUnitParsingUpdateMode.Handler,
        TextAlignment = Eto.Forms.TextAlignment.Left
      };
    }

    private void InitializeLayout()
    {
      var spacing = RhinoLayout.Spacing(RhinoLayout.SpacingType.Medium);
      // The trailing null row is an Eto spacer that takes the leftover height, so the two rows
      // stay at the top.
      var layout_left = new TableLayout
      {
        Spacing = spacing,
        Rows =
        {
          new TableRow(m_label_black, m_black_point),
          new TableRow(m_label_white, m_white_point),
          null
        }
      };
      Content = layout_left;
    }

    private void OnLoadComplete(object sender, EventArgs e)
    {
      // DisplayData returns early until Loaded is true, so this call is where the values are first
      // shown and the handlers first attached.
      DisplayData();
    }

    private void OnUnLoad(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
    }

    ///<summary>Get PEP parameters from the owner doc PEP list and update GUI</summary>
    public override void DisplayData()
    {
      base.DisplayData();

      // Before load the controls are not live; the load event refreshes them and attaches
      // handlers, so nothing is refreshed here.
      if (!Loaded)
        return;

      // Detaching first means the programmatic Value and MaxValue changes below do not run
      // OnBlackChanged or OnWhiteChanged and write the same values straight back.
      UnRegisterControlEvents();

      var pos = Controller()?.PostEffectsReader;
      // The edits are refreshed only when this section's effect is the selected tone-mapping
      // effect; otherwise they keep their old contents, but handlers are still reattached.
      if (pos != null && PepId() == pos.GetSelection(PostEffectType.ToneMapping))
      {
        SetEditsAndSlider();
      }

      RegisterControlEvents();
    }

    /// <summary>
    /// It is public and virtual, yet the flag stays private, so an override must still call this
    /// base to attach the handlers.
    /// </summary>
    public virtual void RegisterControlEvents()
    {
      if (!m_events_enabled)
      {
        // Add events
        m_black_point.ValueChanged += new EventHandler<EventArgs>(OnBlackChanged);
        m_white_point.ValueChanged += new EventHandler<EventArgs>(OnWhiteChanged);

        m_events_enabled = true;
      }
    }

    private void UnRegisterControlEvents()
    {
      if (m_events_enabled)
      {
        m_black_point.ValueChanged -= new EventHandler<EventArgs>(OnBlackChanged);
        m_white_point.ValueChanged -= new EventHandler<EventArgs>(OnWhiteChanged);

        m_events_enabled = false;
      }
    }

    private void OnBlackChanged(object sender, EventArgs e)
    {
      // Only the black point is written. If SetParameter reports failure, the pending change is
      // discarded instead of committed.
      var postEffects = Controller().PostEffectsWriter;

      if (postEffects != null)
      {
        // The edit holds a double and the parameter is written as a float Variant, matching the
        // float default used when reading; for example, 0.25 becomes 0.25f.
        var variant = new Rhino.Render.Variant((float)m_black_point.Value);

        var result = postEffects.SetParameter(PepId(), wszBlackPoint, variant);

        if (result)
          Controller().Commit(Rhino.UI.Controls.DataSource.ProviderIds.RdkRenderingPostEffects);
        else
          Controller().Discard(Rhino.UI.Controls.DataSource.ProviderIds.RdkRenderingPostEffects);
      }
    }

    private void OnWhiteChanged(object sender, EventArgs e)
    {
      var postEffects = Controller().PostEffectsWriter;

      if (postEffects != null)
      {
        var variant = new Rhino.Render.Variant((float)m_white_point.Value);

        var result = postEffects.SetParameter(PepId(), wszWhitePoint, variant);

        if (result)
          Controller().Commit(Rhino.UI.Controls.DataSource.ProviderIds.RdkRenderingPostEffects);
        else
          Controller().Discard(Rhino.UI.Controls.DataSource.ProviderIds.RdkRenderingPostEffects);
      }
    }

    #region Helper functions for setting GUI float values
    ///<summary>Update edits with the value of the parameter</summary>
    private void SetEditsAndSlider()
    {
      // The reader is disposed when this block ends. The 1.0f defaults are replaced by the reads,
      // and the controls change only when both reads succeed.
      using (var postEffects = Controller().PostEffectsReader)
      {
        var black = new Rhino.Render.Variant(1.0f);
        var white = new Rhino.Render.Variant(1.0f);

        if (postEffects.GetParameter(PepId(), wszBlackPoint, ref black) && postEffects.GetParameter(PepId(), wszWhitePoint, ref white))
        {
          // The bounds keep black at or below white; for example, black 0.1 and white 0.9 give the
          // black edit a maximum of 0.9 and the white edit a minimum of 0.1. Each bound is set
          // before its value, so the new value is checked against the new limit rather than a
          // stale one.
          m_black_point.MaxValue = white.ToDouble(null);
          m_black_point.Value = black.ToDouble(null);

          m_white_point.MinValue = black.ToDouble(null);
          m_white_point.Value = white.ToDouble(null);
        }
      }
    }
    #endregion
  }

  /// <summary>
  /// Contains edit controls for Logarithmic tone mapping
  /// </summary>
  internal class PostEffectToneMappingLogarithmicSection : PostEffectToneMappingSection
  {
    /// <summary>
    /// Keys of the five logarithmic parameters; all are written together on any edit.
    /// </summary>
    static readonly string sBias = "bias";
    static readonly string sExposure = "exposure";
    static readonly string sContrast = "contrast";
    static readonly string sManualLevel = "manual-level";
    static readonly string sManualLevelOn = "manual-level-on";

    private Eto.Forms.Label m_label_bias;
    private Eto.Forms.Label m_label_contrast;
    private Eto.Forms.Label m_label_exposure;
    private NumericUpDownWithUnitParsing m_edit_bias;
    private NumericUpDownWithUnitParsing m_edit_contrast;
    private NumericUpDownWithUnitParsing m_edit_exposure;
    private NumericUpDownWithUnitParsing m_edit_manual_level;
    /// <summary>
    /// Its caption doubles as the label for m_edit_manual_level, and its state decides whether that
    /// edit is enabled when data is displayed.
    /// </summary>
    private Eto.Forms.CheckBox m_check_manual_level;
    private bool m_events_enabled;

    public PostEffectToneMappingLogarithmicSection() : base()
    {
      InitializeComponents();
      InitializeLayout();

      LoadComplete += new EventHandler<EventArgs>(OnLoadComplete);
      UnLoad += new EventHandler<EventArgs>(OnUnLoad);
    }

    public override LocalizeStringPair Caption { get { return new LocalizeStringPair("Logarithmic", Localization.LocalizeString("Logarithmic", 1527)); } }

    public override string BuiltInName() { return "logarithmic"; }

    private void InitializeComponents()
    {
      m_label_bias = new Eto.Forms.Label() { Text = Localization.LocalizeString("Bias:", 1366), VerticalAlignment = Eto.Forms.VerticalAlignment.Center };
      m_label_contrast = new Eto.Forms.Label() { Text = Localization.LocalizeString("Contrast:", 1367), VerticalAlignment = Eto.Forms.VerticalAlignment.Center };
      m_label_exposure = new Eto.Forms.Label() { Text = Localization.LocalizeString("Exposure:", 1368), VerticalAlignment = Eto.Forms.VerticalAlignment.Center };

      var varies = Localization.LocalizeString("Varies", 354);
      // Edit ranges are bias 0.01–1, contrast 0.1–100, exposure 0–10 and manual level 0.01–100,
      // all with two decimals.
      m_edit_bias = new NumericUpDownWithUnitParsing(true)
      {
        AlternateText = varies,
        HideAlternateTextWhenValueChanges = true,
        MinValue = 0.01,
        MaxValue = 1.0,
        DecimalPlaces = 2,
        MaximumDecimalPlaces = 2,
        Increment = 0.1,
        ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.ValueChanged | NumericUpDownWithUnitParsingUpdateMode.Handler,
        TextAlignment = Eto.Forms.TextAlignment.Left
      };

      m_edit_contrast = new NumericUpDownWithUnitParsing(true)
      {
        AlternateText = varies,
        HideAlternateTextWhenValueChanges = true,
        MinValue = 0.1,
        MaxValue = 100.0,
        DecimalPlaces = 2,
        MaximumDecimalPlaces = 2,
        Increment = 0.01,
        ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.ValueChanged | NumericUpDownWithUnitParsingUpdateMode.Handler,
        TextAlignment = Eto.Forms.TextAlignment.Left
      };

      m_edit_exposure = new NumericUpDownWithUnitParsing(true)
      {
        AlternateText = varies,
        HideAlternateTextWhenValueChanges = true,
        MinValue = 0.0,
        MaxValue = 10.0,
        DecimalPlaces = 2,
        MaximumDecimalPlaces = 2,
        Increment = 0.1,
        ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.ValueChanged | NumericUpDownWithUnitParsingUpdateMode.Handler,
        TextAlignment = Eto.Forms.TextAlignment.Left
      };

      m_check_manual_level = new Eto.Forms.CheckBox() { Text = Localization.LocalizeString("Manual level:", 1826) };
      m_edit_manual_level = new NumericUpDownWithUnitParsing(true)
      {
        AlternateText = varies,
        HideAlternateTextWhenValueChanges = true,
        MinValue = 0.01,
        MaxValue = 100.0,
        DecimalPlaces = 2,
        MaximumDecimalPlaces = 2,
        Increment = 0.1,
        ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.ValueChanged | NumericUpDownWithUnitParsingUpdateMode.Handler,
        TextAlignment = Eto.Forms.TextAlignment.Left
      };
    }

    private void InitializeLayout()
    {
      var spacing = RhinoLayout.Spacing(RhinoLayout.SpacingType.Medium);

      var param_layout = new TableLayout
      {
        Spacing = spacing,
        Rows =
        {
          new TableRow(m_label_exposure, m_edit_exposure),
          new TableRow(m_label_bias, m_edit_bias),
          new TableRow(m_label_contrast, m_edit_contrast)
        }
      };

      // Padding(0, 10) adds 10 pixels above and below the manual-level row, separating it from the
      // parameter rows.
      var manual_level_layout = new TableLayout
      {
        Spacing = spacing,
        Padding = new Padding(0, 10),
        Rows =
        {
          new TableRow(m_check_manual_level, m_edit_manual_level)
        }
      };

      // The outer table has no spacing of its own; its null row is a spacer that keeps the content
      // at the top.
      Content = new TableLayout
      {
        Rows =
        {
          param_layout,
          manual_level_layout,
          null
        }
      };
    }

    private void OnLoadComplete(object sender, EventArgs e)
    {
      // Unlike the black/white section, loading only attaches handlers; values are shown when
      // DisplayData is called, which here has no Loaded check.
      RegisterControlEvents();
    }

    private void OnUnLoad(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
    }

    ///<summary>Get PEP parameters from the owner doc PEP list and update GUI</summary>
    public override void DisplayData()
    {
      base.DisplayData();

      // Handlers are detached while the controls are filled, so loading values does not start
      // OnChangeAnything and commit.
      UnRegisterControlEvents();
      DisplayDataControls();
      RegisterControlEvents();
    }

    public virtual void RegisterControlEvents()
    {
      if (!m_events_enabled)
      {
        // Add events
        m_edit_bias.ValueChanged += new EventHandler<EventArgs>(OnChangeAnything);
        m_edit_contrast.ValueChanged += new EventHandler<EventArgs>(OnChangeAnything);
        m_edit_exposure.ValueChanged += new EventHandler<EventArgs>(OnChangeAnything);
        m_edit_manual_level.ValueChanged += new EventHandler<EventArgs>(OnChangeAnything);
        m_check_manual_level.CheckedChanged += new EventHandler<EventArgs>(OnChangeAnything);

        m_events_enabled = true;
      }
    }

    private void UnRegisterControlEvents()
    {
      if (m_events_enabled)
      {
        m_edit_bias.ValueChanged -= new EventHandler<EventArgs>(OnChangeAnything);
        m_edit_contrast.ValueChanged -= new EventHandler<EventArgs>(OnChangeAnything);
        m_edit_exposure.ValueChanged -= new EventHandler<EventArgs>(OnChangeAnything);
        m_edit_manual_level.ValueChanged -= new EventHandler<EventArgs>(OnChangeAnything);
        m_check_manual_level.CheckedChanged -= new EventHandler<EventArgs>(OnChangeAnything);

        m_events_enabled = false;
      }
    }

    /// <summary>
    /// Any change, from any of the five controls, rewrites all five parameters from the current
    /// state of the controls. The individual SetParameter results are not checked, and the change
    /// is always committed.
    /// </summary>
    private void OnChangeAnything(object sender, EventArgs e)
    {
      var postEffects = Controller().PostEffectsWriter;

      if (postEffects == null)
        return;

      var pep_id = PepId();

      {
        var variant = new Rhino.Render.Variant((float)m_edit_bias.Value);
        postEffects.SetParameter(pep_id, sBias, variant);
      }

      {
        var variant = new Rhino.Render.Variant((float)m_edit_contrast.Value);
        postEffects.SetParameter(pep_id, sContrast, variant);
      }

      {
        var variant = new Rhino.Render.Variant((float)m_edit_exposure.Value);
        postEffects.SetParameter(pep_id, sExposure, variant);
      }

      {
        var variant = new Rhino.Render.Variant((float)m_edit_manual_level.Value);
        postEffects.SetParameter(pep_id, sManualLevel, variant);
      }

      {
        // Eto's CheckBox.Checked is a bool?, so it is boxed to object for the Variant; when the
        // checkbox is indeterminate, the boxed value is null.
        var variant = new Rhino.Render.Variant((object)m_check_manual_level.Checked);
        postEffects.SetParameter(pep_id, sManualLevelOn, variant);
      }

      Controller().Commit(Rhino.UI.Controls.DataSource.ProviderIds.RdkRenderingPostEffects);
    }

    #region Helper functions for setting GUI float values
    ///<summary>Update edits with the value of the parameter</summary>
    private void DisplayDataControls()
    {
      // Each parameter is read on its own; a failed read leaves that control as it was, and the 1f
      // or false default is never shown.
      var postEffects = Controller().PostEffectsReader;

      if (postEffects == null)
        return;

      var pep_id = PepId();

      {
        var variant = new Rhino.Render.Variant(1f);
        if(postEffects.GetParameter(pep_id, sBias, ref variant))
          m_edit_bias.Value = variant.ToDouble(null);
      }

      {
        var variant = new Rhino.Render.Variant(1f);
        if(postEffects.GetParameter(pep_id, sContrast, ref variant))
          m_edit_contrast.Value = variant.ToDouble(null);
      }

      {
        var variant = new Rhino.Render.Variant(1f);
        if(postEffects.GetParameter(pep_id, sExposure, ref variant))
          m_edit_exposure.Value = variant.ToDouble(null);
      }

      {
        var variant = new Rhino.Render.Variant(1f);
        if (postEffects.GetParameter(pep_id, sManualLevel, ref variant))
          m_edit_manual_level.Value = variant.ToDouble(null);
      }

      {
        var variant = new Rhino.Render.Variant(false);
        if (postEffects.GetParameter(pep_id, sManualLevelOn, ref variant))
        {
          // The same flag drives the checkbox and the manual-level edit's Enabled state, so the
          // level is editable only while manual level is on. OnChangeAnything does not change
          // Enabled, so the edit's state follows the checkbox only on the next DisplayData.
          var value = variant.ToBoolean(null);
          m_check_manual_level.Checked = value;
          m_edit_manual_level.Enabled = value;
        }
      }
    }
    #endregion
  }

  /// <summary>
  /// Contains the preset selection for Filmic tone mapping
  /// </summary>
  internal class PostEffectToneMappingFilmicSection : PostEffectToneMappingSection
  {
    /// <summary>
    /// Returned by BuiltInName.
    /// </summary>
    static readonly string wszBuiltInName = "filmic";

    private Eto.Forms.DropDown m_contrasts;
    private bool m_events_enabled;

    /// <summary>
    /// Preset parameter key and its three accepted values; the values are also the DropDown item
    /// keys, so a stored string maps directly onto SelectedKey.
    /// </summary>
    static readonly string SS_TONEMAP_FILMIC_PRESET = "preset";
    static readonly string SS_TONEMAP_FILMIC_PRESET_LOW_CONTRAST = "low-contrast";
    static readonly string SS_TONEMAP_FILMIC_PRESET_MEDIUM_CONTRAST = "medium-contrast";
    static readonly string SS_TONEMAP_FILMIC_PRESET_HIGH_CONTRAST = "high-contrast";

    public PostEffectToneMappingFilmicSection() : base()
    {
      InitializeComponents();
      InitializeLayout();

      LoadComplete += new EventHandler<EventArgs>(OnLoadComplete);
      UnLoad += new EventHandler<EventArgs>(OnUnLoad);
    }

    public override LocalizeStringPair Caption { get { return new LocalizeStringPair("Filmic", Localization.LocalizeString("Filmic", 1528)); } }

    public override string BuiltInName() { return wszBuiltInName; } //built-in name

    private void InitializeComponents()
    {
      m_contrasts = new Eto.Forms.DropDown();
      // Items are added once, in the order low, medium, high.
      PopulateContrastsComboBox();
    }

    private void InitializeLayout()
    {
      var spacing = RhinoLayout.Spacing(RhinoLayout.SpacingType.Medium);

      var param_layout = new TableLayout
      {
        Spacing = spacing,
        Rows = { new TableRow(m_contrasts) }
      };
      Content = param_layout;
    }

    private void OnLoadComplete(object sender, EventArgs e)
    {
      // Loading only attaches the selection handler; DisplayData sets the shown preset.
      RegisterControlEvents();
    }

    private void OnUnLoad(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
    }

    ///<summary>Get PEP parameters from the owner doc PEP list and update GUI</summary>
    public override void DisplayData()
    {
      base.DisplayData();

      // Detached so setting SelectedKey below does not run OnToneMappingTypeChanged and write the
      // preset back.
      UnRegisterControlEvents();

      {
        var postEffects = Controller().PostEffectsReader;

        if (postEffects != null)
        {
          // The empty-string default is only a typed placeholder; SelectedKey is set only when the
          // read succeeds.
          var variant = new Rhino.Render.Variant("");

          if (postEffects.GetParameter(PepId(), SS_TONEMAP_FILMIC_PRESET, ref variant))
          {
            var str = variant.ToString(null);
            m_contrasts.SelectedKey = str;
          }
        }
      }

      RegisterControlEvents();
    }

    public virtual void RegisterControlEvents()
    {
      if (!m_events_enabled)
      {
        // Add events
        m_contrasts.SelectedIndexChanged += new EventHandler<EventArgs>(OnToneMappingTypeChanged);

        m_events_enabled = true;
      }
    }

    private void UnRegisterControlEvents()
    {
      if (m_events_enabled)
      {
        m_contrasts.SelectedIndexChanged -= new EventHandler<EventArgs>(OnToneMappingTypeChanged);

        m_events_enabled = false;
      }
    }

    #region Helper functions for populating the Tone Mapping ComboBox
    ///<summary>Populate combo box with parameter types</summary>
    private void PopulateContrastsComboBox()
    {
      // The displayed text is localized, while the key stays the fixed preset string that is read
      // and written as the parameter value.
      m_contrasts.Items.Add(Localization.LocalizeString("Low contrast", 1529), SS_TONEMAP_FILMIC_PRESET_LOW_CONTRAST); // (0x05F9), "Low contrast"
      m_contrasts.Items.Add(Localization.LocalizeString("Medium contrast", 1530), SS_TONEMAP_FILMIC_PRESET_MEDIUM_CONTRAST); // (0x05FA), "Medium contrast"
      m_contrasts.Items.Add(Localization.LocalizeString("High contrast", 1531), SS_TONEMAP_FILMIC_PRESET_HIGH_CONTRAST); // (0x05FB), "High contrast"
    }
    #endregion

    #region event handling
    private void OnToneMappingTypeChanged(object sender, EventArgs e)
    {
      var postEffects = Controller().PostEffectsWriter;

      if (postEffects == null)
        return;

      // SelectedKey is the preset string of the chosen item, such as "medium-contrast", and it is
      // written as a string Variant.
      var variant = new Rhino.Render.Variant(m_contrasts.SelectedKey);

      // If SetParameter reports failure, the change is discarded rather than committed.
      var result = postEffects.SetParameter(PepId(), SS_TONEMAP_FILMIC_PRESET, variant);

      // Commit PEPs to document
      if (result)
        Controller().Commit(Rhino.UI.Controls.DataSource.ProviderIds.RdkRenderingPostEffects);
      else
        Controller().Discard(Rhino.UI.Controls.DataSource.ProviderIds.RdkRenderingPostEffects);
    }
    #endregion
  }
}
