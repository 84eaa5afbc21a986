// Stand-in for the host SDK's hash of a file: the SHA-1 of its bytes and the hash of its name.
using System.IO;
using System.Security.Cryptography;

namespace Rhino.FileIO
{
  public class ContentHash
  {
    public byte[] Sha1ContentHash { get; private set; }

    public byte[] Sha1NameHash { get; private set; }

    public static ContentHash CreateFromFile(string path)
    {
      if (!File.Exists(path))
        return null;
      using (var sha1 = SHA1.Create())
        return new ContentHash { Sha1ContentHash = sha1.ComputeHash(File.ReadAllBytes(path)), Sha1NameHash = NameHash.CreateFilePathHash(path).Sha1Hash };
    }
  }
}
