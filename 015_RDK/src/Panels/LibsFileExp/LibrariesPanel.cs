/*
 * Runs a file browser over library folders: a view-model reads and writes search, filter,
 * view-mode, navigation and selection state on the Libraries data source. Reads go through
 * LibrariesReader; the setters that change state fetch LibrariesWriter and then Commit the
 * Libraries provider. Thumbnail building walks the whole RootFolder tree depth-first on a
 * background task, under a semaphore and a generation counter. The walk produces one
 * LibrariesThumbnail per folder and file, or updates a cached list in place, and uses Hidden flags
 * to show only what belongs to the current folder. Images load after a 200 ms delay, centred on a
 * square canvas, and then OnItemImageUpdate is raised.
 */
#pragma warning disable 1591

using System; 
using System.Collections.Generic;
using System.IO;
using System.Collections;

using Rhino.UI;
using Rhino.PlugIns;
using Rhino.Display;
using Rhino.Collections;
using Rhino.Render;
using Rhino.Commands;
using Rhino.FileIO;

using Rhino.Runtime.InteropWrappers;
using Eto.Forms;
using Eto.Drawing;
using Rhino.UI.Controls;
using System.Linq;


namespace RDK.Panels.LibsFileExp
{
    using RenderContent = Rhino.Render.RenderContent;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    using Rhino;
    using RDK.Controls;
    using Rhino.UI.Controls;
    using System.IO;
    using Eto.Drawing;
    using RDK.DataSources;
    using System.Runtime.InteropServices;
    using Rhino.Runtime.InteropWrappers;
    using System.Collections;
    using static RDK.DataSources.LibrariesData;
    using Rhino.Runtime;
    using Rhino.Render;
    using RDK.Utilities;
    using System.Security.Cryptography;


    /// <summary>
    /// Grid cell that paints three small filled dots in a row as its browse glyph, and also offers
    /// a rounded-rectangle path helper.
    /// </summary>
    class FolderBrowseButton : Eto.Forms.DrawableCell
    {
        protected override void OnPaint(CellPaintEventArgs e)
        {
            base.OnPaint(e);

            // The centre comes from the clip rectangle's size alone: for a 40 by 20 clip, left is
            // 20 and top is 10. With radius 2, the three 4 by 4 ellipse boxes start at x 18, 11
            // and 25, all at y 8, so the dots sit 7 pixels apart.
            var cr = e.ClipRectangle;
            float offsetX = 7;
            float left = (cr.Width / 2);
            float top = (cr.Height / 2);
            float radius = 2.0f;

            e.Graphics.FillEllipse(Eto.Drawing.SystemColors.ControlText, left - radius, top - radius, radius + radius, radius + radius);
            e.Graphics.FillEllipse(Eto.Drawing.SystemColors.ControlText, left - radius - offsetX, top - radius, radius + radius, radius + radius);
            e.Graphics.FillEllipse(Eto.Drawing.SystemColors.ControlText, left - radius + offsetX, top - radius, radius + radius, radius + radius);
        }

        /// <summary>
        /// Places a diameter-sized square in each corner in turn and adds a quarter arc there,
        /// clockwise from the top left. For bounds (0,0,100,50) and radius 10, the squares sit at
        /// (0,0), (80,0), (80,30) and (0,30). The joins between consecutive arcs form the straight
        /// sides, and CloseFigure links the last arc back to the first.
        /// </summary>
        public static Eto.Drawing.GraphicsPath DrawRoundedRect(RectangleF bounds, int radius)
        {
            int diameter = radius * 2;
            Size size = new Size(diameter, diameter);
            RectangleF arc = new Eto.Drawing.RectangleF(bounds.Location, size);
            Eto.Drawing.GraphicsPath path = new Eto.Drawing.GraphicsPath();

            // A zero radius would give zero-size arc squares, so a plain rectangle is returned
            // instead.
            if (radius == 0)
            {
                path.AddRectangle(bounds);
                return path;
            }

            // top left arc
            path.AddArc(arc, 180, 90);

            // top right arc
            arc.X = bounds.Right - diameter;
            path.AddArc(arc, 270, 90);

            // bottom right arc
            arc.Y = bounds.Bottom - diameter;
            path.AddArc(arc, 0, 90);

            // bottom left arc
            arc.X = bounds.Left;
            path.AddArc(arc, 90, 90);

            path.CloseFigure();
            return path;
        }
    }

    // This class is for creating nodes of the Folder tree/hierarchy
    class FolderElement : Eto.Forms.TreeGridItem
    {
        public string Name { get; set; }

        public Eto.Drawing.Image BrowseImage { get; set; }

        //==========================================================================
        public FolderElement()
        {
            Name = "";
            // Each new element loads the ellipsis icon from the embedded resources and scales it
            // to 20 by 20.
            BrowseImage = Icon.FromResource("RDK.Resources.ellipsis.ico").WithSize(20, 20);
        }
    }

