// Stand-in for the host SDK's hash of a name: here the SHA-1 of the full path's UTF-8 bytes.
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Rhino.FileIO
{
  public class NameHash
  {
    public byte[] Sha1Hash { get; private set; }

    public static NameHash CreateFilePathHash(string path)
    {
      using (var sha1 = SHA1.Create())
        return new NameHash { Sha1Hash = sha1.ComputeHash(Encoding.UTF8.GetBytes(Path.GetFullPath(path))) };
    }
  }
}
