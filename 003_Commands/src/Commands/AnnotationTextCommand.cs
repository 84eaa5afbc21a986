/*
 * Hidden command that creates an empty text entity on the world XY plane with the current
 * dimension style, shows it in a modal dialog and adds it to the document only when the dialog
 * succeeds with non-blank text.
 */
using Eto.Forms;

using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.UI;

using AnnotationsUI;
using Command = Rhino.Commands.Command;

namespace Commands.Commands
{
    [CommandStyle(Style.Hidden)]
    public class AnnotationTextCommand : Command
    {
        public override string EnglishName => "TestAnnotationText";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var style = doc.DimStyles.Current;
            var textEntity = TextEntity.Create(string.Empty, Plane.WorldXY, style, false, 0d, 0d);
            var dlg = new AnnotationTextCommandDialog(textEntity); // Show modal dialog. Modal dialogs need to be instantiated on the UI thread
            var rc = dlg.ShowModal(RhinoEtoApp.MainWindow);
            // Empty or whitespace-only text is not added, but the dialog's result is still
            // returned.
            if (rc == Result.Success && !string.IsNullOrWhiteSpace(textEntity.PlainText))
            {

                // Add text entity to document
                doc.Objects.Add(textEntity);
                doc.Views.Redraw();
            }
            return rc;
        }
    }
}
