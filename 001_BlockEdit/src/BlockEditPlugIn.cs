using System.Collections.Generic;
using Rhino;
using Rhino.FileIO;
using Rhino.PlugIns;

namespace BlockEdit
{
  /// <summary>
  /// Carries in-place block editing: its setting, its tree icons, and the running edit saved with the document.
  /// </summary>
  public class BlockEditPlugIn : PlugIn
  {
    const string PromptToShellExecuteKey = "PromptToShellExecute";
    static readonly Dictionary<string, Eto.Drawing.Image> g_images = new Dictionary<string, Eto.Drawing.Image>();

    public BlockEditPlugIn()
    {
      Instance = this;
    }

    public static BlockEditPlugIn Instance { get; private set; }

    /// <summary>Whether to ask before a linked block's file is opened for editing.</summary>
    public static bool PromptToPromptToShellExecute
    {
      get { return Instance == null || Instance.Settings.GetBool(PromptToShellExecuteKey, true); }
      set { Instance?.Settings.SetBool(PromptToShellExecuteKey, value); }
    }

    /// <summary>A tree icon by resource name: a blank 16x16 placeholder, made once per name.</summary>
    public static Eto.Drawing.Image GetImage(string resourceName)
    {
      Eto.Drawing.Image image;
      if (!g_images.TryGetValue(resourceName, out image))
        g_images[resourceName] = image = new Eto.Drawing.Bitmap(16, 16, Eto.Drawing.PixelFormat.Format32bppRgba);
      return image;
    }

    /// <summary>Only a running edit is saved with the document.</summary>
    protected override bool ShouldCallWriteDocument(FileWriteOptions options)
    {
      var doc = RhinoDoc.ActiveDoc;
      var editor = Editor.TryGet(doc);
      return editor != null && editor.InPlaceEditIsRunning;
    }

    protected override void WriteDocument(RhinoDoc doc, BinaryArchiveWriter archive, FileWriteOptions options)
    {
      EditItemCollection.Get(doc.RuntimeSerialNumber).WriteDocument(doc, archive, options);
    }

    protected override void ReadDocument(RhinoDoc doc, BinaryArchiveReader archive, FileReadOptions options)
    {
      EditItemCollection.Get(doc.RuntimeSerialNumber).ReadDocument(doc, archive, options);
    }
  }
}
