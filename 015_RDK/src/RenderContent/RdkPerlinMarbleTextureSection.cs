/*
 * Builds the settings panel for Perlin marble textures: six numeric up-down controls for size,
 * levels, the two color saturations, noise and blur, each next to a label, laid out in a three-row
 * table. Data flows both ways through the view model. A control's ValueChanged handler copies its
 * value into the matching view-model property. When the view model reports a property change,
 * ViewModelChanged calls the matching Set method, which copies the value back into the control.
 * Each Set method unhooks the control events before writing and hooks them again afterwards, so a
 * value pushed into a control is not echoed back to the view model.
 */
using Rhino.UI;
using Rhino.UI.Controls;
using System;
using System.Runtime.InteropServices;
using Eto.Drawing;
using Eto.Forms;

namespace RDK.RenderContent
{
  [Guid("04F68173-DC8E-48E9-8960-DEEACE6B5DB9")]
  class RdkPerlinMarbleTextureSection : PerlinMarbleTextureSection
  {
    #region members

    /// <summary>
    /// Numeric inputs, one per texture parameter. Each shows the localized "Varies" text when its
    /// view-model value is null.
    /// </summary>
    private NumericUpDownWithUnitParsing m_size_ud;
    private NumericUpDownWithUnitParsing m_levels_ud;
    private NumericUpDownWithUnitParsing m_color_one_sat_ud;
    private NumericUpDownWithUnitParsing m_color_two_sat_ud;
    private NumericUpDownWithUnitParsing m_noise_ud;
    private NumericUpDownWithUnitParsing m_blur_ud;

    private Label m_size_text;
    private Label m_levels_text;
    private Label m_color_one_sat_text;
    private Label m_color_two_sat_text;
    private Label m_noise_text;
    private Label m_blur_text;

    #endregion

    #region properties

    /// <summary>
    /// The English caption is paired with its localized form.
    /// </summary>
    public override LocalizeStringPair Caption
    {
      get { return new LocalizeStringPair("Perlin Marble Texture Settings", Localization.LocalizeString("Perlin Marble Texture Settings", 155)); }
    }

    /// <summary>
    /// The height is the content height plus the table padding above and below. For example, a
    /// content height of 120 with padding 10 gives 140.
    /// </summary>
    public override int SectionHeight
    {
      get
      {
        return Content.Height + (2 * m_table_padding_int_value);
      }
    }

    /// <summary>
    /// Links this section to its view model through the Guid attribute on
    /// RdkPerlinMarbleTextureViewModel.
    /// </summary>
    public override Guid ViewModelId
    {
      get { return typeof(RdkPerlinMarbleTextureViewModel).GUID; }
    }

    #endregion

    #region constructors

    public RdkPerlinMarbleTextureSection()
    {
      // The controls must exist before InitializeLayout places them in the table.
      InitializeComponents();
      InitializeLayout();
      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }

    #endregion

    #region methods

    private void InitializeComponents()
    {
      m_size_text = new Label
      {
        Text = Localization.LocalizeString("Size", 156) + ":",
        TextAlignment = TextAlignment.Left,
        VerticalAlignment = VerticalAlignment.Center
      };
      m_color_one_sat_text = new Label
      {
        Text = Localization.LocalizeString("Color 1 Sat", 157) + ":",
        TextAlignment = TextAlignment.Left,
        VerticalAlignment = VerticalAlignment.Center
      };
      m_color_two_sat_text = new Label
      {
        Text = Localization.LocalizeString("Color 2 Sat", 158) + ":",
        TextAlignment = TextAlignment.Left,
        VerticalAlignment = VerticalAlignment.Center
      };
      m_levels_text = new Label
      {
        Text = Localization.LocalizeString("Levels", 159) + ":",
        TextAlignment = TextAlignment.Left,
        VerticalAlignment = VerticalAlignment.Center
      };
      m_noise_text = new Label
      {
        Text = Localization.LocalizeString("Noise", 160) + ":",
        TextAlignment = TextAlignment.Left,
        VerticalAlignment = VerticalAlignment.Center
      };
      m_blur_text = new Label
      {
        Text = Localization.LocalizeString("Blur", 161) + ":",
        TextAlignment = TextAlignment.Left,
        VerticalAlignment = VerticalAlignment.Center
      };

      // Size accepts 0 to 10 in steps of 0.1, shown with one decimal place. Escape does not clear
      // the value, and the "Varies" text hides as soon as the value changes.
      m_size_ud = new NumericUpDownWithUnitParsing(true)
      {
        MinValue = 0.0,
        MaxValue = 10,
        DecimalPlaces = 1,
        Increment = 0.1,
        AlternateText = Localization.LocalizeString("Varies", 1295),
        TextAlignment = TextAlignment.Left,
        HideAlternateTextWhenValueChanges = true,
        EscKeyDeletesValue = false
      };
      // Levels accepts only whole numbers from 1 to 10, because there are no decimal places and
      // the step is 1. The view model later writes this value as an int.
      m_levels_ud = new NumericUpDownWithUnitParsing(true)
      {
        MinValue = 1,
        MaxValue = 10,
        DecimalPlaces = 0,
        Increment = 1,
        AlternateText = Localization.LocalizeString("Varies", 1296),
        TextAlignment = TextAlignment.Left,
        HideAlternateTextWhenValueChanges = true,
        EscKeyDeletesValue = false
      };
      // The saturation controls for color 1 and color 2 use the same range of 0 to 2. Blur is
      // limited to 0 to 1 and noise to 0 to 10.
      m_color_one_sat_ud = new NumericUpDownWithUnitParsing(true)
      {
        MinValue = 0,
        MaxValue = 2,
        DecimalPlaces = 1,
        Increment = 0.1,
        AlternateText = Localization.LocalizeString("Varies", 1297),
        TextAlignment = TextAlignment.Left,
        HideAlternateTextWhenValueChanges = true,
        EscKeyDeletesValue = false
      };
      m_blur_ud = new NumericUpDownWithUnitParsing(true)
      {
        MinValue = 0,
        MaxValue = 1,
        DecimalPlaces = 1,
        Increment = 0.1,
        AlternateText = Localization.LocalizeString("Varies", 1299),
        TextAlignment = TextAlignment.Left,
        HideAlternateTextWhenValueChanges = true,
        EscKeyDeletesValue = false
      };
      m_noise_ud = new NumericUpDownWithUnitParsing(true)
      {
        MinValue = 0,
        MaxValue = 10,
        DecimalPlaces = 1,
        Increment = 0.1,
        AlternateText = Localization.LocalizeString("Varies", 1300),
        TextAlignment = TextAlignment.Left,
        HideAlternateTextWhenValueChanges = true,
        EscKeyDeletesValue = false
      };
      m_color_two_sat_ud = new NumericUpDownWithUnitParsing(true)
      {
        MinValue = 0,
        MaxValue = 2,
        DecimalPlaces = 1,
        Increment = 0.1,
        AlternateText = Localization.LocalizeString("Varies", 1298),
        TextAlignment = TextAlignment.Left,
        HideAlternateTextWhenValueChanges = true,
        EscKeyDeletesValue = false
      };
    }

