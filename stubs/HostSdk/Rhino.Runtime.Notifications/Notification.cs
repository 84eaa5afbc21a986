// Stand-in for the host SDK's notification: its properties raise their changes (the time of the last change is kept);
// ShowModal puts it on the host's modal queue and HideModal takes it off, for the user interface that shows the queue.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Rhino.Runtime.Notifications
{
  public class Notification : INotifyPropertyChanged
  {
    /// <summary>Lowest to highest: Default is below any notification's severity.</summary>
    public enum Severity
    {
      Default,
      Debug,
      Message,
      Info,
      Warning,
      Error,
      Serious,
      Severe,
      Critical,
      Emergency
    }

    readonly Dictionary<string, string> m_metadata = new Dictionary<string, string>();

    /// <summary>A notification any code may change.</summary>
    public Notification() : this(new HashSet<Assembly>())
    {
    }

    /// <summary>A notification that only code of those assemblies may change.</summary>
    public Notification(HashSet<Assembly> allowedAssemblies)
    {
      AllowedAssemblies = new HashSet<Assembly>(allowedAssemblies);
    }

    public event PropertyChangedEventHandler PropertyChanged;

    void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
    {
      if (EqualityComparer<T>.Default.Equals(field, value))
        return;
      field = value;
      DateUpdated = DateTime.UtcNow;
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }

    public IEnumerable<Assembly> AllowedAssemblies { get; }

    /// <summary>The poster's own metadata by key; null for a key it never set.</summary>
    public string this[string key]
    {
      get => m_metadata.TryGetValue(key, out var value) ? value : null;
      set => m_metadata[key] = value;
    }

    public void RemoveMetadata(string key) => m_metadata.Remove(key);

    /// <summary>When the notification was made or last changed (UTC).</summary>
    public DateTime DateUpdated { get; private set; } = DateTime.UtcNow;

    string m_description, m_title, m_message, m_confirm, m_cancel, m_alternate;
    Severity m_severity;
    Action<ButtonType> m_button_clicked;

    public string Description { get => m_description; set => Set(ref m_description, value); }

    public Severity SeverityLevel { get => m_severity; set => Set(ref m_severity, value); }

    /// <summary>Runs code that changes the caller's own notifications (there is no other caller's code to keep out here).</summary>
    public static void ExecuteAssemblyProtectedCode(Action action) => action();

    public static T ExecuteAssemblyProtectedCode<T>(Func<T> function) => function();

    public string Title { get => m_title; set => Set(ref m_title, value); }

    public string Message { get => m_message; set => Set(ref m_message, value); }

    public string ConfirmButtonTitle { get => m_confirm; set => Set(ref m_confirm, value); }

    public string CancelButtonTitle { get => m_cancel; set => Set(ref m_cancel, value); }

    public string AlternateButtonTitle { get => m_alternate; set => Set(ref m_alternate, value); }

    public Action<ButtonType> ButtonClicked { get => m_button_clicked; set => Set(ref m_button_clicked, value); }

    bool m_modal;

    /// <summary>Whether the notification is on the host's modal queue, to be shown modally (its change is raised).</summary>
    public bool IsInModalQueue
    {
      get => m_modal;
      private set
      {
        if (m_modal == value)
          return;
        m_modal = value;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsInModalQueue)));
      }
    }

    public void ShowModal() => IsInModalQueue = true;

    public void HideModal() => IsInModalQueue = false;
  }
}
