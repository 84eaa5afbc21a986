/*
 * Shows the read-only identifiers of the first render content in the view model's collection
 * (category, instance id, type id, render engine id and group id) and offers a button that sends
 * that content's XML out through the view model. The constructor builds the controls, places them
 * in a one-column table and subscribes the button. When the view model is activated, DisplayData
 * has the view model refresh its strings and then copies each one into its text box. After that,
 * property change notifications update only the box whose name matches.
 */
using System;

using System.Runtime.InteropServices;

using Eto.Forms;
using Eto.Drawing;
using System.ComponentModel;
using Rhino.UI;
using Rhino.Render;

namespace RDK.RenderContent
{
  [Guid("FBAA6B84-A6BD-429E-82F7-566B95167881")]
  class RdkDetailsSection : DetailsSection
  {

    #region Fields
    TextBox m_category_tb;
    Label m_category_lb;
    TextBox m_instanceid_tb;
    Label m_instanceid_lb;
    TextBox m_typeid_tb;
    Label m_typeid_lb;
    TextBox m_renderid_tb;
    Label m_renderid_lb;
    TextBox m_groupid_tb;
    Label m_groupid_lb;
    Button m_xml_btn;

    #endregion

    #region Override properties

    /// <summary>
    /// Pairs the untranslated "Details" text with its localized lookup.
    /// </summary>
    public override LocalizeStringPair Caption { get { return new LocalizeStringPair("Details", Localization.LocalizeString("Details", 2071)); } }

    /// <summary>
    /// Height follows the laid-out rows plus the table padding on both top and bottom.
    /// </summary>
    public override int SectionHeight { get { return Content.Height + 2 * m_table_padding_int_value; } }

    /// <summary>
    /// The Guid declared on RdkDetailsViewModel identifies the view model type this section works
    /// with.
    /// </summary>
    public override System.Guid ViewModelId { get { return typeof(RdkDetailsViewModel).GUID; } }

    #endregion

    #region Constructor, Destructor

    public RdkDetailsSection()
    {
      // Controls must exist before InitializeLayout places them and before RegisterControlEvents
      // subscribes to m_xml_btn.Click.
      InitializeComponents();
      InitializeLayout();

      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;

      RegisterControlEvents();
    }

    /// <summary>
    /// Makes Dispose idempotent, so base.Dispose runs once however often the section is disposed.
    /// </summary>
    bool bDisposed = false;
    protected override void Dispose(bool disposing)
    {

      if (bDisposed) return;
      bDisposed = true;

      base.Dispose(disposing);
    }
    #endregion

    #region Methods

    void InitializeComponents()
    {
      m_category_lb = new Label { Text = "Category" };
      // Every text box is read-only because values only flow from the view model into the section.
      m_category_tb = new TextBox { ReadOnly = true };

      m_instanceid_lb = new Label { Text = "Instance Id" };
      m_instanceid_tb = new TextBox { ReadOnly = true };

      m_typeid_lb = new Label { Text = "Type Id" };
      m_typeid_tb = new TextBox { ReadOnly = true };

      m_renderid_lb = new Label { Text = "Render engine Id" };
      m_renderid_tb = new TextBox { ReadOnly = true };

      m_groupid_lb = new Label { Text = "Group Id" };
      m_groupid_tb = new TextBox { ReadOnly = true };

      m_xml_btn = new Button { Text = "XML" };
    }

    void InitializeLayout()
    {
      // Each label sits on its own row above its text box. The trailing null row is an Eto scaling
      // row that takes up the spare height, so the fields stay packed at the top.
      Content = new TableLayout
      {
        Padding = m_table_padding,
        Spacing = new Size(10, 10),
        Rows=
        {
          new TableRow(m_category_lb),
          new TableRow(m_category_tb),
          new TableRow(m_instanceid_lb),
          new TableRow(m_instanceid_tb),
          new TableRow(m_typeid_lb),
          new TableRow(m_typeid_tb),
          new TableRow(m_renderid_lb),
          new TableRow(m_renderid_tb),
          new TableRow(m_groupid_lb),
          new TableRow(m_groupid_tb),
          new TableRow(m_xml_btn),
          null
        }
      };
    }

    void OnLoadComplete(object sender, EventArgs e)
    {

    }

    void OnUnLoad(object sender, EventArgs e)
    {

    }

    public override void CanVaries(bool can)
    {
    }

    #endregion

    #region Control events

    public override void RegisterControlEvents()
    {
      // m_control_hook stops a second call from adding the Click handler twice.
      // UnRegisterControlEvents clears the flag so the handler can be added again later.
      if (!m_control_hook)
      {
        m_xml_btn.Click += OnClick;

        m_control_hook = true;
      }
    }

    public override void UnRegisterControlEvents()
    {
      if (m_control_hook)
      {
        m_xml_btn.Click -= OnClick;

        m_control_hook = false;
      }
    }

    void OnClick(Object sender, EventArgs e)
    {
      // The view model writes the first content's XML to a temporary file and opens it.
      ViewModel.OnXMLClick();
    }

    #endregion

    #region Methods

    public override void DisplayData()
    {
      // The view model must refresh first, because each Set method reads the view model's current
      // string.
      ViewModel.DisplayData();

      SetCategory();
      SetInstanceId();
      SetTypeId();
      SetRenderId();
      SetGroupId();
    }

    #endregion

    #region Base class override

    public override void HookViewModel()
    {
      base.HookViewModel();
    }

    public override void UnHookViewModel()
    {
      // unhooks the shared viewmodel
      base.UnHookViewModel();
    }

    //- next are the events on the model published through the viewmodel
    public override void OnViewModelActivated(Object sender, EventArgs e)
    {
      base.OnViewModelActivated(sender, e);
      // A newly activated view model refreshes every box, not just the ones that changed.
      DisplayData();
      return;
    }

    /// <summary>
    /// Names are matched against the strings the view model raises; the type id is raised as
    /// "ContentTypeId".
    /// </summary>
    public override void ViewModelChanged(object sender, PropertyChangedEventArgs e)
    {
      // Each name is tested separately, so a notification updates at most the one matching box.
      base.ViewModelChanged(sender, e);

      // Handle the change event from the viewmodel 
      if (e.PropertyName.Equals("Category")) SetCategory();
      if (e.PropertyName.Equals("InstanceId")) SetInstanceId();
      if (e.PropertyName.Equals("ContentTypeId")) SetTypeId();
      if (e.PropertyName.Equals("RenderId")) SetRenderId();
      if (e.PropertyName.Equals("GroupId")) SetGroupId();
    }
    #endregion

    #region Set widget methods

    void SetCategory()
    {
      // Each Set method copies the view model string into its box as is, with no formatting.
      m_category_tb.Text = ViewModel.Category;
    }

    void SetInstanceId()
    {
      m_instanceid_tb.Text = ViewModel.InstanceId;
    }

    void SetTypeId()
    {
      m_typeid_tb.Text = ViewModel.ContentTypeId;
    }

    void SetRenderId()
    {
      m_renderid_tb.Text = ViewModel.RenderId;
    }

    void SetGroupId()
    {
      m_groupid_tb.Text = ViewModel.GroupId;
    }
    #endregion

  }
}
