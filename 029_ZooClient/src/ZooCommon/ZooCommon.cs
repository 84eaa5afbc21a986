/*
 * Supports license handling with three separate helpers. Extension methods translate Rhino plug-in
 * license data and capability flags into the Zoo license model, a clock prefers network time, and
 * a small class narrows a locale ID to a supported culture. CopyPluginLicenseData calls
 * ConvertToZooLicenseCapabilities and, to set a new online-validation deadline,
 * Time.NtpDateTimeNow. Time keeps one static flag shared by all callers: after the first NTP
 * failure or timeout it stops querying and returns the local UTC clock for the rest of the
 * process.
 */
using Newtonsoft.Json;
using Rhino.Runtime;
using System;
using Rhino;

namespace ZooCommon
{
    /// <summary>
    /// This class holds any extensions methods found in ZooPlugin
    /// </summary>
    static class ExtensionMethods
    {
        internal static LicenseCapabilities ConvertToZooLicenseCapabilities(Rhino.PlugIns.LicenseCapabilities filter)
        {
            // Each Rhino flag is tested and mapped to its same-named Zoo flag one at a time, so
            // the result does not rely on the two enums sharing numeric values; for example
            // CanBePurchased plus SupportsStandalone yields exactly those two Zoo flags.
            var cap = (LicenseCapabilities)0;
            if ((filter & Rhino.PlugIns.LicenseCapabilities.CanBePurchased) == Rhino.PlugIns.LicenseCapabilities.CanBePurchased)
                cap |= LicenseCapabilities.CanBePurchased;
            if ((filter & Rhino.PlugIns.LicenseCapabilities.CanBeSpecified) == Rhino.PlugIns.LicenseCapabilities.CanBeSpecified)
                cap |= LicenseCapabilities.CanBeSpecified;
            if ((filter & Rhino.PlugIns.LicenseCapabilities.CanBeEvaluated) == Rhino.PlugIns.LicenseCapabilities.CanBeEvaluated)
                cap |= LicenseCapabilities.CanBeEvaluated;
            if ((filter & Rhino.PlugIns.LicenseCapabilities.EvaluationIsExpired) == Rhino.PlugIns.LicenseCapabilities.EvaluationIsExpired)
                cap |= LicenseCapabilities.EvaluationIsExpired;
            if ((filter & Rhino.PlugIns.LicenseCapabilities.SupportsStandalone) == Rhino.PlugIns.LicenseCapabilities.SupportsStandalone)
                cap |= LicenseCapabilities.SupportsStandalone;
            if ((filter & Rhino.PlugIns.LicenseCapabilities.SupportsZooPerUser) == Rhino.PlugIns.LicenseCapabilities.SupportsZooPerUser)
                cap |= LicenseCapabilities.SupportsZooPerUser;
            if ((filter & Rhino.PlugIns.LicenseCapabilities.SupportsZooPerCore) == Rhino.PlugIns.LicenseCapabilities.SupportsZooPerCore)
                cap |= LicenseCapabilities.SupportsZooPerCore;
            // This range check runs after the mapping and tests the raw input, so any value of 511
            // or more throws even when every known flag was copied.
            if ((int)filter >= 511)
                throw new ArgumentException("Unexpected license capability");
            return cap;
        }
        
        public static void CopyPluginLicenseData(this ZooLicense license, Rhino.PlugIns.LicenseData licenseData, ZooClientParameters parameters)
        {
            if (licenseData != null)
            {
                // Nothing is copied when the data is null or fails IsValid(true), and the license
                // is left unchanged.
                if (licenseData.IsValid(true))
                {
                    license.Header.ProductTitle = parameters.ProductTitle;
                    license.Data.LicenseTitle = licenseData.LicenseTitle;
                    license.Data.ProductIcon = licenseData.ProductIcon;
                    license.Data.RequiresOnlineValidation = licenseData.RequiresOnlineValidation;
                    license.Data.Capabilities = ConvertToZooLicenseCapabilities(parameters.Capabilities);
                    license.Data.DateToExpire = licenseData.DateToExpire;
                    license.Data.ProductLicense = licenseData.ProductLicense;
                    // The deadline is set only while it still holds DateTime.MinValue, so an
                    // existing deadline is kept. A new one is network time plus six days: a first
                    // copy at noon on day 1 requires online validation before noon on day 7.
                    if (license.Data.OnlineValidationRequiredBefore == DateTime.MinValue)
                        license.Data.OnlineValidationRequiredBefore = Time.NtpDateTimeNow().AddDays(6);
                }
            }
        }
    }

  internal static class Time
  {
    /// <summary>
    /// Shared by every caller; once cleared it is never set back, so all later calls skip the
    /// network.
    /// </summary>
    static bool NtpServersResponding = true;