    /// <summary>
    /// Thumbnail used by the Libraries view, tagged with a serial number taken from a counter that
    /// all instances share.
    /// </summary>
    internal class LibrariesThumbnail : Thumb
    {
        private readonly int m_Serial;
        /// <summary>
        /// Static, so the numbering continues across every LibrariesThumbnail created in the
        /// process: the first gets 0, the next 1, and so on.
        /// </summary>
        private static int m_NextSerial;

        /// <summary>
        /// Exposed through ImageLoaded for callers; nothing in this class sets it.
        /// </summary>
        private bool m_ImageLoaded = false;

        //=============================================
        public int Serial
        {
            get { return m_Serial; }
        }

        //=============================================
        public bool ImageLoaded
        {
            get
            {
                return m_ImageLoaded;
            }

            set
            {
                m_ImageLoaded = value;
            }
        }

        public LibrariesThumbnail(string label)
        {
            Title = label;
            m_Serial = m_NextSerial++;
        }
    }

    /// <summary>
    /// Controller that declares the ContentLookup and Libraries data sources it depends on. It
    /// keeps per-walk state in fields shared by EnumerateFiles, its recursive helper and
    /// CachedThumbFor.
    /// </summary>
    class LibrariesViewModel : GenericController
    {
        /// <summary>
        /// Painted over the whole square canvas in DrawImageOnTop before the loaded image is
        /// centred on it.
        /// </summary>
        public Eto.Drawing.Color BackgroundColor; // used for fitting images in a box without resizing them...

        /// <summary>
        /// Replaced with the newest walk's results each time the thumbnail list is built.
        /// </summary>
        private List<FileData> m_fileDataList = null;
        /// <summary>
        /// Created once and cancelled only in Dispose. UpdateImages copies its token into m_token,
        /// so delayed image loads still pending at disposal are skipped.
        /// </summary>
        private readonly CancellationTokenSource m_source = new CancellationTokenSource();
        private CancellationToken m_token;

        /// <summary>
        /// Reassigned at the end of every level of EnumerateFilesRecursive to the list that walk
        /// filled or updated.
        /// </summary>
        private ArrayList m_ui_list = null;

        private CancellationTokenSource m_source_shown_files = new CancellationTokenSource();

        /// <summary>
        /// Raised by OnImageUpdate after each image-load attempt. That attempt runs as a task
        /// continuation, so handlers may be called off the UI thread.
        /// </summary>
        public event ItemImageUpdateHandler OnItemImageUpdate;

        public delegate void ItemImageUpdateHandler(object sender, EventArgs e);

        /// <summary>
        /// filesRecursive walks the whole tree and produces thumbnails. folders only collects the
        /// direct subfolders of the starting folder, with no recursion and no thumbnails.
        /// </summary>
        public enum EnumerateFilesFor: int
        {
            filesRecursive=0,
            folders=1
        }



        /// <summary>
        /// Supplies the content folder, the fallback root and the last-navigated location used
        /// below.
        /// </summary>
        public LibraryPanelSettings Settings { get; set; } = LibraryPanelSettings.Libraries;

        public LibrariesViewModel()
        {
            // Seeds the flag from persistent settings; EnumerateFiles reads the setting again at
            // the start of every walk.
            m_show_only_files_in_current_folder = !GetShowFilesRecursive();
        }

        /// <summary>
        /// Returns the "Library" child of the RDK persistent settings, or null when RdkUtilities
        /// provides none.
        /// </summary>
        static public Rhino.PersistentSettings EnsureSettings()
            => RDK.Utilities.RdkUtilities.PersistentSettings()?.AddChild("Library");
        /// <summary>
        /// Defaults to true when the key is absent, but returns false when there are no settings at
        /// all. In that case ShowOnlyFilesInCurrentFolder reads as true.
        /// </summary>
        static public bool GetShowFilesRecursive()
            => (EnsureSettings() is PersistentSettings pss) ? pss.GetBool("show-files-recursive", true) : false;

        static public void SetShowFilesRecursive(bool show)
            => EnsureSettings()?.SetBool("show-files-recursive", show);

        public bool ShowOnlyFilesInCurrentFolder
        {
            // Not cached: each read goes back to persistent settings. A change only affects
            // thumbnails from the next walk on.
            get
            {
                return !GetShowFilesRecursive();
            }

            set
            {
                SetShowFilesRecursive(!value);
            }
        }

        //=============================================
        public string SearchText
        {
            get
            {
                // Falls back to an empty string when the Libraries data source is unavailable.
                var libraries = LibrariesReader;
                return libraries != null ? libraries.SearchText() : "";
            }

            set
            {
                // The setters that change the data source all follow this sequence: fetch the
                // writer, return quietly if it is null, change it, then Commit the Libraries
                // provider.
                var libraries = LibrariesWriter;
                if (libraries == null)
                {
                    return;
                }

                libraries.SetSearchText(value);
                Commit(DataSource.ProviderIds.Libraries);
            }
        }

