// Stand-in for the host SDK's notification center: the notifications the plug-ins posted, in memory.
using System.Collections.ObjectModel;

namespace Rhino.Runtime.Notifications
{
  public static class NotificationCenter
  {
    public static ObservableCollection<Notification> Notifications { get; } = new ObservableCollection<Notification>();
  }
}
