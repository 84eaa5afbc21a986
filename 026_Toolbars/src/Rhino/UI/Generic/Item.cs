/*
 * Base class for items stored as XML elements. The self-referencing generic parameter lets Clone
 * and CopyFrom work with the derived type. Parse reads the guid, the import guids and the text,
 * then passes child nodes to ParseChildNodes. Write emits the element named by RuiTag, calls the
 * WriteItemAttributes and WriteItem hooks in between, and then clears the modified flag. Marking
 * an item modified also marks its owning collection, and no change to the flag is made while the
 * owning file reports that it is reading.
 */
using System;
using Rhino.UI.Internal.Tools;
using Rhino.UI.XML;
using System.Xml;
using Rhino.UI.Controls;
using Toolbars;

namespace Rhino.UI.Generic
{
  internal abstract class Item<T> : IDisposable where T : Item<T>, new()
  {
    #region members
    internal LocalizedText m_localized_text = new LocalizedText();
    internal Guid m_Guid = Guid.Empty;
    internal Guid m_ImportedFromFile = Guid.Empty;
    internal Guid m_ImportedFromItem = Guid.Empty;

    internal Collection<T> m_ItemCollection = null;
    internal bool m_bIsModified = false;
    private bool m_bDisposed = false;
    #endregion

    #region ctor
    protected Item()
    {
      m_ItemCollection = null;
    }
    /// <summary>
    /// CopyFrom is abstract, so this virtual call runs the derived override before the derived
    /// constructor body has executed.
    /// </summary>
    protected Item(T src)
    {
      CopyFrom(src);
    }
    #endregion

    #region dtor
    /// <summary>
    /// Only drops references and sets the flag that IsDisposed reports; the text and collection
    /// objects are not disposed here.
    /// </summary>
    public virtual void Dispose()
    {
      m_localized_text = null;
      m_ItemCollection = null;

      m_bDisposed = true;
    }
    #endregion

    #region public and internal functions
    /// <summary>
    /// Falls back to the guid when there is no text or the text is empty, so an unnamed item still
    /// shows a unique label.
    /// </summary>
    public override string ToString()
    {
      string name = null;
      if (null != Text)
        name = Text.Text;

      if (string.IsNullOrEmpty(name))
        name = ID.ToString();

      return name;
    }

    public abstract T Clone();
    public abstract void CopyFrom(T src);

    /// <summary>
    /// A null source leaves this item unchanged. The collection reference is shared with the
    /// source, while the text gets a new LocalizedText built from the source's text rather than the
    /// same instance.
    /// </summary>
    protected void BaseCopyFrom(T src)
    {
      if (null != src)
      {
        m_ItemCollection = src.m_ItemCollection;
        m_bIsModified = src.m_bIsModified;
        m_Guid = src.m_Guid;
        m_ImportedFromFile = src.m_ImportedFromFile;
        m_ImportedFromItem = src.m_ImportedFromItem;
        m_localized_text = (null == src.Text) ? null : new LocalizedText(src.Text);
      }
    }

    internal void CreateID()
    {
      m_Guid = Guid.NewGuid();
    }

    /// <summary>
    /// When the guid attribute cannot be read, a fresh guid is assigned so the item still has an
    /// identity, false is returned, and no other attributes or children are read. An empty text
    /// attribute leaves any existing text in place.
    /// </summary>
    internal virtual bool Parse(XmlNode node)
    {
      if (StringParse.GetNodeAttributeGuid(node, "guid", ref m_Guid))
      {
        StringParse.GetNodeAttributeGuid(node, "ImportedFromFileGuid", ref m_ImportedFromFile);
        StringParse.GetNodeAttributeGuid(node, "ImportedFromItemGuid", ref m_ImportedFromItem);

        string text = null;
        if (StringParse.GetNodeAttributeString(node, "text", ref text) && !string.IsNullOrEmpty(text))
        {
          if (null == m_localized_text)
            m_localized_text = new LocalizedText();
          m_localized_text.Text = text;
        }

        if (null != node)
        {
          NodeIterator.IterateSiblings(node.FirstChild, ParseChildNodes);
        }
        return true;
      }
      m_Guid = Guid.NewGuid();
      return false;
    }

