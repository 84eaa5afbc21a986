/*
 * Computes the control's layout. CreateUI rebuilds the drawn items from the view model's
 * collection on the UI thread. List and tree modes stack full-width rows, with tree mode recursing
 * into expanded children at growing indent, and drop-down mode puts the add and assign-by rows
 * first. Grid mode packs fixed-size cells into rows and places an add button after the last cell.
 * Each pass sets the control's height to the content height, then clears hotness so the next paint
 * treats every visible item as new.
 */
using Eto.Drawing;
using Eto.Forms;
using RDK.Controls.ThumbnailUI;
using RDK.DataSources;
using RDK.DragDrop;
using RDK.Utilities;
using Rhino.Render;
using Rhino.Render.DataSources;
using Rhino.UI;
using Rhino.UI.Controls;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace RDK.Controls.Thumbnaillist
{
  partial class ThumbnailViewEx
  {
    #region CALCULATE HEIGHTS

    /// <summary>
    /// Height needed by a drop-down list: one add row, two assign-by rows when they are included,
    /// and one row per visible top-level item. Each row is the list item height plus spacing;
    /// before any list layout has run, the thumbnail height stands in for the item height. Example:
    /// 3 visible items with assign-bys and 40-pixel rows give 6*41 = 246. Outside drop-down mode
    /// the count stays 0, and so does the height.
    /// </summary>
    public int CalculateHeight()
    {
      int hm = 0;

      if (DropDownUI)
      {
        hm++;

        if (IncludeAssignBys)
        {
          hm++;
          hm++;
        }

        ObservableCollection<InternalThumbData> collection = GetContentsFromViewModel();

        int count = collection.Count;
        for (int index = 0; index < count; index++)
        {
          if (!collection[index].Hidden)
          {
            hm++;
          }
        }
      }

      int item_height = m_list_item_height > 0 ? m_list_item_height : m_thumbnailsize.Height;
      return hm * (item_height) + (hm * m_space_between_items);
    }

    #endregion

    #region UPDATE SCROLL VIEW
    public void UpdateScrollView()
    {
    }
    #endregion

    #region UPDATE TEXT & BACKGROUND COLORS
    #endregion

    #region EVALUATE NAMES BELOW

    /// <summary>
    /// Decides whether names go below the thumbnails in list and tree rows. An explicit override
    /// wins. A zero control or thumbnail width answers false, so an unsized control doesn't keep
    /// rebuilding. Otherwise names go below when the space left beside the thumbnail, after the
    /// deepest visible tree indent, is under MinNameWidth.
    /// </summary>
    private bool EvaluateNamesBelow(ObservableCollection<InternalThumbData> collection)
    {
      if (m_mode != ThumbnailUI.IRhRdkThumbnailList_Modes.List && m_mode != ThumbnailUI.IRhRdkThumbnailList_Modes.Tree)
      {
        return false;
      }

      if (m_names_below_override.HasValue)
      {
        return m_names_below_override.Value;
      }

      if (this.Width <= 0 || m_thumbnailsize.Width <= 0)
      {
        return false; // Anti-loop
      }

      var tree_indent = (m_mode == ThumbnailUI.IRhRdkThumbnailList_Modes.Tree) ? DeepestVisibleIndent(collection, 1) : 0;

      return NameSpace(tree_indent) < MinNameWidth;
    }

    /// <summary>
    /// Width left for a name: the control width minus the thumbnail cells (two for environments
    /// outside drop-downs), 20 pixels per indent level, a 15-pixel margin and a trailing area of 20
    /// pixels (40 in drop-downs). Example: width 200, a 48-pixel thumbnail and tree indent 2 give
    /// 200-88-15-20 = 77, which is above the Windows minimum of 60 and below the other platforms'
    /// 100.
    /// </summary>
    private float NameSpace(int indent)
    {
      int thumb_cells = (Kind == RenderContentKind.Environment && !DropDownUI) ? 2 : 1;
      int trailing_width = DropDownUI ? 40 : 20;

      float nameSpace = ((m_thumbnailsize.Width * thumb_cells) + (indent * 20));
      return (this.Width - nameSpace - 15 - trailing_width);
    }

    /// <summary>
    /// Lets a host fix the names-below decision for a given row width, using the drop-down trailing
    /// width and no indent. The layout is rebuilt only when the new decision differs from the
    /// current one. Example: row 180 with a 48-pixel thumbnail leaves 77, so names stay beside on
    /// Windows and go below elsewhere. Non-positive sizes are ignored.
    /// </summary>
    internal void SetNamesBelowForWidth(int row_width, int thumb_width)
    {
      if (row_width <= 0 || thumb_width <= 0)
      {
        return;
      }

      bool name_below = row_width - thumb_width - 15 - 40 < MinNameWidth;
      if (m_names_below_override.HasValue && m_names_below_override.Value == name_below)
      {
        return;
      }

      m_names_below_override = name_below;
      if (name_below != m_names_below)
      {
        CreateUI(Guid.Empty);
      }
    }

    /// <summary>
    /// Depth of the deepest child reachable through visible, expanded items, counting from indent
    /// for the top level. A top level with nothing expanded gives 1, and one expanded parent with
    /// children gives 2.
    /// </summary>
    private int DeepestVisibleIndent(IEnumerable<InternalThumbData> items, int indent)
    {
      int max_indent = indent;
      if (items == null)
      {
        return max_indent;
      }

      foreach (var item in items)
      {
        if (item == null || item.Hidden || !item.Expanded || item.Children == null || item.Children.Count == 0)
        {
          continue;
        }

        max_indent = Math.Max(max_indent, DeepestVisibleIndent(item.Children, indent + 1));
      }

      return max_indent;
    }
    #endregion

    #region CREATE UI

    public void CreateUI(Guid item_to_expand, bool bInvalidate = true)
    {
      // Use AsyncInvoke here because the UI thread may not be ready yet
      // (e.g. if this CreateUI is called from a handler thread.)
      Application.Instance.AsyncInvoke(new Action(() =>
      {
        // The visible rectangle is read when the queued action runs, so it reflects the size at
        // that moment rather than at the call.
        Rectangle visible_rect = GetVisibleRect();
        CreateUI(visible_rect, item_to_expand, bInvalidate);
      })
      );
    }

    /// <summary>
    /// Maps data back to its drawn item. Outside tree mode only top-level contents are found, using
    /// their index in the collection shifted past the leading special rows. Tree mode searches by
    /// content Id, because child rows sit between the top-level rows. Returns null when nothing
    /// matches.
    /// </summary>
    private NewItemEx GetItemExFromUICollection(InternalThumbData data)
    {
      ObservableCollection<InternalThumbData> collection = GetContentsFromViewModel();
      NewItemEx thumbEx = null;
      if (data.Content != null)
      {
        int this_index = -1;
        if (m_mode != ThumbnailUI.IRhRdkThumbnailList_Modes.Tree)
        {
          if (data.Content.TopLevel == true)
          {
            this_index = collection.IndexOf(data);
            if (this_index > -1 && this_index < m_collection_items.Count)
            {
              thumbEx = (NewItemEx)m_collection_items[this_index + m_extra_added_items];
            }
          }
        }
        else
        {
          // We need to iterate childs too...
          var content_id = data.Content.Id;
          foreach (NewItemEx item in m_collection_items)
          {
            if (item.InternalThumbData != null && item.InternalThumbData.Content.Id.Equals(content_id))
            {
              thumbEx = item;
              break;
            }
          }
        }
      }

      return thumbEx;
    }

    /// <summary>
    /// Shared recursion state for AddChild: the current tree depth, and the count of visible rows
    /// placed so far, which sets each row's Y.
    /// </summary>
    private int indent = 0;
    private int total_number_of_items = 0;

    /// <summary>
    /// Appends a data item's children depth-first directly after it. Hidden children, and children
    /// of a collapsed parent, are added with an empty rectangle and marked hidden, so hit tests and
    /// painting skip them; their own children are not added. Visible children of an expanded parent
    /// take the next row position and recurse with indent one deeper.
    /// </summary>
    private void AddChild(Rectangle visible_rect, InternalThumbData data, Guid item_to_expand_guid)
    {
      if (data.Children != null)
      {
        indent++;

        foreach (InternalThumbData child in data.Children)
        {
          bool expanded = child.Expanded;
          var child_id = child.Id;
          if (item_to_expand_guid.Equals(child_id))
          {
            expanded = true;
          }

          NewItemEx thumb = new NewItemEx(m_mode)
          {
            IsHot = false, // fixes bug that it's drawn if it's outside the visible rect
            ThumbSize = m_thumbnailsize,
            SizeMode = m_size_mode,
            InternalThumbData = child,
            Name = child.Name,
            ShowLabel = false,
            DrawUnits = m_show_units,
            InUse = child.InUse,
            Image = child.Image,
            Expanded = expanded,
            Indent = indent,
            NameBelow = m_names_below,
            TinyIcons = child.TinyIcons,
            ItemType = DropDownUI ? ItemType.DropDownItem : ItemType.Normal,
            Kind = Kind
          };

          m_collection_items.Add(thumb);

          if (child.Hidden) // The camera may be hidden in viewports when we create.
          {
            // Give these an empty rectangle so we can spot them later.
            thumb.Rect = Rectangle.Empty;
            thumb.Hidden = true;
          }
          else
          {
            if (!data.Expanded)
            {
              thumb.Rect = Rectangle.Empty;
              thumb.Hidden = true;
            }
            else
            {
              // Row Y is the number of rows placed so far, special rows included, times row height
              // plus spacing; row 5 with 40-pixel rows and spacing 1 is at Y=205.
              thumb.Rect = new Rectangle(0, ((total_number_of_items + m_extra_added_items) * m_list_item_height) + ((total_number_of_items + m_extra_added_items) * m_space_between_items), this.Width, m_list_item_height);

              if (thumb.Rect.Intersects(visible_rect))// RhRdkThumbnailList_NewImages\\
              {
                thumb.IsHot = true;
              }

              thumb.Row = (m_extra_added_items + total_number_of_items);
              thumb.Column = 0;
              thumb.IndexInRow = 0;
              total_number_of_items++;
              AddChild(visible_rect, child, item_to_expand_guid);
            }
          }
        }

        indent--;
      }
    }

    private void CreateUI(Rectangle visible_rect, Guid item_to_expand, bool bInvalidate = true)
    {
      // Pending previews are dropped first because the items they refer to are about to be
      // replaced. When the visible rectangle is still empty, the list is left empty and nothing is
      // laid out.
      ObservableCollection<InternalThumbData> collection = GetContentsFromViewModel();

      if (m_preview_timer != null)
      {
        m_preview_timer.Stop();
        preview_list.Clear();
      }

      if (collection == null) { return; }

      m_collection_items = new ArrayList();

      if (visible_rect == Rectangle.Empty)
      {
        return;
      }

      m_visible_rectavailable = true;
      m_extra_added_items = 0;

      #region TREE/LIST
      if (m_mode == ThumbnailUI.IRhRdkThumbnailList_Modes.List || m_mode == ThumbnailUI.IRhRdkThumbnailList_Modes.Tree)
      {
        // The row height grows by the label height when names go below the thumbnail.
        m_names_below = EvaluateNamesBelow(collection);
        m_list_item_height = m_thumbnailsize.Height + (m_names_below ? NewItemEx.LabelHeight : 0);

        // Add "button" item for texture IDragDropData2 collections.
        m_add_button_item = null;
        m_layer_item = null;
        m_parent_item = null;
        // Drop-down lists start with the add row and, when included, the layer and parent rows.
        // m_extra_added_items counts them so the data rows are placed after them.
        if (DropDownUI)
        {
          m_add_button_item = new NewItemEx(ThumbnailUI.IRhRdkThumbnailList_Modes.List)
          {
            IsHot = true, // Always and de facto.
            ThumbSize = m_thumbnailsize,
            SizeMode = m_size_mode,
            InternalThumbData = null,
            Name = "",
            ShowLabel = false,
            DrawUnits = false,
            InUse = false,
            Selected = false,
            Image = null,
            Kind = Kind,
            NameBelow = m_names_below,
            ItemType = ItemType.AddButtonItem
          };
          m_add_button_item.Rect = new Rectangle(0, (m_extra_added_items * m_list_item_height) + (m_extra_added_items * m_space_between_items), this.Width, m_list_item_height);

          if (m_add_button_item.Rect.Intersects(visible_rect))// RhRdkThumbnailList_NewImages\
          {
            m_add_button_item.IsHot = true;
          }

          m_add_button_item.Row = m_extra_added_items;
          m_add_button_item.Column = 0;
          m_add_button_item.IndexInRow = 0;
          m_extra_added_items++;
          m_collection_items.Add(m_add_button_item);

          // Assign by items are after add button item.
          if (IncludeAssignBys)
          {
            m_layer_item = new NewItemEx(ThumbnailUI.IRhRdkThumbnailList_Modes.List)
            {
              IsHot = true, // Always and de facto.
              ThumbSize = m_thumbnailsize,
              SizeMode = m_size_mode,
              InternalThumbData = null,
              Name = AssignByLayerName,
              ShowLabel = false,
              DrawUnits = false,
              InUse = false,
              Selected = false,
              Image = Rhino.Resources.Assets.Rhino.Eto.Bitmaps.TryGet(Rhino.Resources.ResourceIds.LayerSvg, new Eto.Drawing.Size(m_thumbnailsize.Width, m_thumbnailsize.Height)),
              ItemType = ItemType.AssignByLayer,
              Kind = Kind,
              NameBelow = m_names_below
            };
            m_layer_item.Rect = new Rectangle(0, (m_extra_added_items * m_list_item_height) + (m_extra_added_items * m_space_between_items), this.Width, m_list_item_height);

            if (m_layer_item.Rect.Intersects(visible_rect))// RhRdkThumbnailList_NewImages\
            {
              m_layer_item.IsHot = true;
            }

            m_layer_item.Row = m_extra_added_items;
            m_layer_item.Column = 0;
            m_layer_item.IndexInRow = 0;
            m_extra_added_items++;

            m_parent_item = new NewItemEx(ThumbnailUI.IRhRdkThumbnailList_Modes.List)
            {
              IsHot = true, // Always and de facto.
              ThumbSize = m_thumbnailsize,
              SizeMode = m_size_mode,
              InternalThumbData = null,
              Name = AssignByParentName,
              ShowLabel = false,
              DrawUnits = false,
              InUse = false,
              Selected = false,
              Image = Rhino.Resources.Assets.Rhino.Eto.Bitmaps.TryGet(Rhino.Resources.ResourceIds.UsertextMatchSvg, new Eto.Drawing.Size(m_thumbnailsize.Width, m_thumbnailsize.Height)),
              ItemType = ItemType.AssignByParent,
              Kind = Kind,
              NameBelow = m_names_below
            };
            m_parent_item.Rect = new Rectangle(0, (m_extra_added_items * m_list_item_height) + (m_extra_added_items * m_space_between_items), this.Width, m_list_item_height);

            if (m_parent_item.Rect.Intersects(visible_rect))// RhRdkThumbnailList_NewImages\
            {
              m_parent_item.IsHot = true;
            }

            m_parent_item.Row = m_extra_added_items;
            m_parent_item.Column = 0;
            m_parent_item.IndexInRow = 0;
            m_extra_added_items++;

            m_collection_items.Add(m_layer_item);
            m_collection_items.Add(m_parent_item);
          }
        }

        int screen_height = 0;
        int count = collection.Count;
        total_number_of_items = 0;
        if (m_mode == ThumbnailUI.IRhRdkThumbnailList_Modes.Tree)
        {
          // Tree top-level rows start at indent 1, so AddChild's children land at 2 and deeper.
          indent = 1;
        }
        else
        {
          indent = 0;
        }

        for (int index = 0; index < count; index++)
        {
          bool expanded = collection[index].Expanded;
          var id = collection[index].Id;
          // The requested item is also expanded in its data, so the expansion persists across
          // rebuilds.
          if (item_to_expand.Equals(id))
          {
            collection[index].Expanded = true;
            expanded = true;
          }

          NewItemEx item = new NewItemEx(m_mode)
          {
            IsHot = false, // fixes bug that it's drawn if it's outside the visible rect
            ThumbSize = m_thumbnailsize,
            SizeMode = m_size_mode,
            InternalThumbData = collection[index],
            Name = collection[index].Name,
            ShowLabel = false,
            DrawUnits = m_show_units,
            InUse = collection[index].InUse,
            Image = collection[index].Image,
            Expanded = expanded,
            Indent = indent,
            NameBelow = m_names_below,
            TinyIcons = collection[index].TinyIcons,
            ItemType = DropDownUI ? ItemType.DropDownItem : ItemType.Normal,
            Kind = Kind
          };

          m_collection_items.Add(item);

          if (collection[index].Hidden) // The camera may be hidden in viewports when we create.
          {
            // Give these an empty rectangle so we can spot them later.
            item.Rect = Rectangle.Empty;
            item.Hidden = true;
          }
          else
          {
            item.Rect = new Rectangle(0, ((total_number_of_items + m_extra_added_items) * m_list_item_height) + ((total_number_of_items + m_extra_added_items) * m_space_between_items), this.Width, m_list_item_height);

            if (item.Rect.Intersects(visible_rect))// RhRdkThumbnailList_NewImages\
            {
              item.IsHot = true;
            }

            item.Row = m_extra_added_items + total_number_of_items;
            item.Column = 0;
            item.IndexInRow = 0;

            total_number_of_items++;

            indent = 1;
            if (m_mode == ThumbnailUI.IRhRdkThumbnailList_Modes.Tree)
            {
              AddChild(visible_rect, collection[index], item_to_expand);
            }
          }
        }

        // Special rows count toward the total height.
        total_number_of_items += m_extra_added_items;

        screen_height = total_number_of_items * (m_list_item_height) + (total_number_of_items * m_space_between_items);

        // Add "button" item for texture popup collections.
        //
        if (!HideAddButton && !DropDownUI)
        {
          // Outside drop-downs the add button sits one spacing below the last row and reserves 24
          // extra pixels of height.
          m_AddButton = new AddButtonDrawLogic();
          m_AddButton.Rect = new Rectangle(m_space_between_items, screen_height + m_space_between_items, m_add_button_width, m_add_button_height);
          screen_height += m_thumbview_addbutton_height;
        }

        SetHeight(screen_height);

        // Hot flags set during layout are cleared, so the following paint treats every visible
        // item as new and loads its preview and selection state.
        ClearItemHotness();

        if (bInvalidate)
        {
          Invalidate();
        }
      }
      #endregion

      #region GRID
      if (m_mode == ThumbnailUI.IRhRdkThumbnailList_Modes.Grid)
      {
        int screen_height = 0;
        int count = collection.Count;
        int thumbnail_and_padding = m_space_between_items + m_thumbnailsize.Width;
        if (thumbnail_and_padding == 0)
        {
          return;
        }

        // Number of columns that fit the visible width; for example, 200 pixels with 48-pixel
        // thumbnails and spacing 1 gives 4.
        int items_in_full_row = visible_rect.Width / thumbnail_and_padding;
        if (items_in_full_row == 0) // Hide error in lines below
        {
          items_in_full_row = 1;
        }

        int number_of_rows = 0;
        NewItemEx last_item = null;
        int item_height = m_thumbnailsize.Height;
        if (m_show_labels)
        {
          item_height = m_thumbnailsize.Height + NewItemEx.LabelHeight;
        }

        int total_number_of_items = 0;
        for (int index = 0; index < count; index++)
        {
          m_last_row_full = false;
          int mod = total_number_of_items % items_in_full_row;
          int thumbnail_width = m_thumbnailsize.Width;
          if (m_kind == RenderContentKind.Environment)
          {
            thumbnail_width = m_scrollable.VisibleRect.Width;
            items_in_full_row = 1;
            mod = 0;
            if (m_view_model != null)
            {
              m_view_model.ThumbWidthEnvironmentGrid = thumbnail_width;
            }
          }

          NewItemEx item = new NewItemEx(ThumbnailUI.IRhRdkThumbnailList_Modes.Grid)
          {
            IsHot = false, // fixes bug that it's drawn if it's outside the visible rect
            ThumbSize = new Size(thumbnail_width, m_thumbnailsize.Height),
            SizeMode = m_size_mode,
            InternalThumbData = collection[index],
            Name = collection[index].Name,
            ShowLabel = m_show_labels,
            DrawUnits = m_show_units,
            InUse = collection[index].InUse,
            Selected = false,
            Image = collection[index].Image,
            TinyIcons = collection[index].TinyIcons,
            ItemType = ItemType.Normal,
            Kind = Kind
          };

          m_collection_items.Add(item);

          if (collection[index].Hidden) // The camera may be hidden in viewports when we create.
          {
            // Give these an empty rectangle so we can spot them later.
            item.Rect = Rectangle.Empty;
            item.Hidden = true;
          }
          else
          {
            // Cell position is column × (thumbnail width + spacing) across and row × (item height
            // + spacing) down. With 48-pixel thumbnails, spacing 1 and no labels, column 3 of row
            // 1 is at (147, 49).
            item.Rect = new Rectangle(mod * thumbnail_and_padding, number_of_rows * (item_height) + (number_of_rows * m_space_between_items), thumbnail_width, item_height);

            if (item.Rect.Intersects(visible_rect))// RhRdkThumbnailList_NewImages\
            {
              item.IsHot = true;
            }

            item.IndexInRow = mod;
            item.Column = mod;
            item.Row = number_of_rows;

            // Filling the last column closes the row. m_last_row_full ends true only when the last
            // collection item closed a row.
            if (mod == items_in_full_row - 1)
            {
              m_last_row_full = true;
              number_of_rows++;
            }

            last_item = item;

            total_number_of_items++;
          }
        }

        // Add "button" item for texture popup collections.
        //
        if (!m_hide_add_button)
        {
          // Placement of the add button: on the first row when there are no visible items, beside
          // the last cell when it fits before the visible right edge, and otherwise at the start
          // of a new row, which reserves 24 pixels of height.
          if (last_item == null)
          {
            m_AddButton = new AddButtonDrawLogic();
            m_AddButton.Rect = new Rectangle(m_space_between_items, screen_height + m_space_between_items,
                                        m_add_button_width, m_add_button_height);
            screen_height += m_thumbview_addbutton_height;
          }
          else if (last_item.Rect.Right + m_add_button_width < visible_rect.Right)
          {
            m_AddButton = new AddButtonDrawLogic();
            m_AddButton.Rect = new Rectangle(last_item.Rect.Right + (m_space_between_items * 2), last_item.Rect.Top + m_space_between_items,
                                        m_add_button_width, m_add_button_height);
          }
          else
          {
            m_AddButton = new AddButtonDrawLogic();
            m_AddButton.Rect = new Rectangle(m_space_between_items, last_item.Rect.Bottom + m_space_between_items,
                                        m_add_button_width, m_add_button_height);
            screen_height += m_thumbview_addbutton_height;
          }
        }

        // Stored for the rebuild thresholds in OnSizeChanged.
        m_current_items_in_full_row = items_in_full_row;
        m_number_of_rows = number_of_rows + 1;

        screen_height += m_number_of_rows * (item_height) + (m_number_of_rows * m_space_between_items);

        // Environments always set the height; other grids set it only when it changed.
        if (m_kind == RenderContentKind.Environment)
        {
          SetHeight(screen_height);
        }
        else if (this.Height != screen_height)
        {
          SetHeight(screen_height);
        }

        ClearItemHotness();
        Invalidate();
      }
      #endregion
    }

    /// <summary>
    /// Sets the content height and keeps the current width. On macOS the scroll position is first
    /// rescaled to the same relative place in the new height, so position 300 in height 1000
    /// becomes 150 when the height drops to 500. A result of zero is not applied.
    /// </summary>
    private void SetHeight(int height)
    {
      if (Rhino.Runtime.HostUtils.RunningOnOSX)
      {
        double scroll_ratio = (double)m_scrollable.ScrollPosition.Y / (double)this.Height;
        double new_scroll = scroll_ratio * height;
        if (new_scroll > 0)
        {
          m_scrollable.ScrollPosition = new Point(0, (int)new_scroll);
        }
      }

      this.Size = new Size(this.Width, height);
    }

    /// <summary>
    /// Returns the first item whose data Id matches, or null; special rows have no data and are
    /// skipped.
    /// </summary>
    private NewItemEx FindItem(Guid id)
    {
      foreach (NewItemEx item in m_collection_items)
      {
        if (item.InternalThumbData != null)
        {
          if (item.InternalThumbData.Id.Equals(id))
          {
            return item;
          }
        }
      }
      return null;
    }

    private int m_current_items_in_full_row_old = 0;

    /// <summary>
    /// Estimates a pixel offset from the figures stored by the last grid layout: the item count is
    /// divided by one less than the row length (by 1 for single-column grids), the full-row count
    /// is subtracted, and the result is multiplied by row height plus spacing. Example: 12 items, 4
    /// per row and 3 rows give 12/3 - 2 = 2, so the offset is 2*49 = 98 for 48-pixel unlabeled
    /// cells.
    /// </summary>
    private int GetOfSet()
    {
      int offset = 0;

      int items_in_full_row = m_current_items_in_full_row;
      m_current_items_in_full_row_old = m_current_items_in_full_row;
      int rows = m_number_of_rows - 1;
      int items = m_collection_items.Count / (m_current_items_in_full_row == 1 ? 1 : m_current_items_in_full_row - 1);

      int item_height = m_thumbnailsize.Height;
      if (m_mode == ThumbnailUI.IRhRdkThumbnailList_Modes.Grid)
      {
        if (m_show_labels)
        {
          item_height = m_thumbnailsize.Height + NewItemEx.LabelHeight;
        }
      }

      // Get the number of rows that are to be drawn in full.
      int partial_rows = items - rows;
      offset = (partial_rows * m_space_between_items) + (partial_rows * item_height);
      return offset;
    }
    #endregion
  }
}
