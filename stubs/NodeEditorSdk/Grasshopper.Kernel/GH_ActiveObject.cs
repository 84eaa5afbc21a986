// Stand-in for the node editor's base of solvable objects: keeps the runtime messages (remarks, warnings,
// errors) raised on it, in order, until the next solution clears them.
using System.Collections.Generic;
using System.Linq;

namespace Grasshopper.Kernel
{
  public abstract class GH_ActiveObject : GH_DocumentObject, IGH_ActiveObject
  {
    readonly List<KeyValuePair<GH_RuntimeMessageLevel, string>> m_messages = new List<KeyValuePair<GH_RuntimeMessageLevel, string>>();

    protected GH_ActiveObject(string name, string nickname, string description, string category, string subCategory)
      : base(name, nickname, description, category, subCategory) { }

    public bool Locked { get; set; }

    /// <summary>The highest level of the messages raised (Blank when none).</summary>
    public GH_RuntimeMessageLevel RuntimeMessageLevel
    {
      get { lock (m_messages) return m_messages.Count == 0 ? GH_RuntimeMessageLevel.Blank : m_messages.Max(m => m.Key); }
    }

    /// <summary>Raises a message; the same text at the same level is kept once. Safe to call from solver tasks.</summary>
    public virtual void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text)
    {
      lock (m_messages)
      {
        var message = new KeyValuePair<GH_RuntimeMessageLevel, string>(level, text);
        if (!m_messages.Contains(message))
          m_messages.Add(message);
      }
    }

    public IList<string> RuntimeMessages(GH_RuntimeMessageLevel level)
    {
      lock (m_messages) return m_messages.Where(m => m.Key == level).Select(m => m.Value).ToList();
    }

    /// <summary>All messages in the order they were raised.</summary>
    public IList<KeyValuePair<GH_RuntimeMessageLevel, string>> AllRuntimeMessages()
    {
      lock (m_messages) return m_messages.ToList();
    }

    public void ClearRuntimeMessages()
    {
      lock (m_messages) m_messages.Clear();
    }
  }
}
