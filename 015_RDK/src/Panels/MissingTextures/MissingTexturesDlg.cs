/*
 * Shows a dialog tied to one Rhino document by runtime serial number. It lists the image files
 * that the document's content refers to, either all of them or only the missing ones, and lets the
 * user repair those references. The constructor stores the document, filter and abort option,
 * builds the controls and fills m_texture_list. The load handler shows the data and only then
 * hooks control events, and unload unhooks them again. Selecting files fills the usage list
 * through a native lookup, while Replace, Bulk Replace, Remove and Edit change the document and
 * then call CompleteDisplayUpdate to re-query it and rebuild both lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.UI;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Runtime;
using Rhino.Runtime.InteropWrappers;
using RDK_EtoUI;
#pragma warning disable 1591

namespace RDK.Panels.MissingTextures
{
    using RenderContent = Rhino.Render.RenderContent;
    using OpenFileDialog = Eto.Forms.OpenFileDialog;
    using SaveFileDialog = Eto.Forms.SaveFileDialog;
    class MissingTexturesDlg : RdkDialog
    {
        /// <summary>
        /// Filter values
        /// </summary>
        public enum TextureReportFilter { 
            /// <summary>
            /// Only MissingOnly is ever tested in this class, so any other value acts as
            /// AllTextures, including an out-of-range int passed to the constructor.
            /// </summary>
            MissingOnly = 1,
            AllTextures = 2
        };

        /// <summary>
        /// The caller can examine various properties of the RMissingTexturesModal reference to determine which button was pressed in the texture dialog
        /// </summary>
        public enum TextureReportResult
        {
            Abort = 1,
            Continue = 2,
            Success = 3,
            Failure = 4
        };

        #region users interface definition
        
        /// <summary>
        /// A header-less, single-column TreeGridView used as a flat, multi-select list of file
        /// names; each row is a ListTreeGridItem whose Name feeds the text cell.
        /// </summary>
        TreeGridView m_list_files;
        /// <summary>
        /// Each entry's text is a usage description and its key is a Guid written as text, which
        /// OnSelChangedUsageList and EditContent parse back.
        /// </summary>
        ListBox m_list_usage;
        Button m_button_remove;
        Button m_button_replace;
        Button m_button_replace_bulk;
        Button m_button_edit_content;
        CheckBox m_check_dont_show_again;
        Button m_button_save_as;
        Button m_button_copy_all;
        CheckBox m_check_missing_only;
        Button m_button_abort;
        Button m_button_continue;

        Label m_label_selected;

        /// <summary>
        /// File names fetched from the document by PopulateTextureStrings under the current filter;
        /// DisplayData turns this array into list rows.
        /// </summary>
        private string[] m_texture_list;
        /// <summary>
        /// Current filter; it starts from the constructor argument and is changed only by the
        /// missing-only check box.
        /// </summary>
        private TextureReportFilter m_file_filter;

        /// <summary>
        /// Runtime serial number of the document; every action looks the document up again and
        /// quits early if it no longer exists.
        /// </summary>
        private readonly uint m_doc_id;
        /// <summary>
        /// Controls whether the Abort button and the don't-show check box are visible.
        /// </summary>
        private readonly bool m_allow_abort;
        #endregion

        #region constructor
        
        /// <summary>
        /// The fields are set before InitializeComponents runs, because that method calls
        /// PopulateTextureStrings, which reads m_doc_id and m_file_filter to query the document.
        /// </summary>
        public MissingTexturesDlg(uint doc_serial, int initialFilter, bool bAllowAbort)
        {
            m_doc_id = doc_serial;
            // The int is cast without a range check, so 1 means missing only and every other value
            // shows all files.
            m_file_filter = (TextureReportFilter)initialFilter;
            m_allow_abort = bAllowAbort;

            // to make the dialog resizable, you have to tell it what size it must be at a minimum
            Resizable = true;
            
            // this sets the default result value
            Result = false;

            MinimumSize = new Size(450, 370);
            
            // size the dialog to an appropriate size for your content
            Width = 680;

            // by default, the dialog has titlebar buttons, but you can turn those off
            WindowStyle = WindowStyle.Default;
            
            // put use interface elements in the dialog
            InitializeComponents();
            // Must follow InitializeComponents, because the layout places the controls that method
            // creates.
            InitializeLayout();

            // register events on the dialog
            LoadComplete += OnLoadComplete;
            UnLoad += OnUnLoad;
        }

        /// <summary>
        /// Initializes all of the dialog's components
        /// </summary>
        private void InitializeComponents()
        {
            // ThreeState is off, so Checked is only true or false; OnMissingOnlyChecked still
            // treats anything other than true as all files.
            m_check_missing_only = new CheckBox() { Text = Localization.LocalizeString("Only show missing image files", 1088), ThreeState = false };
            m_check_dont_show_again = new CheckBox() { Text = Localization.LocalizeString("Don't show me this again", 1089), ThreeState = false };

            // Whether this button is visible is decided later in EnableDisableControls from
            // m_allow_abort.
            m_button_abort = new Button { Text = Localization.LocalizeString("Abort", 1093) };
            m_button_continue = new Button
            {
                Text = Localization.LocalizeString("Continue", 1094),
                ToolTip = Localization.LocalizeString("Close this dialog and continue", 1640)
            };

            m_button_remove = new Button
            {
                Text = Localization.LocalizeString("Remove", 1090),
                ToolTip = Localization.LocalizeString("Remove the selected file references from the textures without deleting the textures", 1092),
                Image = RDK_EtoUIPlugIn.IconToEtoBitmap("decal_delete.ico", 16).WithSize(16, 16),
            };
            m_button_replace = new Button
            {
                Text = Localization.LocalizeString("Replace...", 1101),
                ToolTip = Localization.LocalizeString("Browse for a file to replace the selected missing file(s)", 1104),
                Image = RDK_EtoUIPlugIn.IconToEtoBitmap("replace.ico", 16).WithSize(16, 16),
            };
            m_button_replace_bulk = new Button
            {
                Text = Localization.LocalizeString("Bulk Replace...", 1488),
                ToolTip = Localization.LocalizeString("Browse for a folder to automatically attempt bulk replacement", 1615),
                Image = RDK_EtoUIPlugIn.IconToEtoBitmap("general_load.ico", 16).WithSize(16, 16),
                Width = 120
            };
            m_button_edit_content = new Button
            {
                Text = Localization.LocalizeString("Edit...", 1624),
                ToolTip = Localization.LocalizeString("Edit the material and texture that reference the file", 1627),
                Image = RDK_EtoUIPlugIn.IconToEtoBitmap("pencil.ico", 16).WithSize(16, 16),
            };

            m_button_copy_all = new Button
            {
                Text = Localization.LocalizeString("Copy All", 1091),
                ToolTip = Localization.LocalizeString("Copy all the file names to the clipboard", 1630),
                Image = RDK_EtoUIPlugIn.IconToEtoBitmap("copy_color.ico", 16).WithSize(16, 16),
            };
            m_button_save_as = new Button
            {
                Text = Localization.LocalizeString("Save As...", 1632),
                ToolTip = Localization.LocalizeString("Save all the file names to a text file", 1635),
                Image = RDK_EtoUIPlugIn.IconToEtoBitmap("general_save.ico", 16).WithSize(16, 16),
            };

            m_list_usage = new ListBox {Height = 200};
            m_list_files = new TreeGridView
            {
                ShowHeader = false,
                AllowMultipleSelection = true,
                AllowColumnReordering = false,
                GridLines = GridLines.None,
                Border = BorderType.None,
                Height = 200,
                Columns = {
                    new GridColumn {
                        DataCell = new ImageTextCell { TextBinding = Binding.Property<ListTreeGridItem, string>(r => r.Name) },
                        HeaderText = Localization.LocalizeString("Name", 12),
                        Editable = false,
                        AutoSize = true
                    }
                }
            };

            m_label_selected = new Label { Text = Localization.LocalizeString("Selected image files are used in the following places:", 1095) };

            // Fills m_texture_list now so that it is ready when OnLoadComplete calls DisplayData.
            PopulateTextureStrings();
        }

        /// <summary>
        /// Builds nested tables: the filter check box, the file list with Remove and Replace beside
        /// it, the caption and usage list with Edit beside them, and a bottom row of check box and
        /// action buttons. Only the usage block's row scales vertically when the dialog grows.
        /// </summary>
        private void InitializeLayout()
        {
            // The trailing null adds an empty scaling row, which keeps the buttons packed at the
            // top of their cell.
            var layout_right = new TableLayout(
                new TableRow(m_button_remove),
                new TableRow(m_button_replace),
                null)
            { Spacing = new Size(0, 5), Padding = new Padding(7, 0) };

            var layout_right2 = new TableLayout(
                new TableRow(m_button_edit_content),
                null)
            { Spacing = new Size(0, 5), Padding = new Padding(7, 0) };

            var row1 = new TableRow(new TableCell(m_list_files, true), new TableCell(layout_right, false)) { ScaleHeight = true };
            var row2 = new TableRow(new TableCell(m_list_usage, true), new TableCell(layout_right2, false)) { ScaleHeight = true };

            var row3 = new TableRow(
                new TableCell(m_check_dont_show_again, true),
                new TableCell(m_button_replace_bulk, false),
                new TableCell(m_button_copy_all, false),
                new TableCell(m_button_save_as, false),
                new TableCell(m_button_abort, false),
                new TableCell(m_button_continue, false)) { ScaleHeight = false };

            var layout1 = new TableLayout(row3) { Spacing = new Size(5, 0) };
            var row4 = new TableRow(m_label_selected) { ScaleHeight = false };
            var layout3 = new TableLayout { Rows = { row1 } };
            var layout2 = new TableLayout { Spacing = new Size(0, 3), Rows = { row4, row2 } };

            var layout = new TableLayout
            {
                Padding = new Padding(5),
                Spacing = new Size(5, 5),
                Rows = {
                    new TableRow(new TableCell(m_check_missing_only, true)) { ScaleHeight = false },
                    new TableRow(layout3) { ScaleHeight = false },
                    new TableRow(layout2) { ScaleHeight = true },
                    new TableRow(layout1) { ScaleHeight = false },
                }
            };
            Content = layout;
        }
        #endregion


        #region events
        
        /// <summary>
        /// Fills the lists and sets button states before hooking control events. This way,
        /// DisplayData setting m_check_missing_only.Checked cannot trigger OnMissingOnlyChecked and
        /// a second full refresh during setup.
        /// </summary>
        void OnLoadComplete(object sender, EventArgs e)
        {
            //Do Setup work that you only want to do the first time the dialog gets shown
            DisplayData();
            EnableDisableControls();
            RegisterControlEvents();
        }

        /// <summary>
        /// Unhooks the handlers and clears the usage list when the dialog is unloaded.
        /// </summary>
        void OnUnLoad(object sender, EventArgs e)
        {
            UnRegisterControlEvents();
            DestroyUsageList();
        }

        /// <summary>
        /// Every handler added here has a matching removal in UnRegisterControlEvents, so adding a
        /// new one means adding it to both methods.
        /// </summary>
        void RegisterControlEvents()
        {
            m_check_dont_show_again.CheckedChanged += OnDontChecked;
            m_list_usage.SelectedIndexChanged += OnSelChangedUsageList;
            m_list_usage.MouseDoubleClick += OnDblClkUsageList;
            m_list_files.SelectedItemsChanged += OnSelChangedImageList;
            m_button_replace.Click += OnReplaceButtonClicked;
            m_button_replace_bulk.Click += OnReplaceBulkButtonClicked;
            m_button_edit_content.Click += OnEditContentButtonClicked;
            m_list_files.MouseDoubleClick += OnDblClkImageList;
            m_button_save_as.Click += OnSaveAsButtonClicked;
            m_button_copy_all.Click += OnCopyAllButtonClicked;
            m_check_missing_only.CheckedChanged += OnMissingOnlyChecked;
            m_button_abort.Click += OnAbortButtonClicked;
            m_button_continue.Click += OnContinueButtonClicked;
            m_button_remove.Click += OnRemoveButtonClicked;
        }

        void UnRegisterControlEvents()
        {
            m_check_dont_show_again.CheckedChanged -= OnDontChecked;
            m_list_usage.SelectedIndexChanged -= OnSelChangedUsageList;
            m_list_usage.MouseDoubleClick -= OnDblClkUsageList;
            m_list_files.SelectedItemsChanged -= OnSelChangedImageList;
            m_button_replace.Click -= OnReplaceButtonClicked;
            m_button_replace_bulk.Click -= OnReplaceBulkButtonClicked;
            m_button_edit_content.Click -= OnEditContentButtonClicked;
            m_list_files.MouseDoubleClick -= OnDblClkImageList;
            m_button_save_as.Click -= OnSaveAsButtonClicked;
            m_button_copy_all.Click -= OnCopyAllButtonClicked;
            m_check_missing_only.CheckedChanged -= OnMissingOnlyChecked;
            m_button_abort.Click -= OnAbortButtonClicked;
            m_button_continue.Click -= OnContinueButtonClicked;
            m_button_remove.Click -= OnRemoveButtonClicked;
        }

        #endregion

        #region methods

        /// <summary>
        /// Rebuilds the file list from m_texture_list and syncs the filter check box and the title.
        /// It does not query the document, so PopulateTextureStrings must run first whenever the
        /// document may have changed.
        /// </summary>
        void DisplayData()
        {
            // The usage list describes the old selection, so it is cleared here;
            // CompleteDisplayUpdate refills it afterwards from the restored selection.
            DestroyUsageList();
            // save and restore selection
            var sel_rows = m_list_files.SelectedRows;

            var list = new TreeGridItemCollection();
            // Every row gets Guid.Empty as its Id; only Name is read elsewhere in this class.
            foreach (string file_name in m_texture_list)
                list.Add(new ListTreeGridItem(file_name, Guid.Empty));
            m_list_files.DataStore = list;

            // Selection is restored by row index, not by file name. If the list has changed, the
            // same indices now select whichever files sit at those positions.
            m_list_files.SelectedRows = sel_rows;

            var bMissingOnly = m_file_filter == TextureReportFilter.MissingOnly;

            m_check_missing_only.Checked = bMissingOnly;

            Title = bMissingOnly ? Localization.LocalizeString("Missing image files", 1096) : Localization.LocalizeString("All image files", 1097);
        }

        /// <summary>
        /// Remove and Replace need a file selection, Edit needs a selected usage entry, and Copy
        /// All, Save As and Bulk Replace need at least one row. Abort and the don't-show check box
        /// appear only when the dialog was opened with bAllowAbort.
        /// </summary>
        void EnableDisableControls()
        {
            var bAreAnyFilesSelected = 0 < m_list_files.SelectedItems.Count();
            m_button_replace.Enabled = bAreAnyFilesSelected;
            m_button_remove.Enabled = bAreAnyFilesSelected;

            var bItemIsSelectedInUsageList = m_list_usage.SelectedIndex >= 0;
            m_button_edit_content.Enabled = bItemIsSelectedInUsageList;


            var bAreAnyFilesInList = 0 < m_list_files.DataStore.Count;
            m_button_copy_all.Enabled = bAreAnyFilesInList;
            m_button_save_as.Enabled = bAreAnyFilesInList;
            m_button_replace_bulk.Enabled = bAreAnyFilesInList;

            m_button_abort.Visible = m_allow_abort;
            m_check_dont_show_again.Visible = m_allow_abort;
        }

        /// <summary>
        /// Resets the array to empty first, so that if the document is gone the lists show nothing
        /// instead of stale names.
        /// </summary>
        void PopulateTextureStrings()
        {
            m_texture_list = new string[] { };
            var doc = RhinoDoc.FromRuntimeSerialNumber(m_doc_id);
            if (null == doc) return;
            var bMissingOnly = m_file_filter == TextureReportFilter.MissingOnly;
            // Passes true for MissingOnly and false otherwise, and keeps whatever array the
            // document returns.
            m_texture_list = doc.GetEmbeddedFilesList(bMissingOnly);
        }


        void DestroyUsageList()
        {
            m_list_usage.Items.Clear();
        }

        /// <summary>
        /// Returns true if there is any content in the list box when it is showing all textures, or false if the list box is empty
        /// </summary>
        public bool TextureListIsEmpty()
        {
            // Counts the cached array from the last PopulateTextureStrings call, so the answer
            // reflects the filter in force at that time; it is true only when the array has no
            // entries.
            return 0 == m_texture_list.Count();
        }

        #endregion


        #region event handlers
        void OnDontChecked(object sender, EventArgs e)
        {
            // Checking the box passes false and clearing it passes true, so the stored option is
            // the inverse of the box. It is written at once, not when the dialog closes.
            Rhino.Render.SupportOptions.SetCheckSupportFilesBeforeRendering(true != m_check_dont_show_again.Checked);
        }


        /// <summary>
        /// Runs when a usage entry is picked. It turns the entry's key back into a Guid and passes
        /// it to doc.Objects.Select, redrawing the views only when that call returns true.
        /// </summary>
        void OnSelChangedUsageList(object sender, EventArgs e)
        {
            var nSel = m_list_usage.SelectedIndex;
            if (nSel < 0 || nSel >= m_list_usage.Items.Count) return;

            var doc = RhinoDoc.FromRuntimeSerialNumber(m_doc_id);
            if (null == doc) return;

            // Guid.Parse throws on text that is not a Guid; keys are only ever added by
            // DisplayUsageData as guids[i].ToString().
            var id = Guid.Parse(m_list_usage.Items[nSel].Key);
            if (Guid.Empty == id) return;

            if (doc.Objects.Select(id)) {
                doc.Views.Redraw();
            }
            
            // Reached even when Select returns false, so Edit becomes enabled whenever a usage
            // entry with a non-empty id is picked.
            EnableDisableControls();
        }

        /// <summary>
        /// Context clicked by the user:
        /// Displays an editor for the content in the usage list
        /// </summary>
        void EditContent()
        {
            // Returns quietly on no selection, an empty id, a missing document or an id that
            // RenderContent.FromId cannot resolve.
            var nSel = m_list_usage.SelectedIndex;
            if (nSel < 0 || nSel >= m_list_usage.Items.Count) return;

            var id = Guid.Parse(m_list_usage.Items[nSel].Key);
            if (Guid.Empty == id) return;

            var doc = RhinoDoc.FromRuntimeSerialNumber(m_doc_id);
            if (null == doc) return;

            var content = Rhino.Render.RenderContent.FromId(doc, id);
            if (null == content) return;

            // The edit and the replace share one undo record, which is closed only when
            // BeginUndoRecord returned a positive serial.
            var undo_record_serial = doc.BeginUndoRecord(Localization.LocalizeString("Edit content", 1643));

            // A null result leaves the content untouched and also skips the refresh below.
            var edited = content.Edit();
            if (null != edited)
                content.Replace(edited);

            if(undo_record_serial > 0)
                doc.EndUndoRecord(undo_record_serial);

            if (null != edited)
            {
                // The edit may change which files the document references, so both lists are
                // rebuilt before the redraw.
                CompleteDisplayUpdate();
                doc.Views.Redraw();
            }
        }

        /// <summary>
        /// Context clicked by the user:
        /// Display all the data that should be shown about the missing file, and updates the enabled/disabled state of the controls.
        /// </summary>
        void CompleteDisplayUpdate()
        {
            // Order matters. The document is re-queried first, then DisplayData rebuilds the file
            // list and restores the selection, then DisplayUsageData reads that selection, and
            // control states are set last from the new lists.
            PopulateTextureStrings();
            DisplayData();
            DisplayUsageData();
            EnableDisableControls();
        }


        /// <summary>
        /// Context clicked by the user:
        /// Display all the data involving usage that should be shown about the missing file.
        /// </summary>
        void DisplayUsageData()
        {
            // Cleared first, so an empty file selection leaves the usage list empty.
            DestroyUsageList();

            var selItems = m_list_files.SelectedItems;
            if (selItems.Count() <= 0) return;

            var selectedItems = new List<string>();
            foreach (ListTreeGridItem item in selItems)
            {
                selectedItems.Add(item.Name);
            }

            // One SimpleArrayGuid receives ids from every native call, while each call gets a
            // fresh ClassArrayString whose strings are appended to a single list.
            var guids = new SimpleArrayGuid();
            var strings = new List<string>();
            for (var i = 0; i < selectedItems.Count; i++)
            {
                using (var array_string = new ClassArrayString())
                {
                    var ptr_string_array = array_string.NonConstPointer();
                    // Passes the document serial, one selected file name and pointers to the two
                    // arrays to the native lookup of that file's users.
                    UnsafeNativeMethods.Rdk_Doc_ListFileUsers(m_doc_id, selectedItems[i], ptr_string_array, guids.NonConstPointer());
                    strings.AddRange(array_string.ToArray());
                }
            }
            // Strings and guids are paired by index, so this loop depends on guids holding one id
            // per collected string, in the same order.
            for (var i = 0; i < strings.Count; i++)
                m_list_usage.Items.Add(strings[i], guids[i].ToString());
        }

        /// <summary>
        /// Returns a newline delimited string of the contents of the list which is the texture list when m_file_filter ==  TextureReportFilter.AllTextures
        /// and the missing file list when m_file_filter ==  TextureReportFilter.MissingOnly
        /// </summary>
        string ListBoxToString()
        {
            // Builds the text by repeated concatenation; each non-empty name is followed by a CR
            // LF pair. For example, rows a.png and b.jpg give a.png CR LF b.jpg CR LF, and an
            // empty list gives an empty string.
            var res = "";
            // DataStore is always the TreeGridItemCollection assigned in DisplayData, so this cast
            // holds for the shown code.
            var list = m_list_files.DataStore as TreeGridItemCollection;
            foreach (ITreeGridItem item in list)
            {
                var entry = (item as ListTreeGridItem).Name;
                if (String.IsNullOrEmpty(entry)) continue;
                res += entry;
                res += "\r\n";
            }
            return res;
        }

        /// <summary>
        /// Context clicked by the user:
        /// launch an open file dialog and load and replace the selected files with that file
        /// </summary>
        void Replace()
        {
            var doc = RhinoDoc.FromRuntimeSerialNumber(m_doc_id);
            if (null == doc) return;

            var selItems = m_list_files.SelectedItems;
            if (selItems.Count() <= 0) return;

            // Names are copied before the file dialog opens, so the replacement applies to the
            // selection as it stood when Replace started.
            var rows = new List<string>();
            foreach (ListTreeGridItem item in selItems) {
                rows.Add(item.Name);
            }

            var file_open_dialog = new OpenFileDialog();
            {
                // The first filter groups all eleven supported extensions; each filter after it
                // covers a single format.
                string[] supported_extensions = { ".bmp", ".jpg", ".jpe", ".jpeg", ".png", ".tif", ".tiff", ".tga", ".dds", ".hdr", ".exr" };
                file_open_dialog.Filters.Add(new FileFilter("All supported image files", supported_extensions));


                file_open_dialog.Filters.Add(new FileFilter("Windows Bitmap",
                    new string[] { ".bmp" }));

                string[] jpeg_extensions = { ".jpg", ".jpe", ".jpeg" };
                file_open_dialog.Filters.Add(new FileFilter("JPEG - JFIF Compliant", jpeg_extensions));

                file_open_dialog.Filters.Add(new FileFilter("Portable Network Graphics",
                    new string[] { ".png" }));

                string[] tiff_extensions = { ".tif", ".tiff" };
                file_open_dialog.Filters.Add(new FileFilter("Tagged Image File Format", tiff_extensions));
                file_open_dialog.Filters.Add(new FileFilter("Truevision Targa",
                    new string[] { ".tga" }));
                file_open_dialog.Filters.Add(new FileFilter("DDS files",
                    new string[] { ".dds" }));
                file_open_dialog.Filters.Add(new FileFilter("HDRi files",
                    new string[] { ".hdr" }));
                file_open_dialog.Filters.Add(new FileFilter("OpenEXR files",
                    new string[] { ".exr" }));
            }

            var rc = file_open_dialog.ShowDialog(RhinoEtoApp.MainWindow);
            // Cancelling the dialog changes nothing in the document and skips the refresh.
            if (DialogResult.Ok != rc) return;

            // Every selected file is replaced by the same chosen file, with one native call per
            // name.
            for (var i = 0; i < rows.Count; i++)
            {
                UnsafeNativeMethods.Rdk_Doc_ReplaceTexture(m_doc_id, rows[i], file_open_dialog.FileName);
            }

            CompleteDisplayUpdate();
            doc.Views.Redraw();
        }

        /// <summary>
        /// Returns false and leaves the path as is when the file exists. Otherwise it tries the
        /// same folder and base name with each extension in igExtensions; the first one found
        /// becomes the new path, and the method returns true only if its extension differs from the
        /// original.
        /// </summary>
        bool FindSuitableImageFile(ref string fullPath)
        {
            if (File.Exists(fullPath))
                return false;
            string[] igExtensions =
            {
                ".bmp", ".jpg", ".jpe", ".jpeg", ".png", ".tif", ".tiff", ".tga"
            };
            var directory = Path.GetDirectoryName(fullPath);
            var fileName = Path.GetFileNameWithoutExtension(fullPath);
            var originalExtension = Path.GetExtension(fullPath);
            // Extensions are tried in array order and the first match wins. If wood.jpg is missing
            // and both wood.jpeg and wood.png exist, wood.jpeg is chosen and the method returns
            // true.
            for (var ext = 0; ext < igExtensions.Length; ext++)
            {
                var manufacturedPath = Path.Combine(directory, fileName) + igExtensions[ext];
                if (!File.Exists(manufacturedPath)) continue;
                fullPath = manufacturedPath;
                return originalExtension != igExtensions[ext];
            }
            // No candidate exists, so the path is emptied; ReplaceBulk treats an empty path as a
            // file to skip.
            fullPath = "";
            return false;
        }

        /// <summary>
        /// Tries to relink every listed file to a file of the same name in a folder chosen by the
        /// user, allowing a different image extension, then reports the outcome and refreshes.
        /// </summary>
        void ReplaceBulk()
        {
            var doc = RhinoDoc.FromRuntimeSerialNumber(m_doc_id);
            if (null == doc) return;

            var count = m_list_files.DataStore.Count;
            if (count == 0)
                return;

            var allItems = new List<string>();
            var list = m_list_files.DataStore as TreeGridItemCollection;
            foreach (ITreeGridItem item in list)
            {
                var entry = (item as ListTreeGridItem).Name;
                if (string.IsNullOrEmpty(entry))
                    continue;
                allItems.Add(entry);
            }

            // The folder dialog starts in the textures folder that the native RDK call writes into
            // this string holder.
            var pFolder = new StringHolder();
            var ptr_folder = pFolder.NonConstPointer();
            UnsafeNativeMethods.Rdk_Globals_RhRdkLibrariesTexturesFolder(ptr_folder);

            var folder_open = new SelectFolderDialog { Directory = pFolder.ToString() };
            var rc = folder_open.ShowDialog(RhinoEtoApp.MainWindow);
            if (DialogResult.Ok != rc) return;

            var realFilesChosen = 0;

            var realFileTypeDifferent = false;
            foreach (var itemPath in allItems)
            {
                // Only the file name of each listed path is kept and joined to the chosen folder.
                // For example, C:\old\wood.jpg with folder D:\tex becomes D:\tex\wood.jpg before
                // the extension search.
                var fileName = Path.GetFileName(itemPath);
                var fullPath = Path.Combine(folder_open.Directory, fileName);
                // The |= keeps the flag true once any single file needed a different extension.
                realFileTypeDifferent |= FindSuitableImageFile(ref fullPath);

                if (fullPath == "")
                    continue;

                // A file whose found path equals its listed path already exists there; it is
                // counted but not replaced.
                if (itemPath != fullPath)
                    UnsafeNativeMethods.Rdk_Doc_ReplaceTexture(m_doc_id, itemPath, fullPath);

                realFilesChosen++;
            }

            // Shows one message when nothing matched and another when at least one match changed
            // type; a run whose matches all kept their type shows none.
            if (realFilesChosen == 0)
                MessageBox.Show(Localization.LocalizeString("No suitable files could be found in the chosen folder", 1697), MessageBoxType.Information);
            else if (realFileTypeDifferent)
                MessageBox.Show(Localization.LocalizeString("At least one file was replaced by a similar file of a different type", 1698), MessageBoxType.Information);

            CompleteDisplayUpdate();
            doc.Views.Redraw();
        }

        void OnSaveAsButtonClicked(object sender, EventArgs e)
        {
            var file_save_dialog = new SaveFileDialog();
            file_save_dialog.Filters.Add(new FileFilter(Localization.LocalizeString("Text files (*.txt)", 1102), new string[] { ".txt" } ));
            file_save_dialog.Title = Localization.LocalizeString("Save Text File", 1103);
            var rc = file_save_dialog.ShowDialog(RhinoEtoApp.MainWindow);

            if(rc == DialogResult.Ok)
            {
                // File.WriteAllText replaces any existing file at the chosen path; cancelling the
                // dialog writes nothing.
                File.WriteAllText(file_save_dialog.FileName, ListBoxToString());
            }
        }

        void OnCopyAllButtonClicked(object sender, EventArgs e)
        {
            var clip = new Clipboard();
            // Puts the same newline-separated text that Save As writes onto the clipboard.
            clip.Text = ListBoxToString();
        }

        /// <summary>
        /// Rebuilds the usage list for the new file selection, then updates which buttons are
        /// enabled.
        /// </summary>
        void OnSelChangedImageList(object sender, EventArgs e)
        {
            DisplayUsageData();
            EnableDisableControls();
        }

        void OnReplaceButtonClicked(object sender, EventArgs e)
        {
            Replace();
        }

        void OnReplaceBulkButtonClicked(object sender, EventArgs e)
        {
            ReplaceBulk();
        }

        void OnEditContentButtonClicked(object sender, EventArgs e)
        {
            EditContent();
        }

        void OnDblClkImageList(object sender, MouseEventArgs e)
        {
            // A double-click anywhere in the file list opens Replace, which returns early when no
            // file is selected.
            Replace();
        }

        void OnDblClkUsageList(object sender, MouseEventArgs e)
        {
            // A double-click in the usage list runs the same edit as the Edit button, using the
            // currently selected entry.
            EditContent();
        }

        void OnMissingOnlyChecked(object sender, EventArgs e)
        {
            // Any state other than true selects AllTextures. The full refresh that follows
            // re-queries the document under the new filter.
            if(true == m_check_missing_only.Checked)
                m_file_filter = TextureReportFilter.MissingOnly;
            else
                m_file_filter = TextureReportFilter.AllTextures;
            CompleteDisplayUpdate();
        }

        void OnContinueButtonClicked(object sender, EventArgs e)
        {
            // Closes the dialog with true as its result.
            Close(true);
        }

        void OnAbortButtonClicked(object sender, EventArgs e)
        {
            // Closes the dialog with false as its result.
            Close(false);
        }

        void OnRemoveButtonClicked(object sender, EventArgs e)
        {
            // Collects the selected file names into a native string array whose pointer goes to
            // the native call with the document serial; with nothing selected the array is empty.
            var ids = new ClassArrayString();
            foreach (ListTreeGridItem item in m_list_files.SelectedItems)
            {
                ids.Add(item.Name);
            }

            var pArr_Guids = ids.NonConstPointer();
            UnsafeNativeMethods.RdkRemoveTextureFileReferences(m_doc_id, pArr_Guids);

            // The removed references may drop files from the list, so the document is re-queried
            // and both lists are rebuilt.
            CompleteDisplayUpdate();
        }
        #endregion

        /// <summary>
        /// Row type for the file list. Name holds the file name that is shown and passed to native
        /// calls; Id is stored, but every row built in this class gets Guid.Empty.
        /// </summary>
        public class ListTreeGridItem : TreeGridItem
        {
            public ListTreeGridItem(string name, Guid id)
            {
                Name = name;
                Id = id;
            }

            public string Name { get; set; }
            public Guid Id { get; set; }
        }
    }
}
