/*
 * Shows a name text box and a type drop-down for the render contents handled by the section's view
 * model, and keeps both in step in each direction. DisplayData and ViewModelChanged copy name,
 * kind and type from the view model into the controls, detaching the control handlers while they
 * write so those writes are not sent back. Edits go the other way: Enter or losing focus pushes
 * the text through ChangeName, and picking a drop-down row sends the matching type id to
 * ViewModel.ChangeType. The drop-down items and m_uuid_list are filled side by side, so an item
 * index is also a list index. A separate handler class supplies a header button that removes
 * instancing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using Eto.Forms;
using Rhino;
using Rhino.Render;
using Rhino.Render.UICommands;
using Rhino.UI;
using Rhino.UI.Controls;
using RDK.DataSources;
using RDK.Utilities;
using RhinoUI = Rhino.UI;

namespace RDK.RenderContent
{
  /// <summary>
  /// Lays out its two controls side by side when wider than 240 and stacked otherwise, rechecking
  /// on every resize through RedoLayout.
  /// </summary>
  [Guid("228EDF58-EF25-4EB4-9EE5-E100E12A892F")]
  class RdkNameTypeSection : NameTypeSection
  {
    private Eto.Forms.TextBox m_name_textbox;
    private Eto.Forms.DropDown m_type_dd;
    /// <summary>
    /// Type ids parallel to the drop-down items: entry i is the id for item i. CreateDropDown
    /// rebuilds it and SelectType may append to it.
    /// </summary>
    private List<Guid> m_uuid_list;
    /// <summary>
    /// Kind last read from the view model; it decides which types the drop-down offers and whether
    /// the header button shows.
    /// </summary>
    private RenderContentKind m_kind;
    /// <summary>
    /// True while the side-by-side layout is current, so RedoLayout rebuilds only when the width
    /// crosses the threshold.
    /// </summary>
    private bool m_bNormalLayout;

    public override LocalizeStringPair Caption
    {
      get
      {
        return new LocalizeStringPair("Name and Type", Localization.LocalizeString("Name and Type", 33));
      }
    }
    /// <summary>
    /// Follows the current layout, so the stacked layout reports a taller section than the
    /// side-by-side one.
    /// </summary>
    public override int SectionHeight
    {
      get
      {
        return this.Content.Height;
      }
    }
    /// <summary>
    /// Width threshold for RedoLayout: above 240 means side by side, 240 or less means stacked.
    /// </summary>
    int m_width_change = 240;

    /// <summary>
    /// Builds the controls and the first layout; the control handlers are attached later by
    /// RegisterControlEvents, not here.
    /// </summary>
    public RdkNameTypeSection() 
    {
      this.InitializeComponents();
      this.InitializeLayout();
      this.LoadComplete += OnLoadComplete;
      this.UnLoad += OnUnLoad;
    }

    public override IHeaderButtonHandler NewHeaderButtonHandler()
    {
      return new NameTypesButtonHandler(this);
    }

    private void InitializeComponents()
    {
      m_name_textbox = new TextBox();
      m_type_dd = new DropDown();
      m_type_dd.Width = 120;
    }

    public override Guid ViewModelId
    {
      get
      {
        return Guid.Empty;
      }
    }

    /// <summary>
    /// Any size change may flip between the two layouts; see RedoLayout.
    /// </summary>
    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);
      this.RedoLayout();
    }

    private void InitializeLayout()
    {
      m_bNormalLayout = true;
      // Starts side by side whatever the width; the next size change switches to stacked if the
      // section is narrow. Both cells scale, so the name and type share the row's width.
      TableLayout side_by_side_layout = new TableLayout
      {

        Padding    = m_table_padding,
        Spacing    = new Eto.Drawing.Size(5, 5)
      };
      side_by_side_layout.Rows.Add(new TableRow(new TableCell(m_name_textbox, true), new TableCell(m_type_dd, true)));
      // The null row takes the leftover height, keeping the controls at the top.
      side_by_side_layout.Rows.Add(null);
      TableLayout rows_layout = side_by_side_layout;
      this.Content = rows_layout;
    }
    private void RedoLayout()
    {
      TableLayout new_layout = null;
      // Example: at width 300 a stacked section goes back to side by side, and at 200 a
      // side-by-side one goes stacked. A width on the same side as the current layout leaves
      // Content untouched.
      if (this.Width > m_width_change)
      {
        if (!m_bNormalLayout)
        {
          m_bNormalLayout = true;
          TableLayout side_by_side_layout = new TableLayout
          {

            Padding = m_table_padding,
            Spacing = new Eto.Drawing.Size(5, 5)
          };
          side_by_side_layout.Rows.Add(new TableRow(new TableCell(m_name_textbox, true), new TableCell(m_type_dd, true)));
          side_by_side_layout.Rows.Add(null);
          new_layout = side_by_side_layout;
          this.Content = new_layout;
        }
      }
      else
      {
        if (m_bNormalLayout)
        {
          m_bNormalLayout = false;
          TableLayout rows_layout = new TableLayout
          {

            Padding = m_table_padding,
            Spacing = new Eto.Drawing.Size(5, 5)
          };
          // Each control gets its own row, which is why SectionHeight grows in this layout.
          rows_layout.Rows.Add(new TableRow(m_name_textbox));
          rows_layout.Rows.Add(new TableRow(m_type_dd));
          rows_layout.Rows.Add(null);
          new_layout = rows_layout;
          this.Content = new_layout;
        }
      }
    }

    private void OnLoadComplete(object sender, EventArgs e)
    {
    }
    private void OnUnLoad(object sender, EventArgs e)
    {
    }
    public override void RegisterControlEvents()
    {
      // m_control_hook makes repeated calls attach each handler only once. Enter is caught on
      // key-up on macOS and on key-down on Windows, and both go to OnTextChanged.
      if (!m_control_hook)
      {
        m_name_textbox.LostFocus += new EventHandler<EventArgs>(OnLostFocus);
        if (Rhino.Runtime.HostUtils.RunningOnOSX)
        {
          m_name_textbox.KeyUp += new EventHandler<KeyEventArgs>(OnTextChanged);
        }
        if (Rhino.Runtime.HostUtils.RunningOnWindows)
        {
         m_name_textbox.KeyDown += new EventHandler<KeyEventArgs>(OnTextChanged);
        }
        m_name_textbox.TextChanged += new EventHandler<EventArgs>(OnTextChanging);
        m_type_dd.SelectedIndexChanged += new EventHandler<EventArgs>(OnTypeSelectedIndexChanged);
        m_control_hook = true;
      }
    }

    /// <summary>
    /// Mirror of RegisterControlEvents. Other methods call it before writing to the controls so
    /// that their own writes do not trigger name or type changes.
    /// </summary>
    public override void UnRegisterControlEvents()
    {
      if (m_control_hook)
      {
        m_name_textbox.LostFocus -= OnLostFocus;
        if (Rhino.Runtime.HostUtils.RunningOnOSX)
        {
          m_name_textbox.KeyUp -= OnTextChanged;
        }
        if (Rhino.Runtime.HostUtils.RunningOnWindows)
        {
         m_name_textbox.KeyDown -= OnTextChanged;
        }
        m_name_textbox.TextChanged -= OnTextChanging;
        m_type_dd.SelectedIndexChanged -= OnTypeSelectedIndexChanged;
        m_control_hook = false;
      }
    }

    /// <summary>
    /// A negative index means no selection, as SetType sets it. Otherwise the index picks the
    /// matching id from m_uuid_list, including the More Types entry.
    /// </summary>
    private void OnTypeSelectedIndexChanged(object sender, EventArgs e)
    {
      int selected_idx = m_type_dd.SelectedIndex;
      if (selected_idx >= 0)
      {
        Guid type_uuid = m_uuid_list[selected_idx];
        ViewModel.ChangeType(type_uuid);
      }
    }

    void OnTextChanging(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Acts only on Enter. When the section sits in an ordinary form other than the floating
    /// content editor, focus returns to Rhino's main window before the name is applied.
    /// </summary>
    void OnTextChanged(object sender, KeyEventArgs e)
    {
      if (e.Key.Equals(Keys.Enter))
      {
        if (ViewModel == null)
        {
          return;
        }
        if (m_name_textbox == null)
        {
          return;
        }

        e.Handled = true;
        var win = this.ParentWindow;
        if (win != null)
        {
          var floater = win as RDK.Panels.ContentEditor.FloatingContentEditor;
          if (floater == null && win is Form)
          {
            RhinoApp.SetFocusToMainWindow();
          }
        }
        ChangeName();
      }
    }

    /// <summary>
    /// Pushes the text box into ViewModel.Name only when it differs. An empty box is ignored, so
    /// clearing the text never renames. Trailing spaces are trimmed for the checks, but the
    /// untrimmed text is stored: with name "Red", typing "Red  " changes nothing, while "Blue "
    /// stores "Blue ".
    /// </summary>
    private void ChangeName()
    {
      if (ViewModel == null || m_name_textbox == null)
      {
        return;
      }
      //empty
      if (m_name_textbox.Text != null)
      {
        if (m_name_textbox.Text.Equals(String.Empty))
        {
          return;
        }
      }

      if (ViewModel.Name == null && m_name_textbox.Text != null)
      {
        string name_ = m_name_textbox.Text.TrimEnd(' ');
        if (name_.Length > 0)
        {
          // Raising increment around the assignment makes ViewModelChanged skip its own
          // SetContentName for this Name change. SetContentName is then called once, right after.
          increment++;
          ViewModel.Name = m_name_textbox.Text;
          increment--;
          SetContentName();
        }
      }
      else
      {
        // Reached when the view model holds a name but the box has no text; the null is passed
        // through as the new name.
        if (ViewModel.Name != null && m_name_textbox.Text == null)
        {
          increment++;
          ViewModel.Name = m_name_textbox.Text;
          increment--;
          SetContentName();
        }
        else
        {
          if (ViewModel.Name != null && m_name_textbox.Text != null)
          {
            string name_ = m_name_textbox.Text.TrimEnd(' ');
            if (name_.Length > 0)
            {
              if (!ViewModel.Name.Equals(name_))
              {
                increment++;
                ViewModel.Name = m_name_textbox.Text;
                increment--;
                SetContentName();
              }
            }
          }
        }
      }
    }
    void OnLostFocus(object sender, EventArgs e)
    {
      ChangeName();
    }
    /// <summary>
    /// Header button 0 (remove instancing) is shown only when the content is instanced and the kind
    /// is Texture; every other case hides it.
    /// </summary>
    public override void EnableDisableControls()
    {
      base.EnableDisableControls();
      if (ViewModel == null)
      {
        return;
      }
      if (ViewModel.IsInstanced)
      {
        if (m_kind != RenderContentKind.Texture)
        {
          ShowHeaderButton(0, false);
        }
        else
        {
          ShowHeaderButton(0, true);
        }
      }
      else
      {
        ShowHeaderButton(0, false);
      }
    }

    public override void OnViewModelActivated(object sender, EventArgs e)
    {
      base.OnViewModelActivated(sender, e);
      DisplayData();
    }

    /// <summary>
    /// Writes the view model's name into the box with handlers detached. A null name, which means
    /// the contents have differing names, shows an empty box. The box is rewritten only when its
    /// trimmed text differs, so trailing spaces typed by the user stay.
    /// </summary>
    private void SetContentName()
    {
      UnRegisterControlEvents();
      string name_ = ViewModel.Name;
      if (name_ == null)
      {
        m_name_textbox.Text = "";
      }
      else
      {
        string text_ = m_name_textbox.Text.TrimEnd(' ');
        if (!text_.Equals(name_))
        {
          m_name_textbox.Text = ViewModel.Name;
        }
      }
      RegisterControlEvents();
    }
    /// <summary>
    /// A null type clears the selection with handlers detached, so no ChangeType is sent.
    /// </summary>
    private void SetType()
    {
      string type = ViewModel.Type;
      if (type == null)
      {
        UnRegisterControlEvents();
        m_type_dd.SelectedIndex = -1;
        RegisterControlEvents();
        return;
      }
      SelectType(type);
    }

    /// <summary>
    /// Nonzero while ChangeName assigns ViewModel.Name; ViewModelChanged checks it.
    /// </summary>
    int increment = 0;
    /// <summary>
    /// Kind the drop-down was last built for; SetKind rebuilds only when the kind differs from it.
    /// </summary>
    RenderContentKind previous_kind;

    /// <summary>
    /// Rebuilds the drop-down only when the kind changed, so a type change within the same kind
    /// keeps the current items.
    /// </summary>
    private void SetKind()
    {
      UnRegisterControlEvents();
      m_kind = ViewModel.Kind;
      if (previous_kind != m_kind)
      {
        previous_kind = m_kind;
        CreateDropDown();
      }
      RegisterControlEvents();
    }

    /// <summary>
    /// Selects the first item whose text equals the type name, ignoring case. If none does and the
    /// view model has a single content, an item for that content's type and its id are appended
    /// together, keeping m_uuid_list parallel, and the search runs again.
    /// </summary>
    private void SelectType(string Type)
    {
      UnRegisterControlEvents();
      bool indexFound = false;

      for (int pos = 0; pos < this.m_type_dd.Items.Count && !indexFound; pos++)
      {
        if (this.m_type_dd.Items[pos].Text != null
            && this.m_type_dd.Items[pos].Text.ToLower().CompareTo(Type.ToLower()) == 0)
        {
          this.m_type_dd.SelectedIndex = pos;
          indexFound = true;
        }
      }
      if (!indexFound && ViewModel.RenderContent != null)
      {
        ImageListItem il = new ImageListItem
        {
          Text = ViewModel.RenderContent.TypeName,
          Image = RdkUtilities.ContentIcon(ViewModel.RenderContent, 16)
        };
        this.m_type_dd.Items.Add(il);

        this.m_uuid_list.Add(ViewModel.RenderContent.TypeId);

        for (int pos = 0; pos < this.m_type_dd.Items.Count; pos++)
        {
          if (this.m_type_dd.Items[pos].Text != null
              && this.m_type_dd.Items[pos].Text.ToLower().CompareTo(Type.ToLower()) == 0)
          {
            this.m_type_dd.SelectedIndex = pos;
            break;
          }
        }
      }

      RegisterControlEvents();
    }

    /// <summary>
    /// A Type change runs SetKind before SetType, so the drop-down is rebuilt for a new kind before
    /// the type is looked up in it.
    /// </summary>
    public override void ViewModelChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      base.ViewModelChanged(sender, e);
      if (e.PropertyName.CompareTo("Name") == 0)
      {
        if (increment == 0)
        {
          SetContentName();
        }
      }
      else if (e.PropertyName.CompareTo("Type") == 0)
      {
        SetKind();
        SetType();
      }
      else if (e.PropertyName.CompareTo("Kind") == 0)
      {
        SetKind();
      }
    }

    public override void CanVaries(bool can)
    {
      
    }

    /// <summary>
    /// Refreshes the view model first, then copies name, kind and type in the same order as a Type
    /// change, then updates the header button.
    /// </summary>
    public override void DisplayData()
    {
      ViewModel.DisplayData();
      SetContentName();
      SetKind();
      SetType();
      EnableDisableControls();
    }

    private RenderUICommandContext GetUserControl()
    {
      return RenderUICommandContext.ChangeContentTypeRoot;
    }

    /// <summary>
    /// Factory tied to this section's native pointer and the change-content-type context;
    /// CreateDropDown uses it to build the root task origin.
    /// </summary>
    internal MenuTaskOriginFactory GetTaskOriginFactory(bool bOnItem)
    {
      MenuTaskOriginFactory originFactory = new MenuTaskOriginFactory();
      originFactory.UserControl = this.GetUserControl();
      originFactory.OnItem = bOnItem;
      originFactory.SetControlController(this.CppPointer);
      return originFactory;
    }
    /// <summary>
    /// Refills the drop-down with the types the task builder reports for m_kind. To get each type's
    /// name and 16-pixel icon it creates a temporary content, then disposes it. An id with no
    /// creatable content is kept only if it is the More Types task, which gets a localized label
    /// and a resource icon; other such ids are left out of both lists.
    /// </summary>
    private void CreateDropDown()
    {
      if (this.m_type_dd.Items.Count > 0)
      {
        this.m_type_dd.Items.Clear();
      }
      bool bOnItem = true;
      MenuTaskOriginFactory originFactory = GetTaskOriginFactory(bOnItem);
      UICommandOrigin rootOrigin = originFactory.NewButtonTaskOrigin(m_kind, false);
      MenuTaskCollection tasks = new MenuTaskCollection();
      tasks.Build(rootOrigin, bOnItem);
      InstanceIdArray supported_task_ids = new InstanceIdArray();
      TaskTypeListBuilder taskTypesMenuBuilder = new TaskTypeListBuilder(supported_task_ids, this.m_kind);
      taskTypesMenuBuilder.Build(ViewModel.RenderContentCollection);

      // A new list is built here, and entries are added only together with drop-down items, so the
      // indexes match.
      m_uuid_list = new List<Guid>();
      
      for (int i = 0; i < supported_task_ids.Count(); i++)
      {
        Rhino.Render.RenderContent child = RenderContentType.NewContentFromTypeId(supported_task_ids.At(i));
        if (child != null)
        {
          ImageListItem il = new ImageListItem
          {
            Text = child.TypeName,
            Image = RdkUtilities.ContentIcon(child, 16),
          };
          this.m_type_dd.Items.Add(il);
          this.m_uuid_list.Add(supported_task_ids.At(i));
          child.Dispose();
        }
        else
        {
          if (supported_task_ids.At(i).Equals(RdkUUIDs.uuidTaskMoreTypes))
          {
            ImageListItem il = new ImageListItem
            {
              Text = Localization.LocalizeString("More Types...", 1613),
              Image = Eto.Drawing.Icon.FromResource("RDK.Resources.task_more_types.ico").WithSize(16, 16),
            };
            this.m_type_dd.Items.Add(il);
            this.m_uuid_list.Add(supported_task_ids.At(i));
          }
        }
      }
      // Keeps rootOrigin reachable until the task list has been built and read.
      GC.KeepAlive(rootOrigin);
      originFactory.Dispose();
    }
  }

  /// <summary>
  /// Header button handler for the section. It exposes one button, index 0, which removes
  /// instancing.
  /// </summary>
  class NameTypesButtonHandler : IHeaderButtonHandler
  {
    RdkNameTypeSection m_section;

    public NameTypesButtonHandler(RdkNameTypeSection section)
    {
      m_section = section;
    }
    public void DeleteThis()
    {
    }

    /// <summary>
    /// Index 0 gets the Remove instancing tooltip and, when the task manager finds that command and
    /// it returns an icon, that icon; otherwise iconOut keeps the value passed in. Any other index
    /// reports no button.
    /// </summary>
    public bool ButtonDetails(int index, ref Bitmap iconOut, ref string sToolTipOut)
    {
      switch (index)
      {
        case 0:
          sToolTipOut = RhinoUI.Localization.LocalizeString("Remove instancing", 2066);
          TaskManager task_manager = new TaskManager();
          using (UICommand command_remove = task_manager.Find(RdkUUIDs.uuidTaskRemoveInstancing))
          {
            if (command_remove != null)
            {
              Bitmap icon = command_remove.IconOut(RenderContentKind.None, 32, 32);
              if (icon != null)
              {
                iconOut = icon;
              }
            }
          }
          return true;
      }
      return false;
    }

    /// <summary>
    /// Index 0 ungroups the view model's contents and then rechecks whether the button should still
    /// show.
    /// </summary>
    public bool OnButtonClicked(int index)
    {
      switch (index)
      {
        case 0:
          //Unlink instanced button clicked
          if (m_section != null)
          {
            if (m_section.ViewModel != null)
            {
              m_section.ViewModel.UnGroupContent();
            }
          }
          m_section.EnableDisableControls();
          return true;
      }
      return false;
    }

    /// <summary>
    /// Returns the same 20 by 20 rectangle at the origin for every index.
    /// </summary>
    public System.Drawing.Rectangle ButtonRect(int index, System.Drawing.Rectangle rectHeader)
    {
      return new System.Drawing.Rectangle(0, 0, 20, 20);
    }
  }
}
