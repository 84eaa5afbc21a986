/*
 * Shows a window for viewing and changing the tags of one or more render contents, and for
 * searching the content display by a tag. The constructor copies the given contents, builds the
 * controls and then fills the tag list with CreateTable, which splits each content's
 * semicolon-separated Tags string. Adding, renaming and removing go through TagsWindowViewModel,
 * always with the ids of every content in the window. The view model's DataChanged event is hooked
 * while the window is shown and triggers CreateTable on content list changes. Control handlers are
 * detached around programmatic changes, and TagCommand context menu entries call back into the
 * public Add, Remove, Edit and Search methods.
 */
using Eto.Drawing;
using Eto.Forms;
using RDK.Controls.Thumbnaillist;
using RDK.DataSources;
using RDK_EtoUI;
using Rhino.Render;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.UI.Controls;
using static Rhino.UI.Controls.DataSource;
using EventArgs = System.EventArgs;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;

namespace RDK.Panels.TagsWindow
{
  using RenderContent = Rhino.Render.RenderContent;
  internal class TagsWindow : RdkForm
  {
    /// <summary>
    /// Receives copies of the controller's data sources in InitializeControls and is disposed in
    /// OnClosed.
    /// </summary>
    TagsWindowViewModel m_view_model;
    /// <summary>
    /// Guards HookViewModel and UnHookViewModel so DataChanged is subscribed at most once.
    /// </summary>
    bool m_hook;
    /// <summary>
    /// Guards RegisterControlEvents and UnRegisterControlEvents so control handlers are attached at
    /// most once.
    /// </summary>
    bool m_control_hook;
    /// <summary>
    /// The contents being tagged; every tag operation sends the ids of all entries here.
    /// </summary>
    Rhino.Render.RenderContentCollection m_content_collection;
    /// <summary>
    /// Flat list behind the tree, replaced on every CreateTable; its enumeration index is the tree
    /// row index used by Edit, Search and GetIndexOfTag.
    /// </summary>
    Eto.Forms.TreeGridItemCollection m_tree_collection;
    Eto.Forms.TextBox m_text_box;
    Eto.Forms.TableLayout m_main_table;
    /// <summary>
    /// Case-insensitive, so "Wood" and "wood" give one row, keeping the spelling met first.
    /// </summary>
    HashSet<string> m_tags;
    AddRemoveButton m_add_remove_btn;
    Button m_help_button_mac;
    ImageButton m_help_button;
    TreeGridView m_tree;
    string m_search_pattern;
    /// <summary>
    /// Set in OnCellEditing and cleared in OnCellEdited; empty means no rename is pending.
    /// </summary>
    string m_item_old_value;
    string m_help_string;
    Label m_existing_tags_lb;
    DropDown m_existing_tags_dd;
    LineCtrl m_line_ctrl;
    Label m_add_remove_tags_lb;
    LineCtrl m__add_remove_line_ctrl;
    /// <summary>
    /// Set before Close so the search and double-click paths never call Close a second time.
    /// </summary>
    bool m_closing;

