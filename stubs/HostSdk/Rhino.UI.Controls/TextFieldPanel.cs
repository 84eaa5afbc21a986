// Stand-in for the host SDK's text field dialog: a command dialog over the field builder's model (it lists no fields here).
namespace Rhino.UI.Controls
{
  public class TextFieldPanel : Eto.Forms.Panel
  {
    public static Forms.CommandDialog CreateDialog(ViewModels.TextFieldViewModel viewModel) =>
      new Forms.CommandDialog { Title = "Text Field", DataContext = viewModel, Content = new TextFieldPanel() };
  }
}
