/*
 * Gives the libraries dialog access to the Libraries data source. Reads go through
 * LibrariesReader. Changes go through LibrariesWriter, followed by Commit for the same provider.
 * Folder listings become ThumbWithLabel items carrying FileData, with the stored selection marked
 * on them. Thumbnails come later from a delayed background task that raises OnItemImageUpdate once
 * per file. Native FileObject and iterator wrappers created here are released with DeleteThis
 * after their data has been copied. Drops go through the DragDropLibraries source inside one undo
 * record.
 */
using Rhino.UI.Controls;
using System;
using System.Collections.Generic;
using System.Drawing;
using Rhino.Render;
using Eto.Forms;
using Rhino.Runtime.InteropWrappers;
using RDK.DataSources;
using Rhino.UI;
using Eto.Drawing;
using RDK.DragDrop;
using System.Threading.Tasks;
using RDK.Controls.Thumbnaillist;

namespace RDK.Panels.LibrariesDlg
{
    using RenderContent = Rhino.Render.RenderContent;
    using ViewType = RDK.DataSources.LibrariesData.ViewType;

    class LibrariesViewModel : RDK.Controls.GenericController
    {
        public override void RequiredDataSources(ref SimpleArrayGuid array)
        {
            array.Append(DataSource.ProviderIds.ContentLookup);
            array.Append(DataSource.ProviderIds.Libraries);
        }

        protected LibrariesData LibrariesReader
        {
            get => GetData(DataSource.ProviderIds.Libraries, false, false) as LibrariesData;
        }

        /// <summary>
        /// Every method here that changes library state through this accessor calls Commit for the
        /// Libraries provider afterwards.
        /// </summary>
        protected LibrariesData LibrariesWriter
        {
            get => GetData(DataSource.ProviderIds.Libraries, true, true) as LibrariesData;
        }

        public DragDropDataCollection DragDropDataCollection
        {
            get 
            {
                var dragdrop = GetData(DataSource.ProviderIds.DragDropLibraries, false, true) as DragDrop.DragDrop;
                return dragdrop.GetDragDataCollection();
            }
        }

        public string CurrentFolder()
        {
            return LibrariesReader.CurrentFolder();
        }

        public void SetCurrentFolder(string path)
        {
            var lib = LibrariesWriter;
            // The selection is cleared before changing folder so that entries from the old folder
            // stay unselected. The path is also saved as the last navigated location.
            lib.SetSelection(new FileNameCollection());
            lib.SetCurrentFolder(path);
            Commit(DataSource.ProviderIds.Libraries);
            Rhino.Render.SupportOptions.SetLastNavigatedLocation(path);
        }

        public void SetSelection(FileNameCollection collection)
        {
            LibrariesWriter.SetSelection(collection);
            Commit(DataSource.ProviderIds.Libraries);
        }

        public void GetSelection(ref FileNameCollection collection)
        {
            LibrariesReader.GetSelection(ref collection);
        }

        public FileRename GetRename()
        {
            return LibrariesReader.GetRename();
        }

        public UserInterfaceCommandArray GetCommands(bool bMenuCheckSel = true)
        {
            return LibrariesReader.GetCommands(bMenuCheckSel);
        }

        public FileObject NewFileObject(string path)
        {
            return LibrariesReader.NewFileObject(path);
        }

        public int GetSize()
        {
            return LibrariesReader.GetSize();
        }

        /// <summary>
        /// Returns one 50 by 60 tile per child of the current folder, with no label wrapping and a
        /// tooltip. Tile images start empty and are filled in later through GetImages. If the
        /// current folder cannot be opened or is not a folder, the list is empty.
        /// </summary>
        public List<ThumbWithLabel> GetCurrentFolderContent()
        {
            List<ThumbWithLabel> items = new List<ThumbWithLabel>();

            FileObject first = NewFileObject(CurrentFolder());

            if (first != null)
            {
                if (first.IsFolder())
                {
                    FileObjectIterator iter = first.NewIterator();

                    FileObject fo = iter.First();

                    // The finally block releases the native iterator even if building a tile
                    // throws.
                    try
                    {
                        while (fo != null)
                        {
                            string str = fo.DisplayName();

                            FileData data = new FileData(fo);

                            ThumbWithLabel thumb = new ThumbWithLabel(null, str)
                            {
                                Data = data,
                                WrapLabel = Eto.Forms.WrapMode.None,
                                Size = new Eto.Drawing.Size(50, 60),
                                EnableToolTip = true
                            };

                            items.Add(thumb);

                            fo = iter.Next();
                        }
                    }
                    finally
                    {
                        iter.DeleteThis();
                    }
                }

                first.DeleteThis();
            }

            FileNameCollection selection = new FileNameCollection();
            GetSelection(ref selection);

            string current_selection = "";
            // GetFirst and GetNext return false when the selection runs out. For each selected
            // path, the first tile whose FullPath is exactly equal is marked. For example, with
            // selection {A, C} and tiles A, B, C, tiles A and C are selected.
            bool b = selection.GetFirst(ref current_selection);

            while (b)
            {
                foreach (var item in items)
                {
                    FileData data = item.Data as FileData;

                    if (data.FullPath.Equals(current_selection))
                    {
                        item.Selected = true;
                        break;
                    }
                }

                b = selection.GetNext(ref current_selection);
            }

            return items;
        }

        public event ItemImageUpdateHandler OnItemImageUpdate;
        public delegate void ItemImageUpdateHandler(object sender, ImageUpdateEventArgs e);