    public TagsWindow(IntPtr pController, SimpleContentArray collection)
    {
      m_content_collection = new RenderContentCollection();
      m_search_pattern = string.Empty;
      m_item_old_value = string.Empty;
      // Copies each content into a collection this window owns, so later loops can read ids and
      // tags by index.
      for (int i = 0; i < collection.Count(); i++)
      {
        m_content_collection.Append(collection.At(i));
      }

      // Must run before CreateTable, which asks the view model for the available tags.
      InitializeControls(pController);
      Maximizable = false;
      Resizable = true;
      MinimumSize = new Size(250, 250);
      Width = 250;
      Height = 300;
      if (HostUtils.RunningOnWindows)
      {
        Icon = Eto.Drawing.Icon.FromResource("RDK.Resources.content_tags.ico");
      }

      if (HostUtils.RunningOnOSX)
      {
        Icon = Eto.Drawing.Icon.FromResource("RDK.Resources.material_tag_icon.png");
      }

      // With exactly one content the title names it; otherwise a generic title is used.
      if (m_content_collection.Count() == 1)
      {
        Title = Localization.LocalizeString("Tags", 1170) + " (" + m_content_collection.ContentAt(0).DisplayName + ")";
      }
      else
      {
        Title = Localization.LocalizeString("Several contents", 1171);
      }

      m_help_string = Localization.LocalizeString("Add tags separated with semicolons: e.g. mahogany; furniture; hard wood", 1169);
      // Case-insensitive union of all tags; empty pieces from leading, trailing or doubled
      // semicolons are skipped.
      m_tags = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
      for (int i = 0; i < m_content_collection.Count(); i++)
      {
        RenderContent content = m_content_collection.ContentAt(i);
        if (content.Tags != null)
        {
          string[] temp = content.Tags.Split(new char[] { ';' });
          foreach (string tag in temp)
          {
            if (!tag.Equals(string.Empty))
            {
              m_tags.Add(tag);
            }
          }
        }
      }

      m_text_box = new TextBox();
      m_add_remove_btn = new AddRemoveButton("mac-small");
      // The add/remove button forwards to the same Add and Remove methods the context menu uses.
      m_add_remove_btn.AddCommand = new Command((sender, e) => OnAddButtonClick(sender, e));
      m_add_remove_btn.RemoveCommand = new Command((sender, e) => OnRemoveButtonClick(sender, e));
      m_help_button = new ImageButton()
      {
        Image = RDK_EtoUIPlugIn.IconToEtoBitmap("help.ico", 24),
        Width = 26,
        Height = 26
      };

      m_help_button_mac = new Button() { Text = Localization.LocalizeString("Help", 837) };
      m_help_button_mac.ToolTip = m_help_string;
      if (HostUtils.RunningOnOSX)
      {
        m_help_button_mac.Style = "mac-help";
      }

      m_existing_tags_lb = new Label 
      { 
        TextAlignment = TextAlignment.Left,
        Text = Localization.LocalizeString("Choose from existing", 1214) 
      };

      m_line_ctrl = new LineCtrl()
      {
        Width = 20
      };

      m_add_remove_tags_lb = new Label
      {
        TextAlignment = TextAlignment.Left,
        Text = Localization.LocalizeString("Add or remove tag", 1215)
      };

      m__add_remove_line_ctrl = new LineCtrl()
      {
        Width = 20
      };

      m_existing_tags_dd = new DropDown();

      // Layout must exist first because CreateTable writes into m_tree and the drop-down.
      InitializeLayout();
      CreateTable();
      // The view model is hooked only once the window is shown and is released when it closes.
      Shown += OnShown;
      Closed += OnClosed;
      LostFocus += OnLostFocus;
    }

    /// <summary>
    /// Removes one tag from all contents. The tree is not rebuilt here; it changes only when
    /// CreateTable runs, for instance from OnDataChanged.
    /// </summary>
    public void Remove(TagTreeGridItem item)
    {
      if (item == null)
      {
        return;
      }

      RemoveTags(item.TagText);
    }

    /// <summary>
    /// Unhooks the view model while removing, so DataChanged cannot rebuild the tree during the
    /// loop over SelectedItems. The table is then rebuilt once at the end. Multiple selection is
    /// off, so the loop sees at most one item.
    /// </summary>
    public void Remove()
    {
      if (m_tree.SelectedRow >= 0)
      {
        UnHookViewModel();
        foreach (TagTreeGridItem item in m_tree.SelectedItems)
        {
          RemoveTags(item.TagText);
        }

        HookViewModel();
        CreateTable();
      }

      m_tree.Focus();
    }

    /// <summary>
    /// Finds the row whose text matches exactly (case-sensitive) and opens it for editing in column
    /// 0; with no match nothing happens.
    /// </summary>
    public void Edit(TagTreeGridItem item)
    {
      if (item == null)
      {
        return;
      }

      int index = 0;
      foreach (TagTreeGridItem ti in m_tree_collection)
      {
        if (ti.TagText.Equals(item.TagText))
        { 
          m_tree.BeginEdit(index, 0);
          return;
        }

        index++;
      }
    }

    public void Edit()
    {
      int selected_index = m_tree.SelectedRow;
      if (selected_index > -1)
      {
        m_tree.BeginEdit(selected_index, 0);
      }
    }

