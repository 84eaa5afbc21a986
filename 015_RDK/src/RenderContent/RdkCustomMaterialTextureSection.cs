/*
 * Builds a material-editor panel section with four texture slot rows (color, transparency,
 * bump/normal and environment), each pairing a resizable label with a sub-node control. The
 * constructor creates the controls, then lays them out in a table. Once the view model is
 * activated, each control is initialized and filled, and the enabled flags from the view model
 * then switch rows on or off. Property-change events re-apply those flags one row at a time.
 * Resizing triggers a deferred pass that picks one shared label width from the panel width and the
 * platform.
 */
#pragma warning disable 0109

using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.Collections;
using Rhino.Display;
using Rhino.UI;
using Eto.Drawing;
using Eto.Forms;
using RDK.Commands;
using RDK.Controls;
using RDK.Utilities;

namespace RDK.RenderContent
{
  /// <summary>
  /// The fixed GUID identifies this section type; ViewModelId below links it to the view model
  /// class by that class's own GUID.
  /// </summary>
  [Guid("A4393B66-8400-42B0-A0AD-5979AD7D0A9B")]
  internal class RdkCustomMaterialTextureSection : CustomMaterialTextureSection
  {
    private SubNodeCtrl m_diffuse_subnode;
    private SubNodeCtrl m_transparency_subnode;
    private SubNodeCtrl m_bump_subnode;
    private SubNodeCtrl m_environment_subnode;
    private DynamicLabel m_diffuse_label;
    private DynamicLabel m_transparency_label;
    private DynamicLabel m_bump_label;
    private DynamicLabel m_environment_label;
    /// <summary>
    /// Holds the four labels in row order so the width pass can measure and size them together.
    /// </summary>
    private List<DynamicLabel> m_labels;
    /// <summary>
    /// Set once Dispose has run, so that later calls return without disposing the controls twice.
    /// </summary>
    private bool bDisposed = false;

    #region Implementation of IPanelSection

    public override LocalizeStringPair Caption => new LocalizeStringPair("Textures", Localization.LocalizeString("Textures", 359));
    /// <summary>
    /// Fixed height reported to the panel host, independent of the table built in InitializeLayout.
    /// </summary>
    public override int SectionHeight => 70;
    public override Guid ViewModelId => typeof(RdkCustomMaterialViewModel).GUID;

    #endregion

    #region Constructor

    /// <summary>
    /// The controls must exist before InitializeLayout, which places them into table rows.
    /// </summary>
    public RdkCustomMaterialTextureSection(Guid type)
    {
      InitializeComponents(type);
      InitializeLayout();

      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }

    #endregion

    #region IDisposable

    protected override void Dispose(bool disposing)
    {
      if (bDisposed)
        return;

      // Each control is disposed and its field set to null, so the null-conditional hook calls
      // below do nothing after disposal.
      if (m_diffuse_subnode != null)
      {
        m_diffuse_subnode.Dispose();
        m_diffuse_subnode = null;
      }
      if (m_transparency_subnode != null)
      {
        m_transparency_subnode.Dispose();
        m_transparency_subnode = null;
      }
      if (m_bump_subnode != null)
      {
        m_bump_subnode.Dispose();
        m_bump_subnode = null;
      }
      if (m_environment_subnode != null)
      {
        m_environment_subnode.Dispose();
        m_environment_subnode = null;
      }
      bDisposed = true;

      base.Dispose(disposing);
    }
    #endregion

    #region Initialization

    /// <summary>
    /// All four controls get the same type and this section as owner, and each gets a different
    /// slot string.
    /// </summary>
    private void InitializeComponents(Guid type)
    {
      m_diffuse_subnode = new SubNodeCtrl(string.Empty, type, this, "bitmap-texture");
      m_transparency_subnode = new SubNodeCtrl(string.Empty, type, this, "transparency-texture");
      // Only the bump control is given a range, from -100 to 100.
      m_bump_subnode = new SubNodeCtrl(string.Empty, type, this, "bump-texture") { MinValue = -100f, MaxValue = 100f };
      m_environment_subnode = new SubNodeCtrl(string.Empty, type, this, "environment-texture");

      // Copies the section's current CanVary to each control; CanVaries repeats this when the flag
      // changes later.
      m_diffuse_subnode.CanVary = CanVary;
      m_transparency_subnode.CanVary = CanVary;
      m_bump_subnode.CanVary = CanVary;
      m_environment_subnode.CanVary = CanVary;
    }

