using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace RDK.DataSources
{
  /// <summary>
  /// A file or folder as the libraries and file explorer panels show it: its name, path, parent and (for a folder)
  /// its contents. Its image is the host's thumbnail of the file, which this host does not draw (null). A file that the
  /// libraries data source it came from doesn't show (its search or filter leaves it out) is hidden.
  /// </summary>
  internal class FileObject
  {
    readonly string m_path;
    readonly System.Func<string, bool> m_shows;

    public FileObject(string path, System.Func<string, bool> shows = null)
    {
      m_path = Path.GetFullPath(path);
      m_shows = shows;
    }

    public string FullPath() => m_path;

    public string Name() => Path.GetFileName(m_path.TrimEnd(Path.DirectorySeparatorChar)) is string name && name.Length > 0 ? name : m_path;

    /// <summary>The name a user sees: a file's name without its extension.</summary>
    public string DisplayName() => IsFolder() ? Name() : Path.GetFileNameWithoutExtension(m_path);

    public bool IsFolder() => Directory.Exists(m_path);

    public bool IsHidden() => (File.GetAttributes(m_path) & FileAttributes.Hidden) != 0 || Name().StartsWith(".") || (m_shows != null && !IsFolder() && !m_shows(m_path));

    /// <summary>The folder holding this one; null at the root.</summary>
    public FileObject Parent() => Path.GetDirectoryName(m_path.Length > 1 ? m_path.TrimEnd(Path.DirectorySeparatorChar) : m_path) is string parent && parent.Length > 0 ? new FileObject(parent, m_shows) : null;

    public System.Drawing.Bitmap GetImage() => null;

    public FileObjectIterator NewIterator() => new FileObjectIterator(IsFolder() ? Directory.EnumerateFileSystemEntries(m_path).OrderBy(p => p).Select(p => new FileObject(p, m_shows)).ToList() : new List<FileObject>());

    public void DeleteThis() { }
  }

  /// <summary>
  /// The contents of a folder, in name order: First, then Next until null, or a foreach.
  /// </summary>
  internal class FileObjectIterator : IEnumerable<FileObject>, System.IDisposable
  {
    readonly List<FileObject> m_contents;
    int m_index;

    public FileObjectIterator(List<FileObject> contents) { m_contents = contents; }

    public FileObject First()
    {
      m_index = 0;
      return Next();
    }

    public FileObject Next() => m_index < m_contents.Count ? m_contents[m_index++] : null;

    public IEnumerator<FileObject> GetEnumerator() => m_contents.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    public void DeleteThis() { }

    public void Dispose() { }
  }
}
