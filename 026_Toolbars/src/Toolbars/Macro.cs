using System;
using System.Xml;
using Rhino.UI.Controls;
using Rhino.UI.XML;

namespace Toolbars
{
  /// <summary>
  /// A macro of a file's macro library: the script a toolbar button or menu item runs, with its
  /// tooltip, help text, button text, menu text and bitmap. Written as a "macro_item" element.
  /// </summary>
  internal sealed class Macro : Rhino.UI.Generic.Item<Macro>
  {
    /// <summary>
    /// What an editor has done to a macro it holds until its changes are applied; never written to
    /// the file.
    /// </summary>
    internal enum EditMode { Normal, New, Modify, Delete, DeleteNew }

    const string NODE_TOOLTIP = "tooltip";
    const string NODE_HELP_TEXT = "help_text";
    const string NODE_BUTTON_TEXT = "button_text";
    const string NODE_MENU_TEXT = "menu_text";
    const string NODE_SCRIPT = "script";

    LocalizedText m_tooltip = new LocalizedText();
    LocalizedText m_help_text = new LocalizedText();
    LocalizedText m_button_text = new LocalizedText();
    LocalizedText m_menu_text = new LocalizedText();
    string m_script = string.Empty;
    Guid m_bitmap_id = Guid.Empty;

    public Macro() { }
    public Macro(Macro src) : base(src) { CopyFrom(src); }

    public override Macro Clone()
    {
      return new Macro(this);
    }

    public override void CopyFrom(Macro src)
    {
      BaseCopyFrom(src);
      if (null != src)
      {
        m_tooltip = new LocalizedText(src.m_tooltip);
        m_help_text = new LocalizedText(src.m_help_text);
        m_button_text = new LocalizedText(src.m_button_text);
        m_menu_text = new LocalizedText(src.m_menu_text);
        m_script = src.m_script;
        m_bitmap_id = src.m_bitmap_id;
        EditModeFlag = src.EditModeFlag;
      }
    }

    public override string RuiTag { get { return "macro_item"; } }

    internal EditMode EditModeFlag { get; set; }

    public string Script
    {
      get { return m_script; }
      set
      {
        if (!string.Equals(value, m_script, StringComparison.Ordinal))
          IsModified = true;
        m_script = value ?? string.Empty;
      }
    }

    public override Guid BitmapId
    {
      get { return m_bitmap_id; }
      set
      {
        if (value != m_bitmap_id)
          IsModified = true;
        m_bitmap_id = value;
      }
    }

    internal LocalizedText ToolTip { get { return m_tooltip; } }
    internal LocalizedText HelpText { get { return m_help_text; } }
    internal LocalizedText ButtonText { get { return m_button_text; } }
    internal LocalizedText MenuText { get { return m_menu_text; } }

    public string ToolTipString
    {
      get { return m_tooltip.Text; }
      set { SetText(m_tooltip, value); }
    }

    public string HelpTextString
    {
      get { return m_help_text.Text; }
      set { SetText(m_help_text, value); }
    }

    public string ButtonTextString
    {
      get { return m_button_text.Text; }
      set { SetText(m_button_text, value); }
    }

    public string MenuTextString
    {
      get { return m_menu_text.Text; }
      set { SetText(m_menu_text, value); }
    }

    /// <summary>Sets the text of the current language; the macro is modified only when it changes.</summary>
    void SetText(LocalizedText text, string value)
    {
      if (!string.Equals(text.Text, value ?? string.Empty, StringComparison.Ordinal))
        IsModified = true;
      text.SetLocaleText(RuiSettings.LanguageIdentifier, value ?? string.Empty);
    }

    /// <summary>
    /// Deep comparison of script and texts. With compareIds the macro and bitmap ids must match
    /// too; without, a copy in another file (new ids) compares equal to its source.
    /// </summary>
    public static bool Equals(Macro a, Macro b, bool compareIds)
    {
      if (null == a || null == b)
        return null == a && null == b;
      if (compareIds && (a.ID != b.ID || a.BitmapId != b.BitmapId))
        return false;
      return string.Equals(a.Script, b.Script, StringComparison.Ordinal)
        && LocalizedText.Equals(a.Text, b.Text)
        && LocalizedText.Equals(a.m_tooltip, b.m_tooltip)
        && LocalizedText.Equals(a.m_help_text, b.m_help_text)
        && LocalizedText.Equals(a.m_button_text, b.m_button_text)
        && LocalizedText.Equals(a.m_menu_text, b.m_menu_text);
    }

    internal override bool Parse(XmlNode node)
    {
      bool rc = base.Parse(node);
      if (rc)
        StringParse.TryGetAttributeGuid(node, "bitmap_id", out m_bitmap_id);
      return rc;
    }

    internal override void ParseChildNodes(XmlNode node)
    {
      base.ParseChildNodes(node);
      switch (node.Name)
      {
        case NODE_TOOLTIP: m_tooltip = LocalizedText.Parse(node); break;
        case NODE_HELP_TEXT: m_help_text = LocalizedText.Parse(node); break;
        case NODE_BUTTON_TEXT: m_button_text = LocalizedText.Parse(node); break;
        case NODE_MENU_TEXT: m_menu_text = LocalizedText.Parse(node); break;
        case NODE_SCRIPT: m_script = node.InnerText; break;
      }
    }

    internal override void WriteItemAttributes(XmlWriter writer)
    {
      base.WriteItemAttributes(writer);
      if (Guid.Empty != m_bitmap_id)
        writer.WriteAttributeString("bitmap_id", m_bitmap_id.ToString());
    }

    internal override void WriteItem(XmlWriter writer)
    {
      m_tooltip.Write(writer, NODE_TOOLTIP);
      m_help_text.Write(writer, NODE_HELP_TEXT);
      m_button_text.Write(writer, NODE_BUTTON_TEXT);
      m_menu_text.Write(writer, NODE_MENU_TEXT);
      writer.WriteElementString(NODE_SCRIPT, m_script);
    }
  }
}
