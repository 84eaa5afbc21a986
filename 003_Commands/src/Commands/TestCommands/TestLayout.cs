/*
 * Hidden test command that opens the new-layout dialog modally over the main window. The dialog's
 * view model is given the document's current page-view count. The dialog's outcome is not read,
 * and the command returns Success.
 */
using Commands.UI;
using Commands.ViewModels;
using Rhino;
using Rhino.Commands;
using Rhino.UI;

namespace Commands.Commands.TestCommands
{
    [CommandStyle(Style.Hidden)]
    public class TestLayout : Command
    {
        public override string EnglishName => "TestLayout";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var view = new NewLayoutDialog(false);
            var viewModel = new NewLayoutViewModel(doc.Views.GetPageViews().Length);
            view.DataContext = viewModel;
            view.ShowModal(RhinoEtoApp.MainWindow);
            
            return Result.Success;
        }
    }
}
