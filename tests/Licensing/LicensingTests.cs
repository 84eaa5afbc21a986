using System;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using Xunit;

namespace Tests.Licensing
{
  /// <summary>
  /// Parts 002, 020, 027 and 029: the licence client the host loads, through the host's licence calls a user's script
  /// makes (scripts in Licensing/scripts). The host passes its own caller object, which the client's caller check
  /// refuses; signing in and out are not guarded by it. What lies behind the check is reached by scripts that start
  /// where a guarded entry goes on once the check has passed (the check is never passed: each script builds what the
  /// entry builds next, for the host's own product, whose verifier refuses every key, and calls on from there).
  /// </summary>
  public class LicensingTests : IClassFixture<LicensingTests.StoreKept>
  {
    static readonly string StoreFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
      "TelteRa", "Rhinoceros", "6.0", "License Manager", "Licenses", "cloudzoo.json");

    /// <summary>The user's cloud lease store as this class's tests found it, put back after the last: a licence call
    /// starts the client in the shared host, which makes the store if there is none, keeps it mapped and writes it.</summary>
    public sealed class StoreKept : IDisposable
    {
      readonly byte[] before = File.Exists(StoreFile) ? File.ReadAllBytes(StoreFile) : null;
      public void Dispose() => Restore(before);
    }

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

    /// <summary>Where GetLicense goes on with no licence on file: the wizard, its licence key step (a key typed empty,
    /// malformed, well-formed: the product's verifier refuses each) and its LAN server step.</summary>
    [Fact]
    public void WizardRefusesEveryKeyTyped()
    {
      var output = HostSession.Run("LicenseGet", "Look", "Press \"Enter your license key\"", "Press Continue", "Type \"License Key:\" abc",
        "Press Continue", "Type \"License Key:\" RH70-ABCD-EFGH-JKLM-NPQR-STUV", "Press Continue", "Look");
      Assert.Contains("Host Needs a License", output);
      Assert.Equal(3, output.Split(new[] { "License is not valid." }, StringSplitOptions.None).Length - 1);
      Assert.Contains("Enter your license key\nLicense Key:\nText: RH70-ABCD-EFGH-JKLM-NPQR-STUV", output);
      Assert.Contains("licence: False", output);
    }

    [Fact]
    public void WizardLanServerStepChecksTheServer()
    {
      var output = HostSession.Run("LicenseGet", "Press \"Use the Zoo\"", "Look", "Press Continue", "Look", "Press Continue",
        "Type #1 no-such-zoo.invalid", "Press Continue");
      // Each way of finding the server listed once; automatic detection finds none here and turns to the typed one.
      Assert.Contains("(o) Detect Zoo server automatically\n( ) Use the Zoo server with the following hostname or IP address:", output);
      Assert.Contains("Unable to detect Zoo server automatically.", output);
      Assert.Contains("( ) Detect Zoo server automatically\n(o) Use the Zoo server with the following hostname or IP address:", output);
      Assert.Contains("Please enter the host name or IP address of your Zoo server.", output);
      Assert.Contains("Unable to find the Zoo server \"no-such-zoo.invalid\".", output);
    }

    /// <summary>Where GetLicense goes on with a standalone licence of the host's product that still needs validating,
    /// where the host allows no internet: manual validation (no code typed, then a code the verifier refuses).</summary>
    [Fact]
    public void ManualValidationRefusesTheCode()
    {
      KeepingTheRegistry(() =>
      {
        using (var policy = Registry.LocalMachine.CreateSubKey(PolicyKey))
          policy.SetValue("DisableInternetAccess", 1);
        var output = HostSession.Run("LicenseValidate", "Look", "Press Continue", "Press Continue", "Type \"\" 123456", "Press Continue", "Look");
        Assert.Contains("Get Validation Code Manually", output);
        Assert.Contains("License Key:\nRH70-ABCD-EFGH-JKLM-NPQR-STUV", output);
        Assert.Contains("Please enter your validation code.", output);
        Assert.Contains("Validation Failed\n\"RH70-ABCD-EFGH-JKLM-NPQR-STUV\" is no key of this product.", output);
      });
    }

    /// <summary>The same with the internet allowed: online validation, its server unreachable.</summary>
    [Fact]
    public void OnlineValidationWithoutTheServer()
    {
      var output = WithoutTheServers("LicenseValidate", "Look");
      Assert.Contains("Rhino Cannot Connect\nRhino is unable to connect to:", output);
    }

    /// <summary>Where GetLicense goes on for a product that finds its licence by discovery: the Welcome page shows Continue
    /// once agreed (also where the page's code sets the box, opened again), then discovery finds no server.</summary>
    [Fact]
    public void DiscoveryGoesOnFromTheWelcomePageOnceAgreed()
    {
      var output = WithoutTheServers("LicenseDiscover", "Look", "Press \"2. The Fabrikam Privacy Policy\"", "Look", "Press Agree",
        "Press \"I have read and agree to:\"", "Look", "Press Options", "Press \"Enter Email\"",
        "Look", "Type you@example.com user@example.com", "Press Continue", "Look");
      // The policy's link shows its page (the blank page embedded; no server answers), whose Agree goes back.
      Assert.Contains("]\n[Agree]\n", output);
      Assert.Contains("[ ] I have read and agree to: \n1. Rhino End User License Agreement\n2. The Fabrikam Privacy Policy\nLicensing", output);
      Assert.Equal(2, output.Split(new[] { "[x] I have read and agree to: \n1. Rhino End User License Agreement\n2. The Fabrikam Privacy Policy\nOptions\n[Continue]" }, StringSplitOptions.None).Length - 1);
      Assert.Contains("Rhino Cannot Connect\nRhino is unable to connect to:", output);
    }