    private void InitializeLayout()
    {
      // The table has three rows of two label-and-control pairs. The true flag lets the numeric
      // cells take the spare width while the labels keep their natural size. The trailing null row
      // takes the leftover height, so the rows stay at the top.
      Content = new TableLayout
      {
        Padding = m_table_padding,
        Spacing = new Size(10, 10),
        Rows =
        {
          new TableRow(
            m_size_text, new TableCell(m_size_ud, true),
            m_levels_text, new TableCell(m_levels_ud, true)
          ),
          new TableRow(
            m_color_one_sat_text, new TableCell(m_color_one_sat_ud, true),
            m_noise_text, new TableCell(m_noise_ud, true)
          ),
          new TableRow(
            m_color_two_sat_text, new TableCell(m_color_two_sat_ud, true),
            m_blur_text, new TableCell(m_blur_ud, true)
          ),
          null
        }
      };
    }

    private void OnLoadComplete(object sender, EventArgs e)
    {

    }

    private void OnUnLoad(object sender, EventArgs e)
    {

    }

    /// <summary>
    /// m_control_hook makes this call idempotent. Calling it twice does not attach the handlers
    /// twice, so a single UnRegisterControlEvents is enough to silence every control.
    /// </summary>
    public override void RegisterControlEvents()
    {
      if(!m_control_hook) {
        m_size_ud.ValueChanged += SizeValueChanged;
        m_levels_ud.ValueChanged += LevelsChanged;
        m_blur_ud.ValueChanged += BlurChanged;
        m_noise_ud.ValueChanged += NoiseChanged;
        m_color_one_sat_ud.ValueChanged += ColOneSatChanged;
        m_color_two_sat_ud.ValueChanged += ColTwoSatChanged;
        m_control_hook = true;
      }
    }

    /// <summary>
    /// This detaches the same six handlers only if they are attached, and it clears the flag so a
    /// later RegisterControlEvents can attach them again.
    /// </summary>
    public override void UnRegisterControlEvents()
    {
      if (m_control_hook) {
        m_size_ud.ValueChanged -= SizeValueChanged;
        m_levels_ud.ValueChanged -= LevelsChanged;
        m_blur_ud.ValueChanged -= BlurChanged;
        m_noise_ud.ValueChanged -= NoiseChanged;
        m_color_one_sat_ud.ValueChanged -= ColOneSatChanged;
        m_color_two_sat_ud.ValueChanged -= ColTwoSatChanged;
        m_control_hook = false;
      }
    }

    #region events

    /// <summary>
    /// When the view model is activated, the controls are refreshed from the current selection.
    /// </summary>
    public override void OnViewModelActivated(object sender, EventArgs e)
    {
      base.OnViewModelActivated(sender, e);
      DisplayData();
    }

