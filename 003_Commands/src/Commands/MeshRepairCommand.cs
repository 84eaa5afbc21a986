/*
 * Registers a mesh repair panel when the command is constructed and opens it when the command runs
 * interactively. In other run modes it instead offers a Visible option of Yes, No or Toggle and
 * opens or closes the panel depending on whether it is currently visible. Instance holds the most
 * recently constructed command.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using Commands.UI.MeshRepair;

namespace Commands.Commands
{
  [System.Runtime.InteropServices.Guid("6a248ed0-95c3-4d59-899b-9d9969d00392")]
  public class MeshRepairCommand : Command
  {
    public static MeshRepairCommand Instance { get; private set; }

    public MeshRepairCommand()
    {
      Instance = this;
      Panels.RegisterPanel(PlugIn,
        typeof(MeshRepairPanel),
        Localization.LocalizeString("Mesh Repair", 709),
        Rhino.Resources.Assets.Rhino.SystemDrawing.Icons.TryGet(Rhino.Resources.ResourceIds.MeshRepairIco));
    }


    public override string EnglishName => LOC.COMMANDNAME("MeshRepair");

    Result RunCommandLine(bool bVisible)
    {
      const int iYes = 0;
      const int iNo = 1;
      const int iToggle = 2;
      var valueList = new System.Collections.Generic.List<LocalizeStringPair>(3)
      {
        Localization.LocalizeCommandOptionValue("Yes", 1213),
        Localization.LocalizeCommandOptionValue("No", 1214),
        Localization.LocalizeCommandOptionValue("Toggle", 1215)
      };

      // The list starts on the current state: Yes when the panel is visible, No otherwise.
      int listValue = bVisible ? iYes : iNo;

      var go = new GetOption();
      go.SetCommandPrompt(Localization.LocalizeString("Choose Mesh Repair option", 710));
      go.AddOptionList(Localization.LocalizeCommandOptionName("Visible", 1212), valueList, listValue);

      var result = go.Get();
      // Only an option pick acts; any other result returns Nothing and leaves the panel as it is.
      if (GetResult.Option == result)
      {
        var option = go.Option();
        if (null == option) return Result.Failure;
        listValue = option.CurrentListOptionIndex;
        // Open and close are called only when the state would change, and Toggle flips it; e.g. a
        // visible panel with Toggle picked is closed.
        if (listValue == iYes)
        {
          if (!bVisible)
          {
            Panels.OpenPanel(MeshRepairPanel.PanelId);
          }
        }
        else if (iNo == listValue)
        {
          if (bVisible)
          {
            Panels.ClosePanel(MeshRepairPanel.PanelId);
          }
        }
        else
        {
          if (bVisible)
          {
            Panels.ClosePanel(MeshRepairPanel.PanelId);
          }
          else
          {
            Panels.OpenPanel(MeshRepairPanel.PanelId);
          }
        }
      }
      else
      {
        return Result.Nothing;
      }

      return Result.Success;
    }
    
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var bVisible = Panels.IsPanelVisible(MeshRepairPanel.PanelId, true);
      // Interactive runs open the panel directly; every other mode goes through the option prompt.
      if (mode != RunMode.Interactive)
      {
        return RunCommandLine(bVisible);
      }

      Panels.OpenPanel(MeshRepairPanel.PanelId);
      return Result.Success;
    }
  }
}
