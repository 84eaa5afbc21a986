// Stand-in for the host SDK's annotation panel: the text of the annotation its view model edits, in a text area bound
// to the view model's TextString (the host's panels have style, height and placement controls besides).
using Eto.Forms;

namespace Rhino.UI.Controls
{
  public abstract class AnnotationPanel : Panel
  {
    protected AnnotationPanel()
    {
      var text = new TextArea { ID = "Text" };
      text.TextBinding.BindDataContext(nameof(ViewModels.AnnotationViewModel.TextString));
      Content = text;
    }

    public void SetDataContext(object dataContext) => DataContext = dataContext;
  }
}
