/*
 * Lists the render content types that the content factories can create, filtered by a category
 * drop-down and by caller-supplied category and type lists, so the user can pick one or more types
 * for the host browser. Construction builds the controls, fills the categories and then the items,
 * lays the panel out and only then hooks events. Changing the category rebuilds both the item list
 * and the whole layout, because the quick-button row depends on which items were listed. Mouse and
 * arrow-key handlers move the Selected flag between Item panels and show the chosen type's
 * description. The browser reads the result through GetSelectedTypes and HasSelection and is told
 * of changes through EnableDisableControls; CustomLabel paints each item's name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Render;
using Rhino.Render.DataSources;
using Rhino.UI;
using Rhino.UI.Controls;
using RDK.Utilities;
using Eto.Drawing;
using Eto.Forms;
using Rhino.Resources;

namespace RDK.Panels.ContentNewExistingBrowser
{
  using RenderContent = Rhino.Render.RenderContent;
  /// <summary>
  /// Page of the content browser that offers new content types; one Item panel per listable type,
  /// plus quick buttons for a few built-in types.
  /// </summary>
  class NewPage : Panel
  {
    private const int SmallIconSize = 18;
    /// <summary>
    /// Smallest item height in pixels, and also the divisor that scales the item width to the
    /// actual height.
    /// </summary>
    private const int kImageThumbMinItemSizeFromFont = 22;
    /// <summary>
    /// Item width at the minimum height; the real width grows in proportion to the height.
    /// </summary>
    private const int kImagesListBoxItemWidth = 300;
    /// <summary>
    /// Bit in the browser's Flags that enables Ctrl/Shift multi-selection.
    /// </summary>
    private const uint AllowMultipleSelectionFlag = 4;
    /// <summary>
    /// Bit in the browser's Flags that disables the import button and leaves it without an icon.
    /// </summary>
    private const uint HideImportButtonsFlag = 16;

    private ControlGridLayout m_list_control;
    private Label m_category_label;
    private Scrollable m_scrollable;

    private StackLayout m_stack;
    private DropDown m_category_dd;
    private readonly ContentNewExistingBrowser m_content_browser;
    private readonly List<string> m_listable_categories;
    private readonly List<Guid> m_listable_types;
    private readonly string m_preset_category;
    /// <summary>
    /// True while the handlers of RegisterControls are attached; keeps them from being added or
    /// removed twice.
    /// </summary>
    private bool m_hook;
    private bool m_allow_multiple_selection;

    public Button ImportButton { get; set; }
    public List<QuickButton> QuickButtons { get; set; } 
    private readonly int ButtonSize = 32;
    private readonly int ButtonIconSize = 24;
    private Label m_content_description_lb;

    /// <summary>
    /// Order matters: controls are built and filled first, InitializeLayout then reads the
    /// QuickButtons that PopulateList produced, and events are hooked last, so setting the preset
    /// category during construction does not fire OnCategoryChanged.
    /// </summary>
    public NewPage(ContentNewExistingBrowser b, string preset_cat, List<string> cats, List<Guid> types)
    {
      m_content_browser = b;
      m_preset_category = preset_cat;
      m_listable_categories = cats;
      m_listable_types = types;
      InitializeControls();
      InitializeLayout();
      RegisterControls();
    }

    /// <summary>
    /// Runs only when the object is collected, detaching the page's own handlers.
    /// </summary>
    ~NewPage()
    {
      UnRegisterControls();
    }

    private void InitializeControls()
    {
      QuickButtons = new List<QuickButton>();
      // Read once here; ItemMouseUp consults it on every click.
      m_allow_multiple_selection = (m_content_browser.Flags & AllowMultipleSelectionFlag) != 0;
      m_scrollable = new Scrollable();
      // Item height is the font line height plus 2, but never below 22 pixels.
      int item_size = Math.Max(kImageThumbMinItemSizeFromFont, CustomLabel.LineHeight(SystemFonts.Default()) + 2);
      // Width keeps the 300:22 ratio; for a 26 pixel height it is 300*26/22 = 354 in integer
      // arithmetic.
      m_list_control = new ControlGridLayout
      {
        BackgroundColor = SystemColors.ControlBackground,
        GridWrapMode = GridWrapMode.FixedColumn,
        ItemPadding = new Padding(1, 1),
        ItemSize = new Size(kImagesListBoxItemWidth * item_size / kImageThumbMinItemSizeFromFont, item_size),
        MeasureItemWidth = c => ((Item) c).PreferredWidth
      };

      m_content_description_lb = new Label();

      m_stack = new StackLayout {Orientation = Orientation.Horizontal, HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Stretch, Height = 1};
      // The grid is the only stack entry and expands to fill it; the stack is what scrolls.
      m_stack.Items.Add(new StackLayoutItem(m_list_control, true));
      m_scrollable.Content = m_stack;

      ImportButton = new Button { Height = ButtonSize, ImagePosition = ButtonImagePosition.Left, Text = Localization.LocalizeString("Import", 1164) };
      ImportButton.Text += "...";//we do it here since it does not uses the same text as other
      // When the hide bit is clear the button gets the open icon; otherwise it stays without an
      // image and disabled.
      if((m_content_browser.Flags & HideImportButtonsFlag) == 0)
        ImportButton.Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(ResourceIds.OpenSvg, new Size(ButtonSize, ButtonSize));
      else
        ImportButton.Enabled = false;
      m_category_label = new Label {Text = Localization.LocalizeString("Category:", 842)};
      m_category_dd = new DropDown();
      // Categories must exist before the list is filled, since AddContentToList filters on the
      // drop-down's SelectedKey.
      PopulateCategory();
      PopulateList();
    }

    /// <summary>
    /// Clears every item's selection and the description text.
    /// </summary>
    private void ListMouseUp(object sender, MouseEventArgs e)
    {
      foreach (Control c in m_list_control.Items)
      {
        Item im = c as Item;
        if (im != null)
          im.Selected = false;
      }
      m_content_description_lb.Text = "";
    }

    /// <summary>
    /// Attached to each Item's KeyDown. Right and Left step to the neighbour of the first selected
    /// item, Up and Down jump between columns, and Enter closes the browser with true.
    /// </summary>
    void ListKeyDown(object sender, KeyEventArgs e)
    {
      // For Right: find the first selected item, then select the next Item and deselect the one
      // found; nothing changes when the last item is selected.
      bool next = false;
      Item previous = null;
      if (e.Key == Keys.Right)
      {
        foreach (Control c in m_list_control.Items)
        {
          Item im = c as Item;
          if (im != null)
          {
            if (next)
            {
              im.Selected = true;
              m_content_description_lb.Text = im.TypeDescription;
              e.Handled = true;
              if (previous != null)
                previous.Selected = false;
              break;
            }

            if (im.Selected)
            {
              previous = im;
              next = true;
            }
          }
        }
      }

      // For Left: at the first selected item that has a predecessor, select the predecessor and
      // deselect it; a selection on the very first item alone does nothing.
      Item prev = null;
      if (e.Key == Keys.Left)
      {
        foreach (Control c in m_list_control.Items)
        {
          Item im = c as Item;
          if (im != null)
          {
            if (im.Selected && prev != null)
            {
              prev.Selected = true;
              m_content_description_lb.Text = prev.TypeDescription;
              im.Selected = false;
              e.Handled = true;
              break;
            }
            prev = im;
          }
        }
      }
      // 1-based position of the first selected item, counted until the loop breaks there.
      int items_count = 0;
      if (e.Key == Keys.Down || e.Key == Keys.Up)
      {
        foreach (Control c in m_list_control.Items)
        {
          Item im = c as Item;
          if (im != null)
          {
            items_count++;
            if (im.Selected)
            {
              previous = im;
              break;
            }
          }
        }
        //now make stuff for up and down
        if (previous != null)
        {
          // Items are taken to fill each column top to bottom with Rows items. For rows=4 and the
          // 6th item selected: columns = ceil(6/4) = 2 and selected_row = 6 % 4 = 2.
          int rows = m_list_control.Rows;
          int columns = (int)Math.Ceiling(items_count / (double)rows);
          int selected_row = items_count % rows;
          // A remainder of 0 means the item is in the last row of its column, for example the 8th
          // item with 4 rows.
          if (selected_row == 0)
            selected_row = rows;
          if (columns > 0 && selected_row > 0)
          {
            // Up moves to the same row in the previous column and Down to the next one; continuing
            // the example, Down targets column 3, row 2.
            if (e.Key == Keys.Up)
              columns--;
            if (e.Key == Keys.Down)
              columns++;
            // Walks the items again, restarting the row count each time a column of Rows items is
            // full; the 10th item matches column 3, row 2. If no item sits at the target position
            // the selection stays as it was.
            int items = 0, cols = 1;
            foreach (Control c in m_list_control.Items)
            {
              Item im = c as Item;
              items++;
              if (items == selected_row && cols == columns)
              {
                previous.Selected = false;
                im.Selected = true;
                m_content_description_lb.Text = im.TypeDescription;
                break;
              }
              if (items % rows == 0)
              {
                items = 0;
                cols++;
              }
            }
          }
        }
      }
      if (e.Key == Keys.Enter)
        m_content_browser.Close(true);
    }

    /// <summary>
    /// Rebuilds the page's Content from scratch on every call, so the button row picks up the
    /// current QuickButtons.
    /// </summary>
    private void InitializeLayout()
    {
      TableRow r = new TableRow { Cells = { new TableCell(ImportButton, false) } };
      foreach (var q_btn in QuickButtons)
        r.Cells.Add(new TableCell(q_btn, false));
      // The trailing null cell takes the spare width, keeping the buttons packed to the left.
      r.Cells.Add(null);
      var buttons = new TableLayout() {Spacing = new Size(10,10), Rows = {r}};
      var cat_panel = new TableLayout
        {
          Spacing = new Size(4,10), 
          Rows = { 
                new TableRow { Cells = { m_category_label} },
                new TableRow { Cells = { m_category_dd } },
                null
          }
        };

      var selected_display_panel = new TableLayout
        {
          Spacing = new Size(5,5),
          Rows = {
            new TableRow { Cells = { m_content_description_lb} },
            null }
        };

      var cat_desc = new TableLayout
        {
          Spacing = new Size(10, 5),
          Rows =
            {
              new TableRow { Cells = {cat_panel, selected_display_panel} },
              null
            }
        };
      // Only the list row scales: buttons stay on top, the list fills the middle, and category and
      // description sit at the bottom.
      TableRow buttons_row = new TableRow(buttons) { ScaleHeight = false };
      TableRow desc = new TableRow(cat_desc) { ScaleHeight = false };
      TableRow list = new TableRow(m_scrollable) {ScaleHeight = true};
      TableLayout content = new TableLayout { Padding = new Padding(10), Spacing = new Size(10, 10), Rows = { buttons_row, list, desc} };
      Content = content;
    }

    /// <summary>
    /// Only the page's own handlers are tracked here; per-item handlers are managed in PopulateList
    /// and AddContentToList.
    /// </summary>
    private void RegisterControls()
    {
      if (m_hook == false)
      {
        SizeChanged += OnSizeChanged;
        m_category_dd.SelectedIndexChanged += OnCategoryChanged;
        m_list_control.MouseUp += ListOnMouseUp;
        m_hook = true;
      }
    }

    private void UnRegisterControls()
    {
      if (m_hook)
      {
        SizeChanged -= OnSizeChanged;
        m_category_dd.SelectedIndexChanged -= OnCategoryChanged;
        m_list_control.MouseUp -= ListOnMouseUp;
        m_hook = false;
      }
    }

    private void OnSizeChanged(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Mouse-up on the grid clears all selections and the description, then lets the browser update
    /// its controls.
    /// </summary>
    private void ListOnMouseUp(object sender, EventArgs e)
    {
      foreach(Control c in m_list_control.Items)
      {
        Item im = c as Item;
        if (im != null)
          im.Selected = false;
      }
      m_content_description_lb.Text = "";
      m_content_browser.EnableDisableControls();
    }

    /// <summary>
    /// The list must be refilled before the layout is rebuilt, since PopulateList refills
    /// QuickButtons.
    /// </summary>
    private void OnCategoryChanged(object sender, EventArgs e)
    {
      PopulateList();
      InitializeLayout();
    }

    //Method to be used by the material panel to add it to the panel
    public List<Guid> GetSelectedTypes()
    {
      List<Guid> selected_types = new List<Guid>();
      foreach (Control c in m_list_control.Items)
      {
        Item im = c as Item;
        if(im != null && im.Selected)
          selected_types.Add(im.TypeId);
      }
      return selected_types;
    }

    //Populates the list with all materials of a given category sorted by name
    private void PopulateList()
    {
      QuickButtons.Clear();
      List<RenderContent> rcs= new List<RenderContent>();

      //clean all events first
      foreach (Control c in m_list_control.Items)
      {
        Item im = c as Item;
        if (im != null)
        {
          im.MouseDoubleClick -= ItemMouseDoubleClick;
          im.MouseUp -= ItemMouseUp;
          im.KeyDown -= ListKeyDown;
        }
      }
      m_list_control.Items.Clear();

      //get the rest
      ContentFactories list = RdkContentFactoriesUtil.GetRdkContentFactories();
      ContentFactory factory = list.FirstFactory();
      while (factory != null)
      {
        if (m_content_browser.FactoryCanBeListed(factory))
        {
          var rc = factory.NewContent();
          bool is_private = false;
          // Native contents ask the native side whether they are private; managed ones read
          // IsPrivate from a CustomRenderContentAttribute declared on their own type, ignoring
          // inherited ones.
          if (rc is NativeRenderMaterial || rc is NativeRenderTexture || rc is NativeRenderEnvironment)
            is_private = UnsafeNativeMethods.RdkContentIsPrivate(rc.CppPointer);
          else
          {
            object[] attributes = rc.GetType().GetCustomAttributes(typeof(CustomRenderContentAttribute), false);
            if (attributes.Length > 0)
              if (attributes[0] is CustomRenderContentAttribute cr)
                is_private = cr.IsPrivate;
          }
          if (!is_private)
            rcs.Add(rc);
          else
          {
            rc.AutoDelete = true;
            rc.Dispose();
          }
        }
        factory = list.NextFactory();
      }
      //sort all materials by name before adding them
      rcs.Sort((x, y) => String.Compare(x.TypeName, y.TypeName));
      foreach (var rc in rcs)
      {
        AddContentToList(rc);
        rc.AutoDelete = true;
        rc.Dispose();// we dispose this new mat after listing it we don't need it until import
      }
    }

    //Populates the menu with all the material categories and select the one last selected
    private void PopulateCategory()
    {
      // Without a category restriction an "all" entry is offered first.
      if (m_listable_categories.Count == 0) //Fill the list with all category for mats to be viewed
        AddCategoryToDropDown("all");

      ContentFactories list = RdkContentFactoriesUtil.GetRdkContentFactories();
      ContentFactory factory = list.FirstFactory();
      while (factory != null)
      {
        if (m_content_browser.FactoryCanBeListed(factory))
        {
          var rc = factory.NewContent();
          string category = rc.Category;
          bool is_private = false;
          if (rc is NativeRenderMaterial || rc is NativeRenderTexture || rc is NativeRenderEnvironment)
            is_private = UnsafeNativeMethods.RdkContentIsPrivate(rc.CppPointer);
          else
          {
            object[] attributes = rc.GetType().GetCustomAttributes(typeof(CustomRenderContentAttribute), false);
            if (attributes.Length > 0)
              if (attributes[0] is CustomRenderContentAttribute cr)
                is_private = cr.IsPrivate;
          }
          if (!is_private)
            AddFilteredCategoryToDropDown(category);
          // Each temporary content is disposed after its category is read, whether it was private
          // or not.
          rc.AutoDelete = true;
          rc.Dispose();// we dispose this new mat after listing it we don't need it until import
        }
        factory = list.NextFactory();
      }
      // Falls back to the first entry when the preset category was not found; an empty drop-down
      // leaves SelectedKey null and the list empty.
      if (m_category_dd.SelectedIndex < 0 && m_category_dd.Items.Count > 0)
        m_category_dd.SelectedIndex = 0;
    }

    /// <summary>
    /// Lowercases the category and adds it only if the restriction list allows it and no entry with
    /// that key exists yet; null categories are skipped.
    /// </summary>
    private void AddFilteredCategoryToDropDown(string category)
    {
      if (category == null)
        return;
      category = category.ToLower();
      // The restriction check is case-sensitive against the lowercased name, so restriction
      // entries must be lowercase to match.
      if (m_listable_categories.Count != 0 && !m_listable_categories.Contains(category))
        return;
      // insert the category if it's not already there
      bool already = false;
      foreach (IListItem kvp in m_category_dd.Items)
      {
        if (kvp.Key.Equals(category))
        {
          already = true;
          break;
        }
      }
      if (!already)
        AddCategoryToDropDown(category);
    }

    /// <summary>
    /// Display text comes from GetLocalizedCategoryText, or else the key with its first letter
    /// uppercased, for example "metal" becomes "Metal". An unknown key of one character or none
    /// gets no text and is not added.
    /// </summary>
    private void AddCategoryToDropDown(string category)
    {
      //Make the first letter uppercase
      string category_string = GetLocalizedCategoryText(category);
      //Else We use our own non localized function
      if (category_string == null && category.Length > 1)
        category_string = category.Substring(0, 1).ToUpper() + category.Substring(1);
      if (category_string != null)
      {
        // The count before adding is the index the new entry will have, so it can be selected when
        // it equals the preset category.
        int item_idx = m_category_dd.Items.Count;
        m_category_dd.Items.Add(category_string, category);
        if (category == m_preset_category)
          m_category_dd.SelectedIndex = item_idx;
      }
    }

    //Adds a filtered contents to the list
    private void AddContentToList(RenderContent content)
    {
      if (m_listable_types.Count != 0 && !m_listable_types.Contains(content.TypeId))
        return;

      if (m_category_dd.SelectedKey == null)
        return;
      string selected_cat = m_category_dd.SelectedKey.ToLower();
      bool show_all = selected_cat == "all";

      if (!show_all && (content.Category == null || selected_cat != content.Category.ToLower()))
        return;
      if (!show_all && m_listable_categories.Count != 0 && !m_listable_categories.Contains(selected_cat))
        return;

      var thumb = RdkUtilities.ContentIcon(content, SmallIconSize);

      Item item = new Item
      {
        TypeName = content.TypeName,
        TypeId = content.TypeId,
        TypeIcon = thumb,
        TypeDescription = content.TypeDescription
      };

      item.InitializeLayout();
      // Names wider than the grid cell get a tooltip holding the full name.
      if (item.PreferredWidth > m_list_control.ItemSize.Width)
        item.NameToolTip = item.TypeName;

      item.MouseUp += ItemMouseUp;
      item.MouseDoubleClick += ItemMouseDoubleClick;
      item.KeyDown += ListKeyDown;

      m_list_control.Items.Add(item);

      //We need also to check if we can add a quick butto nto the panel at this point
      Icon icon = GetButtonIcon(item.TypeId);
      if (icon != null)
      {
        QuickButton quick_btn = new QuickButton(item.TypeId)
          {
            Image = icon.WithSize(ButtonIconSize, ButtonIconSize),
            Text = GetButtonText(item.TypeId),
            Height = ButtonSize
          };
        // Button width is the measured text plus the icon plus 24 pixels of padding.
        quick_btn.Width = (int)quick_btn.Font.MeasureString(quick_btn.Text).Width + ButtonIconSize + 24;
        QuickButtons.Add(quick_btn);
      }
    }

    /// <summary>
    /// Double-clicking an item closes the browser with true.
    /// </summary>
    private void ItemMouseDoubleClick(object sender, MouseEventArgs e)
    {
      m_content_browser.Close(true);
    }

    /// <summary>
    /// A plain click makes the clicked item the only selection; with multi-selection enabled,
    /// holding exactly Control or exactly Shift adds it instead. Clicking a selected item never
    /// deselects it.
    /// </summary>
    private void ItemMouseUp(object sender, MouseEventArgs e)
    {
      Item clicked = sender as Item;
      if (clicked != null)
      {
        bool control_is_pressed = (e.Modifiers == Keys.Control || e.Modifiers == Keys.Shift) && m_allow_multiple_selection;
        if (!control_is_pressed)
        {
          foreach (Control c in m_list_control.Items)
          {
            Item im = c as Item;
            if (im != null)
              im.Selected = false;
          }
        }
        m_content_description_lb.Text = clicked.TypeDescription;
        clicked.Selected = true;
        e.Handled = true;
        m_content_browser.EnableDisableControls();
      }
    }

    /// <summary>
    /// True as soon as one selected item is found.
    /// </summary>
    public bool HasSelection()
    {
      bool has_selection = false;
      foreach (Control c in m_list_control.Items)
      {
        Item im = c as Item;
        if (im != null)
          if (im.Selected)
          {
            has_selection = true;
            break;
          }
      }
      return has_selection;
    }

    /// <summary>
    /// Maps the four built-in type ids to their 24 pixel SVG icons; any other id gives null.
    /// </summary>
    private Icon GetButtonIcon(Guid typeId)
    {
      string icon_str = "";
      if (typeId == ContentUuids.BasicMaterialType)
        icon_str = ResourceIds.Svg_BasicMaterialSvg;
      else if (typeId == ContentUuids.BasicEnvironmentType)
        icon_str = ResourceIds.Svg_BasicEnvironmentSvg;
      else if (typeId == ContentUuids.BitmapTextureType)
        icon_str = ResourceIds.Svg_BitmapTextureSvg;
      else if (typeId == ContentUuids.HDRTextureType)
        icon_str = ResourceIds.Svg_HDRTextureSvg;
      if (icon_str == "")
        return null;
      return Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(icon_str, new Size(24, 24));
    }

    /// <summary>
    /// Label for a quick button; an empty string for types without one.
    /// </summary>
    private string GetButtonText(Guid typeId)
    {
      if (typeId == ContentUuids.BasicMaterialType)
        return Localization.LocalizeString("Custom", 840);
      if (typeId == ContentUuids.BasicEnvironmentType)
        return Localization.LocalizeString("Basic Environment", 841);
      if (typeId == ContentUuids.BitmapTextureType)
        return Localization.LocalizeString("Bitmap Texture", 838);
      if (typeId == ContentUuids.HDRTextureType)
        return Localization.LocalizeString("High Dynamic Range Texture", 839);
      return "";
    }

    /// <summary>
    /// Localized names for the known lowercase category keys; null tells the caller to build its
    /// own text.
    /// </summary>
    private string GetLocalizedCategoryText(string category)
    {
      if (category.Equals("all"))
        return Localization.LocalizeString("All", 984);
      if (category.Equals("general"))
        return Localization.LocalizeString("General", 844);
      if (category.Equals("procedural-2d"))
        return Localization.LocalizeString("2D Procedural", 846);
      if (category.Equals("image-based"))
        return Localization.LocalizeString("Image-based", 985);
      if (category.Equals("procedural-3d"))
        return Localization.LocalizeString("3D Procedural", 848);
      if (category.Equals("utility"))
        return Localization.LocalizeString("Utility", 850);
      return null;
    }

    /// <summary>
    /// Button that carries the type id it stands for.
    /// </summary>
    public class QuickButton : Button
    {
      public QuickButton(Guid t)
      {
        TypeId = t;
        ImagePosition = ButtonImagePosition.Left;
      }
      public Guid TypeId { get; set; }
    }

    /// <summary>
    /// One list entry: an icon and a CustomLabel, with the selection shown through the label's
    /// colors.
    /// </summary>
    private class Item : Panel
    {
      private const int IconTextGap = 4;

      public Guid TypeId { get; set; }
      public string TypeName { get; set; }
      public string TypeDescription { get; set; }
      public Image TypeIcon { get; set; }
      private CustomLabel m_label;

      public int PreferredWidth { get; private set; }

      public string NameToolTip
      {
        get { return m_label.ToolTip; }
        set { m_label.ToolTip = value; }
      }

      private bool m_selected;
      /// <summary>
      /// Selecting paints the label with highlight colors and gives it focus; deselecting restores
      /// the normal colors.
      /// </summary>
      public bool Selected
      {
        get { return m_selected; }
        set
        {
          m_selected = value;
          if (m_selected)
          {
            m_label.BackgroundColor = SystemColors.Highlight;
            m_label.TextColor = SystemColors.HighlightText;
            m_label.Focus();
          }
          else
          {
            m_label.BackgroundColor = SystemColors.ControlBackground;
            m_label.TextColor = SystemColors.ControlText;
          }
        }
      }

      /// <summary>
      /// Must be called after the Type properties are set, since it builds the label from TypeName
      /// and measures it.
      /// </summary>
      public void InitializeLayout()
      {
        m_label = new CustomLabel { Text = TypeName, TextAlignment = TextAlignment.Left };
        var image_view = new ImageView { Size = new Size(SmallIconSize, SmallIconSize), Image = TypeIcon };
        var layout = new TableLayout
        {
          Spacing = new Size(IconTextGap,0),
          Rows = { new TableRow { Cells = { TableLayout.AutoSized(image_view), m_label } }, null }
        };
        Content = layout;
        // Icon, gap, text width rounded up, gap: a 100.3 pixel name gives 18 + 4 + 101 + 4 = 127.
        PreferredWidth = SmallIconSize + IconTextGap + (int)Math.Ceiling(m_label.Font.MeasureString(TypeName).Width) + IconTextGap;
      }
    }

    private class TypeItem : TreeGridItem
    {
      public Guid TypeId { get; set; }
      public string TypeName { get; set; }
      public Image TypeIcon { get; set; }
    }

  }

  /// <summary>
  /// Drawable that paints a single text in its client area, trimmed with an ellipsis, using the
  /// disabled text color while disabled.
  /// </summary>
  class CustomLabel : Drawable
  {
    private string m_text;
    private Color m_text_color;
    /// <summary>
    /// Color actually used for painting; follows TextColor or the disabled color depending on
    /// Enabled.
    /// </summary>
    private Color m_draw_text_color;
    private Font m_font;
    private WrapMode m_wrap_mode;
    private TextAlignment m_text_alignement;
    private Bitmap m_image;
    private Size m_size_thumb;

    public Size ThumbSize { get { return m_size_thumb; } set { m_size_thumb = value; } }
    public TextAlignment TextAlignment { get { return m_text_alignement; } set { m_text_alignement = value; } }
    public WrapMode WrapMode { get { return m_wrap_mode; } set { m_wrap_mode = value; } }
    public Font Font { get { return m_font; } set { m_font = value; } }
    public Color TextColor
    {
      get
      {
        return m_text_color;
      }
      set
      {
        m_text_color = value;
        m_draw_text_color = m_text_color;
        Invalidate();
      }
    }
    public string Text
    {
      get
      {
        return m_text;
      }
      set
      {
        m_text = value;
        Invalidate();
      }
    }

    public Bitmap Image
    {
      get
      {
        return m_image;
      }
      set
      {
        if (value != m_image)
        {
          m_image = value;
        }
      }
    }

    /// <summary>
    /// Returns the height in pixels of a line of text
    /// </summary>
    internal static int LineHeight(Font font)
    {
      // Measures a string with a tall capital and a descender so the height covers a full line,
      // rounded up.
      return (int)Math.Ceiling(font.MeasureString("Xg").Height);
    }

    public CustomLabel()
    {
      Width = 20;
      TextColor = SystemColors.ControlText;
      m_draw_text_color = TextColor;
      var fnt = SystemFonts.Default();
      // The label keeps its own Font built from the default font's family, size, style and
      // decoration.
      Font = new Font(fnt.Family, fnt.Size, fnt.FontStyle, fnt.FontDecoration);
      // Height is the line height, but at least 20 pixels.
      Height = Math.Max(20, LineHeight(Font));
      CanFocus = true;
    }

    protected override void OnEnabledChanged(EventArgs e)
    {
      base.OnEnabledChanged(e);
      if (Enabled)
        m_draw_text_color = TextColor;
      else
        m_draw_text_color = SystemColors.DisabledText;
      Invalidate();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      DrawLine(e.Graphics);
    }

    /// <summary>
    /// Draws an image and text strings on this label
    /// </summary>
    internal void DrawLine(Graphics g)
    {
      // Nothing is drawn while the client area has zero width or height.
      var rect = new RectangleF(ClientSize);
      if (rect.Width > 0 && rect.Height > 0)
      {
        var f = m_font;
        var color = m_draw_text_color;
        var br = new SolidBrush(color);
        // Only Left alignment is honoured; every other setting draws centred.
        var alignment = FormattedTextAlignment.Center;
        if (TextAlignment == TextAlignment.Left)
          alignment = FormattedTextAlignment.Left;
        // Text wraps by character and is cut with an ellipsis when it does not fit.
        g.DrawText(f, br, rect, m_text, FormattedTextWrapMode.Character, alignment, FormattedTextTrimming.CharacterEllipsis);
      }
    }
  }

  /// <summary>
  /// Tab control that tells the browser to update its controls whenever the selected tab changes.
  /// </summary>
  class MyTabControl : TabControl
  {
    private readonly ContentNewExistingBrowser _cneb;
    /// <summary>Whether the tab pages scroll (the pages lay themselves out; kept as set).</summary>
    public bool Scrollable { get; set; }

    public MyTabControl(ContentNewExistingBrowser c)
    {
      _cneb = c;
    }
    protected override void OnSelectedIndexChanged(EventArgs e)
    {
      base.OnSelectedIndexChanged(e);
      _cneb.EnableDisableControls();
    }
  }
}