        //=============================================
        public bool UseWholeWord
        {
            get
            {
                var libraries = LibrariesReader;
                // Reads false when the data source is unavailable, as do the other flag getters
                // below.
                return libraries == null ? false : libraries.UseWholeWord();
            }
            set
            {
                var libraries = LibrariesWriter;
                if (libraries == null)
                {
                    return;
                }

                libraries.SetUseWholeWord(value);
                Commit(DataSource.ProviderIds.Libraries);
            }
        }

        //=============================================
        public bool UseRegularExpressions
        {
            get
            {
                var libraries = LibrariesReader;
                return libraries == null ? false : libraries.UseRegularExpressions();
            }
            set
            {
                var libraries = LibrariesWriter;
                if (libraries == null)
                {
                    return;
                }

                libraries.SetUseRegularExpressions(value);
                Commit(DataSource.ProviderIds.Libraries);
            }
        }
        //=============================================
        public bool IsRegularExpressionBad => LibrariesReader != null && LibrariesReader.IsRegularExpressionBad();
        //=============================================
        public KindFilterFlags KindFilterFlags
        {
            get
            {
                var libraries = LibrariesReader;
                // NoFilter is the value reported when there is no data source.
                return libraries != null ? libraries.GetKindFilterFlags() : KindFilterFlags.NoFilter;
            }
            set
            {
                var libraries = LibrariesWriter;
                if (libraries == null)
                {
                    return;
                }
                libraries.SetKindFilterFlags(value);
                Commit(DataSource.ProviderIds.Libraries);
            }
        }

        //=============================================
        public string ContentFolder()
        {
            return Settings.ContentFolder;
        }

        //=============================================
        public void SetRootToContentFolder()
        {
            // The folder is created if missing. Otherwise the RootFolder setter, which rejects
            // non-existent paths, would replace it with the fallback root.
            var folder = ContentFolder();

            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }

            // Root is set before the current folder because the walk compares the two. Setting
            // CurrentFolder also clears the selection and commits.
            RootFolder = folder;
            CurrentFolder = folder;
        }

        //=============================================
        public void SetRootToDocumentsFolder()
        {
            // The Documents path comes from a native call filling a StringHolder. If the call
            // fails, neither folder changes.
            using (var folderName = new StringHolder())
            {
                if (UnsafeNativeMethods.CRhinoFileUtilities_GetMyDocumentsFolder(folderName.NonConstPointer()))
                {
                    var folder = folderName.ToString();
                    RootFolder = folder;
                    CurrentFolder = folder;
                }
            }
        }

        //=============================================
        public override void RequiredDataSources(ref SimpleArrayGuid array)
        {
            // Lists the providers this controller needs, for the base class to resolve.
            array.Append(DataSource.ProviderIds.ContentLookup );
            array.Append(DataSource.ProviderIds.Libraries );
        }

        //=============================================
        protected LibrariesData LibrariesReader
        {
            get
            {
                // Read access: GetData without the extra arguments the writer passes.
                return GetData(DataSource.ProviderIds.Libraries, false) as LibrariesData;
            }
        }

        //=============================================
        protected LibrariesData LibrariesWriter
        {
            get
            {
                // Each use of the writer in this class is followed by a Commit.
                return GetData(DataSource.ProviderIds.Libraries, true, true) as LibrariesData;
            }
        }

        //=============================================
        public RDK.DragDrop.DragDropDataCollection DragDropDataCollection
        {
            get
            {
                // Fetched from the DragDropLibraries provider on every read of the property.
                var dd = GetData(DataSource.ProviderIds.DragDropLibraries, false, true) as RDK.DragDrop.DragDrop;

                return dd.GetDragDataCollection();
            }
        }

        //=============================================
        public string RootFolder
        {
            get
            {
                return m_RootFolder;
            }

            set
            {
                // Assigning the stored value again does nothing.
                if (m_RootFolder != value)
                {
                    var fb = Settings.FallbackRootFolder;
                    // A missing folder, or any path beginning with FallbackRootFolder, becomes the
                    // fallback root itself. If the fallback is F, then F plus "\Sub" yields F. A
                    // null value also maps to the fallback, because Directory.Exists returns false
                    // for null.
                    if (!Directory.Exists(value) || value.StartsWith(fb))
                    {
                        m_RootFolder = fb;
                    }
                    else
                    {
                        m_RootFolder = value;
                    }
                }
            }
        }

