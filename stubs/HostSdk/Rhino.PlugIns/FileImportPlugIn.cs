// Stand-in for the host SDK's file import plug-in base.
using System;
using Rhino.FileIO;

namespace Rhino.PlugIns
{
  public abstract class FileImportPlugIn : PlugIn
  {
    protected abstract FileTypeList AddFileTypes(FileReadOptions options);

    protected abstract bool ReadFile(string filename, int index, RhinoDoc doc, FileReadOptions options);

    protected virtual void DisplayOptionsDialog(IntPtr parent, string description, string extension) { }

    internal FileTypeList FileTypes(FileReadOptions options) => AddFileTypes(options);

    internal bool Read(string filename, int index, RhinoDoc doc, FileReadOptions options) => ReadFile(filename, index, doc, options);

    internal void OptionsDialog(string description, string extension) => DisplayOptionsDialog(IntPtr.Zero, description, extension);
  }
}
