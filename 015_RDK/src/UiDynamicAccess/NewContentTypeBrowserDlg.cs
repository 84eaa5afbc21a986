/*
 * Shows a resizable dialog where the user picks a render content type, either from a list of
 * content factories or through shortcut buttons. The constructor reads the document, parent
 * content, child slot name, allowed kinds and harvest flag from the parameters, then builds the
 * controls (filling the list) and lays them out. Each way of choosing a type appends a type id to
 * a shared selection array: shortcut buttons append a fixed id and close, while OK leaves it to
 * OnClosing to append the key of the selected list item. After the dialog closes, Harvest turns
 * that selection into a native content-creator pointer, or zero when nothing was chosen.
 */
using System;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.UI;
using Rhino.Runtime;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Render;
using Rhino.Render.DataSources;
using RDK.DataSources;
namespace RDK.UiDynamicAccess
{
  using RenderContent = Rhino.Render.RenderContent;
  /// <summary>
  /// The bool result starts false; OK closes with true and Cancel with false.
  /// </summary>
  class NewContentTypeBrowserDlg : Dialog<bool>
  {
    private TypeBrowserParams m_params;
    private RhinoDoc m_doc;
    private string m_childslotname;
    /// <summary>
    /// Type ids chosen by the user; filled by the shortcut buttons or by OnClosing and read by
    /// Harvest.
    /// </summary>
    private InstanceIdArray m_selected_array;
    private RenderContent m_parent;
    private bool m_harvest;
    private ListBox m_list_control;
    private TabControl m_tab;
    private TabPage m_new_page;
    private TabPage m_existing_page;
    private Button m_folder_button;
    private Button m_bitmap_texture_button;
    private Button m_hdr_button;
    private Button m_help_1_button;
    private Button m_help_2_button;
    private Label m_category_label;
    private DropDown m_category_dd;
    private Label m_type_text_label;
    /// <summary>
    /// Set by the shortcut buttons so that OnClosing does not also append the list selection.
    /// </summary>
    private bool m_valid_selection;
    private RenderContentKindList m_kind_list;
    /// <summary>
    /// True only after the file-load button, which makes Harvest build a load creator instead of a
    /// new-content creator.
    /// </summary>
    private bool m_user_load;

    public NewContentTypeBrowserDlg(TypeBrowserParams browser_params)
    {
      m_params = browser_params;
      m_doc = m_params.Document();
      m_harvest = m_params.Harvest();
      m_parent = m_params.ParentContent();
      m_childslotname = m_params.ChildSlotName();
      m_kind_list = m_params.AllowedKinds();
      // Starts empty; if it is still empty when Harvest runs, Harvest returns IntPtr.Zero.
      m_selected_array = new InstanceIdArray();

      this.MinimumSize = new Eto.Drawing.Size(200, 200);
      this.Title = "Types";
      this.WindowState = Eto.Forms.WindowState.Normal;
      this.Resizable = true;
      this.Result = false;
      m_valid_selection = false;

      m_user_load = false;

      InitializeControls();
      InitializeLayout();
    }

