using Eto.Drawing;
using Rhino.UI;

namespace Commands.Commands.Developer
{
  /// <summary>
  /// The per-document model behind MultiDocPanel: every panel opened for the same document shares
  /// it (the document's runtime data keeps one), so its texts follow from panel to panel.
  /// </summary>
  class MulitDocPanelModel : ViewModel
  {
    public MulitDocPanelModel(uint documentSerialNumber)
    {
      SerialNumber = documentSerialNumber;
    }

    /// <summary>The serial number of the document the model belongs to.</summary>
    public uint SerialNumber { get; }

    string m_text1 = string.Empty;
    public string Text1
    {
      get => m_text1;
      set => SetProperty(value ?? string.Empty, ref m_text1);
    }

    string m_text2 = string.Empty;
    public string Text2
    {
      get => m_text2;
      set => SetProperty(value ?? string.Empty, ref m_text2);
    }

    string m_message = string.Empty;
    /// <summary>The last panel event the panel reported.</summary>
    public string Message
    {
      get => m_message;
      set => SetProperty(value ?? string.Empty, ref m_message);
    }

    Color m_text_color = Colors.Red;
    /// <summary>The colour the panel's message shows in while its colour override is on.</summary>
    public Color TextColor
    {
      get => m_text_color;
      set => SetProperty(value, ref m_text_color);
    }

    /// <summary>Pushes the colour to one-way bindings again (after the host restyled the control).</summary>
    public void RaiseTextColorProperty() => RaisePropertyChanged(nameof(TextColor));
  }
}
