/*
 * Supplies the current time from an NTP server within a five second limit, falling back to the
 * local UTC clock. A shared static flag turns NTP off for the rest of the process after the first
 * failure or timeout, so later calls return DateTime.UtcNow at once.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace ZooCommon
{
  internal static class Time
  {
    /// <summary>
    /// Runs the function on the thread pool and waits for whichever finishes first, the function or
    /// the delay. A timeout throws TimeoutException while the function keeps running. Other
    /// failures come through Result wrapped in an aggregate, and their inner exception is rethrown.
    /// </summary>
    private static T RunFuncWithTimeout<T>(Func<T> func, TimeSpan timeout)
    {
      var timeoutTask = Task.Delay(timeout);
      var resultTask = Task.Run(func);
      try
      {
        Task.WaitAny(timeoutTask, resultTask);
        if (resultTask.IsCompleted)
          return resultTask.Result;
        throw new TimeoutException();
      }
      catch (TimeoutException)
      {
        throw;
      }
      catch (Exception ex)
      {
        throw ex.InnerException;
      }
    }

    private static bool NtpServersResponding = true;
    private static DateTime GetNowUsingNtp()
    {
      DateTime networkDateTime;
      try
      {
        var ntpData = new byte[48];
        ntpData[0] = 0x1B;
        var serverHostEntry = Dns.GetHostEntry("pool.ntp.org");
        var ipAddress = serverHostEntry.AddressList[0];
        var ipEndPoint = new IPEndPoint(ipAddress, 123);

        using (var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
        {
          socket.ReceiveTimeout = 3000;
          socket.SendTimeout = 3000;
          socket.Connect(ipEndPoint);
          socket.Send(ntpData);
          socket.Receive(ntpData);
          socket.Close();
        }
        // Bytes 40 to 43 and 44 to 47 are read big-endian as whole seconds and as a 32-bit
        // fraction of a second counted from 1900.
        ulong intPart = (ulong)ntpData[40] << 24 | (ulong)ntpData[41] << 16 | (ulong)ntpData[42] << 8 | ntpData[43];
        ulong fractPart = (ulong)ntpData[44] << 24 | (ulong)ntpData[45] << 16 | (ulong)ntpData[46] << 8 | ntpData[47];
        // The fraction is scaled to milliseconds by multiplying by 1000 and dividing by 2^32, so a
        // fraction of 0x80000000 adds 500 ms.
        var milliseconds = (intPart * 1000) + ((fractPart * 1000) / 0x100000000L);
        networkDateTime = (new DateTime(1900, 1, 1)).AddMilliseconds((long)milliseconds);
      }
      catch
      {
        //If the NtpServers failed once, stop trying to contact them for this run of Rhinoceros
        NtpServersResponding = false;
        // Any failure here, such as the DNS lookup or a socket timeout, disables NTP and returns
        // the local clock.
        return DateTime.UtcNow;
      }
      
      return networkDateTime;
    }

    internal static DateTime NtpDateTimeNow()
    {
      
      try
      {
        if (NtpServersResponding)
        {
          // A timeout lands in the catch below, which disables NTP in the same way as a failure
          // inside the lookup.
          return RunFuncWithTimeout(GetNowUsingNtp, TimeSpan.FromSeconds(5.0));
        }
        return DateTime.UtcNow;
      }
      catch
      {
        //If the NtpServers failed once, stop trying to contact them for this run of Rhinoceros
        NtpServersResponding = false;
        return DateTime.UtcNow;
      }
    }
  }
}
