// Stand-in for the node editor's document server: the editor documents open in this session.
using System.Collections.Generic;
using System.Linq;

namespace Grasshopper.Kernel
{
  public class GH_DocumentServer
  {
    readonly List<GH_Document> m_documents = new List<GH_Document>();

    public delegate void DocumentAddedEventHandler(GH_DocumentServer sender, GH_Document doc);

    public delegate void DocumentRemovedEventHandler(GH_DocumentServer sender, GH_Document doc);

    public event DocumentAddedEventHandler DocumentAdded;

    public event DocumentRemovedEventHandler DocumentRemoved;

    public int DocumentCount => m_documents.Count;

    public GH_Document get_Document(int index) => m_documents[index];

    public IEnumerable<GH_Document> AllDocuments => m_documents.ToList();

    public int AllDocumentCount => m_documents.Count;

    public void AddDocument(GH_Document document)
    {
      if (document != null && !m_documents.Contains(document))
      {
        m_documents.Add(document);
        DocumentAdded?.Invoke(this, document);
      }
    }

    public void RemoveDocument(GH_Document document)
    {
      if (m_documents.Remove(document))
        DocumentRemoved?.Invoke(this, document);
      if (Instances.ActiveCanvas?.Document == document)
        Instances.ActiveCanvas.Document = null;
    }

    /// <summary>Puts the editor document of the host document with this serial number on the canvas.</summary>
    public void SetActiveDocument(uint rhinoDocumentSerialNumber)
    {
      var document = m_documents.FirstOrDefault(d => d.RhinoDocument?.RuntimeSerialNumber == rhinoDocumentSerialNumber);
      if (document != null && Instances.ActiveCanvas != null)
        Instances.ActiveCanvas.Document = document;
    }
  }
}
