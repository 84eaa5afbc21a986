/*
 * Defines the data types a thumbnail list of render contents passes around: display settings,
 * event arguments for drags, drop-downs, clicks and additions, a context menu command, a tooltip
 * and a tree-grid item. A ContextMenuCommand keeps only the id of an RDK UI task and the way it
 * was built. When run, it rebuilds a task collection from the owning ThumbnailList and executes
 * the task it finds there. CustomTreeGridItem holds a content's name, images, tiny icons and
 * tooltips. It raises PropertyChanged only for the rendered image, render hash, tiny icons and
 * tooltips, so bound cells refresh for those alone. CustomTipEx clears a static flag on
 * ThumbnailViewEx whenever it closes.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.ComponentModel;
using Eto.Forms;
using Eto.Drawing;
using Eto;
using Rhino;
using Rhino.Render;

#pragma warning disable SA1600, CS1591

namespace RDK.Controls.Thumbnaillist
{
  using RenderContent = Rhino.Render.RenderContent;
  /// <summary>
  /// Setters assign only when the value differs and raise no notification, so whoever changes these
  /// settings must refresh the view itself.
  /// </summary>
  internal class ContentSettings
  {
    Rhino.Render.DataSources.Sizes m_size;
    Size m_thumb_size;
    Rhino.Render.DataSources.Modes m_mode;
    bool m_show_units;
    bool m_show_labels;

    public Size ThumbSize
    {
      get
      {
        return m_thumb_size;
      }
      set
      {
        if (m_thumb_size != value)
        {
          m_thumb_size = value;
        }
      }
    }

    public Rhino.Render.DataSources.Sizes Size
    {
      get
      {
        return m_size;
      }
      set
      {
        if (m_size != value)
        {
          m_size = value;
        }
      }
    }

    public Rhino.Render.DataSources.Modes Mode
    {
      get
      {
        return m_mode;
      }
      set
      {
        if (m_mode != value)
        {
          m_mode = value;
        }
      }
    }

    public bool ShowUnits
    {
      get
      {
        return m_show_units;
      }
      set
      {
        if (m_show_units != value)
        {
          m_show_units = value;
        }
      }
    }

    public bool ShowLabels
    {
      get
      {
        return m_show_labels;
      }
      set
      {
        if (m_show_labels != value)
        {
          m_show_labels = value;
        }
      }
    }
  }

  internal class AddItemEventArgs : EventArgs
  {
    public RenderContentKind Kind;
  }

  internal class NewItemDragEventArgs : EventArgs
  {
    public PointF Point { get; private set; }
    public NewItemEx Item { get; private set; }
    public ItemDragType Type
    {
      get;
      private set;
    }
    public NewItemDragEventArgs(NewItemEx item, ItemDragType type, PointF point)
    {
      this.Item = item;
      this.Type = type;
      this.Point = point;
    }
  }

  internal class DropDownEventArgs : EventArgs
  {
    public bool Shown { get; set; }
  }

  internal class ControlClickEventArgs : EventArgs
  {
    /// <summary>
    /// The default constructor leaves OnItem false, which means the click was off any item.
    /// </summary>
    public ControlClickEventArgs() { }

    public ControlClickEventArgs(bool onItem) => OnItem = onItem;

    // True if the click was on an item, false if it was anywhere else on the control
    public bool OnItem { get; set; }
    // The mouse button that was clicked
    public MouseButtons MouseButton { get; set; }
    // The RenderContent that was clicked on (if the click was on an item)
    public RenderContent Content { get; set; }
  }

  /// <summary>
  /// Either a separator, made by the parameterless constructor, or a command tied to a UI task. The
  /// task is kept only by its id and is looked up again when the command runs.
  /// </summary>
  internal class ContextMenuCommand : Command
  {
    readonly bool m_bIsSeparator;
    readonly bool m_bAddButton;
    Guid m_task_uuid;
    RenderContentKind m_kind;
    bool m_bOnItem;
    ThumbnailList m_thumb_list;
    public bool IsSeparator { get { return m_bIsSeparator; } }

    /// <summary>
    /// Only IsSeparator is set here; MenuText, the task id and the thumbnail list keep their
    /// defaults.
    /// </summary>
    public ContextMenuCommand()
    {
      m_bIsSeparator = true;
    }
    public ContextMenuCommand(Rhino.Render.UICommands.UICommand task,
                              Rhino.Render.UICommands.UICommandOrigin origin,
                              RenderContentKind kind,
                              bool bOnItem,
                              ThumbnailList thumb,
                              bool bAddButton)
    {
      m_task_uuid = task.Id();
      m_kind = kind;
      m_bOnItem = bOnItem;
      m_thumb_list = thumb;
      m_bAddButton = bAddButton;

      // The menu text depends on both the origin and the content kind, so the same task can read
      // differently in different menus.
      MenuText = task.MenuString(origin, m_kind);

      // The task state is read once, while the menu is built, so Enabled and the icon show that
      // moment and are not updated later.
      using (var update = new Rhino.Render.UICommands.UICommandUpdate(origin))
      {
        task.Update(update);
        Enabled = update.IsEnabled();

        // Checked tasks get the IconIn image and unchecked tasks get IconOut, both requested at 32
        // by 32. Disabled tasks, or a null icon, leave the command without an image.
        if (Enabled)
        {
          if (update.IsChecked())
          {
            var icon = task.IconIn(m_kind, 32, 32);
            if (icon != null)
            {
              Image = Rhino.UI.EtoExtensions.ToEto(icon);
              return;
            }
          }
          else
          {
            var icon = task.IconOut(m_kind, 32, 32);
            if (icon != null)
            {
              Image = Rhino.UI.EtoExtensions.ToEto(icon);
            }
          }
        }
      }
    }

    /// <summary>
    /// Builds a fresh origin and task collection using the same on-item and add-button flags that
    /// were used when the menu was made. If the stored id is no longer found, nothing runs. Every
    /// disposable is released when the using blocks end.
    /// </summary>
    protected override void OnExecuted(EventArgs e)
    {
      base.OnExecuted(e);

      using (var origfact = m_thumb_list.GetTaskOriginFactory(m_bOnItem))
      using (var tasks = new RDK.DataSources.MenuTaskCollection())
      using (var origin = m_bAddButton ? origfact.NewButtonTaskOrigin(m_thumb_list.ViewModel.Kind, false) : origfact.Origin())
      {
        tasks.Build(origin, m_bOnItem);
        // The parent window handle is set before the task is found and executed, so the task runs
        // with the list's window as its owner.
        origin.ParentWindow = m_thumb_list.ParentWindow.NativeHandle;
        using (var task = tasks.Find(m_task_uuid))
        {
          if (task == null)
            return;
          task.UserExecute(origin);
        }
      }
    }
  }

  /// <summary>
  /// ToolTipClosed tracks visibility: it is false once the tip is shown and true once it starts
  /// closing.
  /// </summary>
  internal class CustomTipEx : CustomTip
  {
    protected override void OnClosing(CancelEventArgs e)
    {
      ToolTipClosed = true;

      // This flag is static, so closing any tip resets it for every ThumbnailViewEx.
      ThumbnailViewEx.m_tiny_icon_tooltip_added = false;

      base.OnClosing(e);
    }

    protected override void OnShown(EventArgs e)
    {
      ToolTipClosed = false;

      base.OnShown(e);
    }

    public bool TinyIcon;
    public bool ToolTipClosed;
  }

  /// <summary>
  /// Only RenderHash, RenderedImage, TinyIcon1 to TinyIcon3 and ToolTip1 to ToolTip3 notify when
  /// set. Changes to the name, key, selection, Image or Content raise no event.
  /// </summary>
  internal class CustomTreeGridItem : TreeGridItem, INotifyPropertyChanged
  {
    string m_key;
    string m_name;
    string m_name_decoration;
    bool m_selected;
    Eto.Drawing.Image m_image;
    Eto.Drawing.Image m_rendered_image;
    uint m_render_hash;
    List<RDK.DataSources.TinyIcon> m_tiny_icons;
    Eto.Drawing.Image m_tiny_icon1;
    Eto.Drawing.Image m_tiny_icon2;
    Eto.Drawing.Image m_tiny_icon3;
    String m_tool_tip1;
    String m_tool_tip2;
    String m_tool_tip3;
    RenderContent m_content;
    RDK.Controls.ThumbnailUI.InternalThumbData m_thumb_data;
    bool m_bNameVaries;

    public event PropertyChangedEventHandler PropertyChanged;
    /// <summary>
    /// CallerMemberName fills in the calling setter's name, so each notifying property reports
    /// itself without passing a string.
    /// </summary>
    void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string memberName = null)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(memberName));
    }

    public bool NameVaries { get { return m_bNameVaries; } }

    public RDK.Controls.ThumbnailUI.InternalThumbData ThumbData
    {
      get { return m_thumb_data; }
      set { m_thumb_data = value; }
    }

    public RenderContent Content
    {
      get
      {
        return m_content;
      }
      // Counts the content's underlying instances. NameVaries becomes true only for more than one:
      // three instances give true, while one instance or a failed lookup gives false. The value
      // must not be null, because it is queried straight away.
      set
      {
        m_content = value;

        using (var list = new RenderContentCollection())
        {
          int count = 0;
          var got = m_content.GetUnderlyingInstances(list);

          if (got)
          {
            foreach (var item in list)
              count++;
          }

          if (count > 1)
            m_bNameVaries = true;
          else
            m_bNameVaries = false;
        }
      }
    }
    public bool Selected
    {
      get
      {
        return m_selected;
      }
      set
      {
        m_selected = value;
      }
    }
    public string Key
    {
      get
      {
        return m_key;
      }
      set
      {
        m_key = value;
      }
    }
    public bool Editing { get; set; }
    string m_name_edited = "";
    public string NameEdited
    {
      get { return m_name_edited; }
      set { m_name_edited = value; }
    }
    public string EmptyString { get { return ""; } }
    /// <summary>The text the tree shows for the item: its name with its decoration, or the name while it is edited.</summary>
    public string NameDisplay { get; set; }
    public string DisplayName
    {
      get
      {
        // While editing, the bare name is returned so the editor never shows the decoration.
        // Otherwise, a name "Wood" with decoration "*" gives "Wood*".
        if (Editing)
          return m_name;
        else
          return m_name + NameDecoration;
      }

      // When not editing, the name changes only if the value differs from the current display
      // text, so writing back "Wood*" leaves the name as "Wood". While editing, the value goes
      // only to NameEdited and the name stays unchanged.
      set
      {
        if (Editing == false && String.CompareOrdinal(value, DisplayName) != 0)
          m_name = value;

        if (Editing)
          m_name_edited = value;
      }
    }
    public string NameDecoration
    {
      get
      {
        return m_name_decoration;
      }
      set
      {
        m_name_decoration = value;
      }
    }
    public string Name
    {
      get
      {
        return m_name;
      }
      set
      {
        m_name = value;
      }
    }
    public List<RDK.DataSources.TinyIcon> TinyIcons
    {
      get
      {
        return m_tiny_icons;
      }
      set
      {
        m_tiny_icons = value;
      }
    }

    public Eto.Drawing.Image Image
    {
      get
      {
        return m_image;
      }
      set
      {
        m_image = value;
      }
    }

    public uint RenderHash
    {
      get
      {
        return m_render_hash;
      }
      set
      {
        m_render_hash = value;
        OnPropertyChanged();
      }
    }

    public Eto.Drawing.Image RenderedImage
    {
      get
      {
        return m_rendered_image;
      }
      set
      {
        m_rendered_image = value;
        OnPropertyChanged();
      }
    }

    public Eto.Drawing.Image TinyIcon1
    {
      get
      {
        return m_tiny_icon1;
      }
      set
      {
        m_tiny_icon1 = value;
        OnPropertyChanged();
      }
    }
    public Eto.Drawing.Image TinyIcon2
    {
      get
    {
        return m_tiny_icon2;
      }
      set
      {
        m_tiny_icon2 = value;
        OnPropertyChanged();
      }
    }
    public Eto.Drawing.Image TinyIcon3
    {
      get
      {
        return m_tiny_icon3;
      }
      set
      {
        m_tiny_icon3 = value;
        OnPropertyChanged();
      }
    }

    public String ToolTip1
    {
      get
      {
        return m_tool_tip1;
      }
      set
      {
        m_tool_tip1 = value;
        OnPropertyChanged();
      }
    }
    public String ToolTip2
    {
      get
      {
        return m_tool_tip2;
      }
      set
      {
        m_tool_tip2 = value;
        OnPropertyChanged();
      }
    }
    public String ToolTip3
    {
      get
      {
        return m_tool_tip3;
      }
      set
      {
        m_tool_tip3 = value;
        OnPropertyChanged();
      }
    }
  }

#pragma warning restore SA1600, CS1591
}
