// Stand-in for the host SDK's notification: shown modally, it prints its title and message on the command line and
// reads the answer; the confirm button's title confirms, anything else cancels.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Rhino.Runtime.Notifications
{
  public class Notification
  {
    public enum Severity
    {
      Info,
      Warning,
      Critical,
      Emergency,
      Message,
      Error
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

    public IEnumerable<Assembly> AllowedAssemblies { get; }

    /// <summary>The poster's own metadata by key; null for a key it never set.</summary>
    public string this[string key]
    {
      get => m_metadata.TryGetValue(key, out var value) ? value : null;
      set => m_metadata[key] = value;
    }

    public void RemoveMetadata(string key) => m_metadata.Remove(key);

    public string Description { get; set; }

    public Severity SeverityLevel { get; set; }

    /// <summary>Runs code that changes the caller's own notifications (there is no other caller's code to keep out here).</summary>
    public static void ExecuteAssemblyProtectedCode(Action action) => action();

    public static T ExecuteAssemblyProtectedCode<T>(Func<T> function) => function();

    public string Title { get; set; }

    public string Message { get; set; }

    public string ConfirmButtonTitle { get; set; }

    public string CancelButtonTitle { get; set; }

    public Action<ButtonType> ButtonClicked { get; set; }

    bool m_shown;

    public void ShowModal()
    {
      m_shown = true;
      RhinoApp.WriteLine($"{Title}: {Message}");
      var answer = RhinoApp.ReadAnswer($"{ConfirmButtonTitle} or {CancelButtonTitle}");
      if (m_shown && string.Equals(answer, ConfirmButtonTitle, StringComparison.OrdinalIgnoreCase))
        ButtonClicked?.Invoke(ButtonType.Confirm);
      else if (m_shown && string.Equals(answer, CancelButtonTitle, StringComparison.OrdinalIgnoreCase))
        ButtonClicked?.Invoke(ButtonType.Cancel);
      m_shown = false;
    }

    public void HideModal() => m_shown = false;
  }
}
