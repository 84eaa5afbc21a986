using System;
using System.Collections.Generic;
using Rhino.Render.UICommands;

namespace RDK.DataSources
{
  /// <summary>
  /// The host's menu tasks that apply at an origin (Build): the host's native side lists them.
  /// </summary>
  internal class MenuTaskCollection : IDisposable
  {
    readonly List<UICommand> m_tasks = new List<UICommand>();

    public void Build(UICommandOrigin origin, bool bOnItem)
    {
      m_tasks.Clear();
      m_tasks.AddRange(UnsafeNativeMethods.Rdk_MenuTaskCollection_Build(origin, bOnItem));
    }

    public int Count() => m_tasks.Count;

    public UICommand Task(int i) => i >= 0 && i < m_tasks.Count ? m_tasks[i] : null;

    public UICommand Find(Guid id) => m_tasks.Find(t => t.Id() == id);

    public void Dispose() { }
  }
}
