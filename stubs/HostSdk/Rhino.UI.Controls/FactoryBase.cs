// Stand-in for the host SDK's FactoryBase: a plug-in registers its section and view model factories (the host's native
// side asks them for a section or view model by its id).
using System;
using System.Collections.Generic;

namespace Rhino.UI.Controls
{
  public static class FactoryBase
  {
    /// <summary>Keeps one of each section and view model factory the plug-in's assembly declares.</summary>
    public static void Register(Rhino.PlugIns.PlugIn arg0)
    {
      foreach (var type in arg0.Assembly.GetTypes())
        if (!type.IsAbstract && (typeof(CollapsibleSectionImpl.Factory).IsAssignableFrom(type) || typeof(InternalRdkViewModelFactory).IsAssignableFrom(type))
          && type.GetConstructor(Type.EmptyTypes) != null)
          Factories.Add(Activator.CreateInstance(type));
    }

    /// <summary>The factories registered: CollapsibleSectionImpl.Factory and InternalRdkViewModelFactory objects.</summary>
    internal static readonly List<object> Factories = new List<object>();
  }
}
