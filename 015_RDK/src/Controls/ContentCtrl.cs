/*
 * A one-row panel that shows the environments held by a preview-properties view model, as a
 * 16-pixel icon, a hyperlink naming the content and a "..." button. The caller sets AllowedKinds,
 * Title and Controller, calls InitializeCtrl to build and wire the child controls, and then calls
 * DisplayData to refresh the icon and link text from Controller.GetEnvironments. Clicking the
 * button or the link builds a task origin from the ids of those environments and runs an RDK task
 * that is looked up by id. The link opens a modal editor when exactly one environment is present;
 * in every other case both the link and the button run the change task.
 */
#pragma warning disable 1591

using System;
using Rhino.UI;
using Eto.Forms;
using Rhino.UI.Controls;
using RDK.Panels.PreviewPropertiesDlg;
using Rhino.Render;
using RDK.DragDrop;
using RDK.DataSources;
using RDK.Utilities;
using Rhino.Display;

namespace RDK.Controls
{
using RenderContent = Rhino.Render.RenderContent;
internal class ContentCtrl : Panel
{
  private PreviewPropertiesViewModel m_controller;

  private ImageView m_image;

  private Button m_button;

  private HyperLink m_hyperlink;

  private string m_subnode_name;

  private Label m_texture_text;

  // the title text
  private string m_title;

  private bool m_show_checkbox;

  private bool m_show_numericupdown;

  /// <summary>
  /// True while the button and hyperlink handlers are attached; it stops RegisterControlEvents and
  /// UnRegisterControlEvents from adding or removing the handlers twice.
  /// </summary>
  private bool m_control_hook;

  private bool m_can_varies;

  /// <summary>
  /// InitializeComponent reads this for the empty-slot link text, and it is passed as the only
  /// allowed kind in task origins, so set it before InitializeCtrl.
  /// </summary>
  private RenderContentKind m_kinds;

  public RenderContentKind AllowedKinds
  {
    get => m_kinds;
    set => m_kinds = value;
  }

  public PreviewPropertiesViewModel Controller
  {
    get => m_controller;
    set => m_controller = value;
  }

  public bool ShowNumericUpDown
  {
    get => m_show_numericupdown;
    set => m_show_numericupdown = value;
  }

  public bool ShowCheckBox
  {
    get => m_show_checkbox;
    set => m_show_checkbox = value;
  }

  public string Title
  {
    get => m_title;
    set => m_title = value;
  }

  public bool CanVary
  {
    get => m_can_varies;
    set
    {
      m_can_varies = value;
      SetVaries();
    }
  }

  /// <summary>
  /// Reads and writes the image view directly, so it needs InitializeCtrl to have created m_image
  /// first; SetIcon overwrites the value on each DisplayData.
  /// </summary>
  public Eto.Drawing.Image Icon
  {
    get => m_image.Image;
    set => m_image.Image = value;
  }

  public string SubNodeName
  {
    get => m_subnode_name;
    set => m_subnode_name = value;
  }


  public ContentCtrl() // constructor
    : base()
  {
    ID = Guid.NewGuid().ToString();

    // Empty by default, so InitializeComponent hides the label unless Title is assigned before
    // InitializeCtrl.
    m_title = ""; // no title
  }

  /// <summary>
  /// Run once, after Title and AllowedKinds are set, because the child controls read them when they
  /// are created; the layout needs the controls, and event hookup needs both.
  /// </summary>
  public void InitializeCtrl()
  {
    // Initialize the components
    InitializeComponent();
    InitializeLayout();
    RegisterControlEvents();
  }

  /// <summary>
  /// Call after InitializeCtrl with Controller set; both helpers query the controller again, so the
  /// link and icon reflect the current environment list.
  /// </summary>
  public void DisplayData()
  {
    // make sure the text in the hyper link is correct.
    SetHyperLink();
    SetIcon();

    EnableDisableControls();
  }

  public void NotifyDropCompleted(DragDrop.DragDrop.DragOperation operation)
  {
  }

