using Eto.Drawing;
using Eto.Forms;
using RDK.Controls;
using Rhino.UI;
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace RDK.RenderContent
{
  /// <summary>
  /// The Guid attribute gives this section a fixed type identity, in the same way the view model's
  /// GUID is read through typeof(...).GUID for ViewModelId.
  /// </summary>
  [Guid("5ECB93FF-685F-4AEF-9A18-52BA8DDACBF8")]
  class RdkSingleColorTextureSection : SingleColorTextureSection
  {
    #region controls
    private RDK.Controls.ColorButton m_color1_picker = null;
    private Rhino.UI.Controls.Divider m_line1 = null;
    private Label m_color_one_lb;
    private SubNodeCtrl m_color_one_subnode;
    private CheckBox m_use_object_color_cb;
    private CheckBox m_super_sample_cb;
    #endregion

    #region Layout and controls properties

    public override LocalizeStringPair Caption => new LocalizeStringPair("Single Color Texture", Localization.LocalizeString("Single Color Texture", 561));

    /// <summary>
    /// Actual height of the section.
    /// </summary>
    public override int SectionHeight
    {
      // The height is fixed at 70 rather than measured from Content, so adding rows to the layout
      // will not grow the section unless this value changes too.
      get { return 70; }
    }

    /// <summary>
    ///     Gets the guid for the RdkSingleColorTextureViewModel Id - required
    /// </summary>
    public override Guid ViewModelId
    {
      // This must match the Guid attribute on RdkSingleColorTextureViewModel, because it is read
      // straight from that type.
      get { return typeof(RdkSingleColorTextureViewModel).GUID; }
    }

    #endregion

    public RdkSingleColorTextureSection()
    {
      InitializeComponents();
      InitializeLayout();

      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }

    private bool bDisposed = false;

    protected override void Dispose(bool disposing)
    {
      // The flag makes Dispose idempotent, so a second call does not dispose the subnode or picker
      // twice.
      if (bDisposed)
        return;

      bDisposed = true;
      base.Dispose(disposing);

      // The subnode and picker are disposed and then nulled, which is why HookViewModel and
      // UnHookViewModel use ?. on them.
      if (m_color_one_subnode != null)
      {
        m_color_one_subnode.Dispose();
        m_color_one_subnode = null;
      }
      if (m_color1_picker != null)
      {
        m_color1_picker.Dispose();
        m_color1_picker = null;
      }
    }

    private void InitializeComponents()
    {
      // ThreeState follows CanVary so that the box can show an indeterminate state when the
      // selected textures disagree.
      m_use_object_color_cb = new CheckBox {ThreeState = CanVary, Text = Localization.LocalizeString("Use object color", 562)};
      m_super_sample_cb = new CheckBox {ThreeState = CanVary, Text = Localization.LocalizeString("Super sample", 563)};
      m_color_one_subnode = new SubNodeCtrl(string.Empty, Guid.Empty, this, "color-one", true, false, true, true, false);
      m_line1 = new Rhino.UI.Controls.Divider {ForceHorizontalLine = true, Size = new Size(20, 20)};
      m_color_one_lb = new Label {Text = Localization.LocalizeString("Color 1", 564), TextAlignment = TextAlignment.Left, VerticalAlignment = VerticalAlignment.Center};
      m_color1_picker = new RDK.Controls.ColorButton {AllowDrop = true};
      // Alpha is enabled on the color picker, so the color it edits can carry transparency.
      m_color1_picker.SetUseAlpha(true);
    }

    private void InitializeLayout()
    {
      var part1 = new TableLayout {Spacing = new Size(10, 10), Rows = {new TableRow(new TableCell(m_super_sample_cb, false)), new TableRow(new TableCell(m_use_object_color_cb, false)), null}};
      var part2 = new TableLayout
                  {
                    Spacing = new Size(10, 2), Rows =
                                               {
                                                 new TableRow(m_color_one_lb, new TableCell(m_line1, true), new TableCell(m_color1_picker, false)),
                                                 null
                                               }
                  };

      var table = new TableLayout
                  {
                    Padding = m_table_padding, Spacing = new Size(6, 6), Rows = {new TableRow(part2), new TableRow(m_color_one_subnode), new TableRow(part1), null}
                  };
      Content = table;
    }

    private void OnLoadComplete(object sender, EventArgs e)
    {
      RegisterControlEvents();
    }

    private void OnUnLoad(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
    }

    #region Control Events

    /// <summary>
    ///     Register the control events
    /// </summary>
    public override void RegisterControlEvents()
    {
      // The m_control_hook guard stops handlers from being attached twice. This matters because
      // the Set helpers call Register again after every programmatic update.
      if (!m_control_hook)
      {
        m_use_object_color_cb.CheckedChanged += OnUseObjectColorChanged;
        m_super_sample_cb.CheckedChanged += OnSuperSampleChanged;
        m_control_hook = true;
      }
    }

    /// <summary>
    ///     UnRegister the control events
    /// </summary>
    public override void UnRegisterControlEvents()
    {
      if (m_control_hook)
      {
        m_use_object_color_cb.CheckedChanged -= OnUseObjectColorChanged;
        m_super_sample_cb.CheckedChanged -= OnSuperSampleChanged;
        m_control_hook = false;
      }
    }

    private void OnUseObjectColorChanged(object sender, EventArgs e)
    {
      // Checked is a bool?, so with ThreeState set, the indeterminate state reaches the view model
      // as null. The view model then writes nothing.
      ViewModel.UseObjectColor = m_use_object_color_cb.Checked;
      EnableDisableControls();
    }

    private void OnSuperSampleChanged(object sender, EventArgs e)
    {
      ViewModel.SuperSample = m_super_sample_cb.Checked;
    }

    #endregion

    #region Overrides of CollapsibleSectionBase

    public override void CanVaries(bool can)
    {
      // The parameter is ignored and CanVary is read instead, so callers must set CanVary before
      // calling this.
      m_use_object_color_cb.ThreeState = CanVary;
      m_super_sample_cb.ThreeState = CanVary;
    }

    /// <summary>
    ///     Display the Data. This will call as the view model to update it's data and depending
    ///     on the view model - update the data source (RenderContent).
    /// </summary>
    public override void DisplayData()
    {
      // The view model reloads first, so the setters that follow read fresh values.
      ViewModel.DisplayData();
      m_color1_picker.DisplayData();
      SetUseObjectColor();
      SetSuperSample();
      m_color_one_subnode.DisplayData();
    }

    /// <summary>
    ///     Use this function to hook all DataSources (view model), dialogs and forms, this
    ///     method will be called before any display occurs of the section so that all
    ///     data and forms are in valid state for use.
    /// </summary>
    public override void HookViewModel()
    {
      base.HookViewModel();
      m_color1_picker?.HookListeners();
      m_color_one_subnode?.HookListeners();
    }

    public override void UnHookViewModel()
    {
      base.UnHookViewModel();
      m_color1_picker?.UnHookListeners();
      m_color_one_subnode?.UnHookListeners();
    }

    #endregion

    #region Overrides of WindowsFormsSectionBase

    /// <summary>
    ///     OnViewModelActivated is called when the RdkWindows gets new data. This is called a few
    ///     times depending on whats happening in the UI. Need to reset the data window to display
    ///     the corret data.
    ///     Use this function to fire off a DisplayData() function call. Do not call freq as
    ///     this will slow down the rendering of the data window. Only call when a new view model
    ///     is presented to the section.
    /// </summary>
    public override void OnViewModelActivated(object sender, EventArgs e)
    {
      // The controller must be set and the subnode initialised before DisplayData runs, because
      // both read from the view model that has just been activated.
      m_color1_picker.SetController(this, "", "color-one", false);
      m_color_one_subnode.InitializeViewModel();

      base.OnViewModelActivated(sender, e);
      DisplayData();
      m_color1_picker.Invalidate();
    }

    /// <summary>
    ///     Use this function to monitor property changes in the view models and update the
    ///     section. Example can be SectionVisible, Lock. This function is not called as
    ///     often as DisplayData() so you can use this to catch data changes that you
    ///     cannot catch in DisplayData()
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public override void ViewModelChanged(object sender, PropertyChangedEventArgs e)
    {
      base.ViewModelChanged(sender, e);

      if (e.PropertyName.Equals("UseObjectColor"))
        SetUseObjectColor();

      if (e.PropertyName.Equals("SuperSample"))
        SetSuperSample();
    }

    #endregion

    /// <summary>
    ///     Basic EnableDisableControl() implementation. Most controls should follow this
    ///     enable/disable scheme.
    ///     The exception is when you have a set of controls that depend on the controls above it.
    ///     In that case you want to 'and' the results. See the Rdk Standard Sections for examples of this
    /// </summary>
    public override void EnableDisableControls()
    {
      // While the box is indeterminate (null), the enabled state of the color controls is left as
      // it was.
      if (m_use_object_color_cb.Checked != null)
      {
        if (m_use_object_color_cb.Checked.Value)
        {
          m_color1_picker.Enabled = false;
          m_line1.Enabled = false;
          m_color_one_lb.Enabled = false;
          m_color_one_subnode.Enabled = false;
        }
        else
        {
          m_color1_picker.Enabled = true;
          m_line1.Enabled = true;
          m_color_one_lb.Enabled = true;
          m_color_one_subnode.Enabled = true;
        }
      }
    }

    #region Helper functions

    private void SetUseObjectColor()
    {
      // Events are detached while Checked is assigned from the view model. Without this, the
      // assignment would fire OnUseObjectColorChanged and write the same value back as a new
      // undoable change.
      UnRegisterControlEvents();
      m_use_object_color_cb.Checked = ViewModel.UseObjectColor;
      RegisterControlEvents();
      EnableDisableControls();
    }

    private void SetSuperSample()
    {
      UnRegisterControlEvents();
      m_super_sample_cb.Checked = ViewModel.SuperSample;
      RegisterControlEvents();
    }

    #endregion
  }
}
