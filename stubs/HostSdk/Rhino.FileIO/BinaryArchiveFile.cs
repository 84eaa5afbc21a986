// Stand-in for the host SDK's archive file: a file read through a BinaryArchiveReader or written through a
// BinaryArchiveWriter (in the archive format of this host's writer; the file is written when it is closed).
using System.IO;

namespace Rhino.FileIO
{
  public class BinaryArchiveFile
  {
    readonly string m_path;
    readonly BinaryArchiveMode m_mode;

    public BinaryArchiveFile(string filename, BinaryArchiveMode mode)
    {
      m_path = filename;
      m_mode = mode;
    }

    public BinaryArchiveReader Reader { get; private set; }

    public BinaryArchiveWriter Writer { get; private set; }

    /// <summary>Opens the file; false when a file to read is missing.</summary>
    public bool Open()
    {
      if (m_mode == BinaryArchiveMode.Read || m_mode == BinaryArchiveMode.Read3dm)
      {
        if (!File.Exists(m_path))
          return false;
        Reader = new BinaryArchiveReader(File.ReadAllBytes(m_path));
      }
      else
        Writer = new BinaryArchiveWriter();
      return true;
    }

    public void Close()
    {
      if (Writer != null)
        File.WriteAllBytes(m_path, Writer.ToArray());
      Reader = null;
      Writer = null;
    }
  }
}