    /// <summary>
    /// Each label sits in its own one-row table, and that table fills the first cell of its row.
    /// </summary>
    private void InitializeLayout()
    {
      m_diffuse_label = new DynamicLabel();
      m_diffuse_label.NormalText = Localization.LocalizeString("Color", 360);
      m_diffuse_label.SmallText = Localization.LocalizeString("Col", 1865);
      m_diffuse_label.TinyText = Localization.LocalizeString("Col", 1866);
      m_diffuse_label.ToolTip = Localization.LocalizeString("Color", 360);
      var layoutDiffuseLabel = new TableLayout
      {
        Rows = { m_diffuse_label }
      };

      m_transparency_label = new DynamicLabel();
      m_transparency_label.NormalText = Localization.LocalizeString("Transparency", 361);
      m_transparency_label.SmallText = Localization.LocalizeString("Transp.", 1867);
      m_transparency_label.TinyText = Localization.LocalizeString("Trans.", 1868);
      m_transparency_label.ToolTip = Localization.LocalizeString("Transparency", 361);
      var layoutTransparencyLabel = new TableLayout
      {
        Rows = { m_transparency_label }
      };

      m_bump_label = new DynamicLabel();
      m_bump_label.NormalText = Localization.LocalizeString("Bump / Normal", 362);
      m_bump_label.SmallText = Localization.LocalizeString("Bump/Normal.", 1869);
      m_bump_label.TinyText = Localization.LocalizeString("Bu/No.", 1870);
      m_bump_label.ToolTip = Localization.LocalizeString("Bump / Normal", 362);
      var layoutBumpLabel = new TableLayout
      {
        Rows = { m_bump_label }
      };

      m_environment_label = new DynamicLabel();
      m_environment_label.NormalText = Localization.LocalizeString("Environment", 363);
      m_environment_label.SmallText = Localization.LocalizeString("Environ.", 1871);
      m_environment_label.TinyText = Localization.LocalizeString("Env.", 1872);
      m_environment_label.ToolTip = Localization.LocalizeString("Environment", 363);
      var layoutEnvironmentLabel = new TableLayout
      {
        Rows = { m_environment_label }
      };

      m_labels = new List<DynamicLabel>();
      m_labels.Add(m_diffuse_label);
      m_labels.Add(m_transparency_label);
      m_labels.Add(m_bump_label);
      m_labels.Add(m_environment_label);

      TableLayout layout;
      // A vertical spacing of 4 separates the four rows.
      var layout_hdr = new TableLayout { Spacing = new Size(0, 4) };
      layout_hdr.Rows.Add(new TableRow(layoutDiffuseLabel, m_diffuse_subnode));
      layout_hdr.Rows.Add(new TableRow(layoutTransparencyLabel, m_transparency_subnode));
      layout_hdr.Rows.Add(new TableRow(layoutBumpLabel, m_bump_subnode));
      layout_hdr.Rows.Add(new TableRow(layoutEnvironmentLabel, m_environment_subnode));
      // In Eto, a null row becomes a scaling empty row, which takes the spare height and keeps the
      // texture rows packed at the top.
      layout_hdr.Rows.Add(null);
      layout = layout_hdr;

      Content = layout;
    }

    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);