    private void InitializeControls()
    {
      m_tab = new TabControl();
      m_new_page = new TabPage() { Text = "New" };
      m_existing_page = new TabPage() { Text = "Existing" };

      m_tab.Pages.Add(m_new_page);
      m_tab.Pages.Add(m_existing_page);

      m_list_control = new ListBox();

      // The default button's label depends on the platform: "OK" on Windows, "Apply" elsewhere.
      DefaultButton = new Button { Text = Rhino.Runtime.HostUtils.RunningOnWindows ? "OK" : "Apply" };
      DefaultButton.Click += (sender, e) =>
      {
        Close(true);
      };

      this.AbortButton = new Button { Text = "Cancel" };
      this.AbortButton.Click += (sender, e) =>
      {
        Close(false);
      };

      m_folder_button = new Button();
      m_folder_button.Image = RDK_EtoUI.RDK_EtoUIPlugIn.IconToEtoBitmap("tab_libraries.ico", 16);

      m_bitmap_texture_button = new Button();
      m_bitmap_texture_button.Image = RDK_EtoUI.RDK_EtoUIPlugIn.IconToEtoBitmap("cb_bitmap_texture.ico", 16);

      m_hdr_button = new Button();
      m_hdr_button.Image = RDK_EtoUI.RDK_EtoUIPlugIn.IconToEtoBitmap("cb_hdr_texture.ico", 16);

      m_help_1_button = new Button();
      m_help_1_button.Image = RDK_EtoUI.RDK_EtoUIPlugIn.IconToEtoBitmap("help.ico", 16);

      m_help_2_button = new Button { Text = "Help" };
      m_category_label = new Label {Text = "Category:" };

      m_category_dd = new DropDown();
      m_type_text_label = new Label();

      // The list is filled here, before InitializeLayout places it on the page.
      PopulateList();

      m_help_1_button.Click += OnHelpClicked;
      m_help_2_button.Click += OnHelpClicked;
      m_folder_button.Click += OnLoadFromFileClicked;
      m_bitmap_texture_button.Click += OnBitmapClicked;
      m_hdr_button.Click += OnHDRClicked;
    }

    void OnHelpClicked(object sender, EventArgs e)
    {
      // for now, this button is non-functional
    }

    void OnLoadFromFileClicked(object sender, EventArgs e)
    {
      // Appends a fixed type id and sets m_user_load, so Harvest later takes its file-load branch.
      m_selected_array.Append(new Guid("a3186134-b905-4b65-b3cb-59f1c11cd05c"));
      m_valid_selection = true;
      Result = true;
      m_user_load = true;
      Close();
    }

    void OnBitmapClicked(object sender, EventArgs e)
    {
      // The bitmap and HDR buttons follow the same pattern: append a known texture type id, mark
      // the selection valid so OnClosing skips the list, and close with Result true.
      m_selected_array.Append(ContentAgentUuids.uuidBitmapTextureType);
      m_valid_selection = true;
      Result = true;
      Close();
    }

    void OnHDRClicked(object sender, EventArgs e)
    {
      m_selected_array.Append(ContentAgentUuids.uuidHDRTextureType);
      m_valid_selection = true;
      Result = true;
      Close();
    }

    private void InitializeLayout()
    {
      var ok_cancel_help_layout = new TableLayout
      {
        Spacing = new Size(10, 10),
        Rows =
        {   
          new TableRow (
              null,
              DefaultButton,
              AbortButton,
              null
          )
        }
      };

      var buttons_layout = new TableLayout
      {
        Spacing = new Size(10, 10),
        Rows =
        {   
          new TableRow (
              m_folder_button,
              m_bitmap_texture_button,
              m_hdr_button,
              m_help_2_button
          )
        }
      };

      var desc_cat_layout = new TableLayout
      {
        Spacing = new Size(10, 10),
        Rows =
        {   
          new TableRow (
              m_category_label,
              m_type_text_label
          ),
          new TableRow (
              m_category_dd
          )
        }
      };

      // Only row3, which holds the list, scales its height, so the list takes up any extra space
      // when the dialog is resized. The rows are added as buttons, list, category details, then
      // OK/Cancel.
      var row = new TableRow(new TableCell[]  { buttons_layout });
      row.ScaleHeight = false;
      var row2 = new TableRow(new TableCell[] { desc_cat_layout });
      row2.ScaleHeight = false;
      var row3 = new TableRow(new TableCell[] { m_list_control });
      row3.ScaleHeight = true;
      var row4 = new TableRow(new TableCell[] { ok_cancel_help_layout });
      row4.ScaleHeight = false;

      var layout = new TableLayout
      {
        Padding = new Padding(10),
        Spacing = new Size(10, 10),
        Rows =
        {
          row,
          row3,          // selection list (scale)
          row2,          // category and description details
          row4                                              // ok/cancel
        }
      };
      // Only the New page gets content.
      m_new_page.Content = layout;
      this.Content = m_tab;
    }