    /// <summary>
    /// Each of these handlers copies one control's value into the matching view-model property.
    /// They run only while the control events are registered.
    /// </summary>
    private void ColOneSatChanged(object sender, EventArgs e)
    {
      ViewModel.ColorOneSat = m_color_one_sat_ud.Value;
    }
    private void ColTwoSatChanged(object sender, EventArgs e)
    {
      ViewModel.ColorTwoSat = m_color_two_sat_ud.Value;
    }
    private void SizeValueChanged(object sender, EventArgs e)
    {
      ViewModel.Size = m_size_ud.Value;
    }
    private void LevelsChanged(object sender, EventArgs e)
    {
      ViewModel.Levels = m_levels_ud.Value;
    }
    private void BlurChanged(object sender, EventArgs e)
    {
      ViewModel.Blur = m_blur_ud.Value;
    }
    private void NoiseChanged(object sender, EventArgs e)
    {
      ViewModel.Noise = m_noise_ud.Value;
    }
   
    /// <summary>
    /// If the view model has no size, the control shows the "Varies" text. Otherwise it shows the
    /// value. Events are unhooked for the write so that the ValueChanged handler does not send the
    /// same value straight back.
    /// </summary>
    private void SetSize()
    {
      UnRegisterControlEvents();
      if (!ViewModel.Size.HasValue)
        m_size_ud.IsAlternateTextVisible = true;
      else {
        m_size_ud.IsAlternateTextVisible = false;
        m_size_ud.Value = ViewModel.Size.Value;
      }
      RegisterControlEvents();
    }
    /// <summary>
    /// Uses the same pattern as SetSize, applied to the color 1 saturation control.
    /// </summary>
    private void SetColOneSat()
    {
      UnRegisterControlEvents();
      if (!ViewModel.ColorOneSat.HasValue)
        m_color_one_sat_ud.IsAlternateTextVisible = true;
      else {
        m_color_one_sat_ud.IsAlternateTextVisible = false;
        m_color_one_sat_ud.Value = ViewModel.ColorOneSat.Value;
      }
      RegisterControlEvents();
    }
    /// <summary>
    /// Uses the same pattern as SetSize, applied to the color 2 saturation control.
    /// </summary>
    private void SetColTwoSat()
    {
      UnRegisterControlEvents();
      if (!ViewModel.ColorTwoSat.HasValue)
        m_color_two_sat_ud.IsAlternateTextVisible = true;
      else {
        m_color_two_sat_ud.IsAlternateTextVisible = false;
        m_color_two_sat_ud.Value = ViewModel.ColorTwoSat.Value;
      }
      RegisterControlEvents();
    }

    /// <summary>
    /// Uses the same pattern as SetSize. The view model holds levels as a double, which this
    /// control shows with no decimal places.
    /// </summary>
    private void SetLevels()
    {
      UnRegisterControlEvents();
      if (!ViewModel.Levels.HasValue)
        m_levels_ud.IsAlternateTextVisible = true;
      else {
        m_levels_ud.IsAlternateTextVisible = false;
        m_levels_ud.Value = ViewModel.Levels.Value;
      }
      RegisterControlEvents();
    }

    /// <summary>
    /// Uses the same pattern as SetSize, applied to the blur control.
    /// </summary>
    private void SetBlur()
    {
      UnRegisterControlEvents();
      if (!ViewModel.Blur.HasValue)
        m_blur_ud.IsAlternateTextVisible = true;
      else {
        m_blur_ud.IsAlternateTextVisible = false;
        m_blur_ud.Value = ViewModel.Blur.Value;
      }
      RegisterControlEvents();
    }

    /// <summary>
    /// Uses the same pattern as SetSize, applied to the noise control.
    /// </summary>
    private void SetNoise()
    {
      UnRegisterControlEvents();
      if (!ViewModel.Noise.HasValue)
        m_noise_ud.IsAlternateTextVisible = true;
      else {
        m_noise_ud.IsAlternateTextVisible = false;
        m_noise_ud.Value = ViewModel.Noise.Value;
      }
      RegisterControlEvents();
    }

    /// <summary>
    /// Each of the six property names refreshes only its own control. Any other name is handled
    /// only by the base call.
    /// </summary>
    public override void ViewModelChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      base.ViewModelChanged(sender, e);
      if (e.PropertyName.CompareTo("Size") == 0)
        SetSize();
      if (e.PropertyName.CompareTo("Levels") == 0)
        SetLevels();
      if (e.PropertyName.CompareTo("Blur") == 0)
        SetBlur();
      if (e.PropertyName.CompareTo("Noise") == 0)
        SetNoise();
      if (e.PropertyName.CompareTo("ColorOneSat") == 0)
        SetColOneSat();
      if (e.PropertyName.CompareTo("ColorTwoSat") == 0)
        SetColTwoSat();
    }

    public override void CanVaries(bool can)
    {

    }

    /// <summary>
    /// The view model reloads its properties from the selection first, and then every control is
    /// refreshed from them, so all six controls reflect the same read.
    /// </summary>
    public override void DisplayData()
    {
      ViewModel.DisplayData();
      SetSize();
      SetLevels();
      SetBlur();
      SetNoise();
      SetColOneSat();
      SetColTwoSat();
    }

    #endregion

    #endregion
  }
}
