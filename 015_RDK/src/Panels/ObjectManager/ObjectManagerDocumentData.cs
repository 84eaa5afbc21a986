using Rhino;
using Rhino.DocObjects;
using Rhino.FileIO;
using System;
using System.Xml;

namespace RDK.Panels.ObjectManager
{
  /// <summary>
  /// Holds the object manager panel state for one document as XML, kept in the document's runtime
  /// data and written to or read from the saved file.
  /// </summary>
  class ObjectManagerDocumentData
  {
    readonly static Guid _doc_data_id = new Guid("68E9C802-DAB7-484B-A61F-AE7F96D32DE7");
    public XmlDocument XmlDocument { get; private set; } = new XmlDocument();
    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="doc">
    /// Document content is for. Required.
    /// </param>
    public ObjectManagerDocumentData(RhinoDoc doc)
    {
      // Only the runtime serial number is kept, so Document returns null once the document is
      // closed.
      DocumentId = doc.RuntimeSerialNumber;
      WriteXmlDocumentHeader();
    }
    /// <summary>
    /// Returns the document of the view content.
    /// </summary>
    public RhinoDoc Document
    {
      get
      {
        return RhinoDoc.FromRuntimeSerialNumber(DocumentId);
      }
    }
    /// <summary>
    /// The runtime serial number of the document.
    /// </summary>
    public uint DocumentId
    {
      get;
      set;
    }
    public string DocumentData
    {
      get
      {
        return XmlDocument.OuterXml;
      }
      set
      {
        if (!string.IsNullOrEmpty(value))
        {
          // Clears the header written by the constructor first, since LoadXml would otherwise meet
          // a second root element.
          XmlDocument.RemoveAll(); // needed to avoid parse error about more than 1 root element.
          WriteXmlDocumentHeader(); // write the standard header.
          XmlDocument.LoadXml(value);
        }
      }
    }
    private void WriteXmlDocumentHeader()
    {
      XmlDocument.RemoveAll();
      XmlDocument.CreateComment("Object Manager UI data");
      var header = XmlDocument.CreateElement("object-manger-document-data");
      header.SetAttribute("version", "1.0");
      header.AppendChild(XmlDocument.CreateElement("panels"));// "panels" contains a child node for each registered panel.
      XmlDocument.AppendChild(header);
    }
    public bool WriteData(RhinoDoc doc)
    {
      // Rebuilds an empty header and panels node so each save starts without state left from a
      // previous write or read.
      WriteXmlDocumentHeader(); // needed to avoid multiple root element error
      var parent_node = FindNode(XmlDocument, "panels");
      if (parent_node == null)
      {
        XmlDocument.RemoveAll();
        return false;
      }
      var panels = ObjectManagerPanel.Panels(doc);
      foreach (var panel in panels)
      {
        panel.Write(XmlDocument, parent_node);
      }
      // An empty panels node means no panel wrote anything, which is reported as nothing to save.
      if (!parent_node.HasChildNodes)
      {
        return false;
      }
      return true;
    }
    public bool ReadData(RhinoDoc doc)
    {
      // Expects DocumentData to have been loaded already; with no panels node the XML is cleared
      // and no panel is read.
      var parent_node = FindNode(XmlDocument, "panels");
      if (parent_node == null)
      {
        XmlDocument.RemoveAll();
        return false;
      }
      var panels = ObjectManagerPanel.Panels(doc);
      foreach (var panel in panels)
      {
        panel.Read(XmlDocument, parent_node);
      }
      return true;
    }
    public static bool HasData(RhinoDoc doc)
    {
      var data = GetDocumentData(doc, false);
      if (data != null)
      {
        if (string.IsNullOrEmpty(data.DocumentData))
        {
          return false;
        }
        return true;
      }
      // With no stored data yet, a throwaway instance probes whether the panels have anything to
      // write before runtime data is created for the document.
      data = new ObjectManagerDocumentData(doc);
      if (!data.WriteData(doc))
      {
        return false;
      }
      if (string.IsNullOrEmpty(data.DocumentData))
      {
        return false;
      }
      var actual = GetDocumentData(doc, true);
      actual.DocumentData = data.DocumentData;
      return true;
    }
    /// <summary>
    /// Writes the view content data to the Rhino document.
    /// </summary>
    /// <param name="doc">
    /// The doc to write to.
    /// </param>
    /// <param name="archive">
    /// The archive to write to.
    /// </param>
    /// <returns>
    /// Returns true if data was written otherwise false.
    /// </returns>
    public static bool Write(RhinoDoc doc, BinaryArchiveWriter archive)
    {
      // An empty string is always written, even with nothing to save, so Read can always read one
      // string back.
      var data = "";
      var doc_data = GetDocumentData(doc, false);
      if (doc_data != null)
      {
        if (doc_data.WriteData(doc))
        {
          if (!string.IsNullOrEmpty(doc_data.DocumentData))
          {
            data = doc_data.DocumentData;
          }
        }
      }
      archive.WriteUtf8String(data);
      return true;
    }
    /// <summary>
    /// Reads the view content data from the Rhino document.
    /// </summary>
    /// <param name="doc">
    /// The doc to read from.
    /// </param>
    /// <param name="archive">
    /// The archive to read from.
    /// </param>
    /// <returns>
    /// Returns true if data was read otherwise false.
    /// </returns>
    public static bool Read(RhinoDoc doc, BinaryArchiveReader archive)
    {
      var data = archive.ReadUtf8String();
      if (string.IsNullOrEmpty(data))
      {
        // Returning true with nothing read leaves the panels in their default state and still lets
        // the file load.
        return true; // by not reading anything the data will default to the standard states.
      }
      var doc_data = GetDocumentData(doc, true);
      if (doc_data == null)
      {
        return false;
      }
      doc_data.DocumentData = data;
      return doc_data.ReadData(doc);
    }
    public static ObjectManagerDocumentData GetDocumentData(RhinoDoc doc, bool create)
    {
      var data = doc.RuntimeData.TryGetValue<ObjectManagerDocumentData>(_doc_data_id);
      if (data == null)
      {
        if (create)
        {
          data = new ObjectManagerDocumentData(doc);
          doc.RuntimeData.Add(_doc_data_id, data);
        }
      }
      return data;
    }
    /// <summary>
    /// Depth-first search by element name that returns the first match at any depth, or null when
    /// the parent has no children.
    /// </summary>
    public static XmlNode FindNode(XmlNode parent_node, string name)
    {
      if(!parent_node.HasChildNodes)
      {
        return null;
      }
      foreach(var item in parent_node.ChildNodes)
      {
        if(item is XmlNode node)
        {
          if(node.Name.Equals(name))
          {
            return node;
          }
          if(node.HasChildNodes)
          {
            var found = FindNode(node, name);
            if(found != null)
            {
              return found;
            }
          }
        }
      }
      return null;
    }
  }
}
