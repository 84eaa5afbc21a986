/*
 * Handles input and painting for the control. Mouse events find the hot item under the pointer and
 * use it for hover, tooltips, selection, name editing, expanders and drag starts; the results go
 * out through the control's events. Keyboard handling moves a single selection, forwards delete
 * and select-all, and passes typed text on as Rhino shortcuts. Draw marks items hot when they meet
 * the visible rectangle. For items that just became visible it loads previews, selection flags and
 * tiny icons, and it queues for the preview timer any preview the view model can't return at once.
 * Hit tests rely on the hot flags Draw sets, so a paint must run after CreateUI or
 * ClearItemHotness before clicks can land on items.
 */
using Eto.Drawing;
using Eto.Forms;
using RDK.Controls.Definitions;
using RDK.Controls.ThumbnailUI;
using RDK.DataSources;
using RDK.DragDrop;
using RDK.Utilities;
using Rhino.Render;
using Rhino.Render.DataSources;
using Rhino.UI;
using Rhino.UI.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Text;
using static RDK_EtoUI.RdkEtoUiEnableDragDropPrintOut;

namespace RDK.Controls.Thumbnaillist
{
  using RenderContent = Rhino.Render.RenderContent;
  partial class ThumbnailViewEx
  {
    /// <summary>
    /// Subscribed to scrollable's LoadComplete event
    /// </summary>
    private void OnScrollableLoadComplete(object sender, EventArgs e)
    {
      DisplayUI();
    }

    /// <summary>
    /// The layout is rebuilt on show, because only then does the scrollable report a usable visible
    /// rectangle.
    /// </summary>
    private void OnScrollableShown(object sender, EventArgs e)
    {
      CreateUI(Guid.Empty);
    }

    /// <summary>
    /// macOS only. When the scrollable grows while scrolled to the end, the scroll position moves
    /// back by the growth so the content's bottom stays at the view's bottom. Example: the viewport
    /// grows from 300 to 350 while scrolled to the end at position 500, so the position becomes
    /// 450. The position never goes to zero or below.
    /// </summary>
    private void OnScrollableSizeChanged(object sender, EventArgs e)
    {
      if (Rhino.Runtime.HostUtils.RunningOnOSX)
      {
        if (m_mode == ThumbnailUI.IRhRdkThumbnailList_Modes.Grid ||
            m_mode == ThumbnailUI.IRhRdkThumbnailList_Modes.List ||
            m_mode == ThumbnailUI.IRhRdkThumbnailList_Modes.Tree)
        {
          if (m_scrollable_height != 0 && m_scrollable_height < m_scrollable.Height)
          {
            int delta = m_scrollable.Height - m_scrollable_height;
            var hm = m_scrollable.ScrollPosition.Y + GetVisibleRect().Height;
            if (hm >= this.Height)
            {
              if (m_scrollable.ScrollPosition.Y - delta > 0)
              {
                m_scrollable.ScrollPosition = new Point(0, m_scrollable.ScrollPosition.Y - delta);
              }
            }
          }

          // Stored even when no adjustment is made, so the next change is measured from this
          // height.
          m_scrollable_height = m_scrollable.Height;
        }

        Invalidate();
      }
    }

    private void OnThumbnailListScroll(object sender, ScrollEventArgs e)
    {
      if (m_tool_tip != null)
      {
        ResetToolTips();
      }

      Invalidate();
    }

    /// <summary>
    /// Returns the scrollable's visible area grown by 2 pixels above and below. It returns an empty
    /// rectangle until both this control and the scrollable are loaded with a positive size, and
    /// also when an exception occurs. Draw and CreateUI treat an empty result as not ready and
    /// return early.
    /// </summary>
    private Rectangle GetVisibleRect()
    {
      try
      {
        if (m_loaded && m_scrollable != null && m_scrollable.Loaded == true && m_scrollable.Height > 0 && m_scrollable.Width > 0)
        {
          Rectangle r = m_scrollable.VisibleRect;
          r.Inflate(new Size(0, 2));
          return r;
        }
        else
        {
          return Rectangle.Empty;
        }
      }
      catch
      {
        return Rectangle.Empty;
      }
    }

    /// <summary>
    /// Scrolls as little as needed to show the item. Nothing happens if its top is already inside
    /// the view; if it is above the view, its top goes to the view's top; otherwise its bottom goes
    /// to the view's bottom. Example: view height 300, item top 900, height 50 scrolls to 650. The
    /// target is clamped at 0.
    /// </summary>
    private void InternalScrollToRow(NewItemEx thumb)
    {
      if (thumb == null)
      {
        return;
      }

      float thumb_top = thumb.Rect.Location.Y;
      if (thumb_top >= m_scrollable.ScrollPosition.Y && thumb_top < m_scrollable.ScrollPosition.Y + m_scrollable.VisibleRect.Height)
      {
        return;
      }

      float y_to_go = thumb_top - m_scrollable.VisibleRect.Height + thumb.Rect.Height;
      if (thumb_top < m_scrollable.ScrollPosition.Y)
      {
        y_to_go = thumb_top;
      }

      if (y_to_go < 0)
      {
        y_to_go = 0;
      }

      m_scrollable.ScrollPosition = new Point(m_scrollable.ScrollPosition.X, (int)y_to_go);
    }

    /// <summary>
    /// Length of the zero-terminated run that starts at index.
    /// </summary>
    private int CountChars(byte[] buf, int index)
    {
      // Assumes buf is not null and index is not beyond the end of buf.
      int start = index;
      while (buf[index] != 0)
      {
        index++;
      }

      return index - start;
    }

    /// <summary>
    /// Parses a list of zero-terminated UTF-8 strings, ended by an empty string (two zeros in a
    /// row), into URIs. An empty buffer gives an empty list. Each string must be an absolute URI,
    /// or the Uri constructor throws.
    /// </summary>
    private void UrisFromBuffer(byte[] buf, out List<Uri> list)
    {
      var ret = new List<Uri>();

      if (buf.Length != 0)
      {
        var pos = 0;

        while (true)
        {
          if (buf[pos] == 0) // Double zero means end of array.
          {
            break;
          }

          var n = CountChars(buf, pos);
          var s = Encoding.UTF8.GetString(buf, pos, n);

          ret.Add(new Uri(s));

          // Step past the string and its terminating zero.
          pos += n + 1;
        }
      }

      list = ret;
    }

    protected override void OnKeyUp(KeyEventArgs e)
    {
      base.OnKeyUp(e);
    }

    protected override void OnTextInput(TextInputEventArgs e)
    {
      // This code adds the ability to do keyboard shortcuts.
      // With this you can run shortcuts from the keyboard with the ThumbnailView control in focus.
      var text = e.Text;
      text = text.ToLower(); // Rhino doesn't accept shortcuts in uppercase. Needed for PAL keyboards e.g. Swedish keyboard.
      Rhino.RhinoApp.SendKeystrokes(text, false); // We doesn't want to change the Rhino recorded macro for the default automatic shortcuts in the control.
      // Cancelling stops the control's own text handling once the keys have been forwarded.
      e.Cancel = true;
    }

    /// <summary>
    /// Marks each non-hidden item selected and reports all their contents as one primary-button
    /// selection.
    /// </summary>
    private void SelectAll()
    {
      RenderContentCollection new_selection = new RenderContentCollection();
      foreach (NewItemEx item in m_collection_items)
      {
        if (item != null)
        {
          if (item.Hidden == false)
          {
            item.Selected = true;
            new_selection.Append(item.InternalThumbData.Content);
          }
        }
      }

      ItemSelection(new_selection, MouseButtons.Primary);
    }