    /// <summary>Runs the lines in a host of its own whose every web request goes to a proxy on this machine that refuses it.</summary>
    static string WithoutTheServers(params string[] lines)
    {
      Environment.SetEnvironmentVariable("http_proxy", "http://localhost:9");
      try
      {
        return KeepingTheStore(() => KeepingTheRegistry(() => HostSession.RunInOwnProcess(lines)));
      }
      finally
      {
        Environment.SetEnvironmentVariable("http_proxy", null);
      }
    }

    const string PolicyKey = @"Software\TelteRa", ValidationKey = @"Software\TelteRa\Rhinoceros\7.0\LicenseValidation";

    /// <summary>Runs the test with no manual validation under way; after it, takes away the policy value and the validation
    /// mark, and the keys of the host's policy and of the client's validation settings that were not there before.</summary>
    static T KeepingTheRegistry<T>(Func<T> test)
    {
      string policyAdded = FirstMissing(Registry.LocalMachine, PolicyKey), settingsAdded = FirstMissing(Registry.CurrentUser, ValidationKey);
      ClearManualValidation();
      try
      {
        return test();
      }
      finally
      {
        using (var policy = Registry.LocalMachine.OpenSubKey(PolicyKey, true))
          policy?.DeleteValue("DisableInternetAccess", false);
        ClearManualValidation();
        if (policyAdded != null)
          Registry.LocalMachine.DeleteSubKeyTree(policyAdded, false);
        if (settingsAdded != null)
          Registry.CurrentUser.DeleteSubKeyTree(settingsAdded, false);
      }
    }

    static void KeepingTheRegistry(Action test) => KeepingTheRegistry(() => { test(); return 0; });

    /// <summary>The shortest part of the key's path that does not exist (null when the whole key does).</summary>
    static string FirstMissing(RegistryKey root, string path)
    {
      var names = path.Split('\\');
      for (var count = 1; count <= names.Length; count++)
        using (var key = root.OpenSubKey(string.Join("\\", names, 0, count)))
          if (key == null)
            return string.Join("\\", names, 0, count);
      return null;
    }

    static void ClearManualValidation()
    {
      using (var settings = Registry.CurrentUser.OpenSubKey(ValidationKey, true))
        settings?.DeleteValue("ManualValidationInProgress", false);
    }

    /// <summary>Runs the test in a host of its own, then puts the user's cloud lease store back as it was.</summary>
    static string KeepingTheStore(Func<string> test)
    {
      var before = File.Exists(StoreFile) ? File.ReadAllBytes(StoreFile) : null;
      try
      {
        return test();
      }
      finally
      {
        Restore(before);
      }
    }

    /// <summary>The store back to the content it had, or removed if there was none.</summary>
    static void Restore(byte[] before)
    {
      if (before == null)
        File.Delete(StoreFile);
      else // Written over in place, not truncated: the licence client in this process may keep the file mapped.
        using (var file = File.OpenWrite(StoreFile))
          file.Write(before, 0, before.Length);
    }

    /// <summary>Licence files as the client writes and reads them: clear, for this user, for this computer (each read
    /// back with its own key; the user's with the computer's gives none).</summary>
    [Fact]
    public void LicenceFilesReadBackWithTheirOwnKey()
    {
      var output = HostSession.Run("LicenseFiles");
      Assert.Contains("clear: True 4-1234-5678", output);
      Assert.Contains("user: True RH70-ABCD-EFGH-JKLM-NPQR-STUV", output);
      Assert.Contains("computer: True True", output);
      Assert.Contains("computer file: " + Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "TelteRa"), output);
      Assert.Contains("user file, computer key: None", output);
      Assert.Contains("user file is clear: False", output);
      Assert.Contains("deleted: True True True", output);
    }

    /// <summary>The cloud lease store holds a lease whose signature is no licence service's; the licence client, started
    /// in a host of its own, drops it on its lease manager's first lease watch.</summary>
    [Fact]
    public void LeaseWatchDropsALeaseWithABadSignature()
    {
      var output = KeepingTheStore(() => HostSession.RunInOwnProcess("LeaseWatch"));
      Assert.Contains("leases in the store: 1 (valid: False)\nleases in the store: 0", output);
    }

    /// <summary>Where GetLicense goes on with a viewer licence of the host's product that expires within 14 days: the
    /// expiring-licence notice, whose link leads to the choice of licence.</summary>
    [Fact]
    public void ExpiringNoticeShowsTheDaysLeft()
    {
      var output = HostSession.Run("LicenseExpiring", "Look", "Press \"Change your license key\"", "Look");
      Assert.Contains("License Expires in 10 Days\nYour Host Viewer license expires on ", output);
      Assert.Contains("Host Needs a License", output);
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