  private void InitializeComponent()
  {
    m_image = new ImageView();

    m_image.Size = new Eto.Drawing.Size(16, 16);

    m_button = new Button();
    m_button.Text = "...";
    m_button.Width = 40;

    m_hyperlink = new HyperLink()
    {
      Text = GetAddContentChildSlotString(),
    };

    m_texture_text = new Label();
    m_texture_text.Text = m_title;
    m_texture_text.TextAlignment = TextAlignment.Left;
    m_texture_text.VerticalAlignment = VerticalAlignment.Top;

    if (m_title.Equals(string.Empty))
      m_texture_text.Visible = false;

    // Always do DragDrop
    m_hyperlink.AllowDrop = true;
  }

  /// <summary>
  /// Enabled can change before InitializeCtrl has created the children, hence the null checks;
  /// after that, each child mirrors the panel's state.
  /// </summary>
  protected override void OnEnabledChanged(EventArgs e)
  {
    if (null != m_hyperlink)
      m_hyperlink.Enabled = Enabled;

    if (null != m_image)
      m_image.Enabled = Enabled;

    if (null != m_button)
      m_button.Enabled = Enabled;

    if (null != m_texture_text)
      m_texture_text.Enabled = Enabled;

    base.OnEnabledChanged(e);
  }

  // string for when empty.

  private string GetAddContentChildSlotString()
  {
    // Uses exact equality, so any value other than these three kinds falls through to the generic
    // text.
    if (m_kinds == RenderContentKind.Texture)
      return Localization.LocalizeString("(click to assign texture)", 172);
    if (m_kinds == RenderContentKind.Material)
      return Localization.LocalizeString("(click to assign material)", 1030);
    if (m_kinds == RenderContentKind.Environment)
      return Localization.LocalizeString("(click to assign environment)", 1031);

    return Localization.LocalizeString("(click to assign content)", 1032); // Don't say "material" - this could be any child
  }

  private void SetVaries()
  {
  }

  /// <summary>
  /// Detaches and then reattaches the button and link handlers; because RegisterControlEvents is
  /// guarded by m_control_hook, they end up attached exactly once.
  /// </summary>
  private void OnCheckedChanged(object sender, EventArgs e)
  {
    UnRegisterControlEvents();
    RegisterControlEvents();
  }

  /// <summary>
  /// Exactly one environment opens the modal editor for it. Zero or several (for example three,
  /// shown as "(varies)") run the change task to assign or replace content.
  /// </summary>
  private void OnHyperLinkClick(object sender, EventArgs e)
  {
    var environments = Controller.GetEnvironments();

    if (1 != environments.Count())
    {
      // insert/remove child content node. 
      ExecuteChangeTask();
    } else
    {
      // Modal edit task
      ExecuteModalEditTask();
    }
  }

  private void OnButtonClick(object sender, EventArgs e)
  {
    ExecuteChangeTask();
  }

  private void InitializeLayout()
  {
    TableLayout layout = new TableLayout();
    layout.Spacing = new Eto.Drawing.Size(3, 3);

    TableRow row1 = new TableRow();
    if (!m_texture_text.Equals(string.Empty))
    {
      row1.Cells.Add(new TableCell(m_texture_text));
    }

    row1.Cells.Add(new TableCell(m_image));

    // The hyperlink cell scales horizontally and takes the spare width, so the icon and the button
    // keep their natural sizes.
    row1.Cells.Add(new TableCell(m_hyperlink, true));
    row1.Cells.Add(new TableCell(m_button));

    row1.ScaleHeight = false;

    layout.Rows.Add(row1);
    // The null row absorbs the leftover height, which keeps row1 at the top.
    layout.Rows.Add(null);

    Content = layout;
  }

  private void OnLoadComplete(object sender, EventArgs e)
  {
    // This is all handled in InitializeCtrl().
  }

  private void OnUnLoad(object sender, EventArgs e)
  {
  }

  private void RegisterControlEvents()
  {
    if (!m_control_hook)
    {
      m_button.Click += OnButtonClick;
      m_hyperlink.MouseUp += OnHyperLinkClick;

      m_control_hook = true;
    }
  }

  private void UnRegisterControlEvents()
  {
    if (m_control_hook)
    {
      m_button.Click -= OnButtonClick;
      m_hyperlink.MouseUp -= OnHyperLinkClick;

      m_control_hook = false;
    }
  }

  private void NumericUpDownValueChanged(object sender, EventArgs e)
  {
    // Same re-hook as OnCheckedChanged: the handlers end up attached once.
    UnRegisterControlEvents();
    RegisterControlEvents();
  }

  private void SetNumericUpDownValue()
  {
  }