        /// <summary>
        /// Returns at once. After 100 ms the continuation runs on a thread pool thread, so
        /// OnItemImageUpdate handlers run there, not on the caller's thread.
        /// </summary>
        public void GetImages()
        {
            Task.Delay(TimeSpan.FromMilliseconds(100))
                .ContinueWith(task => {
                    GetImagesTask();
                });
        }

        private void GetImagesTask()
        {
            // The current folder is read when the task runs. If the folder changed during the
            // delay, the images come from the new folder.
            FileObject first = NewFileObject(CurrentFolder());

            if (first != null)
            {
                if (first.IsFolder())
                {
                    FileObjectIterator iter = first.NewIterator();

                    FileObject fo = iter.First();

                    try
                    {
                        while (fo != null)
                        {
                            string file_name = fo.FullPath();
                            UpdateImage(file_name);

                            fo = iter.Next();
                        }
                    }
                    finally
                    {
                        iter.DeleteThis();
                    }
                }

                first.DeleteThis();
            }
        }

        /// <summary>
        /// Builds a fresh FileData with the converted bitmap instead of updating the one attached
        /// to a tile. Listeners receive the same FullPath that GetCurrentFolderContent stored on
        /// the tile.
        /// </summary>
        private void UpdateImage(string file_name)
        {
            FileObject fo = NewFileObject(file_name);
            System.Drawing.Bitmap bmp = fo.GetImage();

            FileData data = new FileData(fo) { Image = bmp.ToEto() };

            OnImageUpdate(data);

            fo.DeleteThis();
        }

        /// <summary>
        /// Returns null when the path yields no FileObject. Otherwise the data is copied before the
        /// native object is released.
        /// </summary>
        public FileData FileData(string path)
        {
            FileObject fo = NewFileObject(path);

            if (fo == null)
                return null;

            FileData data = new FileData(fo);
            fo.DeleteThis();

            return data;
        }

        /// <summary>
        /// Returns the parent as a new FileData, or null when the path cannot be opened or has no
        /// parent.
        /// </summary>
        public FileData FileDataParent(FileData data)
        {
            FileObject fo = NewFileObject(data.FullPath);

            if (fo == null)
                return null;
            
            FileObject parent = fo.Parent();

            if (parent != null)
            {
                FileData par_data = new FileData(parent);
                fo.DeleteThis();
                return par_data;
            }
            
            fo.DeleteThis();
            return null;
        }

        /// <summary>
        /// Unlike UpdateImage, this returns the System.Drawing bitmap without converting it to Eto.
        /// </summary>
        public System.Drawing.Bitmap FileDataImage(FileData data)
        {
            FileObject fo = NewFileObject(data.FullPath);

            if (fo == null)
                return null;
            
            System.Drawing.Bitmap b =  fo.GetImage();
            fo.DeleteThis();
            return b;
        }

        /// <summary>
        /// Only subfolders are collected and files are skipped. A path that cannot be opened, or
        /// that is not a folder, gives an empty list.
        /// </summary>
        public List<FileData> GetFolderFiles(FileData data)
        {
            List<FileData> folder_files = new List<FileData>();

            FileObject fo = NewFileObject(data.FullPath);

            if (fo != null)
            {
                if (fo.IsFolder())
                {
                    FileObjectIterator fo_iter = fo.NewIterator();

                    FileObject file_object = fo_iter.First();

                    try
                    {
                        while (file_object != null)
                        {
                            if (file_object.IsFolder())
                                folder_files.Add(new FileData(file_object));

                            file_object = fo_iter.Next();
                        }
                    }
                    finally
                    {
                        fo_iter.DeleteThis();
                    }
                }

                fo.DeleteThis();
            }

            return folder_files;
        }

        public bool CanGoBackwards()
        {
            return LibrariesReader.CanGoBackwards();
        }

        public bool CanGoForwards()
        {
            return LibrariesReader.CanGoForwards();
        }

        /// <summary>
        /// The commit runs whether or not navigation succeeded, and the result is passed back to
        /// the caller.
        /// </summary>
        public bool GoBackwards()
        {
            bool b = LibrariesWriter.GoBackwards();
            Commit(DataSource.ProviderIds.Libraries);
            return b;
        }

        public bool GoForwards()
        {
            bool b = LibrariesWriter.GoForwards();
            Commit(DataSource.ProviderIds.Libraries);
            return b;
        }

        void OnImageUpdate(FileData file_data)
        {
            // With no subscribers the image data is dropped.
            if (OnItemImageUpdate == null)
                return;

            var e = new ImageUpdateEventArgs() { FileData = file_data };

            OnItemImageUpdate(this, e);
        }

        /// <summary>
        /// The whole drop runs inside a single undo record. A null content becomes IntPtr.Zero. If
        /// the drag-drop source cannot be obtained, it returns false without committing. Otherwise
        /// it commits to the DragDropTopLevel provider and returns SetDragDataCollection's result.
        /// </summary>
        public bool DropContents(DragDropDataCollection collection, RenderContent content, DragDrop.DragDrop.DragOperation op)
        {
            using (NewUndoHelper(Localization.LocalizeString("Content file created", 1063)))
            {
                IntPtr render_content = content != null ? content.CppPointer : IntPtr.Zero;
                var dragdrop = GetData(DataSource.ProviderIds.DragDropLibraries, true, true) as DragDrop.DragDrop;
                if (null == dragdrop)
                    return false;

                bool b = dragdrop.SetDragDataCollection(collection, render_content, op);

                Commit(DataSource.ProviderIds.DragDropTopLevel);
                return b;
            }
        }
    }
}
