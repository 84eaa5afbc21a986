/*
 * Copies a FileObject's name, full path, folder flag and whether it has a parent at construction.
 * Image stays null unless the caller sets it.
 */
using Eto.Drawing;
using RDK.DataSources;
using Rhino.Render;
using Rhino.UI;

namespace RDK.Panels.LibrariesDlg
{
    class FileData
    {
        public string Name;
        public string FullPath;
        public bool IsFolder;
        public bool HasParent;
        public Bitmap Image;

        public FileData(FileObject fo)
        {
            Name = fo.Name();
            FullPath = fo.FullPath();
            IsFolder = fo.IsFolder();
            HasParent = fo.Parent() != null;
        }
    }
}
