/*
 * Builds a dockable test panel whose text boxes and message area are bound to a view model kept
 * per document, so panels opened for the same document show and edit the same values. The
 * constructor wires buttons that toggle the message area's color styling, swap the panel's icon,
 * and close or open the settings panel, which it first registers through the command's shared
 * instance. The three IPanel callbacks write a line describing each show, hide or close event into
 * the view model's Message, which the message area displays.
 */
using Eto.Forms;
using Rhino.Display;
using Rhino.UI;
using System;
using System.Runtime.InteropServices;

namespace Commands.Commands.Developer
{
  [Guid("750ea1d6-a559-4596-a961-5fb1de833953")]
  public class MultiDocPanel : Scrollable, IPanel
  {
    /// <summary>
    /// Shared counter that gives each new panel a sequence number; the post-increment gives the
    /// first panel 1, the second 2, and so on.
    /// </summary>
    private static uint g_next_runtime_sn = 1;
    internal MulitDocPanelModel ViewModel { get; private set; }
    private uint m_runtime_sn;
    private bool m_hot_icon;

    public MultiDocPanel(Rhino.RhinoDoc doc)
    {
      m_hot_icon = true;
      // A null document gives serial 0 and skips the view model lookup, leaving ViewModel and
      // DataContext null.
      uint doc_sn = doc?.RuntimeSerialNumber ?? 0;
      m_runtime_sn = g_next_runtime_sn++;
      Rhino.RhinoApp.WriteLine($"{m_runtime_sn}->new MultiDocPanel({doc_sn})");

      // Looked up by type in the document's runtime data, so the factory runs only for the first
      // panel of a document and later panels get the same model instance.
      var view_model = doc?.RuntimeData.GetValue(typeof(MulitDocPanelModel), rhinoDoc =>
        new MulitDocPanelModel(rhinoDoc.RuntimeSerialNumber));

      ViewModel = view_model;
      DataContext = view_model;

      Border = BorderType.None;

      Text1 = new TextBox();
      Text1.TextBinding.BindDataContext((MulitDocPanelModel m) => m.Text1, DualBindingMode.TwoWay);
      Text2 = new TextBox();
      Text2.TextBinding.BindDataContext((MulitDocPanelModel m) => m.Text2, DualBindingMode.TwoWay);
      var text_area = new TextArea { Wrap = false };
      Rhino.UI.Controls.RhinoLayout.DisablePanelColorStyling(text_area, Rhino.UI.Controls.RhinoLayout.DisablePanelColorStylingProperty.ControlBackgroundColor);
      text_area.TextBinding.BindDataContext((MulitDocPanelModel m) => m.Message, DualBindingMode.TwoWay);

      // One-way binding, so color flows only from the model to the control; re-raising TextColor
      // is what pushes the color onto the control again.
      text_area.Bind(c => c.TextColor, ViewModel, m => m.TextColor, DualBindingMode.OneWay);
      var remove_override_button = new Button { Text = "Remove color override" };
      // Captured flag flipped after every click, so clicks alternate between re-enabling the
      // panel's background styling and disabling it again.
      bool remove = true;
      remove_override_button.Click += (sender, e) =>
      {
        if (remove)
        {
          Rhino.UI.Controls.RhinoLayout.EnablePanelColorStyling(text_area, Rhino.UI.Controls.RhinoLayout.DisablePanelColorStylingProperty.ControlBackgroundColor, true);
          remove_override_button.Text = "Apply color override";
        }
        else
        {
          remove_override_button.Text = "Remove color override";
          // Disabling the styling alone does not restore the model's color, so the host style is
          // reapplied and TextColor is raised to push the bound color back onto the text area.
          Rhino.UI.Controls.RhinoLayout.DisablePanelColorStyling(text_area, Rhino.UI.Controls.RhinoLayout.DisablePanelColorStylingProperty.ControlBackgroundColor);
          Rhino.UI.Controls.RhinoLayout.ApplyPanelHostStyle(text_area);
          ViewModel.RaiseTextColorProperty();
        }
        remove = !remove;
      };

      Button change_icon_button = new Button { Text = "Change Icon" };
      change_icon_button.Click += (object sender, EventArgs args) =>
      {
        // m_hot_icon starts true, so the first click loads ico_gear.ico and the next loads
        // ico_gear_hot.ico, alternating after that.
        string hot = m_hot_icon ? "" : "_hot";
        m_hot_icon = !m_hot_icon;
        Panels.ChangePanelIcon(typeof(MultiDocPanel), CommandsPlugIn.GetIcon($"ico_gear{hot}.ico"));
      };

      Type settings_panel = typeof(RhinoUiSettingsPanel);

      Button close_settings_button = new Button { Text = "Close Settings Panel" };
      close_settings_button.Click += (object sender, EventArgs args) =>
      {
        Panels.ClosePanel(settings_panel);
      };

      var set_active_check = new CheckBox { Text = "Make active tab when opening" };
      var open_here_check = new CheckBox { Text = "Open in this container", Checked = true };

      Button open_settings_button = new Button { Text = "Open Settings Panel" };
      open_settings_button.Click += (sender, args) =>
      {
        // Registers the settings panel through the command's instance; the call is skipped when no
        // instance exists.
        TestRhinoUiSettings.Instance?.RegisterPanel();
        // Finds the dock bar hosting this panel type so the settings panel can open beside it;
        // Checked is nullable, so an indeterminate box counts as unchecked.
        var guid = Panels.PanelDockBar(GetType());
        if (open_here_check.Checked == true)
          Panels.OpenPanel(guid, settings_panel, set_active_check.Checked == true);
        else
          Panels.OpenPanel(settings_panel, set_active_check.Checked == true);
      };

      var divider = new Rhino.UI.Controls.Divider { Color = Eto.Drawing.Colors.Red };
      Rhino.UI.Controls.RhinoLayout.DisablePanelColorStyling(divider, Rhino.UI.Controls.RhinoLayout.DisablePanelColorStylingProperty.ControlBackgroundColor);

      MainLayout = new Rhino.UI.Controls.RhinoPanelTableLayout
      {
        Rows =
        {
          new Label { Text = "Panel System Test" },
          new Label { Text = $"Doc SN: {doc_sn}" },
          divider,
          Text1,
          Text2,
          new TableRow(text_area) { ScaleHeight = true },
          remove_override_button,
          change_icon_button,
          close_settings_button,
          open_settings_button,
          set_active_check,
          open_here_check
        }
      };
      Content = MainLayout;
      UnLoad += (s, e) =>
      {
      };
    }

    public void PanelShown(uint documentSerialNumber, ShowPanelReason reason)
    {
      // Setting Message updates the text area through its two-way binding, and every panel sharing
      // this document's model shows the new text.
      ViewModel.Message = $"PanelShown({documentSerialNumber}, {reason}) ViewModel({ViewModel.SerialNumber})";
    }

    public void PanelHidden(uint documentSerialNumber, ShowPanelReason reason)
    {
      ViewModel.Message = $"PanelHidden({documentSerialNumber}, {reason}) ViewModel({ViewModel.SerialNumber})";
    }

    public void PanelClosing(uint documentSerialNumber, bool onDocumentClose)
    {
      ViewModel.Message = $"PanelClosing({documentSerialNumber}) ViewModel({ViewModel.SerialNumber})";
    }

    public TableLayout MainLayout { get; set; }
    public TextBox Text1 { get; set; }
    public TextBox Text2 { get; set; }
  }
}
