/*
 * Builds a scrolling list of decal rows with per-row controls. DecalsList owns a List of
 * DecalListItem panels; it subscribes to each item's OnListItemEvent and re-raises it as its own
 * event, so a host hears every row's clicks, visibility toggles and button presses through one
 * event. Selection lives in DecalsList as a row index and is pushed into each item's Selected
 * flag, which recolors that row's label. Both classes follow theme changes only while loaded,
 * hooking ThemeSettings.ThemeChanged on LoadComplete and unhooking it on UnLoad. DecalIconButton
 * and its subclasses draw a 16x16 image with a hover highlight.
 */
using System;
using System.Collections.Generic;

using Eto.Forms;
using Eto.Drawing;
using Rhino.DocObjects;
using Rhino.UI.Controls;
using Rhino.UI;

namespace RDK.Panels.DecalsPropertiesPage
{
  internal class DecalsList : Panel
  {
    /// <summary>
    /// Raised for every event of every item in the current list; the sender is this list, and the
    /// args pass through unchanged, so e.Item identifies the row.
    /// </summary>
    public event ListHandler OnListItemEvent;

    public delegate void ListHandler(object sender, ListItemEventArgs e);

    /// <summary>
    /// Assigning this field directly skips the event rewiring and layout rebuild that the List
    /// setter performs.
    /// </summary>
    public List<DecalListItem> m_list;
    /// <summary>
    /// Shown only when the list is empty; one instance is reused across every layout rebuild.
    /// </summary>
    readonly Eto.Forms.Label m_no_decals_lb = new Eto.Forms.Label() { Text = Localization.LocalizeString("There are currently no decals on the selected objects. Click the [+] button to add some.", 433), TextAlignment = TextAlignment.Center, VerticalAlignment = VerticalAlignment.Center};

    public DecalsList()
    {
      // The label has its own load handlers because it sits in the visual tree only while the list
      // is empty, so its theme subscription follows its own load state rather than the panel's.
      this.m_no_decals_lb.LoadComplete += this.OnNoDecalsLabelLoadComplete;
      this.m_no_decals_lb.UnLoad += this.OnNoDecalsLabelUnLoad;

      this.LoadComplete += this.OnLoadComplete;
      this.UnLoad += this.OnUnLoad;
    }

    private void OnLoadComplete(object sender, EventArgs e)
    {
      this.BackgroundColor = Rhino.UI.ThemeSettings.Content.List.Enabled.Background;
      // Removing before adding keeps a single subscription even if LoadComplete fires more than
      // once.
      Rhino.UI.ThemeSettings.ThemeChanged -= OnThemeChanged;
      Rhino.UI.ThemeSettings.ThemeChanged += OnThemeChanged;
    }

    private void OnUnLoad(object sender, EventArgs e)
    {
      Rhino.UI.ThemeSettings.ThemeChanged -= OnThemeChanged;
    }

    private void OnThemeChanged(object sender, EventArgs e)
    {
      this.BackgroundColor = Rhino.UI.ThemeSettings.Content.List.Enabled.Background;
    }

    private void OnNoDecalsLabelLoadComplete(object sender, EventArgs e)
    {
      this.m_no_decals_lb.BackgroundColor = Rhino.UI.ThemeSettings.Content.List.Enabled.Background;
      Rhino.UI.ThemeSettings.ThemeChanged += OnNoDecalsLabelThemeChanged;
    }

    private void OnNoDecalsLabelUnLoad(object sender, EventArgs e)
    {
      Rhino.UI.ThemeSettings.ThemeChanged -= OnNoDecalsLabelThemeChanged;
    }

    private void OnNoDecalsLabelThemeChanged(object sender, EventArgs e)
    {
      this.m_no_decals_lb.BackgroundColor = Rhino.UI.ThemeSettings.Content.List.Enabled.Background;
    }

    /// <summary>
    /// The setter first detaches from the old items so they stop forwarding events, then attaches
    /// to the new ones and rebuilds the layout.
    /// </summary>
    public List<DecalListItem> List
    {
      get
      {
        return m_list;
      }
      set
      {
        if (m_list != null) {
          foreach (DecalListItem item in m_list) {
            item.OnListItemEvent -= ListItemEventReceived;
          }
        }

        // Rows of another list start unselected; the same list, patched in place, keeps its
        // selected row.
        if (value != m_list)
          m_selected_row = -1;
        m_list = value;

        if (m_list != null)
        {
          foreach (DecalListItem item in m_list)
          {
            item.OnListItemEvent += ListItemEventReceived;
          }
        }

        // Runs on every assignment, including reassigning the same list, so a list patched in
        // place gets its rows re-laid out.
        InitializeLayout();
      }
    }