        //=============================================
        public string CurrentFolder
        {
            get
            {
                // Null without a reader; the reader is fetched twice on the normal path.
                if (LibrariesReader == null)
                {
                    return null;
                }

                return LibrariesReader.CurrentFolder();
            }

            set
            {
                var folder = value;
                // A missing folder is swapped for the fallback root before anything is written.
                if (!Directory.Exists(folder))
                {
                    folder = Settings.FallbackRootFolder;
                }

                var libraries = LibrariesWriter;
                if (libraries != null)
                {
                    // The selection is cleared with an empty collection before the folder changes,
                    // and one Commit publishes both edits.
                    using (var selection = new FileNameCollection())
                    {
                        libraries.SetSelection(selection);
                        libraries.SetCurrentFolder(folder);
                        Commit(DataSource.ProviderIds.Libraries);
                    }
                }

                // Saved even when no writer was available, so the remembered location can differ
                // from the data source's current folder.
                Settings.LastNavigatedLocation = folder;
            }
        }

        //=============================================
        public void SetSelection(FileNameCollection collection)
        {
            var libraries = LibrariesWriter;
            if (libraries != null)
            {
                libraries.SetSelection(collection);
                Commit(DataSource.ProviderIds.Libraries);
            }
        }

        //=============================================
        public void GetSelection(ref FileNameCollection collection)
        {
            // Without a reader the caller's collection is left untouched.
            if (LibrariesReader == null)
            {
                return;
            }

            LibrariesReader.GetSelection(ref collection);
            return;
        }

        //=============================================
        public void GetSearchHistory(out List<string> history)
        {
            // The out list is assigned on every path, as an empty list when no reader exists.
            if (LibrariesReader == null)
            {
                history = new List<string>();
                return;
            }

            LibrariesReader.GetSearchHistory(out history);
        }

        //=============================================
        public void UpdateSearchHistory()
        {
            // Goes through the reader and is not committed, unlike the setters above.
            if (LibrariesReader == null)
            {
                return;
            }

            LibrariesReader.UpdateSearchHistory();
        }
        //=============================================
        public void ClearSearchHistory()
        {
            if (LibrariesReader == null)
            {
                return;
            }

            LibrariesReader.ClearSearchHistory();
        }

        //=============================================
        public FileRename GetRename()
        {
            // This method and the getters below return null, an empty size or 0 when no reader is
            // available.
            if (LibrariesReader == null)
            {
                return null;
            }

            return LibrariesReader.GetRename();
        }

        //=============================================
        public UserInterfaceCommandArray GetCommands(bool bMenuCheckSel = true)
        {
            if (LibrariesReader == null)
            {
                return null;
            }

            return LibrariesReader.GetCommands(bMenuCheckSel);
        }

        //=============================================
        public FileObject NewFileObject(string path)
        {
            // A null result here makes every enumeration and image method below skip its work.
            if (LibrariesReader == null)
            {
                return null;
            }

            return LibrariesReader.NewFileObject(path);
        }

        //=============================================
        public System.Drawing.Size GetPixelSize()
        {
            if (LibrariesReader == null)
            {
                return new System.Drawing.Size(0, 0);
            }

            return LibrariesReader.GetPixelSize();
        }

        //=============================================
        public int GetSizePercentage()
        {
            if (LibrariesReader == null)
            {
                return 0;
            }

            return LibrariesReader.GetSizePercentage();
        }

        //=============================================
        public bool SetSizePercentage(int percent)
        {
            // Commits even when SetSizePercentage returns false; the method returns false only if
            // there is no writer or the call failed.
            var libraries = LibrariesWriter;
            var result = false;

            if (libraries != null)
            {
                result = libraries.SetSizePercentage(percent);
                Commit(DataSource.ProviderIds.Libraries);
            }

            return result;
        }

        //=============================================
        public uint GetViewMode()
        {
            if (LibrariesReader != null)
            {
                return LibrariesReader.GetViewMode();
            }
            else
            {
                return 0;
            }
        }

        //=============================================
        public void SetViewMode(uint mode)
        {
            var libraries = LibrariesWriter;
            if (libraries != null)
            {
                libraries.SetViewMode(mode);
                Commit(DataSource.ProviderIds.Libraries);
            }
        }



        /// <summary>
        /// Incremented by every thumbnail request so that a queued request can tell it has been
        /// superseded.
        /// </summary>
        int m_enumerate_generation = 0;
        /// <summary>
        /// Lets only one walk run at a time, because the walk mutates the shared m_update_list,
        /// m_current_folder_on and related fields.
        /// </summary>
        private readonly SemaphoreSlim m_enumerate_lock = new SemaphoreSlim(1, 1);

        /// <summary>
        /// If ui_list is null we make a new one.  But if it's not null
        /// We try to reuse the old list.  In that case if the list of files is the same
        /// but the folders are different we will change the image list stored by ThumbsViewer
        /// </summary>
        /// <param name="ui_list"></param>
        /// <returns></returns>
        public async Task<ArrayList> CreateThumbnailsFromFilesInCurrentFolderRecursive(ArrayList ui_list)
        {
            // Calls A, B and C give generations 1, 2 and 3. A takes the lock while B and C wait.
            // When A releases, B sees 2 against 3 and returns null, and only C does the walk.
            var generation = ++this.m_enumerate_generation;
            await m_enumerate_lock.WaitAsync();  // next step waits for semaphore claim, retunrs null if current request is already superseded by a new one 

            try
            {
                if (generation != this.m_enumerate_generation)
                {
                    return null;
                }

                return await CreateThumbnailsFromFilesInCurrentFolderRecursiveLocked(ui_list);
            }
            finally { m_enumerate_lock.Release(); }
        }

