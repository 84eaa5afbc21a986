using System;
using System.Drawing;
using Rhino.PlugIns;

namespace Commands
{
  /// <summary>
  /// The command set's plug-in: the host creates it once and finds its commands. Written from its callers
  /// (no file of the part declared it). The part ships no image resources, so the images and icons it hands
  /// out by name are blank placeholders.
  /// </summary>
  [System.Runtime.InteropServices.Guid("B45A29B1-4343-4035-989E-044E8580D9CF")]
  public class CommandsPlugIn : PlugIn
  {
    public CommandsPlugIn()
    {
      Instance = this;
    }

    public static CommandsPlugIn Instance { get; private set; }

    /// <summary>The linetype import dialog's grid, while that dialog is open.</summary>
    internal static Eto.Forms.GridView LtGrid { get; set; }

    /// <summary>Set once a package install or removal needs the application to restart.</summary>
    internal static bool PackageManagerApplicationRestartRequired { get; set; }

    /// <summary>The page image of that name (e.g. "licenses.png"): blank, as the part has no resources.</summary>
    internal static Image GetImage(string name) => new Bitmap(16, 16);

    /// <summary>The icon of that name (e.g. "ico_gear_hot.ico"): blank, as the part has no resources.</summary>
    internal static Icon GetIcon(string name)
    {
      using (var bitmap = new Bitmap(16, 16))
        return Icon.FromHandle(bitmap.GetHicon());
    }
  }
}
