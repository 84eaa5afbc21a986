/*
 * Builds the "new content" page of a content-type browser dialog: a category dropdown, a
 * scrollable grid of selectable content types, a description line, and a row of import, quick-type
 * and help buttons. The dropdown and the grid are both filled by walking every RDK content factory
 * the dialog allows. For each one it creates a temporary instance to read the category, icon, name
 * and privacy, then disposes it. Construction runs InitializeControls, then InitializeLayout, then
 * RegisterControls; InitializeControls fills categories before the list because the list filters
 * on the selected category. Changing the category rebuilds the grid, the quick buttons and the
 * whole layout. Mouse and key handlers keep the selection and description in step, and
 * GetSelectedTypes reports the result.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

using Eto.Drawing;
using Eto.Forms;

using Rhino;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.Commands;
using Rhino.Display;
using Rhino.Render;
using Rhino.Render.DataSources;

namespace RDK.Panels.NewContentTypeBrowser
{
  using RenderContent = Rhino.Render.RenderContent;
  /// <summary>
  /// Adds nothing to GenericController; it only exposes a parameterless constructor.
  /// </summary>
  internal class ExistingPageViewModel : RDK.Controls.GenericController
  {
    public ExistingPageViewModel():base()
    {        
    }
  }
  
  
  /// <summary>
  /// Panel hosted by NewContentTypeBrowserDlg. It reads the dialog's Flags and its
  /// FactoryCanBeListed filter, and closes the dialog on Enter or double-click.
  /// </summary>
  internal class NewPage : Eto.Forms.Panel
  {
    private ControlGridLayout m_list_control;
    
    public Eto.Forms.Button FolderButton { get; set; }
    public Eto.Forms.Button ContextHelpButton { get; set; }

    private Eto.Forms.DropDown m_category_dd;
    private Eto.Forms.Label m_category_label;
    private Eto.Forms.Label m_content_description_lb;


    private Eto.Forms.Scrollable m_scrollable;
    private Eto.Forms.StackLayout m_stack;

    public List<QuickButton> QuickButtons { get; set; }

    private readonly NewContentTypeBrowserDlg m_ctb;
    /// <summary>
    /// Optional filters: an empty list means no restriction. Otherwise only matching categories or
    /// type ids appear, and category entries are compared against lower-cased keys.
    /// </summary>
    private readonly List<string> m_listable_categories;
    private readonly List<Guid> m_listable_types;
    /// <summary>
    /// Key whose dropdown entry becomes selected when it is added. It is compared case-sensitively
    /// with the lower-cased key.
    /// </summary>
    private readonly string m_preset_category;

    /// <summary>
    /// Guards RegisterControls and UnRegisterControls, so handlers are attached at most once and
    /// detached only if attached.
    /// </summary>
    private bool m_hook = false;

    private readonly int ButtonSize = 32;
    private readonly int ButtonIconSize = 24;
    private readonly int SmallIconSize = 16;
    private bool m_allow_multiple_selection;

    #region *** Constructor / Destructor ***
    public NewPage(NewContentTypeBrowserDlg ctb, string preset_cat, List<string> cats, List<Guid> types)
    {
      m_ctb = ctb;
      m_preset_category = preset_cat;
      m_listable_categories = cats;
      m_listable_types = types;

      InitializeControls();
      InitializeLayout();
      RegisterControls();
    }

    ~NewPage()
    {
      UnRegisterControls();
    }
    #endregion
    
    private void InitializeControls()
    {
      QuickButtons = new List<QuickButton>();
      // When the dialog's 4u flag is set, ItemMouseUp allows Ctrl or Shift clicks to add to the
      // selection.
      m_allow_multiple_selection = (m_ctb.Flags & 4u) != 0;

      m_scrollable = new Eto.Forms.Scrollable();
      m_list_control = new ControlGridLayout();
      m_list_control.BackgroundColor = Eto.Drawing.SystemColors.ControlBackground;
      m_list_control.GridWrapMode = GridWrapMode.Automatic;
      m_list_control.ItemPadding = new Eto.Drawing.Padding(1);
      // Each grid cell is 150 by 22 with one pixel of padding. Automatic wrapping arranges items
      // in rows and columns, and ListKeyDown reads that arrangement back through Rows.
      m_list_control.ItemSize = new Eto.Drawing.Size(150, 22);
      m_content_description_lb = new Eto.Forms.Label();

      m_stack = new StackLayout() 
      { 
        Orientation = Orientation.Horizontal,
        HorizontalContentAlignment = HorizontalAlignment.Left ,
        VerticalContentAlignment = VerticalAlignment.Stretch,
        Height = 1,
      };   
      // The list control takes all spare width of the horizontal stack.
      m_stack.Items.Add(new StackLayoutItem(m_list_control, true));


      m_scrollable.Content = m_stack;

      string button_icon = "RDK.Resources.tab_libraries.ico";
      if (Rhino.Runtime.HostUtils.RunningOnOSX)
        button_icon = "RDK.Resources.tab_libraries_mac.png";

      FolderButton = new Eto.Forms.Button() {Height = ButtonSize, Text = Localization.LocalizeString("Import", 1164), ImagePosition = Eto.Forms.ButtonImagePosition.Left};
      FolderButton.Text += "..."; 

      // When the dialog's 16u flag is set, the Import button gets no icon and is disabled.
      if ((m_ctb.Flags & 16u) == 0)
      {
        FolderButton.Image = Icon.FromResource(button_icon).WithSize(ButtonIconSize, ButtonIconSize);
      }
      else
      {
        FolderButton.Enabled = false;
      }
      ContextHelpButton = new Eto.Forms.Button() { Width = ButtonSize, Height = ButtonSize, Image = Icon.FromResource("RDK.Resources.help.ico").WithSize(ButtonIconSize, ButtonIconSize)};
      m_category_label = new Label() { Text = Localization.LocalizeString("Category:", 842) };
      m_category_dd = new Eto.Forms.DropDown();

      // Categories must be filled first. AddContentToList returns early while the dropdown has no
      // selected key, so swapping these calls would leave the grid empty.
      PopulateCategory();
      PopulateList();
    }
    
    /// <summary>
    /// Clears every item's selection and the description text.
    /// </summary>
    private void ListMouseUp(object sender, Eto.Forms.MouseEventArgs e)
    {
      foreach ( Eto.Forms.Control control in m_list_control.Items)
      {
        Item item = control as Item;
        if (item != null)
          item.Selected = false;              
      }
      m_content_description_lb.Text = ""; 
    }

    /// <summary>
    /// Keyboard navigation, attached to each item's KeyDown. Right and Left move the single
    /// selection to the next or previous item in list order. Up and Down jump between groups of
    /// Rows consecutive items. Enter closes the dialog, passing true.
    /// </summary>
    private void ListKeyDown(object sender, Eto.Forms.KeyEventArgs e)
    {
      if (e.Key == Eto.Forms.Keys.Right)
      {
        bool previous_has_selection = false;
        Item item_that_has_selection = null;
        foreach (var control in m_list_control.Items)
        {
          Item item = control as Item;
          if (item != null)
          {
            // The item after the first selected one becomes selected and the old one is cleared.
            // On the last item nothing changes.
            if (previous_has_selection)
            { 
              item.Selected = true;
              m_content_description_lb.Text = item.TypeDescription;
              e.Handled = true;
              if (item_that_has_selection != null)
                item_that_has_selection.Selected = false;
              break;
            }
            else if (item.Selected)
            {
              item_that_has_selection = item;
              previous_has_selection = true;
            }
          }
        }
      }
      Item older = null;
      if (e.Key == Eto.Forms.Keys.Left)
      {
        foreach (var control in m_list_control.Items)
        {
          Item item = control as Item;
          if (item != null)
          {
            if (item.Selected)
            {
              // The selection moves only when an earlier item exists, so the first item keeps its
              // selection.
              if (older != null)
              {
                older.Selected = true;
                m_content_description_lb.Text = older.TypeDescription;  

                item.Selected = false;
                e.Handled = true;
                break;
              }
            }
            older = item;
          }
        }
      }
      Item current_item = null;
      int items = 0;
      if ((e.Key == Eto.Forms.Keys.Up) || (e.Key == Eto.Forms.Keys.Down))
      {
        foreach (var control in m_list_control.Items)
        {
          Item item = control as Item;
          if (item != null)
          {
            // Once the loop ends, items holds the 1-based position of the first selected item.
            items = items + 1;
            if (item.Selected)
            {
              current_item = item;
              break;
            }
          }
        }
        if (current_item != null)
        {
          int rows = m_list_control.Rows;
          int columns = m_list_control.Columns;
          // Items are treated as consecutive groups of Rows items. With rows 3 and the 5th item
          // selected, height = ceil(5/3) = 2 (the group) and right_rows = 5 % 3 = 2 (the slot
          // within it). A remainder of 0 means the last slot: item 6 gives right_rows 3.
          int height = (int)Math.Ceiling((double)items / (double)rows);
          int right_rows = items % rows;
          if (right_rows == 0)
            right_rows = rows;
          if (height > 0 && right_rows > 0)
          {
            // Up targets the previous group and Down the next one, keeping the same slot. From
            // item 5 with rows 3, Up selects item 2 and Down selects item 8.
            if (e.Key == Eto.Forms.Keys.Up)
              height = height - 1;

            if (e.Key == Eto.Forms.Keys.Down)
              height = height + 1;

            int count = 0;
            int index = 1;

            // The scan counts slots within each group and resets at every Rows boundary. If the
            // target group does not exist (height 0, or past the last item), the loop ends and the
            // selection is unchanged.
            foreach (var control in m_list_control.Items)
            {
              Item item = control as Item;
              count = count + 1;

              if (count == right_rows && index == height)
              {
                current_item.Selected = false;
                item.Selected = true;
                m_content_description_lb.Text = item.TypeDescription;
                break;
              }
              else if (count % rows == 0)
              {
                count = 0;
                index = index + 1;
              }
            }
          }
        }
      }
      // Enter confirms the dialog whatever the current selection.
      if (e.Key == Eto.Forms.Keys.Enter)
      {
        m_ctb.Close(true);
      }
    }

    /// <summary>
    /// Builds a fresh page layout from the existing controls on every call, so the quick-button row
    /// shows the current QuickButtons list. The null cell after the buttons takes the spare width,
    /// which pushes the help button (Windows only) to the right edge.
    /// </summary>
    private void InitializeLayout()
    {
      var tlayout_button_line = new TableRow(new TableCell(FolderButton));
      foreach (var button in QuickButtons) 
        tlayout_button_line.Cells.Add(new TableCell(button));
      tlayout_button_line.Cells.Add(null);
      if (Rhino.Runtime.HostUtils.RunningOnWindows)
        tlayout_button_line.Cells.Add(new TableCell(ContextHelpButton));

      var button_layout = new TableLayout() { Spacing = new Eto.Drawing.Size(10, 10), Rows = { tlayout_button_line } };

      var tlayout_category = new TableLayout() { Spacing = new Eto.Drawing.Size(4, 10), Rows = { new TableRow(m_category_label), new TableRow(m_category_dd), null } };
      var tlayout_content_description = new TableLayout() { Spacing = new Eto.Drawing.Size(5, 5), Rows = { new TableRow(m_content_description_lb), null } };
      var tlayout_dd_cd = new TableLayout() { Spacing = new Eto.Drawing.Size(10, 5), Rows = { new TableRow(tlayout_category, tlayout_content_description), null } };


      // Only the list row scales vertically; the button row and the category/description row keep
      // their natural height. Rows are ordered buttons, list, then category and description at the
      // bottom.
      var tableRowButtons = new TableRow(button_layout) { ScaleHeight = false };
      var tableRowCategoryDescription = new TableRow(tlayout_dd_cd) { ScaleHeight = false };
      var tableRowList = new TableRow(m_scrollable) { ScaleHeight = true };
      
      var tableLayout = new TableLayout() { Padding = 10, Spacing = new Eto.Drawing.Size(10, 10), Rows = { tableRowButtons, tableRowList, tableRowCategoryDescription } };
 
      this.Content = tableLayout;
    }

    private void RegisterControls()
    {
      if (!m_hook)
      {
        this.SizeChanged += OnSizeChanged;
        m_category_dd.SelectedIndexChanged += OnCategoryChanged;
        this.m_list_control.MouseUp += ListOnMouseUp;
        m_hook = true;
      }
    }

    private void UnRegisterControls()
    {
      if (m_hook)
      {
        this.SizeChanged -= OnSizeChanged;
        m_category_dd.SelectedIndexChanged -= OnCategoryChanged;
        this.m_list_control.MouseUp -= ListOnMouseUp;
        m_hook = false;
      }
    }

    void OnSizeChanged(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// A mouse-up on the grid clears all selection and the description. ItemMouseUp marks clicks on
    /// items as handled.
    /// </summary>
    void ListOnMouseUp(object sender, EventArgs e)
    {
      foreach (var control in m_list_control.Items)
      {
        Item item = control as Item;
        if (item != null)
          item.Selected = false;
      }
      m_content_description_lb.Text = "";
    }


    /// <summary>
    /// Rebuilds the grid for the new category, then the layout, because PopulateList has refilled
    /// QuickButtons.
    /// </summary>
    void OnCategoryChanged(object sender, EventArgs e)
    {
      PopulateList();
      InitializeLayout();
    }

    /// <summary>
    /// Collects the TypeIds of selected items in grid order. The result is an empty list when
    /// nothing is selected.
    /// </summary>
    public List<Guid> GetSelectedTypes()
    {
      var selected_types = new List<Guid>();
      foreach (var control in m_list_control.Items)
      {
        Item item = control as Item;
        if (item != null)
        {
          if (item.Selected)
            selected_types.Add(item.TypeId);        
        }
      }
      return selected_types;
    }
    /// <summary>
    /// Detaches handlers from the old items before clearing them, so discarded items no longer call
    /// into this page.
    /// </summary>
    private void PopulateList()
    {
      // Clear the existing items
      QuickButtons.Clear();
      List<RenderContent> typeslist = new List<RenderContent>();

      foreach (var control in m_list_control.Items)
      {
        Item item = control as Item;
        if (item != null)
        {
          item.MouseDoubleClick -= ItemMouseDoubleClick;
          item.MouseUp -= ItemMouseUp;
          item.KeyDown -= ListKeyDown;
        }
      }

      m_list_control.Items.Clear();

      // Iterate through all the content factories.
      // Create an instance of each content type so that we can get its icon.
      ContentFactories factories = RdkContentFactoriesUtil.GetRdkContentFactories();
      ContentFactory cf = factories.FirstFactory();
      while (null != cf)
      {
        if (m_ctb.FactoryCanBeListed(cf))
        {
          RenderContent type_instance = cf.NewContent();

          bool is_private = false;
          // Native RDK contents report privacy through the native call. Managed types use the
          // first CustomRenderContentAttribute declared on their own class; the false argument
          // skips inherited attributes. Types without the attribute count as public.
          if (type_instance is NativeRenderMaterial || type_instance is NativeRenderTexture || type_instance is NativeRenderEnvironment)
          {
            is_private = UnsafeNativeMethods.RdkContentIsPrivate(type_instance.CppPointer);
          }
          else
          {
            object[] attributes = type_instance.GetType().GetCustomAttributes(typeof(CustomRenderContentAttribute), false);
            if (attributes.Length > 0)
            {
              CustomRenderContentAttribute renderContentAttribute = attributes[0] as CustomRenderContentAttribute;
              if (renderContentAttribute != null)
              {
                is_private = renderContentAttribute.IsPrivate;
              }
            }
          }

          if (!is_private)
            typeslist.Add(type_instance);
          else
          {
            // Private instances are disposed right away with AutoDelete set. Public ones live
            // until after they are added below.
            type_instance.AutoDelete = true;
            type_instance.Dispose();
          }
        }

        cf = factories.NextFactory();
      }

      // Types are sorted by TypeName with the culture-sensitive String.Compare, so grid order and
      // Left/Right navigation follow that order.
      typeslist.Sort(delegate(RenderContent x, RenderContent y)
      {
        return String.Compare(x.TypeName, y.TypeName);
      });
      
      // Add the types to the list
      foreach (var type_instance in typeslist)
      {
        AddContentToList(type_instance);
        // Dispose of the instance
        type_instance.AutoDelete = true;
        type_instance.Dispose();
      }
    }

    /// <summary>
    /// The "all" entry exists only when no category filter was given. The dropdown order follows
    /// the factories' order after that.
    /// </summary>
    private void PopulateCategory()
    {
      // Add the "All" category first
      if (m_listable_categories.Count == 0)
      {
        AddCategoryToDropDown("all");
      }

      // Iterate through all the content factories.
      // Create an instance of each content type so that we can get its category.
      ContentFactories factories = RdkContentFactoriesUtil.GetRdkContentFactories();
      ContentFactory cf = factories.FirstFactory();
      while (null != cf)
      {
        if (m_ctb.FactoryCanBeListed(cf))
        {
          RenderContent type_instance = cf.NewContent();
          var category = type_instance.Category;
          bool is_private = false;
          if (type_instance is NativeRenderMaterial || type_instance is NativeRenderTexture || type_instance is NativeRenderEnvironment) {
            is_private = UnsafeNativeMethods.RdkContentIsPrivate(type_instance.CppPointer);
          }
          else {
            object[] attributes = type_instance.GetType().GetCustomAttributes(typeof(CustomRenderContentAttribute), false);
            if (attributes.Length > 0) {
              CustomRenderContentAttribute renderContentAttribute = attributes[0] as CustomRenderContentAttribute;
              if (renderContentAttribute != null) {
                is_private = renderContentAttribute.IsPrivate;
              }
            }
          }

          // Private types contribute no category, so a category used only by private types never
          // appears.
          if (!is_private)
            AddFilteredCategoryToDropDown(category);
          // Dispose of the instance
          type_instance.AutoDelete = true;
          type_instance.Dispose();
        }
        cf = factories.NextFactory();
      }
      // When no entry matches the preset category, the first entry is selected. If the dropdown is
      // empty, nothing is selected.
      if (m_category_dd.SelectedIndex < 0 && m_category_dd.Items.Count > 0)
      {
        m_category_dd.SelectedIndex = 0;
      }
    }

    /// <summary>
    /// Categories are lower-cased before filtering and de-duplication, so "Utility" and "utility"
    /// give one entry. Null categories are skipped.
    /// </summary>
    private void AddFilteredCategoryToDropDown(string category)
    {
      if (category == null)
        return;

      category = category.ToLower();

      if (m_listable_categories.Count == 0 || m_listable_categories.Contains(category))
      {

        bool bFound = false;
        foreach (var existing_item in m_category_dd.Items)
        {
          if (existing_item.Key.Equals(category))
          {
            bFound = true;
            break;
          }
        }

        if (!bFound)
        {
          AddCategoryToDropDown(category);
        }
      }
    }

    /// <summary>
    /// The display text is the localized name when one is known. Otherwise it is the key with its
    /// first letter upper-cased: "procedural-2d" shows "2D Procedural" and "wood" shows "Wood".
    /// Unknown keys that are empty or one character long are not added. An entry whose key equals
    /// the preset category becomes selected.
    /// </summary>
    private void AddCategoryToDropDown(string category)
    {
      string categoryText = GetLocalizedCategoryText(category);
      if ((null == categoryText) && (category.Length > 1))
        categoryText = category.Substring(0, 1).ToUpper() + category.Substring(1);
      if (null != categoryText)
      {
        var count = m_category_dd.Items.Count;
        m_category_dd.Items.Add(categoryText, category);
        if (category == m_preset_category)
        {
          m_category_dd.SelectedIndex = count;
        }
      }
    }

    private void AddContentToList(RenderContent type_instance)
    {
      if (m_listable_types.Count == 0 || m_listable_types.Contains(type_instance.TypeId))
      {
        // With no selected category, nothing can be shown.
        if (m_category_dd.SelectedKey == null)
          return;
        string category = m_category_dd.SelectedKey.ToLower();
        // "all" shows every type. Otherwise the type's lower-cased category must equal the
        // selected key.
        bool checkAllCat = category == "all";
        // Does this type belong to the currently selected category?
        if (checkAllCat || category == type_instance.Category?.ToLower())
        {
          if (checkAllCat || m_listable_categories.Count == 0 || m_listable_categories.Contains(category))
          {
            System.Drawing.Bitmap bm;
            // The icon is requested at 16 by 16. A null bitmap leaves the item without an image.
            type_instance.Icon(new System.Drawing.Size(SmallIconSize, SmallIconSize), out bm);
            var item = new Item()
            {
              TypeName = type_instance.TypeName,
              TypeId = type_instance.TypeId,
              TypeIcon = (bm != null) ? bm.ToEto() : null,
              TypeDescription = type_instance.TypeDescription,
            };
            item.InitializeLayout();
            item.MouseUp += ItemMouseUp;
            item.MouseDoubleClick += ItemMouseDoubleClick;
            item.KeyDown += ListKeyDown;
            m_list_control.Items.Add(item);

            // Create the corresponding quick button
            Icon icon = GetButtonIcon(item.TypeId);
            // Only the four types known to GetButtonIcon get a quick button, and only when the
            // icon lookup returns an icon.
            if (icon != null)
            {
              QuickButton button = new QuickButton(item.TypeId) { Image = icon.WithSize(ButtonIconSize, ButtonIconSize) };
              button.Text = GetButtonText(item.TypeId);
              button.Height = ButtonSize;

              // The width fits the text, the icon and a 24 px margin: text 90 px wide gives 90 +
              // 24 + 24 = 138.
              button.Width = (int)button.Font.MeasureString(button.Text).Width + ButtonIconSize + 24;
              QuickButtons.Add(button);
            }
          }
        }
      }
    }

    void ItemMouseDoubleClick(object sender, Eto.Forms.MouseEventArgs e)
    {
      m_ctb.Close(true);
    }

    /// <summary>
    /// When exactly Control or exactly Shift is held and multi-selection is allowed, the clicked
    /// item is added to the selection. Otherwise all items are cleared first and only the clicked
    /// one is selected. Either way the description shows the clicked type.
    /// </summary>
    void ItemMouseUp(object sender, Eto.Forms.MouseEventArgs e)
    {
      Item item = sender as Item;
      if (item != null)
      {
        if ((e.Modifiers == Eto.Forms.Keys.Control) || (e.Modifiers == Eto.Forms.Keys.Shift))
        {
          if (m_allow_multiple_selection)
          {
            item.Selected = true;
            e.Handled = true;
            m_content_description_lb.Text = item.TypeDescription;
            return;
          }
        }

        foreach (var control in m_list_control.Items)
        {
          Item existing_item = control as Item;
          if (existing_item != null)
            existing_item.Selected = false;
        }
        item.Selected = true;
        m_content_description_lb.Text = item.TypeDescription;
        e.Handled = true;
      }
    }

    /// <summary>
    /// Maps the four built-in type ids to SVG resources and loads a 24 by 24 icon. Any other id
    /// yields null.
    /// </summary>
    private Icon GetButtonIcon(Guid typeId)
    {
      string iconsvg = "";
      if (typeId == ContentUuids.BasicMaterialType)
        iconsvg = Rhino.Resources.ResourceIds.Svg_BasicMaterialSvg;
      else if (typeId == ContentUuids.BasicEnvironmentType)
        iconsvg = Rhino.Resources.ResourceIds.Svg_BasicEnvironmentSvg;
      else if (typeId == ContentUuids.BitmapTextureType)
        iconsvg = Rhino.Resources.ResourceIds.Svg_BitmapTextureSvg;
      else if (typeId == ContentUuids.HDRTextureType)
        iconsvg = Rhino.Resources.ResourceIds.Svg_HDRTextureSvg;

      if (iconsvg == "")
        return null;

      var icon = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(iconsvg, new Size(24,24));
      return icon;
    }
    /// <summary>
    /// Gives the quick-button label for the same four ids, or an empty string for others. Other ids
    /// get no icon, so no button is made for them.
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
    /// Maps known lower-case category keys to localized names. Null tells AddCategoryToDropDown to
    /// fall back to capitalizing the key.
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
    /// A button that carries the type id it creates, with its image to the left of the text.
    /// </summary>
    public class QuickButton : Eto.Forms.Button
    {
      public QuickButton(Guid t)
      {
        TypeId = t;
        ImagePosition = Eto.Forms.ButtonImagePosition.Left;
      }      
      public Guid TypeId { get; set; }
    }

    /// <summary>
    /// One grid cell: an icon beside a CustomLabel showing the type name. InitializeLayout must run
    /// before Selected is set, because Selected styles the label that InitializeLayout creates.
    /// </summary>
    class Item : Eto.Forms.Panel
    {

      bool m_selected = false;

      public Guid TypeId { get; set; }
      public string TypeName { get; set; }
      public string TypeDescription { get; set; }
      public Eto.Drawing.Image TypeIcon { get; set; }

      public bool Selected
      {
        get
        {
          return m_selected;
        }
        set
        {
          m_selected = value;
          if (m_selected)
          {   
            // Selecting applies the highlight colors and focuses the label, which CustomLabel
            // makes focusable.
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

      private CustomLabel m_label;

      public void InitializeLayout()
      {
        m_label = new CustomLabel();
        m_label.Text = TypeName;
        m_label.TextAlignment = Eto.Forms.TextAlignment.Left;
        var img_view = new ImageView();
        // The 18 by 18 view leaves a small margin around the 16 px icon.
        img_view.Size = new Size(18, 18);
        img_view.Image = TypeIcon;

        var tlayout = new TableLayout();
        tlayout.Rows.Add(new TableRow(img_view, m_label));
        // The trailing null row takes the remaining height, so the content stays at the top.
        tlayout.Rows.Add(null);

        Content = tlayout;
      }
    }

    /// <summary>
    /// A tree-grid row holding a type's id, name and icon.
    /// </summary>
    class TypeItem : Eto.Forms.TreeGridItem
    {
      public Guid TypeId { get; set; }
      public string TypeName { get; set; }
      public Eto.Drawing.Image TypeIcon { get; set; }
    }
  }
}
