/*
 * Saves and loads license records and other data-contract objects as XML files, either in plain
 * form or encrypted with AES keyed to this machine or user. Every writer serializes in memory and,
 * when the target already exists, writes to a .tmp sibling and then swaps it in with File.Replace,
 * so an existing file is replaced only once the new one is fully written. Readers pull the whole
 * file into memory, decrypt if needed and deserialize; for licenses they return null unless
 * IsValid passes. GetAlgorithm derives the key and IV from either the volume serial number
 * (Rhino's computer serial on Mac/Unix) or the uppercase user name, so a file can be read back
 * only where the same string is derived. Every entry point reports through the shared static
 * LastError, which each call resets first.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace ZooCommon
{
	class ZooLicenseHelper
	{
		[DllImport("Kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		private static extern bool GetVolumeInformation(string rootPathName, StringBuilder volumeNameBuffer, int volumeNameSize, out uint volumeSerialNumber, out uint maximumComponentLength, out uint fileSystemFlags, StringBuilder fileSystemNameBuffer, int nFileSystemNameSize);

		/// <summary>
		/// Static and shared by every call and thread; it holds the text of the most recent outcome
		/// and is cleared at the start of each entry point.
		/// </summary>
		public static string LastError { get; private set; }

		public static bool WriteClearFile(ZooLicense license, string filename)
		{
			LastError = null;
			Log.Message("ZooLicenseHelper::WriteClearFile starting");
			if (null == license || !license.IsValid() || String.IsNullOrEmpty(filename))
			{
				LastError = string.Format("ZooLicenseHelper::WriteClearFile returning false; invalid input");
				Log.Message(LastError);
				return false;
			}

			var rc = false;
			try
			{
				// Creates any missing parent folders; for a bare file name GetDirectoryName
				// returns an empty string, which CreateDirectory rejects, so that case ends in the
				// catch below.
				Directory.CreateDirectory(Path.GetDirectoryName(filename));
				// there is a risk is this process crashes at the wrong moment and makes aggressive license host think license is invalid. 
				// Hopefully it gets preempted by the License host.  In any case, this seems better than a crash.
				string writeFilename = filename;
				var doReplace = File.Exists(filename);
				if( doReplace)
				{
					writeFilename = Path.ChangeExtension(filename, ".tmp");
				}
				using (var stream = new FileStream(writeFilename, FileMode.Create))
				{
					// first -- deep copy
					var xlicense = new ZooLicense();
					// Serializes a fresh object filled by Create from the input rather than the
					// caller's object itself.
					xlicense.Create(license);

					// serialize it 
					var ms = new MemoryStream();
					var serializer = new DataContractSerializer(typeof(ZooLicense));
					serializer.WriteObject(ms, xlicense);

					// write it out 
					ms.WriteTo(stream);
					stream.Flush();
					// The stream is closed before File.Replace so the .tmp file is released;
					// passing a null backup name discards the old contents.
					stream.Close();
					if (doReplace)
					{
						File.Replace(writeFilename, filename, null);
					}
					rc = true;
				}
			}
			catch (Exception ex)
			{
				LastError = string.Format("ZooLicenseHelper::WriteClearFile failed: {0}", ex.Message);
				Log.Message(LastError);
			}

			// This overwrites any failure text set in the catch, so LastError always ends as "...
			// returning True" or "... returning False", and the failure reason is kept only in the
			// log.
			LastError = string.Format("ZooLicenseHelper::WriteClearFile returning {0}", rc);
			Log.Message(LastError);
			return rc;
		}

		/// <summary>
		/// Writes any data-contract object; bUser picks the user-name key instead of the machine
		/// key, and reading back needs the same choice.
		/// </summary>
		internal static bool WriteObjectToEncryptedFile(object src, string filename, bool bUser)
		{
			LastError = null;

			var rc = false;
			try
			{
				var directory = Path.GetDirectoryName(filename);
				Log.Message("WriteEncryptedFile: creating directory: ", directory ?? string.Empty);
				Directory.CreateDirectory(directory);
				// there is a risk is this process crashes at the wrong moment and makes aggressive license host think license is invalid. 
				// Hopefully it gets preempted by the License host.  In any case, this seems better than a crash.
				string writeFilename = filename;
				var doReplace = File.Exists(filename);
				if (doReplace)
				{
					writeFilename = Path.ChangeExtension(filename, ".tmp");
				}
				Log.Message("WriteEncryptedFile: serialize license");
				var serializer = new DataContractSerializer(src.GetType());
				var clearStream = new MemoryStream();
				// Serializing before the file is opened means a serialization error leaves both
				// the target and any .tmp untouched.
				serializer.WriteObject(clearStream, src);

				Log.Message("WriteEncryptedFile: creating temporary license file: ", writeFilename ?? string.Empty);
				using (var fs = new FileStream(writeFilename, FileMode.Create))
				{
					Log.Message("WriteEncryptedFile: encrypt stream");
					var algorithm = GetAlgorithm(bUser);
					var cs = new CryptoStream(fs, algorithm.CreateEncryptor(), CryptoStreamMode.Write);
					// GetBuffer can be longer than the data, so only Length bytes are encrypted.
					// FlushFinalBlock writes the final padded block, and closing the CryptoStream
					// also closes fs before the replace below.
					cs.Write(clearStream.GetBuffer(), 0, (int)clearStream.Length);
					cs.FlushFinalBlock();
					cs.Close();

					Log.Message("WriteEncryptedFile: replace with temp file: file:", filename ?? string.Empty, writeFilename ?? string.Empty);

					if (doReplace)
					{
						File.Replace(writeFilename, filename, null);
					}

					Log.Message("WriteEncryptedFile: success");
					rc = true;
				}
			}
			catch (Exception ex)
			{
				LastError = string.Format("ZooLicenseHelper::WriteEncryptedFile failed: {0}", ex.Message);
				Log.Message(LastError);
				// Only one level of inner exception text is added to LastError and the log.
				if(null != ex.InnerException)
				{
					var err = string.Format("ZooLicenseHelper::WriteEncryptedFile InnerException: {0}", ex.InnerException.Message);
					Log.Message(err);
					LastError += "\n";
					LastError += err;
				}
			}
			// As in WriteClearFile, LastError ends as this return message, replacing any failure
			// text above.
			LastError = string.Format("ZooLicenseHelper::WriteEncryptedFile returning {0}", rc);
			Log.Message(LastError);
			return rc;
		}

		public static bool WriteEncryptedFile(ZooLicense license, string filename, bool bUser)
		{
			LastError = null;
			Log.Message("ZooLicenseHelper::WriteEncryptedFile starting");
			if (null == license || !license.IsValid() || String.IsNullOrEmpty(filename))
			{
				LastError = string.Format("ZooLicenseHelper::WriteEncryptedFile returning false; invalid input");
				Log.Message(LastError);
				return false;
			}

			// Only license validation happens here; the write itself is shared with other object
			// types.
			return WriteObjectToEncryptedFile(license, filename, bUser);
		}

		public static ZooLicense ReadClearFile(string filename)
		{
			LastError = null;
			if (String.IsNullOrEmpty(filename) || File.Exists(filename) == false)
			{
				LastError = string.Format("ZooLicenseHelper::ReadClearFile returning null; invalid input");
				Log.Message(LastError);
				return null;
			}

			ZooLicense license = null;
			try
			{
				using (var fs = new FileStream(filename, FileMode.Open, FileAccess.Read))
				{
					var stream = new MemoryStream();
					// SetLength leaves Position at 0, so the reader below starts at the beginning
					// of the bytes read straight into the buffer.
					stream.SetLength(fs.Length);
					fs.Read(stream.GetBuffer(), 0, (int)(stream.Length));
					stream.Flush();
					fs.Close();

					var reader = XmlDictionaryReader.CreateTextReader(stream, new XmlDictionaryReaderQuotas());
					var serializer = new DataContractSerializer(typeof(ZooLicense));
					// Passing true makes ReadObject check that the root element name and namespace
					// match ZooLicense's data contract.
					var modelLicense = (ZooLicense)serializer.ReadObject(reader, true);
					reader.Close();

					// validate requires xml data be present
					if (null != modelLicense && modelLicense.IsValid())
					{
						license = modelLicense;
					}
				}
			}
			catch (Exception ex)
			{
				LastError = string.Format("ZooLicenseHelper::ReadClearFile failed: {0}", ex.Message);
				Log.Message(LastError);
			}
			return license;
		}

		public static ZooLicense ReadEncryptedFile(string filename, bool bUser)
		{
			LastError = null;
			if (String.IsNullOrEmpty(filename) || File.Exists(filename) == false)
			{
				LastError = string.Format("ZooLicenseHelper::ReadEncryptedFile returning null; invalid input");
				Log.Message(LastError);
				return null;
			}
			var algorithm = GetAlgorithm(bUser);
			if (null == algorithm)
			{
				LastError = string.Format("ZooLicenseHelper::ReadEncryptedFile returning null; null algorithm");
				Log.Message(LastError);
				return null;
			}
			// The bool overload only picks the key source; decryption and validation are shared
			// with the other overloads.
			return ReadEncryptedFile(filename, algorithm);
		}

		public static ZooLicense ReadEncryptedFile(string filename, string serialno)
		{
			LastError = null;
			if (String.IsNullOrEmpty(filename) || File.Exists(filename) == false || String.IsNullOrEmpty(serialno))
			{
				LastError = string.Format("ZooLicenseHelper::ReadEncryptedFile returning null; invalid input");
				Log.Message(LastError);
				return null;
			}
			// Uses the given string as the key source directly, so it must be the exact text
			// GetAlgorithm would derive, such as the uppercase hex volume serial or the uppercase
			// user name.
			var algorithm = GetAlgorithm(serialno);
			if (null == algorithm)
			{
				LastError = string.Format("ZooLicenseHelper::ReadEncryptedFile returning null; null algorithm");
				Log.Message(LastError);
				return null;
			}
			return ReadEncryptedFile(filename, algorithm);
		}

		internal static object ReadObjectFromEncryptedFile(Type type, string filename, SymmetricAlgorithm algorithm)
		{
			LastError = null;
			if (string.IsNullOrEmpty(filename) || File.Exists(filename) == false)
			{
				LastError = string.Format("ZooLicenseHelper::ReadObjectFromEncryptedFile returning null; invalid input");
				Log.Message(LastError);
				return null;
			}
			if (null == algorithm)
			{
				LastError = string.Format("ZooLicenseHelper::ReadObjectFromEncryptedFile returning null; null algorithm");
				Log.Message(LastError);
				return null;
			}

			object dest = null;
			try
			{
				using (var fs = new FileStream(filename, FileMode.Open, FileAccess.Read))
				{
					var fileStream = new MemoryStream();
					fileStream.SetLength(fs.Length);
					fs.Read(fileStream.GetBuffer(), 0, (int)(fileStream.Length));
					fileStream.Flush();
					fs.Close();

					var clearStream = new MemoryStream();
					// Decrypts by pushing ciphertext through a decrypting CryptoStream into
					// clearStream. With a wrong key or damaged file, FlushFinalBlock usually
					// throws on bad padding, which the catch turns into a null result.
					var cs = new CryptoStream(clearStream, algorithm.CreateDecryptor(), CryptoStreamMode.Write);
					cs.Write(fileStream.GetBuffer(), 0, (int)(fileStream.Length));
					cs.FlushFinalBlock();
					// Writing left clearStream positioned at its end, so it is rewound before the
					// XML reader starts.
					clearStream.Seek(0, SeekOrigin.Begin);
					var reader = XmlDictionaryReader.CreateTextReader(clearStream, new XmlDictionaryReaderQuotas());
					var serializer = new DataContractSerializer(type);
					dest = serializer.ReadObject(reader, true);
					reader.Close();
					cs.Close();
					return dest;
				}
			}
			catch (Exception ex)
			{
				LastError = string.Format("ZooLicenseHelper::ReadObjectFromEncryptedFile failed: {0}", ex.Message);
				Log.Message(LastError);
			}
			return dest;
		}

		public static ZooLicense ReadEncryptedFile(string filename, SymmetricAlgorithm algorithm)
		{
			LastError = null;
			// The as cast yields null if the file held some other type, and invalid licenses are
			// dropped too, so callers see only null or a valid license.
			var license = ReadObjectFromEncryptedFile(typeof(ZooLicense), filename, algorithm) as ZooLicense;
			if (null != license && license.IsValid())
			{
				return license;
			}
			return null;
		}


		#region Encryption support
		/// <summary>
		/// Uses the same machine-serial derivation as GetAlgorithm but with Rijndael, and returns
		/// null for empty input or any exception, including a failing serial lookup.
		/// </summary>
		private static byte[] EncryptBytes(byte[] clearBytes)
		{
			if (null == clearBytes || clearBytes.Length == 0)
			{
				return null;
			}

			byte[] rc = null;

			try
			{
				var serial = SystemSerialNumber();
				var salt = Encoding.Unicode.GetBytes(serial.Length.ToString(CultureInfo.InvariantCulture));
				var rfc = new PasswordDeriveBytes(serial, salt);
				var alg = Rijndael.Create();
				alg.Key = rfc.GetBytes(32);
				alg.IV = rfc.GetBytes(16);
				var ms = new MemoryStream();
				var cs = new CryptoStream(ms, alg.CreateEncryptor(), CryptoStreamMode.Write);
				cs.Write(clearBytes, 0, clearBytes.Length);
				cs.FlushFinalBlock();
				cs.Close();
				rc = ms.ToArray();
			}
			catch { }

			return rc;
		}

		/// <summary>
		/// Reverses EncryptBytes only on a machine that yields the same SystemSerialNumber; a wrong
		/// key or damaged data gives null instead of an exception.
		/// </summary>
		private static byte[] DecryptBytes(byte[] cypherBytes)
		{
			if (null == cypherBytes || cypherBytes.Length == 0)
			{
				return null;
			}

			byte[] rc = null;

			try
			{
				var serial = SystemSerialNumber();
				var salt = System.Text.Encoding.Unicode.GetBytes(serial.Length.ToString(CultureInfo.InvariantCulture));
				var rfc = new PasswordDeriveBytes(serial, salt);
				var alg = Rijndael.Create();
				alg.Key = rfc.GetBytes(32);
				alg.IV = rfc.GetBytes(16);
				var ms = new MemoryStream();
				var cs = new CryptoStream(ms, alg.CreateDecryptor(), CryptoStreamMode.Write);
				cs.Write(cypherBytes, 0, cypherBytes.Length);
				cs.FlushFinalBlock();
				cs.Close();
				rc = ms.ToArray();
			}
			catch { }

			return rc;
		}


		private static bool RunningOnOSX
		{
			get
			{
				var platform = System.Environment.OSVersion.Platform;
				// Unix is counted too, so Linux also takes the Rhino serial path.
				return (PlatformID.MacOSX == platform || PlatformID.Unix == platform);
			}
		}

		private static string SystemSerialNumber()
		{
			if(RunningOnOSX)
			{
				// on OSX, Win32 functions used here are not available for GetVolumeInformation
				// we can get the computer serial number from rhino
				return Rhino.Runtime.HostUtils.ComputerSerialNumber;
			}
			uint serialNum;
			uint unused1;
			uint unused2;
			
			// Reads the volume serial of the drive holding the system folder, for example "C:\".
			GetVolumeInformation(Path.GetPathRoot(Environment.SystemDirectory), null, 0, out serialNum, out unused1, out unused2, null, 0);
			// Formats as uppercase hex without padding, so 0x00A1B2C3 gives "A1B2C3"; key
			// derivation depends on this exact text.
			return serialNum.ToString("X").ToUpper();
		}

		private static string UserSerialNumber()
		{
			// Uppercasing makes the user key ignore the letter case of the name.
			return Environment.UserName.ToUpper();
		}

		internal static SymmetricAlgorithm GetAlgorithm(bool bUser)
		{
			// The bUser flag must match between write and read, since the two sources yield
			// different keys.
			return GetAlgorithm(bUser ? UserSerialNumber() : SystemSerialNumber());
		}
		private static SymmetricAlgorithm GetAlgorithm(string serialNumber)
		{
			if (String.IsNullOrEmpty(serialNumber))
				return null;

			// The salt is the UTF-16 bytes of the serial's decimal length, so "A1B2C3" (length 6)
			// gets the bytes of "6".
			var salt = Encoding.Unicode.GetBytes(serialNumber.Length.ToString(CultureInfo.InvariantCulture));
			var rfc = new PasswordDeriveBytes(serialNumber, salt);
			SymmetricAlgorithm algorithm = Aes.Create();
			if (null != algorithm)
			{
				// Key and IV come in order from one PasswordDeriveBytes stream, 32 bytes then 16;
				// swapping the calls or changing the counts would make existing files unreadable.
				algorithm.Key = rfc.GetBytes(32);
				algorithm.IV = rfc.GetBytes(16);
				return algorithm;
			}
			return null;
		}
		#endregion // Encryption support

	}
}