    static T RunFuncWithTimeout<T>(Func<T> func, TimeSpan timeout)
    {
      var Delay = System.Threading.Tasks.Task.Delay(timeout);
      // The function runs on the thread pool and races the delay; on a timeout the task keeps
      // running and its result is discarded.
      var task = System.Threading.Tasks.Task.Run(func);
      try
      {
        // Returns the index of 'task' or 'Delay' (0 or 1),
        // but we ignore it, because we check the state of 'task' below.
        System.Threading.Tasks.Task.WaitAny(Delay, task);

        // If 'task' completed (RanToCompletion, Faulted or Canceled)
        if (task.IsCompleted)
          return task.Result;
        else
          throw new TimeoutException();
      }
      catch (TimeoutException te)
      {
        // A timeout is rethrown here so it does not reach the catch below, which unwraps task
        // faults.
        throw te;
      }
      catch(Exception e)
      {
        // unwrap the AggregateException in case of .Wait() and .WaitXXX()-like calls.
        throw e.InnerException;
      }
    }

    static DateTime GetNowUsingNtp()
    {
      try
      {
        // The same 48-byte buffer serves as the request sent and the reply received.
        var ntpData = new byte[48];
        ntpData[0] = 0x1B;
        // Uses the first address DNS returns for the pool host on UDP port 123, and the 3-second
        // socket timeouts bound each send and receive.
        var ipEndPoint = new System.Net.IPEndPoint(System.Net.Dns.GetHostEntry("pool.ntp.org").AddressList[0], 123);

        using (var socket = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Dgram, System.Net.Sockets.ProtocolType.Udp))
        {
          socket.ReceiveTimeout = 3000;
          socket.SendTimeout = 3000;

          socket.Connect(ipEndPoint);
          socket.Send(ntpData);
          socket.Receive(ntpData);
          socket.Close();
        }

        // Bytes 40–43 hold whole seconds and bytes 44–47 a binary fraction, each read big-endian
        // by the shifts.
        ulong intPart = (ulong)ntpData[40] << 24 | (ulong)ntpData[41] << 16 | (ulong)ntpData[42] << 8 | ntpData[43];
        ulong fractPart = (ulong)ntpData[44] << 24 | (ulong)ntpData[45] << 16 | (ulong)ntpData[46] << 8 | ntpData[47];

        // Milliseconds are the seconds times 1000 plus the fraction times 1000 divided by 2^32; a
        // fraction of 0x80000000 adds 500 ms.
        ulong milliseconds = (intPart * 1000ul) + ((fractPart * 1000ul) / 0x100000000ul);

        var dt = new DateTime(1900, 1, 1);
        dt = dt.AddMilliseconds((long)milliseconds);
        return dt;
      }
      catch
      {
        // Any failure, including DNS errors or socket timeouts, clears the flag and falls back to
        // the local UTC clock.
        NtpServersResponding = false;
        return DateTime.UtcNow;
      }
    }

    internal static DateTime NtpDateTimeNow()
    {
      try
      {
        // dont keep trying to get NTP time if unresponsive
        if (NtpServersResponding)
          return RunFuncWithTimeout(GetNowUsingNtp, TimeSpan.FromSeconds(5));

        return DateTime.UtcNow;
      }
      catch
      {
        // A timeout or fault passed on by the wrapper ends up here and turns off NTP for the rest
        // of the process.
        NtpServersResponding = false;
        return DateTime.UtcNow;
      }

    }
  }
  /// <summary>
  /// Utlity class to look up culture names needed for localizing LAST server error messages
  /// </summary>
  public class ZooCultureInfo
  {
      /// <summary>
      /// After construction this always holds a culture from the supported list in SetCulture.
      /// </summary>
      System.Globalization.CultureInfo m_culture_info;
      /// <summary>
      /// Default to English
      /// </summary>
      public ZooCultureInfo()
      {
          SetCulture(1033);
      }
      /// <summary>
      /// Constructor
      /// </summary>
      public ZooCultureInfo(int culture)
      {
          SetCulture(culture);
      }
      /// <summary>
      /// Set the locale CultureInfo
      /// </summary>
      public void SetCulture(int culture)
      {
          // Unlisted IDs fall back to 1033; for example 1049 becomes 1033, and Culture and LCID
          // then report 1033.
          switch( culture )
          {
              case 1028: // Traditional Chinese 
              case 1029: // Czech
              case 1031: // German
              case 1033: // English
              case 1034: // Spanish
              case 1036: // French
              case 1040: // Italian
              case 1041: // Japanese
              case 1042: // Korean
              case 1045: // Polish
              case 2052: // Simplified Chinese
              case 3082: // Modern Spanish
                  break;
              default:   // English
                  culture = 1033;
                  break;
          }
          m_culture_info = new System.Globalization.CultureInfo(culture);      
      }
      /// <summary>
      /// Get the locale CultureInfo
      /// </summary>
      public System.Globalization.CultureInfo Culture
      {
          get { return m_culture_info; }
      }
      /// <summary>
      /// Get the native type identifier of the locale.
      /// </summary>
      public int LCID
      {
          // Reports the ID after narrowing, which can differ from the one passed to SetCulture.
          get { return m_culture_info.LCID; }
      }
  }
}
