/*
 * Hidden command that asks whether to turn drag-and-drop data printing on or off. It stores the
 * answer in persistent settings and copies it into the static g_Print_Drag_Drop flag that other
 * code reads.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Runtime;
using Rhino.Input;

namespace RDK_EtoUI
{
   [CommandStyle(Style.Hidden)]
   public class RdkEtoUiEnableDragDropPrintOut : Command
   {
      /// <summary>
      /// Starts as false in each session and takes the saved setting only once this command has
      /// run.
      /// </summary>
      internal static bool g_Print_Drag_Drop { get; private set; }
      internal static RdkEtoUiEnableDragDropPrintOut Instance { get; private set; }

      public RdkEtoUiEnableDragDropPrintOut()
      {
         Instance = this;
      }


      ///<returns>The command name as it appears on the Rhino command line.</returns>
      public override string EnglishName => "TestRdkPrintDragDropData";

      internal bool Use
      {
         get { return Settings.GetBool(EnglishName, false); }
         set { Settings.SetBool(EnglishName, value); }
      }

      protected override Result RunCommand(RhinoDoc doc, RunMode mode)
      {
         bool bPrint = Use;
         var result = RhinoGet.GetBool("Turn on/off rdk drag and drop print data", true, "No", "Yes", ref bPrint);
         if (result != Result.Success)
            return result;

         if (bPrint == Use)
         {
            // Copies the value to the flag even when the setting does not change, so the flag
            // matches the saved value after any successful run.
            g_Print_Drag_Drop = bPrint;
            return Result.Nothing;
         }

         Use = bPrint;
         g_Print_Drag_Drop = bPrint;
         return Result.Success;
      }
   }

}
