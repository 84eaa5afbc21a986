/*
 * Edits four display attribute material flags through checkboxes: flat shading, using the object's
 * display color, and retaining the object's transparency and reflectivity. Each checkbox change
 * writes its Checked value into the matching nullable bool on the view model. DisplayData and view
 * model activation copy those values back into the boxes. HolderVisible binds the view model and
 * control events while the section is shown and releases both while it is hidden. The reported
 * height is scaled by the window's logical pixel size on Windows.
 */
using System;

using System.Runtime.InteropServices;

using Eto.Forms;
using Eto.Drawing;
using System.ComponentModel;
using Rhino.UI;

namespace RDK.RenderContent
{
  [Guid("E62AF07D-4394-4C07-8CDA-6193E7D02CC0")]
  class RdkDisplayAttributeMaterialSection : DisplayAttributeMaterialSection
  {
    #region Fields

    TableLayout m_table;
    CheckBox m_override_color_cb;
    CheckBox m_override_transparency_cb;
    CheckBox m_override_reflectivity_cb;
    CheckBox m_flat_shaded_cb;

    #endregion

    #region Override properties

    /// <summary>
    /// Pairs the untranslated caption with its localized lookup.
    /// </summary>
    public override LocalizeStringPair Caption { get { return new LocalizeStringPair("Display Attribute Material", Localization.LocalizeString("Display Attribute Material", 1769)); } }

    public override int SectionHeight
    {
      get
      {
        if (Rhino.Runtime.HostUtils.RunningOnWindows)
        {
          // Without a parent window the scale falls back to 1.0. Example: table height 100 with
          // padding 8 gives 116, and at scale 1.5 that becomes 174 after truncation by the int
          // cast.
          float dpi_scale = (ParentWindow != null ? ParentWindow.LogicalPixelSize : 1.0f);
          return (int)(((m_table.Height + 2 * m_table_padding_int_value) * dpi_scale));
        }
        // On other platforms the height is returned unscaled.
        return m_table.Height + 2 * m_table_padding_int_value;
      }
    }

    public override System.Guid ViewModelId { get { return typeof(RdkDisplayAttributeMaterialViewModel).GUID; } }

    #endregion

    #region Constructor, Destructor

    public RdkDisplayAttributeMaterialSection()
    {
      InitializeComponents();
      InitializeLayout();

      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;

      RegisterControlEvents();
    }

    public override void HolderVisible(bool visible)
    {
      // The base class is updated before hooking or unhooking. Showing hooks the view model and
      // then the control events; hiding releases them in the same order.
      base.HolderVisible(visible);

      if (visible)
      {
        HookViewModel();
        // This is a no-op when the constructor's registration is still active, because
        // RegisterControlEvents checks m_control_hook.
        RegisterControlEvents();
      }
      else
      {
        UnHookViewModel();
        UnRegisterControlEvents();
      }
    }

    #endregion

    #region Methods

    void InitializeComponents()
    {
      m_override_color_cb = new CheckBox { ThreeState = false, Text = Localization.LocalizeString("Use object's display color",1770) };
      m_override_transparency_cb = new CheckBox { ThreeState = false, Text = Localization.LocalizeString("Retain object's transparency",1771) };
      m_override_reflectivity_cb = new CheckBox { ThreeState = false, Text = Localization.LocalizeString("Retain object's reflectivity",1772) };
      m_flat_shaded_cb = new CheckBox { ThreeState = false, Text = Localization.LocalizeString("Flat shading", 1773) };
    }

    void InitializeLayout()
    {
      // The table is kept in a field because SectionHeight reads its laid-out height.
      m_table = new TableLayout
      {
        Padding = m_table_padding,
        Spacing = new Size(5, 5),
        Rows =
        {
          new TableRow(m_flat_shaded_cb),
          new TableRow(m_override_color_cb),
          new TableRow(m_override_transparency_cb),
          new TableRow(m_override_reflectivity_cb),
          null
        }
      };

      Content = m_table;
    }

    void OnLoadComplete(object sender, EventArgs e)
    {

    }

    void OnUnLoad(object sender, EventArgs e)
    {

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

    #endregion

    #region Control events

    public override void RegisterControlEvents()
    {
      // The flag keeps each CheckedChanged handler from being attached twice.
      if (!m_control_hook)
      {
        m_override_color_cb.CheckedChanged += OnOverrideColor;
        m_override_transparency_cb.CheckedChanged += OnOverrideTransparency;
        m_override_reflectivity_cb.CheckedChanged += OnOverrideReflectivity;
        m_flat_shaded_cb.CheckedChanged += OnFlatShaded;

        m_control_hook = true;
      }
    }

    public override void UnRegisterControlEvents()
    {
      if (m_control_hook)
      {
        m_override_color_cb.CheckedChanged -= OnOverrideColor;
        m_override_transparency_cb.CheckedChanged -= OnOverrideTransparency;
        m_override_reflectivity_cb.CheckedChanged -= OnOverrideReflectivity;
        m_flat_shaded_cb.CheckedChanged -= OnFlatShaded;

        m_control_hook = false;
      }
    }

    #endregion


    #region Event handlers

    void OnOverrideColor(Object sender, EventArgs e)
    {
      // Checked is a nullable bool in Eto and is passed through unchanged. The view model's setter
      // reacts only when the value differs from what it holds.
      ViewModel.OverrideColor = m_override_color_cb.Checked;
    }

    void OnOverrideTransparency(Object sender, EventArgs e)
    {
      ViewModel.OverrideTransparency = m_override_transparency_cb.Checked;
    }

    void OnOverrideReflectivity(Object sender, EventArgs e)
    {
      ViewModel.OverrideReflectivity = m_override_reflectivity_cb.Checked;
    }

    void OnFlatShaded(Object sender, EventArgs e)
    {
      ViewModel.FlatShaded = m_flat_shaded_cb.Checked;
    }

    public override void CanVaries(bool can)
    {
    }

    #endregion

    #region Methods

    public override void DisplayData()
    {
      // The view model reloads its values before the four boxes read them.
      ViewModel.DisplayData();
      SetOverrideColor();
      SetOverrideTransparency();
      SetOverrideReflectivity();
      SetFlatShaded();
    }
    //- next are the events on the model published through the viewmodel
    public override void OnViewModelActivated(Object sender, EventArgs e)
    {
      base.OnViewModelActivated(sender, e);
      // Activation reloads all four checkboxes from the view model.
      DisplayData();
      return;
    }

    public override void ViewModelChanged(object sender, PropertyChangedEventArgs e)
    {
      base.ViewModelChanged(sender, e);

      // Handle the change event from the viewmodel 
      if (e.PropertyName.Equals("RemapTextureToTileSize"))
      {
        SetOverrideColor();
        SetOverrideTransparency();
        SetOverrideReflectivity();
        SetFlatShaded();
      }      
    }

    #endregion

    #region Set widget data

    private void SetOverrideColor()
    {
      // If setting Checked raises CheckedChanged, the handler writes back the same value, which
      // the view model setter ignores because nothing changed.
      m_override_color_cb.Checked=ViewModel.OverrideColor;
    }

    private void SetOverrideTransparency()
    {
      m_override_transparency_cb.Checked = ViewModel.OverrideTransparency;
    }

    private void SetOverrideReflectivity()
    {
      m_override_reflectivity_cb.Checked = ViewModel.OverrideReflectivity;
    }

    private void SetFlatShaded()
    {
      // Null from the view model is handed to Checked as is.
      m_flat_shaded_cb.Checked = ViewModel.FlatShaded;
    }
    #endregion

  }
}
