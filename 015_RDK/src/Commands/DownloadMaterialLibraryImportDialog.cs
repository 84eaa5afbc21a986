/*
 * Dialog that installs the downloaded material library textures into the Textures subfolder of the
 * RDK libraries folder. It does this either by extracting the library zip or by copying every file
 * from a chosen folder. Both paths overwrite existing files, update a progress label per file, and
 * set the static bFailed flag to false when they finish; Close then returns !bFailed to the
 * caller. Which button runs which path depends on the platform: on Windows the default button
 * imports the zip and the second opens a folder, while on macOS both the labels and the handlers
 * are swapped.
 */
using System;
using System.Runtime.InteropServices;
using Eto.Forms;
using Eto.Drawing;
using Rhino;
using Rhino.UI;
using Rhino.Runtime;
using Rhino.Runtime.InteropWrappers;
using System.IO.Compression;
using System.IO;
using RDK.Panels;
using OpenFileDialog = Eto.Forms.OpenFileDialog;

namespace RDK.Commands
{
    [Guid("666BAB2E-88ED-4831-986B-41A78B0D5854")]
    class DownloadMaterialLibraryImportDialog : RdkDialog
    {
        bool m_hook = false;

        Label m_progress_lb;
        TextArea m_textArea;
        Button m_browse_btn;

        public DownloadMaterialLibraryImportDialog()
        {
            InitializeComponents();
            InitializeLayout();
            this.LoadComplete += OnLoadComplete;
            this.UnLoad += OnUnLoad;
        }

        void InitializeComponents()
        {
            WindowState = WindowState.Normal;
            Title = Rhino.UI.Localization.LocalizeString("Import Material Library Zip", 1751);
            Resizable = true;
            Result = false;
      
            Size = new Size(320, 260);
            MinimumSize = new Size(320, 260);

            // The labels swap on macOS to match the handler swap in RegisterControlEvents, so each
            // button still runs the action its label names.
            DefaultButton = new Button { Text = Rhino.Runtime.HostUtils.RunningOnOSX ? Rhino.UI.Localization.LocalizeString("Open Folder", 1752) : Rhino.UI.Localization.LocalizeString("Import ZIP", 1753) };
            AbortButton = new Button { Text = Rhino.UI.Localization.LocalizeString("Close", 1754) };
            m_browse_btn = new Button { Text = Rhino.Runtime.HostUtils.RunningOnOSX ? Rhino.UI.Localization.LocalizeString("Import ZIP", 1755) : Rhino.UI.Localization.LocalizeString("Open Folder", 1756) };
            m_progress_lb = new Label();

            m_textArea = new TextArea();
            m_textArea.ReadOnly = true;
            m_textArea.Text = Rhino.UI.Localization.LocalizeString("Would you like to import the downloaded textures file named LibraryTextures_Rhino_7.zip?", 1757);
        }

        void InitializeLayout()
        {
            var buttons_layout = new TableLayout();
            buttons_layout.Spacing = new Size(5, 5);
            // An empty stretching cell comes first, pushing Close, the default button and the
            // browse button to the right.
            buttons_layout.Rows.Add(new TableRow(new TableCell(null, true), AbortButton, DefaultButton, m_browse_btn));
      
            var message_layout = new TableLayout();
            message_layout.Spacing = new Size(10, 10);
            message_layout.Rows.Add(new TableRow(m_textArea));
            message_layout.Rows.Add(new TableRow(m_progress_lb));
            // The null row takes the spare height, keeping the message and the progress label at
            // the top.
            message_layout.Rows.Add(null);

            var content = new TableLayout()
            {
                Padding = new Padding(10),
                Spacing = new Size(5, 5),
                Rows = { new TableRow { ScaleHeight = true, Cells = { message_layout } }, buttons_layout }
            };

            Content = content;
        }

        void OnLoadComplete(object sender, EventArgs e) => RegisterControlEvents();

        void OnUnLoad(object sender, EventArgs e) => UnRegisterControlEvents();

        void RegisterControlEvents()
        {
            if (!m_hook)
            {
                AbortButton.Click += OnCancelClick;
                // On a host that is neither Windows nor macOS, only the Close button gets a
                // handler.
                if (Rhino.Runtime.HostUtils.RunningOnWindows)
                {
                    DefaultButton.Click += OnOkClick;
                    m_browse_btn.Click += OnBrowseClick;
                }
                if (Rhino.Runtime.HostUtils.RunningOnOSX)
                {
                    DefaultButton.Click += OnBrowseClick;
                    m_browse_btn.Click += OnOkClick;
                }
                m_hook = true;
            }
        }

        void UnRegisterControlEvents()
        {
            if (m_hook)
            {
                AbortButton.Click -= OnCancelClick;
                // These branches must mirror RegisterControlEvents exactly, or a handler stays
                // attached after unload.
                if (Rhino.Runtime.HostUtils.RunningOnWindows)
                {
                    DefaultButton.Click -= OnOkClick;
                    m_browse_btn.Click -= OnBrowseClick;
                }
                if (Rhino.Runtime.HostUtils.RunningOnOSX)
                {
                    DefaultButton.Click -= OnBrowseClick;
                    m_browse_btn.Click -= OnOkClick;
                }
                m_hook = false;
            }
        }

        void OnBrowseClick(object sender, EventArgs e) => BrowseForFolder();
        void OnOkClick(object sender, EventArgs e) => UnZipFile();

        /// <summary>
        /// Reports success only if a copy or extraction has completed, in this or any earlier
        /// instance, because bFailed is static.
        /// </summary>
        void OnCancelClick(object sender, EventArgs e) => Close(!bFailed);

