using System.Security.Cryptography;
using TelteRa.CloudZoo;

namespace TelteRa
{
  /// <summary>
  /// The licence service's addresses and the public keys the client checks and encrypts with. Only
  /// public halves are here; no private key of either pair is kept anywhere, so no lease this
  /// client accepts can be made and the escrow copy of the store can't be read back.
  /// </summary>
  internal static class Secrets
  {
    const string LeaseKeyModulus = "nklXwkhQOvv01t5Z44v1CW9U9YDkEhLTEulqUWu371xr7e8l6BgnDdFsz8LeYYhHV9qg4VQcKOUo1EJSxbYU8L8/+tTqn4MhjrZ9NXQXwam+z4jqYR70MFxW8NnQqy24COk/iNBZQGuEpJuRreYZ+mo0a7pS62Eko2Dqn7veE/ELLE6lqSTTItNAHndIvEeAt1rtNDryWtGmwabcE2THlvmaSbrBxdHc39QHTW3/0FDMC0YmFNWPq6phUq20KEEb55ZVvUCZQxpDfe8nJlyTGp6/Zy9EK/YKXau+nY1wk9JRTCmaZfWegyV7IbPexQyIKfyumluEexA66S+7tDIWQw==";
    const string IPCDatabaseKeyModulus = "1sRnI5+J4D76II3w9a2sI8TpYHB00SOpATI/ceAz8PelngLHZfJ4ybKiqzu0qd2FtVGTtegsSCwo3cEkwVdIhZfpBtfNfQeLIH2KHS9AIOz5cMuom9Wn8w1PyZa4tJICmWRu8Caejef2rIel/qvIU0vLhgJZcdUppddTuthndshAWl53rhboCjDqbaGWJe1F8sWfD3eYPpU1IdMMOuJPGCowb9/oaV1q2RLoXt362Zo2eSOnwtNCKFE9xDmJVhuFNDRfg3T33ayFh4AaizHbv30SHabavLLqOLC24YJJ0pTlax0vB3lBVk0YxieoXigOOMpNBcWvtdfsAjFE+4LhLQ==";

    static string _Host(bool useLocalhost) => useLocalhost ? "localhost:8080" : "cloudzoo.licensing.example";

    /// <summary>
    /// The lease service: POST asks for a lease, DELETE releases one.
    /// </summary>
    public static string GetCloudZooLeaseEndpoint(bool useLocalhost, CloudZooVersion version)
    {
      return (useLocalhost ? "http://" : "https://") + _Host(useLocalhost) + "/v" + (int)version + "/lease";
    }

    /// <summary>
    /// The socket the service pushes lease voids through.
    /// </summary>
    public static string GetCloudZooWebSocketEndpoint(bool useLocalhost, CloudZooVersion version)
    {
      return (useLocalhost ? "ws://" : "wss://") + _Host(useLocalhost) + "/v" + (int)version + "/websocket";
    }

    /// <summary>
    /// Checks the signature of every lease.
    /// </summary>
    public static RSACryptoServiceProvider ClientLeasePublicKey { get; } = _PublicKey(LeaseKeyModulus);

    /// <summary>
    /// Wraps the key of the store's escrow copy.
    /// </summary>
    public static RSACryptoServiceProvider IPCDatabasePublicKey { get; } = _PublicKey(IPCDatabaseKeyModulus);

    static RSACryptoServiceProvider _PublicKey(string modulus)
    {
      var rsa = new RSACryptoServiceProvider();
      rsa.ImportParameters(new RSAParameters { Modulus = System.Convert.FromBase64String(modulus), Exponent = new byte[] { 1, 0, 1 } });
      return rsa;
    }
  }
}
