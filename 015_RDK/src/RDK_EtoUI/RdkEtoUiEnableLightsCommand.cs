/*
 * Hidden command that opens the RDK lights panel when it is not already visible, identifying the
 * panel by RdkLightsPanel.PanelId.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.UI;
using RDK.Panels;

namespace RDK_EtoUI
{
   [CommandStyle(Style.Hidden)]
   public class RdkEtoUiEnableLightsCommand : Command
   {
      internal static RdkEtoUiEnableLightsCommand Instance { get; private set; }

      public RdkEtoUiEnableLightsCommand()
      {
         Instance = this;
      }

      public override string EnglishName => "TestRdkShowEtoUiLights";

      internal bool Use
      {
         // Read from the plug-in settings under the command name. The setter is private, so only
         // this class can change the value.
         get { return Settings.GetBool(EnglishName, false); }
         private set { Settings.SetBool(EnglishName, value); }
      }

      protected override Result RunCommand(RhinoDoc doc, RunMode mode)
      {
         Guid PanelID = RdkLightsPanel.PanelId;
         var visible = Panels.IsPanelVisible(PanelID,true);
         if(!visible)      
            Panels.OpenPanel(PanelID);         

         // Reports Success whether or not a panel had to be opened.
         return Result.Success;
      }
   }
}
