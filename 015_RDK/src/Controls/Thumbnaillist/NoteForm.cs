/*
 * A small borderless popup for viewing and editing the tag list of one InternalThumbData. The
 * constructor copies the item's tags into a TreeGridItemCollection of TagTreeGridItem rows, shown
 * in a single editable column. New tags come from the text box and are committed on Enter or on a
 * mouse press on the form; the minus button removes the selected row. The collection is the
 * working copy: when the form closes, by the close icon or by losing focus, its rows are written
 * back to the item's Tags.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;
using Rhino.UI.Controls;
using RDK.Controls.ThumbnailUI;

using System;
using System.Collections.Generic;

namespace RDK.Controls.Thumbnaillist
{
  class NoteForm : Form
  {
    private string m_item_name;
    public string ItemName
    {
      get { return this.m_item_name; }
      // Stores the new name only when it compares unequal to the current one.
      set { if (value.CompareTo(m_item_name) != 0) { m_item_name = value; } }
    }

    private InternalThumbData m_item_data;
    /// <summary>
    /// Rows backing m_tree; OnClosed writes this back to the item, not m_tags, so rows removed or
    /// edited here are what persist.
    /// </summary>
    private TreeGridItemCollection m_collection;
    private TableLayout m_title_layout;
    private TextBox m_text_box;
    private TableLayout m_main_table;
    private Label m_tag_title_label;
    private ImageView m_image;
    private ImageView m_close_image;
    private List<string> m_tags;
    private Button m_add;
    private Button m_remove;
    private TreeGridView m_tree;

    /// <summary>
    /// Constructor
    /// </summary>
    public NoteForm(InternalThumbData item_data)
    {
      this.m_item_data = item_data;
      this.WindowStyle = WindowStyle.None;
      this.Maximizable = false;
      this.Resizable = false;
      this.MinimumSize = new Size(200, 110);
      this.Width = 200;

      // A null tag list is treated as empty, so later adds to m_tags have a list to go into.
      this.m_tags = item_data.Tags;
      if (m_tags == null)
      {
        m_tags = new List<string>();
      }

      //Create Items
      m_tag_title_label = new Label();
      // The title names the item whose tags are being edited.
      m_tag_title_label.Text = "Tags (" + m_item_data.Name + ")";
      m_tag_title_label.Font = SystemFonts.Bold(12);
      m_tag_title_label.Wrap = WrapMode.None;
      m_tag_title_label.TextAlignment = TextAlignment.Left;

      m_image = new ImageView();
      m_image.Image = new Bitmap(Bitmap.FromResource("RDK.Resources.content_tags.ico"), 20, 20, ImageInterpolation.Default);

      m_close_image = new ImageView();
      m_close_image.Image = new Bitmap(Bitmap.FromResource("RDK.Resources.close_tags.ico"), 15, 15, ImageInterpolation.Default);
      m_close_image.BackgroundColor = Colors.White;

      m_text_box = new TextBox();
      m_add = new Button {Text = "+", Width = 40 };
      m_remove = new Button() { Text = "-", Width = 40 };
      // InitializeLayout must run first: it creates m_tree, which CreateTable then gives its data
      // store.
      InitializeLayout(); //Create layout
      CreateTable();

    }
    #region EventHandler

    /// <summary>
    /// Handlers are attached in OnLoadComplete and removed in OnUnLoad, so they are live only while
    /// the form is loaded.
    /// </summary>
    private void RegisterControlEvents()
    {
      m_add.Click += OnAddButtonClick;
      m_close_image.MouseUp += this.OnCloseClick;
      m_remove.Click += OnRemoveButtonClick;
      m_text_box.KeyUp += OnTextKeyUp;
    }

    private void UnRegisterControlEvents()
    {
      m_add.Click -= OnAddButtonClick;
      m_remove.Click -= OnRemoveButtonClick;
      m_text_box.KeyUp -= OnTextKeyUp;
      m_close_image.MouseUp -= OnCloseClick;
    }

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

    private void OnCloseClick(object sender, MouseEventArgs e)
    {
      Close();
    }

    private void OnRemoveButtonClick(object sender, EventArgs e)
    {
      // SelectedRow is negative when nothing is selected, so the button does nothing then; only
      // the grid row is removed, and the change reaches the item when OnClosed rebuilds its tags
      // from m_collection.
      var selected_row = m_tree.SelectedRow;
      if (selected_row >= 0)
      {
        m_collection.RemoveAt(selected_row);
        m_tree.ReloadData();

      }
    }

    private void OnAddButtonClick(object sender, EventArgs e)
    {
      // The plus button only moves focus to the text box; the tag itself is committed on Enter or
      // a mouse press on the form.
      m_text_box.Focus();
    }




    private void OnTextKeyUp(object sender, KeyEventArgs e)
    {
      if (e.Key == Keys.Enter)
      {
        if (m_text_box.Text.Length > 0)
        {
          var text = m_text_box.Text;
          // The box is cleared and focus moved to the grid before the duplicate check, so a
          // duplicate entry is dropped without being left for correction.
          m_text_box.Text = "";
          m_tree.Focus();
          if (CheckIfTagExists(text))
          {
            return;
          }

          TagTreeGridItem new_item = new TagTreeGridItem(text);
          m_collection.Add(new_item);
          m_tags.Add(text);
          m_tree.ReloadData();
          //Set Focus on new Row
          int index = GetIndexOfTag(text);
          if (index != -1)
          {
            m_tree.ScrollToRow(index);
            m_tree.SelectedRow = index;
          }


        }


      }
    }


    /// <summary>
    /// A mouse press on the form commits pending text the same way Enter does, including the
    /// duplicate check and selecting the new row.
    /// </summary>
    protected override void OnMouseDown(MouseEventArgs e)
    {
      base.OnMouseDown(e);
      if (m_text_box.Text.Length > 0)
      {
        var text = m_text_box.Text;
        m_text_box.Text = "";
        m_tree.Focus();
        if (CheckIfTagExists(text))
        {
          return;
        }
        TagTreeGridItem new_item = new TagTreeGridItem(text);
        m_collection.Add(new_item);
        m_tags.Add(text);
        m_tree.ReloadData();
        //Set Focus on new Row
        int index = GetIndexOfTag(text);
        if (index != -1)
        {
          m_tree.ScrollToRow(index);
          m_tree.SelectedRow = index;
        }
      }
    }
    /// <summary>
    /// Returns the zero-based position of the first row whose text matches exactly
    /// (case-sensitive), or -1 if none does.
    /// </summary>
    private int GetIndexOfTag(string tag)
    {
      int counter = 0;
      foreach (TagTreeGridItem item in m_collection)
      {
        if (item.TagText.Equals(tag)) { return counter; }
        counter++;
      }
      return -1;
    }

    /// <summary>
    /// Checks if the tag does already exist for every item.
    /// In that case the method returns true.
    /// </summary>
    private bool CheckIfTagExists(string tag)
    {
      foreach(TagTreeGridItem item in m_collection)
      {
        // Compares lower-cased texts, so "Wood" counts as a duplicate of an existing "wood"; an
        // empty collection returns false.
        if (item.TagText.ToLower().Equals(tag.ToLower()))
        {
          return true;
        }
      }
      return false;
    }
    #endregion

    #region Layout
    private void InitializeLayout()
    {
      PanelWithBorder panel = new PanelWithBorder();
      panel.BorderColor = SystemColors.ControlText;
      panel.BorderThickness = 2;
      panel.BackgroundColor = SystemColors.ControlBackground;
      m_main_table = new TableLayout();
      m_main_table.Spacing = new Size(5, 5);
      m_main_table.Padding = new Padding(5);
      #region Title layout
      // The null row under the close icon takes the spare height, keeping the icon at the top of
      // its cell.
      var close_imgage_table = new TableLayout
      {
        Rows =
        {
          new TableRow(m_close_image),
          null
        }
      };

      this.m_title_layout = new TableLayout();
      m_title_layout.Spacing = new Size(10, 10);
#pragma warning disable CS0618 // Obsolete
      // The icon and close cells keep their natural width while the label cell scales to fill the
      // rest of the row.
      m_title_layout.Rows.Add(new TableRow(new TableCell(m_image, false), new TableCell(m_tag_title_label, true), new TableCell(close_imgage_table, false)));
#pragma warning restore CS0618 // Obsolete
      m_main_table.Rows.Add(m_title_layout);
      #endregion
      #region Tree Layout
      m_tree = new TreeGridView();
      // Width is already 200 from the constructor, so the grid and its single column start at that
      // width.
      m_tree.Width = Width;
      m_tree.AllowMultipleSelection = false;
      m_tree.ShowHeader = false;
      m_tree.RowHeight = 20;
      m_tree.AllowDrop = false;
      m_tree.Height = 130;
      var treeColumn = new GridColumn
      {
        DataCell = new TextBoxCell
        {
          Binding = Binding.Property<TagTreeGridItem, string>(r => r.TagText),
        },
        Editable = true,
        Sortable = true,
        AutoSize = true,
        Width = this.Width
      };
      this.m_tree.Columns.Add(treeColumn);
      m_main_table.Rows.Add(m_tree);
      #endregion
      TableLayout table = new TableLayout()
      {
        Spacing = new Size(5, 5),
        Rows =
        {
          new TableRow(new TableCell(m_add, false), new TableCell(m_remove, false), null)
        }
      };

      m_main_table.Rows.Add(table);
      m_main_table.Rows.Add(m_text_box);
      // The trailing null row absorbs extra height so the controls stay packed at the top.
      m_main_table.Rows.Add(null);

      panel.Content = m_main_table;
      this.Content = panel;

    }

    /// <summary>
    /// Creates the TreeGrid Table
    /// </summary>
    private void CreateTable()
    {
      m_collection = new TreeGridItemCollection();
      // Each tag becomes one row in list order; no duplicate check runs here, so duplicates
      // already in the list are kept.
      foreach (string tag in m_tags)
      {
        TagTreeGridItem item = new TagTreeGridItem(tag);
        m_collection.Add(item);
      }

      m_tree.DataStore = m_collection;
    }
    #endregion
    protected override void OnClosed(EventArgs e)
    {

      //Save changed tags and close
      m_tags = new List<string>();
      // Builds a fresh list from the rows in their current order and replaces the item's Tags with
      // it, so additions, removals and edits all carry over.
      foreach (TagTreeGridItem item in m_collection)
      {
        m_tags.Add(item.TagText);
      }
      m_item_data.Tags = m_tags;
      base.OnClosed(e);

    }
    protected override void OnLostFocus(EventArgs e)
    {
      base.OnLostFocus(e);
      // Closing on focus loss dismisses the popup when the user clicks elsewhere, and this also
      // saves the tags through OnClosed.
      Close();
    }
  }

  /// <summary>
  /// One grid row holding a single tag string; TagText is what the grid column binds to and what
  /// OnClosed copies back.
  /// </summary>
  class TagTreeGridItem : TreeGridItem
  {
    private string m_tag_text;
    public string TagText
    {
      get { return m_tag_text; }
      set { m_tag_text = value; }
    }

    public TagTreeGridItem(string tag_text) : base()
    {
      this.m_tag_text = tag_text;
    }
  }

}
