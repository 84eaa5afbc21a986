/*
 * Models one toolbar button, the set of toolbars in a RUI file, and text that differs by locale,
 * and reads and writes all three as XML. A ToolBarItem stores macro, macro-library, bitmap and
 * linked-toolbar ids. Parse and ParseChildNodes fill these ids from a tool_bar_item node, and
 * WriteItemAttributes and WriteItem write them back, leaving out default values. Macro and toolbar
 * lookups resolve the ids against the item's own file, or against RuiEnvironment when a library id
 * is set. ToolBarCollection parses a tool_bars node, creates new toolbars and raises ItemModified
 * when a toolbar is replaced. LocalizedText keeps a locale-to-string dictionary that copies share
 * until one of them writes to it.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Windows.Forms;
using System.IO;

using Rhino;
using Rhino.Display;
using Rhino.PlugIns;
using Rhino.UI;
using Rhino.UI.Generic;
using Rhino.UI.XML;
using Rhino.UI.Controls;
using Rhino.Commands;
using Rhino.Runtime;

using ItemDisplayStyle = Rhino.UI.Controls.RuiSettings.ItemDisplayStyle;

namespace Toolbars
{
  internal sealed class ToolBarItem : SubItem<ToolBarItem, ToolBar>
  {
    const string ATTRIBUTE_BS = "button_style";
    const string ATTRIBUTE_BS_NORMAL = "normal";
    const string ATTRIBUTE_BS_SPACER = "spacer";
    const string ATTRIBUTE_BS_STICKY = "sticky";
    const string ATTRIBUTE_BS_COMBO = "combo";
    const string NODE_LEFT_MACRO_ID = "left_macro_id";
    const string NODE_LEFT_MACRO_LIB_ID = "left_macro_lib_id";
    const string NODE_RIGHT_MACRO_ID = "right_macro_id";
    const string NODE_RIGHT_MACRO_LIB_ID = "right_macro_lib_id";
    const string NODE_BUTTON_TEXT = "button_text";
    const string NODE_LINK = "link";

    /// <summary>
    /// An empty guid in any of these ids means "not set": WriteItem skips empty ids, and the macro
    /// lookups return null for them.
    /// </summary>
    Guid m_left_macro_id = Guid.Empty;
    Guid m_left_macro_library_id = Guid.Empty;
    Guid m_right_macro_id = Guid.Empty;
    Guid m_right_macro_library_id = Guid.Empty;
    Guid m_linked_tool_bar_id = Guid.Empty;
    Guid m_bitmap_id = Guid.Empty;

    ToolbarItemLinkStyle m_link_style = ToolbarItemLinkStyle.Unlinked;
    LocalizedText m_button_text;
    bool m_enabled = true;

    ItemDisplayStyle m_display_style;
    bool m_display_style_from_parent = true;
    ToolbarItemButtonType m_button_type;
    System.Windows.Forms.VisualStyles.PushButtonState m_push_button_state = System.Windows.Forms.VisualStyles.PushButtonState.Normal;

    const ItemDisplayStyle DEFAULT_DISPLAY_STYLE = ItemDisplayStyle.Bitmap;

    /// <summary>Link styles by their older names: a single button is an item with no linked toolbar.</summary>
    internal static class eLinkStyle
    {
      internal const ToolbarItemLinkStyle SingleButton = ToolbarItemLinkStyle.Unlinked;
    }
    #region constructors
    public ToolBarItem() : base()
    {
    }

    public ToolBarItem(ToolBarItem src) : base(src)
    {
      CopyFrom(src);
    }

    public override ToolBarItem Clone()
    {
      return new ToolBarItem(this);
    }

    /// <summary>
    /// Copies every field from src. The button text becomes a new LocalizedText, but that object
    /// shares the source's translation dictionary until either side calls SetLocaleText.
    /// </summary>
    public override void CopyFrom(ToolBarItem src)
    {
      BaseCopyFrom(src);

      m_left_macro_id = src.m_left_macro_id;
      m_left_macro_library_id = src.m_left_macro_library_id;
      m_right_macro_id = src.m_right_macro_id;
      m_right_macro_library_id = src.m_right_macro_library_id;
      m_linked_tool_bar_id = src.m_linked_tool_bar_id;
      m_bitmap_id = src.m_bitmap_id;
      m_display_style_from_parent = src.m_display_style_from_parent;
      m_push_button_state = src.m_push_button_state;
      m_enabled = src.m_enabled;

      m_link_style = src.m_link_style;
      m_button_text = (null == src.m_button_text) ? null : new LocalizedText(src.m_button_text);
      m_display_style = src.m_display_style;
      m_button_type = src.m_button_type;
    }

    #endregion constructors

    #region properties

    public override string RuiTag
    {
      get { return "tool_bar_item"; }
    }

    public Guid LeftMacroId
    {
      get
      {
        return m_left_macro_id;
      }
      set
      {
        // A write of the same value leaves IsModified as it is, and only a different value marks
        // the item changed. The other setters below that raise IsModified follow this pattern.
        if (value != m_left_macro_id)
          IsModified = true;
        m_left_macro_id = value;
      }
    }

    public Guid LeftMacroLibraryId
    {
      get
      {
        return m_left_macro_library_id;
      }
      set
      {
        if (value != m_left_macro_library_id)
          IsModified = true;
        m_left_macro_library_id = value;
      }
    }

    /// <summary>
    /// An empty library id means the macro lives in this item's own File. Otherwise the file is
    /// fetched from RuiEnvironment by library id. Returns null when the macro id is empty or no
    /// file is found.
    /// </summary>
    public Macro LeftMacro
    {
      get
      {
        if (Guid.Empty != LeftMacroId)
        {
          RuiFile file = (LeftMacroLibraryId == Guid.Empty) ? File : RuiEnvironment.GetRuiFile(LeftMacroLibraryId);
          if (null != file)
            return file.Macros.ItemFrom(LeftMacroId);
        }
        return null;
      }
    }

    public Guid RightMacroId
    {
      get
      {
        return m_right_macro_id;
      }
      set
      {
        if (value != m_right_macro_id)
          IsModified = true;
        m_right_macro_id = value;
      }
    }

    public Guid RightMacroLibraryId
    {
      get
      {
        return m_right_macro_library_id;
      }
      set
      {
        if (value != m_right_macro_library_id)
          IsModified = true;
        m_right_macro_library_id = value;
      }
    }

    /// <summary>
    /// Resolves the right macro the same way LeftMacro does, using the right-hand ids.
    /// </summary>
    public Macro RightMacro
    {
      get
      {
        if (Guid.Empty != RightMacroId)
        {
          RuiFile file = (RightMacroLibraryId == Guid.Empty) ? File : RuiEnvironment.GetRuiFile(RightMacroLibraryId);
          if (null != file)
            return file.Macros.ItemFrom(RightMacroId);
        }
        return null;
      }
    }


    /// <summary>
    /// Where the button image comes from.
    /// If a value is set this directly, then this bitmap id takes precendence.
    /// Otherwise the left and right macros are checked for bitmap ids in that order.
    /// </summary>
    public override Guid BitmapId
    {
      get
      {
        return m_bitmap_id;
      }
      set
      {
        m_bitmap_id = value;
      }
    }

    /// <summary>
    /// Reports the file and bitmap to draw. Example: BitmapId is empty and the left macro has an
    /// empty BitmapId, so m switches to RightMacro. If RightMacro is null, nothing is overwritten:
    /// idBitmap stays empty and idBitmapFile stays this item's file id, or empty when there is no
    /// file. The right macro is used even if its own bitmap id is empty.
    /// </summary>
    public void GetBitmapMacroId(out Guid idBitmapFile, out Guid idBitmap)
    {
      idBitmapFile = File == null ? Guid.Empty : File.ID;
      idBitmap = BitmapId;
      if (idBitmap == Guid.Empty)
      {
        Macro m = LeftMacro;
        if (m == null || Guid.Empty == m.BitmapId)
          m = RightMacro;
        if (m != null)
        {
          if (m.File != null)
            idBitmapFile = m.File.ID;
          idBitmap = m.BitmapId;
        }
      }
    }

    public Guid LinkedToolBarId
    {
      get
      {
        return m_linked_tool_bar_id;
      }
      set
      {
        if (value != m_linked_tool_bar_id)
          IsModified = true;
        m_linked_tool_bar_id = value;
      }
    }

    /// <summary>
    /// Links are only looked up in this item's own file, because there is no library id for them.
    /// Returns null when the item has no file.
    /// </summary>
    public ToolBar LinkedToolBar
    {
      get
      {
        if (null != File)
          return File.ToolBars.ItemFrom(LinkedToolBarId);
        return null;
      }
    }

    internal ToolbarItemLinkStyle LinkStyle
    {
      get { return m_link_style; }
      set
      {
        if (value != m_link_style)
          IsModified = true;
        m_link_style = value;
      }
    }

    /// <summary>
    /// Only Bitmap and Sticky count as buttons; separators and combo boxes do not.
    /// </summary>
    public bool IsButton
    {
      get
      {
        return ToolbarItemButtonType.Bitmap == ButtonType || ToolbarItemButtonType.Sticky == ButtonType;
      }
    }

    internal LocalizedText ButtonText
    {
      get { return m_button_text; }
    }

    /// <summary>
    /// Tries this item's own text first, read through LocalizedText.Text. It then falls back to the
    /// left macro's button text and then the right macro's. Returns an empty string when none of
    /// them has text.
    /// </summary>
    public string ButtonTextString
    {
      get
      {
        string s = (null == ButtonText) ? String.Empty : ButtonText.Text;
        if (String.IsNullOrEmpty(s))
        {
          Macro m = LeftMacro;
          if (null != m)
            s = m.ButtonTextString;
          if (String.IsNullOrEmpty(s))
          {
            m = RightMacro;
            if (null != m)
              s = m.ButtonTextString;
          }
        }
        return s;
      }
    }

    public int DropDownButtonWidth
    {
      get { return RhUiBitmaps.CascadeBitmap.Width + 4; }
    }

    internal ItemDisplayStyle DisplayStyle
    {
      get { return m_display_style; }
      set
      {
        if (value != m_display_style)
          IsModified = true;
        m_display_style = value;
      }
    }

    public bool DisplayStyleFromParent
    {
      get { return m_display_style_from_parent; }
      set
      {
        if (value != m_display_style_from_parent)
          IsModified = true;
        m_display_style_from_parent = value;
      }
    }

    /// <summary>
    /// True only for a linked item that is neither a separator nor a combo box. For example, a
    /// Sticky button with LinkStyle FloatToTop shows the drop-down.
    /// </summary>
    public bool WillDisplayDropDown
    {
      get
      {
        return (ToolbarItemButtonType.Separator != ButtonType && ToolbarItemButtonType.ComboBox != ButtonType && ToolbarItemLinkStyle.Unlinked != LinkStyle);
      }
    }

    /// <summary>
    /// Reads this item's own DisplayStyle whatever DisplayStyleFromParent says; a separator never
    /// shows text.
    /// </summary>
    public bool WillDisplayText
    {
      get
      {
        return (ToolbarItemButtonType.Separator != ButtonType && (ItemDisplayStyle.BitmapAndText == DisplayStyle || ItemDisplayStyle.Text == DisplayStyle));
      }
    }

    public bool IsSeparator
    {
      get { return ToolbarItemButtonType.Separator == m_button_type; }
    }

    internal ToolbarItemButtonType ButtonType
    {
      get { return m_button_type; }
      set
      {
        if (value != m_button_type) IsModified = true;
        m_button_type = value;
      }
    }

    /// <summary>
    /// Setting the push-button state does not mark the item modified, and the state is neither
    /// parsed nor written.
    /// </summary>
    internal System.Windows.Forms.VisualStyles.PushButtonState State
    {
      get { return m_push_button_state; }
      set { m_push_button_state = value; }
    }

    public bool Enabled
    {
      get { return m_enabled; }
      set
      {
        if (value != m_enabled)
        {
          m_enabled = value;
          IsModified = true;
        }
      }
    }
    #endregion

    #region parsing & writing methods

    /// <summary>
    /// The item-specific attributes are read only when base.Parse succeeds. The 'enabled' attribute
    /// is read in either case, and the base result is returned.
    /// </summary>
    internal override bool Parse(XmlNode node)
    {
      bool rc = base.Parse(node);

      if (rc)
      {
        StringParse.TryGetAttributeGuid(node, "bitmap_id", out m_bitmap_id);

        StringParse.GetNodeAttributeBool(node, "display_style_from_parent", ref m_display_style_from_parent);
        RuiSettings.ItemDisplayStyleFromNodeAttribute(node, "button_display_mode", ref m_display_style);

        // Backwards-compatible button display style
        {
          string v = String.Empty;
          // button_style maps normal, spacer, sticky and combo to Bitmap, Separator, Sticky and
          // ComboBox. Any other value leaves m_button_type unchanged.
          if (StringParse.GetNodeAttributeString(node, ATTRIBUTE_BS, ref v))
          {
            switch (v)
            {
              case ATTRIBUTE_BS_NORMAL: m_button_type = ToolbarItemButtonType.Bitmap; break;
              case ATTRIBUTE_BS_SPACER: m_button_type = ToolbarItemButtonType.Separator; break;
              case ATTRIBUTE_BS_STICKY: m_button_type = ToolbarItemButtonType.Sticky; break;
              case ATTRIBUTE_BS_COMBO: m_button_type = ToolbarItemButtonType.ComboBox; break;
            }
          }
        }
      }

      // Backwards-compatible: Items without 'enabled' attribute
      // are enabled
      StringParse.GetNodeAttributeBool(node, "enabled", ref m_enabled);

      return rc;
    }

    /// <summary>
    /// Handles one child element. The base class sees it first, then the element name selects the
    /// field that receives the guid or text. Names not listed here are ignored at this level.
    /// </summary>
    internal override void ParseChildNodes(XmlNode node)
    {
      base.ParseChildNodes(node);

      string name = node.Name;
      if (NODE_LEFT_MACRO_ID.Equals(name)) StringParse.GetNodeGuid(node, ref m_left_macro_id);
      else if (NODE_LEFT_MACRO_LIB_ID.Equals(name)) StringParse.GetNodeGuid(node, ref m_left_macro_library_id);
      else if (NODE_RIGHT_MACRO_ID.Equals(name)) StringParse.GetNodeGuid(node, ref m_right_macro_id);
      else if (NODE_RIGHT_MACRO_LIB_ID.Equals(name)) StringParse.GetNodeGuid(node, ref m_right_macro_library_id);
      else if (NODE_BUTTON_TEXT.Equals(name)) m_button_text = LocalizedText.Parse(node);
      else if (NODE_LINK.Equals(name))
      {
        // The link element's inner text is the linked toolbar id, and its style attribute is read
        // below.
        StringParse.GetNodeGuid(node, ref m_linked_tool_bar_id);

        string v = null;
        // A missing or empty style keeps the current link style. "float_to_top" gives FloatToTop,
        // "unlinked" gives Unlinked, and every other non-empty value gives Normal. The match is
        // case-sensitive.
        if (StringParse.GetNodeAttributeString(node, "style", ref v) && !String.IsNullOrEmpty(v))
        {
          if (0 == String.Compare("float_to_top", v, StringComparison.Ordinal))
            m_link_style = ToolbarItemLinkStyle.FloatToTop;
          else if (0 == String.Compare(ATTRIBUTE_BS_NORMAL, v, StringComparison.Ordinal))
            m_link_style = ToolbarItemLinkStyle.Normal;
          else if (String.IsNullOrEmpty(v))
            m_link_style = ToolbarItemLinkStyle.Unlinked;
          else if (0 == String.Compare("unlinked", v, StringComparison.Ordinal))
            m_link_style = ToolbarItemLinkStyle.Unlinked;
          else
            m_link_style = ToolbarItemLinkStyle.Normal;
        }
      }
    }

    /// <summary>
    /// Each attribute is written only when it differs from a skipped value. bitmap_id is written
    /// when set, button_display_mode unless the style is BitmapAndText, display_style_from_parent
    /// only when false, and enabled only when false.
    /// </summary>
    internal override void WriteItemAttributes(XmlWriter writer)
    {
      base.WriteItemAttributes(writer);
      if (m_bitmap_id != Guid.Empty)
        writer.WriteAttributeString("bitmap_id", m_bitmap_id.ToString());

      if (ItemDisplayStyle.BitmapAndText != DisplayStyle)
        RuiSettings.WriteNodeAttributeItemDisplayStyleAttribute(writer, "button_display_mode", DisplayStyle);

      if (!DisplayStyleFromParent) writer.WriteAttributeString("display_style_from_parent", DisplayStyleFromParent.ToString());

      // A Bitmap button gets no button_style attribute, and Parse leaves the type alone when the
      // attribute is absent. The initial 'normal' is written only for a type other than the four
      // named.
      if (ToolbarItemButtonType.Bitmap != ButtonType)
      {
        string button_style = ATTRIBUTE_BS_NORMAL;
        if (ToolbarItemButtonType.Separator == ButtonType) button_style = ATTRIBUTE_BS_SPACER;
        else if (ToolbarItemButtonType.Sticky == ButtonType) button_style = ATTRIBUTE_BS_STICKY;
        else if (ToolbarItemButtonType.ComboBox == ButtonType) button_style = ATTRIBUTE_BS_COMBO;
        writer.WriteAttributeString(ATTRIBUTE_BS, button_style);
      }

      // No need to write 'enabled' if it's enabled
      if (!Enabled)
        writer.WriteAttributeString("enabled", Enabled.ToString());
    }

    /// <summary>
    /// Writes the child elements that ParseChildNodes reads, skipping empty ids and null text. A
    /// link element is written only when a linked toolbar id is set, so LinkStyle alone is not
    /// saved.
    /// </summary>
    internal override void WriteItem(XmlWriter writer)
    {
      if (LeftMacroId != Guid.Empty) writer.WriteElementString(NODE_LEFT_MACRO_ID, LeftMacroId.ToString());
      if (LeftMacroLibraryId != Guid.Empty) writer.WriteElementString(NODE_LEFT_MACRO_LIB_ID, LeftMacroLibraryId.ToString());
      if (RightMacroId != Guid.Empty) writer.WriteElementString(NODE_RIGHT_MACRO_ID, RightMacroId.ToString());
      if (RightMacroLibraryId != Guid.Empty) writer.WriteElementString(NODE_RIGHT_MACRO_LIB_ID, RightMacroLibraryId.ToString());
      if (null != ButtonText) ButtonText.Write(writer, NODE_BUTTON_TEXT);
      if (LinkedToolBarId != Guid.Empty)
      {
        writer.WriteStartElement(NODE_LINK);
        // Unlinked, or any style other than Normal and FloatToTop, is written as 'unlinked', which
        // ParseChildNodes reads back as Unlinked.
        string style = "unlinked";
        if (LinkStyle == ToolbarItemLinkStyle.Normal) style = ATTRIBUTE_BS_NORMAL;
        else if (LinkStyle == ToolbarItemLinkStyle.FloatToTop) style = "float_to_top";
        writer.WriteAttributeString("style", style);
        writer.WriteString(LinkedToolBarId.ToString());
        writer.WriteEndElement();
      }
    }
    #endregion

  }

  /// <summary>
  /// Holds the toolbars of one RuiFile, stored under a tool_bars node with one tool_bar element per
  /// toolbar.
  /// </summary>
  internal sealed class ToolBarCollection : Collection<ToolBar>
  {
    public static String RuiFileNodeName
    {
      get { return "tool_bars"; }
    }

    /// <summary>
    /// Returns null unless the node name is exactly tool_bars, compared ordinally and so
    /// case-sensitively. Otherwise builds a collection owned by parentFile and parses the node into
    /// it.
    /// </summary>
    public static ToolBarCollection CreateFromXmlNode(RuiFile parentFile, XmlNode node)
    {
      if (String.Compare(node.Name, ToolBarCollection.RuiFileNodeName, StringComparison.Ordinal) != 0)
        return null;

      ToolBarCollection col = new ToolBarCollection(parentFile);
      col.Parse(node);
      return col;
    }

    public ToolBarCollection(RuiFile file)
      : base(file)
    {
    }

    public override string DefaultNewNamePrefix
    {
      get
      {
        return Localization.LocalizeString("Toolbar", 193);
      }
    }

    /// <summary>
    /// Overwrites the existing toolbar object in place instead of swapping in itemToModify. The
    /// clone taken before the copy is passed to ItemModified as the old value. After CopyFrom, the
    /// original id is restored and the imported-from ids are cleared. Returns false, and raises
    /// nothing, when no toolbar has that id.
    /// </summary>
    public override bool ModifyItem(Guid guidItemToModify, ToolBar itemToModify)
    {
      // make sure pointers to toolbars in toolbar items are updated on change
      ToolBar tbToModify = ItemFrom(guidItemToModify);
      bool rc = (null != tbToModify);
      if (rc)
      {
        Guid id = tbToModify.ID;
        ToolBar oldTB = tbToModify.Clone();
        tbToModify.CopyFrom(itemToModify);
        tbToModify.m_Guid = id;
        tbToModify.m_ImportedFromFile = Guid.Empty;
        tbToModify.m_ImportedFromItem = Guid.Empty;
        if (ItemModified != null)
          ItemModified(this, oldTB, tbToModify);
      }
      return rc;
    }

    public ToolBar this[int index]
    {
      get { return Item(index); }
    }

    public override String RuiTag
    {
      get { return ToolBarCollection.RuiFileNodeName; }
    }

    public override String RuiItemTag
    {
      get { return "tool_bar"; }
    }

    /// <summary>
    /// Gives a new toolbar a fresh id and a name from the file's ToolBars, then gives it one item
    /// with a fresh id and a name from the toolbar. Returns the index from the file's
    /// ToolBars.AddItem. Returns -1 when there is no file, the item is not added, or an exception
    /// is reported.
    /// </summary>
    public int CreateNewToolBar()
    {
      int new_index = -1;
      try
      {
        RuiFile file = File;
        if (null != file)
        {
          ToolBarItem item = new ToolBarItem();
          ToolBar toolbar = new ToolBar();
          toolbar.CreateID();
          toolbar.TextString = file.ToolBars.NewItemName(String.Empty);
          item.CreateID();
          item.TextString = toolbar.NewItemName(String.Empty);
          if (toolbar.AddItem(item) >= 0)
            new_index = file.ToolBars.AddItem(toolbar);
          toolbar.Dispose();
          item.Dispose();
        }
      }
      catch (Exception ex)
      {
        HostUtils.ExceptionReport(ex);
      }
      return new_index;
    }

    /// <summary>
    /// Prints each toolbar's TextString and localized text, then each of its items indented by a
    /// tab. A null Text prints as "null".
    /// </summary>
    public void Dump()
    {
      foreach (ToolBar tb in this)
      {
        RhinoApp.WriteLine("Toolbar <id:{0}> Text<{1}>", tb.TextString, (tb.Text == null ? "null" : tb.Text.Text));
        foreach (ToolBarItem ti in tb)
          RhinoApp.WriteLine("\tToolbar item <id:{0}> Text<{1}>", ti.TextString, (ti.Text == null ? "null" : ti.Text.Text));
      }
    }
  }
}

namespace Toolbars
{
  /// <summary>
  /// Stores one string per integer locale id. Copies share the dictionary and mark it shared, and
  /// the first write to a shared instance replaces it with a private copy.
  /// </summary>
  internal sealed class LocalizedText
  {
    /// <summary>
    /// True once another LocalizedText may hold the same dictionary. SetLocaleText then clones the
    /// dictionary before writing, so the other holder never sees the change.
    /// </summary>
    bool m_is_shared_dictionary;
    Dictionary<int, string> m_localized_texts;
    /// <summary>
    /// Locale tried second by Text when the current language has no entry. It is 0 unless copied
    /// from another instance.
    /// </summary>
    int m_default_locale;

    #region constructors
    public LocalizedText()
    {
      m_default_locale = 0;
    }

    public LocalizedText(LocalizedText src)
    {
      if (null != src)
        CopyFrom(src);
    }

    /// <summary>
    /// Used by editor generic control template facility to fill in collection boxes
    /// </summary>
    public override string ToString()
    {
      return Text;
    }

    public void CopyFrom(LocalizedText src)
    {
      // NOTE: These objects are supposed to be read only
      // outside of the Rhino import export process so
      // I'm going to let all LocalizedText objects share
      // the same Dictionary of translations.
      if (object.ReferenceEquals(this, src))
        return;
      m_localized_texts = src.m_localized_texts;
      m_default_locale = src.m_default_locale;
      if (null != m_localized_texts)
      {
        // Both sides are flagged, so whichever one writes first takes its own copy and the other
        // keeps the original unchanged. With no dictionary there is nothing to share and neither
        // is flagged.
        m_is_shared_dictionary = true;
        src.m_is_shared_dictionary = true;
      }
    }

    /// <summary>
    /// Example: after B.CopyFrom(A), B.SetLocaleText(5, "X") clones the shared dictionary into B,
    /// clears B's flag and stores 5→"X", while A keeps its old entries. A locale id below 1 means
    /// the current RuiSettings.LanguageIdentifier. An existing key is overwritten.
    /// </summary>
    public void SetLocaleText(int localeIdentifier, string s)
    {
      if (null == m_localized_texts || true == m_is_shared_dictionary)
      {
        Dictionary<int, string> dictionary = (null == m_localized_texts) ? new Dictionary<int, string>() : new Dictionary<int, string>(m_localized_texts);
        m_localized_texts = dictionary;
        m_is_shared_dictionary = false;
      }
      if (localeIdentifier < 1)
        localeIdentifier = RuiSettings.LanguageIdentifier;

      m_localized_texts[localeIdentifier] = s;
    }

    public string Text
    {
      get
      {
        // Looks up the current language, then m_default_locale, then whichever entry the
        // dictionary enumerates first. Returns "" when there is no dictionary or it is empty.
        if (null != m_localized_texts)
        {
          string s;
          if (m_localized_texts.TryGetValue(RuiSettings.LanguageIdentifier, out s))
            return s;

          if (m_localized_texts.TryGetValue(m_default_locale, out s))
            return s;

          foreach (var pair in m_localized_texts)
            return pair.Value;
        }
        return "";
      }
      set
      {
        SetLocaleText(RuiSettings.LanguageIdentifier, value);
      }
    }

    /// <summary>
    /// Returns the exact locale's text. When that text is missing, returns Text only if
    /// bReturnDefaultLocaleString is set, else "". Returns "" without a dictionary, whatever the
    /// flag.
    /// </summary>
    public string LocaleText(int localeIdentifier, bool bReturnDefaultLocaleString)
    {
      if (null != m_localized_texts)
      {
        if (localeIdentifier < 1)
          localeIdentifier = RuiSettings.LanguageIdentifier;

        string s;
        if (m_localized_texts.TryGetValue(localeIdentifier, out s))
          return s;

        if (bReturnDefaultLocaleString)
          return Text;
      }
      return "";
    }

    #endregion constructors

    #region parsing & writing methods

    public static LocalizedText Parse(XmlNode node)
    {
      // node name should be "button_text"
      LocalizedText text = new LocalizedText();

      if (node.FirstChild == null && !String.IsNullOrEmpty(node.InnerText))
        text.Text = node.InnerText;

      // Each child named locale_N, or just N, with N a positive integer becomes the entry for
      // locale N. The value is the child's inner text or, if that is empty, its 'text' attribute.
      // Example: <locale_7>Hi</locale_7> stores 7→"Hi". Other names, N≤0 and empty text are
      // skipped.
      for (XmlNode n = node.FirstChild; null != n; n = n.NextSibling)
      {
        if (String.IsNullOrEmpty(node.Name))
          continue;

        int prefixLength = 0;
        // The prefix match ignores case, so LOCALE_7 is read too. Without the prefix, the whole
        // name must parse as the number.
        if (n.Name.StartsWith("locale_", StringComparison.InvariantCultureIgnoreCase))
          prefixLength = 7;

        int localeIdentifier;
        if (int.TryParse(n.Name.Substring(prefixLength), out localeIdentifier) && localeIdentifier > 0)
        {
          string s = n.InnerText;
          if (String.IsNullOrEmpty(s))
            StringParse.GetNodeAttributeString(n, "text", ref s);
          if (!String.IsNullOrEmpty(s))
            text.SetLocaleText(localeIdentifier, s);
        }
      }
      return text;
    }

    /// <summary>
    /// Writes nothing when there is no dictionary. Otherwise writes one locale_N child per entry,
    /// which Parse reads back. m_default_locale is not written.
    /// </summary>
    internal void Write(XmlWriter writer, string sElement)
    {
      if (null != m_localized_texts)
      {
        writer.WriteStartElement(sElement);
        foreach (var pair in m_localized_texts)
          writer.WriteElementString("locale_" + pair.Key, pair.Value);
        writer.WriteEndElement();
      }
    }

    public bool HasLocaleText()
    {
      return null != m_localized_texts && m_localized_texts.Count > 0;
    }

    /// <summary>
    /// One-way check: true when every entry here exists in other with an ordinally equal string,
    /// ignoring any extra entries in other. Two null dictionaries match; a null and an empty one do
    /// not.
    /// </summary>
    public bool AllEntriesMatchIn(LocalizedText other)
    {
      if (null == other)
        return false;

      if (null == m_localized_texts && null == other.m_localized_texts)
        return true;

      if (null == other.m_localized_texts || null == m_localized_texts)
        return false;

      foreach (var pair in m_localized_texts)
      {
        string other_s;
        if (!other.m_localized_texts.TryGetValue(pair.Key, out other_s))
          return false;

        if (!String.Equals(pair.Value, other_s))
          return false;
      }

      return true;
    }

    /// <summary>
    /// Needs the same default locale, then either the same dictionary object or the same count with
    /// each key mapping to an equal string. The count check makes this hold in both directions,
    /// unlike AllEntriesMatchIn.
    /// </summary>
    public static bool Equals(LocalizedText a, LocalizedText b)
    {
      if ((null == a) && (null == b))
        return true;

      if ((null == a) || (null == b))
        return false;

      if (a.m_default_locale != b.m_default_locale)
        return false;
      
      if (object.ReferenceEquals(a.m_localized_texts, b.m_localized_texts))
        return true;
      
      if ((null == a.m_localized_texts) || (null == b.m_localized_texts))
        return false;
      if (a.m_localized_texts.Count != b.m_localized_texts.Count)
        return false;

      foreach (var pair in a.m_localized_texts)
      {
        string s;
        if (false == b.m_localized_texts.TryGetValue(pair.Key, out s))
          return false;

        if (false == String.Equals(pair.Value, s))
          return false;
      }

      return true;
    }

    #endregion parsing & writing methods
  }
}
