/*
 * Modal dialog that lists child slots by display name and returns the internal name of the slot
 * the user picks in ChildSlotName. The caller passes two parallel string arrays, where entry i of
 * the display names matches entry i of the slot names, and a caption used as the header of the
 * only column. The constructor fills the list and preselects the first row. Event handlers are
 * attached only once the dialog has loaded and removed on unload, with m_hook preventing double
 * registration. Selection changes update a pending slot name, and only OK copies it to
 * ChildSlotName before closing with true, while Cancel closes with false.
 */
#region Using

using Eto.Forms;
using RDK.DataSources;
using Rhino.Runtime;
using Rhino.UI;
using System;
using System.Runtime.InteropServices;
using Eto.Drawing;
using Rhino;
using Color = Rhino.Display.Color4f;

#endregion Using

namespace RDK.Panels.ChooseChildSlot
{

  /// <summary>
  ///   dialog to choose child a slot
  /// </summary>
  [Guid("56059750-504B-4EFA-AC58-637E456FAF93")]
  // This whole class was going to just be a simple picklist, but the easiest way to auto-size and stuff is with the grid.
  class ChooseChildSlotDlg : RdkDialog
  {
    #region m_variables
    private TreeGridView m_list;

    /// <summary>
    /// True while the list and button handlers are attached; guards against adding or removing them
    /// twice.
    /// </summary>
    private bool m_hook;

    private readonly string m_Caption;

    private readonly StringArray m_DisplayNames;
    private readonly StringArray m_ChildSlotNames;

    // the currently selected names
    private string m_SelectedCSN;

    #endregion

    #region params

    /// <summary>
    ///   public child slot name property that returns the slot chosen by the user
    /// </summary>
    public string ChildSlotName { get; set; }
    #endregion

    /// <summary>
    /// For the Rhino window manager, each panel needs a unique ID
    /// </summary>
    public static Guid PanelId { get { return typeof(ChooseChildSlotDlg).GUID; } }

    /// <summary>
    /// Use this instead of the default ctor we needed child slots
    /// </summary>
    /// <param name="displayNames">The names a user reads</param>
    /// <param name="childSlotNames">The names the RDK uses behind the scenes</param>
    /// <param name="caption">String to tell the user to choose something</param>
    public ChooseChildSlotDlg(StringArray displayNames, StringArray childSlotNames, string caption)
    {
      m_DisplayNames = displayNames;
      m_ChildSlotNames = childSlotNames;
      m_Caption = caption;

      // Components must exist before layout, because InitializeLayout places m_list and the
      // buttons created there.
      InitializeComponents();
      InitializeLayout();

      // Handlers are attached on LoadComplete rather than here, so the preselection made during
      // construction does not call OnSelChangedList.
      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }

    /// <summary>
    ///   Make all of the labels, input controls, etc for the dialog
    /// </summary>
    private void InitializeComponents()
    {
      WindowState = WindowState.Normal;
      Title = Localization.LocalizeString("Choose target child slot", 357);
      Resizable = true;
      // Result starts false, so a close without OK reports false.
      Result = false;
      MinimumSize = new Size(260, 200);

      // the list
      m_list = new TreeGridView
      {
        ShowHeader = true,
        AllowMultipleSelection = false,
        AllowColumnReordering = false,
        GridLines = GridLines.None,
        Border = BorderType.None
      };

      // The cell binds only to DisplayName; the slot name travels with each row in
      // ListTreeGridItem.ChildSlotName.
      m_list.Columns.Add(new GridColumn { Width = 230, Editable = false, HeaderText = m_Caption, DataCell = new ImageTextCell { TextBinding = Binding.Property<ListTreeGridItem, string>(r => r.DisplayName) } });

      var data = new TreeGridItemCollection();


      // Both arrays are read with the same index, so childSlotNames needs at least as many entries
      // as displayNames.
      int count = m_DisplayNames.Count();
      if (count > 0)
      {
        for (int i = 0; i < count; ++i)
        {
          ListTreeGridItem item = new ListTreeGridItem(m_DisplayNames.At(i), m_ChildSlotNames.At(i));
          data.Add(item);
        }

        m_list.DataStore = data;

        // Preselect first item
        m_list.SelectRow(0);
        // Set directly because no selection handler is attached yet; with an empty list it stays
        // null, and OK would then return null.
        m_SelectedCSN = m_ChildSlotNames.At(0);
      }

      // Windows labels the confirm button OK, other platforms label it Apply.
      DefaultButton = new Button
      {
        Text = HostUtils.RunningOnWindows
          ? Localization.LocalizeString("OK", 222)
          : Localization.LocalizeString("Apply", 223)
      };
      AbortButton = new Button { Text = Localization.LocalizeString("Cancel", 224) };
    }