    public int Count
    {
      get
      {
        return m_list.Count;
      }
    }

    public int SelectedRow
    {
      get
      {
        return m_selected_row;
      }
      set
      {
        // Values above the last index are clamped to it, for example 7 becomes 2 with three items;
        // with an empty list max_index is -1, so any value becomes -1. Negative values are not
        // clamped, and since no index matches them, every row ends up unselected.
        int max_index = m_list.Count - 1;
        if (value > max_index)
          value = max_index;

        // Items are touched only on a real change; every item's Selected is then rewritten, so at
        // most one row is highlighted.
        if (m_selected_row != value)
        {
          m_selected_row = value;
          
          for (int i=0; i<m_list.Count; i++)
          {
            m_list[i].Selected = (m_selected_row == i);
          }            
        }
      }
    }

    public DecalListItem SelectedItem
    {
      get
      {
        // Returns null when nothing is selected (-1) or the index is out of range.
        return GetDecalListItemAt(m_selected_row);
      }
      set
      {
        if (value == null)
          return;

        for (int i = 0; i < m_list.Count; i++)
        {
          // Rows are matched by CRC rather than by reference, so an item from another list still
          // selects the row whose CRC matches; the first match wins, and no match leaves the
          // selection unchanged.
          if (m_list[i].CRC == value.CRC)
          {
            SelectedRow = i;
            break;
          }
        }
      }
    }

    private DecalListItem GetDecalListItemAt(int index)
    {
      if (index < 0 || index >= m_list.Count)
        return null;

      return m_list[index];
    }

    /// <summary>
    /// Each item becomes one table row. An empty list shows the padded notice label with no
    /// scrolling; otherwise the rows go into a top-aligned stretching stack inside a borderless
    /// scrollable.
    /// </summary>
    private void InitializeLayout()
    {
      TableLayout layout = new TableLayout();

      foreach (DecalListItem item in m_list)
      {
        layout.Rows.Add(item);
      }

      if (m_list.Count == 0)
      {
        TableLayout tl = new TableLayout
        {
          Padding = new Padding(20, 20, 20, 0),
          Rows =
          {
            new TableRow(m_no_decals_lb),
          }
        };

        layout.Rows.Add(tl);
      }
      else
      {
        // A null row in an Eto TableLayout is a scaling spacer that takes up the leftover height,
        // keeping the item rows packed at the top.
        layout.Rows.Add(null);
      }

      StackLayout stack_layout = new StackLayout()
      {
        Orientation = Orientation.Vertical,
        HorizontalContentAlignment = HorizontalAlignment.Stretch,
        VerticalContentAlignment = VerticalAlignment.Top,
        Width = 1,
      };

      Scrollable scroll_panel = new Scrollable()
      {
        Border = BorderType.None
      };

      if (m_list.Count == 0)
      {
        this.Content = layout;
      }
      else
      {
        stack_layout.Items.Add(new StackLayoutItem(layout, true));
        scroll_panel.Content = stack_layout;
        scroll_panel.Padding = 2;
        this.Content = scroll_panel;
      }
    }

    /// <summary>
    /// Re-raises the item's event with this list as sender.
    /// </summary>
    private void ListItemEventReceived(object sender, ListItemEventArgs e)
    {
      if (OnListItemEvent != null)
        OnListItemEvent(this, e);
    }

    /// <summary>
    /// -1 means no row is selected.
    /// </summary>
    private int m_selected_row = -1;
  } //class

  /// <summary>
  /// This class represents one item in the decal list.
  /// </summary>
  public class DecalListItem : Panel
  {
    private readonly Eto.Forms.Label m_row_label;
    private readonly ImageView m_row_icon;
    private bool m_selected;
    private Guid m_texture_id;
    private readonly CheckBox m_check_visible;
    private readonly DecalToggleWidgetIconButton m_toggle_widget_icon_button;
    private readonly DecalDeleteIconButton m_delete_decal_icon_button;
    private readonly DecalDuplicateIconButton m_duplicate_decal_icon_button;
    private readonly DecalPropertiesIconButton m_properties_icon_button;
    private bool m_show_widget;
    private bool m_show_properties;
    private Rhino.Render.DecalMapping m_mapping;

    public delegate void ListItemHandler(object sender, ListItemEventArgs e);
    public event ListItemHandler OnListItemEvent;
    
