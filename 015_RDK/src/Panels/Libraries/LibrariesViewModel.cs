/*
 * Backs the libraries panel by reading panel state through the Libraries data source: search
 * options, kind filter, current folder, selection, size and navigation history. Each change is
 * written to the writable view and then committed. Thumbnails come in two steps.
 * CreateThumbnailsFromFilesInCurrentFolderRecursive walks the root folder on a worker thread into
 * LibrariesThumbnail items, hides those outside the current folder and stores the list. GetImages
 * then loads their bitmaps in a delayed background task and reports each one through
 * OnItemImageUpdate. Two flags track whether the root-folder image pass has started and finished,
 * and a cancellation source that Dispose cancels ends pending loads.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.IO;

using Rhino;
using Rhino.Render;
using Rhino.Runtime.InteropWrappers;
using RDK.Controls;
using RDK.DataSources;
using RDK.DragDrop;
using Eto.Forms;
using Rhino.UI.Controls;
using Rhino.UI;
using Eto;
using System.ComponentModel;

namespace RDK.Panels.Libraries
{
  using RenderContent = Rhino.Render.RenderContent;
  internal class LibrariesViewModel : GenericController
  {
    #region Lifetime

    #region background thumbnail creation
    /// <summary>
    /// Chooses what EnumerateFilesRecursive collects: filesRecursive descends into every subfolder
    /// and yields files only, while folders yields the direct subfolders of one folder without
    /// descending.
    /// </summary>
    public enum EnumerateFilesFor
    {
      filesRecursive,
      folders
    }

    /// <summary>
    /// FileData for every file found by the last enumeration. It is cleared at the start of each
    /// run and replaced only if the current folder did not change meanwhile.
    /// </summary>
    private List<FileData> m_fileDataList;
    /// <summary>
    /// Source of the token GetImages hands to its background task; cancelling it stops pending and
    /// running image loads.
    /// </summary>
    private CancellationTokenSource m_source = new CancellationTokenSource();
    private string m_RootFolder;
    private Task m_task;
    private CancellationToken m_token;
    /// <summary>
    /// Set once a root-folder image pass has loaded every thumbnail, after which GetImages returns
    /// at once. It is cleared when enumeration appends thumbnails and by
    /// ResetIamgeLoadingParameters.
    /// </summary>
    private bool m_load_root_images_complete;
    /// <summary>
    /// Set when a root-folder image pass begins, so a later pass over the root returns without
    /// loading again.
    /// </summary>
    private bool m_load_root_images_started;

    /// <summary>
    /// Thumbnail list from the most recent enumeration. GetImages reads it, so an enumeration has
    /// to finish before images are requested.
    /// </summary>
    private ArrayList m_ui_list;

    /// <summary>
    /// Walk state used by EnumerateFilesRecursive. bCurrentFolder is true while the walk is inside
    /// the current folder, and bUpdateList is true when an existing thumbnail list is refreshed in
    /// place.
    /// </summary>
    private static bool bCurrentFolder = false;
    private static bool bUpdateList = false;

    public event ItemImageUpdateHandler OnItemImageUpdate;
    /// <summary>
    /// Raised once per loaded image with a FileData whose Image is set and the file's display name.
    /// </summary>
    public delegate void ItemImageUpdateHandler(object sender, ImageUpdateEventArgs e, string displayName);

    #endregion

    #endregion

    #region Public Properties

    public String SearchText
    {
      // These settings read from the read-only view of the Libraries source and write through the
      // writable view, followed by Commit to publish the change.
      get => LibrariesReader.SearchText(); set
      {
        LibrariesWriter.SetSearchText(value);
        Commit(DataSource.ProviderIds.Libraries);
      }
    }

    public Boolean UseWholeWord
    {
      get => LibrariesReader.UseWholeWord(); set
      {
        LibrariesWriter.SetUseWholeWord(value);
        Commit(DataSource.ProviderIds.Libraries);
      }
    }

    public Boolean UseRegularExpressions
    {
      get => LibrariesReader.UseRegularExpressions(); set
      {
        LibrariesWriter.SetUseRegularExpressions(value);
        Commit(DataSource.ProviderIds.Libraries);
      }
    }

    public LibrariesData.KindFilterFlags KindFilterFlags
    {
      get => LibrariesReader.GetKindFilterFlags(); set
      {
        LibrariesWriter.SetKindFilterFlags(value);
        Commit(DataSource.ProviderIds.Libraries);
      }
    }

    /// <summary>
    /// Returns the RDK libraries root when the default library path option is on, otherwise the
    /// custom library path.
    /// </summary>
    public string RenderContentFolder()
    {
      if (Rhino.Render.SupportOptions.UseDefaultLibraryPath())
        return RdkLibrariesRootFolder();
      return Rhino.Render.SupportOptions.CustomLibraryPath();
    }

    public string RdkLibrariesRootFolder()
    {
      // The native call fills the holder, and the using block releases it after the text is copied
      // out.
      using (StringHolder folderHolder = new StringHolder())
      {
        IntPtr pString = folderHolder.NonConstPointer();
        UnsafeNativeMethods.Rdk_Globals_RhRdkLibrariesRootFolder(pString);
        return folderHolder.ToString();
      }
    }

    /// <summary>
    /// Points both root and current folder at the content folder. The RootFolder setter may replace
    /// a folder inside the RDK libraries root with that root.
    /// </summary>
    public void SetRootToRenderContentFolder()
    {
      var folder = RenderContentFolder();

      RootFolder = folder;
      CurrentFolder = folder;
    }

    public void SetRootToDocumentsFolder()
    {
      using (var holder = new StringHolder())
      {
        // Both folders stay unchanged when the native call fails.
        if (UnsafeNativeMethods.CRhinoFileUtilities_GetMyDocumentsFolder(holder.NonConstPointer()))
        {
          var myDocumentsFolder = holder.ToString();

          RootFolder = myDocumentsFolder;
          CurrentFolder = myDocumentsFolder;
        }
      }
    }

    #endregion

    /// <summary>
    /// Lists the providers whose data this controller fetches with GetData: content lookup,
    /// libraries and library drag-drop.
    /// </summary>
    public override void RequiredDataSources(ref SimpleArrayGuid array)
    {
      array.Append(DataSource.ProviderIds.ContentLookup);
      array.Append(DataSource.ProviderIds.Libraries);
      array.Append(DataSource.ProviderIds.DragDropLibraries);
    }

    /// <summary>
    /// Arguments false, false give read access. LibrariesWriter's true, true gives an editable view
    /// that must be followed by Commit.
    /// </summary>
    protected LibrariesData LibrariesReader => GetData(DataSource.ProviderIds.Libraries, false, false) as LibrariesData;
    protected LibrariesData LibrariesWriter => GetData(DataSource.ProviderIds.Libraries, true, true) as LibrariesData;
    public DragDropDataCollection DragDropDataCollection => (GetData(DataSource.ProviderIds.DragDropLibraries, false, true) as DragDrop.DragDrop).GetDragDataCollection();

    public string RootFolder
    {
      get => m_RootFolder;
      set
      {
        // An unchanged value is ignored. A missing directory, or any path starting with the RDK
        // libraries root R, stores R itself, so R + "\Materials" yields R. Any other existing
        // folder is stored as given.
        if (m_RootFolder != value)
        {
          if (!Directory.Exists(value))
          {
            m_RootFolder = RdkLibrariesRootFolder();
            return;
          }

          if (value.StartsWith(RdkLibrariesRootFolder()))
          {
            m_RootFolder = RdkLibrariesRootFolder();
            return;
          }
          m_RootFolder = value;
        }
      }
    }

    public string CurrentFolder
    {
      // Always extract the current folder from the data source. Then go through
      // everything as normal, and ensure that all is in sync.
      get
      {
        if (LibrariesReader == null)
          return null;
        return LibrariesReader.CurrentFolder();
      }
      set
      {
        // Check validity of the incoming value
        string folder = value;
        // A folder that does not exist falls back to the RDK libraries root.
        if (!Directory.Exists(folder))
          folder = RdkLibrariesRootFolder();

        // Always setting the current folder is not undoable and nor does it
        // mark anything modified
        UnsafeNativeMethods.RdkBeginSuppressDocumentModificationFlag();

        // Set the state in the data source
        var writer = LibrariesWriter;

        // Flush selection
        var collection = new FileNameCollection();
        writer.SetSelection(collection);

        writer.SetCurrentFolder(folder);
        // This may not update if the state change ends up not performing
        // a move from the current state.
        Commit(DataSource.ProviderIds.Libraries);

        // Record this locatin with main libraries tree
        SupportOptions.SetLastNavigatedLocation(folder);

        // Stop suppressing doc modified flag
        UnsafeNativeMethods.RdkEndSuppressDocumentModificationFlag();
      }
    }

    public void SetSelection(FileNameCollection collection)
    {
      // Uses the same suppression pair as the CurrentFolder setter, so a selection change is
      // neither undoable nor marks the document modified.
      UnsafeNativeMethods.RdkBeginSuppressDocumentModificationFlag();
      LibrariesWriter.SetSelection(collection);
      Commit(DataSource.ProviderIds.Libraries);
      UnsafeNativeMethods.RdkEndSuppressDocumentModificationFlag();
    }

    public void GetSelection(ref FileNameCollection collection)
    {
      LibrariesReader.GetSelection(ref collection);
    }

    public void GetSearchHistory(out List<string> history)
    {
      LibrariesReader.GetSearchHistory(out history);
    }

    public void ClearSearchHistory()
    {
      LibrariesReader.ClearSearchHistory();
    }

    public FileRename GetRename()
    {
      return LibrariesReader.GetRename();
    }

    public UserInterfaceCommandArray GetCommands(bool bMenuCheckSel = true)
    {
      return LibrariesReader.GetCommands(bMenuCheckSel);
    }

    public FileObject NewFileObject(String path)
    {
      // Returns null when the Libraries source is unavailable. FileData, FileDataImage,
      // UpdateImage and the enumeration treat that as nothing to do.
      if (LibrariesReader == null)
        return null;
      return LibrariesReader.NewFileObject(path);
    }

    public Size GetPixelSize()
    {
      return LibrariesReader.GetPixelSize();
    }

    public int GetSizePercentage()
    {
      return LibrariesReader.GetSizePercentage();
    }

    public bool SetSizePercentage(int percent)
    {
      var writer = LibrariesWriter;
      // The change is committed whether or not the writer accepted the percentage, and the
      // writer's result is returned.
      bool rc = writer.SetSizePercentage(percent);
      Commit(DataSource.ProviderIds.Libraries);
      return rc;
    }

    public async Task<ArrayList> CreateThumbnailsFromFilesInCurrentFolderRecursive(ArrayList ui_list)
    {
      // Walks RootFolder, not only the current folder, on a thread-pool task. With no ui_list the
      // thumbnails go into a fresh list that is returned; otherwise ui_list is updated in place
      // and returned. If CurrentFolder after the await differs from the value captured before it,
      // null is returned and the results are dropped.
      if (this.m_fileDataList == null)
        this.m_fileDataList = new List<FileData>();
      else
        this.m_fileDataList.Clear();
      string tmpCurrentFolder = CurrentFolder;
      string enumFolder = RootFolder;
      ArrayList tmp_list = new ArrayList();
      List<FileData> enumerationResults = new List<FileData>();
      if (ui_list == null)
      {
        await Task.Run((Action)(() =>
          this.EnumerateFiles(enumFolder, LibrariesViewModel.EnumerateFilesFor.filesRecursive, ref enumerationResults, tmp_list)));
      }
      else
      {
        await Task.Run((Action)(() =>
          this.EnumerateFiles(enumFolder, LibrariesViewModel.EnumerateFilesFor.filesRecursive, ref enumerationResults, ui_list)));
      }
      if (tmpCurrentFolder != CurrentFolder)
        return (ArrayList)null;
      this.m_fileDataList = enumerationResults;
      ArrayList list;
      if (ui_list == null)
      {
        list = tmp_list;
      }
      else
      {
        return ui_list;
      }
      return list;
    }

    public void EnumerateFiles(
      string folder,
      LibrariesViewModel.EnumerateFilesFor type,
      ref List<FileData> result,
      ArrayList ui_list)
    {
      // Refresh mode applies when ui_list already holds thumbnails. In-current-folder mode starts
      // on when the root is the current folder. The file index starts at 0 and advances once per
      // file.
      if (ui_list.Count == 0)
        bUpdateList = false;
      else
        bUpdateList = true;

      bCurrentFolder = false;
      if (RootFolder.Equals(CurrentFolder))
        bCurrentFolder = true;

      int index = 0;
      this.EnumerateFilesRecursive(folder, type, ref result, ui_list, ref index, bUpdateList);
    }

    private void EnumerateFilesRecursive(
      string folder,
      LibrariesViewModel.EnumerateFilesFor type,
      ref List<FileData> result,
      ArrayList ui_list,
      ref int index,
      bool bUpdateList)
    {
      // Depth-first walk in which a folder whose path equals CurrentFolder keeps bCurrentFolder on
      // while its whole subtree is walked. With root R and current R\A, R\x and R\C\w are hidden,
      // while R\A\y and R\A\B\z show unless IsHidden.
      FileObject f = this.NewFileObject(folder);
      if (f != null)
      {
        FileObjectIterator iterator = f.NewIterator();
        try
        {
          for (FileObject n = iterator.First(); n != null; n = iterator.Next())
          {
            if (n.IsFolder())
            {
              if (type == LibrariesViewModel.EnumerateFilesFor.folders)
              {
                result.Add(new FileData(n));
              }
              else if (type == LibrariesViewModel.EnumerateFilesFor.filesRecursive)
              {
                FileData data = new FileData(n);

                if (data.FullPath.Equals(CurrentFolder))
                  bCurrentFolder = true;

                EnumerateFilesRecursive(n.FullPath(), type, ref result, ui_list, ref index, bUpdateList);

                if (data.FullPath.Equals(CurrentFolder))
                  bCurrentFolder = false;
              }
            }
            else if (type == LibrariesViewModel.EnumerateFilesFor.filesRecursive)
            {
              FileData fileData = new FileData(n);

              // In refresh mode the thumbnail at position index is reused for this file, and only
              // its Hidden flag changes.
              if (bUpdateList)
              {
                // More files than thumbnails means the folder contents have grown, so a thumbnail
                // is added for this file and the image loading state is reset.
                if (index >= ui_list.Count)
                {
                  ui_list.Add(new LibrariesThumbnail(fileData.Name) { Data = fileData });

                  m_load_root_images_complete = false;
                  m_load_root_images_started = false;
                }

                if (bCurrentFolder)
                {
                  ((LibrariesThumbnail)ui_list[index]).Hidden = fileData.IsHidden;
                }
                else
                {
                  ((LibrariesThumbnail)ui_list[index]).Hidden = true;
                }
              }
              else
              {
                bool bHidden = false;
                if (bCurrentFolder)
                  bHidden = fileData.IsHidden;
                else
                  bHidden = true;
                LibrariesThumbnail libThumb = new LibrariesThumbnail(fileData.Name)
                {
                  Hidden = bHidden,
                  Data = fileData
                };

                ui_list.Add(libThumb);
              }

              result.Add(fileData);
              ++index;
            }
          }
        }
        finally
        {
          // The iterator and folder object are native and freed with DeleteThis; the finally frees
          // the iterator even if the loop throws.
          iterator.DeleteThis();
        }
        f.DeleteThis();
      }
      // Every recursive call stores the same list, so after the walk m_ui_list is the list
      // GetImages reads.
      m_ui_list = ui_list;
    }

    public void ResetIamgeLoadingParameters()
    {
      // Clearing both flags lets the next GetImages run a full root-folder pass again.
      m_load_root_images_complete = false;
      m_load_root_images_started = false;
    }

    public void GetImages()
    {
      // Returns at once after a complete root pass, since that pass loads every thumbnail, hidden
      // or not. Otherwise GetImagesTask runs in a continuation after a 10 ms delay, and a token
      // cancelled before then keeps the continuation from running.
      if (m_load_root_images_complete) 
        return;
      m_token = m_source.Token;
      m_task = System.Threading.Tasks.Task.Delay(TimeSpan.FromMilliseconds(10)).ContinueWith(delegate (Task task)
      {
        GetImagesTask(m_ui_list, RootFolder.Equals(CurrentFolder) != false);
      }, m_token);
    }

    private void GetImagesTask(ArrayList list, bool bRootFolder)
    {
      // In the root folder only the first pass proceeds; it loads each thumbnail not yet loaded
      // and, unless cancelled, marks the root complete. Elsewhere only visible thumbnails without
      // an image are loaded and nothing is marked, so later calls scan the list again.
      if (bRootFolder && m_load_root_images_started)
        return;
      if (bRootFolder)
        m_load_root_images_started = true;
      if (m_load_root_images_complete)
        return;

      string folder = CurrentFolder;
      for (int i = 0; i < list.Count; i++)
      {
        LibrariesThumbnail item = list[i] as LibrariesThumbnail;
        if (item != null)
        {
          // Cancellation is checked before and after each load, so Dispose ends the loop within
          // one image.
          if (m_token.IsCancellationRequested) 
            return;
          if (bRootFolder)
          {
            if (!item.ImageLoaded)
            {
              UpdateImage(((FileData)item.Data).FullPath);
              item.ImageLoaded = true;
            }
          }
          else if (!item.Hidden && !item.ImageLoaded)
          {
            UpdateImage(((FileData)item.Data).FullPath);
            item.ImageLoaded = true;
          }
          if (m_token.IsCancellationRequested) 
            return;
        }
      }

      if (bRootFolder)
        m_load_root_images_complete = true;
    }

    private void UpdateImage(string file_name)
    {
      // Builds a new FileData rather than using the thumbnail's own Data, attaches the converted
      // bitmap, raises OnItemImageUpdate and then deletes the native object. Because this runs
      // from GetImages' background continuation, handlers may be called off the UI thread.
      FileObject fo = NewFileObject(file_name);
      if (fo != null)
      {
        System.Drawing.Bitmap bmp = fo.GetImage();
        FileData file_data = new FileData(fo)
        {
          Image = bmp.ToEto()
        };
        OnImageUpdate(file_data, fo.DisplayName());
        fo.DeleteThis();
      }
    }

    public FileData FileData(String path)
    {
      // Copies the file object's data and frees the native object; returns null when no object
      // could be made for the path.
      var fo = NewFileObject(path);
      if (fo == null)
        return null;

      var data = new FileData(fo);
      fo.DeleteThis();
      return data;
    }
    public FileData FileDataParent(FileData data)
    {
      // Returns null when the path gives no object or the object has no parent; the path's object
      // is deleted in both cases.
      var fo = NewFileObject(data.FullPath);

      if (fo == null)
        return null;

      var parent = fo.Parent();

      if (parent != null)
      {
        var parentData = new FileData(parent);
        fo.DeleteThis();
        return parentData;
      }
      fo.DeleteThis();
      return null;
    }

    public System.Drawing.Bitmap FileDataImage(FileData data)
    {
      // Returns the file object's bitmap, or null when no object could be made for the path.
      var fo = NewFileObject(data.FullPath);
      if (fo == null)
        return null;
      
      var img = fo.GetImage();
      fo.DeleteThis();

      return img;
    }

    public List<FileData> GetFolderFiles(FileData data)
    {
      // Collects only the direct subfolders of the given folder. The list is empty when the path
      // gives no object or is not a folder.
      var fileResults = new List<FileData>();
      var fo = NewFileObject(data.FullPath);
      if (fo != null)
      {
        if (fo.IsFolder())
        {
          var iterator = fo.NewIterator();
          try
          {
            for (FileObject n = iterator.First(); n != null; n = iterator.Next())
            {
              if (n.IsFolder())
              {
                fileResults.Add(new FileData(n));
              }
            }
          }
          finally
          {
            iterator.DeleteThis();
          }
        }

        fo.DeleteThis();
      }
      return fileResults;
    }


    public bool CanGoBackwards()
    {
      return LibrariesReader.CanGoBackwards();
    }

    public bool CanGoForwards()
    {
      return LibrariesReader.CanGoForwards();
    }

    public bool GoBackwards()
    {
      // Moves through navigation history on the writable view and commits either way, returning
      // whether the move succeeded.
      bool rc = LibrariesWriter.GoBackwards();
      Commit(DataSource.ProviderIds.Libraries);
      return rc;
    }

    public bool GoForwards()
    {
      bool rc = LibrariesWriter.GoForwards();
      Commit(DataSource.ProviderIds.Libraries);
      return rc;
    }

    private void OnImageUpdate(FileData file_data, string displayName)
    {
      // With no subscribers, nothing is built or raised.
      if (OnItemImageUpdate == null) return;

      var args = new ImageUpdateEventArgs() { FileData = file_data };

      OnItemImageUpdate(this, args, displayName);
    }

    /// <summary>
    /// Drops content into the library.
    /// </summary>
    /// <param name="collection">The content collection to drop.</param>
    /// <param name="content">If the source of the drag was Rhino itself, then this is a pointer to the source content.</param>
    /// <param name="op">A value indicating whether the contents in the collection are to be copied or moved (or something else).</param>
    /// <returns>True on success, false on failure.</returns>
    public bool DropContents(DragDropDataCollection collection, RenderContent content, DragDrop.DragDrop.DragOperation op)
    {
      using (NewUndoHelper(Rhino.UI.Localization.LocalizeString("Content file created", 1063)))
      {
        // The drop runs inside an undo record, and a null content is passed as a zero pointer. The
        // commit is made on the DragDropTopLevel provider.
        var pContent = content == null ? IntPtr.Zero : content.CppPointer;
        var dd = GetData(DataSource.ProviderIds.DragDropLibraries, true, true) as DragDrop.DragDrop;
        if (null == dd)
          return false;
        var rc = dd.SetDragDataCollection(collection, pContent, op);
        Commit(DataSource.ProviderIds.DragDropTopLevel);
        return rc;
      }
    }

    protected override void Dispose(bool isDisposing)
    {
      // Cancelling before the base dispose means a pending image load never starts and a running
      // one ends at its next check.
      if (m_source != null)
      {
        m_source.Cancel();
      }
      base.Dispose(isDisposing);
    }
  }
}
