/*
 * Shows a single colour row for the plaster material and ties a colour button to its view model.
 * The button gets its controller and parameter name when the view model is activated. Its
 * listeners follow the section's own hook and unhook calls. There are no other controls, so the
 * control-event overrides do nothing.
 */
using System;
using System.Runtime.InteropServices;
using Eto.Forms;
using Rhino.UI;
using Rhino.UI.Controls;
using RDK.Controls;

namespace RDK.RenderContent
{
  /// <summary>
  /// The plaster material's settings: its colour, as the paint material's section shows it (the colour button edits the
  /// material's "color" parameter through its own controller); a plaster material has no gloss.
  /// </summary>
  [Guid("3B5D7F91-A2C4-4E6B-8D0F-1A3C5E7B9D88")]
  class RdkPlasterMaterialSection : PlasterMaterialSection
  {
    readonly ColorButton m_color_picker = new ColorButton { AllowDrop = true };

    public override LocalizeStringPair Caption => new LocalizeStringPair("Plaster Material", Localization.LocalizeString("Plaster Material", 0));

    /// <summary>
    /// Content height plus the padding above and below, e.g. 40 + 2 × 6 = 52.
    /// </summary>
    public override int SectionHeight => Content.Height + 2 * m_table_padding_int_value;

    public override Guid ViewModelId => typeof(RdkPlasterMaterialViewModel).GUID;

    public RdkPlasterMaterialSection()
    {
      var color_text = new Label { Text = Localization.LocalizeString("Color", 822) + ": ", TextAlignment = TextAlignment.Left, VerticalAlignment = VerticalAlignment.Center, Wrap = WrapMode.None };
      var layout = new TableLayout { Padding = m_table_padding, Spacing = new Eto.Drawing.Size(5, 5) };
      layout.Rows.Add(new TableRow(color_text, new TableCell(m_color_picker, true)));
      layout.Rows.Add(null);
      Content = layout;
    }

    public override void HookViewModel()
    {
      base.HookViewModel();
      m_color_picker.HookListeners();
    }

    public override void UnHookViewModel()
    {
      base.UnHookViewModel();
      m_color_picker.UnHookListeners();
    }

    public override void RegisterControlEvents() { }

    public override void UnRegisterControlEvents() { }

    public override void OnViewModelActivated(object sender, EventArgs e)
    {
      // The controller is set before the base activation and DisplayData, so the button already
      // knows which parameter it shows when it refreshes.
      m_color_picker.SetController(this, "", "color", false);
      base.OnViewModelActivated(sender, e);
      DisplayData();
    }

    public override void CanVaries(bool can) { }

    public override void DisplayData()
    {
      // The view model refreshes first, then the button refreshes itself.
      ViewModel.DisplayData();
      m_color_picker.DisplayData();
    }
  }
}
