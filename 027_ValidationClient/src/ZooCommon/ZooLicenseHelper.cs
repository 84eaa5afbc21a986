/*
 * Reads and writes ZooLicense objects as DataContract XML files, either as clear text or encrypted
 * with AES. The key and IV are derived from the machine or user identifier, or from a serial
 * number the caller supplies. Writers create the directory and, when the target already exists,
 * write a .tmp sibling first and swap it in with File.Replace. Readers return null on any failure
 * and keep only licenses that pass IsValid. Every public method clears and then sets the static
 * LastError, so it describes only the most recent call from any thread.
 */
using Rhino.Runtime;
using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace ZooCommon
{
  class ZooLicenseHelper
  {
    /// <summary>
    /// Static, so each call overwrites the text left by the previous one. Writers finish by storing
    /// a "returning" message here, so LastError is not null even after a successful write.
    /// </summary>
    public static string LastError { get; private set; }

    /// <summary>
    /// Windows API used only to read the volume serial number of the system drive, which serves as
    /// the machine identifier.
    /// </summary>
    [DllImport("Kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
    private static extern bool GetVolumeInformation(string rootPathName, StringBuilder volumeNameBuffer, int volumeNameSize,
      out UInt32 volumeSerialNumber, out UInt32 maximumComponentLength, out UInt32 fileSystemFlags, StringBuilder fileSystemNameBuffer, int nFileSystemNameSize);

    /// <summary>
    /// Writes the license data to an unencrypted file.
    /// </summary>
    /// <param name="license">License to write.</param>
    /// <param name="filename">Name of file to create.</param>
    /// <returns>True is successful, false otherwise.</returns>
    public static bool WriteClearFile(ZooLicense license,
      string filename)
    {
      LastError = null;
      Log.Message("ZooLicenseHelper::WriteClearFile starting");

      if ((null == license)
        || (!license.IsValid())
        || (string.IsNullOrEmpty(filename))
        )
      {
        LastError = "ZooLicenseHelper::WriteClearFile returning false; invalid input";
        Log.Message(LastError);
        return false;
      }

      bool bRet = false;
      try
      {
        // A bare file name with no directory part makes this call throw, so the write fails and
        // returns false.
        Directory.CreateDirectory(Path.GetDirectoryName(filename));

        string newFilename = filename;
        bool bOriginalFileIsThere = File.Exists(filename);
        if (bOriginalFileIsThere)
          newFilename = Path.ChangeExtension(filename, ".tmp");

        using (FileStream fs = new FileStream(newFilename, FileMode.Create))
        {
          ZooLicense clearLicense = new ZooLicense();
          // A copy made by Create is serialized, not the caller's object.
          clearLicense.Create(license);

          MemoryStream ms = new MemoryStream();
          DataContractSerializer dc = new DataContractSerializer(typeof(ZooLicense));
          dc.WriteObject(ms, clearLicense);

          ms.WriteTo(fs);
          fs.Flush();
          // The stream must be closed before File.Replace runs, because Replace cannot move a file
          // that is still held open.
          fs.Close();
          if (bOriginalFileIsThere)
            File.Replace(newFilename, filename, null);

          bRet = true;
        }
      }
      catch (Exception ex)
      {
        LastError = string.Format("ZooLicenseHelper::WriteClearFile failed: {0}", ex.Message);
        Log.Message(LastError);
      }

      // Replaces LastError with the final result, e.g. "returning False", so the exception text
      // from the catch block remains only in the log.
      LastError = string.Format("ZooLicenseHelper::WriteClearFile returning {0}", bRet);
      Log.Message(LastError);
      return bRet;
    }

    /// <summary>
    /// Writes an object to an encrypted file, encrypting on a per system level
    /// or on a per user level.
    /// </summary>
    /// <param name="src">Object to write.</param>
    /// <param name="filename">Name of file to create.</param>
    /// <returns>True is successful, false otherwise.</returns>
    internal static bool WriteObjectToEncryptedFile(object src,
      string filename, bool bUser)
    {
      LastError = null;

      bool bRet = false;
      try
      {
        string szDirectory = Path.GetDirectoryName(filename);
        Log.Message("WriteEncryptedFile: creating directory: ", szDirectory ?? string.Empty);
        Directory.CreateDirectory(szDirectory);

        // At least try to get the original file to be there and working until the process is over
        string newFilename = filename;
        bool bOriginalFileIsThere = File.Exists(filename);
        if (bOriginalFileIsThere)
          newFilename = Path.ChangeExtension(filename, ".tmp");

        Log.Message("WriteEncryptedFile: serialize license");
        // The serializer uses the runtime type of src, so this path can write objects other than
        // ZooLicense. Reading such a file back needs that same type.
        DataContractSerializer dc = new DataContractSerializer(src.GetType());
        MemoryStream cypherStream = new MemoryStream();
        dc.WriteObject(cypherStream, src);

        Log.Message("WriteEncryptedFile: creating temporary license file: ", newFilename ?? string.Empty);
        using (FileStream fs = new FileStream(newFilename, FileMode.Create))
        {
          Log.Message("WriteEncryptedFile: encrypt stream");
          // bUser picks the key: true derives it from the user name, false from the system serial
          // number. A file written with one key cannot be read with the other.
          SymmetricAlgorithm a = ZooLicenseHelper.GetAlgorithm(bUser);
          CryptoStream cs = new CryptoStream(fs, a.CreateEncryptor(), CryptoStreamMode.Write);
          // GetBuffer can be longer than the data it holds, so only Length bytes are written.
          cs.Write(cypherStream.GetBuffer(), 0, (int)cypherStream.Length);
          // FlushFinalBlock writes the last padded block; without it the file would be cut short
          // and fail to decrypt.
          cs.FlushFinalBlock();
          cs.Close();

          Log.Message("WriteEncryptedFile: replace with temp file: file:", filename ?? string.Empty, newFilename ?? string.Empty);
          if (bOriginalFileIsThere)
            File.Replace(newFilename, filename, null);

          Log.Message("WriteEncryptedFile: success");
          bRet = true;
        }
      }
      catch (Exception ex)
      {
        LastError = string.Format("ZooLicenseHelper::WriteEncryptedFile failed: {0}", ex.Message);
        Log.Message(LastError);

        // The inner message is appended on a new line, but the final assignment below replaces
        // this text as well.
        if (null != ex.InnerException)
        {
          string innerError = string.Format("ZooLicenseHelper::WriteEncryptedFile InnerException: {0}", ex.InnerException.Message);
          Log.Message(innerError);
          LastError += "\n";
          LastError += innerError;
        }
      }

      LastError = string.Format("ZooLicenseHelper::WriteEncryptedFile returning {0}", bRet);
      Log.Message(LastError);
      return bRet;
    }

    /// <summary>
    /// Writes the license data to an encrypted file, encrypting on a per system level
    /// or on a per user level. This does not encrypt the license header data. 
    /// </summary>
    /// <param name="license">License to write.</param>
    /// <param name="filename">Name of file to create.</param>
    /// <returns>True is successful, false otherwise.</returns>
    public static bool WriteEncryptedFile(ZooLicense license,
      string filename, bool bUser)
    {
      LastError = null;

      Log.Message("ZooLicenseHelper::WriteEncryptedFile starting");

      if ((null == license)
        || (!license.IsValid())
        || (string.IsNullOrEmpty(filename))
        )
      {
        LastError = "ZooLicenseHelper::WriteEncryptedFile returning false; invalid input";
        Log.Message(LastError);
        return false;
      }

      // Validation happens here: the internal writer accepts any object, while this public method
      // writes only valid licenses.
      return WriteObjectToEncryptedFile(license, filename, bUser);
    }

    /// <param name="filename">Name of file on disk.</param>
    public static ZooLicense ReadClearFile(string filename)
    {
      LastError = null;

      if (string.IsNullOrEmpty(filename))
      {
        LastError = "ZooLicenseHelper::ReadClearFile returning null; invalid input";
        Log.Message(LastError);
        return null;
      }

      // A missing file gets the same invalid-input message as an empty file name.
      if (!File.Exists(filename))
      {
        LastError = "ZooLicenseHelper::ReadClearFile returning null; invalid input";
        Log.Message(LastError);
        return null;
      }

      ZooLicense license = null;
      try
      {
        using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read))
        {
          MemoryStream ms = new MemoryStream();

          // The buffer is sized to the file length and filled by a single Read call.
          ms.SetLength(fs.Length);
          fs.Read(ms.GetBuffer(), 0, (int)ms.Length);
          ms.Flush();
          fs.Close();

          // A fresh XmlDictionaryReaderQuotas carries the default limits, so overly long strings
          // or deep nesting make ReadObject throw, and the method returns null.
          XmlDictionaryReader reader = XmlDictionaryReader.CreateTextReader(ms, new XmlDictionaryReaderQuotas());
          DataContractSerializer ser = new DataContractSerializer(typeof(ZooLicense));

          // Passing true checks that the root element matches ZooLicense's data contract name, so
          // XML for another type throws and yields null.
          ZooLicense trydecode = (ZooLicense)ser.ReadObject(reader, true);
          reader.Close();

          // A license that deserializes but fails IsValid is dropped, so a null result can also
          // mean the content was invalid.
          if (null != trydecode)
            if (trydecode.IsValid())
              license = trydecode;
        }
      }
      catch (Exception ex)
      {
        LastError = string.Format("ZooLicenseHelper::ReadClearFile failed: {0}", ex.Message);
        Log.Message(LastError);
      }

      return license;
    }

    /// <param name="filename">Name of file on disk.</param>
    /// <param name="bUser">True to use the per user key, false to use the per system key.</param>
    public static ZooLicense ReadEncryptedFile(string filename, bool bUser)
    {
      LastError = null;

      if ((string.IsNullOrEmpty(filename)) || !File.Exists(filename))
      {
        LastError = "ZooLicenseHelper::ReadEncryptedFile returning null; invalid input";
        Log.Message(LastError);
        return null;
      }

      // GetAlgorithm returns null when the chosen identifier is empty, which ends the read here.
      SymmetricAlgorithm alg = ZooLicenseHelper.GetAlgorithm(bUser);
      if (null == alg)
      {
        LastError = "ZooLicenseHelper::ReadEncryptedFile returning null; null algorithm";
        Log.Message(LastError);
        return null;
      }
      return ReadEncryptedFile(filename, alg);
    }

    /// <param name="filename">Name of file on disk.</param>
    /// <param name="serialno">Serial number to use as decipher key.</param>
    public static ZooLicense ReadEncryptedFile(string filename, string serialno)
    {
      LastError = null;

      if ((string.IsNullOrEmpty(filename)) || !File.Exists(filename) || (string.IsNullOrEmpty(serialno)))
      {
        LastError = "ZooLicenseHelper::ReadEncryptedFile returning null; invalid input";
        Log.Message(LastError);
        return null;
      }

      // The caller's serial number is the passphrase, so only files encrypted under exactly that
      // string will decrypt.
      SymmetricAlgorithm alg = ZooLicenseHelper.GetAlgorithm(serialno);
      if (null == alg)
      {
        LastError = "ZooLicenseHelper::ReadEncryptedFile returning null; null algorithm";
        Log.Message(LastError);
        return null;
      }
      return ReadEncryptedFile(filename, alg);
    }

    internal static object ReadObjectFromEncryptedFile(Type type, string filename, SymmetricAlgorithm algorithm)
    {
      LastError = null;

      if ((string.IsNullOrEmpty(filename)) || !File.Exists(filename))
      {
        LastError = "ZooLicenseHelper::ReadObjectFromEncryptedFile returning null; invalid input";
        Log.Message(LastError);
        return null;
      }

      if (null == algorithm)
      {
        LastError = "ZooLicenseHelper::ReadObjectFromEncryptedFile returning null; null algorithm";
        Log.Message(LastError);
        return null;
      }

      object trydecode = null;
      try
      {
        using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read))
        {
          MemoryStream ms = new MemoryStream();

          ms.SetLength(fs.Length);
          fs.Read(ms.GetBuffer(), 0, (int)ms.Length);
          ms.Flush();
          fs.Close();

          MemoryStream msCrypt = new MemoryStream();
          // Decrypts by writing the ciphertext through a decryptor into msCrypt. With a wrong key,
          // FlushFinalBlock throws on bad padding and the method returns null.
          CryptoStream cs = new CryptoStream(msCrypt, algorithm.CreateDecryptor(), CryptoStreamMode.Write);
          cs.Write(ms.GetBuffer(), 0, (int)ms.Length);
          cs.FlushFinalBlock();

          // Rewinds the stream, because the decryptor left the position at the end of the
          // plaintext.
          msCrypt.Seek(0, SeekOrigin.Begin);
          XmlDictionaryReader reader = XmlDictionaryReader.CreateTextReader(msCrypt, new XmlDictionaryReaderQuotas());
          DataContractSerializer ser = new DataContractSerializer(type);

          trydecode = ser.ReadObject(reader, true);
          reader.Close();
          cs.Close();

          // Returning inside the using block still disposes the file stream.
          return trydecode;
        }
      }
      catch (Exception ex)
      {
        LastError = string.Format("ZooLicenseHelper::ReadObjectFromEncryptedFile failed: {0}", ex.Message);
        Log.Message(LastError);
      }

      // Reached only after an exception; trydecode is then null unless ReadObject had already
      // succeeded before a later Close threw.
      return trydecode;
    }

    public static ZooLicense ReadEncryptedFile(string filename, SymmetricAlgorithm algorithm)
    {
      LastError = null;

      // The as cast turns any object that is not a ZooLicense into null, so it is rejected just
      // like an invalid license.
      ZooLicense trydecode = ReadObjectFromEncryptedFile(typeof(ZooLicense), filename, algorithm) as ZooLicense;

      if (null != trydecode && trydecode.IsValid())
        return trydecode;

      return null;
    }

    private static byte[] EncryptBytes(byte[] clearBytes)
    {
      if (null == clearBytes || 0 == clearBytes.Length)
        return null;

      byte[] encryptedBytes = null;
      try
      {
        // EncryptBytes and DecryptBytes always use the machine identifier, never the user one, and
        // use Rijndael rather than Aes. Both return null on empty input or any exception.
        string key = SystemSerialNumber();

        // The salt is the key's length written as text in UTF-16, e.g. an eight-character key
        // gives the bytes of "8".
        byte[] salt = UnicodeEncoding.Unicode.GetBytes(key.Length.ToString(CultureInfo.InvariantCulture));
        PasswordDeriveBytes deriveBytes = new PasswordDeriveBytes(key, salt);

        var rm = Rijndael.Create();
        rm.Key = deriveBytes.GetBytes(256 / 8);// dependent on implementation (.Net uses 32)
        // The IV is taken from the derived bytes that follow the key, so one identifier always
        // yields the same key and IV pair.
        rm.IV = deriveBytes.GetBytes(rm.BlockSize / 8); // divide by 8 to convert bits to bytes

        MemoryStream ms = new MemoryStream();
        CryptoStream cs = new CryptoStream(ms, rm.CreateEncryptor(), CryptoStreamMode.Write);
        cs.Write(clearBytes, 0, clearBytes.Length);
        cs.FlushFinalBlock();
        cs.Close();
        encryptedBytes = ms.ToArray();
      }
      catch { }

      return encryptedBytes;
    }

    private static byte[] DecryptBytes(byte[] cypherBytes)
    {
      if (null == cypherBytes || 0 == cypherBytes.Length)
        return null;

      byte[] decryptedBytes = null;
      try
      {
        string key = SystemSerialNumber();

        byte[] salt = UnicodeEncoding.Unicode.GetBytes(key.Length.ToString(CultureInfo.InvariantCulture));
        PasswordDeriveBytes deriveBytes = new PasswordDeriveBytes(key, salt);

        var rm = Rijndael.Create();
        rm.Key = deriveBytes.GetBytes(256 / 8);// dependent on implementation (.Net uses 32)
        rm.IV = deriveBytes.GetBytes(rm.BlockSize / 8); // divide by 8 to convert bits to bytes

        MemoryStream ms = new MemoryStream();
        CryptoStream cs = new CryptoStream(ms, rm.CreateDecryptor(), CryptoStreamMode.Write);
        cs.Write(cypherBytes, 0, cypherBytes.Length);
        cs.FlushFinalBlock();
        cs.Close();
        decryptedBytes = ms.ToArray();
      }
      catch { }

      return decryptedBytes;
    }

    static bool RunningOnOSX
    {
      get
      {
        PlatformID pid = Environment.OSVersion.Platform;
        // Unix counts here too, so any non-Windows platform reads its identifier from HostUtils.
        return (PlatformID.MacOSX == pid) || (PlatformID.Unix == pid);
      }
    }
    private static string SystemSerialNumber()
    {
      if (RunningOnOSX)
      {
        return HostUtils.ComputerSerialNumber;
      }
      else
      {
        uint serialNumber, maxcomplen, sysflags;
        GetVolumeInformation(Path.GetPathRoot(Environment.SystemDirectory), null, 0,
          out serialNumber, out maxcomplen, out sysflags, null, 0);
        // Formats the volume serial in upper-case hexadecimal, e.g. 305419896 becomes 12345678.
        return serialNumber.ToString("X").ToUpper();
      }
    }
    private static string UserSerialNumber()
    {
      // Uses the login name in upper case, so the same user name gives the same key on any
      // machine, whatever its letter case.
      return Environment.UserName.ToUpper();
    }
    internal static SymmetricAlgorithm GetAlgorithm(bool bUser)
    {
      string serialNumber = (bUser ? ZooLicenseHelper.UserSerialNumber() : ZooLicenseHelper.SystemSerialNumber());
      return GetAlgorithm(serialNumber);
    }
    /// <summary>
    /// Returns null for an empty identifier. Otherwise it returns AES with a 32-byte key and a
    /// block-sized IV, both derived from the identifier; a 128-bit block gives a 16-byte IV.
    /// </summary>
    private static SymmetricAlgorithm GetAlgorithm(string serialNumber)
    {
      if (string.IsNullOrEmpty(serialNumber))
        return null;

      // Uses the same length-based salt as EncryptBytes, so equal identifiers produce equal keys
      // in both places.
      byte[] salt = UnicodeEncoding.Unicode.GetBytes(serialNumber.Length.ToString(CultureInfo.InvariantCulture));
      PasswordDeriveBytes passwordDeriveBytes = new PasswordDeriveBytes(serialNumber, salt);

      SymmetricAlgorithm algorithm = Aes.Create();
      if (null != algorithm)
      {
        algorithm.Key = passwordDeriveBytes.GetBytes(256 / 8);// dependent on implementation (.Net uses 32)
        algorithm.IV = passwordDeriveBytes.GetBytes(algorithm.BlockSize / 8); // divide by 8 to convert bits to bytes
        return algorithm;
      }
      return null;
    }
  }
}
