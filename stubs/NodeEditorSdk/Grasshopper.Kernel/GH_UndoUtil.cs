// Stand-in for the node editor's undo helper of a document: it names the undo records made (the stand-in keeps no
// undo states).
namespace Grasshopper.Kernel
{
  public class GH_UndoUtil
  {
    readonly GH_Document m_document;

    internal GH_UndoUtil(GH_Document document) { m_document = document; }

    public void RecordGenericObjectEvent(string name, IGH_DocumentObject obj) => m_document.UndoRecords.Add(name);
  }
}
