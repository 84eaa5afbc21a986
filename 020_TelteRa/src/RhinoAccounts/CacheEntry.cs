using System;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

namespace TelteRa.RhinoAccounts
{
  /// <summary>
  /// One cached sign-in: the tokens a plug-in assembly got for a client id. The assembly is kept
  /// by its full name so the entry can be written to and read from the cache file.
  /// </summary>
  internal class CacheEntry
  {
    public string ClientId { get; set; }
    public OAuth2Token OAuth2Token { get; set; }
    public OpenIDConnectToken OpenIDConnectToken { get; set; }
    public string AssemblyFullName { get; set; }

    /// <summary>
    /// The loaded assembly the entry belongs to; null when no loaded assembly has that name.
    /// </summary>
    public Assembly GetAssembly()
    {
      return AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(x => x.FullName == AssemblyFullName);
    }

    public void SetAssembly(Assembly assembly)
    {
      AssemblyFullName = assembly?.FullName;
    }
  }
}