    /// <summary>
    /// Set up control layout
    /// </summary>
    private void InitializeLayout()
    {
      var controlLayout = new TableLayout { Spacing = new Size(5, 5) };
      if (HostUtils.RunningOnWindows)
      {
        // The null cell scales to fill the row and pushes the buttons right; Windows puts the
        // confirm button first, other platforms put it last.
        controlLayout.Rows.Add(new TableRow(new TableCell(null, true), DefaultButton, AbortButton));
      }
      else
      {
        controlLayout.Rows.Add(new TableRow(new TableCell(null, true), AbortButton, DefaultButton));
      }

      var layout = new TableLayout
      {
        Padding = new Padding(5),
        Spacing = new Size(5, 5),
        Rows =
        {
          new TableRow
          {
            // Only the list row scales vertically, so resizing grows the list while the button row
            // keeps its height.
            ScaleHeight=true,
            Cells =
            {
              m_list
            }
          },
          controlLayout
        }
      };
      Content = layout;
    }


    /// <summary>
    /// Called when the selection changes.  Updates the private member
    /// but doesn't change the observableProperty.   Just sets an
    /// internal flag to enabled the OK button.   The OK button event
    /// updates the observable property with the user's selections.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnSelChangedList(object sender, EventArgs e)
    {
      // Multiple selection is off, so only the first selected item matters; a cleared selection
      // leaves the enumerator empty and disables the confirm button.
      var selectEnum = m_list.SelectedItems.GetEnumerator();
      if (selectEnum.MoveNext())
      {
        // got something
        m_SelectedCSN = ((ListTreeGridItem) selectEnum.Current).ChildSlotName;
        DefaultButton.Enabled = true;
      }
      else
        DefaultButton.Enabled = false;  // should never happen

    }

    /// <summary>
    /// On document loaded, attach events
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnLoadComplete(object sender, EventArgs e)
    {
      RegisterControlEvents();
    }

    /// <summary>
    /// On unload, detach events
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnUnLoad(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
    }


    /// <summary>
    ///   Method to RDK update event handlers: sets up UI events to actions
    /// </summary>
    private void RegisterControlEvents()
    {
      if (m_hook == false)
      {
        // Used to listen to changes to list UI to change the structure if our model (material/texture ref)
        m_list.SelectedItemsChanged += OnSelChangedList;
        AbortButton.Click += OnCancelClick;
        DefaultButton.Click += OnOkClick;

        m_hook = true;
      }
    }


    /// <summary>
    ///   Method to RDK update event handlers: dropps UI events to actions
    /// </summary>
    /// <returns></returns>
    private void UnRegisterControlEvents()
    {
      if (m_hook)
      {
        m_list.SelectedItemsChanged -= OnSelChangedList;
        AbortButton.Click -= OnCancelClick;
        DefaultButton.Click -= OnOkClick;

        m_hook = false;
      }
    }


    /// <summary>
    /// Clicked OK, so copy Ui values back to the dialog Property Observer
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnOkClick(object sender, EventArgs e)
    {
      //due to issue with doing grid this way we store the v in another var
      ChildSlotName = m_SelectedCSN;

      // ChildSlotName is assigned before closing, so it is already set when the caller reads the
      // result.
      Close(true);
    }

    private void OnCancelClick(object sender, EventArgs e)
    {
      // Leaves ChildSlotName unchanged.
      Close(false);
    }

    /// <summary>
    /// Row model pairing the visible name with the slot name that OK returns.
    /// </summary>
    public class ListTreeGridItem : TreeGridItem
    {
      public ListTreeGridItem(string displayName, string childSlotName)
      {
        DisplayName = displayName;
        ChildSlotName = childSlotName;
      }

      public string DisplayName { get; set; }
      public string ChildSlotName { get; set; }
    }
  }

}
