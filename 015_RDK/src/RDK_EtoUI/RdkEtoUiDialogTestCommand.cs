/*
 * Hidden command that shows a small modal test dialog over the Rhino main window. The dialog has a
 * Test button that writes a debug line and a Close button.
 */
using Rhino;
using Rhino.Commands;
using Rhino.UI;
using Eto.Forms;
using Rhino.UI.Controls;
using Eto.Drawing;

namespace RDK_EtoUI
{
   using Command = Rhino.Commands.Command;
   [CommandStyle(Style.Hidden)]
   public class RdkEtoUiDialogTestCommand : Command
   {
      /// <summary>
      /// Set by the constructor, so it refers to the most recently created instance.
      /// </summary>
      internal static RdkEtoUiDialogTestCommand Instance { get; private set; }

      public RdkEtoUiDialogTestCommand()
      {
         Instance = this;
      }
      ///<returns>The command name as it appears on the Rhino command line.</returns>
      public override string EnglishName => "TestEtoDialog";

      protected override Result RunCommand(RhinoDoc doc, RunMode mode)
      {
         var dlg = new TestDlg();
         // Blocks until the dialog closes. The command reports Success whatever the dialog
         // returns.
         dlg.ShowModal(RhinoEtoApp.MainWindow);
         return Result.Success;
      }

      public class TestDlg : Dialog<bool>
      {
         public TestDlg()
         {
            Resizable = false;
            // Close() with no argument hands back this Result, so the dialog always ends with
            // false.
            Result = false;
            Title = "Test";
            var closeButton = new Button { Text = "Close" };
            closeButton.Click += (sender, e) => Close();
            var testButton = new Button { Text = "Test" };
            testButton.Click += (sender, e) => System.Diagnostics.Debug.WriteLine("Test button was pressed.");
            var layout = new TableLayout
            {
               Padding = 1,
               Spacing = RhinoLayout.Spacing(RhinoLayout.SpacingType.Editor),
               Rows = { new TableRow(testButton, closeButton) }
            };
            Content = layout;
         }
      }

   }

}
