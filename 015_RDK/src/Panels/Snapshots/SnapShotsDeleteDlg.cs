/*
 * Shows a resizable modal dialog that lists snapshot client data in collapsible sections, one per
 * category, where each trash-bin button unmarks one entry. The constructor copies the incoming
 * array into a working list sorted by category and then name. Every change rebuilds the whole
 * panel from that list, and entries already unmarked are left out. OK may ask for confirmation
 * before closing with true, and Reset rebuilds the list from the incoming array. On close, each
 * item's state is copied back to the client data with the same Id.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Eto;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.Geometry;
using Rhino.Collections;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.ApplicationSettings;
using Rhino.Resources;
using Rhino.Runtime;
using RDK_EtoUI;

namespace RDK.Panels.Snapshots
{
  internal class SnapShotsDeleteDlg : Dialog<bool>
  {
    Button m_btReset;
    Button m_btOK;
    Button m_btCancel;

    /// <summary>
    /// Incoming data; its states are written only in OnClosed, so Reset can rebuild the original
    /// marks from it.
    /// </summary>
    SnapShotsClientDataArray m_snapshotsclient_array;

    Panel m_content;
    /// <summary>
    /// Working copy of the entries, sorted by category then name; trash clicks change states here
    /// and CreateSections reads them.
    /// </summary>
    List<SnapShotUIItem> m_ui_list_ordered = null;
    List<SnapShotsSection> m_sections = null;
    EtoCollapsibleSectionHolder m_holder = null;

    /// <summary>
    /// Set by a trash click and cleared whenever the list is rebuilt from the incoming array; OK
    /// warns only while it is true.
    /// </summary>
    bool m_content_changed = false;

    bool m_events_enabled = false;

    bool m_show_warning = true;

    public SnapShotsDeleteDlg(SnapShotsClientDataArray snapshotsclient_array)
    {
      if (RDK_EtoUIPlugIn.g_bSnapshotsIcon)
      {
        var snapshots_icon = (Icon)Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(ResourceIds.TabSnapshotIco);
        Icon = snapshots_icon;
      }

      this.MinimumSize = new Size(300, 380);
      this.WindowState = WindowState.Normal;
      Title = Localization.LocalizeString("Delete Snapshot Data", 1492);

      m_snapshotsclient_array = snapshotsclient_array;

      // Must run before DisplayData, because CreateSections iterates m_ui_list_ordered.
      CreateItemListFromIncomingArray();

      Resizable = true;
      DisplayData();
      // Default result, so closing by any path other than OK's Close(true) yields false.
      Result = false;
    }

    private void CreateItemListFromIncomingArray()
    {
      // A fresh copy of the incoming states means no pending deletions, which is why Reset also
      // clears this flag.
      m_content_changed = false;

      List<SnapShotUIItem> uiItems = new List<SnapShotUIItem>();
      m_ui_list_ordered = new List<SnapShotUIItem>();

      for (int i = 0; i < m_snapshotsclient_array.Count(); ++i)
      {
        SnapShostClientData client_data = m_snapshotsclient_array.At(i);

        SnapShotUIItem ui_item = new SnapShotUIItem();
        ui_item.Name = client_data.Name();
        ui_item.Category = client_data.Category();
        ui_item.Id = client_data.Id();
        ui_item.State = client_data.GetState();

        uiItems.Add(ui_item);
      }

      // Example: (B, x), (A, z), (A, y) become (A, y), (A, z), (B, x), so equal categories are
      // adjacent, which CreateSections needs for grouping.
      var orderedSnapshots = uiItems.OrderBy(x => x.Category).ThenBy(x => x.Name);
      foreach (SnapShotUIItem item in orderedSnapshots)
      {
        m_ui_list_ordered.Add(item);
      }
    }

    void DisplayData()
    {
      // Rebuilds every control and the whole layout from scratch, which is why the trash-bin and
      // Reset handlers call this after each change.
      UnRegisterEvents();

      InitializeControls();
      InitializeLayout();
      EnableDisableControls();

      RegisterEvents();
    }

    void InitializeControls()
    {
      m_content = new Panel();
      CreateSections();

      m_btReset = new Button() { Text = Localization.LocalizeString("Reset", 1493), ImagePosition = ButtonImagePosition.Left };
      m_btReset.Click += OnResetButtonClick;
      // Dark mode always uses the dark icon; on Windows outside dark mode the choice follows the
      // text color's brightness.
      if (HostUtils.RunningInDarkMode)
      {
        m_btReset.Image = Icon.FromResource("RDK.Resources.Reset_Snapshot_darkmode.ico").WithSize(16, 16);
      }
      else
      {
        if (HostUtils.RunningOnWindows)
        {
          // Brightness below 0.5 means dark text, so the normal icon is used; light text gets the
          // dark-mode icon.
          float brightness = AppearanceSettings.GetPaintColor(PaintColor.TextEnabled).GetBrightness();
          if (brightness < 0.5f)
          {
            m_btReset.Image = Icon.FromResource("RDK.Resources.Reset_Snapshot.ico").WithSize(16, 16);
          }
          else
          {
            m_btReset.Image = Icon.FromResource("RDK.Resources.Reset_Snapshot_darkmode.ico").WithSize(16, 16);
          }
        }
        else
        {
          m_btReset.Image = Icon.FromResource("RDK.Resources.Reset_Snapshot.ico").WithSize(16, 16);
        }
      }

      m_btOK = new Button() { Text = Localization.LocalizeString("OK", 1494) };
      m_btOK.Click += OnOkButtonClick;

      m_btCancel = new Button() { Text = Localization.LocalizeString("Cancel", 224) };
      // Cancel closes with false; OnClosed still runs afterwards.
      m_btCancel.Click += (sender, e) => { Close(false); };
    }

    /// <summary>
    /// Get/Set if warning should be shown
    /// </summary>
    public bool ShowWarning
    {
      get
      {
        return m_show_warning;
      }

      set
      {
        m_show_warning = value;
      }
    }

    // pops up warning dlg when ok button is clicked and content has been changed
    private void OnOkButtonClick(object sender, EventArgs e)
    {
      // Confirmation is asked only when warnings are on and at least one entry was unmarked;
      // otherwise OK closes at once.
      if(ShowWarning)
      {
        if (m_content_changed)
        {
          Icon warning_icon = (Eto.Drawing.Bitmap.FromResource("RDK.Resources.warning128_128.png")).WithSize(64, 64);
          string caption = Localization.LocalizeString("Snapshot Data Deletion", 1495);
          string msg = Localization.LocalizeString("This action will permanently delete data from your Snapshot(s). Do you want to continue?", 1496);
          SnapShotsNeverShowAgainMsgDlg dlg = new SnapShotsNeverShowAgainMsgDlg(caption, msg, warning_icon);
          bool delete_changes = dlg.ShowModal(this);
          // Updated even when the user declines, so a never-show-again choice is kept either way
          // and handed back to the caller.
          ShowWarning = !dlg.NeverShowAgain;
          // Declining leaves this dialog open with its unmarked entries intact.
          if (false == delete_changes)
            return;
        }
      }
      Close(true);
    }

    void OnResetButtonClick(object sender, EventArgs e)
    {
      // Discards all trash-bin changes by recopying the incoming states, then rebuilds the
      // sections.
      CreateItemListFromIncomingArray();
      DisplayData();
    }

    protected override void OnClosed(EventArgs e)
    {
      base.OnClosed(e);

      // back propergate states to original data
      for (int i = 0; i < m_snapshotsclient_array.Count(); ++i)
      {
        SnapShostClientData client_data = m_snapshotsclient_array.At(i);
        foreach (var item in m_ui_list_ordered)
        {
          // The first item with this Id wins; client data with no matching item keeps its state.
          if (item.Id == client_data.Id())
          {
            client_data.SetState(item.State);
            break;
          }
        }
      }
    }

    protected override void OnClosing(CancelEventArgs e)
    {
      base.OnClosing(e);
      // Saves position while closing; RestorePosition is called by the caller before the dialog is
      // shown.
      this.SavePosition();
    }

    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);
    }

    void InitializeLayout()
    {
      TableLayout btLayout = new TableLayout();
      btLayout.Spacing = new Size(5, 5);
      if (HostUtils.RunningOnWindows)
      {
        // On Windows, OK comes before Cancel. The empty scaling cell pushes both buttons to the
        // right, away from Reset.
        btLayout.Rows.Add(new TableRow(
          m_btReset, new TableCell(null, true),
          m_btOK, m_btCancel)
      );
      }
      else
      {
        // Other platforms place Cancel before OK.
        btLayout.Rows.Add(new TableRow(
          m_btReset, new TableCell(null, true),
          m_btCancel, m_btOK)
      );
      }

      // ScaleHeight gives the section panel all extra height when the dialog is resized.
      Content = new TableLayout()
      {
        Padding = new Padding(10), Spacing = new Size(5, 5),
        Rows =
            {
              new TableRow(m_content) { ScaleHeight = true },
              btLayout
            }
      };

      EtoExtensions.UseRhinoStyle(this);
    }

    void OnTrashbinButtonClicked(object sender, EventArgs e)
    {
      TrashBinButton button = sender as TrashBinButton;
      if (null == button)
        return;

      // UserData holds the section caption's local text. A match therefore needs it to equal the
      // item's Category as well as the Id.
      string cat = button.UserData;
      foreach (var item in m_ui_list_ordered)
      {
        if (item.Category == cat && item.Id == button.Id)
        {
          // An unmarked item is skipped by CreateSections, so after the rebuild its button
          // disappears.
          item.State = eSnapshotClientState.eNotMarked;
          m_content_changed = true;
          break;
        }
      }

      DisplayData();
    }

    void CreateSections()
    {
      // The null starting section makes the first item begin a new section, even when that
      // item's category is itself empty.
      string lastCat = "";
      SnapShotsSection currentSection = null;

      m_holder = new EtoCollapsibleSectionHolder();
      m_holder.UseCheckBoxes = false;
      m_sections = new List<SnapShotsSection>();
      TableLayout list_layout = null;
      foreach (SnapShotUIItem item in m_ui_list_ordered)
      {
        // Entries already unmarked get no button at all.
        if (eSnapshotClientState.eNotMarked != item.State)
        {
          // Starts a section whenever the category differs from the previous shown item. Example:
          // categories A, A, B give two sections, the first with two rows.
          if (null == currentSection || false == lastCat.Equals(item.Category))
          {
            // finalize the previous section
            if (null != currentSection)
            {
              m_sections.Add(currentSection);
            }

            // start a new section
            currentSection = new SnapShotsSection();
            currentSection.Title = new LocalizeStringPair(item.Category, item.Category);
            currentSection.InitExpanded = true;
            // One settings tag per category, so each section's stored expand state is kept apart.
            currentSection.SetSettingsTag = "SnapShotsDelete-" + item.Category;

            list_layout = new TableLayout();
            list_layout.Spacing = new Size(5, 5);
            currentSection.Content = list_layout;

            TrashBinButton button = new TrashBinButton() { Label = item.Name, Id = item.Id, UserData = currentSection.Caption.Local };
            button.OnTrashBinClickEvent += OnTrashbinButtonClicked;
            list_layout.Rows.Add(new TableRow(
              button
              )
            );
            lastCat = item.Category;
          }
          else
          {
            TrashBinButton button = new TrashBinButton() { Label = item.Name, Id = item.Id, UserData = currentSection.Caption.Local };
            button.OnTrashBinClickEvent += OnTrashbinButtonClicked;
            list_layout.Rows.Add(new TableRow(
              button
              )
            );
          }
        }
      }

      // Flushes the last open section. If every entry is unmarked, no section exists and the
      // holder stays empty.
      if (null != currentSection)
      {
        m_sections.Add(currentSection);
      }

      for (int index = 0; index < m_sections.Count; ++index)
      {
        var section = m_sections.ElementAt(index);
        m_holder.Add(section);
      }

      m_content.Content = m_holder;
    }

    void EnableDisableControls()
    {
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
      if (null != Screen)
      {
        // Caps the size at 80% of the screen. For example, on 1920×1080 the limit is 1536×864, and
        // a smaller dialog keeps its size.
        var s = Size.Min(Size, Size.Round(Screen.DisplayBounds.Size * .8f));
        this.Size = s;
      }

      Size minsize = this.MinimumSize;
      // A zero minimum dimension is replaced by the current size, so the dialog can't shrink below
      // its shown size in that direction.
      if (0 == minsize.Height)
      {
        minsize.Height = Size.Height;
      }
      if (0 == minsize.Width)
      {
        minsize.Width = Size.Width;
      }
      this.MinimumSize = minsize;
    }

    void RegisterEvents()
    {
      // These two methods only flip m_events_enabled; DisplayData brackets each rebuild with the
      // pair.
      if (false == this.m_events_enabled)
      {
        this.m_events_enabled = true;
      }
    }

    void UnRegisterEvents()
    {
      if (this.m_events_enabled)
      {
        this.m_events_enabled = false;
      }
    }
  }

}
