/*
 * Keeps one value of type T as NUL-terminated JSON in a memory-mapped file, behind a 16-byte GUID
 * version at the start of the file. SetData writes the version and then the JSON while it holds
 * the data lock, and GetData reads the JSON back under the same lock. Both locks are
 * NamedPipeEventHandle instances named from the file path, so processes that share the file poll
 * for the same pipe names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Text;
using Newtonsoft.Json;

namespace TelteRa.IPC
{
  public class IPCJSONDatabase<T> : IPCDatabase<T>
  {
    readonly AsyncEventHandle _dataEventHandle;
    readonly AsyncEventHandle _versionEventHandle;
    const int _hashLength = 16;
    MemoryMappedFile _mmf;

    MemoryMappedViewStream _GetGuidStream()
    {
      return _mmf.CreateViewStream(0L, _hashLength);
    }

    MemoryMappedViewStream _GetObjectStream()
    {
      return _mmf.CreateViewStream(_hashLength, 0L);
    }

    void _SetVersion(Guid version)
    {
      _versionEventHandle.Wait();
      try
      {
        using (var stream = _GetGuidStream())
        {
          stream.Write(version.ToByteArray(), 0, _hashLength);
        }
      }
      finally
      {
        _versionEventHandle.Set();
      }
    }

    T _GetData()
    {
      List<byte> bytes = new List<byte>();
      using (var stream = _GetObjectStream())
      {
        using (var bufferedStream = new BufferedStream(stream))
        {
          int next;
          // Reads until the zero byte that SetData appends, or until the end of the view, so bytes
          // left over from an earlier, longer JSON text are ignored.
          while ((next = bufferedStream.ReadByte()) > 0)
          {
            bytes.Add((byte)next);
          }
        }
      }
      try
      {
        return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(bytes.ToArray()));
      }
      catch (JsonReaderException)
      {
        return default(T);
      }
    }

    public override Guid GetVersion()
    {
      _versionEventHandle.Wait();
      try
      {
        using (var stream = _GetGuidStream())
        {
          byte[] guidBuffer = new byte[_hashLength];
          stream.Read(guidBuffer, 0, _hashLength);
          return new Guid(guidBuffer);
        }
      }
      finally
      {
        _versionEventHandle.Set();
      }
    }

    public override Guid SetData(T data)
    {
      _dataEventHandle.Wait();
      try
      {
        // Newtonsoft escapes control characters, so the JSON itself never contains a zero byte and
        // the '\0' marks its end.
        var json = JsonConvert.SerializeObject(data) + '\0';
        var bytes = Encoding.UTF8.GetBytes(json);
        // The version is computed from the exact bytes that are written, terminator included.
        var version = Utilities.GenerateGuidFromData(bytes);
        _SetVersion(version);
        using (var stream = _GetObjectStream())
        {
          stream.Write(bytes, 0, bytes.Length);
        }
        return version;
      }
      finally
      {
        _dataEventHandle.Set();
      }
    }

    public override T GetData(out Guid version)
    {
      _dataEventHandle.Wait();
      try
      {
        // The data lock is taken first and the version lock second, inside GetVersion. SetData
        // nests them in the same order, so the two calls never wait on each other in reverse.
        version = this.GetVersion();
        return _GetData();
      }
      finally
      {
        _dataEventHandle.Set();
      }
    }

    public override T GetData()
    {
      _dataEventHandle.Wait();
      try
      {
        return _GetData();
      }
      finally
      {
        _dataEventHandle.Set();
      }
    }

    public IPCJSONDatabase(string filepath, long capacity)
    {
      string pipeName = Utilities.GenerateGuidFromData(Encoding.UTF8.GetBytes(filepath)).ToString().Substring(0, 8);
      // With 100 ms polling, a blocked Wait retries pipe creation at that rate until the holder
      // calls Set.
      _dataEventHandle = new NamedPipeEventHandle($"com.teltera.zoo.d.{pipeName}", TimeSpan.FromMilliseconds(100));
      _versionEventHandle = new NamedPipeEventHandle($"com.teltera.zoo.v.{pipeName}", TimeSpan.FromMilliseconds(100));
      _mmf = MemoryMappedFile.CreateFromFile(filepath, FileMode.OpenOrCreate, null, capacity);
    }

    public override void Dispose()
    {
      _mmf.Dispose();
      _versionEventHandle.Dispose();
      _dataEventHandle.Dispose();
    }
  }
}
