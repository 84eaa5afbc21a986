/*
 * Represents one entry of a toolbar group. It refers to a toolbar by ID and, optionally, to a
 * sidebar group, and carries an as-menu flag and a toolbar item display style. Parse and
 * ParseChildNodes read these from XML, and WriteItemAttributes and WriteItem write them back. The
 * toolbar is looked up through the owning RUI file on every call, so nothing here holds the
 * toolbar object. A display style read from the file is kept until SynchToolBarItemDisplayStyle
 * applies it to the toolbar.
 */
using System;
using System.Xml;
using Rhino.PlugIns;
using Rhino.UI.Generic;
using Rhino.UI.XML;
using Toolbars;

namespace Rhino.UI
{
  internal sealed class ToolBarGroupItem : SubItem<ToolBarGroupItem, ToolBarGroup>
  {
    private bool m_bAsMenu;
    /// <summary>
    /// True once Parse found a display style attribute, and cleared when that style has been
    /// applied to the toolbar.
    /// </summary>
    private bool m_bItemDisplayStyleRead;
    private Rhino.UI.Controls.RuiSettings.ItemDisplayStyle m_ToolBarItemDisplayStyle;
    private Guid m_ToolBarGuid = Guid.Empty;
    private Guid m_SidebarGuid = Guid.Empty;

    public ToolBarGroupItem() { }

    public ToolBarGroupItem(ToolBarGroupItem src) : base(src)
    {
      CopyFrom(src);
    }

    /// <summary>
    /// Uses the toolbar's text when the toolbar can be found, otherwise the item's own text.
    /// </summary>
    public override string ToString()
    {
      ToolBar tb = ToolBar();
      if (null == tb)
        return TextString;
      return tb.TextString;
    }

    /// <summary>
    /// Returns null when the item has no file or the file has no toolbar with ToolBarID.
    /// </summary>
    public ToolBar ToolBar()
    {
      RuiFile f = this.File;
      if (null != f)
      {
        return f.ToolBars.ItemFrom(ToolBarID);
      }
      return null;
    }

    /// <summary>
    /// Unlike DisplayAsMenu and SidebarGuid, setting this does not set IsModified.
    /// </summary>
    public Guid ToolBarID
    {
      get { return m_ToolBarGuid; }
      set { m_ToolBarGuid = value; }
    }

    #region Clone

    public override ToolBarGroupItem Clone()
    {
      return new ToolBarGroupItem(this);
    }

    public override void CopyFrom(ToolBarGroupItem src)
    {
      BaseCopyFrom(src);
      m_ToolBarGuid = src.m_ToolBarGuid;
      m_bAsMenu = src.m_bAsMenu;
      m_ToolBarItemDisplayStyle = src.m_ToolBarItemDisplayStyle;
      m_SidebarGuid = src.m_SidebarGuid;
      m_bItemDisplayStyleRead = src.m_bItemDisplayStyleRead;
    }
    #endregion

    #region custom serialization

    public override string RuiTag => "tool_bar_group_item";

    public bool DisplayAsMenu
    {
      get { return m_bAsMenu; }
      set
      {
        // IsModified is set only on an actual change, so assigning the same value leaves the item
        // unmodified.
        if (m_bAsMenu != value)
        {
          m_bAsMenu = value;
          IsModified = true;
        }
      }
    }

    public Guid SidebarGuid
    {
      get { return m_SidebarGuid; }
      set
      {
        if (m_SidebarGuid != value)
        {
          m_SidebarGuid = value;
          IsModified = true;
        }
      }
    }

    /// <summary>
    /// Applies the parsed style once. The flag is cleared only when the toolbar was found, so a
    /// later call tries again if the toolbar was missing.
    /// </summary>
    public void SynchToolBarItemDisplayStyle()
    {
      if (m_bItemDisplayStyleRead)
      {
        ToolBar tb = ToolBar();
        if (null != tb)
        {
          m_bItemDisplayStyleRead = false;
          tb.ToolBarItemItemDisplayStyle = m_ToolBarItemDisplayStyle;
        }
      }
    }

    internal override bool Parse(XmlNode node)
    {
      // Item attributes are read only after the base parse succeeds. A missing as_menu attribute
      // leaves the current value.
      bool rc = base.Parse(node);
      if (rc)
      {
        StringParse.GetNodeAttributeBool(node, "as_menu", ref m_bAsMenu);
        // The attribute name is matched exactly as spelled here. The return value records whether
        // a style was found.
        m_bItemDisplayStyleRead = Rhino.UI.Controls.RuiSettings.ItemDisplayStyleFromNodeAttribute(node, "tooblar_item_display_mode", ref m_ToolBarItemDisplayStyle);
      }
      return rc;
    }

    internal override void ParseChildNodes(XmlNode node)
    {
      base.ParseChildNodes(node);
      if (!string.IsNullOrEmpty(node.Name))
      {
        // Child element names are compared ignoring case.
        if (string.Compare(node.Name, "tool_bar_id", true) == 0)
        {
          StringParse.GetNodeGuid(node, ref m_ToolBarGuid);
          return;
        }
        if (string.Compare(node.Name, "sidebar", true) == 0)
        {
          Guid guidType = Guid.Empty;
          Guid guidGroup = Guid.Empty;
          // A sidebar element is kept only when its guid attribute equals Sidebar1Id and its text
          // parses as a GUID. Any other sidebar element is ignored.
          if (
            StringParse.GetNodeAttributeGuid(node, "guid",
              ref guidType) &&
            StringParse.GetNodeGuid(node, ref guidGroup) &&
            guidType == RhinoXmlUiRuiManager.Sidebar1Id)
          {
            m_SidebarGuid = guidGroup;
          }
        }
      }
    }

    internal override void WriteItemAttributes(
      System.Xml.XmlWriter writer
      ) {
      base.WriteItemAttributes(writer);
      // The version is always written as 1.1. as_menu is written only when true, and
      // Boolean.ToString gives "True", which StringToBool reads back.
      writer.WriteAttributeString("major_version", "1");
      writer.WriteAttributeString("minor_version", "1");
      if(m_bAsMenu) {
        writer.WriteAttributeString("as_menu", m_bAsMenu.ToString());
      }
    }

    internal override void WriteItem(System.Xml.XmlWriter writer) {
      WriteSidebarItem(writer,
        RhinoXmlUiRuiManager.Sidebar1Id, m_SidebarGuid);

      // An empty toolbar ID writes no element, so reading the file back leaves ToolBarID empty.
      if(ToolBarID != Guid.Empty) {
        writer.WriteElementString("tool_bar_id", ToolBarID.ToString());
      }
    }

    private void WriteSidebarItem(System.Xml.XmlWriter writer,
      Guid guidSB, Guid guidGroup) {
      // Nothing is written when the sidebar group is empty or the item has no file.
      if (Guid.Empty != guidGroup && null != File) {
        writer.WriteStartElement("sidebar");
          writer.WriteAttributeString("guid", guidSB.ToString());
          writer.WriteString(guidGroup.ToString());
        writer.WriteEndElement();
      }
    }

    #endregion

    /// <summary>
    /// Tries the toolbar's text, then the item's own text, then the localized "Unnamed".
    /// </summary>
    public string DisplayString
    {
      get
      {
        ToolBar tb = this.ToolBar();
        string s = null == tb ? String.Empty : tb.TextString;
        if (string.IsNullOrEmpty(s))
          s = TextString;

        if (string.IsNullOrEmpty(s))
          s = Localization.LocalizeString("Unnamed", 242);

        return s;
      }
    }

  }
}
