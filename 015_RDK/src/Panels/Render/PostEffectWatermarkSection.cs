/*
 * Edits the settings of a late post effect that draws a watermark: font, size, font and background
 * colors, transparency, custom text and five show-flags. The constructor builds the controls and
 * their table layout, and the change handlers are attached on load and removed on unload.
 * DisplayData copies each named parameter from the controller's post-effect reader into its
 * control while the handlers are detached, so filling the controls writes nothing back. After
 * that, any control change runs ApplyDataChange, which writes every value through the post-effect
 * writer and commits. Transparency is shown as a whole percent but stored as a fraction.
 */
using Eto.Drawing;
using Eto.Forms;

using Rhino;
using Rhino.Display;
using Rhino.PlugIns;
using Rhino.Render;
using Rhino.Render.PostEffects;
using Rhino.UI;
using Rhino.UI.Controls;

using System;
using System.Runtime.InteropServices;

using ColorButton = RDK.Controls.ColorButton;

namespace RDK.Panels.Render
{
  /// <summary>
  /// A post-effect section whose string constants below are the parameter keys passed to
  /// GetParameter and SetParameter, always with the id returned by PepId.
  /// </summary>
  internal class PostEffectWatermarkSection
    : PostEffectSection
  {
    #region "variables and enums"

    DropDown m_font_face;
    ColorButton m_font_color;
    ColorButton m_back_color;
    NumericUpDownWithUnitParsing m_transparency;
    NumericUpDownWithUnitParsing m_font_points;
    TextBox m_custom_text;
    CheckBox m_check_renderer;
    CheckBox m_check_start_time;
    CheckBox m_check_end_time;
    CheckBox m_check_elapsed_time;
    CheckBox m_check_custom_text;

    /// <summary>
    /// True while OnValueChanged is attached to all eleven control events. It lets
    /// RegisterControlEvents and UnRegisterControlEvents be called repeatedly without adding the
    /// handler twice, which would make each edit write twice.
    /// </summary>
    bool m_events_enabled;

    // Post-Effect section constants
    static readonly string SS_PEP_WATERMARK = "Watermark";
    /// <summary>
    /// Each key is used both to read and to write. Changing one means values already stored under
    /// the old name are no longer found when loading.
    /// </summary>
    static readonly string SS_PEP_WATERMARK_FONT_FACE = "font-face";
    static readonly string SS_PEP_WATERMARK_FONT_COLOR = "font-color";
    static readonly string SS_PEP_WATERMARK_FONT_POINTS = "font-points";
    static readonly string SS_PEP_WATERMARK_BACK_COLOR = "back-color";
    static readonly string SS_PEP_WATERMARK_TRANSPARENCY = "transparency";
    static readonly string SS_PEP_WATERMARK_CUSTOM_TEXT = "custom-text";
    static readonly string SS_PEP_WATERMARK_RENDERER_ON = "renderer-on";
    static readonly string SS_PEP_WATERMARK_START_TIME_ON = "start-time-on";
    static readonly string SS_PEP_WATERMARK_END_TIME_ON = "end-time-on";
    static readonly string SS_PEP_WATERMARK_ELAPSED_TIME_ON = "elapsed-time-on";
    static readonly string SS_PEP_WATERMARK_CUSTOM_TEXT_ON = "custom-text-on";
    #endregion

    #region "Constructor"

    /// <summary>
    /// The controls must exist before InitializeLayout places them in the table. Handlers are
    /// attached only on LoadComplete, not here.
    /// </summary>
    public PostEffectWatermarkSection()
    {
      InitializeComponents();
      InitializeLayout();

      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }
    #endregion

    #region "Public methods and properties"

    public override LocalizeStringPair Caption
    {
      get { return new LocalizeStringPair("Watermark", Localization.LocalizeString("Watermark", 1532)); }
    }

    public override string BuiltInName()
    {
      return SS_PEP_WATERMARK;
    }

    public override int SectionHeight
    {
      get
      {
        // Reports the laid-out content height plus two units.
        return Content.Height + 2;
      }
    }

    public override PostEffectType Type()
    {
      return PostEffectType.Late;
    }
    #endregion

    #region "Private methods"

    private void InitializeComponents()
    {
      // Properties
      m_font_face = new DropDown();
      // The font list is filled once here, before DisplayData picks a key from the document.
      PopulateFontFaceComboBox();

      // A whole-percent range of 0 to 100. DisplayData maps the stored fraction onto it by
      // multiplying by 100.
      m_transparency = new NumericUpDownWithUnitParsing(true)
      {
        MinValue = 0,
        MaxValue = 100,
        DecimalPlaces = 0,
        Increment = 1,
        ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.Both,
        TextAlignment = TextAlignment.Left
      };

      // Font size in whole points from 6 to 100. It is written as this control's numeric value and
      // read back with ToInt32.
      m_font_points = new NumericUpDownWithUnitParsing(true)
      {
        MinValue = 6,
        MaxValue = 100,
        DecimalPlaces = 0,
        Increment = 1,
        ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.Both,
        TextAlignment = TextAlignment.Left
      };

      m_custom_text = new TextBox { TextAlignment = TextAlignment.Left };

      // ThreeState is false so each box holds a plain checked or unchecked state, which
      // ApplyDataChange reads through Checked.Value.
      m_check_renderer = new CheckBox() { ThreeState = false, Text = Localization.LocalizeString("Show renderer", 1837) };
      m_check_start_time = new CheckBox() { ThreeState = false, Text = Localization.LocalizeString("Show start time", 1838) };
      m_check_end_time = new CheckBox() { ThreeState = false, Text = Localization.LocalizeString("Show end time", 1839) };
      m_check_elapsed_time = new CheckBox() { ThreeState = false, Text = Localization.LocalizeString("Show elapsed time", 1840) };
      m_check_custom_text = new CheckBox() { ThreeState = false, Text = Localization.LocalizeString("Show custom text", 1841) };

      // Color changes on these buttons arrive through PropertyChanged, and ApplyDataChange reads
      // their Color.Value.
      m_font_color = new ColorButton();
      m_back_color = new ColorButton();
    }

    private void InitializeLayout()
    {
      Size parameterSpacing = RhinoLayout.Spacing(RhinoLayout.SpacingType.ControlSameType);

      // Parameters Layout
      var layout_params = new TableLayout
      {
        Spacing = parameterSpacing,
        Rows =
        {
          // Font
          new TableRow(new Label {Text = Localization.LocalizeString("Font", 1842), VerticalAlignment = VerticalAlignment.Center}, m_font_face),

          // Font Size
          new TableRow(new Label {Text = Localization.LocalizeString("Font Size", 1533), VerticalAlignment = VerticalAlignment.Center}, m_font_points),

          // Font Color
          new TableRow(new Label {Text = Localization.LocalizeString("Font Color", 1534), VerticalAlignment = VerticalAlignment.Center}, m_font_color),

          // Background Color
          new TableRow(new Label {Text = Localization.LocalizeString("Background Color", 1843), VerticalAlignment = VerticalAlignment.Center}, m_back_color),

          // Transparency
          new TableRow(new Label {Text = Localization.LocalizeString("Transparency", 1535), VerticalAlignment = VerticalAlignment.Center}, m_transparency),

          // Custom Text
          new TableRow(new Label {Text = Localization.LocalizeString("Custom Text", 1844), VerticalAlignment = VerticalAlignment.Center}, m_custom_text),

          new TableRow(m_check_renderer),
          new TableRow(m_check_start_time),
          new TableRow(m_check_end_time),
          new TableRow(m_check_elapsed_time),
          new TableRow(m_check_custom_text),
        }
      };

      // The null row in the outer table takes any spare height, so the parameter rows stay packed
      // at the top. SectionHeight is measured from this Content.
      this.Content = new TableLayout
      {
        Spacing = parameterSpacing,
        Rows =
        {
          layout_params,
          null
        }
      };
    }

    private void OnLoadComplete(object sender, EventArgs e)
    {
      // Attaching only after load keeps control setup from triggering writes to the document.
      RegisterControlEvents();
    }

    private void OnUnLoad(object sender, EventArgs e)
    {
      // Detaching on unload stops a section that is no longer shown from writing changes.
      UnRegisterControlEvents();
    }

    public override void DisplayData()
    {
      base.DisplayData();

      // Without this, each control assignment below would fire OnValueChanged, and ApplyDataChange
      // would write back a half-loaded set of values.
      UnRegisterControlEvents();

      // If there is no reader, every control keeps whatever value it already had.
      RenderingPostEffects doc_pep = Controller().PostEffectsReader;

      if (doc_pep != null)
      {
        Guid pep_id = PepId();
        // A fresh Variant is made before each lookup. When GetParameter returns false, the
        // matching control is left unchanged.
        Variant v = new Variant("");

        // Font Face
        if (doc_pep.GetParameter(pep_id, SS_PEP_WATERMARK_FONT_FACE, ref v))
        {
          string sVal = v.ToString(null);
          // The stored value is the family Name that PopulateFontFaceComboBox used as the item
          // key, so selection is by key, not by display text.
          m_font_face.SelectedKey = sVal;
        }

        // Font Color
        v = new Variant("");
        if (doc_pep.GetParameter(pep_id, SS_PEP_WATERMARK_FONT_COLOR, ref v))
        {
          m_font_color.Color = v.ToColor4f().ToEto();
        }

        // Background Color
        v = new Variant("");
        if (doc_pep.GetParameter(pep_id, SS_PEP_WATERMARK_BACK_COLOR, ref v))
        {
          m_back_color.Color = v.ToColor4f().ToEto();
        }

        // Font Size (points)
        v = new Variant("");
        if (doc_pep.GetParameter(pep_id, SS_PEP_WATERMARK_FONT_POINTS, ref v))
        {
          int iVal = v.ToInt32(null);
          m_font_points.Value = iVal;
        }

        // Transparency
        v = new Variant("");
        if (doc_pep.GetParameter(pep_id, SS_PEP_WATERMARK_TRANSPARENCY, ref v))
        {
          double dVal = v.ToDouble(null);
          // The cast truncates. For example, a stored 0.25001 gives 25.001 and shows 25, so the
          // small offset added on write does not change the displayed percent.
          m_transparency.Value = (int)(dVal * 100.0);
        }

        // Custom Text
        v = new Variant("");
        if (doc_pep.GetParameter(pep_id, SS_PEP_WATERMARK_CUSTOM_TEXT, ref v))
        {
          m_custom_text.Text = v.ToString(null);
        }

        // Show renderer name
        v = new Variant("");
        if (doc_pep.GetParameter(pep_id, SS_PEP_WATERMARK_RENDERER_ON, ref v))
        {
          m_check_renderer.Checked = v.ToBoolean(null);
        }

        // Show start time
        v = new Variant("");
        if (doc_pep.GetParameter(pep_id, SS_PEP_WATERMARK_START_TIME_ON, ref v))
        {
          m_check_start_time.Checked = v.ToBoolean(null);
        }

        // Show end time
        v = new Variant("");
        if (doc_pep.GetParameter(pep_id, SS_PEP_WATERMARK_END_TIME_ON, ref v))
        {
          m_check_end_time.Checked = v.ToBoolean(null);
        }

        // Show elapsed time
        v = new Variant("");
        if (doc_pep.GetParameter(pep_id, SS_PEP_WATERMARK_ELAPSED_TIME_ON, ref v))
        {
          m_check_elapsed_time.Checked = v.ToBoolean(null);
        }

        // Show custom text
        v = new Variant("");
        if (doc_pep.GetParameter(pep_id, SS_PEP_WATERMARK_CUSTOM_TEXT_ON, ref v))
        {
          m_check_custom_text.Checked = v.ToBoolean(null);
        }
      }

      // Reattached only after every control holds the document's values.
      RegisterControlEvents();
    }

    /// <summary>
    /// The flag guard makes extra calls harmless. DisplayData relies on this when it detaches and
    /// reattaches the handlers around a reload.
    /// </summary>
    public virtual void RegisterControlEvents()
    {
      if (!m_events_enabled)
      {
        m_font_face.SelectedIndexChanged += OnValueChanged;
        m_font_color.PropertyChanged += OnValueChanged;
        m_font_points.ValueChanged += OnValueChanged;
        m_back_color.PropertyChanged += OnValueChanged;
        m_transparency.ValueChanged += OnValueChanged;
        m_custom_text.TextChanged += OnValueChanged;
        m_check_renderer.CheckedChanged += OnValueChanged;
        m_check_start_time.CheckedChanged += OnValueChanged;
        m_check_end_time.CheckedChanged += OnValueChanged;
        m_check_elapsed_time.CheckedChanged += OnValueChanged;
        m_check_custom_text.CheckedChanged += OnValueChanged;

        m_events_enabled = true;
      }
    }

    /// <summary>
    /// Mirrors RegisterControlEvents exactly. Any event added there must also be removed here, or
    /// the flag and the subscriptions will disagree.
    /// </summary>
    private void UnRegisterControlEvents()
    {
      if (m_events_enabled)
      {
        m_font_face.SelectedIndexChanged -= OnValueChanged;
        m_font_color.PropertyChanged -= OnValueChanged;
        m_font_points.ValueChanged -= OnValueChanged;
        m_back_color.PropertyChanged -= OnValueChanged;
        m_transparency.ValueChanged -= OnValueChanged;
        m_custom_text.TextChanged -= OnValueChanged;
        m_check_renderer.CheckedChanged -= OnValueChanged;
        m_check_start_time.CheckedChanged -= OnValueChanged;
        m_check_end_time.CheckedChanged -= OnValueChanged;
        m_check_elapsed_time.CheckedChanged -= OnValueChanged;
        m_check_custom_text.CheckedChanged -= OnValueChanged;

        m_events_enabled = false;
      }
    }

    private void PopulateFontFaceComboBox()
    {
      // Each family is added with its localized name as the visible text and its Name as the key.
      // Only the key is stored.
      var fonts = Eto.Drawing.Fonts.AvailableFontFamilies;

      foreach (var f in fonts)
        this.m_font_face.Items.Add(f.LocalizedName, f.Name);
    }

    /// <summary>
    /// All eleven control events route here, so any single edit rewrites the whole parameter set.
    /// </summary>
    private void OnValueChanged(object sender, EventArgs e)
    {
      ApplyDataChange();
    }

    private void ApplyDataChange()
    {
      // With no controller or no writer, the edit is dropped and nothing is written.
      RenderViewModel model = Controller();
      if (model == null)
        return;

      RenderingPostEffects doc_pep = model.PostEffectsWriter;
      if (doc_pep == null)
        return;

      // Eto colors are rebuilt from their 0–255 byte channels (alpha, red, green, blue) as a
      // System.Drawing color, then wrapped as Color4f for the Variant.
      Eto.Drawing.Color clr = m_font_color.Color.Value;
      Color4f r_font_color = new Color4f(System.Drawing.Color.FromArgb(clr.Ab, clr.Rb, clr.Gb, clr.Bb));
      clr = m_back_color.Color.Value;
      Color4f r_back_color = new Color4f(System.Drawing.Color.FromArgb(clr.Ab, clr.Rb, clr.Gb, clr.Bb));

      Guid pep_id = PepId();

      // When no font is selected, the font key is skipped so an empty name is not stored. The
      // previous font value stays in place.
      if (!string.IsNullOrEmpty(m_font_face.SelectedKey))
        doc_pep.SetParameter(pep_id, SS_PEP_WATERMARK_FONT_FACE, new Variant(m_font_face.SelectedKey));
      doc_pep.SetParameter(pep_id, SS_PEP_WATERMARK_FONT_COLOR, new Variant(r_font_color));
      doc_pep.SetParameter(pep_id, SS_PEP_WATERMARK_BACK_COLOR, new Variant(r_back_color));
      // Written from the control's numeric value. DisplayData reads it back as a whole number of
      // points.
      doc_pep.SetParameter(pep_id, SS_PEP_WATERMARK_FONT_POINTS, new Variant(m_font_points.Value));

      // Example: 25 on the control becomes 0.25 + 0.00001 = 0.25001. On reload, DisplayData
      // multiplies by 100 and truncates, which gives 25 again.
      double transparency = (m_transparency.Value / 100.0) + 0.00001; // Add little buffer for SDK.
      doc_pep.SetParameter(pep_id, SS_PEP_WATERMARK_TRANSPARENCY, new Variant(transparency));
      doc_pep.SetParameter(pep_id, SS_PEP_WATERMARK_CUSTOM_TEXT, new Variant(m_custom_text.Text));
      doc_pep.SetParameter(pep_id, SS_PEP_WATERMARK_RENDERER_ON, new Variant(m_check_renderer.Checked.Value));
      doc_pep.SetParameter(pep_id, SS_PEP_WATERMARK_START_TIME_ON, new Variant(m_check_start_time.Checked.Value));
      doc_pep.SetParameter(pep_id, SS_PEP_WATERMARK_END_TIME_ON, new Variant(m_check_end_time.Checked.Value));
      doc_pep.SetParameter(pep_id, SS_PEP_WATERMARK_ELAPSED_TIME_ON, new Variant(m_check_elapsed_time.Checked.Value));
      doc_pep.SetParameter(pep_id, SS_PEP_WATERMARK_CUSTOM_TEXT_ON, new Variant(m_check_custom_text.Checked.Value));

      // The write is not done until this commit. Every change writes all eleven parameters (the
      // font only while one is selected), not only the one that changed.
      model.Commit(Rhino.UI.Controls.DataSource.ProviderIds.RdkRenderingPostEffects);
    }

    #endregion
  }
}