        private async Task<ArrayList> CreateThumbnailsFromFilesInCurrentFolderRecursiveLocked(ArrayList ui_list)
        {
            // The shared list is emptied up front; it is reassigned to the new results before
            // returning.
            if (null == m_fileDataList)
            {
                m_fileDataList = new List<FileData>();
            }
            else
            {
                m_fileDataList.Clear();
            }

            // Snapshot used to drop the result if the user navigates while the background walk
            // runs.
            var tmpCurrentFolder = CurrentFolder;

            // The walk always starts at RootFolder, not at the current folder; what the current
            // folder shows is expressed through Hidden flags.
            var enumFolder = RootFolder;
            var tmp_list = new ArrayList();

            var enumerationResults = new List<FileData>();

            // Count before the walk, compared with the number of entries found to spot a cached
            // list that no longer matches the tree.
            int cachedThumbCount = ui_list != null ? ui_list.Count : 0;

            // With no cached list, thumbnails go into a fresh tmp_list. Otherwise the cached list
            // is passed in; when it is not empty its thumbnails are updated in place by position
            // rather than appended.
            if (ui_list == null)
            {
                await Task.Run(() =>
                {
                    EnumerateFiles(enumFolder, EnumerateFilesFor.filesRecursive, ref enumerationResults, tmp_list);
                });
            }
            else
            {
                await Task.Run(() =>
                {
                    EnumerateFiles(enumFolder, EnumerateFilesFor.filesRecursive, ref enumerationResults, ui_list);
                });
            }

            // A navigation during the walk makes the result obsolete; null tells the caller not to
            // use it.
            if (tmpCurrentFolder != CurrentFolder)
            {
                return null;
            }

            // Incremental path may leave fewer thumbs than the directory contains (bucket iteration);
            // rebuild once off the UI thread when that happens or a folder assignment went stale.
            if (ui_list != null && (m_update_list_stale || enumerationResults.Count != cachedThumbCount))
            {
                // If the cached list had 10 thumbs and the tree now has 12 entries, or any
                // position held a different path, a full walk builds a new list. That list is
                // returned in place of the cached one.
                var rebuiltResults = new List<FileData>();
                var rebuiltList = new ArrayList();
                await Task.Run(() =>
                {
                    EnumerateFiles(enumFolder, EnumerateFilesFor.filesRecursive, ref rebuiltResults, rebuiltList);
                });
                if (tmpCurrentFolder != CurrentFolder)
                {
                    return null;
                }

                m_fileDataList = rebuiltResults;
                return rebuiltList;
            }

            // On the in-place path the same ui_list object is returned with its Hidden flags
            // refreshed.
            m_fileDataList = enumerationResults;
            return ui_list == null ? tmp_list : ui_list; // Return the new list for the ListControl to rebuild itself - else return null if list still contains the objects.
        }

        /// <summary>
        /// True when this walk updates an existing non-empty thumbnail list rather than adding to
        /// it.
        /// </summary>
        bool m_update_list = false;
        /// <summary>
        /// Set by CachedThumbFor whenever a position cannot be matched, which triggers the rebuild.
        /// </summary>
        bool m_update_list_stale = false;
        /// <summary>
        /// Copy of the persisted setting taken at the start of each filesRecursive walk.
        /// </summary>
        bool m_show_only_files_in_current_folder = true;
        /// <summary>
        /// Whether the entry being visited currently belongs to what should be visible.
        /// </summary>
        bool m_current_folder_on = false;
        /// <summary>
        /// Folder whose direct children are shown in show-only mode; it stays empty until a
        /// root-level folder is reached or a subtree at depth 1 is finished.
        /// </summary>
        string m_currentFolder = "";
        /// <summary>
        /// Backing field for RootFolder; null until the setter first runs.
        /// </summary>
        string m_RootFolder;

        //=============================================
        public void EnumerateFiles(
            string folder,
            EnumerateFilesFor type,
            ref List<FileData> result,
            ArrayList ui_list
            )
        {
            if (type == EnumerateFilesFor.filesRecursive)
            {
                // State is reset per walk because the recursion reads and changes these fields as
                // it goes.
                m_show_only_files_in_current_folder = !GetShowFilesRecursive();
                m_currentFolder = "";
                // ui_list must not be null for filesRecursive; folders mode never reads or writes
                // it.
                m_update_list = ui_list.Count > 0;
                m_update_list_stale = false;
                m_current_folder_on = false;

                // When root and current folder are the same, visibility starts switched on before
                // any entry is seen.
                if (this.RootFolder.Equals(this.CurrentFolder))
                {
                    m_current_folder_on = true;
                }
            }
            // index counts entries across the whole walk in visit order, so it lines up with
            // positions in a cached list. depth is 1 while the root's own children are visited.
            int index = 0;
            int depth = 0;
            // Cached-list updating applies only to filesRecursive with a non-empty list.
            EnumerateFilesRecursive(folder, type, ref result, ui_list, ref index, ref depth, type == EnumerateFilesFor.filesRecursive && m_update_list);
        }

