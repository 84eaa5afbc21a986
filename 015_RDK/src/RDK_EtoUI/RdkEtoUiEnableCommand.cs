/*
 * Hidden command that asks Yes or No and stores the answer as a persistent bool in the plug-in
 * settings, with the command name as the key.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Runtime;
using Rhino.Input;

namespace RDK_EtoUI
{   
   [CommandStyle(Style.Hidden)]
   public class RdkEtoUiEnableCommand : Command
   {
      internal static RdkEtoUiEnableCommand Instance { get; private set; }

      public RdkEtoUiEnableCommand()
      {
         Instance = this;
      }
      

      ///<returns>The command name as it appears on the Rhino command line.</returns>
      public override string EnglishName => "TestRdkShowEtoUiPropertiesPages";

      internal bool Use
      {
         // Defaults to false when no value has been saved yet.
         get { return Settings.GetBool(EnglishName, false); }
         set { Settings.SetBool(EnglishName, value); }
      }

      protected override Result RunCommand(RhinoDoc doc, RunMode mode)
      {
         bool bEnable = Use;
         // The prompt starts at the current stored value, so pressing Enter keeps it.
         var result = RhinoGet.GetBool("Show the RDK Eto pages in object properties", true, "No", "Yes", ref bEnable);
         if (result != Result.Success)
            return result;

         // Returns Nothing when the answer matches what is stored, so the settings are left
         // untouched.
         if (bEnable == Use)
            return Result.Nothing;

         Use = bEnable;
         return Result.Success;
      }
   }

}
