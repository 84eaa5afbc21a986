// Stand-in for the host SDK's Eto window extensions: window positions kept for the session, the document a modeless
// window was shown for.
using System.Collections.Generic;
using Eto.Drawing;
using Eto.Forms;

namespace Rhino.UI
{
  public static class EtoExtensions
  {
    static readonly Dictionary<string, Point> g_positions = new Dictionary<string, Point>();

    public static void SavePosition(this Window window) => g_positions[window.GetType().FullName] = window.Location;

    /// <summary>The position kept under that name (the window's type name when none).</summary>
    public static void SavePosition(this Window window, string name) => g_positions[name ?? window.GetType().FullName] = window.Location;

    /// <summary>The host runs in English, so localizing changes nothing; the saved position comes back.</summary>
    public static void LocalizeAndRestore(this Window window) => window.RestorePosition();

    /// <summary>Shows the dialog over the host's window and answers the result its code set.</summary>
    public static T ShowSemiModal<T>(this Dialog<T> dialog, RhinoDoc doc, Window parent) => dialog.ShowModal(parent);

    public static Display.Color4f ToColor4f(this Eto.Drawing.Color color) => new Display.Color4f(color.R, color.G, color.B, color.A);

    public static Eto.Drawing.Color ToEto(this Display.Color4f color) => new Eto.Drawing.Color(color.R, color.G, color.B, color.A);

    public static Eto.Drawing.Color ToEto(this System.Drawing.Color color) => Eto.Drawing.Color.FromArgb(color.R, color.G, color.B, color.A);

    /// <summary>The same font as an Eto font.</summary>
    public static Eto.Drawing.Font ToEto(this System.Drawing.Font font) => font == null ? null : new Eto.Drawing.Font(font.Name, font.SizeInPoints);

    /// <summary>The host's style for a window: the headless platform draws nothing, so there is nothing to set.</summary>
    public static void UseRhinoStyle(this Control control) { }

    /// <summary>The same colour as a System.Drawing colour.</summary>
    public static System.Drawing.Color ToSystemDrawing(this Color color) => System.Drawing.Color.FromArgb(color.Ab, color.Rb, color.Gb, color.Bb);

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

    /// <summary>The same icon as an Eto icon (of its one image).</summary>
    public static Eto.Drawing.Icon ToEto(this System.Drawing.Icon icon)
    {
      if (icon == null)
        return null;
      using (var bitmap = icon.ToBitmap())
        return new Eto.Drawing.Icon(1, bitmap.ToEto());
    }

    /// <summary>A dialog's pick button: the dialog would step aside while the user picks; the picks are typed here, so the handler just runs.</summary>
    public static void PushPickButton(this Control control, System.EventHandler<System.EventArgs> handler) => handler(control, System.EventArgs.Empty);

    /// <summary>The document each window was shown for, and the windows shown for a document that are still open.</summary>
    static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Window, RhinoDoc> g_documents = new System.Runtime.CompilerServices.ConditionalWeakTable<Window, RhinoDoc>();
    static readonly List<Window> g_open = new List<Window>();

    /// <summary>Shows the modeless form over the document's window; it is the document's window until it closes.</summary>
    public static void Show(this Form form, RhinoDoc doc)
    {
      g_documents.Remove(form);
      g_documents.Add(form, doc);
      if (!g_open.Contains(form))
      {
        g_open.Add(form);
        form.Closed += (sender, e) => g_open.Remove(form);
      }
      form.Show();
    }

    /// <summary>The open windows of that kind shown for the document.</summary>
    public static IEnumerable<T> WindowsFromDocument<T>(this RhinoDoc doc) where T : Window =>
      System.Linq.Enumerable.ToList(System.Linq.Enumerable.OfType<T>(System.Linq.Enumerable.Where(g_open, w => GetRhinoDoc(w) == doc)));

    /// <summary>The document the window was shown for; null when none.</summary>
    public static RhinoDoc GetRhinoDoc(this Window window) => window != null && g_documents.TryGetValue(window, out var doc) ? doc : null;

    /// <summary>The position saved under that name (the window's type name when none) comes back.</summary>
    public static void RestorePosition(this Window window, string name)
    {
      if (g_positions.TryGetValue(name ?? window.GetType().FullName, out var location))
        window.Location = location;
    }

    public static void RestorePosition(this Window window)
    {
      if (g_positions.TryGetValue(window.GetType().FullName, out var location))
        window.Location = location;
    }
  }
}