    /// <summary>
    /// With an empty text box this only moves focus there, so the context menu's Add prompts for
    /// input.
    /// </summary>
    public void Add()
    {
      if (m_text_box.Text.Equals(string.Empty))
      {
        m_text_box.Focus();
        return;
      }
      else
      {
        AddTagFromTextBox();
      }
    }

    /// <summary>
    /// Builds a pattern from the localized "tags:" prefix and the tag, e.g. "tags: wood", applies
    /// it, then closes the window once.
    /// </summary>
    public void Search(TagTreeGridItem item)
    {
      if (item != null)
      {
        string pattern = Rhino.UI.Localization.LocalizeString("tags:", 1172) + " " + item.TagText;
        Search(pattern);

        if (!m_closing)
        {
          m_closing = true;
          Close();
        }
      }
    }

    /// <summary>
    /// Same as Search(item) but uses the selected row; it does nothing with no selection.
    /// </summary>
    public void Search()
    {
      int index = m_tree.SelectedRow;
      if (index > -1)
      {
        TagTreeGridItem item = m_tree_collection[index] as TagTreeGridItem;
        if (item != null)
        {
          string pattern = Rhino.UI.Localization.LocalizeString("tags:", 1173) + " " + item.TagText;
          Search(pattern);

          if (!m_closing)
          {
            m_closing = true;
            Close();
          }
        }
      }
    }

    /// <summary>
    /// Applies the pattern to the view model's content display collection and commits it. If that
    /// data is not a RenderContentCollection, the call has no effect.
    /// </summary>
    void Search(string pattern)
    {
      RenderContentCollection collection = m_view_model.GetData(ProviderIds.ContentDisplayCollection, true, true) as RenderContentCollection;
      if (collection == null)
      {
        return;
      }

      collection.SetSearchPattern(pattern);
      m_view_model.Commit(ProviderIds.ContentDisplayCollection);
    }

    /// <summary>
    /// Creates the view model and copies the controller's data sources into its native side through
    /// the CppPointer.
    /// </summary>
    protected void InitializeControls(IntPtr pController)
    {
      m_view_model = new TagsWindowViewModel();
      UnsafeNativeMethods.ControllerCopyDataSources(pController, m_view_model.CppPointer);
    }

    /// <summary>
    /// Calls are paired with UnRegisterControlEvents to bracket code that changes controls, so the
    /// handlers do not react to the window's own changes.
    /// </summary>
    void RegisterControlEvents()
    {
      if (!m_control_hook)
      {
        m_tree.CellDoubleClick += OnCellDoubleClick;
        m_tree.CellEdited += OnCellEdited;
        m_tree.CellEditing += OnCellEditing;
        m_tree.MouseUp += OnTreeMouseUp;
        m_text_box.KeyUp += OnTextKeyUp;
        m_help_button.Click += OnHelpClick;
        m_help_button_mac.Click += OnHelpClick;
        m_existing_tags_dd.SelectedIndexChanged += OnExistingTagsSelection;
        m_control_hook = true;
      }
    }

    void UnRegisterControlEvents()
    {
      if(m_control_hook)
      {
        m_tree.CellDoubleClick -= OnCellDoubleClick;
        m_tree.CellEdited -= OnCellEdited;
        m_tree.CellEditing -= OnCellEditing;
        m_tree.MouseUp -= OnTreeMouseUp;
        m_text_box.KeyUp -= OnTextKeyUp;
        m_help_button.Click -= OnHelpClick;
        m_help_button_mac.Click -= OnHelpClick;
        m_existing_tags_dd.SelectedIndexChanged -= OnExistingTagsSelection;
        m_control_hook = false;
      }
    }

    /// <summary>
    /// Control handlers are attached after loading and detached on unload.
    /// </summary>
    protected override void OnLoadComplete(EventArgs e)
    {
      base.OnLoadComplete(e);
      RegisterControlEvents();
    }

    protected override void OnUnLoad(EventArgs e)
    {
      base.OnUnLoad(e);
      UnRegisterControlEvents();
    }

    /// <summary>
    /// Copies the chosen existing tag into the text box for the user to confirm. The drop-down is
    /// reset to no selection with handlers detached, so the reset does not re-enter here and the
    /// same tag can be picked again.
    /// </summary>
    void OnExistingTagsSelection(object sender, EventArgs e)
    {
      string selected_tag = m_existing_tags_dd.SelectedKey;
      if (selected_tag != null)
      {
        m_text_box.Text = selected_tag;
        m_text_box.Focus();
        UnRegisterControlEvents();
        m_existing_tags_dd.SelectedIndex = -1;
        RegisterControlEvents();
      }
    }

