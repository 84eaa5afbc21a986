/*
 * Resets the toolbars to their defaults only after the user confirms through
 * RhinoXmlUiRuiManager's prompt. Declining returns Cancel and leaves the toolbars untouched, while
 * confirming calls ToolbarReset.
 */
#pragma warning disable 1591

using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;


using RhinoWindows.Controls;

using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input.Custom;
using Rhino.PlugIns;
using Rhino.UI;

namespace Toolbars.Commands
{
  [System.Runtime.InteropServices.Guid("9619B01B-41fd-4e68-800a-3ec7ae8ef368")]
  public class CommandToolbarReset : Command
  {
    public override string EnglishName
    {
      get { return LOC.COMMANDNAME("ToolbarReset"); }
    }

    protected override Rhino.Commands.Result RunCommand(RhinoDoc doc, Rhino.Commands.RunMode mode)
    {
      // Prompt the user if they want to reset to default tool bars.
      if (!RhinoXmlUiRuiManager.OkToResetToolbarsMessage(null))
        return Rhino.Commands.Result.Cancel;
      // Success is returned without checking any outcome of the reset.
      RhinoXmlUiRuiManager.ToolbarReset();
      return Rhino.Commands.Result.Success;
    }
  }
}
