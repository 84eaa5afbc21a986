// Stand-in for the host SDK's analytics facts: the id of this user on this device, made once and kept beside the host.
using System;

namespace Rhino.Runtime
{
  public static class Analytics
  {
    public static Guid UserId => HostUtils.StoredId("userid.txt");
  }
}