    public int Row { get; set; }
    /// <summary>
    /// The key that DecalsList.SelectedItem matches on.
    /// </summary>
    public int CRC { get; set; }
    /// <summary>
    /// 1 shows a checked box, 0 unchecked, -1 and 2 indeterminate; any other value is stored but
    /// leaves the box as it was.
    /// </summary>
    public int  Visibility
    {
      get {
        return m_visibility;
      }
      set {
        m_visibility = value;
        // Without detaching, setting Checked would fire CheckVisibleChanged, which flips
        // Visibility again and raises ToggleVisible for a change the user never made.
        m_check_visible.CheckedChanged -= CheckVisibleChanged;
        switch(value)
        {
          case -1:
          case 2: 
            m_check_visible.Checked = null;
            break;
          case 1:
            m_check_visible.Checked = true;
            break;
          case 0:
            m_check_visible.Checked = false;
            break;
        }
        m_check_visible.CheckedChanged += CheckVisibleChanged;
      }
    }
    /// <summary>
    /// The default -1 shows the check box as indeterminate.
    /// </summary>
    private int m_visibility = -1;
    public Rhino.Render.DecalMapping Mapping
    {
      get
      {
        return m_mapping;
      }
      set {
        m_mapping = value;
        m_toggle_widget_icon_button.Mapping = value;
      }
    }
    public Guid TextureID
    {
      get
      {
        return m_texture_id;
      }
      set 
      {
        m_texture_id = value;
      }
    }
    /// <summary>
    /// Read only by InitializeLayout, so a later change does not show or hide the properties button
    /// until the layout is rebuilt.
    /// </summary>
    public bool ShowProperties
    {
      get
      {
        return m_show_properties;
      }
      set
      {
        m_show_properties = value;
      }
    }
    public bool ShowWidget
    {
      get
      {
        return m_show_widget;
      }
      set
      {
        m_show_widget = value;
        // Keeps the toggle button's On state in step with the flag.
        m_toggle_widget_icon_button.On = m_show_widget;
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
        UpdateColors();
      }
    }
    public string Label
    {
      get
      {
        return m_row_label.Text;
      }
      set
      {
        // A leading space is added, so the getter returns it too: setting "Decal" reads back "
        // Decal".
        m_row_label.Text = " " + value;
      }
    }
    public Image Icon
    {
      get
      {
        return m_row_icon.Image;
      }
      set
      {
        m_row_icon.Image = value;
      }
    }
    /// <summary>
    /// Builds the child controls and wires their handlers but does not call InitializeLayout, so an
    /// item made with this constructor alone has no content.
    /// </summary>
    public DecalListItem() 
    {
      m_row_icon = new ImageView();
      m_check_visible = new CheckBox { ThreeState = true };
      m_check_visible.CheckedChanged += CheckVisibleChanged;
      m_properties_icon_button = new DecalPropertiesIconButton();
      m_properties_icon_button.MouseUp += DecalPropertiesIconButtonClick;
      m_delete_decal_icon_button = new DecalDeleteIconButton();
      m_delete_decal_icon_button.MouseUp += DecalDeleteIconButtonClick;
      m_duplicate_decal_icon_button = new DecalDuplicateIconButton();
      m_duplicate_decal_icon_button.MouseUp += DecalDuplicateIconButtonClick;
      m_toggle_widget_icon_button = new DecalToggleWidgetIconButton();
      m_toggle_widget_icon_button.MouseUp += DecalWidgetIconButtonClick;
      m_row_label = new Eto.Forms.Label
      {
        TextAlignment = TextAlignment.Left,
        VerticalAlignment = VerticalAlignment.Center,
        Wrap = WrapMode.None,
      };
      m_row_label.MouseUp += LabelMouseUp;

      // Turns off panel color styling for the label, leaving its text and background colors to
      // UpdateColors.
      RhinoLayout.DisablePanelColorStyling(m_row_label, RhinoLayout.DisablePanelColorStylingProperty.All);
      UpdateColors();

      this.LoadComplete += OnLoadComplete;
      this.UnLoad += OnUnLoad;
    }

    private void OnLoadComplete(object sender, EventArgs e)
    {
      UpdateColors();
      Rhino.UI.ThemeSettings.ThemeChanged -= OnThemeChanged;
      Rhino.UI.ThemeSettings.ThemeChanged += OnThemeChanged;
    }

    private void OnUnLoad(object sender, EventArgs e)
    {
      Rhino.UI.ThemeSettings.ThemeChanged -= OnThemeChanged;
    }

    /// <summary>
    /// Recolors the label for the new theme and invalidates every child so each one repaints with
    /// the new theme's colors.
    /// </summary>
    private void OnThemeChanged(object sender, EventArgs e)
    {
      UpdateColors();
      m_check_visible.Invalidate();
      m_row_icon.Invalidate();
      m_properties_icon_button.Invalidate();
      m_duplicate_decal_icon_button.Invalidate();
      m_toggle_widget_icon_button.Invalidate();
      m_delete_decal_icon_button.Invalidate();
    }