    void PopulateList()
    {
      // Walks the factories with FirstFactory and NextFactory until null. For each factory that
      // passes the filter, a temporary content is created only to read its TypeName and TypeId,
      // then uninitialized.
      ContentFactories facts = RdkContentFactoriesUtil.GetRdkContentFactories();
      ContentFactory fact = facts.FirstFactory();
      while (fact != null)
      {
        if (FactoryCanBeListed(fact))
        {
          RenderContent content = fact.NewContent();
          // The key is the type id as a string; OnClosing parses it back into a Guid.
          m_list_control.Items.Add(new ContentListItem(content.TypeName, content.TypeId.ToString()));
          content.Uninitialize();
        }
        fact = facts.NextFactory();
      }
    }

    /// <summary>
    /// When there is a parent, its child-slot rule decides and the kinds list is ignored. A null
    /// factory is never listed.
    /// </summary>
    private bool FactoryCanBeListed(ContentFactory factory)
    {
      if (null == factory)
        return false;

      if (null != m_parent)
        return m_parent.IsFactoryProductAcceptableAsChild(factory, m_childslotname);

      // We do not have 'm_parent' so use the allowed kinds list instead.
      return m_kind_list.Contains(factory.Kind());
    }

    protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
    {
      base.OnClosing(e);
      // The list selection is appended only if no shortcut button has set m_valid_selection and an
      // item is selected (SelectedIndex -1 means nothing is selected).
      if (!m_valid_selection && m_list_control.SelectedIndex != -1)
      {
        // User pressed OK key, so create new entity
        Guid g = new Guid(m_list_control.SelectedKey);
        m_selected_array.Append(g);  
      }

      // The position is saved on every close; RestorePosition reads it back.
      this.SavePosition();
    }

    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);
    }

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
    }

    public void RestorePosition()
    {
      EtoExtensions.RestorePosition(this);
    }

    protected override void OnShown(EventArgs e)
    {
      base.OnShown(e);

      // if the dialog is larger than 80% of the screen (can happen from remembered position)
      // then fix it so the title bar is visible
      if (Screen != null)
        this.Size = Eto.Drawing.Size.Min(this.Size, Eto.Drawing.Size.Round(Eto.Forms.Screen.DisplayBounds.Size * 0.8f));
      // handle Eto setting minimum to 0 on Mac, WPF has a different default (both seem reasonable, so don't change other side)
      var minimum = this.MinimumSize;
      // A zero minimum on either axis is replaced with the current shown size, so the window
      // cannot shrink below it on that axis.
      if (minimum.Height == 0)
        minimum.Height = this.Size.Height;
      if (minimum.Width == 0)
        minimum.Width = this.Size.Width;
      this.MinimumSize = minimum;
    }

    /// <summary>
    /// Called after the dialog closes. A file load takes precedence over a plain selection; the
    /// returned pointer comes from the creator object.
    /// </summary>
    public IntPtr Harvest()
    {
      // User has loaded a texture from a file.
      if (m_user_load && m_selected_array.Count() > 0)
      {
        RenderContentKind kind = RenderContentKind.None;
        // With a parent, the kind stays None. Without one, it comes from the allowed-kinds list's
        // SingleKind.
        if (null == m_parent)
          kind = m_kind_list.SingleKind();
        ContentCreatorLoad ccl = new ContentCreatorLoad(m_doc, kind);
        return ccl.CppPointer;
      }

      if (m_selected_array.Count() > 0)
      {
        // Passes every selected id together with the harvest flag read from the parameters.
        ContentCreatorNew ccn = new ContentCreatorNew(m_doc, m_selected_array, m_harvest);
        return ccn.CppPointer;
      }

      return IntPtr.Zero;
    }
  }

  /// <summary>
  /// ListBox item that pairs a display name with a type id string; OnClosing reads that id back
  /// through SelectedKey.
  /// </summary>
  class ContentListItem : IListItem
  {
    public string Text 
    {
      get { return m_name;  }
      set { m_name = value; }
    }

    public string Key 
    {
      get { return m_uuid;  }
    }

    public ContentListItem(string name, string uuid) 
    { 
      m_name = name; 
      m_uuid = uuid; 
    }

    private string m_name;
    private string m_uuid;
  }
}
