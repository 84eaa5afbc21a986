/*
 * Keeps one value of type T as BSON in a memory-mapped file, after a 16-byte GUID version slot at
 * offset 0. SetData first serialises into a MemoryStream so the version can be computed from the
 * complete bytes. It then writes the version under the version lock and copies the BSON into the
 * file, all under the data lock. Readers deserialise straight from the view stream, and the
 * payload is not encrypted. The two locks are auto-reset native events named from the file path
 * and shared by every process that opens the same path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;

namespace TelteRa.IPC
{
  public class IPCPlainTextDatabase<T> : IPCDatabase<T>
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
      // No terminator is written in this class. A BSON document starts with its own total length,
      // so the reader stops at its end and any older, longer bytes after it are not read.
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
        using (var memStream = new MemoryStream())
        {
          // Create a memory stream with the data, and write out to the MMF
          using (var writer = new BsonDataWriter(memStream))
          {
            // Must match the reader's setting so that DateTime values come back with the same
            // kind.
            writer.DateTimeKindHandling = DateTimeKind.Utc;
            JsonSerializer serializer = new JsonSerializer();
            serializer.Serialize(writer, data);

            // ToArray copies the whole buffer regardless of Position, so the hash covers the full
            // document.
            var version = Utilities.GenerateGuidFromData(memStream.ToArray());
            _SetVersion(version);
            // Serialising leaves Position at the end, and CopyTo copies from the current position,
            // so without this reset nothing would be written.
            memStream.Position = 0;
            using (var stream = _GetObjectStream())
            {
              memStream.CopyTo(stream);
            }
            return version;

          }
        }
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
        using (var stream = _GetObjectStream())
        {
          using (var reader = new BsonDataReader(stream))
          {
            reader.DateTimeKindHandling = DateTimeKind.Utc;
            JsonSerializer serializer = new JsonSerializer();
            // Read while the data lock is held, so no SetData can be replacing the payload that
            // this version describes.
            version = this.GetVersion();
            return serializer.Deserialize<T>(reader);
          }
        }
      }
      catch(JsonReaderException)
      {
        version = Guid.Empty;
        return default(T);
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
        using (var stream = _GetObjectStream())
        {
          using (var reader = new BsonDataReader(stream))
          {
            reader.DateTimeKindHandling = DateTimeKind.Utc;
            JsonSerializer serializer = new JsonSerializer();
            return serializer.Deserialize<T>(reader);
          }
        }
      }
      catch (JsonReaderException)
      {
        return default(T);
      }
      finally
      {
        _dataEventHandle.Set();
      }
    }

    public IPCPlainTextDatabase(string filepath, long capacity)
    {
      string pipeName = Utilities.GenerateGuidFromData(Encoding.UTF8.GetBytes(filepath)).ToString().Substring(0, 8);
      // Initial state true means the first Wait on a new event name passes at once.
      _dataEventHandle = new NativeEventHandle(true, $"com.teltera.zoo.d.{pipeName}");
      _versionEventHandle = new NativeEventHandle(true, $"com.teltera.zoo.v.{pipeName}");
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
