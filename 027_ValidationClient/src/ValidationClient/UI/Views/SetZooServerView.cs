/*
 * Shows the LAN Zoo settings page: an icon and caption, a radio list for automatic or manual Zoo
 * detection, and a text box for a server hostname or IP address. Both inputs are data-bound to the
 * UiModel of the BaseValidationStep set as the data context. The handlers write to the UiModel of
 * the step passed to the constructor. Typing in the text box or focusing it switches the method to
 * Manual, so editing an address also selects manual detection.
 */
using System;
using ValidationClient.UI.ViewModels;
using Eto.Drawing;
using Eto.Forms;
using ValidationClient.UI.Models;
using Rhino.Resources;

namespace ValidationClient.UI.Views
{
  class SetZooServerView : Panel
  {
    readonly SetZooServer m_step;
    /// <summary>
    /// Passed to LocalizeString so the radio labels are looked up against this assembly.
    /// </summary>
    readonly System.Reflection.Assembly m_asm = typeof(SetZooServerView).Assembly;

    public SetZooServerView(SetZooServer step)
    {
      m_step = step;

      // Add a nice icon
      var icon = new ImageView {Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(ResourceIds.LicenseDiscovery_zooPng, new Size(64, 64))};

      // Add a description label
      var label = new Label
      {
        Text = Rhino.UI.Localization.LocalizeString("Configure LAN Zoo connection settings:", 594),
        Wrap = WrapMode.Word
      };

      var iconTable = new TableLayout {Spacing = new Size(8, 8), Padding = new Padding(0, 50, 0, 20)};
      // Empty labels fill the outer cells on both sides. Only the caption cell is given scaling,
      // so it takes the extra width.
      iconTable.Rows.Add(new TableRow(new TableCell(new Label()), new TableCell(icon), new TableCell(label, true), new TableCell(new Label())));

      var layout = new StackLayout { HorizontalContentAlignment = HorizontalAlignment.Stretch, Spacing = 10};
      
      // Let the user pick an automatic or manual Zoo detection method
      var detectionRadioList = new EnumRadioButtonList<ZooDetectionMethod>
      {
        Orientation = Orientation.Vertical,
        GetText = GetZooServerDetectionText,
      };
      // Resolves only when the data context is a BaseValidationStep, and reads and writes
      // UiModel.ZooDetectionMethod through it.
      detectionRadioList.SelectedValueBinding.BindDataContext<BaseValidationStep>(baseValidationStep => baseValidationStep.UiModel.ZooDetectionMethod);

      // Add a custom server address box below
      var customZooServer = new TextBox();
      customZooServer.TextBinding.BindDataContext<BaseValidationStep>(baseValidationStep => baseValidationStep.UiModel.ZooServerName);
      customZooServer.TextChanged += ZooServerAddress_TextChanged;
      // Merely focusing the box selects manual detection, even before any text is typed.
      customZooServer.GotFocus += (sender, args) =>
      {
        m_step.UiModel.ZooDetectionMethod = ZooDetectionMethod.Manual;
      };

      layout.Items.Add(iconTable);
      layout.Items.Add(detectionRadioList);
      layout.Items.Add(customZooServer);
      
      Content = layout;
    }

    void ZooServerAddress_TextChanged(object sender, EventArgs e)
    {
      m_step.UiModel.ZooDetectionMethod = ZooDetectionMethod.Manual;
    }
    
    string GetZooServerDetectionText(ZooDetectionMethod zooDetection)
    {
      // Only the two known enum values get text. Any other value, such as an out-of-range cast
      // integer, falls through to the ArgumentException.
      switch (zooDetection)
      {
        case ZooDetectionMethod.Automatic:
          return Rhino.UI.Localization.LocalizeString("Detect Zoo server automatically", m_asm, 471);
            
        case ZooDetectionMethod.Manual:
          return Rhino.UI.Localization.LocalizeString("Use the Zoo server with the following hostname or IP address:", m_asm, 472);
      }
      throw new ArgumentException(string.Format("Unexpected ZooDetectionMethod enum value: {0}", zooDetection));
    }
  }
}
