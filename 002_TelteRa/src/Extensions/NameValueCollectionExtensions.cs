using System.Collections.Specialized;
using TelteRa.RhinoAccounts;

namespace TelteRa.Extensions
{
  public static class NameValueCollectionExtensions
  {
    /// <summary>
    /// Percent-escaped key=value pairs joined by '&amp;', as the sign-in request writes them.
    /// </summary>
    public static string ToQueryString(this NameValueCollection nvc)
    {
      return InternalRhinoAccountsManager._ToQueryString(nvc);
    }
  }
}
