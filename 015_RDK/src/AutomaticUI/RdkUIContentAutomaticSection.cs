/*
 * Presents a content's parameter block as a table of control sets, one row per visible parameter,
 * and writes edits back through the view model. DisplayData reads the block, reuses rows whose
 * parameter name already existed, and keeps a checksum of the visible names. When that checksum is
 * unchanged, the existing controls are only refreshed; otherwise the table is rebuilt. After a
 * rebuild, label and texture column widths are recomputed and shared with sibling automatic
 * sections in the same collapsible holder so their labels line up. Row events are turned into
 * param-block commits wrapped in undo records.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using Eto.Drawing;
using Eto.Forms;
using RDK;
using RDK.RenderContent;
using RDK.Sun;
using Rhino;
using Rhino.Display;
using Rhino.Render;
using Rhino.Render.DataSources;
using Rhino.UI;
using Rhino.UI.Controls;
using static Rhino.UI.ThemeSettings;
using Container = Eto.Forms.Container;
using EventArgs = Rhino.UI.Controls.DataSource.EventArgs;

namespace RDK.AutomaticUI
{
  using Section = RDK.RenderContent.Section;
  class RdkUIContentAutomaticSection : Section
  {
    public override LocalizeStringPair Caption { get { return new LocalizeStringPair(m_englishCaption, m_localCaption); } }
    private readonly string m_localCaption;
    private readonly string m_englishCaption;
    private List<RdkUIAutomaticUIRow> m_aRows;
    /// <summary>
    /// Rows from the previous DisplayData; rows not matched by name during a refresh are dropped
    /// with this list.
    /// </summary>
    private List<RdkUIAutomaticUIRow> m_aRows_old;
    private readonly int m_space_between_rows = 2;
    private readonly bool m_contentui;
    private readonly Panel m_layout;
    private TableLayout m_main_table;
    private readonly IntPtr m_pAutoUi;
    readonly IHeaderButtonHandler m_HBH;
    private readonly int m_id;

    public SunViewModel SunViewModel{ get; set; }
    public RdkBackEnd BackEnd { get; set; }
    /// <summary>
    /// A content-UI section stays hidden while the name checksum is zero, which includes before the
    /// first DisplayData and when no visible parameters were found.
    /// </summary>
    public override bool Hidden
    {
      get
      {
        if (m_contentui && m_layout_crc == 0)
          return true;

        return base.Hidden;
      }
    }
    public RenderContentKind ContentKind
    {
      get
      {
        if (ViewModel != null)
          return ViewModel.ContentKind;
        return RenderContentKind.None;
      }
    }

    public Guid ContentType
    {
      get
      {
        if (ViewModel != null)
          return ViewModel.ContentType;
        return Guid.Empty;
      }
    }





    public override int SectionHeight
    {
      get
      {
        // On Windows the panel height is scaled by the parent's logical pixel size, e.g. 100 at
        // 1.5 gives 150; elsewhere the height is a fixed 36.
        if (Rhino.Runtime.HostUtils.RunningOnWindows)
        {
          var scalingFactor = ParentWindow != null ? ParentWindow.LogicalPixelSize : 1;
          return (int)(m_layout.Height * scalingFactor);
        }

        return 36;
      }
    }

    /// <summary>
    /// Checksum of the visible parameter names from the last DisplayData; comparing against it
    /// decides between refresh and rebuild.
    /// </summary>
    uint m_layout_crc;
    int m_label_column_width; // label column width shared between CS
    int m_textured_control_width; // textured control column width shared between CS
    bool m_has_texture_slots;
    int m_own_label_width; // this section's own required label width
    int m_own_textured_control_width;
    /// <summary>
    /// The m_own_ fields are this section's maxima; the fields without the prefix are maxima over
    /// all sections sharing the column.
    /// </summary>
    bool m_own_has_texture_slots;
    const int LABEL_COLUMN_MIN_WIDTH = 80;
    const int CONTROLS_MIN_WIDTH = 200;
    const int TEXTURE_SLOT_MIN_WIDTH = 170;

    public override IHeaderButtonHandler NewHeaderButtonHandler()
    {
      if (m_HBH != null) { return m_HBH; }
      return base.NewHeaderButtonHandler();
    }
    public override Guid ViewModelId { get { return typeof(RdkUIContentAutomaticViewModel).GUID; } }

    RdkUIContentAutomaticViewModel _view_model;
    internal RdkUIContentAutomaticViewModel ViewModel
    {
      // A view model set through this property takes precedence; otherwise the base one is used if
      // it has this type.
      get { return _view_model ?? base.ViewModel as RdkUIContentAutomaticViewModel; }
      set { _view_model = value; base.ViewModel = value; }
    }

    public RdkUIContentAutomaticSection(IntPtr pAutoUi, IntPtr pD, Guid uuidPlugIn, uint flags, int id, string localCaption, string englishCaption, IHeaderButtonHandler button_handler)
    {
      m_id = id;
      m_HBH = button_handler;
      m_pAutoUi = pAutoUi;
      m_localCaption = localCaption;
      m_englishCaption = englishCaption;

      // Only the flags value 1 marks a content UI; every other value clears it.
      if (flags == 1)
      {
        m_contentui = true;
      }
      else
      {
        m_contentui = false;
      }

      m_aRows = new List<RdkUIAutomaticUIRow>();
      m_aRows_old = new List<RdkUIAutomaticUIRow>();

      m_layout = new Panel();

      m_layout.SizeChanged += ControlSizeChanged;
      Content = m_layout;
      RegisterControlEvents();
    }

    bool disposed;
    protected override void Dispose(bool disposing)
    {
      if (!disposed)
      {
        disposed = true;

        // ControlSet() builds a control set if a row had none, so a row may get one here just to
        // be disposed.
        foreach (var row in m_aRows)
        {
          RdkUIControlSet controlset = row.ControlSet();
          controlset?.Dispose();
        }

        if (BackEnd != null)
        {
          BackEnd.Dispose();
          BackEnd = null;
        }

        if (SunViewModel != null)
        {
          SunViewModel.Dispose();
          SunViewModel = null;
        }
        base.Dispose(disposing);
      }
    }

    private void OnLoadComplete(object sender, System.EventArgs e)
    {
    }

    private void OnUnLoad(object sender, System.EventArgs e)
    {
    }

    public override void RegisterControlEvents()
    {
      // The flag keeps OnDataChanged attached at most once, however often this is called.
      if (m_control_hook == false)
      {
        DataChanged += OnDataChanged;
        m_control_hook = true;
      }
    }

    public override void UnRegisterControlEvents()
    {
      if (m_control_hook)
      {
        DataChanged -= OnDataChanged;
        m_control_hook = false;
      }
    }

    public override void CanVaries(bool can)
    {
    }

    private void ControlSizeChanged(object sender, System.EventArgs e)
    {
    }

    /// Returns the shared label column width to use for a section of the given
    /// row width.
    public int LabelColumnWidth(int rowWidth, int spacing)
    {
      // With no row width, the shared width is returned unchanged. Example: row 500, spacing 4,
      // shared 120, no textured column: capped 200, widget room 296, giving min(120, max(80, 296))
      // = 120. With row 300 and shared 150: capped 120, room 96, giving 120. A shared width below
      // 80 is returned as is, because the minimum applies only before the final Min.
      if (rowWidth <= 0)
        return m_label_column_width;
      // cap the shared width at 40% of the row, less the textured control column
      var capped = (int)(rowWidth * 0.4);
      if (m_textured_control_width > 0)
        capped -= m_textured_control_width + spacing;
      // keep room for the widget within the row
      var widget_min = CONTROLS_MIN_WIDTH;
      if (m_has_texture_slots)
        widget_min = Math.Max(widget_min, m_textured_control_width + TEXTURE_SLOT_MIN_WIDTH);
      // With texture slots the widget needs at least the textured control width plus 170, e.g. 60
      // gives max(200, 230) = 230.
      var widget_room = rowWidth - spacing - widget_min;
      return Math.Min(m_label_column_width, Math.Max(LABEL_COLUMN_MIN_WIDTH, Math.Max(capped, widget_room)));
    }

    private void UpdateLabelColumn()
    {
      // Own maxima are recomputed from scratch, so a removed wide label no longer widens the
      // column.
      m_own_label_width = 0;
      m_own_textured_control_width = 0;
      m_own_has_texture_slots = false;
      foreach (var row in m_aRows)
      {
        var controlset = row.ControlSet();
        if (controlset != null)
        {
          m_own_label_width = Math.Max(m_own_label_width, controlset.LabelWidth());
          m_own_textured_control_width = Math.Max(m_own_textured_control_width, controlset.TexturedRowControlWidth());
          m_own_has_texture_slots |= controlset.HasTexturing();
        }
      }
      // align the texturing spacer to the common width of this section
      foreach (var row in m_aRows)
      {
        var controlset = row.ControlSet();
        // Every row's spacer gets the section's widest textured control, so the controls after the
        // texture slots line up.
        if (controlset != null)
          controlset.SetControlSpacerWidth(m_own_textured_control_width);
      }
      UpdateSharedLabelColumn();
    }

    /// Finds the automatic sections held by the nearest collapsible section
    /// holder, including this one
    private List<RdkUIContentAutomaticSection> SectionsSharingLabelColumn()
    {
      var sections = new List<RdkUIContentAutomaticSection>();
      // Walks up the ancestors and stops at the first holder, so only sections under that holder
      // share a column; disposed ones are skipped.
      for (Control parent = Parent; parent != null; parent = parent.Parent)
      {
        var holder = parent as ICollapsibleSectionHolder;
        if (holder != null)
        {
          foreach (var section in holder.Sections)
          {
            var automatic = section as RdkUIContentAutomaticSection;
            if (automatic != null && !automatic.disposed)
              sections.Add(automatic);
          }
          break;
        }
      }
      // Adds this section even when it has no holder yet, so a section without a parent still
      // sizes its own labels.
      if (!sections.Contains(this))
        sections.Add(this);
      return sections;
    }

    private void UpdateSharedLabelColumn()
    {
      // Takes the largest values over all sharing sections, e.g. own widths 90 and 130 give 130 to
      // both. Sections whose shared values already match keep their controls untouched, but this
      // section is always reapplied.
      var sections = SectionsSharingLabelColumn();
      var label_width = 0;
      var textured_width = 0;
      var has_texture_slots = false;
      foreach (var section in sections)
      {
        label_width = Math.Max(label_width, section.m_own_label_width);
        textured_width = Math.Max(textured_width, section.m_own_textured_control_width);
        has_texture_slots |= section.m_own_has_texture_slots;
      }
      foreach (var section in sections)
      {
        if (section == this ||
          section.m_label_column_width != label_width || section.m_textured_control_width != textured_width || section.m_has_texture_slots != has_texture_slots)
        {
          section.m_label_column_width = label_width;
          section.m_textured_control_width = textured_width;
          section.m_has_texture_slots = has_texture_slots;
          foreach (var row in section.m_aRows)
          {
            var controlset = row.ControlSet();
            if (controlset != null)
              controlset.ApplyLabelColumn(true);
          }
        }
      }
    }

    protected override void OnLoadComplete(System.EventArgs e)
    {
      base.OnLoadComplete(e);
      // Repeated once loading completes, when the parent chain and sibling sections are in place.
      UpdateSharedLabelColumn();
    }

    void OnDataChanged(object sender, EventArgs args)
    {
      // Only an empty data type triggers a refresh; the handler is detached meanwhile so changes
      // raised during DisplayData do not re-enter it.
      if (args.DataType == Guid.Empty)
      {
        UnRegisterControlEvents();
        DisplayData();
        RegisterControlEvents();
      }
    }

    public override void DisplayData()
    {
      var crc = 0u;
      var pblock = ViewModel?.ParamBlockReader;
      // Returning before SuspendLayout keeps suspend and resume calls paired.
      if (pblock == null)
        return;

      SuspendLayout();

      lock (m_aRows)
      {
        lock (m_aRows_old)
        {
          // The current rows move to the old list; each one matched by name is removed from it and
          // added back to m_aRows.
          m_aRows_old = new List<RdkUIAutomaticUIRow>(m_aRows);
          m_aRows.Clear();
          if (pblock != null)
          {
            Rhino.Render.DataSources.ParamIterator iterator = pblock.NewIterator();
            if (iterator != null)
            {
              var paramName = "";
              var value = new Variant();
              while (iterator.Next(ref paramName, value))
              {
                var param = pblock.GetParam(paramName);

                // Hidden parameters get no row and add nothing to the checksum.
                if (param != null && !param.IsHidden())
                {
                  //
                  // Find a row in the old list with the specified param
                  // If it is found we can reuse this control
                  //
                  var row = FindRow(paramName, m_aRows_old);
                  if (row != null)
                  {
                    m_aRows_old.Remove(row);
                  }
                  else
                  {
                    row = new RdkUIAutomaticUIRow(this);
                    // Only new rows are subscribed; reused rows keep their existing subscription,
                    // so the handler is not attached twice.
                    row.OnRowChanged += OnRowChanged;
                  }

                  // Only names, in iteration order, feed the checksum, so value changes keep it
                  // the same and take the refresh path.
                  crc += Rhino.RhinoMath.CRC32(crc, System.Text.Encoding.ASCII.GetBytes(paramName));
                  m_aRows.Add(row);
                  // Runs for reused rows too, so they pick up the parameter's current value before
                  // their controls are updated.
                  row.FromParam(param);
                }
              }
              iterator.DeleteThis();
            }
          }

          // Same names in the same order means every row was reused, so only data and enable state
          // are pushed to the existing controls.
          if (crc.Equals(m_layout_crc))
          {
            foreach (RdkUIAutomaticUIRow row in m_aRows)
            {
              TableRow tableRow = new TableRow();
              var controlset = row.ControlSet();
              if (controlset != null)
              {
                row.UpdateControlSet();
              }
            }
          }
          else
          {
            m_main_table = new TableLayout(){ Spacing = new Size(m_space_between_rows, m_space_between_rows), };
            // Any exception while building rows is caught, leaving the table with the rows added
            // before it.
            try
            {
              foreach (RdkUIAutomaticUIRow row in m_aRows)
              {
                TableRow tableRow = new TableRow();
                var controlset = row.ControlSet();
                if (controlset != null)
                {
                  tableRow.Cells.Add(controlset);
                  m_main_table.Rows.Add(tableRow);
                  // Listeners are hooked before the first update.
                  controlset.HookListeners();
                  row.UpdateControlSet();
                }
              }
            }
            catch {}

            // add blank row at end of table
            m_main_table.Rows.Add(null);
            // Runs after the rows hold control sets, since widths are measured from them.
            UpdateLabelColumn();

            m_layout.Content = m_main_table;
          }
          m_layout_crc = crc;
        }
      }

      ResumeLayout();

    }

    private void EnableDisableAllRows()
    {
      foreach (var row in m_aRows)
      {
        // Reapplies each row's stored enable state, for instance after a commit that may affect
        // other parameters.
        row.UpdateMasterEnable();
      }
    }

    void OnRowChanged(object sender, RowChangedEventArgs e)
    {
      var paramName = "";
      if (e.Row != null)
        paramName = e.Row.ParamName();

      if (e.Text.Equals(""))
      {
        // A using block tolerates a null resource, so the commit still runs without a view model's
        // undo helper.
        using (ViewModel?.NewUndoHelper(paramName + " changed"))
        {
          CommitRowValue(e.Row);
          EnableDisableAllRows();
        }
      }
      else if (e.Text.Equals("Value"))
      {
        CommitRowValue(e.Row);
      }
      else if (e.Text.Equals("OnBeginChange"))
      {
        // Held until "OnEndChanged" disposes it, so the "Value" commits in between share one undo
        // step.
        m_undo = new InternalRdkViewModel.NewUndoRecord(paramName + " changed", ViewModel);
      }
      else if (e.Text.Equals("OnEndChanged"))
      {
        m_undo?.Dispose();
      }
    }

    public override void OnViewModelActivated(object sender, System.EventArgs e)
    {
      base.OnViewModelActivated(sender, e);
      DisplayData();
    }

    public override void ViewModelChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      base.ViewModelChanged(sender, e);
      DisplayData();
    }

    public override void UpdateView(uint flags)
    {
      // The view model refreshes its hidden state first, then the section rebuilds or updates its
      // rows.
      ViewModel?.DisplayData();
      DisplayData();
    }

    public override void HookViewModel()
    {
      base.HookViewModel();

      lock (m_aRows)
      {
        foreach (var row in m_aRows)
        {
          var controlset = row.ControlSet();
          controlset?.HookListeners();
        }
      }
    }
    public override void UnHookViewModel()
    {
      base.UnHookViewModel();

      lock (m_aRows)
      {
        foreach (var row in m_aRows)
        {
          var controlset = row.ControlSet();
          controlset?.UnHookListeners();
        }
      }
    }

    /// <summary>
    /// Matches by exact, case-sensitive name, skipping null entries; returns the first match or
    /// null.
    /// </summary>
    public RdkUIAutomaticUIRow FindRow(string sParamName, List<RdkUIAutomaticUIRow> aRows)
    {
      for (var i = 0; i < aRows.Count; i++)
      {
        var row = aRows[i];

        if (row != null)
        {
          if (sParamName.Equals(row.ParamName()))
          {
            return row;
          }
        }
      }
      return null;
    }

    private InternalRdkViewModel.NewUndoRecord m_undo;

    public void CommitRowValue(RdkUIAutomaticUIRow row)
    {
      // Does nothing without a view model or row; the control's value is then not written.
      if (ViewModel == null || row == null)
        return;


      var writer = ViewModel.ParamBlockWriter;
      if (writer != null)
      {
        // A name missing from the writable block leaves it unchanged, but the commit below still
        // runs.
        var p = writer.GetParam(row.ParamName());
        p?.SetValue(row.Value());
      }

      ViewModel.Commit(DataSource.ProviderIds.ParamBlock);
    }
  }
}
