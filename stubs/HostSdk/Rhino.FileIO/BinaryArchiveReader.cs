// Stand-in for the host SDK's archive reader: reads what BinaryArchiveWriter wrote, chunk by chunk. A read past
// the end of the open chunk fails and sets ReadErrorOccured.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Rhino.Geometry;

namespace Rhino.FileIO
{
  public class BinaryArchiveReader
  {
    readonly MemoryStream m_stream;
    readonly BinaryReader m_in;
    readonly Stack<long> m_chunk_ends = new Stack<long>();

    internal BinaryArchiveReader(byte[] data)
    {
      m_stream = new MemoryStream(data, false);
      m_in = new BinaryReader(m_stream, Encoding.UTF8);
    }

    public bool ReadErrorOccured { get; private set; }

    long End => m_chunk_ends.Count > 0 ? m_chunk_ends.Peek() : m_stream.Length;

    internal bool AtEnd => m_stream.Position >= End;

    T Read<T>(int size, Func<T> read)
    {
      if (ReadErrorOccured || m_stream.Position + size > End)
      {
        ReadErrorOccured = true;
        return default(T);
      }
      return read();
    }

    bool ReadHeader(out uint typecode, out long value, out int major, out int minor)
    {
      typecode = 0; value = 0; major = 0; minor = 0;
      if (ReadErrorOccured || m_stream.Position + 24 > End)
        return false;
      typecode = m_in.ReadUInt32();
      value = m_in.ReadInt64();
      major = m_in.ReadInt32();
      minor = m_in.ReadInt32();
      var length = m_in.ReadInt32();
      if (m_stream.Position + length > End)
        return !(ReadErrorOccured = true);
      m_chunk_ends.Push(m_stream.Position + length);
      return true;
    }

    /// <summary>Opens the next chunk when it has the expected type code.</summary>
    public bool BeginRead3dmChunk(uint typecode, out int majorVersion, out int minorVersion)
    {
      var start = m_stream.Position;
      if (!ReadHeader(out var found, out _, out majorVersion, out minorVersion))
        return false;
      if (found == typecode)
        return true;
      m_chunk_ends.Pop();
      m_stream.Position = start;
      return false;
    }

    public bool BeginRead3dmChunk(out uint typecode, out long value) => ReadHeader(out typecode, out value, out _, out _);

    /// <summary>Closes the open chunk, skipping what was left unread.</summary>
    public bool EndRead3dmChunk(bool suppressPartiallyReadChunkWarning)
    {
      // suppressPartiallyReadChunkWarning is ignored here: this stub never warns when it skips
      // unread bytes, while the SDK warns unless the argument is true.
      if (m_chunk_ends.Count == 0)
        return false;
      m_stream.Position = m_chunk_ends.Pop();
      return true;
    }

    public bool ReadBool() => Read(1, m_in.ReadBoolean);

    public int ReadInt() => Read(4, m_in.ReadInt32);

    public uint ReadUInt() => Read(4, m_in.ReadUInt32);

    public double ReadDouble() => Read(8, m_in.ReadDouble);

    public string ReadString() => ReadBool() ? Read(1, m_in.ReadString) : null;

    public Guid ReadGuid() => Read(16, () => new Guid(m_in.ReadBytes(16)));

    public Point3d ReadPoint3d() => Read(24, () => new Point3d(m_in.ReadDouble(), m_in.ReadDouble(), m_in.ReadDouble()));

    public Transform ReadTransform() => Read(128, () =>
    {
      var xform = new Transform();
      for (int i = 0; i < 16; i++)
        xform[i / 4, i % 4] = m_in.ReadDouble();
      return xform;
    });

    public string ReadUtf8String() => ReadString();

    public void Read3dmChunkVersion(out int major, out int minor)
    {
      // This stub reads two four-byte ints, where the SDK reads one byte that packs major and
      // minor, so only this stub's writer gives matching data.
      major = ReadInt();
      minor = ReadInt();
    }
  }
}
