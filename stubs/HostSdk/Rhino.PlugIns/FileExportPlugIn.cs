// Stand-in for the host SDK's file export plug-in base.
using System;
using Rhino.FileIO;

namespace Rhino.PlugIns
{
  public abstract class FileExportPlugIn : PlugIn
  {
    protected abstract FileTypeList AddFileTypes(FileWriteOptions options);

    protected abstract WriteFileResult WriteFile(string filename, int index, RhinoDoc doc, FileWriteOptions options);

    protected virtual void DisplayOptionsDialog(IntPtr parent, string description, string extension) { }

    internal FileTypeList FileTypes(FileWriteOptions options) => AddFileTypes(options);

    internal WriteFileResult Write(string filename, int index, RhinoDoc doc, FileWriteOptions options)
    {
      Writing = options;
      try { return WriteFile(filename, index, doc, options); }
      finally { Writing = null; }
    }

    /// <summary>The options of the export now running, for the dialogs it opens; null between exports.</summary>
    internal static FileWriteOptions Writing;

    internal void OptionsDialog(string description, string extension) => DisplayOptionsDialog(IntPtr.Zero, description, extension);
  }
}
