/*
 * Reads and writes the libraries data source for a file-explorer style view: current folder,
 * selection, back and forward history, and thumbnail size. Reads go through LibrariesReader;
 * writes go through LibrariesWriter followed by Commit of the libraries provider. Folder listings
 * come from temporary FileObject instances, released with DeleteThis once their values are copied
 * into FileData or thumbnails. Images are fetched after a short delay on a task and delivered
 * through OnItemImageUpdate. Drops go through the drag-drop provider inside an undo record.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;

using RDK.DataSources;
using RDK.DragDrop;
using RDK.Panels.LibsFileExp;
using Rhino.Render;
using Rhino.Runtime.InteropWrappers;
using Rhino.UI;
using Rhino.UI.Controls;

namespace RDK.Panels.LibrariesDlg
{
  using RenderContent = Rhino.Render.RenderContent;
  class LibrariesViewModelOld : RDK.Controls.GenericController
  {
    #region events

    public delegate void ItemImageUpdateHandler (object sender, ImageUpdateEventArgs e);

    /// <summary>
    /// Raised by GetImagesTask once per folder entry, with FileData carrying the converted image;
    /// it may be raised on a different thread from the one that called GetImages.
    /// </summary>
    public event ItemImageUpdateHandler OnItemImageUpdate;

    #endregion

    #region overriden methods

    public override void RequiredDataSources (ref SimpleArrayGuid array)
    {
      // We need Content lookup AND libraries. Content lookup provides the images and libraries just gives a list of folders and files.
      array.Append (DataSource.ProviderIds.ContentLookup);
      array.Append (DataSource.ProviderIds.Libraries);
    }

    #endregion

    #region data

    protected LibrariesData LibrariesReader
    {
      // Read access; it can return null when the data source is unavailable, which several callers
      // check for.
      get { return GetData (DataSource.ProviderIds.Libraries, false, false) as LibrariesData; }
    }

    protected LibrariesData LibrariesWriter
    {
      // Write access; callers follow each change with Commit(DataSource.ProviderIds.Libraries).
      get { return GetData (DataSource.ProviderIds.Libraries, true, true) as LibrariesData; }
    }

    /// <summary>
    /// Gets the drag drop data collection.
    /// </summary>
    public DragDropDataCollection DragDropDataCollection
    {
      get
      {
        // Reads the libraries drag-drop provider, the same provider DropContents writes to.
        DragDrop.DragDrop drag_drop = GetData (DataSource.ProviderIds.DragDropLibraries, false, true) as DragDrop.DragDrop;
        return drag_drop.GetDragDataCollection ();
      }
    }

    public string CurrentFolder ()
    {
      // Can be null, e.g. when the user has just logged out
      if (LibrariesReader == null) return null;
      return LibrariesReader.CurrentFolder ();
    }

    public void SetCurrentFolder (string path)
    {
      LibrariesData data = LibrariesWriter;
      // Make sure that there is no selection when the folder changes
      using (FileNameCollection collection = new FileNameCollection ())
      {
        data.SetSelection (collection);
      }
      // The cleared selection and the new folder go out in a single Commit; the path is then
      // stored as the file explorer's last navigated location.
      data.SetCurrentFolder (path);
      Commit (DataSource.ProviderIds.Libraries);

      SupportOptions.FileExplorer_SetLastNavigatedLocation (path);
    }

    public void SetSelection (FileNameCollection collection)
    {
      LibrariesWriter.SetSelection (collection);
      Commit (DataSource.ProviderIds.Libraries);
    }

    public void GetSelection (ref FileNameCollection collection)
    {
      LibrariesReader.GetSelection (ref collection);
    }

    public FileRename GetRename ()
    {
      return LibrariesReader.GetRename ();
    }

    public UserInterfaceCommandArray GetCommands (bool bMenuCheckSel = true)
    {
      return LibrariesReader.GetCommands (bMenuCheckSel);
    }

    public FileObject NewFileObject (string path)
    {
      // Can be null, e.g. when the user has just logged out
      if (LibrariesReader == null)
        return null;
      return LibrariesReader.NewFileObject (path);
    }

    /// <summary>
    /// Builds one LibrariesThumbnail per entry of the current folder, then marks those whose
    /// FullPath is in the current selection. If the folder cannot be opened or is not a folder, the
    /// list is empty but the selection is still read.
    /// </summary>
    public ArrayList GetCurrentFolderContent ()
    {
      ArrayList array = new ArrayList ();
      FileObject folder_object = NewFileObject (CurrentFolder ());
      if (folder_object != null)
      {
        if (folder_object.IsFolder ())
        {
          using (FileObjectIterator iterator = folder_object.NewIterator ())
          {
            foreach (FileObject content in iterator)
            {
              string name = content.DisplayName ();

              LibsFileExp.FileData data = new LibsFileExp.FileData (content);
              LibrariesThumbnail thumb = new LibrariesThumbnail (name)
              {
                Data = data
              };
              array.Add (thumb);
            }
          }
        }
        // Released only after the iteration has copied what each thumbnail needs.
        folder_object.DeleteThis ();
      }
      FileNameCollection selection_names = new FileNameCollection ();
      try
      {
        GetSelection (ref selection_names);
        string str = "";
        // Walks the selection with GetFirst/GetNext; for each name, the first thumbnail with an
        // equal FullPath is marked and the search stops. For example, two selected paths mark at
        // most two thumbnails.
        bool b = selection_names.GetFirst (ref str);
        while (b)
        {
          foreach (Thumb item in array)
          {
            LibsFileExp.FileData data = item.Data as LibsFileExp.FileData;
            if (data.FullPath.Equals (str))
            {
              item.Selected = true;
              break;
            }
          }
          b = selection_names.GetNext (ref str);
        }
      }
      finally
      {
        selection_names?.Dispose ();
      }
      return array;
    }

    public void GetImages ()
    {
      // The list of views doesn't get redrawn properly when reopened. The fix is to kick of a thread 100ms after
      // the actual load event.
      //
      Task.Delay (TimeSpan.FromMilliseconds (100)).ContinueWith (t => {
        GetImagesTask ();
      });
    }

    /// <summary>
    /// Runs on the delayed task and calls UpdateImage for each entry's full path, giving one
    /// OnItemImageUpdate per entry; nothing happens if the current folder is unavailable or is not
    /// a folder.
    /// </summary>
    void GetImagesTask ()
    {
      FileObject folder_object = NewFileObject (CurrentFolder ());
      if (folder_object != null)
      {
        if (folder_object.IsFolder ())
        {
          using (FileObjectIterator iterator = folder_object.NewIterator ())
          {
            foreach (FileObject content in iterator)
            {
              string path = content.FullPath ();
              UpdateImage (path);
            }
          }
        }
        folder_object.DeleteThis ();
      }
    }

    public int GetSizePercentage ()
    {
      // Null data yields 0 here, and a 0x0 size in GetPixelSize, instead of failing.
      if (LibrariesReader == null) return 0;
      return LibrariesReader.GetSizePercentage ();
    }

    public bool SetSizePercentage (int percent)
    {
      // Returns false and commits nothing when the writer is unavailable; otherwise it commits and
      // returns whatever SetSizePercentage reported.
      LibrariesData data = LibrariesWriter;
      bool b = false;
      if (data != null)
      {
        b = data.SetSizePercentage (percent);
        Commit (DataSource.ProviderIds.Libraries);
      }
      return b;
    }

    public Size GetPixelSize ()
    {
      if (LibrariesReader == null) return new Size (0, 0);
      return LibrariesReader.GetPixelSize ();
    }

    void UpdateImage (string file_name)
    {
      // A fresh FileObject is created for each path, and its image is converted to Eto before the
      // object is released.
      FileObject render_object = NewFileObject (file_name);
      if (render_object == null)
        return;
      Bitmap bitmap = render_object.GetImage ();
      FileData data = new FileData (render_object) { Image = bitmap.ToEto () };
      OnImageUpdate (data);
      render_object.DeleteThis ();
    }

    public FileData FileData (string path)
    {
      FileObject render_object = NewFileObject (path);
      if (render_object == null)
        return null;
      FileData file_data = new FileData (render_object);
      render_object.DeleteThis ();
      return file_data;
    }

    /// <summary>
    /// Returns null both when the path does not resolve and when the object has no parent;
    /// render_object is released on both paths.
    /// </summary>
    public FileData FileDataParent (FileData data)
    {
      FileObject render_object = NewFileObject (data.FullPath);
      if (render_object == null)
        return null;
      FileObject parent = render_object.Parent ();
      if (parent != null)
      {
        FileData file_data = new FileData (parent);
        render_object.DeleteThis ();
        return file_data;
      }
      render_object.DeleteThis ();
      return null;
    }

    public Bitmap FileDataImage (FileData data)
    {
      FileObject render_object = NewFileObject (data.FullPath);
      if (render_object == null)
        return null;
      Bitmap bitmap = render_object.GetImage ();
      render_object.DeleteThis ();
      return bitmap;
    }

    // The file explorer's folder bar (LibsFileExp.FolderControl) hands this view model its own kind of file data.
    public LibsFileExp.FileData FileDataParent (LibsFileExp.FileData data) => data.HasParent ? data.Parent : null;

    /// <summary>
    /// Bridges the explorer's FileData type to the native overload by building a native FileData
    /// from the same full path.
    /// </summary>
    public Bitmap FileDataImage (LibsFileExp.FileData data) => FileDataImage (new FileData (NewFileObject (data.FullPath)));

    /// <summary>
    /// Only subfolders are returned, each rebuilt as a LibsFileExp.FileData from its path.
    /// </summary>
    public List<LibsFileExp.FileData> GetFolderFiles (LibsFileExp.FileData data) =>
      GetFolderFiles (new FileData (NewFileObject (data.FullPath))).ConvertAll (f => new LibsFileExp.FileData (NewFileObject (f.FullPath)));

    /// <summary>
    /// Lists only the direct subfolders of the folder at data.FullPath; files are skipped, and a
    /// path that is not a folder gives an empty list.
    /// </summary>
    public List<FileData> GetFolderFiles (FileData data)
    {
      List<FileData> files = new List<FileData> ();
      FileObject render_object = NewFileObject (data.FullPath);
      if (render_object != null)
      {
        if (render_object.IsFolder ())
        {
          using (FileObjectIterator iterator = render_object.NewIterator ())
          {
            foreach (FileObject content in iterator)
            {
              if (content.IsFolder ())
                files.Add (new FileData (content));
            }
          }
        }
        render_object.DeleteThis ();
      }

      return files;
    }

    public bool CanGoBackwards () { return LibrariesReader.CanGoBackwards (); }
    public bool CanGoForwards () { return LibrariesReader.CanGoForwards (); }

    /// <summary>
    /// Moves through the navigation history, commits, and returns what the data source reported.
    /// </summary>
    public bool GoBackwards ()
    {
      bool b = LibrariesWriter.GoBackwards ();
      Commit (DataSource.ProviderIds.Libraries);
      return b;
    }
    public bool GoForwards ()
    {
      bool b = LibrariesWriter.GoForwards ();
      Commit (DataSource.ProviderIds.Libraries);
      return b;
    }

    #endregion

    #region actions

    void OnImageUpdate (FileData file_data)
    {
      // The args are only built when someone is subscribed.
      if (OnItemImageUpdate != null)
      {
        ImageUpdateEventArgs args = new ImageUpdateEventArgs ()
        {
          FileData = file_data
        };

        OnItemImageUpdate (this, args);
      }
    }

    public bool DropContents (DragDropDataCollection collection, RenderContent content, DragDrop.DragDrop.DragOperation op)
    {
      using (NewUndoHelper (Localization.LocalizeString ("Content file created", 1063)))
      {
        // Null content is passed on as a zero pointer.
        IntPtr content_pointer = content is null ? IntPtr.Zero : content.CppPointer;
        // Written through the libraries drag-drop provider and then committed as the top-level
        // drag-drop provider, all within the undo record opened above.
        DragDrop.DragDrop drag_drop = GetData (DataSource.ProviderIds.DragDropLibraries, true, true) as DragDrop.DragDrop;
        bool b = drag_drop.SetDragDataCollection (collection, content_pointer, op);
        Commit (DataSource.ProviderIds.DragDropTopLevel);
        return b;
      }
    }
    #endregion
  }

  /// <summary>
  /// Payload of OnItemImageUpdate; UpdateImage fills FileData, including its Image.
  /// </summary>
  class ImageUpdateEventArgs : EventArgs
  {
    public FileData FileData;
  }
}
