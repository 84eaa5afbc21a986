// Stand-in for the host SDK's ThumbView: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.UI.Controls
{
  public class ThumbView : Eto.Forms.Drawable
  {
    public class ThumbImageEventArgs
    {
      public Rhino.UI.Controls.Thumb Thumb { get; set; }
    }
    public class ItemRenamedEventArgs
    {
      public string old_name { get; set; }
      public string new_name { get; set; }
      public Rhino.UI.Controls.Thumb thumb { get; set; }
    }
    public class ThumbEventArgs
    {
      public Rhino.UI.Controls.ThumbView.ThumbClickType ClickTypeValue { get; set; }

      public Rhino.UI.Controls.Thumb Thumb { get; set; }
    }

    public void ResetToolTips() { }

    public event EventHandler OnDeleteKey;

    public event EventHandler<Rhino.UI.Controls.ThumbView.ItemRenamedEventArgs> OnItemRenamingEvent;

    public void UpdateThumb(Rhino.UI.Controls.Thumb thumb) { }

    public void Edit(Rhino.UI.Controls.Thumb thumb) { }

    /// <summary>The clicks a view tells of: a double click (of the left button; the panels of each version name it
    /// differently).</summary>
    public enum ThumbClickType
    {
      DoubleClick,
      DoubleLeft = DoubleClick,
    }

    /// <summary>A user's click on a thumb (the host's Select; DoubleClick clicks twice): the thumb becomes the selection,
    /// which the view tells of, and a double click is told too.</summary>
    internal void Click(Rhino.UI.Controls.Thumb thumb, bool twice)
    {
      foreach (var item in Items?.OfType<Rhino.UI.Controls.Thumb>() ?? Enumerable.Empty<Rhino.UI.Controls.Thumb>())
        item.Selected = item == thumb;
      OnSelectionChangedEvent?.Invoke(this, EventArgs.Empty);
      if (twice)
        OnThumbClickEvent?.Invoke(this, new ThumbEventArgs { ClickTypeValue = ThumbClickType.DoubleClick, Thumb = thumb });
    }

    public event EventHandler<Rhino.UI.Controls.ThumbView.ThumbImageEventArgs> OnThumbImageEvent;

    public event EventHandler<Rhino.UI.Controls.ThumbView.ItemRenamedEventArgs> OnItemRenamedEvent;

    public event EventHandler OnThumbContextMenuEvent;

    public event EventHandler OnContextMenuEvent;

    public event EventHandler<Rhino.UI.Controls.ThumbView.ThumbEventArgs> OnThumbClickEvent;

    public event EventHandler OnSelectionChangedEvent;

    public Eto.Forms.BorderType ScrollableBorder { get; set; }

    /// <summary>Where a drag over the view would drop: before which thumb (-1: at the end).</summary>
    public class DragInfo
    {
      public int m_insert_before_index = -1;
    }

    /// <summary>Nothing is laid out here, so a drop goes at the end.</summary>
    public DragInfo GetDragInfo(Eto.Forms.DragEventArgs e) => new DragInfo();

    public void HandleDragOverEffects(Eto.Forms.DragEventArgs e) { }

    public void HandleDragLeaveEffects(Eto.Forms.DragEventArgs e) { }

    public Rhino.UI.Controls.Thumb GetThumbOnLocation(Eto.Drawing.Point arg0) => default;

    public int Spacing { get; set; }

    public Eto.Drawing.Size ThumbSize { get; set; }

    public int ScrollToRow { get; set; }

    public enum ViewMode
    {
      List,
      Grid,
      Flow,
    }

    public Rhino.UI.Controls.ThumbView.ViewMode Mode { get; set; }

    public System.Collections.ArrayList Items { get; set; }

    public bool AllowNameEdit { get; set; }

    public void HandleDragDropEffects(EventArgs e) { }

    public void HandleDragLeaveEffects(EventArgs e) { }

    public void HandleDragOverEffects(EventArgs e) { }

    public void HandleDragEnterEffects(EventArgs e) { }

    public bool RequestImagesWhenHot { get; set; }

    public int ThumbViewPadding { get; set; }

    public bool ShowThumbnailBorders { get; set; }

    public object GetThumbOnLocation(Eto.Drawing.PointF location) => default;
  }
}
