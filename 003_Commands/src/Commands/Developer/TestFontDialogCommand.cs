/*
 * Opens an Eto font dialog and echoes the family, typeface and size to the command line each time
 * the chosen font changes.
 */
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Command = Rhino.Commands.Command;

namespace Commands.Commands.Developer
{
  [CommandStyle(Style.TestCommand)]
  public class TestFontDialogCommand : Command
  {
    /// <summary>
    /// Static, so the dialog from the latest run stays referenced between runs. Each run replaces
    /// it.
    /// </summary>
    static FontDialog fd;

    public override string EnglishName => "TestFontDialogAc";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      fd = new FontDialog();
      fd.FontChanged += (s, e) =>
      {
        RhinoApp.WriteLine($"fam:{fd.Font.FamilyName}, face:{fd.Font.Typeface.Name}, sz:{fd.Font.Size}");
      };

      // On macOS only the FontChanged handler reports choices. Elsewhere, the result and final
      // font are also printed after the dialog closes, with ok true for Ok or Yes.
      if (Rhino.Runtime.HostUtils.RunningOnOSX)
      {
        fd.ShowDialog(null);
      }
      else
      {
        var dr = fd.ShowDialog(null);
        RhinoApp.WriteLine($"ok:{dr == DialogResult.Ok || dr == DialogResult.Yes}, fam:{fd.Font.FamilyName}, fac:{fd.Font.Typeface.Name}, sz:{fd.Font.Size}");
      }
      return Result.Success;
    }
  }
}