    /// <summary>
    /// The name match is exact and case-sensitive. A child text element replaces the whole
    /// LocalizedText, including any value taken from the text attribute.
    /// </summary>
    internal virtual void ParseChildNodes(XmlNode node)
    {
      if (string.Equals(node.Name, "text"))
      {
        m_localized_text = LocalizedText.Parse(node);
      }
    }

    /// <summary>
    /// The guid is always written, and the import guids only when they are non-empty. Attributes,
    /// including those from WriteItemAttributes, must come before the text child and WriteItem
    /// content, because XmlWriter does not accept attributes once child content has started.
    /// </summary>
    internal virtual void Write(XmlWriter writer)
    {
      writer.WriteStartElement(RuiTag);
      writer.WriteAttributeString("guid", m_Guid.ToString());
      if (Guid.Empty != m_ImportedFromFile)
        writer.WriteAttributeString("ImportedFromFileGuid", m_ImportedFromFile.ToString());
      if (Guid.Empty != m_ImportedFromItem)
        writer.WriteAttributeString("ImportedFromItemGuid", m_ImportedFromItem.ToString());

      WriteItemAttributes(writer);

      if (null != m_localized_text)
        m_localized_text.Write(writer, "text");

      WriteItem(writer);

      writer.WriteEndElement();
      // This goes through the setter, so while the owning file is reading the flag stays as it
      // was; clearing it never clears the collection's flag.
      IsModified = false;
    }

    #region virtual accessors that must be implemented or overriden
    public abstract string RuiTag { get; }
    internal abstract void WriteItem(XmlWriter writer);
    internal virtual void WriteItemAttributes(XmlWriter writer)
    {
    }
    #endregion
    #endregion

    #region accessors
    /// <summary>
    /// By default an item has no bitmap, and assignments are ignored unless a derived class
    /// overrides this.
    /// </summary>
    public virtual Guid BitmapId
    {
      get { return Guid.Empty; }
      set { }
    }

    public Guid ID
    {
      get { return m_Guid; }
    }
    public bool IsDisposed
    {
      get { return m_bDisposed; }
    }
    public Guid ImportedFromFile
    {
      get { return m_ImportedFromFile; }
    }

    public Guid ImportedFromItem
    {
      get { return m_ImportedFromItem; }
    }

    internal LocalizedText Text
    {
      get { return m_localized_text; }
    }
    /// <summary>
    /// Reading returns an empty string when no text exists. Writing creates the text on demand and
    /// stores the value only for the locale given by RuiSettings.LanguageIdentifier.
    /// </summary>
    public string TextString
    {
      get
      {
        if (null != m_localized_text)
          return m_localized_text.Text;
        return string.Empty;
      }
      set
      {
        if (null == m_localized_text)
          m_localized_text = new LocalizedText();
        if (null != m_localized_text)
          m_localized_text.SetLocaleText(RuiSettings.LanguageIdentifier, value);
      }
    }

    /// <summary>
    /// While File.IsReadingFile is true, every assignment is ignored, so loading does not mark
    /// items dirty. Setting true also marks the collection; setting false never resets it.
    /// </summary>
    public bool IsModified
    {
      get { return m_bIsModified; }
      set
      {
        if (File == null || !File.IsReadingFile)
        {
          m_bIsModified = value;
          if (value && null != Collection)
            Collection.IsModified = true;
        }
      }
    }
    public Collection<T> Collection
    {
      get { return m_ItemCollection; }
    }

    /// <summary>
    /// Returns null for an item that does not belong to any collection.
    /// </summary>
    public virtual RuiFile File
    {
      get
      {
        if (null != this.Collection)
          return this.Collection.File;
        return null;
      }
    }
    #endregion
  }
}
