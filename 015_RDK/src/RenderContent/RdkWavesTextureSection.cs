/*
 * Builds the waves texture panel from the view model's Parameters list, one labelled row per entry
 * in list order. The WaveType entry reuses the single drop-down. Every other entry gets a new
 * number box, stored in m_boxes under its property name. That name is the key the handlers and
 * DisplayData pass to the view model's Set and Get. Handlers are unhooked while DisplayData fills
 * the controls.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;
using Rhino.UI.Controls;

namespace RDK.RenderContent
{
  /// <summary>The waves texture's settings: its wave type in a drop-down, a number box for each other parameter.</summary>
  [Guid("7A4E1C93-2B5D-4F86-9E0A-1D3C5B7F9A44")]
  class RdkWavesTextureSection : WavesTextureSection
  {
    /// <summary>
    /// The items have no keys, so the selected index is the wave type: 0 is Linear, 1 is Radial.
    /// </summary>
    readonly DropDown m_type = new DropDown { Items = { Localization.LocalizeString("Linear", 0), Localization.LocalizeString("Radial", 0) } };
    readonly Dictionary<string, NumericUpDownWithUnitParsing> m_boxes = new Dictionary<string, NumericUpDownWithUnitParsing>();

    public override LocalizeStringPair Caption => new LocalizeStringPair("Waves Texture Settings", Localization.LocalizeString("Waves Texture Settings", 0));

    public override int SectionHeight => Content.Height + (2 * m_table_padding_int_value);

    public override Guid ViewModelId => typeof(RdkWavesTextureViewModel).GUID;

    public RdkWavesTextureSection()
    {
      var layout = new TableLayout { Padding = m_table_padding, Spacing = new Size(10, 10) };
      foreach (var p in RdkWavesTextureViewModel.Parameters)
      {
        // Starts as the drop-down and is replaced by a new box for any entry that is not WaveType.
        Control control = m_type;
        if (p.Property != nameof(RdkWavesTextureViewModel.WaveType))
          control = m_boxes[p.Property] = new NumericUpDownWithUnitParsing(false)
          {
            MinValue = 0,
            MaxValue = 100,
            DecimalPlaces = 2,
            Increment = 0.1,
            AlternateText = Localization.LocalizeString("Varies", 1295),
            HideAlternateTextWhenValueChanges = true,
          };
        layout.Rows.Add(new TableRow(new Label { Text = Localization.LocalizeString(p.Label, 0) + ":", VerticalAlignment = VerticalAlignment.Center }, new TableCell(control, true)));
      }
      layout.Rows.Add(null);
      Content = layout;
    }

    public override void RegisterControlEvents()
    {
      if (!m_control_hook)
      {
        foreach (var box in m_boxes.Values)
          box.ValueChanged += BoxValueChanged;
        m_type.SelectedIndexChanged += TypeChanged;
        m_control_hook = true;
      }
    }

    public override void UnRegisterControlEvents()
    {
      if (m_control_hook)
      {
        foreach (var box in m_boxes.Values)
          box.ValueChanged -= BoxValueChanged;
        m_type.SelectedIndexChanged -= TypeChanged;
        m_control_hook = false;
      }
    }

    public override void OnViewModelActivated(object sender, EventArgs e)
    {
      base.OnViewModelActivated(sender, e);
      DisplayData();
    }

    void BoxValueChanged(object sender, EventArgs e)
    {
      // Finds the entry whose box raised the event and passes that box's value with its property
      // name.
      foreach (var box in m_boxes)
        if (box.Value == sender)
          ViewModel?.Set(box.Value.Value, box.Key);
    }

    void TypeChanged(object sender, EventArgs e)
    {
      // An index of -1, meaning no selection, is never written.
      if (ViewModel != null && m_type.SelectedIndex >= 0)
        ViewModel.WaveType = m_type.SelectedIndex;
    }

    public override void CanVaries(bool can) { }

    public override void DisplayData()
    {
      ViewModel.DisplayData();
      UnRegisterControlEvents();
      foreach (var box in m_boxes)
      {
        // A null value shows the Varies text and keeps the box's old number.
        var value = ViewModel.Get(box.Key);
        box.Value.IsAlternateTextVisible = !value.HasValue;
        if (value.HasValue)
          box.Value.Value = value.Value;
      }
      // A missing wave type sets index -1, which clears the drop-down.
      m_type.SelectedIndex = ViewModel.WaveType.HasValue ? (int)ViewModel.WaveType.Value : -1;
      RegisterControlEvents();
    }
  }
}
