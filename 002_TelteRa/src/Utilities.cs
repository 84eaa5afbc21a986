using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Jose;
using Newtonsoft.Json;
using Rhino.Runtime;
using TelteRa.CloudZoo;

namespace TelteRa
{
  public static class Utilities
  {
    /// <summary>
    /// Decodes a JWT's claims without checking its signature: for tokens the account service hands
    /// to this client directly.
    /// </summary>
    public static IDictionary<object, object> ValidateJWT(string rawToken)
    {
      return ValidateJWT(rawToken, null, false, null, null, null);
    }

    /// <summary>
    /// Decodes a JWT's claims. With verify, the signature must check out against key, the token
    /// must not have expired, and aud, deviceId and iss must match where they are given. Any failed
    /// check throws JoseException; a token that is no JWT throws FormatException.
    /// </summary>
    public static IDictionary<object, object> ValidateJWT(string rawToken, object key, bool verify, string audience, string deviceId, string issuer)
    {
      if (rawToken == null || rawToken.Split('.').Length != 3)
        throw new FormatException("The token is not a JSON Web Token.");

      string payload;
      try
      {
        payload = verify ? JWT.Decode(rawToken, key) : JWT.Payload(rawToken);
      }
      catch (Exception e) when (e is ArgumentException || e is CryptographicException || e is InvalidOperationException)
      {
        throw new JoseException(e.Message, e);
      }

      Dictionary<string, object> claims;
      try
      {
        claims = JsonConvert.DeserializeObject<Dictionary<string, object>>(payload);
      }
      catch (JsonException e)
      {
        throw new FormatException(e.Message, e);
      }
      if (claims == null)
        throw new FormatException("The token holds no claims.");

      if (verify)
      {
        if (!claims.TryGetValue("exp", out var exp) || !(exp is long) || DateTimeFromUnixTime((long)exp) < DateTime.UtcNow)
          throw new JoseException("The token has expired.");
        if (audience != null && !_ClaimHas(claims, "aud", audience))
          throw new JoseException("The token is meant for another audience.");
        if (deviceId != null && !_ClaimHas(claims, "deviceId", deviceId))
          throw new JoseException("The token belongs to another device.");
        if (issuer != null && !_ClaimHas(claims, "iss", issuer))
          throw new JoseException("The token comes from another issuer.");
      }

      return claims.ToDictionary(x => (object)x.Key, x => x.Value);
    }

    /// <summary>
    /// A claim matches when it is the value or, as a list, holds it.
    /// </summary>
    static bool _ClaimHas(Dictionary<string, object> claims, string name, string value)
    {
      if (!claims.TryGetValue(name, out var claim) || claim == null)
        return false;
      if (claim is Newtonsoft.Json.Linq.JArray list)
        return list.Any(x => string.Equals(x.ToString(), value, StringComparison.OrdinalIgnoreCase));
      return string.Equals(claim.ToString(), value, StringComparison.OrdinalIgnoreCase);
    }

    public static DateTime DateTimeFromUnixTime(this long unixTime)
    {
      return DateTimeOffset.FromUnixTimeSeconds(unixTime).UtcDateTime;
    }

    public static long UnixTimeFromDateTime(DateTime dateTime)
    {
      return new DateTimeOffset(dateTime.ToUniversalTime()).ToUnixTimeSeconds();
    }

    /// <summary>
    /// The same data always gives the same Guid (its MD5 digest).
    /// </summary>
    public static Guid GenerateGuidFromData(byte[] data)
    {
      using (var md5 = MD5.Create())
        return new Guid(md5.ComputeHash(data));
    }

    public static byte[] EncryptDataAsymmetrically(byte[] data, RSACryptoServiceProvider publicKey)
    {
      return publicKey.Encrypt(data, true);
    }

    public static byte[] EncryptDataSymmetrically(byte[] data, Aes aes)
    {
      using (var encryptor = aes.CreateEncryptor())
        return encryptor.TransformFinalBlock(data, 0, data.Length);
    }

    /// <summary>
    /// Runs action, waits interval, and again, until the token is cancelled.
    /// </summary>
    public static async Task TimerAsync(CancellationToken cancelToken, TimeSpan interval, Func<Task> action)
    {
      try
      {
        while (!cancelToken.IsCancellationRequested)
        {
          await action().ConfigureAwait(false);
          await Task.Delay(interval, cancelToken).ConfigureAwait(false);
        }
      }
      catch (OperationCanceledException)
      {
      }
    }

    /// <summary>
    /// Tag of the user interface language, such as "en-US".
    /// </summary>
    static string _GetLanguageId()
    {
      var cultureInfo = Thread.CurrentThread.CurrentUICulture;
      string country = cultureInfo.IsNeutralCulture || cultureInfo.LCID == CultureInfo.InvariantCulture.LCID ? null : new RegionInfo(cultureInfo.LCID).TwoLetterISORegionName.ToUpper();
      return cultureInfo.TwoLetterISOLanguageName.ToLower() + (country == null ? "" : "-" + country);
    }

    public static StringWithQualityHeaderValue AcceptLanguageHeader()
    {
      return new StringWithQualityHeaderValue(_GetLanguageId());
    }

    /// <summary>
    /// This machine as the licence service sees it; Id is the device a lease is bound to.
    /// </summary>
    public static Device GetCurrentDevice()
    {
      var process = Process.GetCurrentProcess();
      var executable = Environment.GetCommandLineArgs().FirstOrDefault() ?? process.ProcessName;
      return new Device
      {
        Id = HostUtils.DeviceId,
        UserDeviceId = Analytics.UserId,
        Name = HostUtils.DeviceName,
        LanguageId = _GetLanguageId(),
        Platform = Environment.OSVersion.Platform,
        OSInstallationType = HostUtils.OperatingSystemInstallationType,
        OSName = Environment.OSVersion.Platform.ToString(),
        OSVersion = Environment.OSVersion.Version.ToString(),
        TopLevelExecutable = Path.GetFileName(executable),
        TopLevelExecutableVersion = System.Reflection.Assembly.GetEntryAssembly()?.GetName().Version,
        ProcessorCount = (int)GetProcessorCount(false),
      };
    }

    /// <summary>
    /// Logical processors, or with physicalCores the cores (on Linux, the distinct core ids of
    /// /proc/cpuinfo; elsewhere the logical count).
    /// </summary>
    public static uint GetProcessorCount(bool physicalCores)
    {
      if (physicalCores && File.Exists("/proc/cpuinfo"))
      {
        var cores = new HashSet<string>();
        string physicalId = "";
        foreach (var line in File.ReadAllLines("/proc/cpuinfo"))
        {
          var parts = line.Split(':');
          if (parts.Length != 2)
            continue;
          if (parts[0].Trim() == "physical id")
            physicalId = parts[1].Trim();
          else if (parts[0].Trim() == "core id")
            cores.Add(physicalId + "/" + parts[1].Trim());
        }
        if (cores.Count > 0)
          return (uint)cores.Count;
      }
      return (uint)Environment.ProcessorCount;
    }

    /// <summary>
    /// Opens a web address or file with whatever the system opens it with, off the caller's
    /// thread; a system that has nothing to open it with only reports that.
    /// </summary>
    public static void OpenResourceWithSystem(string resource)
    {
      Task.Run(() =>
      {
        try
        {
          Process.Start(resource);
        }
        catch (Exception e)
        {
          HostUtils.DebugString($"Could not open {resource}: {e.Message}");
        }
      });
    }
  }
}