    /// <summary>
    /// Arrow keys move a single selection through the items. In grid mode Down and Up step to the
    /// next or previous item in list order; in any mode Left and Right step one row up or down in
    /// the same column. Delete (and Backspace on macOS) is forwarded unless the primary button is
    /// held. F2 opens the name editor. On Windows, Control+A selects all, and other Control chords
    /// send focus to Rhino's main window.
    /// </summary>
    protected override void OnKeyDown(KeyEventArgs e)
    {
      bool found = false;
      int positions = 0;

      if (e.Key == Keys.Down)
      {
        // Outside grid mode Down and Up return without being handled.
        if (m_mode != ThumbnailUI.IRhRdkThumbnailList_Modes.Grid)
        {
          return;
        }

        foreach (NewItemEx item in m_collection_items)
        {
          if (item != null)
          {
            // The item after the first selected one becomes the only selection; the earlier item
            // was deselected when it was found.
            if (found)
            {
              item.Selected = true;
              RenderContentCollection new_selection = new RenderContentCollection();
              new_selection.Append(item.InternalThumbData.Content);
              ItemSelection(new_selection, MouseButtons.Primary);
              InternalScrollToRow(item);
              break;
            }

            if (item.Selected)
            {
              // The selection is already on the last item, so nothing changes.
              if (positions == m_collection_items.Count - 1)
              {
                break;
              }

              item.Selected = false;
              found = true;
            }

            positions++;
          }
        }

        e.Handled = true;
        Invalidate();
        return;
      }

      if (e.Key == Keys.Up)
      {
        if (m_mode != ThumbnailUI.IRhRdkThumbnailList_Modes.Grid)
        {
          return;
        }

        NewItemEx last_item = null;
        bool first_item = true;
        foreach (NewItemEx item in m_collection_items)
        {
          if (item != null)
          {
            if (item.Selected == true)
            {
              // The first item is already selected, so there is nothing to move to.
              if (first_item)
              {
                break; // Nothing to do.
              }
              else if (last_item != null)
              {
                last_item.Selected = true;
                RenderContentCollection new_selection = new RenderContentCollection();
                new_selection.Append(last_item.InternalThumbData.Content);
                ItemSelection(new_selection, MouseButtons.Primary);
                item.Selected = false;
                InternalScrollToRow(last_item);
                break;
              }
            }

            first_item = false;
            last_item = item;
            positions++;
          }
        }

        Invalidate();
        e.Handled = true;
        return;
      }

      if (e.Key == Keys.Left || e.Key == Keys.Right)
      {
        NewItemEx found_item = null;
        foreach (NewItemEx item in m_collection_items)
        {
          if (item != null)
          {
            if (item.Selected == true)
            {
              found_item = item;
              break;
            }
          }
        }

        // The row above or below with the same column is searched. If no item is there, the
        // selection stays, but the key is still marked handled.
        if (found_item != null)
        {
          int new_row = found_item.Row;
          int column = found_item.Column;

          // Left arrow is vertical : Up.
          if (e.Key == Keys.Left)
          {
            new_row -= 1;
          }

          // Right arrow is vertical : Down.
          if (e.Key == Keys.Right)
          {
            new_row += 1;
          }

          foreach (NewItemEx item in m_collection_items)
          {
            if (item != null)
            {
              if (item.Row == new_row && item.Column == column)
              {
                item.Selected = true;
                RenderContentCollection new_selection = new RenderContentCollection();
                new_selection.Append(item.InternalThumbData.Content);
                ItemSelection(new_selection, MouseButtons.Primary);
                found_item.Selected = false;
                InternalScrollToRow(item);
                break;
              }
            }
          }
        }

        e.Handled = true;
        Invalidate();

        return;

      }

      // Delete is ignored while the primary button is held, so it can't act during a drag.
      if (HasFocus && (e.Key == Keys.Delete && Eto.Forms.Mouse.Buttons != MouseButtons.Primary))
      {
        HandleOnDeleteKeyPressed(this, new EventArgs());
        return;
      }

      if (HasFocus)
      {
        if ((e.Key == Keys.Backspace && Eto.Forms.Mouse.Buttons != MouseButtons.Primary) && Rhino.Runtime.HostUtils.RunningOnOSX)
        {
          HandleOnDeleteKeyPressed(this, new EventArgs());
          return;
        }
      }

      if (Rhino.Runtime.HostUtils.RunningOnWindows)
      {
        if (e.IsKeyDown(Keys.A, Keys.Control)) // Control + A
        {
          e.Handled = true;
          SelectAll();
          return;
        }
      }

      if (e.Key == Keys.F2)
      {
        NewItemEx item = null;
        foreach (NewItemEx item_in_list in m_collection_items)
        {
          if (item_in_list != null)
          {
            if (item_in_list.Selected)
            {
              item = item_in_list;
              break;
            }
          }
        }
        if (item != null)
        {
          NameEditClick(item);
          return;
        }
      }
      else if (Rhino.Runtime.HostUtils.RunningOnWindows)
      {
        // Control and both Alt keys are stripped, so key_data shows whether a real key accompanies
        // the modifier.
        Keys key_data = e.KeyData;
        if (key_data.HasFlag(Keys.Control))
        {
          key_data &= ~Keys.Control;
        }

        if (key_data.HasFlag(Keys.LeftAlt))
        {
          key_data &= ~Keys.LeftAlt;
        }

        if (key_data.HasFlag(Keys.RightAlt))
        {
          key_data &= ~Keys.RightAlt;
        }

        bool valid_key = false;
        // A Control chord with another key, except Control+A, hands focus to the main window so
        // Rhino processes the shortcut.
        if (e.Control && key_data != Keys.None)
        {
          if (!e.IsKeyDown(Keys.A))//Special cases RhRdkThumbnailList_SpecialCases\
          {
            valid_key = true;
          }
        }

        if (valid_key && Eto.Forms.Mouse.Buttons != MouseButtons.Primary)
        {
          Rhino.RhinoApp.SetFocusToMainWindow();
        }
      }
    }

    private void HandleOnDeleteKeyPressed(object sender, EventArgs e)
    {
      if (OnDeleteKeyPressed != null)
      {
        OnDeleteKeyPressed(sender, new EventArgs()); // Send this onwards (to the TableLayoutPanel and then the extended ThumbnailViews..)
      }
    }

    private void UpdateAllPreviewsInVisibleArea()
    {
    }