  private void SetCheckBoxValue()
  {
  }

  private void EnableDisableControls()
  {
  }

  /// <summary>
  /// Renders a 16x16 dynamic icon only when the controller holds exactly one environment; with none
  /// or several, the image is cleared.
  /// </summary>
  private void SetIcon()
  {
    if (null == m_image)
      return;

    RenderContent env = null;
    var environments = Controller.GetEnvironments();

    if (1 == environments.Count())
      env = environments.ContentAt(0);

    if (env != null)
    {
      System.Drawing.Bitmap iconout;
      var size = new System.Drawing.Size(16, 16);
      env.DynamicIcon(size, out iconout, DynamicIconUsage.SubnodeControl); // small

      m_image.Image = iconout.ToEto();
    } else
    {
      m_image.Image = null;
    }
  }

  /// <summary>
  /// Picks the link text by environment count: one gives its display name, zero gives the
  /// empty-slot prompt for m_kinds, and more than one gives "(varies)". If the single entry is
  /// null, the previous text stays.
  /// </summary>
  private void SetHyperLink()
  {
    if (null == m_hyperlink)
      return;

    RenderContent env = null;
    var environments = Controller.GetEnvironments(); // Up to date with any operation we are doing on controls.

    if (1 == environments.Count())
    {
      env = environments.ContentAt(0);

      if (env != null)
      {
        m_hyperlink.Text = env.DisplayName;
      }
    }

    if (0 == environments.Count())
    {
      m_hyperlink.Text = GetAddContentChildSlotString();
    }

    if (1 < environments.Count())
    {
      m_hyperlink.Text = Localization.LocalizeString("(varies)", 843);
    }
  }

  /// <summary>
  /// Collects the id of every current environment and packages them, together with the native
  /// controller pointer, the content-control context and m_kinds as the sole allowed kind, into the
  /// origin the task commands run against.
  /// </summary>
  private Rhino.Render.UICommands.UICommandOrigin GetMenuTaskOrigin()
  {
    var instanceIdArray = new InstanceIdArray();
    var environments = Controller.GetEnvironments();

    for (int i = 0; i < environments.Count(); i++)
    {
      instanceIdArray.Append(environments.ContentAt(i).Id); // Our guid slot may not be up to date. so we use this version.
    }


    // Build Origin for tasks:
    RDK.DataSources.MenuTaskOriginFactory menuTaskOriginFactory = new RDK.DataSources.MenuTaskOriginFactory();
    menuTaskOriginFactory.UserControl = Rhino.Render.UICommands.RenderUICommandContext.ContentControl;
    menuTaskOriginFactory.SetController(m_controller.CppPointer);

    var allowedKinds = new RenderContentKindList();
    allowedKinds.Add(m_kinds);

    menuTaskOriginFactory.AllowedKinds = allowedKinds;
    menuTaskOriginFactory.SetInstanceIdArray(instanceIdArray);

    var origin = menuTaskOriginFactory.Origin();

    return origin;
  }

  /// <summary>
  /// Looks up the modal-edit task by id and runs it with a fresh origin. A missing command or
  /// origin does nothing, and the command's result is not used.
  /// </summary>
  private void ExecuteModalEditTask()
  {
    var taskMan = new TaskManager();
    var command = taskMan.Find(RdkUUIDs.uuidTaskModalEdit);
    if (null == command)
      return;

    var origin = GetMenuTaskOrigin();

    if (null == origin)
      return;

    var result = command.UserExecute(origin);

    GC.KeepAlive(origin); // Make sure origin does not get garbage collected too soon.
  }

  /// <summary>
  /// Same flow as ExecuteModalEditTask, but for the change task; it returns true only when the
  /// command reports Success, and false when the command or origin is missing.
  /// </summary>
  private bool ExecuteChangeTask()
  {
    var taskMan = new TaskManager();
    var command = taskMan.Find(RdkUUIDs.uuidTaskContentCtrlChange);
    if (null == command)
      return false;

    var origin = GetMenuTaskOrigin();

    // return true if origin is correct and the command executed correctly
    if (null == origin)
      return false;

    var result = command.UserExecute(origin);

    GC.KeepAlive(origin); // Make sure origin does not get garbage collected too soon.


    if (result == Rhino.Commands.Result.Success)
      return true;
    return false;
  }
}
}