        /// <summary>
        /// Static, so it starts true once and keeps its value across instances of this dialog; only
        /// the completion steps of BrowseForFolder and UnZip set it to false.
        /// </summary>
        static bool bFailed = true;

        /// <summary>
        /// Returns false only when the folder dialog is not confirmed; otherwise it copies and
        /// returns true.
        /// </summary>
        bool BrowseForFolder()
        {
            SelectFolderDialog dlgFolder = new SelectFolderDialog();
            var rc = dlgFolder.ShowDialog(this);

            string source = "";
            // If the folder dialog is cancelled, nothing is copied and the import is not reported
            // as done.
            if (rc == DialogResult.Ok || rc == DialogResult.Yes)
            {
                source = dlgFolder.Directory;
            }
            else
            {
                return false;
            }

            string textures_path_directory = "";
            // The native call writes the RDK libraries folder into the wrapper's buffer, which is
            // read back as a string and extended with Textures.
            StringWrapper sw = new StringWrapper(textures_path_directory);
            IntPtr str = sw.NonConstPointer;
            // Get the RDK Textures folder
            UnsafeNativeMethods.RhRdkLibrariesFolder(str);
            string textures_path = sw.ToString();
            textures_path = Path.Combine(textures_path, "Textures");

            if ( Directory.Exists(source) )
            {
                // Find all the files in the selected folder
                string[] files = Directory.GetFiles(source);
                // Only files directly inside the chosen folder are copied; subfolders are not
                // searched.
                foreach (string file in files)
                {
                    var file_name = Path.GetFileName(file);
                    var destinationFilePath = Path.Combine(textures_path, file_name);
                    // Copy to the RDK Textures folder
                    File.Copy(file, destinationFilePath, true);
                    // RhinoApp.Wait lets pending messages run between files, so the window keeps
                    // responding and the label can repaint.
                    RhinoApp.Wait();

                    // The below code sets the progress label's text for the users
                    Application.Instance.Invoke(() =>
                    {
                        m_progress_lb.Text = string.Format(Rhino.UI.Localization.LocalizeString("Copying {0}", 1081), file_name);
                    });
                }
            }
            // This runs once a folder was chosen, reporting that all files were copied and setting
            // the result to success.
            Application.Instance.Invoke(() =>
            {
                m_progress_lb.Text = Rhino.UI.Localization.LocalizeString("All files copied.", 1759);
                bFailed = false;
            });

            return true;
        }

        /// <summary>
        /// Only a chosen file whose path contains the expected archive name is extracted. Any other
        /// file, or a cancelled dialog, returns false with no message and leaves bFailed unchanged.
        /// </summary>
        bool UnZipFile()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            FileFilter zip_filter = new FileFilter { Name = Rhino.UI.Localization.LocalizeString("ZIP", 1760), Extensions = new string[] { ".zip" } };
            openFileDialog.Filters.Add(zip_filter);
            openFileDialog.CurrentFilter = zip_filter;

            var dr = openFileDialog.ShowDialog(RhinoEtoApp.MainWindow);
            if (dr == DialogResult.Ok || dr == DialogResult.Yes)
            {
                string source = openFileDialog.FileName;
                if (source.Contains("LibraryTextures_Rhino_7.zip"))
                {
                    UnZip(source);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Every file entry is written straight into Textures under its own name with its folders
        /// dropped. For example, the entry "Textures/wood/oak.jpg" becomes Textures/oak.jpg, and
        /// same-named entries from different folders overwrite one another in archive order.
        /// </summary>
        void UnZip(string input_path)
        {
            string output_path = "";
            StringWrapper sw = new StringWrapper(output_path);
            IntPtr str = sw.NonConstPointer;
            // Get the RDK Textures folder
            UnsafeNativeMethods.RhRdkLibrariesFolder(str);
            string textures_path = sw.ToString();
            textures_path = Path.Combine(textures_path, "Textures");

            // The using block disposes the archive even if an extraction throws; in that case the
            // final label update is skipped and bFailed keeps its value.
            using (ZipArchive archive = ZipFile.OpenRead(input_path))
            {
                // Find the next file in the .zip archive
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    // Archives made on macOS carry a __MACOSX folder of metadata files, which are
                    // skipped only when running on macOS.
                    if (Rhino.Runtime.HostUtils.RunningOnOSX && entry.FullName.Contains("__MACOSX"))
                        continue; // Skip OSX files
                    if (entry.Name.Equals(string.Empty))
                        continue; // Skip directories
                    // Extract the file to the RDK Textures folder
                    entry.ExtractToFile(Path.Combine(textures_path, entry.Name), true);
                    RhinoApp.Wait();

                    // The below code sets the progress label's text for the users
                    Application.Instance.Invoke(() =>
                    {
                        // Invoke runs the update on the UI thread; each iteration captures its own
                        // entry, so the label names the file just extracted.
                        m_progress_lb.Text = string.Format(Rhino.UI.Localization.LocalizeString("Extracting {0}", 1082), entry.Name);
                    });
                }
            }

            // Runs only after every entry is extracted and the archive is closed, marking the
            // import as done.
            Application.Instance.Invoke(() =>
            {
                m_progress_lb.Text = Rhino.UI.Localization.LocalizeString("Extracting finished.", 1762);
                bFailed = false;
            });
        }

        public static Guid PanelId => typeof(DownloadMaterialLibraryImportDialog).GUID;

        protected override void OnLoad(EventArgs e) => base.OnLoad(e);

        protected override void OnShown(EventArgs e) => base.OnShown(e);

        protected override void OnUnLoad(EventArgs e) => base.OnUnLoad(e);

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e) => base.OnClosing(e);

        

    }
}