    /// <summary>
    /// On a right-click, the same MouseDown/MouseUp pair a normal click raises is sent first, so
    /// the host handles it as a click on this row before the menu opens. A new menu is built on
    /// every right-click.
    /// </summary>
    private void LabelMouseUp(object sender, MouseEventArgs e)
    {
      if (e.Buttons == MouseButtons.Alternate)
      {
        HandleListItemEvent(ListItemEvent.MouseDown);
        HandleListItemEvent(ListItemEvent.MouseUp);

        ContextMenu context_menu = new ContextMenu();
        // The flag is true only for Visibility 1; the indeterminate states -1 and 2 count as not
        // visible.
        context_menu.Items.Add(new VisibilityCommand(this, m_visibility == 1));
        context_menu.Items.Add(new SeparatorMenuItem());
        context_menu.Items.Add(new CopyCommand(this));
        context_menu.Items.Add(new ToggleWidgetCommand(this, m_mapping));
        context_menu.Items.Add(new DeleteCommand(this));

        ContextMenu = context_menu;
        ContextMenu.Show();
        ContextMenu.Closed += OnContextMenuClosed;
      }
    }

    private void OnContextMenuClosed(object sender, EventArgs e)
    {
      // Detaches the closed menu so it is not left set on the panel.
      ContextMenu = null;
    }

    /// <summary>
    /// Initializes a new instance of the DecalListItem class.
    /// </summary>
    /// <param name="icon">This row's icon (thumbnail).</param>
    /// <param name="label">This row's label.</param>
    /// <param name="row">This row's number.</param>
    /// <param name="crc">This row's decal's CRC value.</param>
    /// <param name="texture_id">This row's decal's texture ID.</param>
    /// <param name="vis">This row's decal's visibility state.</param>
    /// <param name="show_widget">True to show this item's decal's widget.</param>
    /// <param name="mapping">This row's decal's mapping.</param>
    /// <param name="bPropertiesSupported">True to show the decal properties button.</param>
    public DecalListItem(Image icon, string label, int crc, Guid texture_id, int vis, bool show_widget, Rhino.Render.DecalMapping mapping, int row, bool bPropertiesSupported) : this()
    {
      // this() has already wired CheckedChanged, but the Visibility setter detaches it while
      // updating, so building an item raises no ToggleVisible. ShowProperties is set before
      // InitializeLayout because the layout reads it.
      this.CRC = crc;
      this.Row = row;
      this.Visibility = vis;
      this.Icon = icon;
      this.Label = label;
      this.Mapping = mapping;
      this.ShowWidget = show_widget;
      this.ShowProperties = bPropertiesSupported;
      m_texture_id = texture_id;
      InitializeLayout();
    }

    /// <summary>
    /// One row of cells in which only the label cell scales and takes the spare width; the trailing
    /// null row absorbs any extra height.
    /// </summary>
    private void InitializeLayout()
    {
      TableLayout layout = new TableLayout {
        Spacing = new Size(3, 3),
        Rows =
        {
          new TableRow(
            new TableCell(m_check_visible, false),
            new TableCell(m_row_icon, false),
            new TableCell(m_row_label, true),
			      new TableCell(m_properties_icon_button, false),
            new TableCell(m_duplicate_decal_icon_button, false),
            new TableCell(m_toggle_widget_icon_button, false),
            new TableCell(m_delete_decal_icon_button, false)
          ),
          null
        },
      };

      m_properties_icon_button.Visible = this.ShowProperties; //Hide the decal properties button if the rendering engine doesn't support the decal properties dialog.

      this.Content = layout;
    }

    /// <summary>
    /// Updates this control's custom colors, based on its current selection state.
    /// </summary>
    private void UpdateColors()
    {
      // Only the label changes color; the other cells keep their own colors.
      if (m_selected)
      {
        m_row_label.TextColor = RDK.Utilities.RdkUtilities.SelectedTextColor_MacWin();
        m_row_label.BackgroundColor = RDK.Utilities.RdkUtilities.SelectedBackgroundColor_MacWin();
      }
      else
      {
        m_row_label.TextColor = RDK.Utilities.RdkUtilities.TextColor_MacWin();
        m_row_label.BackgroundColor = RDK.Utilities.RdkUtilities.EditBackgroundColor_MacWin();
      }
    }

