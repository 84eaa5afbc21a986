/*
 * Draws a breadcrumb bar for the view model's current folder: its icon, an optional back button,
 * then the folder and as many ancestors as fit, with the outermost on the left. Size changes and
 * DisplayData run IterateAndCreateUI, which asks CheckIfMoreOrLessItemsFit whether the measured
 * crumbs leave room for one more or overflow, and that method calls CreateUI to rebuild the whole
 * layout with one item more or fewer. Widths measured on the last build and m_old_width carry
 * state between calls. Clicking a crumb makes it current, its arrow lists its contents, and the
 * back button sets the folder to "/".
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;
using RDK.Controls.BreadCrumb;
using BorderType = RDK.Controls.BreadCrumb.BorderType;
using RDK.DataSources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using LibrariesViewModelOld = RDK.Panels.LibrariesDlg.LibrariesViewModelOld;

namespace RDK.Panels.LibsFileExp
{
  class FolderControl: Panel
  {
    private BackButton m_back_button;

    /// <summary>
    /// Crumbs of the last build: the current folder is at index 0 and each following entry is the
    /// parent of the one before.
    /// </summary>
    private  readonly List<FileObjectUI> m_list = new List<FileObjectUI>();
    private FileData m_clicked_file_data;
    private  readonly LibrariesViewModelOld m_view_model;

    private TableLayout m_icon_table;
    private  readonly int m_threshold = 70;
    int m_last_layout_width = -1;
    int m_back_button_width;
    int m_icon_width;
    string m_full_path;
    /// <summary>
    /// True when the last build placed the back button, so the next fit check counts its width.
    /// </summary>
    bool bBackButton = false;
    const int SIZE_CHANGE_THRESHOLD = 2;

    int m_items_max_width;
    /// <summary>
    /// Width at the previous fit check; growing is allowed only while the width has not shrunk, and
    /// shrinking only while it has not grown, which keeps the bar from flipping between two counts.
    /// </summary>
    int m_old_width = 0;
    public FolderControl(LibrariesViewModelOld vm)
    {
      m_view_model = vm;
      m_full_path = m_view_model.CurrentFolder();
    }

    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);

      // Skips a zero width and small jitter: with the last layout at 300, a width of 302 is
      // ignored and 303 triggers a rebuild.
      if (Width <= 0 || Math.Abs(Width - m_last_layout_width) <= SIZE_CHANGE_THRESHOLD)
        return;
      
      m_last_layout_width = Width;
      m_full_path = m_view_model.CurrentFolder();
      IterateAndCreateUI();
    }

    public void IterateAndCreateUI()
    {
      // Adds crumbs one rebuild at a time while each check reports Added; stops when nothing
      // changes, when fewer than two crumbs exist, or when the newest crumb would overflow.
      var iterate = ListOperation.Added == CheckIfMoreOrLessItemsFit();

      while (iterate)
      {
        var op = CheckIfMoreOrLessItemsFit();
        iterate = ListOperation.Added == op;
        if (m_list.Count < 2)
          break;

        if (op == ListOperation.Added)
        {
          // m_items_max_width still holds the total measured before this rebuild, so adding the
          // new outermost crumb and the back button estimates the new total; on overflow one more
          // check re-measures and can remove a crumb.
          var idx = m_list.Count;
          var last = m_list[idx - 1];
          var len = last.GetMaxLength() + m_back_button_width;
          if (m_items_max_width + len > Width)
          {
            CheckIfMoreOrLessItemsFit();
            return;
          }
        }

        if (op == ListOperation.None) 
          break;
      }
    }
    private ListOperation CheckIfMoreOrLessItemsFit()
    {
      if (m_list == null)
        return ListOperation.None;

      // Example: three crumbs of 100 each, a 20-wide back button and a 20-wide icon sum to 340; at
      // width 500, 340 + 70 < 500 gives a rebuild with four items, while at width 300, 340 > 300
      // gives a rebuild with two, if the width has not moved the other way.
      var n_items = m_list.Count();
      if (n_items > 0)
      {   
        m_items_max_width = 0;
        var w = 0;
        foreach (var foui in m_list)
        {
          m_items_max_width += foui.GetMaxLength();
          w += foui.Width;
        }
        m_back_button_width = 0;
        if (bBackButton) // has parent
          m_back_button_width = m_back_button.Width;
        m_icon_width = m_icon_table.Width;
        var sum = m_back_button_width + m_icon_width;

        m_items_max_width += sum;

        if (m_items_max_width + m_threshold < Width)
        {
          if (m_old_width <= Width)
          {
            m_old_width = Width;
            return CreateUI(n_items + 1);
          }
        }
        else
        if (m_items_max_width > Width)
        {
         if (m_old_width >= Width)
          {
            m_old_width = Width;
        return CreateUI(n_items - 1);
          }
        }

        m_old_width = Width;
        return ListOperation.None;
      }

      m_old_width = Width;
      // Empty length -- creates bread crumb with two items
      if (m_list.Count == 0)
        return CreateUI(2);

      return ListOperation.None;
    }


    ///<summary>
    /// Completely redisplays the data - including reloading images and building UI
    ///</summary>
    public void DisplayData()
    {
      // Clearing the list sends the next fit check into its empty branch, so the bar starts again
      // from two items and then grows to fit.
      m_full_path = m_view_model.CurrentFolder();
      m_list.Clear();
      IterateAndCreateUI();
    }

    /// <summary>
    /// Returns Added, Removed or None by comparing the new crumb count with the count before the
    /// rebuild; IterateAndCreateUI uses this to decide whether to keep going.
    /// </summary>
    private ListOperation CreateUI(int number_of_items = 2)
    {
      var old_list_count = m_list.Count;

      if (m_back_button != null)
      {
        m_back_button.BackButtonClicked -= BackButtonClicked;
        m_back_button = null;
      }

      bBackButton = false;
      m_back_button = new BackButton(20) { BackgroundColor = SystemColors.ControlBackground };
      m_back_button.BackButtonClicked += BackButtonClicked;

      foreach (var foui in m_list)
        foui.ItemClicked -= OnItemClick;
      
      m_list.Clear();
      var vert = new TableLayout { BackgroundColor = SystemColors.ControlBackground, Spacing = new Size(2, 0) };
      var folder = m_view_model.NewFileObject(m_full_path);
      // If no file object can be made for the path, the old layout stays on screen while m_list is
      // already empty.
      if (folder == null)
        return ListOperation.None;

      var folder_data = new FileData(folder);
      folder.DeleteThis();

      var parent_data = folder_data;
      FileData grand_parent_data = null;
      if (parent_data.HasParent)
      {
        var n_items = number_of_items;

        // The current folder takes one of the requested slots; the loop then walks up parent by
        // parent and ends early at an ancestor without a parent, so a request can yield fewer
        // items.
        m_list.Add(CreateFileDataItem(parent_data));
        number_of_items--;

        grand_parent_data = m_view_model.FileDataParent(parent_data);

        for (; number_of_items > 0; number_of_items--)
        {
          if (grand_parent_data != null)
            m_list.Add(CreateFileDataItem(grand_parent_data));
          if (!grand_parent_data.HasParent)
            break;
          grand_parent_data = m_view_model.FileDataParent(grand_parent_data);
        }
      }
      else
        m_list.Add(CreateFileDataItem(parent_data));
      
      foreach (var foui in m_list)
        foui.ItemClicked += OnItemClick;
      var add_item = true;

      var length = Width - m_back_button_width + m_icon_width;
      var max_len = 0;
      if (length > 0)
      {
        foreach (var ch in m_list)
          max_len += ch.GetMaxLength();
      }
      if ((Width - max_len) > 0)
        add_item = true;

      var image_view = new ImageView();

      var img = m_view_model.FileDataImage(parent_data);
      if (img != null)
        image_view.Image = img.ToEto().WithSize(16, 16);

      m_icon_table = new TableLayout
      {
        BackgroundColor = SystemColors.ControlBackground,
        Padding = new Padding(2),
        Rows =
        {
          new TableRow(new TableCell(image_view, false))
        }
      };

      // Cells are added from the end of the list so the outermost ancestor is leftmost and the
      // current folder rightmost, followed by an empty trailing cell.
      var row = new TableRow();
      if (m_list.Count > 1)
      {
        var count = m_list.Count;
        for (int i = count; i > 0; i--)
          row.Cells.Add(new TableCell(m_list[i-1], false));

        if (add_item)
          row.Cells.Add(new TableCell(null, true));
      }
      if (m_list.Count == 1)
      {
        row.Cells.Add(new TableCell(m_list[0], false));
        row.Cells.Add(null);
      }

      vert = new TableLayout();
      // The back button is placed only when the last ancestor fetched still has a parent; when the
      // current folder has no parent, && stops before grand_parent_data, which was never assigned,
      // is read.
      if (parent_data.HasParent && grand_parent_data.HasParent)
      {
        vert.Rows.Add(new TableRow(new TableCell(m_icon_table, false), new TableCell(m_back_button, false), new TableCell(row, true)));
        bBackButton = true;
      }
      else
        vert.Rows.Add(new TableRow(new TableCell(m_icon_table, false), new TableCell(row, true)));

      var boTop = new Border(BorderType.Top, 0);
      var boBottom = new Border(BorderType.Bottom, 0);
      var boLeft = new Border(BorderType.Left, 0);
      var boRight = new Border(BorderType.Left, 0);

      var table = new TableLayout 
      {
        Rows =
        {
          new TableRow(new TableCell(boLeft, false), new TableCell(vert, true), new TableCell(boRight, false))
        }
      };

      var layout = new TableLayout
      { BackgroundColor = SystemColors.ControlBackground,
        Rows =
        {
          new TableRow(new TableCell(boTop)),
          new TableRow(new TableCell(table, true)) { ScaleHeight = true }, 
          new TableRow(new TableCell(boBottom))
        }
      };
      
      Content = layout;

      if (m_list.Count == old_list_count)
        return ListOperation.None;
      if (m_list.Count > old_list_count)
        return ListOperation.Added;
      if (m_list.Count < old_list_count)
        return ListOperation.Removed;

      return ListOperation.None;
    }
    FileObjectUI CreateFileDataItem(FileData data)
    {
      var foui = new FileObjectUI(data);
      var files = m_view_model.GetFolderFiles(data);
      foui.HasChildren = files.Count > 0;
      foui.CreateLayout();
      return foui;
    }


    void OnItemClick(object sender, PropertyChangedEventArgs e)
    {
      var foui = (FileObjectUI)sender;
      m_clicked_file_data = foui.FileData;
      // The property name tells which part of the crumb was clicked: "OnItemClickSelect" makes the
      // folder current, and "OnItemArrowClick" opens a menu of its contents.
      if (e.PropertyName.Equals("OnItemClickSelect"))
        SelectFolderDialog(foui);
      if (e.PropertyName.Equals("OnItemArrowClick"))
        CreateContextMenu(foui);
    }
    void BackButtonClicked(object sender, PropertyChangedEventArgs e)
    {
      m_view_model.SetCurrentFolder("/");
    }

    /// <summary>
    /// Raises ItemClicked with the last clicked FileData as sender; CallerMemberName fills the
    /// property name with the calling method's name.
    /// </summary>
    void OnItemClicked([System.Runtime.CompilerServices.CallerMemberName] string memberName = null)
    {
      ItemClicked?.Invoke(m_clicked_file_data, new PropertyChangedEventArgs(memberName));
    }
    void SelectFolderDialog(FileObjectUI foui)
    {
      var fd = foui.FileData;
      m_view_model.SetCurrentFolder(fd.FullPath);
    }

    void CreateContextMenu(FileObjectUI foui)
    {
      var contextMenu = new ContextMenu();
      // The menu is stored in the control's ContextMenu so OnContextMenuClosed can find it,
      // unsubscribe and clear it; each entry wraps one file returned for the clicked folder.
      ContextMenu = contextMenu;

      var fd = foui.FileData;
      var files = m_view_model.GetFolderFiles(fd);
      foreach (var value in files)
        contextMenu.Items.Add(new ContextMenuCommand(m_view_model, value));

      contextMenu.Closed += OnContextMenuClosed;
      contextMenu.Show();
    }

    void OnContextMenuClosed(object sender, EventArgs e)
    {
      if (ContextMenu != null)
      {
        ContextMenu.Closed -= OnContextMenuClosed;
        ContextMenu = null;
      }
    }

    private enum ListOperation
    {
      Removed, Added, None
    }

    public  event PropertyChangedEventHandler ItemClicked;
  }
}
