/*
 * A breadcrumb bar for the view model's current folder, made of a folder icon, an optional back
 * button, and one FileObjectUI per ancestor, shown root-first from left to right. CreateUI walks
 * from the current folder up through its parents to build as many segments as requested.
 * CheckIfMoreOrLessItemsFit compares the width they need with the control's width and asks for one
 * more or one fewer. IterateAndCreateUI repeats this on resize or on DisplayData until the count
 * settles. Clicking a segment makes it the current folder, and an "OnItemArrowClick" click builds
 * a context menu of that folder's files.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;
using RDK.Controls.BreadCrumb;
using BorderType = RDK.Controls.BreadCrumb.BorderType;
using RDK.DataSources;
using RDK.Panels.Libraries;
using Border = RDK.Controls.BreadCrumb.Border;
using Size = System.Drawing.Size;

using RDK.Utilities;

namespace RDK.Panels.Libraries
{
  
  internal class FolderControl : Panel
  {
    /// <summary>
    /// Result of a rebuild: whether the segment list grew, shrank, or kept its count.
    /// </summary>
    private enum ListOperation
    {
      Removed,
      Added,
      None
    }

  private BackButton m_back_button;  
  /// <summary>
  /// Spare pixels required beyond the needed width before one more segment is tried.
  /// </summary>
  private readonly int m_threshold = 70;
  readonly List<FileObjectUI> m_list;
  private FileData m_clicked_file_data;
  private bool bBackButton;
  private readonly LibrariesViewModel m_view_model;
  private TableLayout m_icon_table;
  private int m_back_button_width;
    private int m_icon_width;
    private string m_full_path;
    private int m_items_max_width;
    /// <summary>
    /// Width at the previous check. Growth is only tried while the width has not shrunk, and
    /// removal only while it has not grown, so the bar follows the direction of resizing.
    /// </summary>
    private int m_old_width;

  public event PropertyChangedEventHandler ItemClicked;

  public FolderControl(LibrariesViewModel vm)
  {
    m_view_model = vm;
    m_list = new List<FileObjectUI>();
    m_full_path = m_view_model.CurrentFolder;
  }

  /// <summary>
  /// Rereads the current folder so that a resize after navigation rebuilds from the right path.
  /// </summary>
  protected override void OnSizeChanged(EventArgs e)
  {
    m_full_path = m_view_model.CurrentFolder;
          
    IterateAndCreateUI();          
  }
  
  /// <summary>
  /// Keeps rebuilding while each rebuild adds a segment. It stops when fewer than two segments
  /// exist, when nothing changes, or when the last added segment overflows. In the overflow case
  /// one more check runs so the extra segment can be trimmed.
  /// </summary>
  public void IterateAndCreateUI()
  {   
    // When the list is empty, this first check builds the initial two segments.
    var res = ListOperation.Added == CheckIfMoreOrLessItemsFit();

          while (res)
    {
          var lc= CheckIfMoreOrLessItemsFit();
      res = ListOperation.Added == lc;
      if (m_list.Count < 2)
      {
        break;
      }

      if (lc == ListOperation.Added)
      {
        var i = m_list.Count;
        var last_item = m_list[i - 1];
        var last_width = last_item.GetMaxLength() + m_back_button_width;
        if (m_items_max_width + last_width > Width)
        {
          CheckIfMoreOrLessItemsFit();
          break;
        }
      }
                
      if (lc == ListOperation.None)
      {
        break;
      }
    }
  }

  /// <summary>
  /// Sums each segment's GetMaxLength plus the back button and icon widths. If more than
  /// m_threshold is left free, it rebuilds with one more segment; if the sum exceeds Width, it
  /// rebuilds with one fewer. Example: at width 400, a need of 300 gives 370 &lt; 400, so count+1
  /// is tried, while a need of 420 gives count-1.
  /// </summary>
  private ListOperation CheckIfMoreOrLessItemsFit()
  {
    if (m_list == null)
    {
      return ListOperation.None;
    }

    var count = m_list.Count();
    if (count > 0)
    {
      var sum = 0;
               
      m_items_max_width = 0;
      foreach (var item in m_list)
      {
        m_items_max_width += item.GetMaxLength();
        sum += item.Width;                                   
      }


      m_back_button_width = 0;
      // The back button only takes space when the last rebuild actually placed it.
      if (bBackButton)
      {
        m_back_button_width = m_back_button.Width;
      }
      m_icon_width = m_icon_table.Width;

      var leftWidth = m_back_button_width + m_icon_width;
      m_items_max_width += leftWidth;
      if (m_items_max_width + m_threshold < Width)
      {
        if (m_old_width <= Width)
        {
          m_old_width = Width;
          return CreateUI(count + 1);
        }
      }                             
      else if (m_items_max_width > Width)
      {
        if (m_old_width >= Width)
        {
          m_old_width = Width;
          return CreateUI(count - 1);
        }
      }

      m_old_width = Width;
      return ListOperation.None;

    }

    // With no segments yet, the default two are built.
    m_old_width = Width;
    if (m_list.Count == 0)
    {
      return CreateUI();
    }

    return ListOperation.None;
  }
  
  /// <summary>
  /// Starts over for a newly selected folder; clearing the list lets the first check build from
  /// scratch.
  /// </summary>
  public void DisplayData()
  {
    m_full_path = m_view_model.CurrentFolder;
    m_list.Clear();
    IterateAndCreateUI();
  }

  /// <summary>
  /// Rebuilds the whole bar. It replaces the back button and unhooks the old segments so discarded
  /// controls stop raising events, then collects the current folder and up to number_of_items-1
  /// ancestors. It returns Added, Removed or None by comparing the new segment count with the old
  /// one, and that result drives the fit loop.
  /// </summary>
  private ListOperation CreateUI(int number_of_items = 2)
  {
    var old_count = m_list.Count;
    if (m_back_button != null)
    {
      m_back_button.BackButtonClicked -= BackButtonClicked;
      m_back_button = null;
    }
    bBackButton = false;
         
    m_back_button = new BackButton(20)
    {
      BackgroundColor = SystemColors.ControlBackground,      
    };
    m_back_button.BackButtonClicked += BackButtonClicked;
    
    foreach (var item in m_list)
    {
      item.ItemClicked -= OnItemClick;
    }
    m_list.Clear();
         
    var panel = new TableLayout
                {          
                  BackgroundColor = SystemColors.ControlBackground, Spacing = new Eto.Drawing.Size(2, 0)
                };    
    // The file object is only needed to build FileData, so it is released with DeleteThis right
    // after.
    var file_object = m_view_model.NewFileObject(m_full_path);

    // With no file object for the path, the previous content stays in place and the fit loop
    // stops.
    if (file_object == null)
    {
      return ListOperation.None;
    }
    var fileData = new FileData(file_object);
    file_object.DeleteThis();
    
    var current = fileData;
    FileData parent = null;

    //Folder
    if (current.HasParent)
    {
      // The current folder is always the first segment. Each loop pass adds the next ancestor
      // until the count runs out or a root is reached.
      m_list.Add(CreateFileDataItem(current));
      number_of_items--;
      parent = m_view_model.FileDataParent(current);
      for (; number_of_items > 0; number_of_items--)
      {        
        if (parent != null)
        {
          m_list.Add(CreateFileDataItem(parent));
        }

        if (!parent.HasParent)
        {
          break;
        }
        parent = m_view_model.FileDataParent(parent);        
      }      
    }
    else
    {
      m_list.Add(CreateFileDataItem(current));
    }

    foreach (var item in m_list)
    {
      item.ItemClicked += OnItemClick;
    }

    bool bIsThereSpaceForLayoutCell = true;
          
    var margin = Width - m_back_button_width + m_icon_width;
    var sum = 0;
    if (margin > 0)
    {
      foreach (var file in m_list)
      {
        sum += file.GetMaxLength();
      }
    }
    if ((Width - sum) > 0)
      bIsThereSpaceForLayoutCell = true;
    
    
    // The icon is the current folder's image scaled to 16x16; when there is no image, the
    // ImageView stays empty.
    ImageView imageview = new ImageView();
    var image = m_view_model.FileDataImage(current);
    if (image != null)
    {
      imageview.Image = image.ToEto()
                             .WithSize(16, 16);
    }
    m_icon_table = new TableLayout()
    {
      BackgroundColor = SystemColors.ControlBackground,
      Padding = 2,
      Rows =
             {
        new TableRow(new TableCell(imageview))
      }
    };
    var tableRow0 = new TableRow();
    // Segments are stored current-first, so they are added in reverse to put the root on the left.
    // A trailing scaled cell takes up the extra width.
    if (m_list.Count > 1)
    {
      var count = m_list.Count;
      for (int i = count; i > 0; i--)
      {
        tableRow0.Cells.Add(new TableCell(m_list[i-1]));
      }

      if (bIsThereSpaceForLayoutCell)
      {
        tableRow0.Cells.Add(new TableCell()
        {
          ScaleWidth = true
        });
      }
    }

    if (m_list.Count == 1)
    {
      tableRow0.Cells.Add(new TableCell(m_list[0]));
      tableRow0.Cells.Add(null);
    }
         
    panel = new TableLayout();
    //Folder
    if (current.HasParent && parent.HasParent)
    {      
      // The back button is placed, and counted in later width checks, only when the walk stopped
      // at a folder that still has a parent, meaning some ancestors were left out.
      panel.Rows.Add(new TableRow(new TableCell(m_icon_table),
       new TableCell(m_back_button),         
       new TableCell(tableRow0){
                                 ScaleWidth = true
                               }
                                 ));
      bBackButton = true;
    }
    else
    {
      panel.Rows.Add(new TableRow(new TableCell(m_icon_table),
       new TableCell(tableRow0){
        ScaleWidth = true
      }
        
        ));
    }

    // Zero-size Border controls pad the bar above, below and beside it, and the middle row scales
    // with the panel height.
    var paddingLeft = new Border(BorderType.Top, 0);
    var paddingRight = new Border(BorderType.Bottom, 0);
    var borderLeft = new Border(BorderType.Left, 0);
    var borderRight = new Border(BorderType.Left, 0);


    var centerWith =  new TableLayout
                        {
                          Rows = {
        new TableRow(new TableCell(borderLeft), 
          new TableCell(panel){
            ScaleWidth = true
          }, 
          new TableCell(borderRight))
      }
                        };

    
    
    var content_with_padding = new TableLayout
        {
          BackgroundColor = SystemColors.ControlBackground,
          Rows =
          {
            new TableRow(paddingLeft),
            new TableRow(centerWith)
            {
              ScaleHeight = true
            },
            new TableRow(paddingRight)
          }
        };

    Content = content_with_padding;
    // This comparison with the previous count is what tells IterateAndCreateUI whether to keep
    // growing.
    if (m_list.Count == old_count)
    {
      return ListOperation.None;
    }

    if (m_list.Count > old_count)
    {
      return ListOperation.Added;
    }

    if (m_list.Count < old_count)
    {
      return ListOperation.Removed;
    }
                    
    return ListOperation.None;
  }

  private FileObjectUI CreateFileDataItem(FileData data)
  {
    var item = new FileObjectUI(data);
    var children = m_view_model.GetFolderFiles(data);
    item.HasChildren = children.Count > 0;
    item.CreateLayout();
    return item;
  }

  /// <summary>
  /// Records the clicked folder so later ItemClicked events carry it as sender. It then navigates
  /// or builds a menu depending on the forwarded click name.
  /// </summary>
  private void OnItemClick(object sender, PropertyChangedEventArgs e)
  {
    FileObjectUI foui = (FileObjectUI)sender;
    m_clicked_file_data = foui.FileData;

    if (e.PropertyName.Equals("OnItemClickSelect"))
    {
      SelectFolderDialog(foui);
    }

    if (e.PropertyName.Equals("OnItemArrowClick"))
    {
      CreateContextMenu(foui);
    }
  }

    private void BackButtonClicked(object sender, PropertyChangedEventArgs e)
    {
      OnItemClicked(e.PropertyName);
    }
        
    /// <summary>
    /// The sender is the last clicked FileData, not this control, and it stays null until a segment
    /// has been clicked.
    /// </summary>
    private void OnItemClicked([CallerMemberName] string memberName = null)
    {
      ItemClicked?.Invoke(m_clicked_file_data, new PropertyChangedEventArgs(memberName));
    }

  private void SelectFolderDialog(FileObjectUI foui)
  {
    var folder_file_data = foui.FileData;

    m_view_model.CurrentFolder = folder_file_data.FullPath;
  }

  /// <summary>
  /// Each file in the folder becomes a ContextMenuCommand inserted at index 0, so the menu lists
  /// them in the reverse of GetFolderFiles order.
  /// </summary>
  private void CreateContextMenu(FileObjectUI foui)
  {
    var context_menu = new ContextMenu();
    ContextMenu = context_menu;
    var folder_file_data = foui.FileData;
    var list =  m_view_model.GetFolderFiles(folder_file_data);
    foreach (var f in list)
    {
      context_menu.Items.Add(new ContextMenuCommand(m_view_model, f), 0);
    }


    context_menu.Closed += OnContextMenuClosed;
    context_menu.Show();
  }

  /// <summary>
  /// Detaches the menu once it closes, so the next request creates a fresh one.
  /// </summary>
  private void OnContextMenuClosed(object sender, EventArgs e)
  {
    if (ContextMenu != null)
    {
      ContextMenu.Closed -= OnContextMenuClosed;
      ContextMenu = null;
    }
  }
  }

}
