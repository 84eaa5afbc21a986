// Stand-in for the node editor's global instances: the component server, the editor window, its canvas, the
// open documents and the settings.
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;

namespace Grasshopper
{
  public static class Instances
  {
    public static GH_ComponentServer ComponentServer { get; } = new GH_ComponentServer();

    public static GH_DocumentServer DocumentServer { get; } = new GH_DocumentServer();

    /// <summary>The editor's bake icon; its icons are not here: blank.</summary>
    public static System.Drawing.Bitmap BakeIcon24 => new System.Drawing.Bitmap(24, 24);

    public static GH_SettingsServer Settings { get; } = new GH_SettingsServer();

    /// <summary>The editor window; null until the editor is loaded.</summary>
    public static GH_DocumentEditor DocumentEditor { get; internal set; }

    /// <summary>The editor window as an Eto parent for dialogs; the stand-in's editor is no Eto window, so none.</summary>
    public static Eto.Forms.Window EtoDocumentEditor => null;

    /// <summary>The canvas of the editor window; null until the editor is loaded.</summary>
    public static GH_Canvas ActiveCanvas { get; internal set; }

    /// <summary>The host's active document.</summary>
    public static Rhino.RhinoDoc ActiveRhinoDoc => Rhino.RhinoDoc.ActiveDoc;

    public static GH_CursorServer CursorServer { get; } = new GH_CursorServer();

    public static void InvalidateCanvas() { }

    public static bool AutoShowBanner { get; set; } = true;

    public static bool AutoHideBanner { get; set; } = true;

    /// <summary>Whether the libraries are to be loaded one at a time, each on the user's say.</summary>
    public static bool LoadOneByOne { get; set; }

    /// <summary>Whether the editor's library is loaded (GH_PluginUtil.LoadGrasshopper).</summary>
    internal static bool IsLoaded { get; set; }

    /// <summary>Makes the editor window and its canvas (with a new empty document) if there is none yet.</summary>
    internal static GH_DocumentEditor LoadEditor()
    {
      if (DocumentEditor != null)
        return DocumentEditor;
      IsLoaded = true;
      DocumentEditor = new GH_DocumentEditor();
      ActiveCanvas = new GH_Canvas();
      var document = new GH_Document();
      DocumentServer.AddDocument(document);
      ActiveCanvas.Document = document;
      return DocumentEditor;
    }

    /// <summary>Closes the editor window and drops its canvas and documents.</summary>
    internal static void UnloadEditor()
    {
      DocumentEditor?.CloseForReal();
      DocumentEditor = null;
      ActiveCanvas = null;
      foreach (var document in DocumentServer.AllDocuments)
        DocumentServer.RemoveDocument(document);
    }
  }
}
