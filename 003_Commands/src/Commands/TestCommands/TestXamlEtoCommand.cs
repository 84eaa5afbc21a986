/*
 * Adds a point the same way as the Eto example command, using the same view model and the same
 * interactive and scripted paths. The difference is that the dialog is built from XAML markup
 * loaded at construction. The point is added only if the dialog closes with Success or the
 * scripted pick succeeds.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.UI;
using Eto.Drawing;
using Eto.Forms;
using Eto.Serialization.Xaml;
using Command = Rhino.Commands.Command;

namespace Commands.Commands.TestCommands
{
    [CommandStyle(Style.Hidden)]
    public class TestXamlEtoCommand : Command
    {
        public override string EnglishName => "TestXamlEto";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
           var viewModel = new ExampleEtoViewModel();

           Result rc;
           if (mode == RunMode.Interactive)
           {
              var dlg = new TestXamlEto() {DataContext = viewModel};

              rc = dlg.ShowSemiModal(doc, RhinoEtoApp.MainWindow);
           }

           else
           {
              rc = RhinoGet.GetPoint("Pick a point", false, out Point3d point);
              if (rc == Result.Success)
              {
                 viewModel.Point = point;
              }
           }

           if (rc != Result.Success)
           {
              return rc;
           }

           if (System.Guid.Empty == doc.Objects.AddPoint(viewModel.Point))
           {
              return Result.Failure;
           }
           doc.Views.Redraw();
           return Result.Success;
        }
    }

    public class TestXamlEto : Dialog<Result>
    {
        public TestXamlEto()
        {
            // Builds the controls from markup for this class, and Result is set afterward so the
            // dialog starts out reporting Cancel.
            XamlReader.Load(this);

            Result = Result.Cancel;
        }

        /// <summary>
        /// No code here subscribes these handlers, but XamlReader can attach handlers that the
        /// markup names.
        /// </summary>
        protected void DefaultButton_Click(object sender, System.EventArgs e)
        {
            Close(Result.Success);
        }

        protected void AbortButton_Click(object sender, System.EventArgs e)
        {
            Close(Result.Cancel);
        }
    }
}