    /// <summary>
    /// Completes a rename begun in OnCellEditing. E.g. editing "oak" to "Oak" replaces "oak" with
    /// "Oak" on all contents. If the new text is already in the current list, that row is selected
    /// with handlers detached.
    /// </summary>
    void OnCellEdited(object sender, GridViewCellEventArgs e)
    {
      TagTreeGridItem item = e.Item as TagTreeGridItem;
      if (item == null)
      {
        return;
      }

      if (!m_item_old_value.Equals(string.Empty))
      {
        List<Guid> ids_to_update = new List<Guid>();
        for (int i = 0; i < m_content_collection.Count(); i++)
        {
          RenderContent content = m_content_collection.ContentAt(i);
          ids_to_update.Add(content.Id);
        }

        m_view_model.ReplaceTags(ids_to_update, m_item_old_value, item.TagText);
        int index = GetIndexOfTag(item.TagText);
        if (index != -1)
        {
          UnRegisterControlEvents();
          m_tree.SelectedRow = index;
          RegisterControlEvents();
        }
      }

      m_item_old_value = string.Empty;
    }

    void OnHelpClick(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// A right (alternate) button release builds a fresh context menu.
    /// </summary>
    void OnTreeMouseUp(object sender, MouseEventArgs e)
    {
      if (e.Buttons == MouseButtons.Alternate)
      {
        CreateContextMenu();
      }
    }

    /// <summary>
    /// Add is always enabled; Remove, Edit and Search need a selected row. Each command captures
    /// the item selected at this moment.
    /// </summary>
    void CreateContextMenu()
    {
      ContextMenu menu = new ContextMenu();
      m_tree.ContextMenu = menu;
      bool item_selected = m_tree.SelectedRow > -1;
      TagCommand add    = new TagCommand(TagCommandType.Add,    true,          m_tree.SelectedItem, this);
      TagCommand remove = new TagCommand(TagCommandType.Remove, item_selected, m_tree.SelectedItem, this);
      TagCommand edit   = new TagCommand(TagCommandType.Edit,   item_selected, m_tree.SelectedItem, this);
      TagCommand search = new TagCommand(TagCommandType.Search, item_selected, m_tree.SelectedItem, this);
      menu.Items.Add(add, 0);
      menu.Items.Add(remove, 0);
      menu.Items.Add(edit, 0);
      menu.Items.AddSeparator(0);
      menu.Items.Add(search, 0);
      menu.Closed += OnContextMenuClosed;
      menu.Show();
    }

    /// <summary>
    /// Detaches the handler and clears the menu, so a new one is built on the next right-click and
    /// handlers do not pile up.
    /// </summary>
    void OnContextMenuClosed(object sender, EventArgs e)
    {
      if (m_tree.ContextMenu != null)
      {
        m_tree.ContextMenu.Closed -= OnContextMenuClosed;
        m_tree.ContextMenu = null;
      }
    }

    /// <summary>
    /// Remembers the text before editing so OnCellEdited knows which tag to replace.
    /// </summary>
    void OnCellEditing(object sender, GridViewCellEventArgs e)
    {
      TagTreeGridItem item = e.Item as TagTreeGridItem;
      if (item == null)
      {
        return;
      }

      m_item_old_value = item.TagText;
    }

    /// <summary>
    /// Double-clicking a tag searches the content display for it and closes the window.
    /// </summary>
    void OnCellDoubleClick(object sender, GridCellMouseEventArgs e)
    {
      TagTreeGridItem item = e.Item as TagTreeGridItem;
      if (item == null)
      {
        return;
      }

      m_search_pattern = Rhino.UI.Localization.LocalizeString("tags:", 1174) + " " + item.TagText;
      Search(m_search_pattern);

      if(!m_closing)
      {
        m_closing = true;
        Close();
      }
    }

    void OnCloseClick(object sender, MouseEventArgs e)
    {
      if (!m_closing)
      {
        m_closing = true;
        Close();
      }
    }

    void OnRemoveButtonClick(object sender, EventArgs e)
    {
      Remove();
    }

    void OnAddButtonClick(object sender, EventArgs e)
    {
      Add();
    }

    /// <summary>
    /// Enter adds the typed text; an empty box is ignored.
    /// </summary>
    void OnTextKeyUp(object sender, KeyEventArgs e)
    {
      if (e.Key == Keys.Enter && m_text_box.Text.Length > 0)
      {
        AddTagFromTextBox();
      }
    }

    /// <summary>
    /// Clears the box and focuses the tree before changing data. If the tag already exists in any
    /// letter case, the stored spelling is replaced by the typed one, so typing "Wood" over "wood"
    /// changes the case. Otherwise the text is written as a new tag. The row is selected only if
    /// the current list already holds the exact text.
    /// </summary>
    void AddTagFromTextBox()
    {
      string text = m_text_box.Text;
      int index = -1;

      m_text_box.Text = "";
      m_tree.Focus();

      if (CheckIfTagExists(text))
      {
        List<Guid> ids_to_update = new List<Guid>();
        for (int i = 0; i < m_content_collection.Count(); i++)
        {
          RenderContent content = m_content_collection.ContentAt(i);
          ids_to_update.Add(content.Id);
        }

        string tag = GetTag(text);
        m_view_model.ReplaceTags(ids_to_update, tag, text);

        index = GetIndexOfTag(text);
        if (index != -1)
        {
          m_tree.ScrollToRow(index);
          m_tree.SelectedRow = index;
        }
        return;
      }

      WriteNewTags(text);

      index = GetIndexOfTag(text);
      if (index != -1)
      {
        m_tree.ScrollToRow(index);
        m_tree.SelectedRow = index;
      }
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
      base.OnMouseDown(e);
    }

    /// <summary>
    /// Exact, case-sensitive lookup; returns the row index or -1.
    /// </summary>
    int GetIndexOfTag(string tag)
    {
      int index = 0;
      foreach(TagTreeGridItem item in m_tree_collection)
      {
        if (item.TagText.Equals(tag))
        {
          return index;
        }

        index++;
      }

      return -1;
    }

    /// <summary>
    /// Case-insensitive comparison through ToLower on both sides.
    /// </summary>
    bool CheckIfTagExists(string tag)
    {
      foreach (TagTreeGridItem item in m_tree_collection)
      {
        if (item.TagText.ToLower().Equals(tag.ToLower()))
        {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Returns the stored spelling of a case-insensitive match, or null; it is used only after
    /// CheckIfTagExists returned true.
    /// </summary>
    string GetTag(string tag)
    {
      foreach (TagTreeGridItem item in m_tree_collection)
      {
        if (item.TagText.ToLower().Equals(tag.ToLower()))
        {
          return item.TagText;
        }
      }

      return null;
    }

    /// <summary>
    /// Rows from top to bottom are the tag tree, a label with a line, the existing tags drop-down,
    /// a second label with a line, the button row and the text box. Only the tree row scales, so it
    /// takes any extra height when resizing.
    /// </summary>
    void InitializeLayout()
    {
      this.UseRhinoStyle();
      m_main_table = new TableLayout();
      m_main_table.Spacing = new Eto.Drawing.Size(5, 5);
      m_main_table.Padding = 5;

      m_tree = new TreeGridView() { Width = Width, AllowMultipleSelection = false, ShowHeader = false, RowHeight = 20, AllowDrop = false, Height = 130 };
      var treeColumn = new GridColumn { DataCell = new TextBoxCell { Binding = Binding.Property<TagTreeGridItem, string>(r => r.TagText) }, Editable = true, Sortable = true };
      treeColumn.AutoSize = true;
      treeColumn.Width = Width;
      m_tree.Columns.Add(treeColumn);
      TableRow treeRow = new TableRow();
      treeRow.ScaleHeight = true;
      treeRow.Cells.Add(m_tree);
      m_main_table.Rows.Add(treeRow);

      TableLayout add_remove_table = null;

      // On macOS the text Help button sits in an auto-sized table with 2 pixels of top padding;
      // elsewhere the image button is used. The empty middle cell separates the two buttons.
      if (HostUtils.RunningOnOSX)
      {
        TableLayout t2 = TableLayout.AutoSized(m_help_button_mac, null, true);
        t2.Padding = new Padding(0, 2, 0, 0);
        TableLayout tl = new TableLayout();
        tl.Spacing = new Size(5, 5);
        tl.Rows.Add(new TableRow(new TableCell[] { new TableCell(m_add_remove_btn), null, new TableCell(t2) }));
        add_remove_table = tl;
      }
      else
      {
        TableLayout tl = new TableLayout();
        tl.Spacing = new Size(5, 5);
        tl.Rows.Add(new TableRow(new TableCell[] { new TableCell(m_add_remove_btn), null, new TableCell(m_help_button) }));
        add_remove_table = tl;
      }

      TableLayout existing_tags_table = null;
      TableLayout add_remove_tag_table = null;
      {
        TableLayout tl = new TableLayout();
        tl.Spacing = new Size(5, 5);
        tl.Rows.Add(new TableRow(new TableCell[] { m_existing_tags_lb, m_line_ctrl }));
        existing_tags_table = tl;
      }

      {
        TableLayout tl = new TableLayout();
        tl.Spacing = new Size(5, 5);
        tl.Rows.Add(new TableRow(new TableCell[] { m_add_remove_tags_lb, m__add_remove_line_ctrl }));
        add_remove_tag_table = tl;
      }

      m_main_table.Rows.Add(new TableRow(new TableCell[] { existing_tags_table }) { ScaleHeight = false });
      m_main_table.Rows.Add(new TableRow(new TableCell[] { m_existing_tags_dd }) { ScaleHeight = false });
      m_main_table.Rows.Add(new TableRow(new TableCell[] { add_remove_tag_table }) { ScaleHeight = false });
      m_main_table.Rows.Add(new TableRow(new TableCell[] { add_remove_table }) { ScaleHeight = false });
      m_main_table.Rows.Add(new TableRow(new TableCell[] { m_text_box }) { ScaleHeight = false });
      Content = m_main_table;
    }

    /// <summary>
    /// Rebuilds the list from the contents' current Tags strings and keeps the previous selection
    /// when the same text still exists. No whitespace is trimmed: "wood;;Oak; WOOD" yields "wood",
    /// "Oak" and " WOOD". Row order follows the set's enumeration, not a sort.
    /// </summary>
    void CreateTable()
    {
      string selected_tag = string.Empty;
      TagTreeGridItem item = m_tree.SelectedItem as TagTreeGridItem;
      if (item != null)
      {
        selected_tag = item.TagText;
      }

      m_tags = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
      for (int i = 0; i < m_content_collection.Count(); i++)
      {
        RenderContent content = m_content_collection.ContentAt(i);
        if (content.Tags != null)
        {
          string[] temp = content.Tags.Split(new char[] { ';' });
          foreach (string tag in temp)
          {
            if (!tag.Equals(string.Empty))
            {
              m_tags.Add(tag);
            }
          }
        }
      }

      m_tree_collection = new TreeGridItemCollection();
      foreach(string tag in m_tags)
      {
        TagTreeGridItem tti = new TagTreeGridItem(tag);
        m_tree_collection.Add(tti);
      }

      m_tree.DataStore = m_tree_collection;
      SelectTag(selected_tag);

      // The drop-down is refilled from the view model's available tags with handlers detached, so
      // clearing and filling it does not trigger OnExistingTagsSelection.
      UnRegisterControlEvents();
      m_existing_tags_dd.Items.Clear();
      List<string> av_tags = m_view_model.AvailableTags();
      foreach(string tag in av_tags)
      {
        m_existing_tags_dd.Items.Add(tag, tag);
      }
      RegisterControlEvents();
    }

    /// <summary>
    /// Exact-text match; an empty string leaves the selection as is.
    /// </summary>
    void SelectTag(string selected_tag)
    {
      if (selected_tag.Equals(string.Empty))
      {
        return;
      }

      foreach(TagTreeGridItem item in m_tree_collection)
      {
        if(item.TagText.Equals(selected_tag))
        {
          m_tree.SelectedItem = item;
          return;
        }
      }
    }

    public void ViewModelActivated()
    {
      TagsWindowViewModel view_model = m_view_model;
    }

    void DisplayData()
    {
    }

    void RemoveTags(string tag_to_remove)
    {
      List<Guid> ids_to_update = new List<Guid>();
      for (int i = 0; i < m_content_collection.Count(); i++)
      {
        RenderContent content = m_content_collection.ContentAt(i);
        ids_to_update.Add(content.Id);
      }

      m_view_model.RemoveTags(ids_to_update, tag_to_remove);
    }

    void WriteNewTags(string new_tag = "")
    {
      List<Guid> ids_to_update = new List<Guid>();
      for (int i = 0; i < m_content_collection.Count(); i++)
      {
        RenderContent content = m_content_collection.ContentAt(i);
        ids_to_update.Add(content.Id);
      }

      m_view_model.WriteTags(ids_to_update, new_tag);
    }

    /// <summary>
    /// Only content-parameter events of the content-list type rebuild the table; other data changes
    /// are ignored.
    /// </summary>
    void OnDataChanged(object sender, EventInfoArgs args)
    {
      if (args.DataType == ProviderIds.ContentParam)
      {
        Rhino.Render.DataSources.ContentParamEventInfo info = new Rhino.Render.DataSources.ContentParamEventInfo(args.EventInfoPtr);
        if (info.Type() == Rhino.Render.DataSources.ContentParamEventInfo.Types.ContentList)
        {
          CreateTable();
        }
      }
    }

    /// <summary>
    /// Subscribes to DataChanged and attaches control handlers; the guard makes repeat calls
    /// harmless.
    /// </summary>
    public void HookViewModel()
    {
      if (!m_hook)
      {
        m_view_model.DataChanged += OnDataChanged;
        RegisterControlEvents();
        DisplayData();
        m_hook = true;
      }
    }

    public void UnHookViewModel()
    {
      if (m_hook)
      {
        m_view_model.DataChanged -= OnDataChanged;
        UnRegisterControlEvents();
        m_hook = false;
      }
    }

    void OnShown(object sender, EventArgs e)
    {
      HookViewModel();
    }

    /// <summary>
    /// Unhooks before disposing, so no DataChanged event reaches a disposed view model.
    /// </summary>
    void OnClosed(object sender, EventArgs e)
    {
      UnHookViewModel();
      m_view_model.Dispose();
    }

    void OnLostFocus(object sender, EventArgs e)
    {

    }
  }

  /// <summary>
  /// One tree row per tag; TagText is bound to the editable column, so cell edits write back into
  /// it.
  /// </summary>
  class TagTreeGridItem : TreeGridItem
  {
    string m_tag_text;

    public string TagText
    {
      get { return m_tag_text; }
      set { m_tag_text = value; }
    }

    public TagTreeGridItem(string tag_text)
    {
      m_tag_text = tag_text;
    }
  }

  /// <summary>
  /// Context menu entry that keeps its type, the window and the item selected when the menu was
  /// built, and passes them to the window when executed.
  /// </summary>
  class TagCommand : Command
  {
    private TagCommandType m_type;
    private TagsWindow     m_tag_window;
    private TagTreeGridItem m_item;

    public TagCommand(TagCommandType type, bool bEnabled, ITreeGridItem item, TagsWindow tag_window)
    {
      this.Enabled = bEnabled;
      m_tag_window = tag_window;
      m_type = type;
      m_item = item as TagTreeGridItem;
      if (m_type == TagCommandType.Add)
      {
        this.MenuText = Localization.LocalizeString("Add", 1175);
      }
      if (m_type == TagCommandType.Remove)
      {
        this.MenuText = Localization.LocalizeString("Remove", 1176);
      }
      if (m_type == TagCommandType.Edit)
      {
        this.MenuText = Localization.LocalizeString("Edit", 1177);
      }
      if (m_type == TagCommandType.Search)
      {
        this.MenuText = Localization.LocalizeString("Search", 1178);
      }
    }

    protected override void OnExecuted(EventArgs e)
    {
      if (m_type == TagCommandType.Add)
      {
        m_tag_window.Add();
      }
      else if (m_type == TagCommandType.Remove)
      {
        m_tag_window.Remove(m_item);
      }
      else if (m_type == TagCommandType.Edit)
      {
        m_tag_window.Edit(m_item);
      }
      else if (m_type == TagCommandType.Search)
      {
        m_tag_window.Search(m_item);
      }
    }
  }
}