      // Runs SetLabelWidths later on the UI thread rather than within this size-change call.
      Application.Instance.AsyncInvoke(() => { SetLabelWidths(); });
    }

    /// <summary>
    /// Picks one width for every label, so the sub-node controls line up in a column.
    /// </summary>
    private void SetLabelWidths()
    {
      // HACK: Unable to set the AutoSize property of the Label since it doesn't have one.
      try
      {
        // Max string length
        float maxLength = 0;
        // A longer measured text replaces maxLength with its width plus 5. For example, widths of
        // 40 and then 70 give 45 and then 75.
        foreach (var l in m_labels)
        {
          var length = l.NormalText.MeasureString(l.Font).Width;
          if (length > maxLength)
            maxLength = (float)length + 5;
        }
        float len = 0;
        // On Windows, a panel under 200 wide gets 27, under 300 gets 60, and anything wider gets
        // the measured maximum. For example, a width of 250 gives 60.
        if (Rhino.Runtime.HostUtils.RunningOnWindows)
        {
          if (Width < 200)
            len = 27;
          else if (Width < 300)
            len = 60;
          else
            len = maxLength;
        }
        // On macOS the thresholds are 310 and 400 instead. For example, a width of 350 gives 60.
        // If neither platform check matches, len stays 0.
        if (Rhino.Runtime.HostUtils.RunningOnOSX)
        {
          if (Width < 310)
            len = 40;
          else if (Width < 400)
            len = 60;
          else
            len = maxLength;
        }
        foreach (var l in m_labels)
          l.Width = (int)len;
      }
      catch { }
    }

    #endregion

    void OnLoadComplete(object sender, EventArgs e)
    {

    }

    void OnUnLoad(object sender, EventArgs e)
    {
    }

    #region Overrides

    public override void RegisterControlEvents()
    {

    }

    public override void UnRegisterControlEvents()
    {
    }

    /// <summary>
    /// The base class hooks first, and then each control attaches its own listeners.
    /// </summary>
    public override void HookViewModel()
    {
      base.HookViewModel();

      m_diffuse_subnode?.HookListeners();
      m_transparency_subnode?.HookListeners();
      m_bump_subnode?.HookListeners();
      m_environment_subnode?.HookListeners();
    }

    public override void UnHookViewModel()
    {
      base.UnHookViewModel();

      m_diffuse_subnode?.UnHookListeners();
      m_transparency_subnode?.UnHookListeners();
      m_bump_subnode?.UnHookListeners();
      m_environment_subnode?.UnHookListeners();
    }

    /// <summary>
    /// The controls are initialized before the base call and DisplayData, so DisplayData finds them
    /// ready to display.
    /// </summary>
    public override void OnViewModelActivated(object sender, EventArgs e)
    {
      m_diffuse_subnode.InitializeViewModel();
      m_transparency_subnode.InitializeViewModel();
      m_bump_subnode.InitializeViewModel();
      m_environment_subnode.InitializeViewModel();

      base.OnViewModelActivated(sender, e);

      DisplayData();
    }

    /// <summary>
    /// An event names one property, so at most one of these checks matches and only that row's
    /// enabled state is refreshed.
    /// </summary>
    public override void ViewModelChanged(object sender, PropertyChangedEventArgs e)
    {
      base.ViewModelChanged(sender, e);

      if (e.PropertyName.CompareTo("DiffuseEnabled") == 0)
        SetDiffuseEnabled();
      if (e.PropertyName.CompareTo("TransparencyEnabled") == 0)
        SetTransparencyEnabled();
      if (e.PropertyName.CompareTo("ReflectivityEnabled") == 0)
        SetReflectivityEnabled();
    }

    /// <summary>
    /// Applies the section's CanVary property to all four controls.
    /// </summary>
    public override void CanVaries(bool can)
    {
      m_diffuse_subnode.CanVary = CanVary;
      m_transparency_subnode.CanVary = CanVary;
      m_bump_subnode.CanVary = CanVary;
      m_environment_subnode.CanVary = CanVary;
    }
    #endregion

    #region Display and set data

    /// <summary>
    /// Refreshes the view model first, then fills each control, then applies the enabled flags last
    /// so they act on the loaded controls.
    /// </summary>
    public override void DisplayData()
    {
      ViewModel.DisplayData();
      m_diffuse_subnode.DisplayData();
      m_transparency_subnode.DisplayData();
      m_bump_subnode.DisplayData();
      m_environment_subnode.DisplayData();

      SetDiffuseEnabled();
      SetTransparencyEnabled();
      SetReflectivityEnabled();
    }

    private void SetDiffuseEnabled()
    {
      m_diffuse_subnode.Enabled = ViewModel.DiffuseEnabled;
      m_diffuse_label.Enabled = ViewModel.DiffuseEnabled;
    }

    private void SetTransparencyEnabled()
    {
      m_transparency_subnode.Enabled = ViewModel.TransparencyEnabled;
      m_transparency_label.Enabled = ViewModel.TransparencyEnabled;
    }

    /// <summary>
    /// The bump row's control and label follow the view model's ReflectivityEnabled flag.
    /// </summary>
    private void SetReflectivityEnabled()
    {
      m_bump_subnode.Enabled = ViewModel.ReflectivityEnabled;
      m_bump_label.Enabled = ViewModel.ReflectivityEnabled;
    }
    #endregion
  }
}
