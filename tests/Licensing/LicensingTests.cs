using System;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace Tests.Licensing
{
  /// <summary>
  /// Parts 002, 020, 027 and 029: the licence client the host loads, through the host's licence calls a user's script
  /// makes (scripts in Licensing/scripts). The host passes its own caller object, which the client's caller check
  /// refuses; signing in and out are not guarded by it.
  /// </summary>
  public class LicensingTests
  {
    static readonly string StoreFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
      "TelteRa", "Rhinoceros", "6.0", "License Manager", "Licenses", "cloudzoo.json");

    [Fact]
    public void HostLicenceRequestsStopAtTheCallerCheck()
    {
      var output = HostSession.Run("LicenseRequest");
      Assert.Contains("status: None", output);
      Assert.Contains("refresh: False", output);
    }

    [Fact]
    public void SignOutWritesTheStoreStampedAndEncrypted()
    {
      var output = HostSession.Run("LicenseLogout");
      Assert.Contains("logout: True", output);
      var bytes = File.ReadAllBytes(StoreFile);
      Assert.Equal(2097152, bytes.Length);
      Assert.NotEqual(Guid.Empty, new Guid(bytes.Take(16).ToArray()));
      var record = Encoding.UTF8.GetString(bytes.Skip(16).TakeWhile(b => b != 0).ToArray());
      var fields = Newtonsoft.Json.Linq.JObject.Parse(record);
      // The RSA-2048 wrapped AES key of the escrow copy, and a copy only this user can unprotect.
      Assert.Equal(256, Convert.FromBase64String((string)fields["AesKey"]).Length);
      Assert.NotEmpty(Convert.FromBase64String((string)fields["ProtectedData"]));
      Assert.DoesNotContain("Oauth2Token", record);
    }

    [Fact]
    public void SignInEndsNotSignedInWhenNoBrowserAnswers()
    {
      var output = HostSession.Run("LicenseLogin", "LicenseLogout");
      Assert.Contains("login: False", output);
      Assert.Contains("logout: True", output);
    }
  }
}
