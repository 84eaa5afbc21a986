// Stand-in for the host SDK's archive writer: values in binary, grouped in nested chunks. Each chunk is written
// as its type code, its value, its version, its length in bytes and its content.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Rhino.Geometry;

namespace Rhino.FileIO
{
  public class BinaryArchiveWriter
  {
    readonly Stack<(MemoryStream Buffer, uint Typecode, long Value, int Major, int Minor)> m_chunks = new Stack<(MemoryStream, uint, long, int, int)>();
    readonly MemoryStream m_root = new MemoryStream();

    internal BinaryArchiveWriter() { }

    BinaryWriter Out => new BinaryWriter(m_chunks.Count > 0 ? m_chunks.Peek().Buffer : m_root, Encoding.UTF8, true);

    public bool WriteErrorOccured { get; private set; }

    /// <summary>What was written, once every chunk is closed.</summary>
    internal byte[] ToArray() => m_root.ToArray();

    public bool BeginWrite3dmChunk(uint typecode, int majorVersion, int minorVersion)
    {
      m_chunks.Push((new MemoryStream(), typecode, 0, majorVersion, minorVersion));
      return true;
    }

    public bool BeginWrite3dmChunk(uint typecode, long value)
    {
      m_chunks.Push((new MemoryStream(), typecode, value, 0, 0));
      return true;
    }

    public bool EndWrite3dmChunk()
    {
      if (m_chunks.Count == 0)
        return !(WriteErrorOccured = true);
      var chunk = m_chunks.Pop();
      using (var w = Out)
      {
        w.Write(chunk.Typecode);
        w.Write(chunk.Value);
        w.Write(chunk.Major);
        w.Write(chunk.Minor);
        w.Write((int)chunk.Buffer.Length);
        w.Write(chunk.Buffer.ToArray());
      }
      return true;
    }

    public void WriteBool(bool value) { using (var w = Out) w.Write(value); }

    public void WriteInt(int value) { using (var w = Out) w.Write(value); }

    public void WriteUInt(uint value) { using (var w = Out) w.Write(value); }

    public void WriteString(string value)
    {
      using (var w = Out)
      {
        w.Write(value != null);
        if (value != null)
          w.Write(value);
      }
    }

    public void WriteGuid(Guid value) { using (var w = Out) w.Write(value.ToByteArray()); }

    public void WritePoint3d(Point3d value)
    {
      using (var w = Out)
      {
        w.Write(value.X); w.Write(value.Y); w.Write(value.Z);
      }
    }

    public void WriteTransform(Transform value)
    {
      using (var w = Out)
        for (int i = 0; i < 16; i++)
          w.Write(value[i / 4, i % 4]);
    }

    public void WriteUtf8String(string data) => WriteString(data);

    /// <summary>A version of what follows, major and minor.</summary>
    public void Write3dmChunkVersion(int major, int minor)
    {
      // This stub writes two four-byte ints, where the SDK packs major and minor into one byte, so
      // only this stub's reader reads it back.
      WriteInt(major);
      WriteInt(minor);
    }
  }
}