    /// <summary>
    /// Restarts a running hover timer, and updates the hover target unless the secondary button is
    /// held. With the secondary button held after a press on a normal item, moving the platform
    /// drag distance starts a preview drag. With the primary button, moving that distance from the
    /// MouseDown point over a hot item starts an Eto drag whose data comes from the view model. The
    /// start point is cleared before the drag so the same press can't start a second one.
    /// </summary>
    protected override void OnMouseMove(MouseEventArgs e)
    {
      base.OnMouseMove(e);

      // Each move delays a pending tooltip again, so it appears only after the pointer rests for
      // the full delay.
      if (m_tool_tip_start_timer != null)
      {
        if (m_tool_tip_start_timer.Started == true)
        {
          m_tool_tip_start_timer.Stop();
          m_tool_tip_start_timer.Start();
        }
      }

      if (g_Print_Drag_Drop)
      {
        Rhino.RhinoApp.WriteLine("On MouseMove Current location X=" + e.Location.X.ToString() + " Y=" + e.Location.Y.ToString() + " MouseButtons = " + e.Buttons.ToString());
      }

      if (e.Buttons != MouseButtons.Alternate)
      {
        SetItemUnderCursor(e.Location);
      }

      // Builds the drag payload from the view model's drag data. The file-data entry becomes the
      // data object's URIs, every other entry is copied under its own id, and the first selected
      // content's Id is added as a string. It returns null under the new-content-control binding,
      // and the caller then starts no drag.
      Func<Eto.Forms.DataObject> func = () =>
      {
        DragDropDataCollection drag_drop_data_collection = null;

        if (m_view_model == null && m_ncc_view_model == null)
        {
          return null;
        }

        Eto.Forms.DataObject dataobject = new Eto.Forms.DataObject();

        if (m_view_model != null)
        {
          drag_drop_data_collection = m_view_model.DragDropDataCollection;
        }

        if (m_ncc_view_model != null)
        {
          return null;
        }

        if (drag_drop_data_collection == null)
        {
          return null;
        }

        for (int index = 0; index < drag_drop_data_collection.Count(); index++)
        {
          DragDropData collection_data = drag_drop_data_collection.At(index);

          // The file entry is a list of zero-separated URIs, so it is decoded into Uris rather
          // than stored raw.
          if (collection_data.DataId() == "com.teltera.rhino.file")
          {
            UrisFromBuffer(collection_data.Buffer(), out var uris);

            dataobject.Uris = uris.ToArray();
          }
          else
          {
            dataobject.SetData(collection_data.Buffer(), collection_data.DataId());
          }
        }

        if (m_view_model != null)
        {
          var collection = m_view_model.RenderContentCollectionSelectionReader;
          // The iterator is obtained only when the selection reader exists; when it is null, the
          // using block gets null and the id is not added.
          using (var iterator = collection?.Iterator())
          {
            if (collection != null && iterator != null)
            {
              var content = iterator.First();
              dataobject.SetString(content.Id.ToString(), "content_editor_content_id_drag_drop_data");
            }
          }
        }

        return dataobject;
      };

      // A secondary-button drag moves a content preview rather than data. m_allow_drag is set only
      // when the secondary press landed on a normal item without Control.
      if (e.Buttons == MouseButtons.Alternate)
      {
        bool bModifer = e.Modifiers.HasFlag(Keys.Control);
        if (m_allow_drag)
        {
          bool bDragOffset = m_startLocation.Distance(e.Location) >= Drag.DragOffset;
          if (bDragOffset)
          {
            m_preview_dragging = true;
            OnItemPreviewDrag(m_preview_item, ItemDragType.Drag);
          }
        }
      }

      if (e.Buttons == MouseButtons.Primary)
      {
        if (e.Handled)
          return;

        // Either no MouseDown was recorded, or a drag already started from this press.
        if (m_startLocation.Equals(PointF.Empty))
        {
          return;
        }

        bool bDragOffset = m_startLocation.Distance(e.Location) >= Drag.DragOffset;

        if(g_Print_Drag_Drop)
        {
          Rhino.RhinoApp.WriteLine("DragOffset = " + Drag.DragOffset.ToString());
          Rhino.RhinoApp.WriteLine("Start location: X=" + m_startLocation.X.ToString() + " Y=" + m_startLocation.Y.ToString());
          Rhino.RhinoApp.WriteLine("Current location X=" + e.Location.X.ToString() + " Y=" + e.Location.Y.ToString());
          Rhino.RhinoApp.WriteLine("bDragOffset " + m_startLocation.Distance(e.Location).ToString() + " should be greater than or equal " + Drag.DragOffset.ToString());
        }

        if (e.Buttons == MouseButtons.Primary && bDragOffset)//Special cases RhRdkThumbnailList_SpecialCases\
        {
          if (m_view_model == null)
          {
            return;
          }

          if (Rhino.Runtime.HostUtils.RunningOnWindows)//RhRdkThumbnailList_SpecialCases\
          {
            // On Windows no drag starts while the host reports a context menu is open.
            if (m_context_menu_shown)
            {
              return;
            }
          }

          Point location_point = new Point(e.Location);
          // The hot item under the pointer becomes m_item_to_drag, which the DragOver handlers
          // need to place gaps.
          foreach (NewItemEx item in m_collection_items)
          {
            if (item.IsHot)
            {
              if (item.Rect.Contains(location_point))
              {
                m_item_to_drag = item;
              }
            }
          }

          if (m_item_to_drag == null)
          {
            return;
          }

          Eto.Forms.DataObject dataobj = func();

          if (dataobj == null)
          {
            return;
          }

          ResetToolTips();

          m_startLocation = PointF.Empty;

          DoDragDrop(dataobj, DragEffects.All);

          e.Handled = true;
        }

        if ((e.Buttons == (MouseButtons.Alternate) && e.Modifiers.HasFlag(Keys.Control)) && bDragOffset)
        {
          if (m_view_model == null)
          {
            return;
          }

          Eto.Forms.DataObject dataobj = func();

          if (dataobj == null)
          {
            return;
          }

          m_startLocation = PointF.Empty;

          DoDragDrop(dataobj, DragEffects.All);

          e.Handled = true;
        }
      }
    }

    /// <summary>
    /// Raises OnItemDoubleClick when a non-secondary double click lands on a hot item's image. It
    /// passes the view model's current selection and asks the drop-down to close.
    /// </summary>
    protected override void OnMouseDoubleClick(MouseEventArgs e)
    {
      base.OnMouseDoubleClick(e);
      if (OnItemDoubleClick == null)
      {
        return;
      }

      bool item_was_double_clicked = false;
      foreach (NewItemEx item in m_collection_items)
      {
        if (item.IsHot)
        {
          if (item.ImageRect.Contains(e.Location))
          {
            item_was_double_clicked = true;
            break;
          }
        }
      }

      if (e.Buttons != MouseButtons.Alternate)
      {
        if (item_was_double_clicked)
        {
          SelectionEventArgs args = new SelectionEventArgs();
          args.Collection = m_view_model?.GetSelectionDirectlyFromDataSource;
          args.MouseButton = e.Buttons;
          args.CloseDropDown = true;
          OnItemDoubleClick(this, args);
        }
      }
    }

    /// <summary>
    /// Records the press point for the drag-distance test and clears the drag and gap state from
    /// any earlier drag. If an add-button subscriber took the press, nothing else happens.
    /// Otherwise the item hit test handles selection and records whether a secondary press hit an
    /// item, which OnMouseUp uses for the context click.
    /// </summary>
    protected override void OnMouseDown(MouseEventArgs e)
    {
      base.OnMouseDown(e);

      m_startLocation = e.Location;

      if (g_Print_Drag_Drop)
      {
        Rhino.RhinoApp.WriteLine("On Mouse Down and start location is now set");
      }

      m_item_to_drag = null;
      m_current_item_under_cursor = null;
      m_bPaddingLeft = false;
      m_bPaddingRight = false;
      m_bPaddingTop = false;
      m_bPaddingBottom = false;
      m_padding = new MyPadding();
      m_bWasAlreadySelected = false;

      m_allow_drag = false;
      m_preview_item = null;
      m_preview_dragging = false;

      bOnItemClick = false;

      if (Rhino.Runtime.HostUtils.RunningOnOSX)
      {
        e.Handled = true;// Prevents material_drag_form MouseDown, MouseMove and MouseUp from being called forever.
      }

      if (CheckOnAddButtonClick(e))
      {
      }
      else
      {
        bOnItemClick = CheckOnItemClick(e);
      }
    }