        /// <summary>
        /// Matches a cached thumbnail purely by position, comparing full paths case-insensitively.
        /// If one file is inserted early in the order, every later index points at the wrong entry,
        /// each lookup fails, and the stale flag forces a rebuild.
        /// </summary>
        private LibrariesThumbnail CachedThumbFor(ArrayList ui_list, int index, FileData file_data)
        {
            if (index >= ui_list.Count)
            {
                m_update_list_stale = true;
                return null;
            }

            var existing = ui_list[index] as LibrariesThumbnail;
            var existing_data = existing?.Data as FileData;
            if (existing_data == null || !string.Equals(existing_data.FullPath, file_data.FullPath, StringComparison.OrdinalIgnoreCase))
            {
                m_update_list_stale = true;
                return null;
            }

            return existing;
        }

        //=============================================
        private void EnumerateFilesRecursive(
            string folder,
            EnumerateFilesFor type,
            ref List<FileData> result,
            ArrayList ui_list,
            ref int index,
            ref int depth,
            bool bUpdateList
            )
        {
            // Incremented here but decremented by the caller after the recursive call returns.
            depth++;
            // A null FileObject leaves result and ui_list untouched.
            var fo = NewFileObject(folder);
            if (fo != null)
            {
                using (var iter = fo.NewIterator())
                {
                    foreach (var f in iter)
                    {
                        if (f.IsFolder())
                        {
                            if (type == EnumerateFilesFor.folders)
                            {
                                // In folders mode each subfolder is recorded with no descent into
                                // it.
                                result.Add(new FileData(f));
                            }
                            else if (type == EnumerateFilesFor.filesRecursive)
                            {
                                FileData data = new FileData(f);
                                // Show-only mode takes the current folder as the shown folder at
                                // any root-level folder. Recursive mode switches visibility on on
                                // reaching the current folder itself, and it stays on for that
                                // whole subtree.
                                if (m_show_only_files_in_current_folder)
                                {
                                    if (depth == 1 && data.IsFolder)
                                    {
                                        m_currentFolder = this.CurrentFolder;
                                        m_current_folder_on = true;
                                    }
                                }
                                else
                                {
                                    if (data.FullPath.Equals(this.CurrentFolder))
                                    {
                                        m_current_folder_on = true;
                                    }
                                }

                                if (m_show_only_files_in_current_folder)
                                {
                                    // Visibility is recomputed from the parent: with current
                                    // folder R/Sub, the folder Sub at depth 1 has parent R, which
                                    // differs, so it is hidden, while files directly in Sub match
                                    // and show.
                                    if (data.HasParent)
                                    {
                                        m_current_folder_on = data.Parent.FullPath.Equals(m_currentFolder);
                                    }

                                    if (bUpdateList)
                                    {
                                        var t = CachedThumbFor(ui_list, index, data);
                                        if (t != null)
                                        {
                                            if (m_current_folder_on)
                                            {
                                                // Inside this branch
                                                // m_show_only_files_in_current_folder is true, so a
                                                // matching folder is shown; this gives the same
                                                // result as the new-thumbnail path below.
                                                t.Hidden = !m_show_only_files_in_current_folder;
                                            }
                                            else
                                            {
                                                t.Hidden = true;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        var t = new LibrariesThumbnail(data.Name)
                                        {
                                            Hidden = !m_current_folder_on,
                                            Data = data,
                                        };
                                        ui_list.Add(
                                            t
                                            );
                                    }

                                    // Result and index advance for every folder, whether or not a
                                    // cached thumb matched, so positions stay aligned with the
                                    // fresh walk.
                                    result.Add(data);
                                    index++;
                                }
                                else
                                {
                                    // In recursive mode folder thumbnails are always hidden and
                                    // only files are shown.
                                    if (bUpdateList)
                                    {
                                        var t = CachedThumbFor(ui_list, index, data);
                                        if (t != null)
                                        {
                                            t.Hidden = true;
                                        }
                                    }
                                    else
                                    {
                                        var t = new LibrariesThumbnail(data.Name)
                                        {
                                            Hidden = true,
                                            Data = data,
                                        };
                                        ui_list.Add(
                                            t
                                            );
                                    }

                                    result.Add(data);
                                    index++;
                                }


                                // Result, index, depth and the update flag are shared with the
                                // whole recursion.
                                EnumerateFilesRecursive(
                                    f.FullPath(),
                                    type,
                                    ref result,
                                    ui_list,
                                    ref index,
                                    ref depth,
                                    bUpdateList
                                    );
                                // Balances the increment made at the start of the recursive call.
                                depth--;
                                // Leaving the current folder's subtree switches recursive-mode
                                // visibility back off.
                                if (data.FullPath.Equals(this.CurrentFolder))
                                {
                                    m_current_folder_on = false;
                                }
                                // Returning to the root's children when root is the current folder
                                // restores the shown folder. Root-level files visited after this
                                // subtree become visible again.
                                if (m_show_only_files_in_current_folder && depth == 1 && this.RootFolder.Equals(this.CurrentFolder))
                                {
                                    m_currentFolder = this.CurrentFolder;
                                    m_current_folder_on = true;
                                }
                            }
                        }
                        else if (type == EnumerateFilesFor.filesRecursive)
                        {
                            FileData data = new FileData(f);

                            // A file is visible only when its parent is the shown folder; in
                            // recursive mode m_current_folder_on comes from the folder logic
                            // above.
                            if (m_show_only_files_in_current_folder && data.HasParent)
                            {
                                m_current_folder_on = data.Parent.FullPath.Equals(m_currentFolder);
                            }

                            if (bUpdateList)
                            {
                                var t = CachedThumbFor(ui_list, index, data);
                                if (t != null)
                                {
                                    if (m_current_folder_on)
                                    {
                                        // Files marked hidden stay hidden even inside the visible
                                        // folder.
                                        t.Hidden = data.IsHidden;
                                    }
                                    else
                                    {
                                        t.Hidden = true;
                                    }
                                }
                            }
                            else
                            {
                                bool hidden = false;
                                if (m_current_folder_on)
                                {
                                    hidden = data.IsHidden;
                                }
                                else
                                {
                                    hidden = true;
                                }

                                var t = new LibrariesThumbnail(data.Name)
                                {
                                    Hidden = hidden,
                                    Data = data,
                                }
                                ;
                                ui_list.Add(
                                    t
                                    );
                            }

                            // Every file gets a result entry and an index slot, visible or not.
                            result.Add(data);
                            index++;

                        }
                    }
                }

                // The native object is released after the iterator's using block has disposed the
                // iterator.
                fo.DeleteThis();
            }

            m_ui_list = ui_list;
        }

        //=============================================
        public void UpdateImages(Thumb thumb)
        {
            m_token = m_source.Token;

            // Each call schedules its own load 200 ms later. Passing the token skips the
            // continuation if the source was cancelled before it starts.
            Task.Delay(TimeSpan.FromMilliseconds(200)).ContinueWith((task) =>
            {
                UpdateImagesInThread(thumb);
            }, m_token);
        }

        //=============================================
        public void UpdateImagesInThread(Thumb thumb)
        {
            // Only LibrariesThumbnail items carrying FileData are loaded; anything else still
            // raises the update event.
            var lthumb = thumb as LibrariesThumbnail;
            if (lthumb != null)
            {
                var data = lthumb.Data as FileData;
                if (data != null)
                {
                    // Checked again because cancellation can happen between scheduling and
                    // running.
                    if (m_token.IsCancellationRequested)
                    {
                        return;
                    }

                    var fo = NewFileObject(data.FullPath);

                    if (fo != null)
                    {
                        var bmp = fo.GetImage();
                        if (bmp != null)
                        {
                            // The canvas is a square of the larger side: a 120 by 80 image gets a
                            // 120 by 120 canvas, so thumbnails share one aspect ratio.
                            var size = Math.Max(bmp.Width, bmp.Height);
                            var new_bmp = new Eto.Drawing.Bitmap(new Size(size, size), PixelFormat.Format32bppRgb);

                            DrawImageOnTop(new_bmp, bmp.ToEto());

                            lthumb.Image = new_bmp;
                        }

                        fo.DeleteThis();
                    }
                }
            }

            // Raised even when no image was produced.
            OnImageUpdate();
        }

        //=============================================
        public void DrawImageOnTop(Eto.Drawing.Bitmap largeBmp, Eto.Drawing.Bitmap smallBmp)
        {
            var graphics = new Eto.Drawing.Graphics(largeBmp);
            graphics.FillRectangle(BackgroundColor, 0, 0, (float)largeBmp.Width, (float)largeBmp.Height);

            // Integer centring: a 120 by 80 image on a 121 by 121 canvas lands at (0,20). A source
            // larger than the canvas gets negative offsets and is cropped.
            int x = (largeBmp.Width - smallBmp.Width) / 2;
            int y = (largeBmp.Height - smallBmp.Height) / 2;
            graphics.DrawImage(smallBmp, new Eto.Drawing.Point(x, y));
            // Disposed explicitly so the drawing is finished before the bitmap is assigned to the
            // thumbnail.
            graphics.Dispose();
        }

        //=============================================
        public FileData FileData(string path)
        {
            var fo = NewFileObject(path);
            if (fo == null)
            {
                return null;
            }

            // The FileData snapshot is built before the native object is released.
            FileData data = new FileData(fo);
            fo.DeleteThis();
            return data;
        }

        //=============================================
        public FileData FileDataParent(FileData data)
        {
            // Returns null when no reader exists or the object has no parent; the original object
            // is released on both paths.
            var fo = NewFileObject(data.FullPath);
            if (fo == null)
            {
                return null;
            }

            var p = fo.Parent();
            if (p != null)
            {
                FileData fd = new FileData(p);
                fo.DeleteThis();
                return fd;
            }


            fo.DeleteThis();

            return null;
        }

        //=============================================
        public System.Drawing.Bitmap FileDataImage(FileData data)
        {
            var fo = NewFileObject(data.FullPath);
            if (fo == null)
            {
                return null;
            }

            // Returns the bitmap unconverted, without the square padding that UpdateImagesInThread
            // applies.
            var bmp = fo.GetImage();
            fo.DeleteThis();
            return bmp;
        }

        //=============================================
        public List<FileData> GetFolderFiles(FileData data)
        {
            // Collects only the immediate subfolders; files are skipped, and a path that is not a
            // folder gives an empty list.
            var rlist = new List<FileData>();
            var fo = NewFileObject(data.FullPath);

            if (fo != null)
            {
                if (fo.IsFolder())
                {
                    using (var iter = fo.NewIterator())
                    {
                        foreach (var f in iter)
                        {
                            if (f.IsFolder())
                            {
                                rlist.Add(new FileData(f));
                            }
                        }
                    }
                }

                fo.DeleteThis();
            }

            return rlist;
        }

        //=============================================
        public bool CanGoBackwards()
        {
            var libraries = LibrariesReader;
            return libraries == null ? false : libraries.CanGoBackwards();
        }

        //=============================================
        public bool CanGoForwards()
        {
            var libraries = LibrariesReader;
            return libraries == null ? false : libraries.CanGoForwards();
        }

        //=============================================
        public bool GoBackwards()
        {
            var result = false;
            var libraries = LibrariesWriter;

            if (libraries != null)
            {
                result = libraries.GoBackwards();
                // Commits whether or not the move succeeded; GoForwards below does the same.
                Commit(DataSource.ProviderIds.Libraries);
            }

            return result;
        }

        //=============================================
        public bool GoForwards()
        {
            var result = false;
            var libraries = LibrariesWriter;
            if (libraries != null)
            {
                result = libraries.GoForwards();
                Commit(DataSource.ProviderIds.Libraries);
            }

            return result;
        }

        //=============================================
        private void OnImageUpdate()
        {
            // With no subscribers the update is dropped.
            if (OnItemImageUpdate == null)
            {
                return;
            }

            OnItemImageUpdate(this, new EventArgs());
        }

        //=============================================
        public bool DropContents(
            RDK.DragDrop.DragDropDataCollection collection,
            RenderContent content,
            RDK.DragDrop.DragDrop.DragOperation op
            )
        {
            // The drop runs inside an undo record, and a null content is passed to native code as
            // a zero pointer.
            using (NewUndoHelper(Localization.LocalizeString("Content file created", 1063)))
            {
                var pContent = content != null ? content.CppPointer : System.IntPtr.Zero;

                // Written through the DragDropLibraries provider, but the commit goes to
                // DragDropTopLevel.
                var dd = GetData(DataSource.ProviderIds.DragDropLibraries, true, true) as RDK.DragDrop.DragDrop;
                if (null == dd)
                    return false;
                var result = dd.SetDragDataCollection(collection, pContent, op);
                Commit(DataSource.ProviderIds.DragDropTopLevel);
                return result;
            }
        }

        protected override void Dispose(bool isDisposing)
        {
            // Cancelling first stops pending delayed image loads before the base class tears down.
            m_source?.Cancel();
            m_source_shown_files?.Cancel();
            base.Dispose(isDisposing);
        }

    }

    // A class holding information about a file/folder, as used by the Panels.
    class FileData
    {
        public string Name { get; set; }
        public string FullPath { get; set; }
        public bool IsFolder { get; set; }
        public bool HasParent { get; set; }
        public Eto.Drawing.Bitmap Image { get; set; }
        public bool IsHidden { get; set; }
        /// <summary>
        /// Each read wraps _fo.Parent() in a new FileData; HasParent, by contrast, was computed
        /// once in the constructor.
        /// </summary>
        public FileData Parent
        {
            get
            {
                return new FileData(_fo.Parent());
            }
        }

        private readonly FileObject _fo;

        /// <summary>
        /// Copies name, path and flags at construction, so later changes on disk are not reflected.
        /// </summary>
        public FileData(FileObject fo)
        {
            Name = fo.Name();
            FullPath = fo.FullPath();
            IsFolder = fo.IsFolder();
            IsHidden = fo.IsHidden();
            HasParent = fo.Parent() != null;
            _fo = fo;
        }
    }
}
