// Stand-in for the host SDK's analytics: the id of this user on this device, made once and kept beside the host; events
// go to no analytics service (none here).
using System;

namespace Rhino.Runtime
{
  public static class Analytics
  {
    public static Guid UserId => HostUtils.StoredId("userid.txt");

    /// <summary>This host has no analytics service: nothing is sent.</summary>
    public static void Send(string category, string action, string label) { }

    public static void Send(string category, string action, string label, uint value) { }
  }
}
