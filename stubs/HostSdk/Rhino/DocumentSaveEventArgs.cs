// Stand-in for the host SDK's save-document event data.
namespace Rhino
{
  public class DocumentSaveEventArgs : DocumentEventArgs
  {
    internal DocumentSaveEventArgs(RhinoDoc doc, string fileName) : base(doc) { FileName = fileName; }

    public string FileName { get; }
  }
}
