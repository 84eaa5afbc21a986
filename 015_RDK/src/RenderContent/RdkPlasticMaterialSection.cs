/*
 * Edits the plastic material through its view model with five controls: three whole-percent boxes
 * and two drop-downs. Every control feeds one shared ValueChanged handler, which writes the
 * matching view model property. DisplayData goes the other way: it fills the controls from the
 * view model with the handlers unhooked, then hooks them again. RegisterControlEvents and
 * UnRegisterControlEvents share the m_control_hook flag, so handlers are never added twice or
 * removed twice.
 */
using System;
using System.Runtime.InteropServices;
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;
using Rhino.UI.Controls;

namespace RDK.RenderContent
{
  /// <summary>
  /// The plastic material's settings, on RdkPlasticMaterialViewModel: reflectivity, clarity and transparency in percent,
  /// and its bump texture and scale (the keys its view model keeps, as the metal material's section lists them).
  /// </summary>
  [Guid("9D2B6F41-8C3E-4A57-B1D0-6E4F2A8C5B55")]
  class RdkPlasticMaterialSection : PlasticMaterialSection
  {
    readonly NumericUpDownWithUnitParsing m_reflectivity = Percent();
    readonly NumericUpDownWithUnitParsing m_clarity = Percent();
    readonly NumericUpDownWithUnitParsing m_transparency = Percent();
    readonly DropDown m_bump_type = new DropDown();
    readonly DropDown m_bump_scale = new DropDown();

    public override LocalizeStringPair Caption => new LocalizeStringPair("Plastic Material", Localization.LocalizeString("Plastic Material", 0));

    public override int SectionHeight => Content.Height + (2 * m_table_padding_int_value);

    public override Guid ViewModelId => typeof(RdkPlasticMaterialViewModel).GUID;

    /// <summary>
    /// Each percent box takes whole numbers from 0 to 100 and shows the localized Varies text until
    /// the user changes the value.
    /// </summary>
    static NumericUpDownWithUnitParsing Percent() => new NumericUpDownWithUnitParsing(false)
    {
      MinValue = 0,
      MaxValue = 100,
      DecimalPlaces = 0,
      Increment = 1,
      AlternateText = Localization.LocalizeString("Varies", 1295),
      HideAlternateTextWhenValueChanges = true,
    };

    public RdkPlasticMaterialSection()
    {
      // The second argument is the key that ViewModel.BumpType stores; the first is only the
      // shown, localized text.
      m_bump_type.Items.Add(Localization.LocalizeString(@"None", 908), "None");
      m_bump_type.Items.Add(Localization.LocalizeString(@"Hatch", 909), "Hatch");
      m_bump_type.Items.Add(Localization.LocalizeString(@"Cross-Hatch", 910), "Crosshatch");
      m_bump_type.Items.Add(Localization.LocalizeString(@"Dots", 911), "Dot");
      m_bump_type.Items.Add(Localization.LocalizeString(@"Grit", 912), "Grit");
      m_bump_type.Items.Add(Localization.LocalizeString(@"Leather", 913), "Leather");
      m_bump_type.Items.Add(Localization.LocalizeString(@"Speckle", 914), "Speckle");
      // A scale's key is its index as a string, and its localization id is 915 plus that index, so
      // Small gets key "3" and id 918.
      var scales = new[] { "XXXS", "XXS", "XS", "Small", "Medium", "Large", "XL", "XXL", "XXXL", "XXXXL" };
      for (int i = 0; i < scales.Length; i++)
        m_bump_scale.Items.Add(Localization.LocalizeString(scales[i], 915 + i), Convert.ToString(i));
      Content = new TableLayout
      {
        Padding = m_table_padding,
        Spacing = new Size(10, 10),
        Rows =
        {
          Row("Reflectivity", m_reflectivity),
          Row("Clarity", m_clarity),
          Row("Transparency", m_transparency),
          Row("Bump texture", m_bump_type),
          Row("Scale", m_bump_scale),
          null
        }
      };
    }

    static TableRow Row(string label, Control control) =>
      new TableRow(new Label { Text = Localization.LocalizeString(label, 0) + ":", VerticalAlignment = VerticalAlignment.Center }, new TableCell(control, true));

    public override void RegisterControlEvents()
    {
      // The flag makes a second call a no-op, so no handler is subscribed twice.
      if (!m_control_hook)
      {
        m_reflectivity.ValueChanged += ValueChanged;
        m_clarity.ValueChanged += ValueChanged;
        m_transparency.ValueChanged += ValueChanged;
        m_bump_type.SelectedIndexChanged += ValueChanged;
        m_bump_scale.SelectedIndexChanged += ValueChanged;
        m_control_hook = true;
      }
    }

    public override void UnRegisterControlEvents()
    {
      if (m_control_hook)
      {
        m_reflectivity.ValueChanged -= ValueChanged;
        m_clarity.ValueChanged -= ValueChanged;
        m_transparency.ValueChanged -= ValueChanged;
        m_bump_type.SelectedIndexChanged -= ValueChanged;
        m_bump_scale.SelectedIndexChanged -= ValueChanged;
        m_control_hook = false;
      }
    }

    public override void OnViewModelActivated(object sender, EventArgs e)
    {
      base.OnViewModelActivated(sender, e);
      DisplayData();
    }

    void ValueChanged(object sender, EventArgs e)
    {
      // Edits made before a view model is attached are dropped.
      if (ViewModel == null)
        return;
      if (sender == m_reflectivity)
        ViewModel.Reflectivity = m_reflectivity.Value;
      else if (sender == m_clarity)
        ViewModel.Clarity = m_clarity.Value;
      else if (sender == m_transparency)
        ViewModel.Transparency = m_transparency.Value;
      else if (sender == m_bump_type)
        ViewModel.BumpType = m_bump_type.SelectedKey;
      else if (sender == m_bump_scale && m_bump_scale.SelectedKey != null)
        ViewModel.BumpScale = Convert.ToInt32(m_bump_scale.SelectedKey);
    }

    /// <summary>
    /// A null value means there is no single value, so the box shows its alternate text and keeps
    /// its last number.
    /// </summary>
    static void Show(NumericUpDownWithUnitParsing box, double? value)
    {
      box.IsAlternateTextVisible = !value.HasValue;
      if (value.HasValue)
        box.Value = value.Value;
    }

    public override void CanVaries(bool can) { }

    public override void DisplayData()
    {
      ViewModel.DisplayData();
      // Handlers are off while the controls are filled, so setting them does not write the same
      // values back into the view model.
      UnRegisterControlEvents();
      Show(m_reflectivity, ViewModel.Reflectivity);
      Show(m_clarity, ViewModel.Clarity);
      Show(m_transparency, ViewModel.Transparency);
      m_bump_type.SelectedKey = ViewModel.BumpType;
      // A scale of 3 selects key "3", which is Small; no scale clears the selection.
      m_bump_scale.SelectedKey = ViewModel.BumpScale.HasValue ? Convert.ToString(ViewModel.BumpScale) : null;
      RegisterControlEvents();
    }
  }
}
