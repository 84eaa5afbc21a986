/*
 * Builds a dialog that lists snapshot clients as checkboxes, grouped into collapsible sections by
 * category, with a three-state Select All box. The clients' name, category, Id and state are
 * copied into SnapShotUIItem records sorted by category then name, and each record gets one
 * CustomCheckBox. Item, section and Select All boxes keep each other in step: each handler updates
 * the records and then recomputes the other boxes with their handlers detached, so setting Checked
 * from code does not re-enter a handler. The states go back to the clients only in OnClosed, and
 * only when the dialog closed through the OK/Apply button.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Rhino.UI;
using Eto.Drawing;
using Eto.Forms;
using System.Linq;
using RDK.Panels.Snapshots;
using Rhino.Runtime;
using Rhino.UI.Controls;
using Rhino.Render;
using Rhino.FileIO;
using Rhino;

namespace RDK.Panels.Snapshots
{
  class SnapShotsSaveRestoreDlg : Dialog<bool>
  {
    /// <summary>
    /// Save and Edit only choose the prefix of each section's settings tag; the eSnapshots names
    /// are aliases with the same values.
    /// </summary>
    public enum UiMmode
    {
      Save = 1,
      Edit = 2,
      eSnapshotsSave = Save,
      eSnapshotsRestore = Edit,
    }

    #region Snapshotsbackend stuff

    /// <summary>
    /// Clients are read once in CreateSections and written back in OnClosed.
    /// </summary>
    private SnapShotsClientDataArray m_snapshotsclient_array;

    #endregion

    #region UI stuff
    Panel m_content;

    /// <summary>
    /// Working states, sorted by category then name; OnClosed copies them back to the clients.
    /// </summary>
    List<SnapShotUIItem> m_ui_list_ordered;
    /// <summary>
    /// One box per record in the same sorted order; Caption ties each box to its section.
    /// </summary>
    List<CustomCheckBox> m_checkbox_list;
    /// <summary>
    /// Sections in creation order, which is ascending category order.
    /// </summary>
    List<SnapShotsSection> m_sections;

    /// <summary>
    /// Three-state so it can show a mix, but a user click that leaves it indeterminate is resolved
    /// in OnSelectAllChanged.
    /// </summary>
    CheckBox m_select_all_cb;

    /// <summary>
    /// Raises OnCheckBoxChecked when a section's own checkbox changes.
    /// </summary>
    EtoCollapsibleSectionHolder m_holder;

    UiMmode m_mode;

    #endregion

    /// <summary>
    /// Order matters: the client array must be stored before InitializeControls builds sections
    /// from it, and InitializeLayout places the buttons and Select All box that InitializeControls
    /// creates.
    /// </summary>
    public SnapShotsSaveRestoreDlg(SnapShotsClientDataArray snapshotsclient_array, UiMmode mode) : base()
    {
      m_mode = mode;
      
      if (RDK_EtoUI.RDK_EtoUIPlugIn.g_bSnapshotsIcon)
      {
        var icon = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.TabSnapshotIco);
        this.Icon = icon;
      }
      
      MinimumSize = new Size(300, 380);
      
      WindowState = WindowState.Normal;
      Title = Rhino.UI.Localization.LocalizeString("Snapshots", 221);
      
      m_snapshotsclient_array = snapshotsclient_array;

      Resizable = true;
      // Result starts false, so closing by the window frame or Cancel leaves the clients untouched
      // in OnClosed.
      Result = false;
      InitializeControls();
      InitializeLayout();
    }

    void InitializeControls()
    {
      m_content = new Panel();
      CreateSections();

      var ok_button = new Button();
      // The label reads OK on Windows and Apply on other platforms.
      ok_button.Text = HostUtils.RunningOnWindows ? Localization.LocalizeString("OK", 222) : Localization.LocalizeString("Apply", 223);
      DefaultButton = ok_button;

      // Close(true) sets Result, which OnClosed checks before writing states back.
      DefaultButton.Click += (sender, e) =>
      {
        Close(true);
      };

      var cancel_button = new Button();
      cancel_button.Text = Localization.LocalizeString("Cancel", 224);
      
      AbortButton = cancel_button;

      AbortButton.Click += (sender, e) =>
      {
        Close(false);
      };

      m_select_all_cb = new CheckBox() 
      { 
        Text = Localization.LocalizeString("Select All", 225), 
        ThreeState = true 
      };
    }

    /// <summary>
    /// Copies every item state back by Id when the dialog was confirmed; any client with no
    /// matching Id is left as it was.
    /// </summary>
    protected override void OnClosed(EventArgs e)
    {
      base.OnClosed(e);
      // Result is true only after Close(true) from the default button.
      if (!Result)
        return;
      for (int ii = 0; ii < m_snapshotsclient_array.Count(); ii++)
      {
        var snapshotclient = m_snapshotsclient_array.At(ii);
        foreach (var uiitem in m_ui_list_ordered)
        {
          if (uiitem.Id == snapshotclient.Id())
          {
            snapshotclient.SetState(uiitem.State);
            break;
          }
        }
      }
    }

    protected override void OnClosing(CancelEventArgs e)
    {
      base.OnClosing(e);

      // Pairs with RestorePosition, which a caller can use to put the window back where it was.
      this.SavePosition();

    }

    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);
    }

    void InitializeLayout()
    {
      var bottompanel = new TableLayout();
      bottompanel.Spacing = new Size(5, 5);

      // Windows puts OK before Cancel, other platforms put Cancel before Apply; the stretching
      // empty cell pushes the buttons to the right.
      if (HostUtils.RunningOnWindows)
      {
        bottompanel.Rows.Add(new TableRow(
          m_select_all_cb,
          new TableCell(null, true),
          DefaultButton,
          AbortButton
        ));
      }
      else
      {
        bottompanel.Rows.Add(new TableRow(
          m_select_all_cb,
          new TableCell(null, true),
          AbortButton,
          DefaultButton
        ));
      }

      // The row holding the sections scales, so spare height goes to the list and not to the
      // buttons.
      Content = new TableLayout
      {
        Padding = new Padding(10),
        Spacing = new Size(5, 5),
        Rows =
        {
          new TableRow{ ScaleHeight = true, Cells = {m_content }},
          bottompanel
        }
      };

      this.UseRhinoStyle();

      // The handler is attached before SetSelectAllStateInitial, which detaches it while it sets
      // the first value so that no records are overwritten.
      m_select_all_cb.CheckedChanged += OnSelectAllChanged;

      SetSelectAllStateInitial();
    }

    /// <summary>
    /// Gives every record whose Category equals the section box's caption that box's state, and
    /// ticks the matching item boxes. All handlers are off meanwhile, so OnCheckBoxChanged does not
    /// run once per box. Select All is recomputed at the end, with the handlers back on.
    /// </summary>
    void OnSectionCheckBoxChanged(object sender, EventArgs e)
    {
      UnRegisterCheckBoxEvents();

      var sectioncheckbox = (SectionCheckBox)sender;
      var section = sectioncheckbox.Caption;
      var state = sectioncheckbox.CheckBox.Checked;

      foreach (var uiitem in m_ui_list_ordered)
      {
        if (uiitem.Category == section)
        {
          // Same mapping as the other handlers: null becomes Indeterminate, true becomes Enabled,
          // false becomes Disabled.
          eSnapshotClientState final_state = eSnapshotClientState.Disabled;
          if (state == null)
            final_state = eSnapshotClientState.Indeterminate;
          if (state == true)
            final_state = eSnapshotClientState.Enabled;
          if (state == false)
            final_state = eSnapshotClientState.Disabled;

          uiitem.State = final_state;
        }
      }

      foreach (var checkbox in m_checkbox_list)
      {
        if (checkbox.Caption.Equals(section))
        {
          checkbox.Checked = state;
        }
      }

      RegisterCheckBoxEvents();
      SetSelectAllState();
    }

    /// <summary>
    /// Reads the clients into records, sorts them, and starts a new section whenever the category
    /// changes while walking the sorted list.
    /// </summary>
    void CreateSections()
    {
      var ui_list = new List<SnapShotUIItem>();
      m_ui_list_ordered = new List<SnapShotUIItem>();
      m_checkbox_list = new List<CustomCheckBox>();
      m_sections = new List<SnapShotsSection>();

      for (int ii = 0; ii < m_snapshotsclient_array.Count(); ii++)
      {
        var client = m_snapshotsclient_array.At(ii);
        var item = new SnapShotUIItem();
        item.Name = client.Name();
        item.Category = client.Category();
        item.Id = client.Id();
        item.State = client.GetState();

        ui_list.Add(item);
      }

      // Sorting makes equal categories adjacent, so one pass groups them; for example, categories
      // B, A, B come out as A, B, B and make two sections.
      var ordered = ui_list.OrderBy(x => x.Category).ThenBy(x => x.Name);

      // The first item always opens a section, even when its category is empty.
      var current_section = "";
      SnapShotsSection section = null;
      m_holder = new EtoCollapsibleSectionHolder() { UseCheckBoxes = true };
      m_holder.OnCheckBoxChecked += new EtoCollapsibleSectionHolder.OnCheckboxCheckedHandler(OnSectionCheckBoxChanged);

      TableLayout checkbox_layout = null;
      foreach (var item in ordered)
      {
        m_ui_list_ordered.Add(item);
        
        // A change of category first stores the finished section and then starts a new one, with
        // its own layout, holding this item's box.
        if (section == null || current_section.Equals(item.Category) == false)
        {
          if (section != null)
          {
            m_sections.Add(section);
          }
          section = new SnapShotsSection();
          section.Title = new Rhino.UI.LocalizeStringPair(item.Category, item.Category);
          section.InitExpanded = true;

          // Each mode and category gets its own tag, for example "SnapShotsSave-" plus the
          // category text.
          var sectionTag = m_mode == UiMmode.Save ? "SnapShotsSave-" : "SnapShotsEdit-";
          section.SetSettingsTag = sectionTag + item.Category;

           checkbox_layout = new TableLayout() { Spacing = new Size(5, 5) };
          section.Content = checkbox_layout;
          var cb = new CustomCheckBox();
          cb.Id = item.Id;
          // The caption's local text is the category, which is what the section handlers compare
          // against.
          cb.Caption = section.Caption.Local;
          cb.Text = item.Name;

          // A state other than these three leaves Checked at the box default. Values are set
          // before CheckedChanged is attached below, so they do not raise OnCheckBoxChanged.
          if (item.State == eSnapshotClientState.Enabled)
          {
            cb.Checked = true;
          }
          if (item.State == eSnapshotClientState.Disabled)
          {
            cb.Checked = false;
          }
          if (item.State == eSnapshotClientState.Indeterminate)
          {
            cb.Checked = null;
          }

          m_checkbox_list.Add(cb);

          checkbox_layout.Rows.Add(cb);

          current_section = item.Category;
        }
        else
        {
          var cb = new CustomCheckBox();
          cb.Id = item.Id;
          cb.Caption = section.Caption.Local;
          cb.Text = item.Name;

          if (item.State == eSnapshotClientState.Enabled)
          {
            cb.Checked = true;
          }
          if (item.State == eSnapshotClientState.Disabled)
          {
            cb.Checked = false;
          }
          if (item.State == eSnapshotClientState.Indeterminate)
          {
            cb.Checked = null;
          }

          m_checkbox_list.Add(cb);

          checkbox_layout.Rows.Add(cb);
        }

      }

      // Stores the last open section; an empty client array leaves no sections at all.
      if (section != null)
      {
        m_sections.Add(section);
      }

      //register events
      foreach (var item in m_checkbox_list)
      {
        // Attached only after every box has its first value.
        item.CheckedChanged += OnCheckBoxChanged;
      }

      // Add all sections to holder section
      for (int ii = 0; ii < m_sections.Count; ii++)
      {
        var sec = m_sections.ElementAt(ii);
        m_holder.Add(sec);
      }

      m_content.Content = m_holder;
    }

    /// <summary>
    /// Sets each section box from its items with all handlers off; otherwise setting it would fire
    /// OnSectionCheckBoxChanged and overwrite the item states.
    /// </summary>
    void SetAllSectionChecboxValues()
    {
      UnRegisterCheckBoxEvents();
      foreach (var section in m_sections)
      {
        var val = SetSectionCheckBoxState(section);
        var section_checkbox = m_holder.SectionCheckBox(section.Caption.Local);
        section_checkbox.Checked = val;
      }
      RegisterCheckBoxEvents();
    }

    /// <summary>
    /// Returns true when no box in the section is unchecked, false when none is checked, and null
    /// otherwise. Indeterminate boxes count as neither, so [true, null] gives true, [null, null]
    /// gives true, and [true, false] gives null.
    /// </summary>
    bool? SetSectionCheckBoxState(SnapShotsSection section)
    {
      var section_str = section.Caption.Local;
      var set_true = true;
      var set_false = true;

      foreach(var cb in m_checkbox_list)
      {
        if (cb.Caption.Equals(section_str))
        {
          if (cb.Checked == false)
          {
            set_true = false;
            break;
          }
        }
      }
      foreach(var cb in m_checkbox_list)
      {
        if (cb.Caption.Equals(section_str))
        {
          if (cb.Checked == true)
          {
            set_false = false;
            break;
          }
        }
      }
      if (set_true)
      {
        return true;
      }
      if (set_false)
      {
        return false;
      }
      if (!set_true && !set_false)
      {
        return null;
      }
      return false;
    }

    /// <summary>
    /// Handlers are off while every item box is set, so Select All is not recomputed mid-loop. An
    /// indeterminate click resolves to false on Windows and to true elsewhere, so all items end up
    /// either Enabled or Disabled.
    /// </summary>
    void OnSelectAllChanged(object sender, EventArgs e)
    {
      UnRegisterCheckBoxEvents();

      if (m_select_all_cb.Checked == null)
      {
        if (HostUtils.RunningOnWindows)
          m_select_all_cb.Checked = false;
        else
          m_select_all_cb.Checked = true;
      }

      if (m_select_all_cb.Checked == true)
      {
        foreach (var cb in m_checkbox_list)
        {
          cb.Checked = true;
        }
      }

      if (m_select_all_cb.Checked == false)
      {
        foreach (var cb in m_checkbox_list)
        {
          cb.Checked = false;
        }
      }

      foreach(var item in m_ui_list_ordered)
      {
        eSnapshotClientState final_state = eSnapshotClientState.Disabled;
        if (m_select_all_cb.Checked == null)
          final_state = eSnapshotClientState.Indeterminate;
        if (m_select_all_cb.Checked == true)
          final_state = eSnapshotClientState.Enabled;
        if (m_select_all_cb.Checked == false)
          final_state = eSnapshotClientState.Disabled;

        item.State = final_state;
      }

      RegisterCheckBoxEvents();
      // Called after re-registering, since it detaches and reattaches the handlers itself.
      SetAllSectionChecboxValues();
    }

    /// <summary>
    /// Updates the first record with the box's Id, then refreshes Select All and the section boxes.
    /// Item boxes stay attached because only those other boxes are set here.
    /// </summary>
    void OnCheckBoxChanged(object sender, EventArgs e)
    {
      var checkbox = (CustomCheckBox)sender;
      var id = checkbox.Id;

      foreach (var item in m_ui_list_ordered)
      {
        if (item.Id == id)
        {
          eSnapshotClientState final_state = eSnapshotClientState.Disabled;
          if (checkbox.Checked == null)
            final_state = eSnapshotClientState.Indeterminate;
          if (checkbox.Checked == true)
            final_state = eSnapshotClientState.Enabled;
          if (checkbox.Checked == false)
            final_state = eSnapshotClientState.Disabled;

          item.State = final_state;
          break;
        }
      }

      SetSelectAllState();
      SetAllSectionChecboxValues();

    }


    /// <summary>
    /// Uses the same rule as the section boxes, but the assignments run in sequence: when no box is
    /// either checked or unchecked, true is set and then overwritten by false. So an empty list or
    /// all-null boxes end as false, and [true, false] ends as null.
    /// </summary>
    void SetSelectAllState()
    {

      m_select_all_cb.CheckedChanged -= OnSelectAllChanged;

      var set_true = true;
      var set_false = true;
      var indeterminate = false;
      foreach(var cb in m_checkbox_list)
      {
        if(cb.Checked == false)
        {
          set_true = false;
          break;
        }
      }
      foreach(var cb in m_checkbox_list)
      {
        if (cb.Checked == true)
        {
          set_false = false;
          break;
        }
      }

      if (set_true)
      {
        m_select_all_cb.Checked = true;
      }
      if (set_false)
      {
        m_select_all_cb.Checked = false;
      }
      if(!set_true && !set_false)
      {
        indeterminate = true;
      }
      if(indeterminate)
      {
        m_select_all_cb.Checked = null;
      }

      m_select_all_cb.CheckedChanged += OnSelectAllChanged;
    }

    /// <summary>
    /// Same rule as SetSelectAllState but read from the record states, since it runs during layout
    /// before the handlers have changed anything.
    /// </summary>
    void SetSelectAllStateInitial()
    {
      m_select_all_cb.CheckedChanged -= OnSelectAllChanged;

      var set_true = true;
      var set_false = true;
      var indeterminate = false;

      foreach(var clientdata in m_ui_list_ordered)
      {
        if (clientdata.State == eSnapshotClientState.Disabled)
        {
          set_true = false;
          break;
        }
      }

      foreach (var clientdata in m_ui_list_ordered)
      {
        if (clientdata.State == eSnapshotClientState.Enabled)
        {
          set_false = false;
          break;
        }
      }

      if (set_true)
      {
        m_select_all_cb.Checked = true;
      }
      if (set_false)
      {
        m_select_all_cb.Checked = false;
      }
      if (!set_true && !set_false)
      {
        indeterminate = true;
      }
      if (indeterminate)
      {
        m_select_all_cb.Checked = null;
      }

      m_select_all_cb.CheckedChanged += OnSelectAllChanged;
    }

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
    }

    public void RestorePosition()
    {
      EtoExtensions.RestorePosition(this);
    }

    /// <summary>
    /// Caps the window at 80% of the display; for example, a 1920x1080 display limits it to
    /// 1536x864. Zero parts of MinimumSize take the current size, and the section boxes get their
    /// values from their items.
    /// </summary>
    protected override void OnShown(EventArgs e)
    {
      base.OnShown(e);

      var screen = Screen;
      if (screen != null)
          Size = Size.Min(Size, Size.Round(Screen.DisplayBounds.Size * 0.8f));

      var minSize = MinimumSize;
      if (minSize.Height == 0)
          minSize.Height = Size.Height;
      if (minSize.Width == 0)
          minSize.Width = Size.Width;
      MinimumSize = minSize;

      SetAllSectionChecboxValues();
    }

    /// <summary>
    /// Each call should follow UnRegisterCheckBoxEvents; using += on a handler that is still
    /// attached adds it a second time.
    /// </summary>
    private void RegisterCheckBoxEvents()
    {
      m_select_all_cb.CheckedChanged += OnSelectAllChanged;
      m_holder.OnCheckBoxChecked += new EtoCollapsibleSectionHolder.OnCheckboxCheckedHandler(OnSectionCheckBoxChanged);
      m_holder.RegisterSectionCheckBoxes();
      //register events
      foreach (var item in m_checkbox_list)
      {
        item.CheckedChanged += OnCheckBoxChanged;
      }
    }

    private void UnRegisterCheckBoxEvents()
    {
      m_select_all_cb.CheckedChanged -= OnSelectAllChanged;
      // A new delegate for the same method on the same instance compares equal, so -= removes the
      // one added earlier.
      m_holder.OnCheckBoxChecked -= new EtoCollapsibleSectionHolder.OnCheckboxCheckedHandler(OnSectionCheckBoxChanged);
      m_holder.UnRegisterSectionCheckBoxes();
      foreach (var item in m_checkbox_list)
      {
        item.CheckedChanged -= OnCheckBoxChanged;
      }
    }
  }
}