    private void DecalPropertiesIconButtonClick(object sender, EventArgs e)
    {
      HandleListItemEvent(ListItemEvent.DecalProperties);
    }

    private void DecalDuplicateIconButtonClick(object sender, EventArgs e)
    {
      HandleListItemEvent(ListItemEvent.DuplicateDecal);
    }

    private void DecalDeleteIconButtonClick(object sender, EventArgs e)
    {
      HandleListItemEvent(ListItemEvent.DeleteDecal);
    }

    private void DecalWidgetIconButtonClick(object sender, EventArgs e)
    {
      // The local state flips first, so the button already shows the new state when the host
      // receives ToggleWidget.
      ShowWidget = !ShowWidget;
      HandleListItemEvent(ListItemEvent.ToggleWidget);
    }

    /// <summary>
    /// The new check state is ignored; the new value comes from Visibility: 1 becomes 0, and
    /// anything else (0, -1 or 2) becomes 1, so clicking an indeterminate box makes the decal
    /// visible.
    /// </summary>
    private void CheckVisibleChanged(object sender, EventArgs e)
    {
      if (Visibility == 1)
      {
        Visibility = 0;
      }
      else
      {
        Visibility = 1;
      }

      HandleListItemEvent(ListItemEvent.ToggleVisible);
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
      base.OnMouseDown(e);
      HandleListItemEvent(ListItemEvent.MouseDown);
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
      base.OnMouseUp(e);
      HandleListItemEvent(ListItemEvent.MouseUp);
    }

    /// <summary>
    /// Public, so context-menu commands and other callers can raise row events; the args carry this
    /// item.
    /// </summary>
    public void HandleListItemEvent(ListItemEvent ev)
    {
      ListItemEventArgs e = new ListItemEventArgs { Item = this, EventValue = ev };

      if (OnListItemEvent != null)
        OnListItemEvent(this, e);
    }
  }

  /// <summary>
  /// A 16x16 Drawable that paints an optional image and fills its bounds with the selection
  /// background color while the mouse is over it.
  /// </summary>
  public class DecalIconButton : Drawable
  {
    Image m_image;

    protected bool IsHot { get; set; }

    protected Image Image
    {
      get { return m_image; }
      // Invalidates so a new image is painted without further calls.
      set { m_image = value; Invalidate();  }
    }

    public override bool Enabled 
    {
      set 
      {
        // Repaints only when the value actually changes.
        if (base.Enabled == value)
          return;

        base.Enabled = value;
        Invalidate();
      }
    }

    public DecalIconButton()
    {
      base.Size = new Size(16, 16);
    }

    protected override void OnMouseEnter(MouseEventArgs e)
    {
      base.OnMouseEnter(e);
      IsHot = true;
      Invalidate();
    }

    protected override void OnMouseLeave(MouseEventArgs e)
    {
      base.OnMouseLeave(e);
      IsHot = false;
      Invalidate();
    }

    /// <summary>
    /// Paint order is DrawPre, then the hover fill, then the image at the origin without scaling,
    /// so anything a subclass draws in DrawPre lies beneath the other two.
    /// </summary>
    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);

      DrawPre(e.Graphics);

      if (IsHot)
      {
        Color selected_background_color = RDK.Utilities.RdkUtilities.SelectedBackgroundColor_MacWin();
        SolidBrush brush = new SolidBrush(selected_background_color);
        e.Graphics.FillRectangle(brush, 0, 0, Width, Height);
      }

      if (Image != null)
        e.Graphics.DrawImage(Image, new PointF(0, 0));
    }

    /// <summary>
    /// Hook for subclasses to paint first; the base draws nothing here.
    /// </summary>
    protected virtual void DrawPre(Graphics g)
    {
    }
  }

  class DecalPropertiesIconButton : DecalIconButton
  {
    public DecalPropertiesIconButton()
    {
      Image = RDK_EtoUI.RDK_EtoUIPlugIn.IconToEtoBitmap("decal_properties.ico", 17);
      ToolTip = Localization.LocalizeString("Decal properties", 760);
    }
  }

  class DecalDeleteIconButton : DecalIconButton
  {
    public DecalDeleteIconButton()
    {
      // If TryGet yields no image, OnPaint skips drawing it and the button shows only its hover
      // fill.
      Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_namedItemDeleteHotSvg, new Size(16,16));
      ToolTip = Localization.LocalizeString("Delete decal", 1235);
    }
  }

  class DecalDuplicateIconButton : DecalIconButton
  {
    public DecalDuplicateIconButton()
    {
      Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_CopySvg, new Size(16, 16));
      ToolTip = Localization.LocalizeString("Copy decal", 748);
    }
  }
}