    /// <summary>
    /// Clears the add-row hover highlights. Unless the pointer has moved into the tooltip window,
    /// it then closes the tip and forgets the hover state, so the next entry starts fresh.
    /// </summary>
    protected override void OnMouseLeave(MouseEventArgs e)
    {
      base.OnMouseLeave(e);

      if (m_item_under_cursor_during_mouse_move != null)
      {
        m_item_under_cursor_during_mouse_move.HoverAddButton1 = false;
        m_item_under_cursor_during_mouse_move.HoverAddButton2 = false;
      }      

      bool contains = false;
      // The pointer is converted through screen coordinates into the tooltip's own coordinates to
      // test whether it now lies over the tip.
      PointF sideFromScreenPt = this.PointToScreen(e.Location);
      if(m_tool_tip == null)
      {
        contains = false;
      }
      else
      {
        PointF collectionFromScreenPt = m_tool_tip.PointFromScreen(sideFromScreenPt);
        if (collectionFromScreenPt.X >= 0 && collectionFromScreenPt.X < m_tool_tip.Width && collectionFromScreenPt.Y >= 0 && collectionFromScreenPt.Y < m_tool_tip.Height)
        {
          contains = true;
        }
        else
        {
          contains = false;
        }
      }
      if (contains == false)
      {
        ResetToolTips();
        m_item_under_cursor_during_mouse_move = null;
        m_item_under_cursor_during_mouse_move_old = null;
        m_add_button_under_cursor = false;
        bToolTipAlreadyShownForItem = false;
      }

      Invalidate();
    }

    /// <summary>
    /// Finishes a press. A secondary release ends the preview drag and raises the context click:
    /// on-item when the press hit a normal item, skipped when a preview drag happened, and off-item
    /// otherwise. A primary release handles clicks on special rows, names, tags and expanders. All
    /// press state is cleared at the end.
    /// </summary>
    protected override void OnMouseUp(MouseEventArgs e)
    {
      base.OnMouseUp(e);
      if (g_Print_Drag_Drop)
      {
        Rhino.RhinoApp.WriteLine(" ****** On MouseUp ******");
      }

      // After a preview drag, the release is marked handled.
      if (m_preview_dragging)
      {
        e.Handled = true;
      }

      if (e.Buttons == MouseButtons.Alternate)
      {
        OnItemPreviewDrag(m_preview_item, ItemDragType.Up);
      }

      if (e.Buttons == MouseButtons.Primary)
      {
        CheckNoteNameEditClick(e.Location);
      }

      if (e.Buttons == MouseButtons.Alternate)
      {
        if (bOnItemClick)
        {
          if (!m_preview_dragging)
          {
            ControlClick(true, e.Buttons);
          }
        }
        else
        {
          ControlClick(false, e.Buttons);
        }
      }

      m_allow_drag = false;
      m_preview_item = null;
      m_preview_dragging = false;
      m_bWasAlreadySelected = false;
      m_startLocation = PointF.Empty;
    }

    /// <summary>
    /// Handles clicks on the drop-down's special rows. An add row raises OnAddItemClick with the
    /// kind to create: when the control's kind includes both materials and textures, the half
    /// clicked decides, and a click in neither half leaves Kind at its default; otherwise the
    /// control's kind is used. Assign-by rows raise OnAssignByClick and return true. The add row
    /// returns false, so the caller still runs its name, tag and expander tests on it.
    /// </summary>
    private bool CheckAddItemOrAssignByItemClick(NewItemEx item, Point point)
    {
      if (item.ItemType == ItemType.AddButtonItem)
      {
        AddItemEventArgs args = new AddItemEventArgs();
        if (m_kind.HasFlag(RenderContentKind.Material) && m_kind.HasFlag(RenderContentKind.Texture))
        {
          if (item.AddButtonRect1.Contains(point))
          {
            args.Kind = RenderContentKind.Material;
          }
          else if (item.AddButtonRect2.Contains(point))
          {
            args.Kind = RenderContentKind.Texture;
          }
        }
        else
        {
          args.Kind = m_kind;
        }

        if (OnAddItemClick != null)
        {
          OnAddItemClick(this, args);
        }
      }

      if (item.ItemType == ItemType.AssignByLayer || item.ItemType == ItemType.AssignByParent)
      {
        if (item == null)
        {
          return false;
        }

        AssignByEventArgs args = new AssignByEventArgs();
        args.ItemType = item.ItemType;

        if (OnAssignByClick != null)
        {
          OnAssignByClick(this, args);
        }

        return true;
      }

      return false;
    }

    /// <summary>
    /// Dispatches primary releases over the hot items. Special rows come first. A click on the name
    /// of an item that was selected before this press, and is the only selection, opens the name
    /// editor. The tag area raises OnTagsItemClick, and the expander toggles the tree node. Because
    /// the earlier selection is required, the first click selects and a second click renames.
    /// </summary>
    private void CheckNoteNameEditClick(PointF pointf)
    {
      Point point = new Point(pointf);
      foreach (NewItemEx item in m_collection_items)
      {
        if (item.IsHot)
        {
          if (item.Rect.Contains(point) && CheckAddItemOrAssignByItemClick(item, point))
          {
            return;
          }

          if (item.NameRect.Contains(point))
          {
            if (m_bWasAlreadySelected)
            {
              if (GetSelectedContentsFromViewModel().Count() == 1)
              {
                NameEditClick(item);
              }
            }
          }
          else if (item.TagRect.Contains(point))
          {
            if (OnTagsItemClick != null)
            {
              OnTagsItemClick(this, new EventArgs());
            }
          }
          else if (item.ExpanderRect.Contains(point))
          {
            HandleExpanderClick(item);
          }
        }
      }
    }

    /// <summary>
    /// Toggles the expansion stored on the data and rebuilds the layout. Because the flag lives on
    /// the data, it survives the rebuild.
    /// </summary>
    private void HandleExpanderClick(NewItemEx item)
    {
      item.InternalThumbData.Expanded = !item.InternalThumbData.Expanded;

      CreateUI(Guid.Empty);
    }

    /// <summary>
    /// Opens an inline rename window over the item's name. It is placed in screen coordinates 2
    /// pixels above the name rectangle and made as wide as the name area including the tag offset.
    /// It is not opened in drop-down mode. On macOS the window is owned by this control's window.
    /// </summary>
    private void NameEditClick(NewItemEx item)
    {
      if (DropDownUI)
      {
        return;
      }

      if (item == null)
      {
        return;
      }

      PointF form_location = PointToScreen(new PointF(item.NameRect.Left, item.NameRect.Top));
      m_name_edit_form = new NewNameEditForm(item);
      int height = m_name_edit_form.Height;
      form_location.Y -= 2;

      m_name_edit_form.Width = (int)item.NameRectWidthWithTagsOffset;

      if (Rhino.Runtime.HostUtils.RunningOnOSX)
      {
        m_name_edit_form.Owner = ParentWindow;
      }

      m_name_edit_form.Location = new Point(form_location);

      m_name_edit_form.Closed += OnNameEditFormClosed;

      m_name_edit_form.Show();
    }

    private void OnNameEditFormClosed(object sender, EventArgs e)
    {
      Invalidate();
    }

    /// <summary>
    /// Reports a preview drag step with the mouse position converted into this control's
    /// coordinates. It does nothing when no handler is attached or no item was pressed.
    /// </summary>
    private void OnItemPreviewDrag(NewItemEx item, ItemDragType type)
    {
      if (OnNewItemImageDrag == null)
      {
        return;
      }

      if (item == null)
      {
        return;
      }

      PointF pointf = Eto.Forms.Mouse.Position;
      PointF screen_pointf = PointFromScreen(pointf);

      NewItemDragEventArgs args = new NewItemDragEventArgs(item, type, screen_pointf);
      OnNewItemImageDrag(this, args);
    }

