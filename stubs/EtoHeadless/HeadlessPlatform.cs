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

    protected override object Invoke(MethodInfo method, object[] args)
    {
      var name = method.Name;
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
      return type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
    }
  }
}
