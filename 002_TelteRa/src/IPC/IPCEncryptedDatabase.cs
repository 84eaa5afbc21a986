/*
 * Stores one value of type T in a memory-mapped file that several processes share, next to a
 * 16-byte GUID version. Bytes 0–15 of the file hold the version. The payload starts at byte 16 and
 * is the JSON of an EncryptedData record, ended by a NUL byte. SetData serialises T to JSON,
 * protects it with DPAPI for the current user and also encrypts it under a fresh AES key; _GetData
 * recovers T by unprotecting the DPAPI field. Two named auto-reset events derived from the file
 * path act as cross-process locks: the data lock covers a whole read or write, and the version
 * lock, taken inside it, covers the GUID slot.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Rhino.Runtime;

namespace TelteRa.IPC
{
  public class IPCEncryptedDatabase<T> : IPCDatabase<T>
  {
    /// <summary>
    /// Serialised as JSON into the payload region. ProtectedData holds the DPAPI-protected JSON of
    /// T and AesData the same JSON under AES. AesKey and AesIV hold the AES key and IV after
    /// Utilities.EncryptDataAsymmetrically with the RSA key.
    /// </summary>
    public class EncryptedData
    {
      public byte[] ProtectedData { get; set; }
      public byte[] AesData { get; set; }
      public byte[] AesKey { get; set; }
      public byte[] AesIV { get; set; }
    }

    /// <summary>
    /// Passed as the optional entropy to both ProtectedData.Protect and Unprotect. Both calls must
    /// use the same bytes, or Unprotect throws CryptographicException, which _GetData turns into
    /// default(T).
    /// </summary>
    private static readonly byte[] _salt = Encoding.UTF8.GetBytes("SALT_PLACEHOLDER");
    
    private readonly AsyncEventHandle _dataEventHandle;
    private readonly AsyncEventHandle _versionEventHandle;
    private const int _hashLength = 16;
    private MemoryMappedFile _mmf;
    RSACryptoServiceProvider _publicKey;

    private MemoryMappedViewStream _GetGuidStream()
    {
      return _mmf.CreateViewStream(0L, _hashLength);
    }

    private MemoryMappedViewStream _GetObjectStream()
    {
      // A size of 0 maps from byte 16 to the end of the file, so the space left for the payload is
      // capacity minus 16.
      return _mmf.CreateViewStream(_hashLength, 0L);
    }

    private void _SetVersion(Guid version)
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

    private T _GetData()
    {
      List<byte> bytes = new List<byte>();
      using (var stream = _GetObjectStream())
      {
        using (var bufferedStream = new BufferedStream(stream))
        {
          int next;
          // Stops at the first zero byte, which is the terminator SetData appends, or at -1 at the
          // end of the view. The terminator matters because an earlier, longer payload leaves its
          // tail in the file.
          while ((next = bufferedStream.ReadByte()) > 0)
          {
            bytes.Add((byte)next);
          }
        }
      }
      try
      {
        var encryptedData = JsonConvert.DeserializeObject<EncryptedData>(Encoding.UTF8.GetString(bytes.ToArray()));
        // DeserializeObject gives null when the text holds no object, so the method returns
        // default(T) here instead of dereferencing it.
        if(encryptedData == null)
          return default(T);
        byte[] data = ProtectedData.Unprotect(encryptedData.ProtectedData, _salt, DataProtectionScope.CurrentUser);
        return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(data));
      }
      catch (Exception ex) when (ex is JsonReaderException
                                 || ex is CryptographicException
                                 || ex is ArgumentNullException)
      {
        return default(T);
      }
      catch (JsonSerializationException ex)
      {
        HostUtils.DebugString($"Exception caught while deserialising encrypted {typeof(T)}");
        HostUtils.DebugString($"{ex.GetType()}: {ex.Message}");
        return default(T);
      }
    }

    public override Guid GetVersion()
    {
      // Takes only the version lock, so it can be called on its own or from inside GetData(out)
      // while the data lock is held.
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
        var bytes = JsonConvert.SerializeObject(data);
        var stringBytes = Encoding.UTF8.GetBytes(bytes);

        // With CurrentUser scope, only the same Windows user can unprotect this field.
        var plainBytes = new EncryptedData { ProtectedData = ProtectedData.Protect(stringBytes, _salt, DataProtectionScope.CurrentUser) };
        using (var aesManaged = Aes.Create())
        {
          plainBytes.AesKey = Utilities.EncryptDataAsymmetrically(aesManaged.Key, _publicKey);
          plainBytes.AesIV = Utilities.EncryptDataAsymmetrically(aesManaged.IV, _publicKey);
          plainBytes.AesData = Utilities.EncryptDataSymmetrically(stringBytes, aesManaged);
        }
        // JSON escapes control characters, so the UTF-8 text contains no zero byte and the
        // appended '\0' marks the end of the payload for _GetData without ambiguity.
        var json = JsonConvert.SerializeObject(plainBytes) + '\0';
        var data2 = Encoding.UTF8.GetBytes(json);

        // The version comes from the plain JSON bytes, not from the encrypted record, because the
        // record holds an AES key and IV that Aes.Create generates afresh on every call.
        var version = Utilities.GenerateGuidFromData(stringBytes);
        // The version is written before the payload. A caller that uses GetVersion alone takes no
        // data lock and can see the new version before the payload write finishes, while
        // GetData(out) waits for that write.
        this._SetVersion(version);
        using (var stream = _GetObjectStream())
        {
          stream.Write(data2, 0, data2.Length);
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

    public IPCEncryptedDatabase(string filepath, long capacity, RSACryptoServiceProvider publicKey)
    {
      _publicKey = publicKey;
      // Every process that opens the same path derives the same eight-character suffix and
      // therefore the same event names, and that is what makes the locks shared.
      string pipeName = Utilities.GenerateGuidFromData(Encoding.UTF8.GetBytes(filepath)).ToString().Substring(0, 8);
      // With initial state true and auto-reset, the first Wait passes and each Set lets exactly
      // one waiter through, so the event works as a cross-process mutex.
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
