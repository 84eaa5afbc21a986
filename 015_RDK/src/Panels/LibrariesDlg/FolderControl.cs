/*
 * A breadcrumb bar for the view model's current folder. It shows the folder and as many of its
 * ancestors as fit the control's width, after the folder's icon, and adds a back button in some
 * cases. DisplayData and resizes run IterateAndCreateUI. That method calls
 * CheckIfMoreOrLessItemsFit repeatedly, and each call may call CreateUI with one item more or
 * fewer. CreateUI rebuilds the whole Content and reports how the item count changed. Select clicks
 * on an item set the current folder. Clicks named OnItemArrowClick open a menu of that item's
 * folder files.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Eto.Drawing;
using Eto.Forms;
using RDK.Controls.BreadCrumb;
using BorderType = RDK.Controls.BreadCrumb.BorderType;
using RDK.DataSources;
using RDK.Utilities;
using Rhino.UI;
using Color = Eto.Drawing.Color;
using Orientation = RDK.Controls.BreadCrumb.Orientation;

namespace RDK.Panels.LibrariesDlg
{
  internal class FolderControl : Panel
  {
    /// <summary>
    /// The result of a rebuild: whether the item list shrank, grew or kept its count.
    /// </summary>
    private enum ListOperation
    {
      Removed,
      Added,
      None
    }

    private BackButton m_back_button;
    private readonly List<FileObjectUI> m_list;
    private FileData m_clicked_file_data;
    private bool bBackButton;
    /// <summary>
    /// Pixels that must stay free beyond the needed width before one more item is tried.
    /// </summary>
    private readonly int m_threshold = 70;
    private readonly LibrariesViewModel m_view_model;
    private TableLayout m_icon_table;

    private int m_back_button_width;
    private int m_icon_width;
    
    private string m_full_path;
    
    private int m_items_max_width;
    /// <summary>
    /// Width at the previous fit check. Items are added only if the width has not decreased since
    /// then, and removed only if it has not increased.
    /// </summary>
    private int m_old_width;
    
    public event PropertyChangedEventHandler ItemClicked;
    
    public FolderControl(LibrariesViewModel vm)
    {
      m_view_model = vm;
      m_list = new List<FileObjectUI>();
      m_full_path = m_view_model.CurrentFolder();
    }

    #region Protected methods

    /// <summary>
    /// Rereads the current folder and refits the items on every resize.
    /// </summary>
    protected override void OnSizeChanged(EventArgs e)
    {
      m_full_path = m_view_model.CurrentFolder();

      IterateAndCreateUI();
    }

    #endregion

    /// <summary>
    /// Repeats the fit check while it keeps adding items. It stops when a check changes nothing,
    /// when fewer than 2 items are listed, or when the newest item no longer fits.
    /// </summary>
    public void IterateAndCreateUI()
    {
      var continue_iteration = ListOperation.Added == CheckIfMoreOrLessItemsFit();
      while (continue_iteration)
      {
        var result = CheckIfMoreOrLessItemsFit();
        continue_iteration = ListOperation.Added == result;

        if (m_list.Count < 2)
          break;

        if (result == ListOperation.Added)
        {
          int count = m_list.Count;
          FileObjectUI label = m_list[count - 1];
          // The newest item's needed width plus the back button. If the needed total plus this gap
          // exceeds Width, one more check runs, which can remove an item, and iteration ends.
          int gap = label.GetMaxLength() + m_back_button_width;
          
          if (m_items_max_width + gap > Width)
          {
            CheckIfMoreOrLessItemsFit();
            return;
          }
        }

        if (result == ListOperation.None)
          break;
      }
    }

    /// <summary>
    /// Sums GetMaxLength for each item, then adds the back button's width (if shown) and the icon's
    /// width. Example: items 54 and 68 with a 20-wide icon and no back button give 142. At Width
    /// 250, 142 + 70 &lt; 250, so if the width has not shrunk it rebuilds with count + 1. When the
    /// sum exceeds Width and the width has not grown, it rebuilds with count - 1.
    /// </summary>
    private ListOperation CheckIfMoreOrLessItemsFit()
    {
      if(m_list == null)
        return ListOperation.None;

      int count = m_list.Count();
      if (count > 0)  //non empty folder
      {
        int width = 0;

        m_items_max_width = 0;
        foreach (var item in m_list)
        {
          m_items_max_width += item.GetMaxLength();
          width += item.Width;
        }

        m_back_button_width = 0;
        if(bBackButton)
          m_back_button_width = m_back_button.Width;

        m_icon_width = m_icon_table.Width;
        int icons_back_button_width = m_back_button_width + m_icon_width;
        m_items_max_width += icons_back_button_width;
        
        if (m_items_max_width + m_threshold < Width)
      {
          if (m_old_width <= Width)
          {
            m_old_width = Width;
            return CreateUI(count + 1);
          }
        }
        else
        {
          if (m_items_max_width > Width)
          {
            if (m_old_width >= Width)
        {
              m_old_width = Width;
              return CreateUI(count - 1);
            }
        }
      }
        m_old_width = Width;
        return ListOperation.None;
    }
    
      m_old_width = Width;
      // An empty list means nothing has been built yet, so the first build asks for 2 items.
      if (m_list.Count == 0)
        return CreateUI(2);
      return ListOperation.None;
    }


    /// <summary>
    /// Clears the list so the fit starts over from a two-item build. A null folder leaves the
    /// current content in place.
    /// </summary>
    public void DisplayData()
    {
      m_full_path = m_view_model.CurrentFolder();
      if (m_full_path == null)
        return;

      m_list.Clear();
      IterateAndCreateUI();
    }

    /// <summary>
    /// Rebuilds the bar for number_of_items entries: the current folder first, then ancestors
    /// reached through FileDataParent until the count runs out or a folder with no parent is
    /// reached. The return value compares the new item count with the old one.
    /// </summary>
    private ListOperation CreateUI(int number_of_items = 2)
    {
      int Litems_old = m_list.Count;
      // The old back button is unhooked before being replaced, so the discarded instance no longer
      // calls BackButtonClicked.
      if (m_back_button != null)
      {
        m_back_button.BackButtonClicked -= BackButtonClicked;
        m_back_button = null;
      }

      bBackButton = false;
      m_back_button = new BackButton(20) { BackgroundColor = SystemColors.ControlBackground };
      m_back_button.BackButtonClicked += BackButtonClicked;

      // Items are unhooked before the list is cleared, so discarded items stop reaching
      // OnItemClick.
      foreach (var foui in m_list)
      {
        foui.ItemClicked -= OnItemClick;
      }

      m_list.Clear();
      
      var layout = new TableLayout { BackgroundColor = SystemColors.ControlBackground, Spacing = new Size(2, 0) };
      var file = m_view_model.NewFileObject(m_full_path);
      if (file == null)
        return ListOperation.None;

      var fd = new FileData(file);
      // The native file object is released as soon as FileData has been built from it.
      file.DeleteThis();
      var fd_parent_A = fd;
      FileData fd_parent_B = null;
      // Example with number_of_items 3 and a deep folder: the folder, its parent and its
      // grandparent are added. fd_parent_B ends on the great-grandparent.
      if (fd_parent_A.HasParent)
      {
        int count = number_of_items;
        m_list.Add(CreateFileDataItem(fd_parent_A));
        number_of_items--;
        fd_parent_B = m_view_model.FileDataParent(fd_parent_A);

        for (; number_of_items > 0; number_of_items--)
        {
          if (fd_parent_B != null)
            m_list.Add(CreateFileDataItem(fd_parent_B));

          if (fd_parent_B.HasParent == false)
            break;
          fd_parent_B = m_view_model.FileDataParent(fd_parent_B);
        }

      }
      else
        m_list.Add(CreateFileDataItem(fd_parent_A));

      foreach (var foui in m_list)
      {
        foui.ItemClicked += OnItemClick;
      }
      
      bool additional_space = true;
      int rem_image_area = Width - m_back_button_width + m_icon_width;
      int total_label_area = 0;
      if (rem_image_area > 0)
      {
        foreach (var foui in m_list)
        {
          total_label_area += foui.GetMaxLength();
        }
      }

      if (Width - total_label_area > 0)
        additional_space = true;

      // The current folder's image is scaled to 16 by 16. With no image, the view stays empty.
      var icon = new ImageView();
      var image = m_view_model.FileDataImage(fd_parent_A);
      if (image != null)
      {
        icon.Image = image.ToEto().WithSize(16, 16);
      }
      m_icon_table = new TableLayout()
      {
        BackgroundColor = SystemColors.ControlBackground,
        Padding = 2,
        Rows = {new TableRow(new TableCell(icon))}
      };
      TableRow row = new TableRow();
      if (m_list.Count > 1)
      {
        int N = m_list.Count;
        // m_list runs from the current folder outward, so cells are added in reverse. The
        // outermost ancestor ends up leftmost and the current folder rightmost.
        for (int i = N; i > 0; i--)
          row.Cells.Add(new TableCell(m_list[i - 1]));

        if (additional_space)
          row.Cells.Add(new TableCell { ScaleWidth = true });
      }

      // A single item is followed by a null cell.
      if (m_list.Count == 1)
      {
        row.Cells.Add(new TableCell(m_list[0]));
        row.Cells.Add(null);
      }

      layout = new TableLayout();
      // The back button is added only when fd_parent_B, the last ancestor the walk reached, still
      // has a parent. bBackButton then makes the next fit check count the button's width.
      if (fd_parent_A.HasParent && fd_parent_B.HasParent)
      {
        layout.Rows.Add(new TableRow(new TableCell(m_icon_table), new TableCell(m_back_button), new TableCell(row, true)));
        bBackButton = true;
      }
      else
        layout.Rows.Add(new TableRow(new TableCell(m_icon_table), new TableCell(row, true)));
      Border top_b = new Border(BorderType.Top);
      Border bottom_b = new Border(BorderType.Bottom);
      Border left_b = new Border(BorderType.Left);
      Border right_b = new Border(BorderType.Left);
      var back_layout_tab = new TableLayout
      {
        Rows =
        {
          new TableRow
          {
            Cells =
            {
              new TableCell(left_b),
              new TableCell(layout, true),
              new TableCell(right_b)
            }
          }
        }
      };

      // The inner layout is framed by border controls on the left, right, top and bottom.
      var p = new TableLayout
      {
        BackgroundColor = SystemColors.ControlBackground,
        Rows =
        {
          new TableRow(top_b),
          new TableRow(back_layout_tab) { ScaleHeight = true },
          new TableRow(bottom_b)
        }
      };
      Content = p;

      if (m_list.Count == Litems_old)
        return ListOperation.None;
      else if (m_list.Count > Litems_old)
        return ListOperation.Added;
      else if (m_list.Count < Litems_old)
        return ListOperation.Removed;
      else
        return ListOperation.None;
    }

    /// <summary>
    /// HasChildren depends on whether GetFolderFiles returns any entries. CreateLayout runs again
    /// so the arrow cell appears when needed.
    /// </summary>
    private FileObjectUI CreateFileDataItem(FileData data)
    {
      var foui = new FileObjectUI(data);
      var folder_files = m_view_model.GetFolderFiles(data);
      foui.HasChildren = folder_files.Count > 0;
      foui.CreateLayout();
      return foui;
    }

    #region Events handlers
    /// <summary>
    /// Stores the clicked item's data, which later ItemClicked events, including those from the
    /// back button, send as their sender.
    /// </summary>
    private void OnItemClick(object sender, PropertyChangedEventArgs e)
    {
      FileObjectUI foui = (FileObjectUI)sender;
      m_clicked_file_data = foui.FileData;
      if (e.PropertyName.Equals("OnItemClickSelect"))
        SelectFolderDialog(foui);
      if(e.PropertyName.Equals("OnItemArrowClick"))
        CreateContextMenu(foui);
    }

    private void BackButtonClicked(object sender, PropertyChangedEventArgs e)
    {
      OnItemClicked(e.PropertyName);
    }

    private void OnItemClicked([System.Runtime.CompilerServices.CallerMemberName] string memberName = null)
    {
      // The sender is the last clicked FileData, or null before any item has been clicked.
      ItemClicked?.Invoke(m_clicked_file_data, new PropertyChangedEventArgs(memberName));
    }

    private void SelectFolderDialog(FileObjectUI foui)
    {
      var data = foui.FileData;
      m_view_model.SetCurrentFolder(data.FullPath);
    }

    /// <summary>
    /// Builds a new menu with one ContextMenuCommand per folder file, each of which navigates to
    /// that file. The menu is assigned to ContextMenu and shown at once.
    /// </summary>
    private void CreateContextMenu(FileObjectUI foui)
    {
      var context = new ContextMenu();
      ContextMenu = context;
      var data = foui.FileData;
      var folder_files = m_view_model.GetFolderFiles(data);
      foreach (var folder_file in folder_files)
      {
        context.Items.Add(new ContextMenuCommand(m_view_model, folder_file));
       }
      context.Closed += OnContextMenuClosed;
      context.Show();
    }

    /// <summary>
    /// Unhooks and clears the menu once it closes, so the next arrow click builds a new one.
    /// </summary>
    private void OnContextMenuClosed(object sender, EventArgs e)
    {
      if (ContextMenu != null)
      {
        ContextMenu.Closed -= OnContextMenuClosed;
        ContextMenu = null;
      }
    }
    #endregion
  }
}
