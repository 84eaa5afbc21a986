// Stand-in for the host SDK's notification center: the notifications the plug-ins posted, in memory.
namespace Rhino.Runtime.Notifications
{
  public static class NotificationCenter
  {
    public static TrulyObservableOrderedSet<Notification> Notifications { get; } = new TrulyObservableOrderedSet<Notification>();
  }
}
