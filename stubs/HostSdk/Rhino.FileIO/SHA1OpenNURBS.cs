// Stand-in for the host SDK's SHA-1 hasher: SHA-1 is a standard, computed here by .NET.
using System.Security.Cryptography;

namespace Rhino.FileIO
{
  public class SHA1OpenNURBS : HashAlgorithm
  {
    readonly SHA1 m_sha1 = SHA1.Create();

    public override void Initialize() => m_sha1.Initialize();

    protected override void HashCore(byte[] array, int ibStart, int cbSize) => m_sha1.TransformBlock(array, ibStart, cbSize, null, 0);

    protected override byte[] HashFinal()
    {
      m_sha1.TransformFinalBlock(new byte[0], 0, 0);
      return m_sha1.Hash;
    }
  }
}
