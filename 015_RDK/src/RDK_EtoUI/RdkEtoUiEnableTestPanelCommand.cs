/*
 * Hidden command that opens the panel registered under a fixed GUID if that panel is not already
 * visible.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.UI;

using RDK.Panels;

namespace RDK_EtoUI
{

   [CommandStyle(Style.Hidden)]
   public class RdkEtoUiEnableTestPanelCommand : Command
   {
      internal static RdkEtoUiEnableTestPanelCommand Instance { get; private set; }

      public RdkEtoUiEnableTestPanelCommand()
      {
         Instance = this;
      }

      public override string EnglishName => "TestRdkShowEtoUiTestPanel";

      internal bool Use
      {
         get { return Settings.GetBool(EnglishName, false); }
         private set { Settings.SetBool(EnglishName, value); }
      }

      protected override Result RunCommand(RhinoDoc doc, RunMode mode)
      {
         // This id has to match the id that the panel was registered with, or the panel will not
         // be found.
         Guid PanelID = new Guid("FBAD1699-E886-48A8-98A7-DC41E8582C27");
         var visible = Panels.IsPanelVisible(PanelID,true);
         if(!visible)      
            Panels.OpenPanel(PanelID);         

         return Result.Success;
      }
   }

}
