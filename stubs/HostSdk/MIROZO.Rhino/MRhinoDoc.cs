// Stand-in for the host SDK's legacy wrapper of a document: it holds the current SDK's document.
namespace MIROZO.Rhino
{
  public class MRhinoDoc
  {
    internal readonly global::Rhino.RhinoDoc m_doc;

    internal MRhinoDoc(global::Rhino.RhinoDoc doc) { m_doc = doc; }
  }
}
