// Stand-in for the host SDK's text field builder: the field a user picks in its dialog becomes a format string
// (%<...>%). None is picked here, so the string is empty.
namespace Rhino.UI.ViewModels
{
  public class TextFieldViewModel : ViewModel
  {
    public TextFieldViewModel(RhinoDoc doc, bool elementContext)
    {
      Document = doc;
      ElementContext = elementContext;
    }

    public RhinoDoc Document { get; }

    public bool ElementContext { get; }

    /// <summary>The field picked, written as the text a text object holds.</summary>
    public string FormatString { get; set; } = "";

    public string CalculateFinalFormatString() => FormatString;
  }
}
