// Stand-in for an Eto.Forms platform (none is served): every handler interface is answered by a proxy
// that keeps the properties set on it and returns defaults otherwise. Windows show nothing; a modal
// dialog returns the result the code set.
using System;
using System.Collections.Generic;
using System.Reflection;
using Eto;

namespace EtoHeadless
{
  public class HeadlessPlatform : Platform
  {
    public override string ID => "Headless";

    public override bool IsDesktop => true;

    public HeadlessPlatform()
    {
      foreach (var type in typeof(Platform).Assembly.GetTypes())
      {
        if (type.IsInterface && type.IsNested && !type.ContainsGenericParameters && typeof(Widget.IHandler).IsAssignableFrom(type))
        {
          var create = typeof(DispatchProxy).GetMethod(nameof(DispatchProxy.Create)).MakeGenericMethod(type, typeof(HandlerProxy));
          Add(type, () => create.Invoke(null, null));
        }
      }
      Add<Eto.Drawing.Fonts.IHandler>(() => new HeadlessFonts());
      // A message box is no widget: it shows nothing, and its answer is none of its buttons.
      Add<Eto.Forms.MessageBox.IHandler>(() => DispatchProxy.Create<Eto.Forms.MessageBox.IHandler, HandlerProxy>());
    }

    /// <summary>Starts the Eto application on this platform, once.</summary>
    public static void Start()
    {
      if (Eto.Forms.Application.Instance == null)
        new Eto.Forms.Application(new HeadlessPlatform());
    }
  }

  public class HandlerProxy : DispatchProxy
  {
    readonly Dictionary<string, object> m_values = new Dictionary<string, object>();

    /// <summary>Set while no modal dialog of this handler is shown.</summary>
    readonly System.Threading.ManualResetEventSlim m_closed = new System.Threading.ManualResetEventSlim(true);

    protected override object Invoke(MethodInfo method, object[] args)
    {
      var name = method.Name;
      // The application runs what is handed to its user-interface thread: there is one thread here, so at once.
      if ((name == "Invoke" || name == "AsyncInvoke") && args.Length == 1 && args[0] is Action action && method.DeclaringType == typeof(Eto.Forms.Application.IHandler))
      {
        action();
        return null;
      }
      // A modal dialog stays up while its own code closes it (work it shows the progress of), for two seconds at most;
      // one the code leaves open is closed then, as a user who does not wait would.
      if (name == "ShowModal" && typeof(Eto.Forms.Dialog.IHandler).IsAssignableFrom(method.DeclaringType))
      {
        m_closed.Reset();
        m_closed.Wait(TimeSpan.FromSeconds(2));
        m_closed.Set();
        return null;
      }
      if (name == "Close" && args.Length == 0)
        m_closed.Set();
      if (name.StartsWith("set_") && args.Length == 1)
      {
        m_values[name.Substring(4)] = args[0];
        return null;
      }
      if (name.StartsWith("get_") && args.Length == 0 && m_values.TryGetValue(name.Substring(4), out var value))
        return value;
      // Controls are enabled until the code disables them.
      if (name == "get_Enabled")
        return true;
      var type = method.ReturnType;
      // Every window is on the one screen there is (it has no size).
      if (type == typeof(Eto.Forms.Screen))
        return m_values[name.StartsWith("get_") ? name.Substring(4) : name] = new Eto.Forms.Screen();
      return type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
    }
  }
}
