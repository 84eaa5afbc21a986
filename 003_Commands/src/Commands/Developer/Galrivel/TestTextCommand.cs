/*
 * Hidden command, run as TestTextString, that lets the user pick an annotation and opens a modal
 * dialog with a panel built on a view model for that object. The view model receives the document
 * and the object reference. The dialog offers only a Close button.
 */
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using Rhino.UI.Forms;

namespace Commands.Commands.Developer.Galrivel
{
    [CommandStyle(Style.Hidden)]
    public class TestTextCommand : Command
    {
        public override string EnglishName => "TestTextString";

        protected override Result RunCommand(Rhino.RhinoDoc doc, RunMode mode)
        {
            GetObject go = new GetObject();
            go.SetCommandPrompt("Pick annotation");
            GetResult rc = go.Get();
            if (rc != GetResult.Object)
            {
                return Result.Failure;
            }

            ObjRef objref = go.Object(0);
            // Any pick that is not an annotation object ends the command with failure before any
            // UI is created.
            AnnotationObjectBase annobase = objref.Object() as AnnotationObjectBase;
            if (annobase == null)
            {
                return Result.Failure;
            }

            TestTextStringVM vm = new TestTextStringVM(doc, objref);
            TestTextStringPanel panel = new TestTextStringPanel(vm);
            CommandDialog dlg = new CommandDialog
            {
                Title = "Text String",
                Content = panel,
                MinimumSize = new Eto.Drawing.Size(400, 300),
                ShowHelpButton = false
            };
            dlg.DefaultButton.Text = "Close";
            dlg.AbortButton.Visible = false;
            return dlg.ShowModal(RhinoEtoApp.MainWindow);
        }
    }
}
