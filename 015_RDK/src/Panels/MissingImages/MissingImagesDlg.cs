/*
 * Shows the image files that a Rhino document refers to, either all of them or only the ones that
 * cannot be found. The user can remove, replace, gather, bulk replace or download those
 * references, edit the render contents that use them, and export the list. The constructor builds
 * two parallel lists: file paths from the document, and one existence flag per path. The grid is
 * filled from them once the dialog has loaded. Each action clears the message area, calls into the
 * document or native RDK functions, reports success or failure, then calls CompleteDisplayUpdate
 * to re-read the lists and refresh the grid, usage list and button states. A half-second timer
 * polls the disk for files that appear or vanish, and places one shared hover tip next to the
 * button under the mouse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Render;
using Rhino.Runtime;
using Rhino.Runtime.InteropWrappers;
using Rhino.UI;

using Eto.Forms;
using SaveFileDialog = Eto.Forms.SaveFileDialog;
using OpenFileDialog = Eto.Forms.OpenFileDialog;
using Eto.Drawing;

namespace RDK.Panels.MissingImages
{
  using RenderContent = Rhino.Render.RenderContent;
  /// <summary>
  /// Modal dialog whose Result starts as false. The Continue button closes it with true and the
  /// Abort button with false, so the caller can tell which way the user left.
  /// </summary>
  internal class MissingImagesDlg : RdkDialog
  {
    public enum TextureReportResult
    {
      Abort        = 1,
      Continue     = 2,
      Success      = 3,
      Failure      = 4
    }

    /// <summary>
    /// The constructor casts a plain int to this type, so callers pass 1 or 2. MissingOnly makes
    /// BuildFileList ask the document only for files it cannot find.
    /// </summary>
    public enum TextureReportFilter
    {
      MissingOnly  = 1,
      AllTextures  = 2
    }

    /// <summary>
    /// Cell that shows a left-aligned label whose text is the row's shortened DisplayName and whose
    /// tooltip is the full Filename, both read from the FileListTreeGridItem data context.
    /// </summary>
    private class FileCell : CustomCell
    {
      protected override Control OnCreateCell(CellEventArgs args)
      {
        var label = new Label { TextAlignment = TextAlignment.Left };
        label.BindDataContext((c) => c.Text, (FileListTreeGridItem m) => m.DisplayName);
        label.BindDataContext((c) => c.ToolTip, (FileListTreeGridItem m) => m.Filename);

        return label;
      }

      protected override void OnConfigureCell(CellEventArgs args, Control control)
      {
        base.OnConfigureCell(args, control);
      }
    }

    /// <summary>
    /// One grid row per referenced file. It keeps the full path and a reference to the owning grid,
    /// so DisplayName can shorten the path to fit the grid's current width.
    /// </summary>
    public class FileListTreeGridItem : TreeGridItem
    {
      public FileListTreeGridItem(string fn)
      {
        Filename = fn;
      }

      /// <summary>
      /// On Windows, backslashes are swapped for this character before splitting, so path segments
      /// are always split on a single separator.
      /// </summary>
      private readonly char unix_slash = '/';
      /// <summary>
      /// Must be set before DisplayName is read, because GetDisplayName reads TreeGrid.Width.
      /// DisplayData assigns it to every item it creates.
      /// </summary>
      public TreeGridView TreeGrid { get; set; }
      public string Filename { get; private set; }
      /// <summary>
      /// Recomputed on every read rather than cached, so a grid reload after a resize yields a name
      /// shortened for the new width.
      /// </summary>
      public string DisplayName { get { return GetDisplayName(); } }
      /// <summary>
      /// Pixel width of the string in the default system font, truncated to an int, which is what
      /// the fit test in GetDisplayName compares.
      /// </summary>
      private static int StrWidth(string s)
      {
        return (int)RDK.Utilities.RdkUtilities.MeasureString(s, SystemFonts.Default()).Width;
      }

      /// <summary>
      /// On Windows, rebuilds the path one character at a time with each backslash turned into '/',
      /// e.g. "C:\tex\wood.png" becomes "C:/tex/wood.png". On other platforms the path is returned
      /// unchanged.
      /// </summary>
      private string Normalize(string path)
      {
        if (Rhino.Runtime.HostUtils.RunningOnWindows)
        {
          string s = "";
          for (int i = 0; i < path.Length; i++)
          {
            if ('\\' == path[i])
              s += unix_slash.ToString();
            else
              s += path[i].ToString();
          }
          return s;
        }

        return path;
      }

      /// <summary>
      /// Inverse of Normalize on Windows: every '/' becomes a backslash, so a shortened name such
      /// as "C:/.../wood.png" is shown as "C:\...\wood.png". Other platforms get the input back
      /// unchanged.
      /// </summary>
      private string UnNormalize(string normal_path)
      {
        if (Rhino.Runtime.HostUtils.RunningOnWindows)
        {
          string s = "";
          for (int i = 0; i < normal_path.Length; i++)
          {
            if (unix_slash == normal_path[i])
              s += "\\";
            else
              s += normal_path[i].ToString();
          }
          return s;
        }

        return normal_path;
      }

      /// <summary>
      /// Returns the full Filename while the grid has no width yet. Otherwise it repeatedly cuts
      /// middle segments out of the path and puts "..." in their place, until the text fits inside
      /// the grid width minus 40 pixels or fewer than three segments remain.
      /// </summary>
      private string GetDisplayName()
      {
        // If the control hasn't been parented yet, then don't bother.
        if (0 == TreeGrid.Width)
          return Filename;

        string normalized = Normalize(Filename);

        if (null != TreeGrid)
        {
          const string ellipse = "...";

          while (StrWidth(normalized) > TreeGrid.Width - 40)
          {
            // Splitting again on every pass means an "..." inserted by an earlier pass counts as a
            // segment. The loops below skip it, so only one marker survives.
            string[] tokens = normalized.Split(unix_slash);
            int count = tokens.Length;
            // With one or two segments there is nothing to cut, so the name is accepted even if it
            // is still too wide. This is also what ends the loop.
            if (count < 3)
              break;

            normalized = "";

            // Keep about 60% of the path segments, integer-truncated, and drop the one at index
            // cut_index. For 6 segments, cut_index is 3: segments 0 and 1 are kept, then "...", then segments
            // 4 and 5. Segments 2 and 3 are gone. On each pass the path shrinks by at least one
            // segment.
            int cut_index = ((count * 60) / 100);
            // A cut index above 1 needs at least four segments. With three, cut_index is 1
            // (180/100), so no leading part and no "..." are written and only the last segment is
            // kept: "a/b/c" becomes "c". With four, cut_index is 2, giving "a/.../d".
            if (cut_index > 1)
            {
              for (int i = 0; i < (cut_index - 1); i++)
                if (tokens[i] != ellipse)
                  normalized += tokens[i] + unix_slash;

              normalized += ellipse + unix_slash;
            }

            // Trailing segments after cut_index are appended with separators only between them, so
            // the result never ends in a slash.
            for (int i = (cut_index + 1); i < count; i++)
            {
              if (tokens[i] != ellipse)
              {
                normalized += tokens[i];
                if (i < (count - 1))
                  normalized += unix_slash;
              }
            }
          }
        }

        // Converts the shortened, slash-separated name back to the platform separator before it is
        // displayed.
        return UnNormalize(normalized);
      }
    }

    /// <summary>
    /// Used for both the button icons and the success/failure bitmap in the message area.
    /// </summary>
    private static readonly int IconSize = 24;
    private static readonly int ButtonHeight = 30;

    /// <summary>
    /// Pixel tolerance in OnSizeChangedFileList. A column width within this many pixels of the
    /// target is left alone.
    /// </summary>
    private const int SIZE_CHANGE_THRESHOLD = 2;

    private TreeGridView m_list_files;
    /// <summary>
    /// Each item's text is a user name and its key is a Guid string. OnSelChangedUsageList and
    /// EditContent parse that key back.
    /// </summary>
    private ListBox m_list_usage;
    private ImageView m_icon;
    private Button m_button_remove;
    private Button m_button_replace;
    private Button m_button_search_online;
    private Button m_button_replace_bulk;
    private Button m_button_gather;
    private Button m_button_edit_content;
    private CheckBox m_check_dont_show_again;
    private Button m_button_save_as;
    private Button m_button_copy_all;
    private CheckBox m_check_missing_only;
    private Button m_button_abort;
    private Button m_button_continue;
    private Label m_label_selected;
    private Label m_label_message;
    /// <summary>
    /// Single floating tip shared by all buttons. UpdateTip moves it and sets its text; OnTimer
    /// shows or hides it.
    /// </summary>
    private RDK.Controls.CustomTip m_tip;

    // File data
    private string[] m_file_list;
    /// <summary>
    /// Parallel to m_file_list: entry i is whether file i existed at the last check. Both lists are
    /// rebuilt together by PopulateFileAndExistsLists, so their lengths match.
    /// </summary>
    private List<bool> m_exists_list;
    private TextureReportFilter m_filter;
    /// <summary>
    /// Runtime serial number of the document. Each action looks the document up again and does
    /// nothing if it is gone.
    /// </summary>
    private readonly uint m_doc_sn;

    // Messages to the user
    private string m_Message;
    /// <summary>
    /// Drives OnTimer. It runs only between RegisterControlEvents and UnRegisterControlEvents.
    /// </summary>
    private UITimer m_timer;
    /// <summary>
    /// m_Success and m_Failure can both be true. UpdateIconAndText tests failure last, so the
    /// failure icon wins. Only ClearMessages resets them.
    /// </summary>
    private bool m_Success;
    private bool m_Failure;
    /// <summary>
    /// When false, the Abort button and the "Don't show me this again" box are hidden, leaving
    /// Continue as the only way out.
    /// </summary>
    private readonly bool m_allow_abort;

    /// <summary>
    /// Control the mouse last entered. UpdateTip shows a tip only for the button stored here.
    /// </summary>
    private object m_MouseControl;

    /// <summary>
    /// Controls are created before the layout that places them, and the lists are built before load
    /// so OnLoadComplete can display them. Handlers are attached only in OnLoadComplete, so setting
    /// up the initial state raises none of them.
    /// </summary>
    public MissingImagesDlg(uint doc_sn, int initialFilter, bool bAllowAbort)
    {
      m_doc_sn = doc_sn;
      m_filter = (TextureReportFilter)initialFilter;
      m_allow_abort = bAllowAbort;

      MinimumSize = new Eto.Drawing.Size(480, 440);
      // macOS gets a wider minimum size than the other platforms.
      if (Rhino.Runtime.HostUtils.RunningOnOSX)
      {
        MinimumSize = new Eto.Drawing.Size(570, 440);
      }
      Resizable = true;
      Result = false;
      this.Width = 680;
      WindowStyle = Eto.Forms.WindowStyle.Default;

      InitializeComponents();
      InitializeLayout();
      PopulateFileAndExistsLists();

      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }

    private void InitializeComponents()
    {
      m_timer = new UITimer();
      // Interval is in seconds, so the disk is polled twice a second.
      m_timer.Interval = 0.5;

      m_check_missing_only = new CheckBox { ThreeState = false, Text = Rhino.UI.Localization.LocalizeString("Only show missing image files", 1088) };

      m_check_dont_show_again = new CheckBox { ThreeState = false, Text = Rhino.UI.Localization.LocalizeString("Don't show me this again", 1089) };

      Eto.Drawing.Size size = new Eto.Drawing.Size(IconSize, IconSize);

      m_button_remove = new Button { Height = ButtonHeight, Text = Rhino.UI.Localization.LocalizeString("Remove", 1090), Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_missingImagesDeleteSvg, size) };
      m_button_replace = new Button { Height = ButtonHeight, Text = Rhino.UI.Localization.LocalizeString("Replace...", 1101), Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_missingImagesReplaceSvg, size) };
      m_button_gather = new Button { Height = ButtonHeight, Text = Rhino.UI.Localization.LocalizeString("Gather...", 976), Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_missingImagesGatherSvg, size) };
      m_button_search_online = new Button { Height = ButtonHeight, Text = Rhino.UI.Localization.LocalizeString("Search Online", 1765), Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_missingImagesSearchOnlineSvg, size) };
      m_button_edit_content = new Button { Height = ButtonHeight, Text = " " + Rhino.UI.Localization.LocalizeString("Edit...", 1624) + " ", Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_missingImagesEditSvg, size) };
      m_button_replace_bulk = new Button { Height = ButtonHeight, Text = " " + Rhino.UI.Localization.LocalizeString("Bulk Replace...", 1488) + " ", Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_missingImagesBulkReplaceSvg, size) };
      m_button_copy_all = new Button { Height = ButtonHeight, Text = " " + Rhino.UI.Localization.LocalizeString("Copy All", 1091) + " ", Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_missingImagesCopySvg, size) };
      m_button_save_as = new Button { Height = ButtonHeight, Text = " " + Rhino.UI.Localization.LocalizeString("Save As...", 1632) + " ", Image = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_missingImagesSaveAsSvg, size) };
      m_button_abort = new Button { Height = ButtonHeight, Text = " " + Rhino.UI.Localization.LocalizeString("Abort", 1093) + " " };
      m_button_continue = new Button { Width = 128, Height = ButtonHeight, Text = Rhino.UI.Localization.LocalizeString("Continue", 1094) };

      m_list_files = new TreeGridView();
      m_list_files.ShowHeader = false;
      m_list_files.AllowMultipleSelection = true;
      m_list_files.AllowColumnReordering = false;
      m_list_files.GridLines = GridLines.None;

      // The grid's only column uses this inline cell. Its data context is the FileListTreeGridItem
      // of the row, so the label shows the shortened path with the full path as tooltip.
      CustomCell file_name_cell = new CustomCell
      {
        CreateCell = e =>
        {
          var label = new Label { TextAlignment = TextAlignment.Left };
          label.BindDataContext((c) => c.Text, (FileListTreeGridItem m) => m.DisplayName);
          label.BindDataContext((c) => c.ToolTip, (FileListTreeGridItem m) => m.Filename);
          return label;
        }
      };

      // Although AutoSize is set, OnSizeChangedFileList later sets the column width explicitly to
      // follow the grid width.
      GridColumn file_name_column = new GridColumn
      {
        DataCell = file_name_cell,
        Editable = false,
        AutoSize = true
      };

      m_list_files.Columns.Add(file_name_column);

      m_list_usage = new ListBox { Height = 70 };

      m_tip = new RDK.Controls.CustomTip { Width = 150 };
      m_label_selected = new Label { Text = Rhino.UI.Localization.LocalizeString("Selected image files are used in the following places:", 1095) };
      
      m_icon = new ImageView { Width = 24, Height = 24 };

      m_label_message = new Label();
    }

    /// <summary>
    /// Lays out, top to bottom: the missing-only box; the file grid with a column of action buttons
    /// and the message icon and text; the usage label and list with the Edit button; and the bottom
    /// button row. Only the file grid row takes extra height.
    /// </summary>
    private void InitializeLayout()
    {
      TableLayout message_layout = new TableLayout(
          new TableRow(
            new TableCell(m_icon, false),
            new TableCell(m_label_message, true)
          )
        )
      { Spacing = new Eto.Drawing.Size(4, 0) };

      // The trailing null row soaks up spare height, so the buttons and the message stay stacked
      // at the top of the column.
      TableLayout left_button_layout = new TableLayout(
        new TableRow(m_button_remove),
        new TableRow(m_button_replace),
        new TableRow(m_button_gather),
        new TableRow(m_button_search_online),
        message_layout,
        null
      )
      { Width = 135, Spacing = new Eto.Drawing.Size(0, 6), Padding = new Eto.Drawing.Padding(4, 0) };

      // The trailing null row keeps the Edit button at the top, beside the usage list.
      TableLayout right_button_layout = new TableLayout(
        new TableRow(m_button_edit_content),
        null
      )
      { Width = 128, Spacing = new Eto.Drawing.Size(0, 8), Padding = new Eto.Drawing.Padding(4, 0) };

      TableRow file_list_row = new TableRow(
        new TableCell(m_list_files, true),
        new TableCell(left_button_layout, false)
        ) { ScaleHeight = true };

      TableRow usage_list_row = new TableRow(
        new TableCell(m_list_usage, true),
        new TableCell(right_button_layout, false)
        ) { ScaleHeight = true };

      TableRow button_row = new TableRow(
            new TableCell(m_check_dont_show_again, true),
            new TableCell(m_button_replace_bulk, false),
            new TableCell(m_button_copy_all, false),
            new TableCell(m_button_save_as, false),
            new TableCell(m_button_abort, false),
            new TableCell(m_button_continue, false)
        ) { ScaleHeight = false };

      TableLayout button_layout = new TableLayout(button_row) { Spacing = new Size(5, 0) };

      TableRow label_selected_row = new TableRow(m_label_selected) { ScaleHeight = false };

      TableLayout inner_file_list_layout = new TableLayout { Rows = { file_list_row } };

      TableLayout inner_usage_list_layout = new TableLayout { Spacing = new Size(0, 3), Rows = { label_selected_row, usage_list_row } };

      Content = new TableLayout
      {
        Padding = new Padding(5),
        Spacing = new Size(5, 5),
        Rows =
        {
          new TableRow(new TableCell(m_check_missing_only, true)) { ScaleHeight = false },
          new TableRow(inner_file_list_layout) { ScaleHeight = true },
          new TableRow(inner_usage_list_layout) { ScaleHeight = false },
          new TableRow(button_layout) { ScaleHeight = false }
        }
      };
    }

    /// <summary>
    /// DisplayData must run before EnableDisableControls, which reads the grid's data store.
    /// Handlers are attached last, so the selection and checkbox values set here raise none of
    /// them.
    /// </summary>
    private void OnLoadComplete(object sender, EventArgs e)
    {
      DisplayData();
      EnableDisableControls();

      RegisterControlEvents();
    }

    /// <summary>
    /// Stops the timer and detaches every handler, then empties the usage list.
    /// </summary>
    private void OnUnLoad(object sender, EventArgs e)
    {
      UnRegisterControlEvents();

      DestroyUsageList();
    }

    /// <summary>
    /// Attaches every handler and starts the timer. Each call must be matched by
    /// UnRegisterControlEvents, because attaching twice would make each handler run twice per
    /// event.
    /// </summary>
    private void RegisterControlEvents()
    {
      m_timer.Elapsed += OnTimer;
      m_timer.Start();

      m_check_dont_show_again.CheckedChanged += OnDontChecked;
      m_list_usage.SelectedIndexChanged += OnSelChangedUsageList;
      m_list_usage.MouseDoubleClick += OnDblClkUsageList;
      m_list_files.SelectedItemsChanged += OnSelChangedFileList;
      m_list_files.SizeChanged += OnSizeChangedFileList;

      m_button_remove.Click += OnRemoveButtonClicked;
      m_button_replace.Click += OnReplaceButtonClicked;
      m_button_replace_bulk.Click += OnReplaceBulkButtonClicked;
      m_button_gather.Click += OnGatherButtonClicked;
      m_button_search_online.Click += OnSearchOnlineButtonClicked;
      m_button_edit_content.Click += OnEditContentButtonClicked;
      m_list_files.MouseDoubleClick += OnDblClkImageList;
      m_button_save_as.Click += OnSaveAsButtonClicked;
      m_button_copy_all.Click += OnCopyAllButtonClicked;
      m_check_missing_only.CheckedChanged += OnMissingOnlyChecked;
      m_button_abort.Click += OnAbortButtonClicked;
      m_button_continue.Click += OnContinueButtonClicked;
      
      m_button_remove.MouseEnter += OnMouseEnter;
      m_button_replace.MouseEnter += OnMouseEnter;
      m_button_replace_bulk.MouseEnter += OnMouseEnter;
      m_button_gather.MouseEnter += OnMouseEnter;
      m_button_search_online.MouseEnter += OnMouseEnter;
      m_button_edit_content.MouseEnter += OnMouseEnter;
      m_button_save_as.MouseEnter += OnMouseEnter;
      m_button_copy_all.MouseEnter += OnMouseEnter;
      m_button_continue.MouseEnter += OnMouseEnter;
      m_button_remove.MouseLeave += OnMouseLeave;
      m_button_replace.MouseLeave += OnMouseLeave;
      m_button_replace_bulk.MouseLeave += OnMouseLeave;
      m_button_gather.MouseLeave += OnMouseLeave;
      m_button_search_online.MouseLeave += OnMouseLeave;
      m_button_edit_content.MouseLeave += OnMouseLeave;
      m_button_save_as.MouseLeave += OnMouseLeave;
      m_button_copy_all.MouseLeave += OnMouseLeave;
      m_button_continue.MouseLeave += OnMouseLeave;
    }

    /// <summary>
    /// Stops the timer first, so no poll runs while the handlers are detached, for example during
    /// DisplayUsageData.
    /// </summary>
    private void UnRegisterControlEvents()
    {
      m_timer.Stop();
      m_timer.Elapsed -= OnTimer;

      m_check_dont_show_again.CheckedChanged -= OnDontChecked;
      m_list_usage.SelectedIndexChanged -= OnSelChangedUsageList;
      m_list_usage.MouseDoubleClick -= OnDblClkUsageList;
      m_list_files.SelectedItemsChanged -= OnSelChangedFileList;
      m_list_files.SizeChanged -= OnSizeChangedFileList;

      m_button_replace.Click -= OnReplaceButtonClicked;
      m_button_replace_bulk.Click -= OnReplaceBulkButtonClicked;
      m_button_gather.Click -= OnGatherButtonClicked;
      m_button_search_online.Click -= OnSearchOnlineButtonClicked;
      m_button_edit_content.Click -= OnEditContentButtonClicked;
      m_list_files.MouseDoubleClick -= OnDblClkImageList;
      m_button_save_as.Click -= OnSaveAsButtonClicked;
      m_button_copy_all.Click -= OnCopyAllButtonClicked;
      m_check_missing_only.CheckedChanged -= OnMissingOnlyChecked;
      m_button_abort.Click -= OnAbortButtonClicked;
      m_button_continue.Click -= OnContinueButtonClicked;
      m_button_remove.Click -= OnRemoveButtonClicked;

      m_button_remove.MouseEnter -= OnMouseEnter;
      m_button_replace.MouseEnter -= OnMouseEnter;
      m_button_replace_bulk.MouseEnter -= OnMouseEnter;
      m_button_gather.MouseEnter -= OnMouseEnter;
      m_button_search_online.MouseEnter -= OnMouseEnter;
      m_button_edit_content.MouseEnter -= OnMouseEnter;
      m_button_save_as.MouseEnter -= OnMouseEnter;
      m_button_copy_all.MouseEnter -= OnMouseEnter;
      m_button_continue.MouseEnter -= OnMouseEnter;
      m_button_remove.MouseLeave -= OnMouseLeave;
      m_button_replace.MouseLeave -= OnMouseLeave;
      m_button_replace_bulk.MouseLeave -= OnMouseLeave;
      m_button_gather.MouseLeave -= OnMouseLeave;
      m_button_search_online.MouseLeave -= OnMouseLeave;
      m_button_edit_content.MouseLeave -= OnMouseLeave;
      m_button_save_as.MouseLeave -= OnMouseLeave;
      m_button_copy_all.MouseLeave -= OnMouseLeave;
      m_button_continue.MouseLeave -= OnMouseLeave;

    }

    /// <summary>
    /// Rebuilds the grid from m_file_list, creating a new item per path. The previously selected
    /// row indices are reapplied to the new store, so selection follows row positions, not files.
    /// Also syncs the missing-only box and the window title with m_filter. Does nothing while
    /// m_file_list is null.
    /// </summary>
    private void DisplayData()
    {
      if (null == m_file_list)
        return;

      DestroyUsageList();

      // Captured before the data store is replaced, so the old row positions can be restored
      // below.
      IEnumerable<int> selection = m_list_files.SelectedRows;

      TreeGridItemCollection items = new TreeGridItemCollection();
      foreach (string file_name in m_file_list)
      {
        var li = new FileListTreeGridItem(file_name);
        li.TreeGrid = m_list_files;
        items.Add(li);
      }

      m_list_files.DataStore = items;

      m_list_files.SelectedRows = selection;

      bool showing_missing = TextureReportFilter.MissingOnly == m_filter;
      m_check_missing_only.Checked = showing_missing;
      Title = showing_missing ? Rhino.UI.Localization.LocalizeString("Missing image files", 1096) : Rhino.UI.Localization.LocalizeString("All image files", 1097);
    }

    /// <summary>
    /// Selection buttons need at least one file row selected, and Edit needs a usage row. The
    /// whole-list buttons (Copy All, Save As, Bulk Replace) need at least one row in the grid.
    /// </summary>
    private void EnableDisableControls()
    {
      bool image_list_item_selected = (m_list_files.SelectedItems.Count() > 0);
      m_button_replace.Enabled = image_list_item_selected;
      m_button_remove.Enabled = image_list_item_selected;
      m_button_gather.Enabled = image_list_item_selected;
      m_button_search_online.Enabled = image_list_item_selected;

      bool usage_list_item_selected = (m_list_usage.SelectedIndex >= 0);
      m_button_edit_content.Enabled = usage_list_item_selected;

      // Reads the grid's data store, so DisplayData must already have assigned it.
      bool any_list_items = (m_list_files.DataStore.Count > 0);
      m_button_copy_all.Enabled = any_list_items;
      m_button_save_as.Enabled = any_list_items;
      m_button_replace_bulk.Enabled = any_list_items;

      m_button_abort.Visible = m_allow_abort;
      m_check_dont_show_again.Visible = m_allow_abort;
    }

    /// <summary>
    /// Re-reads the document's file list for the current filter, then checks each path on disk,
    /// keeping both lists index-aligned.
    /// </summary>
    private void PopulateFileAndExistsLists()
    {
      m_file_list = BuildFileList(m_doc_sn, m_filter);
      m_exists_list = BuildExistsList(m_file_list);
    }

    /// <summary>
    /// Lets a caller decide whether to open the dialog without building it. The answer is true only
    /// when the document lists at least one file for the filter. A missing document yields an empty
    /// array, so it gives false.
    /// </summary>
    public static bool WantShowDialog(uint doc_sn, TextureReportFilter filter)
    {
      var file_list = BuildFileList(doc_sn, filter);

      if (null == file_list)
        return false;

      return (0 < file_list.Count());
    }

    /// <summary>
    /// Returns an empty array, not null, when no document has this serial number. Otherwise it
    /// returns the document's embedded-files list, limited to missing files when the filter is
    /// MissingOnly.
    /// </summary>
    internal static string[] BuildFileList(uint doc_id, TextureReportFilter filter)
    {
      string[] file_list = new string[] { };

      RhinoDoc doc = RhinoDoc.FromRuntimeSerialNumber(doc_id);
      if (doc != null)
      {
        bool missing_only = (TextureReportFilter.MissingOnly == filter);
        file_list = doc.GetEmbeddedFilesList(missing_only);
      }

      return file_list;
    }

    /// <summary>
    /// Produces one flag per path, in the same order. Any exception from File.Exists counts as
    /// missing. file_list must not be null, because its Length is read directly.
    /// </summary>
    internal static List<bool> BuildExistsList(string[] file_list)
    {
      List<bool> exists_list = new List<bool>();

      for (int i = 0; i < file_list.Length; i++)
      {
        bool file_exists;
        try
        {
          file_exists = File.Exists(file_list[i]);
        }
        catch (Exception)
        {
          file_exists = false;
        }
        exists_list.Add(file_exists);
      }

      return exists_list;
    }

    private void DestroyUsageList()
    {
      m_list_usage.Items.Clear();
    }

    /// <summary>
    /// Reflects the list from the last populate: true for a null list or zero entries.
    /// </summary>
    public bool FileListIsEmpty()
    {
      if (null == m_file_list)
        return true;

      return (0 == m_file_list.Count());
    }

    /// <summary>
    /// Returns false and changes nothing unless the mouse is over this exact button. Otherwise it
    /// chooses the plural text when more than one file row is selected and a plural text is given,
    /// and appends a localized period if the text does not already end in one. It then places the
    /// tip below or to the right of the button and returns true.
    /// </summary>
    private bool UpdateTip(bool below, Button button, string normalOne, string normalMany = "")
    {
      // Update the tooltip only if the mouse is over the button.
      Button mouse_button = m_MouseControl as Button;
      if (null != mouse_button)
      {
        if (mouse_button != button)
          return false;
      }
      else
        return false;

      const string period_str = ".";

      string s = normalOne;
      int num_items = m_list_files.SelectedItems.Count();
      // An empty normalMany means the button has no plural wording, so the singular text is used
      // at any count.
      if ((num_items > 1) && (normalMany != ""))
        s = normalMany;

      int len = s.Length;
      if ((len > 0) && (s[len - 1] != '.'))
        s += Rhino.UI.Localization.LocalizeString(period_str, 1085); // Don't change the period_str! That's a LocalizeString() key.

      // The button's Location is relative to its parent, so it goes through the parent's
      // PointToScreen to give the tip screen coordinates.
      Eto.Drawing.Point pt = new Eto.Drawing.Point(button.Parent.PointToScreen(button.Location));

      int X_xtra = 8;
      int Y_xtra = 8;
      int X_off = 0;

      // Example on Windows with below set: the tip goes at (pt.X - 6, pt.Y + height + 5). Off
      // Windows, a side tip goes at (pt.X + width + 8, pt.Y).
      if (Rhino.Runtime.HostUtils.RunningOnWindows)
      {
        X_xtra = 3;
        Y_xtra = 5;
        X_off = 6;
      }

      if (below)
        m_tip.Location = new Eto.Drawing.Point(pt.X - X_off, pt.Y + button.Height + Y_xtra);
      else
        m_tip.Location = new Eto.Drawing.Point(pt.X + button.Width + X_xtra, pt.Y);

      m_tip.Text = s;
      return true;
    }

    #region controls

    /// <summary>
    /// Each tick compares the disk with the cached existence flags and rebuilds everything on the
    /// first difference. It then refreshes the hover tip for whichever button the mouse is over.
    /// </summary>
    private void OnTimer(object sender, EventArgs e)
    {
      if (null == m_file_list)
        return;

      if (null == m_exists_list)
        return;

      bool changed = false;

      int num_items = m_file_list.Count();

      // Stops at the first changed flag, because CompleteDisplayUpdate re-reads both lists from
      // the document anyway.
      for (int i = 0; ((i < num_items) && !changed); ++i)
      {
        bool file_exists = File.Exists(m_file_list[i]);

        if (m_exists_list[i] != file_exists)
        {
          m_exists_list[i] = file_exists;
          changed = true;
        }
      }

      if (changed)
      {
        CompleteDisplayUpdate();

        // The rebuilt list can have a different length, and num_items feeds the Continue tip text
        // below.
        if (null != m_file_list)
          num_items = m_file_list.Count();
      }

      // The || chain stops at the first button that took the tip, so the tip ends up describing at
      // most one button.
      bool tip_changed = false;
      tip_changed = tip_changed || UpdateTip(false, m_button_remove, Rhino.UI.Localization.LocalizeString("Remove the selected file reference from the textures without deleting the textures", 1104), Rhino.UI.Localization.LocalizeString("Remove the selected file references from the textures without deleting the textures", 1092));
      tip_changed = tip_changed || UpdateTip(false, m_button_replace, Rhino.UI.Localization.LocalizeString("Browse for a file to replace the selected file", 1179), Rhino.UI.Localization.LocalizeString("Browse for files to replace the selected files", 1180));
      tip_changed = tip_changed || UpdateTip(false, m_button_gather, Rhino.UI.Localization.LocalizeString("Copy the selected file to a folder and update any textures that reference that file", 1615), Rhino.UI.Localization.LocalizeString("Copy all the selected files to a folder and update any textures that reference those files", 1627));
      tip_changed = tip_changed || UpdateTip(false, m_button_search_online, Rhino.UI.Localization.LocalizeString("Search for the selected file in the online library and attempt to download it", 1630), Rhino.UI.Localization.LocalizeString("Search for the selected files in the online library and attempt to download them", 1635));
      tip_changed = tip_changed || UpdateTip(false, m_button_edit_content, Rhino.UI.Localization.LocalizeString("Edit the selected material and texture", 1640));
      tip_changed = tip_changed || UpdateTip(true, m_button_replace_bulk, Rhino.UI.Localization.LocalizeString("Browse for a folder to automatically attempt bulk replacement of all the file references", 1697));
      tip_changed = tip_changed || UpdateTip(true, m_button_copy_all, Rhino.UI.Localization.LocalizeString("Copy all the file names to the clipboard", 1700));
      tip_changed = tip_changed || UpdateTip(true, m_button_save_as, Rhino.UI.Localization.LocalizeString("Save all the file names to a text file", 1701));

      // The Continue tip names how many files are left behind only under the missing-only filter.
      // With three missing files it reads "...without the 3 missing files". With no rows or with
      // all textures shown, it just says the window closes.
      string s = Rhino.UI.Localization.LocalizeString("Close this window", 1702);
      bool missing_only = m_check_missing_only.Checked ?? false;
      if (missing_only)
      {
        if (1 == num_items)
          s = Rhino.UI.Localization.LocalizeString("Close this window and continue without the missing file", 1726);
        else if (num_items > 1)
          s = string.Format(Rhino.UI.Localization.LocalizeString("Close this window and continue without the {0} missing files", 1737), num_items);
      }

      tip_changed = tip_changed || UpdateTip(true, m_button_continue, s);

      // Hidden whenever the mouse is not over one of the buttons listed above; Abort has no tip.
      m_tip.Visible = tip_changed;
    }

    /// <summary>
    /// Passes the opposite of the box: checking "Don't show me this again" calls
    /// SetCheckSupportFilesBeforeRendering(false). An indeterminate (null) state counts as
    /// unchecked, giving true.
    /// </summary>
    private void OnDontChecked(object sender, EventArgs e)
    {
      bool b = !(m_check_dont_show_again.Checked ?? false);
      SupportOptions.SetCheckSupportFilesBeforeRendering(b);
    }

    /// <summary>
    /// Selects the document object whose id is the chosen usage item's key, and redraws only when
    /// that selection succeeded. An empty Guid or an out-of-range index does nothing.
    /// </summary>
    private void OnSelChangedUsageList(object sender, System.EventArgs e)
    {
      int index = m_list_usage.SelectedIndex;

      if (index < 0 || index >= m_list_usage.Items.Count)
        return;

      RhinoDoc doc = RhinoDoc.FromRuntimeSerialNumber(m_doc_sn);
      if (doc == null)
        return;

      // Keys come from Guid.ToString in DisplayUsageData, so they parse back into the same Guid.
      Guid id = Guid.Parse(m_list_usage.Items[index].Key);
      if (Guid.Empty == id)
        return;

      if (doc.Objects.Select(id))
        doc.Views.Redraw();
      EnableDisableControls();
    }

    /// <summary>
    /// Looks up the render content by the selected usage item's id and opens its editor. If Edit
    /// returns a content, it replaces the old one, then the lists are rebuilt and the views
    /// redrawn. A null result changes nothing.
    /// </summary>
    private void EditContent()
    {
      ClearMessages();

      int index = m_list_usage.SelectedIndex;

      if (index < 0 || index >= m_list_usage.Items.Count)
        return;

      Guid id = Guid.Parse(m_list_usage.Items[index].Key);
      if (Guid.Empty == id)
        return;

      RhinoDoc doc = RhinoDoc.FromRuntimeSerialNumber(m_doc_sn);
      if (doc == null)
        return;

      RenderContent content = RenderContent.FromId(doc, id);
      if (content == null)
        return;

      RenderContent new_content = null;
      // Edit and Replace run inside one undo record, so the change undoes as a single step. The
      // record closes when the using block ends.
      using (new Rhino.RhinoDocUndoRecord(doc, Rhino.UI.Localization.LocalizeString("Edit content", 1643)))
      {
        new_content = content.Edit();
        if (new_content != null)
          content.Replace(new_content);
      }

      if (new_content != null)
      {
        CompleteDisplayUpdate();
        doc.Views.Redraw();
      }
    }

    /// <summary>
    /// Order matters: the lists are re-read from the document first, then the grid is rebuilt from
    /// them, then the usage list for the restored selection, and finally the button states, which
    /// depend on both lists.
    /// </summary>
    private void CompleteDisplayUpdate()
    {
      PopulateFileAndExistsLists();
      DisplayData();
      DisplayUsageData();
      EnableDisableControls();
    }

    /// <summary>
    /// Detaches all handlers and stops the timer while the usage list is rebuilt, so clearing and
    /// adding items raises no selection events, then reattaches them. For every selected file,
    /// native code returns the names of its users. The names are collected in one list and the ids
    /// in one shared array, and name i is paired with id i.
    /// </summary>
    private void DisplayUsageData()
    {
      UnRegisterControlEvents();

      DestroyUsageList();

      var selection = m_list_files.SelectedItems;

      if (selection.Count() > 0)
      {
        List<string> file_list = new List<string>();
        foreach (FileListTreeGridItem tli in selection.Cast<FileListTreeGridItem>())
        {
          file_list.Add(tli.Filename);
        }

        var idArray = new SimpleArrayGuid();
        var nameList = new List<string>();
        for (int i = 0; i < file_list.Count; i++)
        {
          // A fresh string array is used per file, and its names are copied into nameList before
          // it is disposed.
          using (var arrayStrings = new ClassArrayString())
          {
            var noPtr = arrayStrings.NonConstPointer();
            UnsafeNativeMethods.Rdk_Doc_ListFileUsers(m_doc_sn, file_list[i], noPtr, idArray.NonConstPointer());
            nameList.AddRange(arrayStrings.ToArray());
          }
        }

        for (int i = 0; i < nameList.Count; i++)
          m_list_usage.Items.Add(nameList[i], idArray[i].ToString());
      }

      RegisterControlEvents();
    }

    /// <summary>
    /// Joins the full path of every row in the grid, each followed by CRLF, skipping empty names.
    /// It uses Filename rather than the shortened DisplayName, and covers whatever the current
    /// filter shows, not just the selection. Returns "" when the grid has no store.
    /// </summary>
    private string ListBoxToString()
    {
      string str = "";

      TreeGridItemCollection items = m_list_files.DataStore as TreeGridItemCollection;

      if (null != items)
      {
        foreach (TreeGridItem item in items)
        {
          string str_item = (item as FileListTreeGridItem).Filename;
          if (!string.IsNullOrEmpty(str_item))
          {
            str += str_item;
            str += "\r\n";
          }
        }
      }

      return str;
    }

    /// <summary>
    /// Points every selected file reference at the one image the user picks. With three rows
    /// selected, all three end up referring to the same file. The success message is set after the
    /// calls, and no per-file result is read. Cancelling the picker changes nothing.
    /// </summary>
    private void Replace()
    {
      ClearMessages();

      var doc = RhinoDoc.FromRuntimeSerialNumber(m_doc_sn);
      if (doc == null)
        return;

      var selection = m_list_files.SelectedItems;
      if (selection.Count() <= 0)
        return;

      List<string> file_list = new List<string>();
      foreach (FileListTreeGridItem tli in selection.Cast<FileListTreeGridItem>())
      {
        file_list.Add(tli.Filename);
      }

      var dlg = new OpenFileDialog();
      var all_extensions = new string[] { ".bmp", ".jpg", ".jpe", ".jpeg", ".png", ".tif", ".tiff", ".tga", ".dds", ".hdr", ".exr" };
      // The first filter combines all the extensions listed after it.
      dlg.Filters.Add(new FileFilter("All supported image files", all_extensions));
      dlg.Filters.Add(new FileFilter("Windows Bitmap", ".bmp"));
      var jpg_extensions = new string[] { ".jpg", ".jpe", ".jpeg" };
      dlg.Filters.Add(new FileFilter("JPEG - JFIF Compliant", jpg_extensions));
      dlg.Filters.Add(new FileFilter("Portable Network Graphics", ".png"));
      var tif_extensions = new string[] { ".tif", ".tiff" };
      dlg.Filters.Add(new FileFilter("Tagged Image File Format", tif_extensions));
      dlg.Filters.Add(new FileFilter("Truevision Targa", ".tga"));
      dlg.Filters.Add(new FileFilter("DDS files", ".dds"));
      dlg.Filters.Add(new FileFilter("HDRi files", ".hdr"));
      dlg.Filters.Add(new FileFilter("OpenEXR files", ".exr"));

      var result = dlg.ShowDialog(RhinoEtoApp.MainWindow);
      if (DialogResult.Ok != result)
        return;

      for (int i = 0; i < file_list.Count(); i++)
      {
        UnsafeNativeMethods.Rdk_ReplaceTexture(m_doc_sn, file_list[i], dlg.FileName);
      }

      SetMessage(Rhino.UI.Localization.LocalizeString("Replace successful", 1738));
      SetSuccess();

      CompleteDisplayUpdate();
      doc.Views.Redraw();
    }

    /// <summary>
    /// Removes the references to all selected files in one native call, then rebuilds. Afterwards
    /// it reselects the row position that the grid reported before removal, if that position still
    /// exists. For example, removing row 2 of 5 that then drops out of the list leaves row 2 on the
    /// next file.
    /// </summary>
    private void Remove()
    {
      ClearMessages();

      var selection = m_list_files.SelectedItems;
      if (selection.Count() <= 0)
        return;

      // Taken before the removal and rebuild, because the row the user was on may no longer exist
      // afterwards.
      int index = m_list_files.SelectedRow;

      var classarray = new ClassArrayString();
      foreach (FileListTreeGridItem tli in selection.Cast<FileListTreeGridItem>())
      {
        classarray.Add(tli.Filename);
      }
      UnsafeNativeMethods.RdkRemoveTextureFileReferences(m_doc_sn, classarray.NonConstPointer());

      SetMessage(Rhino.UI.Localization.LocalizeString("Remove successful", 1739));
      SetSuccess();

      CompleteDisplayUpdate();

      // We just removed items. If there's more than one, then don't keep any of them
      // selected, since this would cause a problem. Maybe a bug in Eto.
      if (selection.Count() > 1)
      {
        // If we don't do this, then it screws up the next selection
        m_list_files.UnselectAll();
      }

      // The index is checked against the rebuilt store. Any exception from setting the selection
      // is ignored, so the rest of the removal stands.
      try
      {
        if (index < m_list_files.DataStore.Count && index >= 0)
          m_list_files.SelectedRow = index;
      }
      catch (Exception) { }
    }

    /// <summary>
    /// Copies each selected file into a folder the user picks, which starts at the RDK textures
    /// library folder. It then points that file's references at the copy and reports how many
    /// succeeded. A missing document, an empty list or a cancelled folder dialog ends it early.
    /// </summary>
    private void Gather()
    {
      ClearMessages();

      if (null == m_file_list)
        return;

      RhinoDoc doc = RhinoDoc.FromRuntimeSerialNumber(m_doc_sn);
      if (null == doc)
        return;

      int num_items = m_file_list.Count();

      if (0 == num_items)
        return;

      // Create a folder selection dialog and then use it
      StringHolder strPath = new StringHolder();
      IntPtr strPathInstance = strPath.NonConstPointer();
      UnsafeNativeMethods.Rdk_Globals_RhRdkLibrariesTexturesFolder(strPathInstance);

      var dlg = new SelectFolderDialog();
      dlg.Directory = strPath.ToString();
      {
        var result = dlg.ShowDialog(RhinoEtoApp.MainWindow);
        if (DialogResult.Ok != result)
          return;
      }

      int num_files_copied = 0;

      // Only the selected files are copied. A file that cannot be found, read
      // or copied is skipped and does not count.
      foreach (string file_name in m_list_files.SelectedItems.Cast<FileListTreeGridItem>().Select(tli => tli.Filename).ToList())
      {
        string base_name = Path.GetFileName(file_name);

        // Only the base name is kept, so two selected files with the same name from different
        // folders land on the same target, and the later copy overwrites the earlier one.
        string to_path = Path.Combine(dlg.Directory, base_name);

        try
        {
          // The file is found through the document's search rules rather than the stored path. Any
          // exception from the find, copy or replace skips this file and leaves it uncounted.
          string path = Rhino.Render.Utilities.FindFile(doc, file_name);

          // The true argument is the "overwrite" argument.
          File.Copy(path, to_path, true);

          UnsafeNativeMethods.Rdk_ReplaceTexture(m_doc_sn, file_name, to_path);
          num_files_copied++;
        }
        catch
        {
          // Do nothing. This can fail if the path is bad, for example.
        }
      }

      if (0 == num_files_copied)
      {
        SetMessage(Rhino.UI.Localization.LocalizeString("No files could be copied", 1740));
        SetFailure();
      }
      else
      {
        // Examples: 1 copy gives the singular text, 4 copies give "4 files copied; textures
        // updated", and 0 copies sets a failure instead.
        string str = Rhino.UI.Localization.LocalizeString("1 file copied; textures updated", 1741);
        if (num_files_copied > 1)
          str = string.Format(Rhino.UI.Localization.LocalizeString("{0} files copied; textures updated", 1742), num_files_copied);

        SetMessage(str);
        SetSuccess();
      }

      CompleteDisplayUpdate();
      doc.Views.Redraw();
    }

    /// <summary>
    /// Asks native code to download each selected file, counting the ones it reports as failed.
    /// With 3 selected and 1 failure, the message is "Download failed for 1 of 3 files" with the
    /// failure icon, and the lists are still rebuilt because 1 is less than 3.
    /// </summary>
    private void SearchOnline()
    {
      ClearMessages();

      RhinoDoc doc = RhinoDoc.FromRuntimeSerialNumber(m_doc_sn);
      if (doc == null)
        return;

      var selection = m_list_files.SelectedItems;

      if (selection.Count() <= 0)
        return;

      int num_fail = 0;

      foreach (FileListTreeGridItem tli in selection.Cast<FileListTreeGridItem>())
      {
        if (!UnsafeNativeMethods.Rdk_SearchOnline(m_doc_sn, tli.Filename))
          num_fail++;
      }

      string s = Rhino.UI.Localization.LocalizeString("Download successful", 1749);
      if (0 == num_fail)
      {
        SetSuccess();
      }
      else
      {
        SetFailure();

        s = Rhino.UI.Localization.LocalizeString("Download failed", 1766);
        if (selection.Count() > 1)
          s = string.Format(Rhino.UI.Localization.LocalizeString("Download failed for {0} of {1} files", 1767), num_fail, selection.Count());
      }

      SetMessage(s);

      // Only redraw if something was downloaded.
      if (num_fail < selection.Count())
      {
        // When something is downloaded, our cached values will be out of date. Reload them.
        CompleteDisplayUpdate();

        doc.Views.Redraw();
      }
    }

    /// <summary>
    /// Works on the whole current list, not the selection. Native code looks in the chosen folder
    /// for replacements for every listed file and reports the totals and whether any extension
    /// changed. The result text is built natively from those counts. A total of zero sets the
    /// failure icon; any other total sets success, whatever the replaced count.
    /// </summary>
    private void ReplaceBulk()
    {
      ClearMessages();

      if (null == m_file_list)
        return;

      RhinoDoc doc = RhinoDoc.FromRuntimeSerialNumber(m_doc_sn);
      if (null == doc)
        return;

      int num_items = m_file_list.Count();

      if (0 == num_items)
        return;

      // Create a folder selection dialog and then use it
      StringHolder strPath = new StringHolder();
      IntPtr strPathInstance = strPath.NonConstPointer();
      UnsafeNativeMethods.Rdk_Globals_RhRdkLibrariesTexturesFolder(strPathInstance);

      var dlg = new SelectFolderDialog();
      dlg.Directory = strPath.ToString();
      {
        var result = dlg.ShowDialog(RhinoEtoApp.MainWindow);
        if (DialogResult.Ok != result)
          return;
      }

      bool bExtHasChanged = false;
      int numtotal = 0;
      int numreplaced = 0;

      using (var arrayStrings = new ClassArrayString())
      {
        foreach (string file_name in m_file_list)
          arrayStrings.Add(file_name);

        UnsafeNativeMethods.Rdk_BulkReplaceTextureFiles(m_doc_sn, arrayStrings.ConstPointer(), dlg.Directory, ref bExtHasChanged, ref numtotal, ref numreplaced);
      }

      using (var result = new StringHolder())
      {
        UnsafeNativeMethods.Rdk_GetBulkReplaceResultString(numtotal, numreplaced, result.NonConstPointer());
        SetMessage(result.ToString());
      }

      if (0 == numtotal)
      {
        SetFailure();
      }
      else
      {
        SetSuccess();
      }

      // An extra information box appears when a replacement has a different file type from the
      // original.
      if (bExtHasChanged)
      {
        MessageBox.Show(Rhino.UI.Localization.LocalizeString("At least one file was replaced by a similar file of a different type", 1698), MessageBoxType.Information);
      }

      CompleteDisplayUpdate();
      doc.Views.Redraw();
    }

    /// <summary>
    /// Writes the full path list to the chosen text file, showing the failure message if the write
    /// throws. Cancelling only clears the message area.
    /// </summary>
    private void OnSaveAsButtonClicked(object sender, System.EventArgs e)
    {
      ClearMessages();

      var dlg = new SaveFileDialog();
      dlg.Filters.Add(new FileFilter(Rhino.UI.Localization.LocalizeString("Text files (*.txt)", 1102), ".txt"));
      dlg.Title = Rhino.UI.Localization.LocalizeString("Save Text File", 1103);

      if (DialogResult.Ok == dlg.ShowDialog(RhinoEtoApp.MainWindow))
      {
        try
        {
          File.WriteAllText(dlg.FileName, ListBoxToString());
          SetMessage(Rhino.UI.Localization.LocalizeString("Save successful", 1776));
          SetSuccess();
        }
        catch
        {
          SetMessage(Rhino.UI.Localization.LocalizeString("Failed to save file", 1777));
          SetFailure();
        }
      }
    }

    /// <summary>
    /// Puts the same CRLF-separated path list on the clipboard and reports success.
    /// </summary>
    private void OnCopyAllButtonClicked(object sender, System.EventArgs e)
    {
      var clipboard = new Clipboard();
      clipboard.Text = ListBoxToString();

      SetMessage(Rhino.UI.Localization.LocalizeString("Copy successful", 1778));
      SetSuccess();
    }

    /// <summary>
    /// A new file selection invalidates the last message, the usage list and the enabled state of
    /// the buttons.
    /// </summary>
    private void OnSelChangedFileList(object sender, System.EventArgs e)
    {
      ClearMessages();
      DisplayUsageData();
      EnableDisableControls();
    }

    /// <summary>
    /// The target column width is the grid width minus 20. For example, with a 500-pixel grid and a
    /// 479-pixel column, the 1-pixel gap is within the threshold and nothing happens. With a
    /// 470-pixel column, the data is reloaded and the column is set to 480. A grid of 20 pixels or
    /// less is left alone.
    /// </summary>
    private void OnSizeChangedFileList(object sender, System.EventArgs e)
    {
      // It's critically important to avoid infinite recursion here,
      // so this check is the magic that makes that guarantee. We might
      // temporarily make the column too wide, but that's better than
      // having the system deadlocked.
      int offset = 20;

      int width = m_list_files.Width - offset;
      if (width <= 0 || Math.Abs(m_list_files.Columns[0].Width - width) <= SIZE_CHANGE_THRESHOLD)
        return;

      // This is the weird part of this that has to be there, otherwise
      // the DisplayName does not update when the size has changed.
      m_list_files.ReloadData();

      m_list_files.Columns[0].Width = width;
    }

    private void OnMouseEnter(object sender, EventArgs e)
    {
      m_MouseControl = sender;
    }

    /// <summary>
    /// Clears the stored control only if it is the one being left, so a late leave from the
    /// previous button does not wipe the button just entered.
    /// </summary>
    private void OnMouseLeave(object sender, EventArgs e)
    {
      if (m_MouseControl == sender)
        m_MouseControl = null;
    }

    private void OnReplaceButtonClicked(object sender, System.EventArgs e)
    {
      Replace();
    }

    private void OnRemoveButtonClicked(object sender, System.EventArgs e)
    {
      Remove();
    }

    private void OnGatherButtonClicked(object sender, System.EventArgs e)
    {
      Gather();
    }

    private void OnSearchOnlineButtonClicked(object sender, System.EventArgs e)
    {
      SearchOnline();
    }

    private void OnReplaceBulkButtonClicked(object sender, System.EventArgs e)
    {
      ReplaceBulk();
    }

    private void OnEditContentButtonClicked(object sender, System.EventArgs e)
    {
      EditContent();
    }

    private void OnDblClkImageList(object sender, Eto.Forms.MouseEventArgs e)
    {
      Replace();
    }

    private void OnDblClkUsageList(object sender, Eto.Forms.MouseEventArgs e)
    {
      EditContent();
    }

    /// <summary>
    /// An indeterminate box counts as unchecked and shows all textures. The lists are then re-read
    /// from the document under the new filter, and DisplayData updates the title to match.
    /// </summary>
    private void OnMissingOnlyChecked(object sender, EventArgs e)
    {
      bool filter_missing = (m_check_missing_only.Checked ?? false);
      TextureReportFilter filter = filter_missing ? TextureReportFilter.MissingOnly : TextureReportFilter.AllTextures;

      m_filter = filter;

      CompleteDisplayUpdate();
    }

    /// <summary>
    /// Hides the shared tip first, then closes with true. Abort below does the same with false.
    /// </summary>
    private void OnContinueButtonClicked(object sender, System.EventArgs e)
    {
      m_tip.Visible = false;
      Close(true);
    }

    private void OnAbortButtonClicked(object sender, System.EventArgs e)
    {
      m_tip.Visible = false;
      Close(false);
    }
    #endregion

    #region message area

    /// <summary>
    /// Failure is tested after success, so when both flags are set the failure icon shows. With
    /// neither flag set, the icon is cleared. The label always shows the current message.
    /// </summary>
    private void UpdateIconAndText()
    {
      string icon_file = "";
      if (m_Success)
        icon_file = "success.ico";

      if (m_Failure)
        icon_file = "failure.ico";

      if (icon_file != "")
      {
        m_icon.Image = RDK_EtoUI.RDK_EtoUIPlugIn.IconToEtoBitmap(icon_file, IconSize);
      }
      else
        m_icon.Image = null;
        
      m_label_message.Text = m_Message;
    }

    /// <summary>
    /// Changes only the text. The success and failure flags are left as they are, so callers set
    /// them separately.
    /// </summary>
    private void SetMessage(string s)
    {
      m_Message = s;
      UpdateIconAndText();
    }

    /// <summary>
    /// Each action starts here: the tip is hidden and the text and both flags are reset, so the
    /// message area shows only the outcome of the latest action.
    /// </summary>
    private void ClearMessages()
    {
      m_tip.Visible = false;
      m_Message = "";
      m_Success = m_Failure = false;
      UpdateIconAndText();
    }

    /// <summary>
    /// Sets the flag without clearing m_Failure. The icon stays on failure until ClearMessages
    /// runs.
    /// </summary>
    private void SetSuccess()
    {
      m_Success = true;
      UpdateIconAndText();
    }

    private void SetFailure()
    {
      m_Failure = true;
      UpdateIconAndText();
    }

    #endregion
  }
}
