/*
 * Builds and runs an Eto panel of ten collapsible parameter groups for a physically based
 * material. Each row pairs a label with a numeric box, colour button or check box, and usually
 * adds a sub-node control for child content. The layout is built once, when the view model
 * activates. After that, ViewModelChanged routes named notifications to methods that show or hide
 * groups, write default values and copy view-model values into the controls. Control handlers are
 * attached only to visible groups and are tracked by m_control_hook, so most updates detach them,
 * change visibility or values, then attach them again. Edits made in the controls flow back
 * through WriteParam, and removing a group resets its parameters to their defaults.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Rhino.Render;
using Rhino.Runtime;
using Eto.Forms;
using Rhino.UI;
using Rhino.UI.Controls;
using RDK.Controls;
using Eto.Drawing;
using RDK.Utilities;
using RDK.Panels.Snapshots;
using static RDK.RenderContent.RdkPBRMaterialSection;

namespace RDK.RenderContent
{
    /// <summary>
    /// The Guid attribute fixes the value that typeof(...).GUID reports for this section type, so
    /// its identity does not depend on the class name.
    /// </summary>
    [System.Runtime.InteropServices.Guid("59C4A8D3-34F2-4275-95EE-109FB518810E")]
  class RdkPBRMaterialAdvancedSectionEx : PBRMaterialAdvancedBaseSection
  {
    #region Members
    /// <summary>
    /// Set once Dispose has run, so later Dispose calls return at once and no child control is
    /// disposed twice.
    /// </summary>
    private bool bDisposed;
    /// <summary>
    /// Maps each UIParamGroup key to its group box. InitializeLayout fills it in a fixed order, and
    /// the show, hide, hook and display methods read it, mostly skipping groups that are not
    /// Visible.
    /// </summary>
    private Dictionary<string, CustomGroupBoxEx> m_groupboxes = new Dictionary<string, CustomGroupBoxEx>();
    #endregion

    #region Properties
    //----------
    public override LocalizeStringPair Caption
    {
      // Returns the English caption together with its localized form (string id 1553), so the host
      // can use either.
      get { return new LocalizeStringPair("Detailed settings", Localization.LocalizeString("Detailed settings", 1553)); }
    }

    /// <summary>
    /// Height the host gives the section: the table height plus padding above and below.
    /// </summary>
    public override int SectionHeight
    {
      get
      {
        // On Windows the result is multiplied by the parent window's logical pixel size; elsewhere
        // the logical height is returned unscaled.
        if (HostUtils.RunningOnWindows)
        {
          // With no parent window yet, the scale falls back to 1. Example: table height 300,
          // padding value 4 and scale 1.5 give (300 + 8) * 1.5 = 462.
          float scale = (ParentWindow != null) ? ParentWindow.LogicalPixelSize : 1f;
          return (int)((m_table.Height + 2 * Section.m_table_padding_int_value) * scale);
        }
        else
          return m_table.Height + 2 * Section.m_table_padding_int_value;
      }
    }

    /// <summary>
    /// Ties this section to the view model type through that type's GUID.
    /// </summary>
    public override System.Guid ViewModelId => typeof(RdkPBRMaterialViewModel).GUID;

    /// <summary>
    /// The section reports itself hidden when no group box is visible, including when m_groupboxes
    /// is still empty before the layout is built. Once any group is visible, the base class
    /// decides.
    /// </summary>
    public override bool Hidden
    {
      get
      {
        foreach (var element in m_groupboxes)
          if (element.Value.Visible) return base.Hidden;
        return true;
      }
    }
    #endregion

    /// <summary>
    /// Only platform sizing is set here. The group boxes are built later in OnViewModelActivated,
    /// once a view model exists.
    /// </summary>
    public RdkPBRMaterialAdvancedSectionEx()
    {
      InitializeComponents();
      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }

    /// <summary>
    /// Guarded by bDisposed, so repeated calls do nothing.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (bDisposed) return;
      // Content is detached before the base disposal; then the child controls held in each group
      // box's dictionaries are released.
      Content = null;
      base.Dispose(disposing);
      bDisposed = true;

      if (m_groupboxes != null)
      {
        foreach (KeyValuePair<string, CustomGroupBoxEx> el in m_groupboxes)
        {
          // Sub-node controls and colour buttons of every group, visible or not, are disposed and
          // their dictionaries cleared.
          foreach (KeyValuePair<string, SubNodeCtrl> sub in el.Value.SubNodeControls)
          {
            sub.Value.Dispose();
          }
          el.Value.SubNodeControls.Clear();

          foreach (KeyValuePair<string, ColorButton> col in el.Value.ColorButtons)
          {
            col.Value.Dispose();
          }
          el.Value.ColorButtons.Clear();
        }
      }
    }

    /// <summary>
    /// Handlers and view-model hooks follow the holder's visibility. They are attached when it is
    /// shown and detached when it is hidden, so a hidden section does not react to control or
    /// view-model changes.
    /// </summary>
    public override void HolderVisible(bool visible)
    {
      base.HolderVisible(visible);
      if (visible)
      {
        HookViewModel();
        RegisterControlEvents();
      }
      else
      {
        UnHookViewModel();
        UnRegisterControlEvents();
      }
    }

    /// <summary>
    /// Label widths depend on Width, so they are recomputed on every resize. AsyncInvoke queues the
    /// work on the UI thread to run after this handler returns.
    /// </summary>
    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);
      Application.Instance.AsyncInvoke(() => { SetLabelWidths(); });
    }

    #region Initialize Components & Layout methods

    /// <summary>
    /// On macOS the shared width for colour buttons and numeric boxes becomes 62. SetLabelWidths
    /// adds the same width to "extra-scaled-title" labels.
    /// </summary>
    private void InitializeComponents()
    {
      if (HostUtils.RunningOnOSX) ColorNumericSpaceWidth = 62;
    }

    /// <summary>
    /// Builds the whole section: ten group boxes, each wrapped in its own table, stacked in
    /// m_table, and finally hooks control events. Dictionary.Add throws on an existing key, so this
    /// can run only once per instance. AddParamControl adds nothing while ViewModel is null, so the
    /// view model must be present before this runs.
    /// </summary>
    private void InitializeLayout()
    {
      // No padding on the outer table; SectionHeight accounts for padding itself.
      m_table_padding = 0;
      TableLayout mainTableLayout = new TableLayout()
      {
        Padding = m_table_padding
      };
      m_table = new TableLayout();

      // Set Width
      SetLabelWidths();

      #region Basic Metal Rough
      // Each group box carries its UIParamGroup key. OnButtonClick reads that key back as Param to
      // know which group to remove.
      CustomGroupBoxEx basicMetalRough = new CustomGroupBoxEx(UIParamGroup.BasicMetalRough);
      basicMetalRough.Text = GetLocalizedGroupParamName(UIParamGroup.BasicMetalRough);

      // The group sits in its own table, whose trailing null row absorbs spare height and keeps
      // the box at its natural size. That table is also stored as the group's TitleLayout.
      TableLayout table_1_layout = new TableLayout();
      table_1_layout.Rows.Add(
        new TableRow(
          new TableCell(basicMetalRough, true)
        )
      );
      table_1_layout.Rows.Add(null);

      m_table.Rows.Add(new TableRow(table_1_layout));
      basicMetalRough.TitleLayout = table_1_layout;

      // One row per parameter. AddParamControl fills each row with the label and editors, and the
      // rows are stacked in the order below, which puts the alpha transparency check box second.
      TableRow basecolorRow = new TableRow();
      TableRow metallicRow = new TableRow();
      TableRow roughnessRow = new TableRow();
      TableRow alphaRow = new TableRow();

      AddParamControl(ParameterNames.PhysicallyBased.BaseColor, basecolorRow, basicMetalRough);
      AddParamControl(RdkPBRMaterialViewModel.AlphTransparencyParamName, alphaRow, basicMetalRough);

      AddParamControl(ParameterNames.PhysicallyBased.Metallic, metallicRow, basicMetalRough);
      AddParamControl(ParameterNames.PhysicallyBased.Roughness, roughnessRow, basicMetalRough);

      // The inner table, ending in a null spacer row, becomes the content of the group box's
      // content area.
      TableLayout tl_1 = new TableLayout();
      tl_1.Rows.Add(basecolorRow);
      tl_1.Rows.Add(alphaRow);
      tl_1.Rows.Add(metallicRow);
      tl_1.Rows.Add(roughnessRow);
      tl_1.Rows.Add(null);
      basicMetalRough.Content.Content = tl_1;
      // The group is registered under its key; ShowHideGroups, ShowParamGroup and HideUIGroup look
      // it up by that key.
      m_groupboxes.Add(UIParamGroup.BasicMetalRough, basicMetalRough);
      #endregion

      #region Subsurface
      // Same pattern as the basic group: wrapper table, per-parameter rows, inner table, then
      // registration.
      CustomGroupBoxEx subsurface = new CustomGroupBoxEx(UIParamGroup.Subsurface);
      subsurface.Text = GetLocalizedGroupParamName(UIParamGroup.Subsurface);

      TableLayout table_2_layout = new TableLayout();
      table_2_layout.Rows.Add(
        new TableRow(
          new TableCell(subsurface, true)
        )
      );
      table_2_layout.Rows.Add(null);

      m_table.Rows.Add(new TableRow(table_2_layout));
      subsurface.TitleLayout = table_2_layout;

      TableRow subsurfaceRow = new TableRow();
      TableRow scatteringColorRow = new TableRow();
      TableRow radiusRow = new TableRow();

      // Subsurface amount, scattering colour and scattering radius. The radius row gets the
      // wide-range numeric box and the scaled sub-node settings from AddParamControl.
      AddParamControl(ParameterNames.PhysicallyBased.Subsurface, subsurfaceRow, subsurface);
      AddParamControl(ParameterNames.PhysicallyBased.SubsurfaceScatteringColor, scatteringColorRow, subsurface);
      AddParamControl(ParameterNames.PhysicallyBased.SubsurfaceScatteringRadius, radiusRow, subsurface);

      TableLayout tl_2 = new TableLayout();
      tl_2.Rows.Add(subsurfaceRow);
      tl_2.Rows.Add(scatteringColorRow);
      tl_2.Rows.Add(radiusRow);
      tl_2.Rows.Add(null);
      subsurface.Content.Content = tl_2;
      m_groupboxes.Add(UIParamGroup.Subsurface, subsurface);
      #endregion

      #region Specularity
      CustomGroupBoxEx specularity = new CustomGroupBoxEx(UIParamGroup.Specularity);
      specularity.Text = GetLocalizedGroupParamName(UIParamGroup.Specularity);

      TableLayout table_3_layout = new TableLayout();
      table_3_layout.Rows.Add(
        new TableRow(
          new TableCell(specularity, true)
        )
      );
      table_3_layout.Rows.Add(null);

      m_table.Rows.Add(new TableRow(table_3_layout));
      specularity.TitleLayout = table_3_layout;

      TableRow specularRow = new TableRow();
      TableRow tintRow = new TableRow();

      // Specular and specular tint get numeric boxes with ranges 0–3 and 0–2.
      AddParamControl(ParameterNames.PhysicallyBased.Specular, specularRow, specularity);
      AddParamControl(ParameterNames.PhysicallyBased.SpecularTint, tintRow, specularity);

      TableLayout tl_3 = new TableLayout();
      tl_3.Rows.Add(specularRow);
      tl_3.Rows.Add(tintRow);
      tl_3.Rows.Add(null);
      specularity.Content.Content = tl_3;
      m_groupboxes.Add(UIParamGroup.Specularity, specularity);
      #endregion

      #region Anisotropy
      CustomGroupBoxEx anisotropy = new CustomGroupBoxEx(UIParamGroup.Anisotropy);
      anisotropy.Text = GetLocalizedGroupParamName(UIParamGroup.Anisotropy);

      TableLayout table_4_layout = new TableLayout();
      table_4_layout.Rows.Add(
        new TableRow(
          new TableCell(anisotropy, true)
        )
      );
      table_4_layout.Rows.Add(null);

      m_table.Rows.Add(new TableRow(table_4_layout));
      anisotropy.TitleLayout = table_4_layout;

      TableRow anisotropicRow = new TableRow();
      TableRow rotationRow = new TableRow();

      // Anisotropy amount runs 0–2 and rotation 0–1.
      AddParamControl(ParameterNames.PhysicallyBased.Anisotropic, anisotropicRow, anisotropy);
      AddParamControl(ParameterNames.PhysicallyBased.AnisotropicRotation, rotationRow, anisotropy);

      TableLayout tl_4 = new TableLayout();
      tl_4.Rows.Add(anisotropicRow);
      tl_4.Rows.Add(rotationRow);
      tl_4.Rows.Add(null);
      anisotropy.Content.Content = tl_4;
      m_groupboxes.Add(UIParamGroup.Anisotropy, anisotropy);
      #endregion

      #region Sheen
      CustomGroupBoxEx sheen = new CustomGroupBoxEx(UIParamGroup.Sheen);
      sheen.Text = GetLocalizedGroupParamName(UIParamGroup.Sheen);

      TableLayout table_5_layout = new TableLayout();
      table_5_layout.Rows.Add(
        new TableRow(
          new TableCell(sheen, true)
        )
      );
      table_5_layout.Rows.Add(null);

      m_table.Rows.Add(new TableRow(table_5_layout));
      sheen.TitleLayout = table_5_layout;

      TableRow sheenRow = new TableRow();
      TableRow sheenTintRow = new TableRow();

      // Sheen runs 0–5 and sheen tint 0–2.
      AddParamControl(ParameterNames.PhysicallyBased.Sheen, sheenRow, sheen);
      AddParamControl(ParameterNames.PhysicallyBased.SheenTint, sheenTintRow, sheen);

      TableLayout tl_5 = new TableLayout();
      tl_5.Rows.Add(sheenRow);
      tl_5.Rows.Add(sheenTintRow);
      tl_5.Rows.Add(null);
      sheen.Content.Content = tl_5;
      m_groupboxes.Add(UIParamGroup.Sheen, sheen);
      #endregion

      #region Clearcoat
      CustomGroupBoxEx clearcoat = new CustomGroupBoxEx(UIParamGroup.Clearcoat);
      clearcoat.Text = GetLocalizedGroupParamName(UIParamGroup.Clearcoat);

      TableLayout table_6_layout = new TableLayout();
      table_6_layout.Rows.Add(
        new TableRow(
          new TableCell(clearcoat, true)
        )
      );
      table_6_layout.Rows.Add(null);

      m_table.Rows.Add(new TableRow(table_6_layout));
      clearcoat.TitleLayout = table_6_layout;

      TableRow clearcoatRow = new TableRow();
      TableRow bumpRow = new TableRow();
      TableRow roughRow = new TableRow();

      // Clearcoat bump gets neither a numeric box nor a colour button. Its label is therefore
      // marked "extra-scaled-title", and its sub-node gets the -100 to 100 range.
      AddParamControl(ParameterNames.PhysicallyBased.Clearcoat, clearcoatRow, clearcoat);
      AddParamControl(ParameterNames.PhysicallyBased.ClearcoatBump, bumpRow, clearcoat);
      AddParamControl(ParameterNames.PhysicallyBased.ClearcoatRoughness, roughRow, clearcoat);

      TableLayout tl_6 = new TableLayout();
      tl_6.Rows.Add(clearcoatRow);
      tl_6.Rows.Add(bumpRow);
      tl_6.Rows.Add(roughRow);
      tl_6.Rows.Add(null);
      clearcoat.Content.Content = tl_6;
      m_groupboxes.Add(UIParamGroup.Clearcoat, clearcoat);
      #endregion

      #region Opacity
      CustomGroupBoxEx opacity = new CustomGroupBoxEx(UIParamGroup.Opacity);
      opacity.Text = GetLocalizedGroupParamName(UIParamGroup.Opacity);

      TableLayout table_7_layout = new TableLayout();
      table_7_layout.Rows.Add(
        new TableRow(
          new TableCell(opacity, true)
        )
      );
      table_7_layout.Rows.Add(null);

      m_table.Rows.Add(new TableRow(table_7_layout));
      opacity.TitleLayout = table_7_layout;

      TableRow opacityRow = new TableRow();
      TableRow iorRow = new TableRow();
      TableRow roughnessOpRow = new TableRow();
      TableRow alphaOpRow = new TableRow();

      // The opacity group also holds Alpha, a 0–1 numeric box, separate from the alpha
      // transparency check box in the basic group.
      AddParamControl(ParameterNames.PhysicallyBased.Opacity, opacityRow, opacity);
      // The IOR row gets the range 1–5 and an extra IOR button.
      AddParamControl(ParameterNames.PhysicallyBased.OpacityIor, iorRow, opacity);
      AddParamControl(ParameterNames.PhysicallyBased.OpacityRoughness, roughnessOpRow, opacity);
      AddParamControl(ParameterNames.PhysicallyBased.Alpha, alphaOpRow, opacity);

      TableLayout tl_7 = new TableLayout();
      tl_7.Rows.Add(opacityRow);
      tl_7.Rows.Add(iorRow);
      tl_7.Rows.Add(roughnessOpRow);
      tl_7.Rows.Add(alphaOpRow);
      tl_7.Rows.Add(null);
      opacity.Content.Content = tl_7;
      m_groupboxes.Add(UIParamGroup.Opacity, opacity);
      #endregion

      #region Emissive
      CustomGroupBoxEx emissive = new CustomGroupBoxEx(UIParamGroup.Emission);
      emissive.Text = GetLocalizedGroupParamName(UIParamGroup.Emission);

      TableLayout table_8_layout = new TableLayout();
      table_8_layout.Rows.Add(
        new TableRow(
          new TableCell(emissive, true)
        )
      );
      table_8_layout.Rows.Add(null);

      m_table.Rows.Add(new TableRow(table_8_layout));
      emissive.TitleLayout = table_8_layout;

      TableRow emissionRow = new TableRow();
      TableRow multiplierRow = new TableRow();

      // Emission gets a colour button and a sub-node; the multiplier row has only a numeric box
      // and an empty cell.
      AddParamControl(ParameterNames.PhysicallyBased.Emission, emissionRow, emissive);
      AddParamControl(RdkPBRMaterialViewModel.EmissionMultiplierParamName, multiplierRow, emissive);

      TableLayout tl_8 = new TableLayout();
      tl_8.Rows.Add(emissionRow);
      tl_8.Rows.Add(multiplierRow);
      tl_8.Rows.Add(null);
      emissive.Content.Content = tl_8;
      m_groupboxes.Add(UIParamGroup.Emission, emissive);
      #endregion

      #region Bump & Displacement
      CustomGroupBoxEx bumpDisplacement = new CustomGroupBoxEx(UIParamGroup.BumpDisplacement);
      bumpDisplacement.Text = GetLocalizedGroupParamName(UIParamGroup.BumpDisplacement);

      TableLayout table_9_layout = new TableLayout();
      table_9_layout.Rows.Add(
        new TableRow(
          new TableCell(bumpDisplacement, true)
        )
      );
      table_9_layout.Rows.Add(null);

      m_table.Rows.Add(new TableRow(table_9_layout));
      bumpDisplacement.TitleLayout = table_9_layout;

      TableRow bumpRow2 = new TableRow();
      TableRow displaceRow = new TableRow();

      // Bump and displacement rows have no colour or numeric cell, only the label and the
      // sub-node.
      AddParamControl(ParameterNames.PhysicallyBased.Bump, bumpRow2, bumpDisplacement);
      AddParamControl(ParameterNames.PhysicallyBased.Displacement, displaceRow, bumpDisplacement);

      TableLayout tl_9 = new TableLayout();
      tl_9.Rows.Add(bumpRow2);
      tl_9.Rows.Add(displaceRow);
      tl_9.Rows.Add(null);
      bumpDisplacement.Content.Content = tl_9;
      m_groupboxes.Add(UIParamGroup.BumpDisplacement, bumpDisplacement);
      #endregion

      #region Ambient Occlusion
      CustomGroupBoxEx ambientOcclusion = new CustomGroupBoxEx(UIParamGroup.AmbientOcclusion);
      ambientOcclusion.Text = GetLocalizedGroupParamName(UIParamGroup.AmbientOcclusion);

      TableLayout table_10_layout = new TableLayout();
      table_10_layout.Rows.Add(
        new TableRow(
          new TableCell(ambientOcclusion, true)
        )
      );
      table_10_layout.Rows.Add(null);

      m_table.Rows.Add(new TableRow(table_10_layout));
      ambientOcclusion.TitleLayout = table_10_layout;

      TableRow occlusionRow = new TableRow();

      // Ambient occlusion is the only group with a single row.
      AddParamControl(ParameterNames.PhysicallyBased.AmbientOcclusion, occlusionRow, ambientOcclusion);

      TableLayout tl_10 = new TableLayout();
      tl_10.Rows.Add(occlusionRow);
      tl_10.Rows.Add(null);
      ambientOcclusion.Content.Content = tl_10;
      m_groupboxes.Add(UIParamGroup.AmbientOcclusion, ambientOcclusion);

      #endregion

      // m_table stacks all ten group tables, and the trailing null row keeps them at the top.
      mainTableLayout.Rows.Add(m_table);
      mainTableLayout.Rows.Add(null);
      Content = mainTableLayout;
      // Attaches handlers for the groups visible at this point and sets m_control_hook.
      ControlsHook();
    }

    /// <summary>
    /// Computes one label width for the current section width and applies it to the title labels of
    /// visible groups, so editor columns line up across groups. On the first build the dictionary
    /// is still empty and nothing changes; resizes apply the widths later.
    /// </summary>
    private void SetLabelWidths()
    {
      try
      {
        // maxw becomes the measured width plus 5 whenever a label is wider than the current maxw.
        // Example: widths 80, 83, 90 give 85, then 83 is not above 85, then 90 gives 95.
        float maxw = 0;

        foreach (KeyValuePair<string, CustomGroupBoxEx> el in m_groupboxes)
        {
          if (el.Value.Visible)
          {
            foreach (KeyValuePair<string, DynamicLabel> tit in el.Value.TitleLabels)
            {
              float w = RdkUtilities.MeasureString(tit.Value.NormalText, tit.Value.Font).Width;
              if (w > maxw)
                maxw = w + 5;
            }
          }
        }

        // Narrow sections use fixed compact widths; only wide ones use the measured maximum. On
        // Windows a width of 250 gives 27, 300 gives 60 and 400 gives maxw. On macOS the
        // thresholds are 310 and 400, with widths 40 and 60. Other platforms keep 0.
        float set_w = 0;
        if (HostUtils.RunningOnWindows)
        {
          if (Width < 280)
            set_w = 27;
          else if (Width < 370)
            set_w = 60;
          else
            set_w = maxw;
        }

        if (HostUtils.RunningOnOSX)
        {
          if (Width < 310)
            set_w = 40;
          else if (Width < 400)
            set_w = 60;
          else
            set_w = maxw;
        }


        foreach (KeyValuePair<string, CustomGroupBoxEx> el in m_groupboxes)
        {
          if (el.Value.Visible)
          {
            foreach (KeyValuePair<string, DynamicLabel> tit in el.Value.TitleLabels)
            {
              // "normal" labels get the shared width. "extra-scaled-title" labels belong to rows
              // with no colour or numeric cell, so they also get ColorNumericSpaceWidth, which
              // lines their sub-node controls up with other rows. "non-scaled-title" labels keep
              // their own width.
              if (tit.Value.ID.Equals("normal"))
                tit.Value.Width = (int)set_w;
              else if (tit.Value.ID.Equals("extra-scaled-title"))
                tit.Value.Width = (int)set_w + ColorNumericSpaceWidth;
              else if (tit.Value.ID.Equals("non-scaled-title"))
                continue;
            }
          }
        }
      }
      catch
      {

      }
    }

    #endregion //------

    #region Control Event handling methods
    //----------
    private void OnLoadComplete(object sender, EventArgs e)
    {

    }

    private void OnUnLoad(object sender, EventArgs e)
    {

    }

    /// <summary>
    /// Both view-model hooks defer entirely to the base class; HolderVisible calls them as the
    /// holder is shown or hidden.
    /// </summary>
    public override void HookViewModel()
    {
      base.HookViewModel();
    }

    public override void UnHookViewModel()
    {
      base.UnHookViewModel();
    }

    /// <summary>
    /// m_control_hook makes registration idempotent: a call while already hooked does nothing, so
    /// paired unregister and register calls never attach handlers twice.
    /// </summary>
    public override void RegisterControlEvents()
    {
      if (!m_control_hook)
      {
        ControlsHook();
        m_control_hook = true;
      }
    }

    /// <summary>
    /// Detaches handlers only if they are attached.
    /// </summary>
    public override void UnRegisterControlEvents()
    {
      if (m_control_hook)
      {
        ControlsUnHook();
        m_control_hook = false;
      }
    }

    /// <summary>
    /// Order matters: the layout must exist before base activation and DisplayData, because both
    /// read the group boxes and their controls.
    /// </summary>
    public override void OnViewModelActivated(object sender, EventArgs e)
    {
      InitializeLayout();

      base.OnViewModelActivated(sender, e);

      DisplayData();
    }

    /// <summary>
    /// Dispatches on the notified property name after base processing, and stops if ViewModel is
    /// null. Each branch tests a different name, so one notification triggers at most one of them.
    /// </summary>
    public override void ViewModelChanged(object sender, PropertyChangedEventArgs e)
    {
      base.ViewModelChanged(sender, e);

      if (ViewModel == null) return;

      // AddParamGroup and RemoveParamGroup carry a group key. AddParamList carries parameter names
      // plus a map from parameter to texture file.
      if (e.PropertyName.CompareTo("AddParamGroup") == 0)
      {
        ShowParamGroup(ViewModel.AddParamGroup);
      }

      if (e.PropertyName.CompareTo("RemoveParamGroup") == 0)
      {
        HideUIGroup(ViewModel.RemoveParamGroup);
      }

      if (e.PropertyName.CompareTo("AddParamList") == 0)
      {
        ShowParamList(ViewModel.AddParamList, ViewModel.FileList);
      }

      if (e.PropertyName.CompareTo("RenderContentCollection") == 0)
      {
        // Deferred to the UI thread. ViewModel is checked again because it may be cleared before
        // the queued action runs.
        Application.Instance.AsyncInvoke(() => {
          if (ViewModel == null)
            return;

          // Visibility is settled first, so the refresh below covers exactly the groups that end
          // up visible.
          ShowHideGroups();
          AllNonDatasourceControlsDisplayData();
        });
      }

      // These five notifications each refresh a single numeric box; Undo refreshes every numeric
      // box in visible groups.
      if (e.PropertyName.CompareTo("MetallicNumeric") == 0)
      {
        SetNumericUpDownValue(ParameterNames.PhysicallyBased.Metallic);
      }

      if (e.PropertyName.CompareTo("Opacity") == 0)
      {
        SetNumericUpDownValue(ParameterNames.PhysicallyBased.Opacity);
      }

      if (e.PropertyName.CompareTo("Roughness") == 0)
      {
        SetNumericUpDownValue(ParameterNames.PhysicallyBased.Roughness);
      }

      if (e.PropertyName.CompareTo("BaseColor") == 0)
      {
        SetNumericUpDownValue(ParameterNames.PhysicallyBased.BaseColor);
      }

      if (e.PropertyName.CompareTo("OpacityIOR") == 0)
      {
        SetNumericUpDownValue(ParameterNames.PhysicallyBased.OpacityIor);
      }

      if (e.PropertyName.CompareTo("Undo") == 0)
      {
        SetAllNumericUpDownValue();
      }
    }

    /// <summary>
    /// Shows one group. Handlers are detached, the group is made visible and enabled, and defaults
    /// are written if the view model asks for them. Handlers are then reattached, now including the
    /// newly visible group, and all visible controls are refreshed. An unknown key still reaches
    /// SetNewDefaultValues.
    /// </summary>
    public void ShowParamGroup(string param)
    {
      UnRegisterControlEvents();
      CustomGroupBoxEx group_box;
      if (m_groupboxes.TryGetValue(param, out group_box))
      {
        group_box.Visible = true;
        EnableUIGroup(param, true);
      }
      SetNewDefaultValues(ViewModel, param);
      RegisterControlEvents();
      AllControlsDisplayData();
    }

    /// <summary>
    /// Like ShowParamGroup, but driven by a list of parameters, each mapped to its group. Several
    /// parameters of one group show it repeatedly and write its defaults again, which leaves the
    /// same values: for Opacity, the second pass finds opacity at 0.2 rather than 1 and keeps it.
    /// </summary>
    public void ShowParamList(List<string> param_list, Dictionary<string, string> file_list)
    {
      UnRegisterControlEvents();
      for (int i = 0; i < param_list.Count; i++)
      {
        string param = param_list[i];

        string param_group = GetParamGroupFromPBRParam(param);
        CustomGroupBoxEx group_box;

        if (m_groupboxes.TryGetValue(param_group, out group_box))
        {
          group_box.Visible = true;
          EnableUIGroup(param_group, true);
        }
        SetNewDefaultValues(ViewModel, param_group);
      }

      // Each file entry names a parameter and a texture file. The matching sub-node control in a
      // visible group is refreshed and given the texture. The break leaves only the inner loop, so
      // the remaining groups are still searched.
      foreach (KeyValuePair<string, string> kvp in file_list)
      {
        string file = kvp.Value;
        string param = kvp.Key;
        foreach (KeyValuePair<string, CustomGroupBoxEx> el in m_groupboxes)
        {
          if (el.Value.Visible)
          {
            foreach (KeyValuePair<string, SubNodeCtrl> sub in el.Value.SubNodeControls)
            {
              if (sub.Key.Equals(param))
              {
                sub.Value.DisplayData();
                sub.Value.AddTextureFromFile(file);
                break;
              }
            }
          }
        }
      }

      RegisterControlEvents();
      AllControlsDisplayData();
    }

    /// <summary>
    /// Decides each group's visibility from the render contents in the collection. A group stays
    /// visible unless some content has none of the group's child slots and the matching Show...UI
    /// flag is not true. Handlers are detached first and reattached at the end, so they match the
    /// new set of visible groups.
    /// </summary>
    private void ShowHideGroups()
    {
      if (ViewModel == null)
        return;

      UnRegisterControlEvents();

      RenderContentCollection rcc = ViewModel.RenderContentCollection;

      if (rcc != null)
      {
        // visible starts true for each group, so an empty collection leaves every group visible.
        bool visible = true;
        CustomGroupBoxEx cg;

        foreach (Rhino.Render.RenderContent rc in rcc)
        {
          Rhino.Render.RenderContent basecolor_rc = rc.FindChild(ParameterNames.PhysicallyBased.BaseColor);
          Rhino.Render.RenderContent metallic_rc = rc.FindChild(ParameterNames.PhysicallyBased.Metallic);
          Rhino.Render.RenderContent roughness_rc = rc.FindChild(ParameterNames.PhysicallyBased.Roughness);

          // "!= true" holds for both false and null. Example: with two materials, one with a
          // Clearcoat child and one with none, and ShowClearcoatUI null, the second material hides
          // the clearcoat group.
          if (basecolor_rc == null && metallic_rc == null && roughness_rc == null
            && ViewModel.ShowBasicMetalRoughUI != true)
          {
            visible = false;
            break;
          }
        }
        cg = new CustomGroupBoxEx(UIParamGroup.BasicMetalRough);
        if (m_groupboxes.TryGetValue(UIParamGroup.BasicMetalRough, out cg))
        {
          if (cg.Visible != visible)
          {
            cg.Visible = visible;
          }

          // EnableUIGroup runs only when the flag is set and disagrees with the computed
          // visibility. Example: ShowBasicMetalRoughUI is false but a content has a base colour
          // child, so visible stays true and the group is enabled.
          if (ViewModel.ShowBasicMetalRoughUI != null && ViewModel.ShowBasicMetalRoughUI != visible)
          {
            EnableUIGroup(UIParamGroup.BasicMetalRough, visible);
          }
        }

        // Each later block repeats the same test with its own group's child slots and flag.
        visible = true;
        foreach (Rhino.Render.RenderContent rc in rcc)
        {
          Rhino.Render.RenderContent subsurface_rc = rc.FindChild(ParameterNames.PhysicallyBased.Subsurface);
          Rhino.Render.RenderContent scattering_color_rc = rc.FindChild(ParameterNames.PhysicallyBased.SubsurfaceScatteringColor);
          Rhino.Render.RenderContent scattering_radius_rc = rc.FindChild(ParameterNames.PhysicallyBased.SubsurfaceScatteringRadius);

          if (subsurface_rc == null && scattering_color_rc == null && scattering_radius_rc == null
            && ViewModel.ShowSubsurfaceUI != true)
          {
            visible = false;
            break;
          }
        }
        cg = new CustomGroupBoxEx(UIParamGroup.Subsurface);
        if (m_groupboxes.TryGetValue(UIParamGroup.Subsurface, out cg))
        {
          if (cg.Visible != visible)
          {
            cg.Visible = visible;
          }

          if (ViewModel.ShowSubsurfaceUI != null && ViewModel.ShowSubsurfaceUI != visible)
          {
            EnableUIGroup(UIParamGroup.Subsurface, visible);
          }
        }
        
        visible = true;
        foreach (Rhino.Render.RenderContent rc in rcc)
        {
          Rhino.Render.RenderContent spec_rc = rc.FindChild(ParameterNames.PhysicallyBased.Specular);
          Rhino.Render.RenderContent spect_rc = rc.FindChild(ParameterNames.PhysicallyBased.SpecularTint);

          if (spec_rc == null && spect_rc == null
            && ViewModel.ShowSpecularityUI != true)
          {
            visible = false;
            break;
          }
        }
        cg = new CustomGroupBoxEx(UIParamGroup.Specularity);
        if (m_groupboxes.TryGetValue(UIParamGroup.Specularity, out cg))
        {
          if (cg.Visible != visible)
          {
            cg.Visible = visible;
          }

          if (ViewModel.ShowSpecularityUI != null && ViewModel.ShowSpecularityUI != visible)
          {
            EnableUIGroup(UIParamGroup.Specularity, visible);
          }
        }

        visible = true;
        foreach (Rhino.Render.RenderContent rc in rcc)
        {
          Rhino.Render.RenderContent aniso_rc = rc.FindChild(ParameterNames.PhysicallyBased.Anisotropic);
          Rhino.Render.RenderContent rot_rc = rc.FindChild(ParameterNames.PhysicallyBased.AnisotropicRotation);

          if (aniso_rc == null && rot_rc == null
            && ViewModel.ShowAnisotropyUI != true)
          {
            visible = false;
            break;
          }
        }
        cg = new CustomGroupBoxEx(UIParamGroup.Anisotropy);
        if (m_groupboxes.TryGetValue(UIParamGroup.Anisotropy, out cg))
        {
          if (cg.Visible != visible)
          {
            cg.Visible = visible;
          }

          if (ViewModel.ShowAnisotropyUI != null && ViewModel.ShowAnisotropyUI != visible)
          {
            EnableUIGroup(UIParamGroup.Anisotropy, visible);
          }
        }

        visible = true;
        foreach (Rhino.Render.RenderContent rc in rcc)
        {
          Rhino.Render.RenderContent clear_rc = rc.FindChild(ParameterNames.PhysicallyBased.Clearcoat);
          Rhino.Render.RenderContent rough_rc = rc.FindChild(ParameterNames.PhysicallyBased.ClearcoatRoughness);
          Rhino.Render.RenderContent bump_rc = rc.FindChild(ParameterNames.PhysicallyBased.ClearcoatBump);

          if (clear_rc == null && rough_rc == null && bump_rc == null
            && ViewModel.ShowClearcoatUI != true)
          {
            visible = false;
            break;
          }
        }
        cg = new CustomGroupBoxEx(UIParamGroup.Clearcoat);
        if (m_groupboxes.TryGetValue(UIParamGroup.Clearcoat, out cg))
        {
          if (cg.Visible != visible)
          {
            cg.Visible = visible;
          }

          if (ViewModel.ShowClearcoatUI != null && ViewModel.ShowClearcoatUI != visible)
          {
            EnableUIGroup(UIParamGroup.Clearcoat, visible);
          }
        }

        visible = true;
        foreach (Rhino.Render.RenderContent rc in rcc)
        {
          // Opacity checks four slots: opacity, IOR, opacity roughness and alpha; any one present
          // keeps the group.
          Rhino.Render.RenderContent opacity_rc = rc.FindChild(ParameterNames.PhysicallyBased.Opacity);
          Rhino.Render.RenderContent iorOp_rc = rc.FindChild(ParameterNames.PhysicallyBased.OpacityIor);
          Rhino.Render.RenderContent roughOp_rc = rc.FindChild(ParameterNames.PhysicallyBased.OpacityRoughness);
          Rhino.Render.RenderContent alphaOp_rc = rc.FindChild(ParameterNames.PhysicallyBased.Alpha);

          if (opacity_rc == null && iorOp_rc == null && roughOp_rc == null && alphaOp_rc == null
            && ViewModel.ShowOpacityUI != true)
          {
            visible = false;
            break;
          }
        }
        cg = new CustomGroupBoxEx(UIParamGroup.Opacity);
        if (m_groupboxes.TryGetValue(UIParamGroup.Opacity, out cg))
        {
          if (cg.Visible != visible)
          {
            cg.Visible = visible;
          }

          if (ViewModel.ShowOpacityUI != null && ViewModel.ShowOpacityUI != visible)
          {
            EnableUIGroup(UIParamGroup.Opacity, visible);
          }
        }

        visible = true;
        foreach (Rhino.Render.RenderContent rc in rcc)
        {
          Rhino.Render.RenderContent emis_rc = rc.FindChild(ParameterNames.PhysicallyBased.Emission);

          if (emis_rc == null && ViewModel.ShowEmissionUI != true)
          {
            visible = false;
            break;
          }
        }
        cg = new CustomGroupBoxEx(UIParamGroup.Emission);
        if (m_groupboxes.TryGetValue(UIParamGroup.Emission, out cg))
        {
          if (cg.Visible != visible)
          {
            cg.Visible = visible;
          }

          if (ViewModel.ShowEmissionUI != null && ViewModel.ShowEmissionUI != visible)
          {
            EnableUIGroup(UIParamGroup.Emission, visible);
          }
        }

        visible = true;
        foreach (Rhino.Render.RenderContent rc in rcc)
        {
          Rhino.Render.RenderContent sheen_rc = rc.FindChild(ParameterNames.PhysicallyBased.Sheen);
          Rhino.Render.RenderContent sheent_rc = rc.FindChild(ParameterNames.PhysicallyBased.SheenTint);

          if (sheen_rc == null && sheent_rc == null
            && ViewModel.ShowSheenUI != true)
          {
            visible = false;
            break;
          }
        }
        cg = new CustomGroupBoxEx(UIParamGroup.Sheen);
        if (m_groupboxes.TryGetValue(UIParamGroup.Sheen, out cg))
        {
          if (cg.Visible != visible)
          {
            cg.Visible = visible;
          }

          if (ViewModel.ShowSheenUI != null && ViewModel.ShowSheenUI != visible)
          {
            EnableUIGroup(UIParamGroup.Sheen, visible);
          }
        }

        visible = true;
        foreach (Rhino.Render.RenderContent rc in rcc)
        {
          Rhino.Render.RenderContent ambientOcclu_rc = rc.FindChild(ParameterNames.PhysicallyBased.AmbientOcclusion);

          if (ambientOcclu_rc == null && ViewModel.ShowAmbientOcclusionUI != true)
          {
            visible = false;
            break;
          }
        }
        cg = new CustomGroupBoxEx(UIParamGroup.AmbientOcclusion);
        if (m_groupboxes.TryGetValue(UIParamGroup.AmbientOcclusion, out cg))
        {
          if (cg.Visible != visible)
          {
            cg.Visible = visible;
          }

          if (ViewModel.ShowAmbientOcclusionUI != null && ViewModel.ShowAmbientOcclusionUI != visible)
          {
            EnableUIGroup(UIParamGroup.AmbientOcclusion, visible);
          }
        }

        visible = true;
        foreach (Rhino.Render.RenderContent rc in rcc)
        {
          Rhino.Render.RenderContent displ_rc = rc.FindChild(ParameterNames.PhysicallyBased.Displacement);
          Rhino.Render.RenderContent bump_rc = rc.FindChild(ParameterNames.PhysicallyBased.Bump);

          if (displ_rc == null && bump_rc == null
            && ViewModel.ShowBumpDisplacementUI != true)
          {
            visible = false;
            break;
          }
        }
        cg = new CustomGroupBoxEx(UIParamGroup.BumpDisplacement);
        if (m_groupboxes.TryGetValue(UIParamGroup.BumpDisplacement, out cg))
        {
          if (cg.Visible != visible)
          {
            cg.Visible = visible;
          }

          if (ViewModel.ShowBumpDisplacementUI != null && ViewModel.ShowBumpDisplacementUI != visible)
          {
            EnableUIGroup(UIParamGroup.BumpDisplacement, visible);
          }
        }
        RegisterControlEvents();
      }
    }

    /// <summary>
    /// Writes starting values for a newly shown group, but only when the view model's
    /// UseDefaultValues is set. The basic, specularity, bump/displacement and ambient occlusion
    /// branches write nothing, and an unknown key matches no branch.
    /// </summary>
    internal static void SetNewDefaultValues(RdkPBRMaterialViewModel ViewModel, string param_group)
    {
      if (!ViewModel.UseDefaultValues)
        return;

      if (param_group.Equals(UIParamGroup.BasicMetalRough))
      {

      }
      else if (param_group.Equals(UIParamGroup.Subsurface))
      {
        ViewModel.WriteParam(ParameterNames.PhysicallyBased.Subsurface, 0.2, false, true);
        ViewModel.WriteParam(ParameterNames.PhysicallyBased.SubsurfaceScatteringRadius, 0.005, true, true);
      }
      else if (param_group.Equals(UIParamGroup.Specularity))
      {

      }
      else if (param_group.Equals(UIParamGroup.Anisotropy))
      {
        ViewModel.WriteParam(ParameterNames.PhysicallyBased.Anisotropic, 0.5, false, true);
      }
      else if (param_group.Equals(UIParamGroup.Sheen))
      {
        ViewModel.WriteParam(ParameterNames.PhysicallyBased.Sheen, 0.5, false, true);
      }
      else if (param_group.Equals(UIParamGroup.Clearcoat))
      {
        ViewModel.WriteParam(ParameterNames.PhysicallyBased.Clearcoat, 1, false, true);
        ViewModel.WriteParam(ParameterNames.PhysicallyBased.ClearcoatRoughness, 0.1, false, true);
      }
      else if (param_group.Equals(UIParamGroup.Opacity)) {
        // Opacity is lowered to 0.2 only when it currently equals 1 to three digits, so an opacity
        // already below 1 is kept, and a null reading is left alone. Opacity roughness is set to 0
        // in every case.
        double? op = ViewModel.GetParam(ParameterNames.PhysicallyBased.Opacity);
        if (op != null && RdkUtilities.Equals3DigitPrecision((double)op, 1.0))
          ViewModel.WriteParam(ParameterNames.PhysicallyBased.Opacity, 0.2, false, true);
        ViewModel.WriteParam(ParameterNames.PhysicallyBased.OpacityRoughness, 0, false, true);
      }
      else if (param_group.Equals(UIParamGroup.Emission)) { 
        // A newly shown emission group starts with a white emission colour.
        ViewModel.WriteParam(ParameterNames.PhysicallyBased.Emission, Colors.White);
      }
      else if (param_group.Equals(UIParamGroup.BumpDisplacement))
      {

      }
      else if (param_group.Equals(UIParamGroup.AmbientOcclusion))
      {

      }
    }

    /// <summary>
    /// Builds one parameter row and records its controls in the group box's dictionaries under
    /// param_pbr. That key is later used to read and write the view model. The parameter name
    /// decides which editors appear, and a second call with the same name in one group would throw
    /// in Add.
    /// </summary>
    private void AddParamControl(string param_pbr, TableRow row, CustomGroupBoxEx group_box)
    {
      if (ViewModel == null) return;
      TableLayout tl;

      // The label carries three text lengths, and its ID tells SetLabelWidths how to size it.
      DynamicLabel lbl = new DynamicLabel();
      lbl.NormalText = GetLocalizedParamNameNormal(param_pbr);
      lbl.SmallText = GetLocalizedParamNameSmall(param_pbr);
      lbl.TinyText = GetLocalizedParamNameTiny(param_pbr);
      lbl.ID = "normal";
      // These four parameters have no colour or numeric editor, so their labels are widened by the
      // editor column width.
      if (param_pbr.Equals(ParameterNames.PhysicallyBased.AmbientOcclusion) ||
        param_pbr.Equals(ParameterNames.PhysicallyBased.Displacement) ||
        param_pbr.Equals(ParameterNames.PhysicallyBased.Bump) ||
        param_pbr.Equals(ParameterNames.PhysicallyBased.ClearcoatBump))
        lbl.ID = "extra-scaled-title";

      if (param_pbr.Equals(RdkPBRMaterialViewModel.AlphTransparencyParamName))
        lbl.ID = "non-scaled-title";

      group_box.TitleLabels.Add(param_pbr, lbl);

      SubNodeCtrl subnode_ctrl = null;
      // Every parameter except the emission multiplier and alpha transparency gets a sub-node
      // control for child content. Displacement and scattering radius use a different flag set
      // from the rest.
      if (!param_pbr.Equals(RdkPBRMaterialViewModel.EmissionMultiplierParamName) && !param_pbr.Equals(RdkPBRMaterialViewModel.AlphTransparencyParamName))
      {
        if (param_pbr.Equals(ParameterNames.PhysicallyBased.Displacement) || param_pbr.Equals(ParameterNames.PhysicallyBased.SubsurfaceScatteringRadius))
          subnode_ctrl = new SubNodeCtrl(string.Empty, ContentUuids.PhysicallyBasedMaterialType, this, param_pbr,
            true, true, false, true, false);
        else
          subnode_ctrl = new SubNodeCtrl(string.Empty, ContentUuids.PhysicallyBasedMaterialType, this, param_pbr,
            true, false, true, true, false);
      }

      if (subnode_ctrl != null)
      {
        subnode_ctrl.Padding = new Padding(2, 0, 0, 0);
        // InitializeViewModel runs before the ranges below are set.
        subnode_ctrl.InitializeViewModel();

        if (param_pbr.Equals(ParameterNames.PhysicallyBased.Bump) ||
          param_pbr.Equals(ParameterNames.PhysicallyBased.ClearcoatBump))
        {
          // Bump and clearcoat bump sub-nodes range from -100 to 100.
          subnode_ctrl.MinValue = -100;
          subnode_ctrl.MaxValue = 100;
        }
        if (param_pbr.Equals(ParameterNames.PhysicallyBased.Displacement))
        {
          // Displacement and scattering radius both use scale 100, four decimals, a 0.01 step and
          // no suffix. Displacement allows values down to -1000000000, while the radius starts at
          // 0.
          subnode_ctrl.Scale = 100;
          subnode_ctrl.DecimalPlaces = 4;
          subnode_ctrl.Increment = 0.01;
          subnode_ctrl.MinValue = -1000000000;
          subnode_ctrl.MaxValue = 1000000000;
          subnode_ctrl.NumericStepperSuffix = "";
        }
        if (param_pbr.Equals(ParameterNames.PhysicallyBased.SubsurfaceScatteringRadius))
        {
          subnode_ctrl.Scale = 100;
          subnode_ctrl.DecimalPlaces = 4;
          subnode_ctrl.Increment = 0.01;
          subnode_ctrl.MinValue = 0;
          subnode_ctrl.MaxValue = 1000000000;
          subnode_ctrl.NumericStepperSuffix = "";
        }

        group_box.SubNodeControls.Add(param_pbr, subnode_ctrl);
      }

      // Only base colour, scattering colour and emission get a colour button, sized to the shared
      // editor width.
      ColorButton color_button = null;
      if (param_pbr.Equals(ParameterNames.PhysicallyBased.BaseColor) ||
        param_pbr.Equals(ParameterNames.PhysicallyBased.SubsurfaceScatteringColor) ||
        param_pbr.Equals(ParameterNames.PhysicallyBased.Emission) ||
        param_pbr.Equals(ParameterNames.PhysicallyBased.BaseColor) ||
        param_pbr.Equals(ParameterNames.PhysicallyBased.BaseColor) ||
        param_pbr.Equals(ParameterNames.PhysicallyBased.BaseColor))
      {
        color_button = new ColorButton();
        color_button.SetController(this, param_pbr, param_pbr, false);
        color_button.Width = ColorNumericSpaceWidth;
        group_box.ColorButtons.Add(param_pbr, color_button);
      }

      // The listed parameters get a numeric box that starts at range 0–1, two decimals and step
      // 0.1, and shows "Varies" when there is no single value. The chain below widens or moves the
      // range for each parameter.
      CustomNumericUpDown numeric = null;
      if (param_pbr.Equals(ParameterNames.PhysicallyBased.Subsurface) ||
        param_pbr.Equals(ParameterNames.PhysicallyBased.SubsurfaceScatteringRadius) ||
        param_pbr.Equals(ParameterNames.PhysicallyBased.Metallic) ||
        param_pbr.Equals(ParameterNames.PhysicallyBased.Specular) ||
        param_pbr.Equals(ParameterNames.PhysicallyBased.SpecularTint) ||
        param_pbr.Equals(ParameterNames.PhysicallyBased.Roughness) ||
        param_pbr.Equals(ParameterNames.PhysicallyBased.Anisotropic) ||
        param_pbr.Equals(ParameterNames.PhysicallyBased.AnisotropicRotation) ||
        param_pbr.Equals(ParameterNames.PhysicallyBased.Sheen) ||
        param_pbr.Equals(ParameterNames.PhysicallyBased.SheenTint) ||
        param_pbr.Equals(ParameterNames.PhysicallyBased.Clearcoat) ||
        param_pbr.Equals(ParameterNames.PhysicallyBased.ClearcoatRoughness) ||
        param_pbr.Equals(ParameterNames.PhysicallyBased.OpacityIor) ||
        param_pbr.Equals(ParameterNames.PhysicallyBased.Opacity) ||
        param_pbr.Equals(ParameterNames.PhysicallyBased.OpacityRoughness) ||
        param_pbr.Equals(RdkPBRMaterialViewModel.EmissionMultiplierParamName) ||
        param_pbr.Equals(ParameterNames.PhysicallyBased.Alpha)
        )
      {
        numeric = new CustomNumericUpDown(false);
        numeric.MinValue = 0;
        numeric.MaxValue = 1;
        numeric.DecimalPlaces = 2;
        numeric.Increment = 0.1;
        numeric.AlternateText = Localization.LocalizeString("Varies", 1554);
        numeric.HideAlternateTextWhenValueChanges = true;
        // Every change is reported, so NumericUpDownValueChanged writes each step to the view
        // model.
        numeric.ValueUpdateMode = Rhino.UI.Controls.NumericUpDownWithUnitParsingUpdateMode.EachChange;
        numeric.TextAlignment = TextAlignment.Left;
        if (HostUtils.RunningOnOSX)
          numeric.Width = ColorNumericSpaceWidth;

        if (param_pbr.Equals(ParameterNames.PhysicallyBased.Metallic))
        {
          numeric.MinValue = 0;
          numeric.MaxValue = 1;
        }
        else if (param_pbr.Equals(ParameterNames.PhysicallyBased.Roughness))
        {
          numeric.MinValue = 0;
          numeric.MaxValue = 2;
        }
        else if (param_pbr.Equals(ParameterNames.PhysicallyBased.Subsurface))
        {
          numeric.MinValue = 0;
          numeric.MaxValue = 2;
        }
        else if (param_pbr.Equals(ParameterNames.PhysicallyBased.SubsurfaceScatteringRadius))
        {
          numeric.MinValue = 0;
          numeric.MaxValue = 1000000000;

          // The radius allows four decimals and steps of 0.001 over 0 to 1000000000.
          numeric.DecimalPlaces = 4;
          numeric.Increment = 0.001;
        }
        else if (param_pbr.Equals(ParameterNames.PhysicallyBased.Specular))
        {
          numeric.MinValue = 0;
          numeric.MaxValue = 3;
        }
        else if (param_pbr.Equals(ParameterNames.PhysicallyBased.SpecularTint))
        {
          numeric.MinValue = 0;
          numeric.MaxValue = 2;
        }
        else if (param_pbr.Equals(ParameterNames.PhysicallyBased.Opacity))
        {
          numeric.MinValue = 0;
          numeric.MaxValue = 1;
        }
        else if (param_pbr.Equals(ParameterNames.PhysicallyBased.Alpha))
        {
          numeric.MinValue = 0;
          numeric.MaxValue = 1;
        }
        else if (param_pbr.Equals(ParameterNames.PhysicallyBased.OpacityIor))
        {
          // IOR runs from 1 to 5 and gets an extra IOR button tied to the view model.
          numeric.CreateIORButton(ViewModel);
          numeric.MinValue = 1;
          numeric.MaxValue = 5;
        }
        else if (param_pbr.Equals(ParameterNames.PhysicallyBased.Anisotropic))
        {
          numeric.MinValue = 0;
          numeric.MaxValue = 2;
        }
        else if (param_pbr.Equals(ParameterNames.PhysicallyBased.AnisotropicRotation))
        {
          numeric.MinValue = 0;
          numeric.MaxValue = 1;
        }
        else if (param_pbr.Equals(ParameterNames.PhysicallyBased.Sheen))
        {
          numeric.MinValue = 0;
          numeric.MaxValue = 5;
        }
        else if (param_pbr.Equals(ParameterNames.PhysicallyBased.SheenTint))
        {
          numeric.MinValue = 0;
          numeric.MaxValue = 2;
        }
        else if (param_pbr.Equals(ParameterNames.PhysicallyBased.Clearcoat))
        {
          numeric.MinValue = 0;
          numeric.MaxValue = 10;
        }
        else if (param_pbr.Equals(ParameterNames.PhysicallyBased.ClearcoatRoughness))
        {
          numeric.MinValue = 0;
          numeric.MaxValue = 2;
        }
        else if (param_pbr.Equals(RdkPBRMaterialViewModel.EmissionMultiplierParamName))
        {
          numeric.MinValue = 0;
          numeric.MaxValue = 1000000000;
        }

        // Param stores the key that the value-changed handler matches against the dictionary.
        numeric.Param = param_pbr;
        // A null value shows the alternate text instead of a number.
        double? value = ViewModel.GetParam(param_pbr);
        if (value != null)
        {
          numeric.IsAlternateTextVisible = false;
          numeric.Value = (double)value;
        }
        else
          numeric.IsAlternateTextVisible = true;
        group_box.NumericUpDowns.Add(param_pbr, numeric);
      }

      CustomCheckBox checkbox = null;
      if (param_pbr.Equals(RdkPBRMaterialViewModel.AlphTransparencyParamName))
      {
        // A two-state check box for alpha transparency; a null reading from GetParamBool leaves
        // Checked null.
        checkbox = new CustomCheckBox();
        checkbox.Param = param_pbr;
        checkbox.ThreeState = false;
        bool? value = ViewModel.GetParamBool(param_pbr);
        checkbox.Checked = value;
        group_box.CheckBoxes.Add(param_pbr, checkbox);
      }

      // Cell order: the label, then at most one of colour button, numeric box or check box, then
      // the sub-node control or an empty stretching cell. Example: Metallic gives label, numeric,
      // sub-node; the emission multiplier gives label, numeric, empty cell; Bump gives label,
      // sub-node.
      TableRow tr = new TableRow();
      tr.Cells.Add(new TableCell(lbl, false));

      if (color_button != null)
        tr.Cells.Add(new TableCell(color_button, false));
      else if (numeric != null)
        tr.Cells.Add(new TableCell(numeric, false));
      else if (checkbox != null)
      {
        // Null rows above and below centre the check box vertically; the sub-node control below is
        // placed the same way.
        tl = new TableLayout();
        tl.Rows.Add(null);
        tl.Rows.Add(new TableRow(new TableCell(checkbox)));
        tl.Rows.Add(null);
        TableLayout numeric_value = tl;
        tr.Cells.Add(new TableCell(numeric_value, true));
      }

      if (subnode_ctrl != null)
      {
        tl = new TableLayout();
        tl.Rows.Add(null);

        tl.Rows.Add(new TableRow(new TableCell(subnode_ctrl)));
        tl.Rows.Add(null);
        TableLayout subnode_space = tl;
        tr.Cells.Add(new TableCell(subnode_space, true));
      }
      else
        tr.Cells.Add(new TableCell("", true));

      // The finished row is wrapped in a one-row table and added to the caller's row.
      tl = new TableLayout();
      tl.Rows.Add(tr);
      row.Cells.Add(tl);
    }

    /// <summary>
    /// This section ignores CanVaries requests.
    /// </summary>
    public override void CanVaries(bool can)
    {
    }

    /// <summary>
    /// The view model refreshes its data first; then values are pushed into every control of the
    /// visible groups.
    /// </summary>
    public override void DisplayData()
    {
      if (ViewModel == null)
        return;

      ViewModel.DisplayData();
      AllControlsDisplayData();
    }

    /// <summary>
    /// Detaches the same handlers ControlsHook attaches, for the groups visible now. Callers detach
    /// before changing visibility, so this matches the set that was hooked.
    /// </summary>
    private void ControlsUnHook()
    {
      if (m_control_hook)
      {
        foreach (KeyValuePair<string, CustomGroupBoxEx> el in m_groupboxes)
        {
          if (el.Value.Visible)
          {
            foreach (KeyValuePair<string, SubNodeCtrl> sub in el.Value.SubNodeControls)
            {
              sub.Value.UnHookListeners();
            }

            foreach (KeyValuePair<string, CustomCheckBox> check in el.Value.CheckBoxes)
            {
              check.Value.CheckedChanged -= OnCheckedChanged;
            }

            // The group box's PropertyChanged drives OnButtonClick, which removes the group.
            el.Value.PropertyChanged -= OnButtonClick;

            foreach (KeyValuePair<string, ColorButton> col in el.Value.ColorButtons)
            {
              col.Value.UnHookListeners();
            }

            foreach (KeyValuePair<string, CustomNumericUpDown> num in el.Value.NumericUpDowns)
            {
              num.Value.PropertyChanged -= NumericUpDownValueChanged;
            }
          }
        }

        m_control_hook = false;
      }
    }

    /// <summary>
    /// Attaches handlers for sub-node controls, check boxes, the group box itself, colour buttons
    /// and numeric boxes, but only in visible groups. Hidden groups stay unhooked until they are
    /// shown and re-registered.
    /// </summary>
    private void ControlsHook()
    {
      if (!m_control_hook)
      {
        foreach (KeyValuePair<string, CustomGroupBoxEx> el in m_groupboxes)
        {
          if (el.Value.Visible)
          {
            foreach (KeyValuePair<string, SubNodeCtrl> sub in el.Value.SubNodeControls)
            {
              sub.Value.HookListeners();
            }

            foreach (KeyValuePair<string, CustomCheckBox> check in el.Value.CheckBoxes)
            {
              check.Value.CheckedChanged += OnCheckedChanged;
            }

            el.Value.PropertyChanged += OnButtonClick;

            foreach (KeyValuePair<string, ColorButton> col in el.Value.ColorButtons)
            {
              col.Value.HookListeners();
            }

            foreach (KeyValuePair<string, CustomNumericUpDown> num in el.Value.NumericUpDowns)
            {
              num.Value.PropertyChanged += NumericUpDownValueChanged;
            }
          }
        }

        m_control_hook = true;
      }
    }

    /// <summary>
    /// Used after Undo. Handlers are detached while values are set, so changes made here are not
    /// written back to the view model through NumericUpDownValueChanged.
    /// </summary>
    private void SetAllNumericUpDownValue()
    {
      if (ViewModel == null)
        return;

      UnRegisterControlEvents();
      foreach (KeyValuePair<string, CustomGroupBoxEx> el in m_groupboxes)
      {
        if (el.Value.Visible)
        {
          foreach (KeyValuePair<string, CustomNumericUpDown> num in el.Value.NumericUpDowns)
          {
            double? value = ViewModel.GetParam(num.Key);
            if (value != null)
            {
              num.Value.IsAlternateTextVisible = false;
              num.Value.Value = (double)value;
            }
            else
              num.Value.IsAlternateTextVisible = true;
          }
        }
      }
      RegisterControlEvents();
    }

    /// <summary>
    /// Updates the first numeric box keyed by param in a visible group, then returns; if that group
    /// is hidden, nothing changes. Handlers are detached only around that one assignment.
    /// </summary>
    private void SetNumericUpDownValue(string param)
    {
      if (ViewModel == null)
        return;

      double? value = ViewModel.GetParam(param);
      foreach (KeyValuePair<string, CustomGroupBoxEx> el in m_groupboxes)
      {
        if (el.Value.Visible)
        {
          foreach (KeyValuePair<string, CustomNumericUpDown> num in el.Value.NumericUpDowns)
          {
            if (num.Key.Equals(param))
            {
              UnRegisterControlEvents();
              if (value != null)
              {
                num.Value.IsAlternateTextVisible = false;
                num.Value.Value = (double)value;
              }
              else
                num.Value.IsAlternateTextVisible = true;
              RegisterControlEvents();
              return;
            }
          }
        }
      }
    }

    /// <summary>
    /// Writes the sender's state to the view model under its Param; a null state writes nothing.
    /// The sender must be a CustomCheckBox in a visible group.
    /// </summary>
    private void OnCheckedChanged(object sender, EventArgs e)
    {
      if (ViewModel == null)
        return;

      foreach (KeyValuePair<string, CustomGroupBoxEx> el in m_groupboxes)
      {
        if (el.Value.Visible)
        {
          foreach (KeyValuePair<string, CustomCheckBox> check in el.Value.CheckBoxes)
          {
            CustomCheckBox custom_check = sender as CustomCheckBox;
            if (custom_check != null)
            {
              if (custom_check.Param.Equals(check.Key))
              {
                if (check.Value.Checked != null)
                {
                  bool tmp = (bool)check.Value.Checked;
                  ViewModel.WriteParam(check.Key, tmp);

                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Runs on any PropertyChanged from a numeric box, whatever the property, and writes the
    /// current value of the box whose key matches the sender's Param.
    /// </summary>
    private void NumericUpDownValueChanged(object sender, PropertyChangedEventArgs e)
    {
      if (ViewModel == null)
        return;

      foreach (KeyValuePair<string, CustomGroupBoxEx> el in m_groupboxes)
      {
        if (el.Value.Visible)
        {
          foreach (KeyValuePair<string, CustomNumericUpDown> num in el.Value.NumericUpDowns)
          {
            CustomNumericUpDown custom_num = sender as CustomNumericUpDown;
            if (custom_num != null)
            {
              if (custom_num.Param.Equals(num.Key))
              {
                double tmp = num.Value.Value;
                ViewModel.WriteParam(num.Key, tmp, false, true);
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Refreshes numeric boxes and check boxes only, leaving sub-node controls and colour buttons
    /// unchanged. Used after collection changes, whose caller has already checked ViewModel.
    /// </summary>
    private void AllNonDatasourceControlsDisplayData()
    {
      foreach (KeyValuePair<string, CustomGroupBoxEx> el in m_groupboxes)
      {
        if (el.Value.Visible)
        {
          foreach (KeyValuePair<string, CustomNumericUpDown> num in el.Value.NumericUpDowns)
          {
            double? value = ViewModel.GetParam(num.Key);
            if (value != null)
            {
              num.Value.IsAlternateTextVisible = false;
              num.Value.Value = (double)value;
            }
            else
              num.Value.IsAlternateTextVisible = true;
          }

          foreach (KeyValuePair<string, CustomCheckBox> check in el.Value.CheckBoxes)
          {
            bool? value = ViewModel.GetParamBool(check.Key);
            check.Value.Checked = value;
          }
        }
      }
    }

    /// <summary>
    /// Full refresh of every control kind in the visible groups; numeric boxes fall back to the
    /// alternate text when the view model has no single value.
    /// </summary>
    private void AllControlsDisplayData()
    {
      foreach (KeyValuePair<string, CustomGroupBoxEx> el in m_groupboxes)
      {
        if (el.Value.Visible)
        {
          foreach (KeyValuePair<string, SubNodeCtrl> sub in el.Value.SubNodeControls)
          {
            sub.Value.DisplayData();
          }

          foreach (KeyValuePair<string, ColorButton> col in el.Value.ColorButtons)
          {
            col.Value.DisplayData();
          }

          foreach (KeyValuePair<string, CustomNumericUpDown> num in el.Value.NumericUpDowns)
          {
            double? value = ViewModel.GetParam(num.Key);
            if (value != null)
            {
              num.Value.IsAlternateTextVisible = false;
              num.Value.Value = (double)value;
            }
            else
              num.Value.IsAlternateTextVisible = true;
          }

          foreach (KeyValuePair<string, CustomCheckBox> check in el.Value.CheckBoxes)
          {
            bool? value = ViewModel.GetParamBool(check.Key);
            check.Value.Checked = value;
          }
        }
      }
    }

    /// <summary>
    /// Any property change raised by a group box is treated as a request to remove that group.
    /// Hiding it and resetting its parameters run inside the undo helper, under the caption "Remove
    /// PBR settings".
    /// </summary>
    private void OnButtonClick(object sender, PropertyChangedEventArgs e)
    {
      CustomGroupBoxEx button = sender as CustomGroupBoxEx;

      if (button != null)
      {
        string param = button.Param;
        using (ViewModel.NewUndoHelper(Localization.LocalizeString("Remove PBR settings", 1555)))
        {
          HideUIGroup(param);
        }
      }
    }

    /// <summary>
    /// Removes a group: hides and disables it, and removes textures from its sub-node controls. It
    /// then reattaches handlers, which leaves the hidden group unhooked, and resets each of the
    /// group's parameters to its default.
    /// </summary>
    private void HideUIGroup(string group_param)
    {
      UnRegisterControlEvents();

      List<string> group_params = GetParamsForGroup(group_param);
      CustomGroupBoxEx group_box;

      if (m_groupboxes.TryGetValue(group_param, out group_box))
      {
        group_box.Visible = false;
        EnableUIGroup(group_param, false);
      }

      foreach (string param in group_params)
      {
        // Matches each parameter of the group to the group's sub-node control with the same key.
        foreach (KeyValuePair<string, SubNodeCtrl> sub in group_box.SubNodeControls)
        {
          if (sub.Key.Equals(param))
            sub.Value.RemoveTexture();
        }
      }

      RegisterControlEvents();

      foreach (string param in group_params)
      {
        if (ViewModel != null)
          ViewModel.WriteParamDefault(param);
      }

      // EnableUIGroup(false) is applied again after the defaults are written.
      EnableUIGroup(group_param, false);
    }
    #endregion

    /// <summary>
    /// Four layout styles, numbered 0 to 3.
    /// </summary>
    private enum LayoutStyle
    {
      LineSeparator = 0,
      CustomGroupBox = 1,
      GroupBox = 2,
      BoldTitle = 3,
    }
  }
}
