using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Toolbars;
using IWin32Window = System.Windows.Forms.IWin32Window;

namespace Rhino.UI
{
  /// <summary>
  /// The open RUI files, in the order they were opened. Files are found by index, id, file name or
  /// alias; opening and closing a file raises Added and Removed.
  /// </summary>
  internal class RuiFileCollection : IEnumerable<RuiFile>
  {
    protected readonly List<RuiFile> m_files = new List<RuiFile>();
    readonly bool m_library_files;

    public RuiFileCollection() : this(false) { }

    /// <summary>A collection of library files (macros and bitmaps only) or of customization files.</summary>
    public RuiFileCollection(bool libraryFiles)
    {
      m_library_files = libraryFiles;
    }

    public event EventHandler<RuiFileCollectionEventArgs> Added;
    public event EventHandler<RuiFileCollectionEventArgs> Removed;

    public int Count => m_files.Count;

    public IEnumerator<RuiFile> GetEnumerator() => m_files.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    public RuiFile File(int index) => index >= 0 && index < m_files.Count ? m_files[index] : null;

    public RuiFile FileFrom(int index) => File(index);

    public RuiFile File(Guid id) => File(FileIndex(id));

    public RuiFile File(string fileName) => File(FileIndex(fileName));

    public int FileIndex(Guid id) => Guid.Empty == id ? -1 : m_files.FindIndex(f => f.ID == id);

    /// <summary>The index of the file with that full name, ignoring case; -1 when none is open.</summary>
    public int FileIndex(string fileName) =>
      string.IsNullOrEmpty(fileName) ? -1 : m_files.FindIndex(f => string.Equals(f.FileName, fileName, StringComparison.OrdinalIgnoreCase));

    public int FileAliasIndex(string alias) =>
      string.IsNullOrEmpty(alias) ? -1 : m_files.FindIndex(f => string.Equals(f.FileAlias, alias, StringComparison.OrdinalIgnoreCase));

    /// <summary>The name a file is known by: its file name without folder and extension.</summary>
    public string BuildFileAlias(string fileName) => string.IsNullOrEmpty(fileName) ? string.Empty : Path.GetFileNameWithoutExtension(fileName);

    /// <summary>The open files sorted by alias, ignoring case.</summary>
    public RuiFile[] GetSortedList() => m_files.OrderBy(f => f.FileAlias, StringComparer.CurrentCultureIgnoreCase).ToArray();

    /// <summary>
    /// Opens a file and returns its index; a file already open gives its index and is not read
    /// again; -1 when it can't be read. A toolbar system file gets a dock bar for each of its
    /// groups; a file the user opens (not one of the previous session) leaves the list of closed
    /// plug-in files.
    /// </summary>
    public int LoadFile(string fileName, bool toolBarsSystemFile, bool verbose, bool loadFileFromPrevSession)
    {
      int index = FileIndex(fileName);
      if (index >= 0)
        return index;
      var file = new RuiFile(m_library_files);
      if (!file.LoadFile(fileName, verbose, toolBarsSystemFile))
      {
        file.Dispose();
        return -1;
      }
      index = Add(file);
      if (!loadFileFromPrevSession)
        RuiEnvironment.RemoveFromClosedPlugInRuiFileList(fileName);
      if (toolBarsSystemFile && !m_library_files)
      {
        foreach (ToolBarGroup group in file.ToolBarGroups)
          group.CreateDockBar();
      }
      return index;
    }

    /// <summary>Makes a new, empty file, writes it and returns its index; -1 when it can't be written.</summary>
    public int NewFile(string fileName, IWin32Window owner)
    {
      var file = new RuiFile(m_library_files) { FileName = fileName };
      if (!file.SaveFile(fileName, true))
      {
        file.Dispose();
        return -1;
      }
      return Add(file);
    }

    /// <summary>
    /// Closes the file at an index: saves it first when asked and it is modified, and takes its
    /// groups' dock bars down when asked. A plug-in's file closed here is not opened again with its
    /// plug-in.
    /// </summary>
    public bool CloseFile(int index, bool saveIfModified, bool destroyDockBars, bool printErrors)
    {
      RuiFile file = File(index);
      if (null == file)
        return false;
      if (saveIfModified && file.IsModified)
        file.SaveFile(printErrors, !printErrors);
      if (file.WasLoadedByPlugIn)
        RuiEnvironment.AddToClosedPlugInRuiFileList(file.LoadedByPlugIn);
      if (destroyDockBars)
      {
        while (file.ToolBarGroups.Count > 0)
        {
          file.ToolBarGroups.Item(0).Dispose();
          file.ToolBarGroups.RemoveAt(0);
        }
      }
      m_files.RemoveAt(index);
      Removed?.Invoke(this, new RuiFileCollectionEventArgs(this, file.ID));
      file.Dispose();
      return true;
    }

    /// <summary>The menu item of a file's menu (or extended host menu), by ids; null when there is none.</summary>
    public MenuItem MenuItemFromId(Guid fileId, Guid menuId, Guid menuItemId)
    {
      RuiFile file = File(fileId);
      Menu menu = file?.Menus.FindMenu(menuId) ?? file?.ExtendRhinoMenus.FindMenu(menuId);
      return menu?.ItemFrom(menuItemId);
    }

    /// <summary>A toolbar by name: "alias.name" looks in the file with that alias, a plain name in every file.</summary>
    public ToolBar ToolBarFromString(string s) => FromString(s, (f, name) => f.ToolBars.ItemFrom(name));

    /// <summary>A toolbar group by name, as ToolBarFromString.</summary>
    public ToolBarGroup ToolBarGroupFromString(string s) => FromString(s, (f, name) => f.ToolBarGroups.ItemFrom(name));

    T FromString<T>(string s, Func<RuiFile, string, T> find) where T : class
    {
      if (string.IsNullOrEmpty(s))
        return null;
      int dot = s.LastIndexOf('.');
      RuiFile aliased = dot > 0 ? File(FileAliasIndex(s.Substring(0, dot))) : null;
      if (null != aliased)
        return find(aliased, s.Substring(dot + 1));
      return m_files.Select(f => find(f, s)).FirstOrDefault(item => null != item);
    }

    int Add(RuiFile file)
    {
      m_files.Add(file);
      Added?.Invoke(this, new RuiFileCollectionEventArgs(this, file.ID));
      return m_files.Count - 1;
    }
  }
}
