/*
 * Command that asks for a toolbar name and shows that toolbar, printing a message when it cannot
 * be found.
 */
using System;
using System.Text;
using Rhino.Commands;
using Rhino.Input;
using Rhino.UI;
using System.Windows.Forms;
using Rhino.UI.Controls;

namespace Toolbars.Commands
{
  public class ShowToolbarCommand : Rhino.Commands.Command
  {
    public override string EnglishName
    {
      get { return LOC.COMMANDNAME("ShowToolbar"); }
    }

    protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
    {
      string sName = "";

      Result rc = RhinoGet.GetString(
        Localization.LocalizeString("Name of toolbar to show",117), true, ref sName);
      if (Result.Success != rc)
        return rc;

      // A blank name returns Nothing without any message.
      if (string.IsNullOrWhiteSpace(sName))
        return Result.Nothing;

      // A toolbar that cannot be shown is reported by name and ends with Nothing rather than
      // Failure.
      if (!RhinoXmlUiRuiManager.ShowToolBar(false, Guid.Empty, sName, true))
      {
        Rhino.RhinoApp.WriteLine(string.Format(Localization.LocalizeString("Unable to locate toolbar {0}", 118), sName));
        return Result.Nothing;
      }

      return Result.Success;
    }
  }
}
