/*
 * Holds username, password and proxy as byte arrays under lowercase JSON keys; Newtonsoft.Json
 * writes byte arrays as Base64 strings.
 */
using Eto.Forms;
using Newtonsoft.Json;
using System.Net.Http;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Web;

namespace TelteRa.Network
{
  public class ProxyFile
  {
    [JsonProperty("username")]
    public byte[] Username { get; set; }
    [JsonProperty("password")]
    public byte[] Password { get; set; }
    [JsonProperty("proxy")]
    public byte[] Proxy { get; set; }
  }
}
