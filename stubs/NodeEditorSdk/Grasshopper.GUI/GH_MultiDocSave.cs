// Stand-in for the node editor's "save modified documents" dialog: it lists the documents and draws nothing;
// it saves nothing unless its code did.
using System.Collections.Generic;
using Grasshopper.Kernel;

namespace Grasshopper.GUI
{
  public class GH_MultiDocSave
  {
    readonly List<GH_Document> m_documents = new List<GH_Document>();

    public void AddDocument(GH_Document document) => m_documents.Add(document);

    public IList<GH_Document> Documents => m_documents.AsReadOnly();

    public void ShowModal() { }
  }
}
