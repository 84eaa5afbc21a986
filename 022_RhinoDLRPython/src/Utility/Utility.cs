/*
 * Tracks script files on disk for the Python editor. DocumentWatcher points a FileSystemWatcher at
 * one document's file, flags the document as modified externally on the first change, and stops
 * watching when the file is deleted or renamed away. MRUFileServer keeps a most-recently-used list
 * in mrurecords.txt under the plug-in's config directory. Once initialized, document open, save
 * and rename events move that file to the top of the list, and the menu builder reads the list
 * back to fill a drop-down whose entries reopen the files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Permissions;
using System.Windows.Forms;
using RhinoPython;
using RhinoDLR_Python;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.PlugIns;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.Render;
using ScriptEditor.Model;


namespace Utility
{
  class DocumentWatcher
  {
    readonly FileSystemWatcher m_watcher = new FileSystemWatcher();
    readonly ScriptDocument m_doc;

    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public DocumentWatcher(ScriptDocument doc)
    {
      m_doc = doc;
      // Path is the containing folder and Filter the bare file name, so only this one file is
      // watched; the document needs a full path for this to work.
      m_watcher.Path = Path.GetDirectoryName(doc.FullPath);
      m_watcher.NotifyFilter = NotifyFilters.FileName
                               | NotifyFilters.Size
                               | NotifyFilters.LastWrite
                               | NotifyFilters.CreationTime;
      m_watcher.Filter = Path.GetFileName(doc.FullPath);
      m_watcher.Changed += OnChanged;
      m_watcher.Deleted += OnDeletedOrRenamed;
      m_watcher.Renamed += OnDeletedOrRenamed;
      m_watcher.Error += (s, e) =>
      {
        RhinoApp.WriteLine("Rhino.Python editor file watcher error: " + e.GetException().Message);
      };
      m_watcher.EnableRaisingEvents = true;

      // Toggling the plug-in's watch setting resets or clears every document's watcher through
      // Documents, not only this one.
      IronPythonPlugIn.thePlugIn.OnWatchFilesChanged += ThePlugIn_OnWatchFilesChanged;
    }

    public string Name => m_doc.FullPath;

    void ThePlugIn_OnWatchFilesChanged(bool watchFiles)
    {
      if (watchFiles)
        Documents.ResetDocWatchers();
      else
        Documents.ClearDocWatchers();
    }

    void ResetWatcherFile(string fullPath)
    {
      m_watcher.Path = Path.GetDirectoryName(m_doc.FullPath);
      m_watcher.Filter = Path.GetFileName(m_doc.FullPath);
    }

    public void StartWatching()
    {
      // If the document's path no longer matches the watched folder and file, as after saving
      // under a new name, the watcher is re-targeted before events are turned back on.
      if (m_doc.FullPath != Path.Combine(m_watcher.Path, m_watcher.Filter))
      {
        ResetWatcherFile(Path.Combine(m_watcher.Path, m_watcher.Filter));
      }

      m_watcher.EnableRaisingEvents = true;
    }

    public void StopWatching()
    {
      m_watcher.EnableRaisingEvents = false;
    }

    public Guid DocId => m_doc.Id;

    private void OnChanged(object source, FileSystemEventArgs e)
    {
      // The flag makes the notification fire once; further Changed events are ignored until the
      // flag is cleared.
      if (!m_doc.ModifiedExternally)
      {
        m_doc.ModifiedExternally = true;
        ScriptEditor.Model.DocumentEvents.FireDocumentModifiedExternally(m_doc.Id);
      }
    }

    void OnDeletedOrRenamed(object source, FileSystemEventArgs e)
    {
      if (e.ChangeType == WatcherChangeTypes.Renamed)
      {
        // If this is part of a save (not a rename by the user),
        // we will ignore this event.
        if (e.FullPath == m_doc.FullPath + "~")
          return;
      }
      // Deletes and all other renames end watching; StartWatching must be called to resume.
      StopWatching();
    }
  }

  /// <summary>
  ///   Most Recently Used file list. Main purpose for this helper class is
  ///   to create an always persistent list of files that have been used in
  ///   the Rhino.Python editor so that script editors use a central MRU file
  ///   list
  /// </summary>
  static class MRUFileServer
  {
    static bool m_bInitialized;
    static string ConfigDirectory()
    {
      return IronPythonPlugIn.thePlugIn.ConfigDirectory();
    }

    public static void InitializeMRUFileServer()
    {
      // Guards against subscribing the handlers more than once.
      if (m_bInitialized)
        return;
      m_bInitialized = true;
      DocumentEvents.OnDocumentNameChange += UpdateMruEvent;
      DocumentEvents.OnOpenDocument += UpdateMruEvent;
      DocumentEvents.OnSaveDocument += UpdateMruEvent;
    }

    public static void ClearAllMruRecords()
    {
      string path = System.IO.Path.Combine(ConfigDirectory(), "mrurecords.txt");
      if (System.IO.File.Exists(path))
      {
        try
        {
          System.IO.File.Delete(path);
        }
        catch (System.Exception ex)
        {
          HostUtils.ExceptionReport(ex);
        }
      }      
    }

    public static int MruRecordCount()
    {
      int rc = 0;
      var records = GetMRURecords();
      if (records != null)
        rc = records.Count;
      return rc;
    }

    public static void BuildMRUMenuItems(ToolStripDropDownItem dropdown, int maxCount)
    {
      if (dropdown == null)
        return;

      // Entries from index 2 upward are removed, keeping the first two; counting down keeps
      // indices valid, e.g. with five entries it removes 4, 3, then 2.
      for (int i = dropdown.DropDownItems.Count - 1; i > 1; i--)
        dropdown.DropDownItems.RemoveAt(i);

      var records = GetMRURecords();
      if(records!=null)
      {
        // At most maxCount records are shown, numbered from 1.
        int count = records.Count > maxCount ? maxCount : records.Count;
        for (int i = 0; i < count; i++)
        {
          var mruitem = new ToolStripMenuItem(
            string.Format("{0} {1}", i + 1, records[i].Name),
            null,
            MruClickHandler) {Tag = records[i].FullName, ToolTipText=records[i].FullName};
          // See if this MRU item is already open or not
          bool enabled = Documents.FindScript(records[i].FullName) == Guid.Empty;
          // An entry is disabled when Documents already has that file open.
          mruitem.Enabled = enabled;
          dropdown.DropDownItems.Add(mruitem);
        }
      }
    }

    static void MruClickHandler(object sender, EventArgs e)
    {
      var item = sender as ToolStripMenuItem;
      if (item == null || item.Tag == null)
        return;
      // The Tag holds the full path set when the menu was built.
      Documents.OpenDocument(item.Tag.ToString(), true, null);
    }

    private static void UpdateMruEvent(Guid script_id)
    {
      ScriptDocument doc = Documents.DocumentFromId(script_id);
      if (doc == null)
        return;
      string sFullPath = doc.FullPath;
      // Unsaved documents and files missing from disk are not recorded.
      if (string.IsNullOrEmpty(sFullPath) || !System.IO.File.Exists(sFullPath))
        return;
      WriteMruFile(sFullPath);
    }

    static void WriteMruFile(string latestAddition)
    {
      if (string.IsNullOrEmpty(latestAddition) || !System.IO.File.Exists(latestAddition))
        return;

      List<System.IO.FileInfo> records = GetMRURecords();
      // With no readable records, the list starts with just this file.
      if (records == null)
      {
        records = new List<System.IO.FileInfo>();
        records.Add(new System.IO.FileInfo(latestAddition));
      }
      else
      {
        // An existing entry matching case-insensitively is removed and the path is inserted at the
        // front, e.g. [A, B, C] with B reopened becomes [B, A, C].
        for (int i = 0; i < records.Count; i++)
        {
          if (records[i].FullName.Equals(latestAddition, StringComparison.InvariantCultureIgnoreCase))
          {
            records.RemoveAt(i);
            break;
          }
        }
        records.Insert(0, new FileInfo(latestAddition));
      }

      try
      {
        string path = ConfigDirectory();
        if (!System.IO.Directory.Exists(path))
          System.IO.Directory.CreateDirectory(path);
        path = System.IO.Path.Combine(path, "mrurecords.txt");
        string[] lines = new string[records.Count];
        for (int i = 0; i < records.Count; i++)
          lines[i] = records[i].FullName;
        // The whole list is rewritten one path per line, replacing the previous file; I/O errors
        // are reported rather than thrown.
        System.IO.File.WriteAllLines(path, lines);
      }
      catch (System.Exception ex)
      {
        HostUtils.ExceptionReport(ex);
      }
    }

    /// <summary>
    /// Returns the MRU FileInfo list, or null when there are no records.
    /// </summary>
    public static List<FileInfo> GetMRURecords()
    {
      string path = System.IO.Path.Combine(ConfigDirectory(), "mrurecords.txt");
      List<FileInfo> records = null;
      if (System.IO.File.Exists(path))
      {
        try
        {
          string[] mrurecords = System.IO.File.ReadAllLines(path);
          if (mrurecords != null && mrurecords.Length > 0)
          {
            records = new List<FileInfo>();
            for (int i = 0; i < mrurecords.Length; i++)
            {
              // Blank lines and paths that no longer exist are skipped, so stale entries drop out
              // of the list on the next write.
              if (string.IsNullOrEmpty(mrurecords[i]))
                continue;
              var fi = new FileInfo(mrurecords[i]);
              if (!fi.Exists)
                continue;
              bool dup = false;
              for (int j = 0; j < records.Count; j++)
              {
                if (fi.Equals(records[j]))
                {
                  dup = true;
                  break;
                }
              }

              if (!dup)
                records.Add(fi);
            }
          }
        }
        catch (System.Exception ex)
        {
          HostUtils.ExceptionReport(ex);
        }
      }

      // Callers get null, not an empty list, when nothing usable was read.
      if (records == null || records.Count < 1)
        return null;
      return records;
    }
  }}