    /// <summary>
    /// Primary presses go to SelectItemAtLocation and always return false here. A secondary press
    /// on a hot normal item selects it if it isn't selected already and, without Control, arms a
    /// preview drag. Only that case returns true.
    /// </summary>
    private bool CheckOnItemClick(MouseEventArgs e)
    {
      m_preview_dragging = false;
      m_preview_item = null;

      if (e.Buttons == MouseButtons.Primary)
      {
        SelectItemAtLocation(e.Location, e.Buttons);
      }

      m_preview_dragging = false;
      m_preview_item = null;

      if (e.Buttons == MouseButtons.Alternate)
      {
        Point location_point = new Point(e.Location);
        foreach (NewItemEx item in m_collection_items)
        {
          if (item.IsHot)
          {
            if (item.Rect.Contains(location_point))
            {
              if (item.ItemType != ItemType.AddButtonItem && item.ItemType != ItemType.AssignByLayer && item.ItemType != ItemType.AssignByParent && item.ItemType != ItemType.NoContentItem && item.ItemType != ItemType.VariesItem)
              {
                SelectItem(item, e.Buttons);//only do stuff for normal items, special items do ok
                if (!e.Modifiers.HasFlag(Keys.Control))
                {
                  m_preview_item = item;
                  OnItemPreviewDrag(m_preview_item, ItemDragType.Down);
                  m_allow_drag = true;
                }
                return true;
              }
            }
            else  //RhRdkThumbnailList_NewImages\
            {
              if (item.Rect.Contains(location_point))
              {
                return true;
              }
            }
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Turns a press on a hot data item into a new selection reported through ItemSelection. First
    /// it notes whether the item was already selected, matching instance proxies through their
    /// underlying instances, so a later release can start renaming. Shift selects the visible range
    /// between the click and the nearest selected item. The toggle modifier (Control on Windows,
    /// Command on macOS) adds or removes the item. A plain click selects only the item, and reports
    /// nothing when it is already the only selection. Returns true when a hot item was hit.
    /// </summary>
    private bool SelectItemAtLocation(PointF pointf, MouseButtons buttons)
    {
      Point point = new Point(pointf);

      using (RenderContentCollection collection = new RenderContentCollection())
      using (RenderContentCollection selected = GetSelectedContentsFromViewModel())
      {
        foreach (NewItemEx item in m_collection_items)
        {
          if (item.IsHot)
          {
            Rectangle rect = item.Rect;
            if (item.Rect.Contains(point))
            {
              if (item.InternalThumbData != null)
              {
                if (selected != null)
                {
                  foreach (RenderContent content in selected)
                  {
                    if (item.InternalThumbData.Content != null)
                    {
                      if (item.InternalThumbData.Content.ProxyType == ProxyTypes.Instance)
                      {
                        using (RenderContentCollection instances = new RenderContentCollection())
                        {
                          if (item.InternalThumbData.Content.GetUnderlyingInstances(instances))
                          {
                            foreach (RenderContent instance in instances)
                            {
                              var item_id = instance.Id;
                              if (item_id.Equals(content.Id))
                              {
                                m_bWasAlreadySelected = true;
                                break;
                              }
                            }
                          }
                        }
                      }
                      else
                      {
                        var item_id = item.InternalThumbData.Id;
                        if (item_id.Equals(content.Id))
                        {
                          m_bWasAlreadySelected = true;
                          break;
                        }
                      }
                    }
                  }
                }

                // A secondary press on an item that is already selected keeps the current
                // selection, so a context menu acts on all selected items.
                if (!DropDownUI && (m_bWasAlreadySelected == true) && (buttons == MouseButtons.Alternate))
                {
                  return false;
                }

                Eto.Forms.Keys modifier = Eto.Forms.Keyboard.Modifiers;
                // In single-selection mode all modifiers are ignored.
                if (m_allow_multiple_selection == false)
                {
                  modifier = Eto.Forms.Keys.None;
                }

                // Example: clicking index 7 while the nearest selected index is 3 selects indexes
                // 3 to 7, skipping hidden items and rows without data. With no selection the
                // nearest index is -1, so the range runs from the start of the list.
                if (modifier == Eto.Forms.Keys.Shift)
                {
                  int index_of_clicked_item = m_collection_items.IndexOf(item);
                  int index_of_nearest_selected_item = GetIndexOfNearestSelectedItem(index_of_clicked_item);
                  int index_start = -1;
                  int index_end = -1;
                  if (index_of_nearest_selected_item < index_of_clicked_item)
                  {
                    index_start = index_of_nearest_selected_item;
                    index_end = index_of_clicked_item;
                  }
                  else
                  {
                    index_end = index_of_nearest_selected_item;
                    index_start = index_of_clicked_item;
                  }

                  for (int index = 0; index < m_collection_items.Count; index++)
                  {
                    NewItemEx item_in_list = (NewItemEx)m_collection_items[index];
                    InternalThumbData data = item_in_list.InternalThumbData;
                    if (index >= index_start && index <= index_end && item_in_list.Hidden == false)
                    {
                      if (data != null)
                      {
                        collection.Append(data.Content);
                      }
                    }
                  }

                  ItemSelection(collection, buttons);
                }
                else
                {
                  Eto.Forms.Keys modifier_ctrl = Eto.Forms.Keys.Control;//RhRdkThumbnailList_SpecialCases\
                  if (Rhino.Runtime.HostUtils.RunningOnWindows)
                  {
                    modifier_ctrl = Keys.Control;
                  }

                  if (Rhino.Runtime.HostUtils.RunningOnOSX)
                  {
                    modifier_ctrl = Keys.Application;
                  }

                  if (modifier != modifier_ctrl)
                  {
                    if (selected == null)
                    {
                      collection.Append(item.InternalThumbData.Content);
                    }
                    else
                    {
                      bool item_selected = (selected.Count() > 1 || (item.Selected == false));
                      if ((item.InternalThumbData != null) && item_selected)
                        collection.Append(item.InternalThumbData.Content);
                    }
                  }
                  else
                  {
                    if (selected != null)
                    {
                      foreach (RenderContent content in selected)
                      {
                        if (item.InternalThumbData != null)
                        {
                          // Toggling a selected item keeps every other selected content and drops
                          // this one.
                          if (item.Selected)
                          {
                            // Fixing the toggle bug
                            var item_id = item.InternalThumbData.Content.Id;
                            if (!(item_id.Equals(content.Id)))
                              collection.Append(content);
                          }
                          else
                          {
                            collection.Append(content);
                          }
                        }
                      }
                    }

                    // Toggling an unselected item adds it to the existing selection.
                    if ((collection != null) && !item.Selected)
                    {
                      collection.Append(item.InternalThumbData.Content);// RhRdkThumbnailList_NewImages\
                    }
                  }

                  // Toggling off the only selected item leaves an empty collection, and that is
                  // not reported.
                  if (collection.Count() > 0)
                  {
                    ItemSelection(collection, buttons);
                  }
                }
              }

              return true;
            }
          }
        }
      }

      return false;
    }

    /// <summary>
    /// Returns the list index of the selected item closest to click_index, excluding the clicked
    /// index itself. It returns -1 when nothing qualifies or the control isn't bound to the
    /// thumbnail-list view model. On a tie the earlier index is kept, because only a strictly
    /// smaller gap replaces the current best. Instance proxies match through their underlying
    /// instances.
    /// </summary>
    private int GetIndexOfNearestSelectedItem(int click_index)
    {
      int return_index = -1;
      int index_gap = -1;
      NewItemEx nearest_item = null;

      if (m_view_model == null)
      {
        return return_index;
      }

      RenderContentCollection selected_items = m_view_model.GetSelectionDirectlyFromDataSource;
      if (selected_items == null || m_collection_items == null)
      {
        return return_index;
      }

      for (int index = 0; index < m_collection_items.Count; index++)
      {
        if (index != click_index)
        {
          NewItemEx item = (NewItemEx)m_collection_items[index];
          if (item != null)
          {
            bool item_found = false;
            foreach (RenderContent content in selected_items)
            {
              if (content != null)
                if (item.InternalThumbData != null)
                  if (item.InternalThumbData.Content != null)
                  {
                    if (item.InternalThumbData.Content.ProxyType == ProxyTypes.Instance)
                    {
                      RenderContentCollection instances = new RenderContentCollection();
                      if (item.InternalThumbData.Content.GetUnderlyingInstances(instances))
                      {
                        foreach (RenderContent instance in instances)
                        {
                          if (instance != null)
                          {
                            var item_id = item.InternalThumbData.Content.Id;
                            item_id = instance.Id;
                            if (item_id.Equals(content.Id))
                            {
                              item_found = true;
                              break;
                            }
                          }
                        }
                      }
                    }
                    else
                    {
                      var item_id = item.InternalThumbData.Content.Id;
                      if (item_id.Equals(content.Id))
                      {
                        item_found = true;
                        break;
                      }
                    }
                  }
            }

            if (item_found)
            {
              if (nearest_item == null)
              {
                nearest_item = item;
                index_gap = Math.Abs(index - click_index);
                return_index = index;
              }
              else
              {
                if (index_gap > Math.Abs(index - click_index))
                {
                  nearest_item = item;
                  index_gap = Math.Abs(index - click_index);
                  return_index = index;
                }
              }
            }
          }
        }
      }

      return return_index;
    }

    /// <summary>
    /// Tracks hover. It finds the hot item under the pointer and lights the add-row half the
    /// pointer is over. For normal items it arms a tiny-icon or name tooltip by storing the text
    /// and a screen position 15 pixels below the pointer in m_tool_tip_util, then restarting the
    /// start timer. It then compares the result with the previous hover target and the add-button
    /// state, and resets tooltips and repaints only when something changed.
    /// </summary>
    private void SetItemUnderCursor(PointF pointf)
    {
      Point point = new Point(pointf);
      m_item_under_cursor_during_mouse_move = null;
      foreach (NewItemEx item in m_collection_items)
      {
        if (item.IsHot)
        {
          item.HoverAddButton1 = false;
          item.HoverAddButton2 = false;

          if (item.Rect.Contains(point))
          {
            m_item_under_cursor_during_mouse_move = item;

            if (item.ItemType == ItemType.AddButtonItem)// RhRdkThumbnailList_NewImages\
            {
              if (item.AddButtonRect1.Contains(pointf))
              {
                item.HoverAddButton1 = true;
              }
              else if (item.AddButtonRect2.Contains(pointf))
              {
                item.HoverAddButton2 = true;
              }

              Invalidate();
            }

            if (item.ItemType == ItemType.Normal)
            {
              // A tiny-icon hit takes priority, and the name tip isn't armed.
              if (TinyIconCheck(item, point))
              {
                break;
              }

              if (m_tool_tip_start_timer != null)
              {
                if (bToolTipAlreadyShownForItem == false)
                {
                  m_tool_tip_start_timer.Stop();
                }
              }

              if (bToolTipAlreadyShownForItem == false)
              {
                if (m_tool_tip != null)
                {
                  // The name tip is armed when no tip is showing, or when the showing tip is a
                  // tiny-icon tip.
                  if (m_tool_tip.Visible == false || m_tool_tip_util.TinyIcon)
                  {
                    Point lp = new Point(PointToScreen(point));
                    m_tool_tip_util.Location = new Point(lp.X, lp.Y + 15);
                    m_tool_tip_util.TinyIcon = false;
                    m_tool_tip_util.Text = item.InternalThumbData.Content.Name;

                    m_tool_tip_start_timer.Stop();
                    m_tool_tip_start_timer.Start();
                  }

                  Invalidate();
                }
              }
              break;
            }
          }
        }
      }

      // When the pointer is over no item, tips are closed. The timer checks skip this under the
      // new-content-control binding, which has no tooltip timers.
      if (m_item_under_cursor_during_mouse_move == null)
      {
        if (m_tool_tip_start_timer != null && m_tool_tip_hide_timer != null)
        {
          ResetToolTips();
        }
      }

      // Entering or leaving the add button repaints and returns early, so the item-change tests
      // below wait until the next move.
      if (m_AddButton != null)
      {
        if (m_AddButton.Rect.Contains(point))
        {
          if (!m_add_button_under_cursor)
          {
            m_add_button_under_cursor = true;
            if (m_tool_tip != null)
            {
              ResetToolTips();
            }

            Invalidate();
            return;
          }
        }
        else
        {
          if (m_add_button_under_cursor)
          {
            m_add_button_under_cursor = false;
            if (m_tool_tip != null)
            {
              ResetToolTips();
            }

            Invalidate();
            return;
          }
        }
      }

      // Each change of hover target resets the once-per-item tooltip flag: entering an item from
      // empty space, leaving all items, or moving to a different item (compared by ID).
      if (m_item_under_cursor_during_mouse_move_old == null && m_item_under_cursor_during_mouse_move != null)
      {
        bToolTipAlreadyShownForItem = false;

        m_item_under_cursor_during_mouse_move_old = m_item_under_cursor_during_mouse_move;
        Invalidate();
        return;
      }
      if (m_item_under_cursor_during_mouse_move_old != null && m_item_under_cursor_during_mouse_move == null)
      {
        bToolTipAlreadyShownForItem = false;

        m_item_under_cursor_during_mouse_move_old = m_item_under_cursor_during_mouse_move;
        if (m_tool_tip != null)
        {
          ResetToolTips();
        }
        Invalidate();
        return;
      }

      if (m_item_under_cursor_during_mouse_move_old != null && m_item_under_cursor_during_mouse_move != null)
      {
        if (m_item_under_cursor_during_mouse_move_old.ID != m_item_under_cursor_during_mouse_move.ID)
        {
          m_item_under_cursor_during_mouse_move_old = m_item_under_cursor_during_mouse_move;
          bToolTipAlreadyShownForItem = false;
          if (m_tool_tip != null)
          {
            ResetToolTips();
          }
          Invalidate();
        }
      }
    }

    /// <summary>
    /// Returns the index of the tiny icon whose rectangle contains the point, or -1 when there is
    /// no hit, no item or no icon list.
    /// </summary>
    private int TinyIconHitTest(NewItemEx item, PointF point)
    {
      if (item == null)
      {
        return -1;
      }

      if (item.TinyIconRects == null)
      {
        return -1;
      }

      for (int index = 0; index < item.TinyIconRects.Count; index++)
      {
        if (item.TinyIconRects[index].Contains(point))
        {
          return index;
        }
      }
      return -1;
    }

    /// <summary>
    /// Arms a tooltip with the icon's text once each time the pointer enters a tiny icon. The
    /// shared static flag prevents the timer from restarting on every move. When the pointer leaves
    /// the icons, a tip that came from one is closed. Returns whether the pointer is over a tiny
    /// icon.
    /// </summary>
    private bool TinyIconCheck(NewItemEx item, PointF point)
    {
      int tiny_index = TinyIconHitTest(item, point);

      if (tiny_index >= 0)
      {
        if (m_tiny_icon_tooltip_added == false)
        {
          if (m_tool_tip != null)
          {
            Point lp = new Point(PointToScreen(point));
            m_tool_tip_util.Location = new Point(lp.X, lp.Y + 15);
            m_tool_tip_util.TinyIcon = true;
            m_tool_tip_util.Text = item.TinyIconTooltips[tiny_index];

            m_tool_tip_start_timer.Stop();
            m_tool_tip_start_timer.Start();
          }

          m_tiny_icon_tooltip_added = true;
        }

        return true;
      }
      else
      {
        if (m_tool_tip != null)
        {
          if (m_tiny_icon_tooltip_added)
          {
            ResetToolTips();
          }
        }

        m_tiny_icon_tooltip_added = false;
        return false;
      }
    }

    /// <summary>
    /// Reports a selection of this item alone unless it is already selected, so a secondary press
    /// on a selected item keeps the current selection.
    /// </summary>
    private void SelectItem(NewItemEx item, MouseButtons buttons)
    {
      if (item.Selected == false)// RhRdkThumbnailList_NewImages\
      {
        RenderContentCollection collection = new RenderContentCollection();
        if (item.InternalThumbData != null)
        {
          collection.Append(item.InternalThumbData.Content);
          ItemSelection(collection, buttons);
        }
      }
    }

    /// <summary>
    /// Returns true only when the press hits the add button and a handler received it. With no
    /// subscriber, the press falls through to the item hit test.
    /// </summary>
    private bool CheckOnAddButtonClick(MouseEventArgs e)
    {
      if (m_AddButton != null)
      {
        Point lp = new Point(e.Location);
        if (m_AddButton.Rect.Contains(lp))
        {
          if (OnAddButtonClick != null)
          {
            OnAddButtonClick(this, new EventArgs());
            return true;
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Reports a context click with the content of the last hovered item; that content is null over
    /// empty space or special rows.
    /// </summary>
    private void ControlClick(bool bOnItem, MouseButtons mousebutton)
    {
      if (OnControlClick == null)
      {
        return;
      }

      ControlClickEventArgs new_args = new ControlClickEventArgs();
      new_args.OnItem = bOnItem;
      new_args.MouseButton = mousebutton;
      new_args.Content = m_item_under_cursor_during_mouse_move?.InternalThumbData?.Content;
      OnControlClick(this, new_args);
    }

    /// <summary>
    /// Selection requests leave the control through this event. Draw later rebuilds the Selected
    /// flags from the view model's selection when items are redrawn after ClearItemHotness.
    /// </summary>
    private void ItemSelection(RenderContentCollection collection, MouseButtons button)
    {
      if (OnItemSelection == null)
      {
        return;
      }

      SelectionEventArgs args = new SelectionEventArgs();
      args.Collection = collection;
      args.MouseButton = button;
      args.CloseDropDown = true;
      OnItemSelection(this, args);
    }

    #region EVENT HANDLERS FOR LOSE FOCUS, GOT FOCUS
    protected override void OnLostFocus(EventArgs e)
    {
      base.OnLostFocus(e);
      Invalidate();
    }
    #endregion

    public bool Visible
    {
      get
      {
        return base.Visible;
      }
      set
      {
        base.Visible = value;
      } 
    }

    /// <summary>
    /// Painting waits until CreateUI has run with a visible rectangle.
    /// </summary>
    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      if (m_visible_rectavailable)
      {
        Draw(e);
      }
    }

    /// <summary>
    /// Paints the hot items and updates per-item state on the way. Each item's hot flag is
    /// recomputed from its overlap with the visible rectangle. An item that just became visible
    /// gets its preview requested or queued, its Selected and ChildSelected flags rebuilt from the
    /// current selection, and its tiny icons loaded. Items that are no longer hot dispose their
    /// tiny icons. Then the add button is drawn, a centred message appears when there are no items,
    /// and the preview timer starts if anything was queued.
    /// </summary>
    internal void Draw(PaintEventArgs e)
    {
      Rectangle visible_rect = GetVisibleRect();
      Graphics gr = e.Graphics;

      RenderContentCollection selected = null;

      if (visible_rect == Rectangle.Empty)
      {
        return;
      }

      if (m_collection_items == null)
      {
        return;
      }

      //Special cases RhRdkThumbnailList_SpecialCases\
      int item_height = m_thumbnailsize.Height;
      int item_width = m_thumbnailsize.Width;
      //th_modellist_list_bitmap\
      int bottom_row = visible_rect.Bottom / item_height;
      int top_row = visible_rect.Top / item_height;
      //th_modellist_list_bitmap\
      selected = GetSelectedContentsFromViewModel();

      // Hash sets turn the per-item selection test into lookups: the Ids of selected contents, and
      // the top-level parents of selected children. A content that is its own top-level parent is
      // left out, so it isn't marked as having a selected child.
      HashSet<Guid> hash_ids = new HashSet<Guid>();
      HashSet<Guid> hash_parent_ids = new HashSet<Guid>();

      if (selected != null)
      {
        foreach (RenderContent content in selected)
        {
          var content_id = content.Id;
          hash_ids.Add(content_id);

          var parent = content.TopLevelParent;
          if (parent != null)
          {
            var parent_id = parent.Id;

            if (!parent_id.Equals(content_id))
              hash_parent_ids.Add(parent_id);
          }
        }
      }

      foreach (NewItemEx item in m_collection_items)
      {
        Rectangle thumb_rect = new Rectangle(item.Rect);

        bool was_hot_before = item.IsHot;
        item.ThumbViewFocus = HasFocus;
        item.DrawUnits = m_show_units;

        // The item was hot before so it was in the drawn portion of the panel. We carry on
        // drawing the thumbnail and title as always. If it is now no longer hot, some special repaint
        // is required to refresh the visual to show this. 
        bool intersect = thumb_rect.Intersects(visible_rect);
        item.IsHot = intersect;
        //we need to run this always because an item can be not hot before but now hot
        item.DrawNote = false;
        item.HoverBackground = false;

        // The hover highlight and the note follow the target that SetItemUnderCursor recorded.
        if (m_item_under_cursor_during_mouse_move != null)
        {
          if (item.ID == m_item_under_cursor_during_mouse_move.ID)
          {
            item.DrawNote = true;
            item.HoverBackground = true;
          }
        }

        if (thumb_rect.Intersects(visible_rect))
        {
          if (thumb_rect.Width > 0 && thumb_rect.Height > 0)
          {
            if (was_hot_before == false)
            {
              item.DrawNote = false;
              item.HoverBackground = false;

              if (item.InternalThumbData != null)
              {
                // A preview is needed when the data is dirty, or when neither the item nor its
                // data has an image. Invoke runs the request on the UI thread before Draw
                // continues. A null result queues the item for OnPreviewTimer. The dirty flag is
                // cleared either way, so for queued items it is the timer that produces the image.
                if (item.InternalThumbData.IsDirty == true || (item.Image == null && item.InternalThumbData.Image == null))
                {
                  if (m_view_model != null)
                  {
                    if (CreatePreviews)
                    {
                      // This InvisibleCalls // RhRdkThumbnailList_Paint\
                      Application.Instance.Invoke(new Action(() =>
                      {
                        if (m_view_model == null)
                        {
                          return;
                        }
                        // Intersects is called before these miss if scrolling is done quickly
                        var bitmap = m_view_model.RequestRenderedPreview(item.InternalThumbData);
                        if (bitmap != null)
                        {
                          item.Image = bitmap;
                          item.InternalThumbData.Image = bitmap;
                        }
                        else
                        {
                          if (!preview_list.Contains(item))
                          {
                            preview_list.Add(item);
                          }
                        }
                      }));
                    }
                  }
                  else if (m_ncc_view_model != null)
                  {
                    // Under the new-content-control binding, only drop-down items request previews
                    // here.
                    if(item.ItemType == ItemType.DropDownItem)
                    {
                      // This InvisibleCalls // RhRdkThumbnailList_Paint\
                      Application.Instance.Invoke(new Action(() =>
                      {
                        // Intersects is called before these miss if scrolling is done quickly
                        Eto.Drawing.Bitmap bitmap = m_ncc_view_model.RequestRenderedPreview(item.InternalThumbData);
                        if (bitmap != null)
                        {
                          item.Image = bitmap;
                          item.InternalThumbData.Image = bitmap;
                        }
                        else
                        {
                          if (!preview_list.Contains(item))
                          {
                            preview_list.Add(item);
                          }
                        }
                      }));
                    }
                  }

                  item.InternalThumbData.IsDirty = false;
                }
                else if (item.Image == null && item.InternalThumbData.Image != null)
                {
                  // Clean data that already has an image is reused instead of being requested
                  // again.
                  item.Image = item.InternalThumbData.Image;
                }
              }

              item.UpdateUnits();

              // we run this one always because it could have been selected by something else..
              if (intersect)
              {
                item.Selected = false;
                item.ChildSelected = false;

                if (item.InternalThumbData != null)
                {
                  // Non-proxy items are matched by Id through the hash sets. ChildSelected marks a
                  // parent of a selected child; list and grid mark it only when the parent itself
                  // isn't selected, while tree mode marks it either way.
                  if (selected != null && item.InternalThumbData.Content.ProxyType != ProxyTypes.Instance)
                  {
                      var item_content_id = item.InternalThumbData.Content.Id;

                    if (hash_ids.Contains(item_content_id))
                    {
                      item.Selected = true;
                    }

                    if (hash_parent_ids.Contains(item_content_id) && (m_mode == ThumbnailUI.IRhRdkThumbnailList_Modes.Tree || !item.Selected))
                    {
                      item.ChildSelected = true;
                    }
                  }
                  else if (selected != null)
                  {
                    // Instance proxies need a scan. A selected instance matches the proxy's own
                    // Id, or marks it ChildSelected through its top-level parent. Any other
                    // selection is compared with the proxy's underlying instances, either directly
                    // or through the selection's top-level parent.
                    foreach (RenderContent content in selected)
                    {
                      if (item.InternalThumbData.Content.ProxyType == ProxyTypes.Instance)
                      {
                        if (content.ProxyType == ProxyTypes.Instance)
                        {
                          var item_content_id = item.InternalThumbData.Content.Id;
                          if (item_content_id.Equals(content.Id))
                          {
                            item.Selected = true;
                            break;
                          }
                          if (content.TopLevelParent != null && content.TopLevelParent.Id == item.InternalThumbData.Content.Id)
                          {
                            item.ChildSelected = true;
                            break;
                          }
                        }
                        else
                        {
                          var instancesCollection = new RenderContentCollection();
                          if (item.InternalThumbData.Content.GetUnderlyingInstances(instancesCollection))
                          {
                            foreach (RenderContent instance in instancesCollection)
                            {
                              if (instance.Id.Equals(content.Id))
                              {
                                item.Selected = true;
                                break;
                              }
                              if (content.TopLevelParent != null && content.TopLevelParent.Id == instance.Id)
                              {
                                item.ChildSelected = true;
                                break;
                              }
                            }
                          }
                        }
                      }
                    }
                  }
                }
                else
                {
                  // Special drop-down rows have no data; the assign-by row that matches the
                  // current AssignBy is drawn selected.
                  if (DropDownUI)
                  {
                    if (m_assignBy == AssignBys.LayerDefault && (item.ItemType == ItemType.AssignByLayer))
                    {
                      item.Selected = true;
                    }
                    else if (m_assignBy == AssignBys.RenderParent && (item.ItemType == ItemType.AssignByParent))
                    {
                      item.Selected = true;

                    }
                  }
                }
              }

              if (item.InternalThumbData != null)
              {
                if (was_hot_before == false)
                {
                  if (m_view_model != null)
                  {
                    // Tiny icons are fetched when an item becomes visible and disposed when it
                    // leaves, so icon images are kept only for on-screen items.
                    item.TinyIcons = m_view_model.GetTinyIcons(item.InternalThumbData.Content);
                    item.InternalThumbData.TinyIcons = item.TinyIcons;
                  }
                  else if (m_ncc_view_model != null)
                  {
                    item.TinyIcons = m_ncc_view_model.GetTinyIcons(item.InternalThumbData.Content);
                  }
                }
              }
            }
          }
        }

        if (item.IsHot)
        {
          item.DrawControl(gr);
        }
        else
        {
          if (item.TinyIcons != null)
          {
            foreach (var icon in item.TinyIcons)
            {
              icon.Dispose();
            }

            item.TinyIcons = null;
          }
        }
      }

      if (m_AddButton != null)
      {
        m_AddButton.Color = RdkUtilities.AddButtonColor(m_add_button_under_cursor);
        m_AddButton.IsHot = m_add_button_under_cursor;
        m_AddButton.DrawControl(gr);
      }

      // With an empty list, a word-wrapped, centred message for the content kind is drawn; other
      // kinds get an empty string. The text box is inset 50 pixels per side when the control is
      // over 200 pixels in that direction, and 5 otherwise.
      if (m_collection_items.Count == 0)
      {
        string message = "";
        if (m_kind == RenderContentKind.Material)
        {
          message = m_no_materials_selected_text;
        }

        if (m_kind == RenderContentKind.Environment)
        {
          message = m_no_environments_selected_text;
        }

        if (m_kind == RenderContentKind.Texture)
        {
          message = m_no_textures_selected_text;
        }

        Font font_to_use = SystemFonts.Default();
        SizeF size = gr.MeasureString(font_to_use, message);
        float bottom = size.Height;
        float width = size.Width;
        RectangleF rect = (RectangleF)visible_rect;
        if (this.Width > 200)
        {
          rect.Inflate(new SizeF(-50, 0));
        }
        else
        {
          rect.Inflate(new SizeF(-5, 0));
        }

        if (this.Height > 200)
        {
          rect.Inflate(new SizeF(0, -50));
        }
        else
        {
          rect.Inflate(new SizeF(0, -5));
        }

        // The text starts one text height above the control's vertical centre.
        rect.Top = (Height / 2) - bottom;
        var tcolor = Rhino.Runtime.HostUtils.RunningOnWindows ? RdkUtilities.TextColor() : Eto.Drawing.SystemColors.ControlText;

        var myBrush = new SolidBrush(tcolor);
        if (rect.Width > 1 && rect.Height > 1)
        {
          gr.DrawText(font_to_use, myBrush, rect, message, FormattedTextWrapMode.Word, FormattedTextAlignment.Center, FormattedTextTrimming.CharacterEllipsis);
        }
      }

      // Queued previews are rendered by OnPreviewTimer, one per tick.
      if (preview_list.Count > 0)
      {
        if (!m_preview_timer.Started)
        {
          m_preview_timer.Start();
        }
      }
    }

    private void OnPreviewTimer(object sender, EventArgs e)
    {
      // This is called with max one image per tick from invalidated paint
      // This is a heavy operation that will be a part of the queue when doing lazy invalidate when scrolling
      if (preview_list.Count > 0)
      {
        var item = preview_list[0];
        preview_list.RemoveAt(0);
        // Drop-down rows render through the new-content-control model and all other items through
        // the thumbnail-list view model. Exceptions are caught so a failed preview doesn't
        // propagate out of the timer tick.
        try
        {
          if(item.ItemType != ItemType.DropDownItem)
            m_view_model.CreatePreviewImage(item.InternalThumbData, true, true, 0, 0);
          else
            m_ncc_view_model.CreateDropDownPreviewImage(item.InternalThumbData);
        }
        catch
        {
          // Do nothing..
        }
      }
      // The timer stops after each item; a later Draw or StartPreviewTimer starts it again while
      // items remain queued.
      m_preview_timer.Stop();
    }
  }
}
