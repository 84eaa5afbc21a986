/*
 * Transparent command that asks for a toolbar name and pops that toolbar up at the mouse cursor
 * position.
 */
using Rhino.Commands;
using Rhino.UI;
using System.Drawing;
using System.Windows.Forms;
using Rhino.Input;
using Rhino.UI.Controls;

namespace Toolbars.Commands
{
  [CommandStyle(Style.Transparent)]
  public class PopupToolbarCommand : Rhino.Commands.Command
  {
    public override string EnglishName
    {
      get { return LOC.COMMANDNAME("PopupToolbar"); }
    }

    protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
    {
      string sName = "";

      Result rc = RhinoGet.GetString(Localization.LocalizeString("Name of toolbar to open", 107), true, ref sName);
      if (Result.Success != rc)
        return rc;

      // A blank name ends the command with Nothing and opens no toolbar.
      if (string.IsNullOrWhiteSpace(sName))
        return Result.Nothing;

      // The cursor is read before any focus change so the toolbar opens where the mouse was.
      Point point = Cursor.Position;

      // Focus is flagged only when run during another command's point or object pick.
      if(RhinoGet.InGetPoint(doc) || Rhino.Input.RhinoGet.InGetObject(doc))
      {
        UnsafeNativeMethods.RHC_RhSetToolbarHasFocusInGet();
      }

      RhinoXmlUiRuiManager.PopUpToolBar(point, sName);
      return Result.Success;
    }
  }
}
