/*
 * Hidden command that flips the plug-in's static g_bSnapshotsIcon flag on each run and prints the
 * new state to the command line. The toggle is not written to settings, so it lasts only for the
 * session.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Runtime;
using Rhino.Input;

namespace RDK_EtoUI
{
   [CommandStyle(Style.Hidden)]
   public class RdkEtoUiEnableSnapshotsIconCommand : Command
   {
      internal static RdkEtoUiEnableSnapshotsIconCommand Instance { get; private set; }

      public RdkEtoUiEnableSnapshotsIconCommand()
      {
         Instance = this;
      }

      public override string EnglishName => "TestSnapshotsShowIcon";

      internal bool Use
      {
         get { return Settings.GetBool(EnglishName, false); }
         private set { Settings.SetBool(EnglishName, value); }
      }

      protected override Result RunCommand(RhinoDoc doc, RunMode mode)
      {
         // Each run inverts the flag: a run while it is on turns it off and prints "Off". The next
         // run turns it back on.
         if (RDK_EtoUIPlugIn.g_bSnapshotsIcon)
         {
            RhinoApp.WriteLine("[TestSnapshotsShowIcon] Off");
            RDK_EtoUIPlugIn.g_bSnapshotsIcon = false;
         }
         else
         {
            RhinoApp.WriteLine("[TestSnapshotsShowIcon] On");
            RDK_EtoUIPlugIn.g_bSnapshotsIcon = true;
         }

         return Result.Success;
      }
   }
}
