/*
 * Builds the wood texture panel with one labelled number box for each entry in the view model's
 * Parameters list. The boxes are kept in m_boxes under each entry's property name. A change in a
 * box is written back through Set with that name. DisplayData reads each value through Get with
 * the handlers unhooked, so filling the boxes does not echo back into the view model.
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
  /// <summary>The wood texture's settings: a number box for each of its view model's parameters.</summary>
  [Guid("5C1D2E8F-3A47-4B69-8D0C-7E2F1A9B4C33")]
  class RdkWoodTextureSection : WoodTextureSection
  {
    readonly Dictionary<string, NumericUpDownWithUnitParsing> m_boxes = new Dictionary<string, NumericUpDownWithUnitParsing>();

    public override LocalizeStringPair Caption => new LocalizeStringPair("Wood Texture Settings", Localization.LocalizeString("Wood Texture Settings", 0));

    public override int SectionHeight => Content.Height + (2 * m_table_padding_int_value);

    public override Guid ViewModelId => typeof(RdkWoodTextureViewModel).GUID;

    public RdkWoodTextureSection()
    {
      var layout = new TableLayout { Padding = m_table_padding, Spacing = new Size(10, 10) };
      foreach (var p in RdkWoodTextureViewModel.Parameters)
      {
        // Every box allows 0 to 100 in steps of 0.1 with two decimals, and shows Varies until its
        // value changes.
        var box = m_boxes[p.Property] = new NumericUpDownWithUnitParsing(false)
        {
          MinValue = 0,
          MaxValue = 100,
          DecimalPlaces = 2,
          Increment = 0.1,
          AlternateText = Localization.LocalizeString("Varies", 1295),
          HideAlternateTextWhenValueChanges = true,
        };
        layout.Rows.Add(new TableRow(new Label { Text = Localization.LocalizeString(p.Label, 0) + ":", VerticalAlignment = VerticalAlignment.Center }, new TableCell(box, true)));
      }
      layout.Rows.Add(null);
      Content = layout;
    }

    public override void RegisterControlEvents()
    {
      // The m_control_hook flag keeps the handlers from being added twice.
      if (!m_control_hook)
      {
        foreach (var box in m_boxes.Values)
          box.ValueChanged += BoxValueChanged;
        m_control_hook = true;
      }
    }

    public override void UnRegisterControlEvents()
    {
      if (m_control_hook)
      {
        foreach (var box in m_boxes.Values)
          box.ValueChanged -= BoxValueChanged;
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
      // Looks up which entry raised the event; that entry's key names the property set on the view
      // model.
      foreach (var box in m_boxes)
        if (box.Value == sender)
          ViewModel?.Set(box.Value.Value, box.Key);
    }

    public override void CanVaries(bool can) { }

    public override void DisplayData()
    {
      ViewModel.DisplayData();
      UnRegisterControlEvents();
      foreach (var box in m_boxes)
      {
        var value = ViewModel.Get(box.Key);
        // Null means there is no single value, so the box shows Varies and keeps its previous
        // number.
        box.Value.IsAlternateTextVisible = !value.HasValue;
        if (value.HasValue)
          box.Value.Value = value.Value;
      }
      RegisterControlEvents();
    }
  }
}
