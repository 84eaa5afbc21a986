/*
 * Lets the user choose an RUI file collection and opens a macro editor on that file's macros,
 * owned by Rhino's main window. Returns Cancel when the chooser is not confirmed, Nothing when it
 * is confirmed without a file, and otherwise Success only if the editor closes with OK.
 */
using System;
using Rhino;
using Rhino.Commands;
using RhinoWindows;

namespace Toolbars.Commands
{
    [CommandStyle(Style.Hidden)]
    public class CommandMacroLibrary : Command
    {
        public override string EnglishName { get { return "MacroLibrary"; } }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            RuiFile file;
            System.Windows.Forms.DialogResult dialog_result = RuiFileCollectionChooseOpenForm.ChooseOpenCollection(null, string.Empty, false, out file);
            if(System.Windows.Forms.DialogResult.OK != dialog_result)
            {
                return Result.Cancel;
            }
            if(null == file)
            {
                return Result.Nothing;
            }

            MacroEditor editor = new MacroEditor(file.Macros, Guid.Empty, Guid.Empty, string.Empty);
            Result rc = (editor.ShowDialog(RhinoWinApp.MainWindow) == System.Windows.Forms.DialogResult.OK) ? Result.Success : Result.Cancel;
            // A form shown with ShowDialog is not disposed when it closes, so it is disposed here.
            editor.Dispose();

            return rc;
        }
    }
}
