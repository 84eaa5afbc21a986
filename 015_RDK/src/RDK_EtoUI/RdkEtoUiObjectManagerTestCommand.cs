/*
 * Hidden command class holding two test helpers: a recursive printer for object-manager node trees
 * and a small dialog that writes a fixed string to the clipboard. RunCommand itself returns
 * Success without calling either helper.
 */
using Rhino;
using Rhino.Commands;
using Rhino.UI;
using Eto.Forms;
using Rhino.UI.Controls;
using Eto.Drawing;
using Rhino.ObjectManager;

namespace RDK_EtoUI
{
   using Command = Rhino.Commands.Command;
   [CommandStyle(Style.Hidden)]
   public class RdkEtoUiObjectManagerTestCommand : Command
   {
      internal static RdkEtoUiObjectManagerTestCommand Instance { get; private set; }

      public RdkEtoUiObjectManagerTestCommand()
      {
         Instance = this;
      }
      ///<returns>The command name as it appears on the Rhino command line.</returns>
      public override string EnglishName => "TestRdkEtoUiObjectManager";

      /// <summary>
      /// Depth-first walk that prints each child and then its own children. A null node or a null
      /// Children list ends that branch quietly.
      /// </summary>
      private void PrintChildren(ObjectManagerNode node, int iIndent)
      {
         if (node == null)
            return;
         var rdk_children = node.Children;
         if (rdk_children == null)
            return;

         foreach (var child in rdk_children)
         {
            string sIndent = "";
            // Indent is two spaces per level. For example, iIndent 2 gives four spaces, and the
            // grandchildren of that node are printed with six.
            for (int i = 0; i < iIndent; i++)
               sIndent += "  ";

            string name = child.EnglishName;
            // Nodes with a null or empty name are printed as "unnamed", so every node still
            // produces a line.
            if (string.IsNullOrEmpty(name))
               name = "unnamed";

            RhinoApp.WriteLine("{0}Node: {1}", sIndent, name);
            PrintChildren(child, iIndent+1); 
         }
      }

      protected override Result RunCommand(RhinoDoc doc, RunMode mode)
      {
         return Result.Success;
      }
      public class ClipboardTestDlg : Dialog<bool>
      {
         public ClipboardTestDlg()
         {
            Resizable = false;
            Result = false;
            Title = "Clipboard Test";
            var closeButton = new Button { Text = "Close" };
            closeButton.Click += (sender, e) => Close();
            var testButton = new Button { Text = "Copy To Clipboard" };
            testButton.Click += (sender, e) =>
            {

               // The using block disposes the clipboard object right after the text is set.
               using (var clip = new Clipboard())
               {
                  clip.Text = "Clipboard Test";
               }

            };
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
