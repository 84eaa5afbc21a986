// Stand-in for the host SDK's Eto window extensions: window positions kept for the session.
using System.Collections.Generic;
using Eto.Drawing;
using Eto.Forms;

namespace Rhino.UI
{
  public static class EtoExtensions
  {
    static readonly Dictionary<string, Point> g_positions = new Dictionary<string, Point>();

    public static void SavePosition(this Window window) => g_positions[window.GetType().FullName] = window.Location;

    /// <summary>The host runs in English, so localizing changes nothing; the saved position comes back.</summary>
    public static void LocalizeAndRestore(this Window window) => window.RestorePosition();

    /// <summary>Shows the dialog over the host's window and answers the result its code set.</summary>
    public static T ShowSemiModal<T>(this Dialog<T> dialog, RhinoDoc doc, Window parent) => dialog.ShowModal(parent);

    /// <summary>The same font as an Eto font.</summary>
    public static Eto.Drawing.Font ToEto(this System.Drawing.Font font) => font == null ? null : new Eto.Drawing.Font(font.Name, font.SizeInPoints);

    /// <summary>The same image as an Eto bitmap (handed over as PNG).</summary>
    public static Eto.Drawing.Bitmap ToEto(this System.Drawing.Bitmap bitmap)
    {
      if (bitmap == null)
        return null;
      using (var stream = new System.IO.MemoryStream())
      {
        bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
        stream.Position = 0;
        return new Eto.Drawing.Bitmap(stream);
      }
    }

    /// <summary>A dialog's pick button: the dialog would step aside while the user picks; the picks are typed here, so the handler just runs.</summary>
    public static void PushPickButton(this Control control, System.EventHandler<System.EventArgs> handler) => handler(control, System.EventArgs.Empty);

    public static void RestorePosition(this Window window)
    {
      if (g_positions.TryGetValue(window.GetType().FullName, out var location))
        window.Location = location;
    }
  }
}
