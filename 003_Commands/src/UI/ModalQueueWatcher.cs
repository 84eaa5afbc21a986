using System.Collections.Generic;
using System.Linq;
using Rhino.Runtime.Notifications;

namespace Commands.UI
{
  /// <summary>
  /// Shows the notifications of the set it watches that are on the host's modal queue (Notification.ShowModal), one at a
  /// time in the order they were put there, each in a NotificationModal. A modal whose notification leaves the queue
  /// (HideModal) or the set closes silently; one the user closes takes its notification off the queue. Written from its
  /// caller (NotificationsCommand watches NotificationCenter.Notifications).
  /// </summary>
  class ModalQueueWatcher
  {
    readonly TrulyObservableOrderedSet<Notification> _notifications;
    readonly List<Notification> _queue = new List<Notification>();
    NotificationModal _modal;
    bool _showing;

    public ModalQueueWatcher(TrulyObservableOrderedSet<Notification> notifications)
    {
      _notifications = notifications;
      // The set reports a change of a notification's properties too, so a ShowModal or HideModal reaches this.
      notifications.CollectionChanged += (sender, e) => Update();
      Update();
    }

    void Update()
    {
      _queue.RemoveAll(n => !n.IsInModalQueue || !_notifications.Contains(n));
      _queue.AddRange(_notifications.Where(n => n.IsInModalQueue && !_queue.Contains(n)));
      if (_modal != null && !_queue.Contains(_modal.Notification))
        _modal.SilentClose();
      if (_showing)
        return;
      _showing = true;
      try
      {
        while (_queue.Count > 0)
        {
          var notification = _queue[0];
          _modal = new NotificationModal(notification);
          _modal.ShowModal();
          _modal = null;
          _queue.Remove(notification);
          notification.HideModal();
        }
      }
      finally
      {
        _showing = false;
      }
    }
  }
}
