using Eto.Forms;
using Rhino.Geometry;
using Rhino.UI;

namespace AnnotationsUI
{
  /// <summary>
  /// The text dialog of the annotation text test commands, written from their calls: it edits the text of the
  /// TextEntity it is given in place; OK closes it with Success, Cancel with Cancel.
  /// </summary>
  class AnnotationTextCommandDialog : Rhino.UI.Forms.CommandDialog
  {
    public AnnotationTextCommandDialog(TextEntity textEntity)
    {
      Title = Localization.LocalizeString("Text", 707);
      var text = new TextArea { ID = "Text", Text = textEntity.PlainText };
      text.TextChanged += (sender, args) => textEntity.PlainText = text.Text;
      Content = text;
    }
  }
}
