// Stand-in for the host SDK's named-callback arguments: values by name (the host's side sets them before a call, the callee may set some back).
using System.Collections.Generic;

namespace Rhino.Runtime
{
  public class NamedParametersEventArgs : System.EventArgs
  {
    readonly Dictionary<string, object> m_values = new Dictionary<string, object>();

    /// <summary>The values by name: the host's native side sets them before a named callback and reads them after.</summary>
    internal Dictionary<string, object> Values => m_values;

    public bool TryGetInt(string name, out int value)
    {
      var found = m_values.TryGetValue(name, out var v) && v is int;
      value = found ? (int)v : 0;
      return found;
    }

    public bool TryGetUnsignedInt(string name, out uint value)
    {
      var found = m_values.TryGetValue(name, out var v) && v is uint;
      value = found ? (uint)v : 0;
      return found;
    }

    public bool TryGetBool(string name, out bool value)
    {
      var found = m_values.TryGetValue(name, out var v) && v is bool;
      value = found && (bool)v;
      return found;
    }

    /// <summary>Keeps a value under the name for the sender to read back.</summary>
    public void Set(string name, int value) => m_values[name] = value;

    public void Set(string name, double value) => m_values[name] = value;

    public void Set(string name, string value) => m_values[name] = value;

    public bool TryGetViewport(string name, out DocObjects.ViewportInfo viewport)
    {
      var found = m_values.TryGetValue(name, out var v) && v is DocObjects.ViewportInfo;
      viewport = found ? (DocObjects.ViewportInfo)v : null;
      return found;
    }

    public bool TryGetDouble(string name, out double value)
    {
      var found = m_values.TryGetValue(name, out var v) && v is double;
      value = found ? (double)v : 0;
      return found;
    }

    public bool TryGetString(string name, out string value)
    {
      var found = m_values.TryGetValue(name, out var v) && v is string;
      value = found ? (string)v : null;
      return found;
    }

    public bool TryGetGuid(string name, out System.Guid value) => TryGet(name, out value);

    public bool TryGetWindowHandle(string name, out System.IntPtr value) => TryGet(name, out value);

    public bool TryGetUnmangedPointer(string name, out System.IntPtr value) => TryGet(name, out value);

    bool TryGet<T>(string name, out T value)
    {
      var found = m_values.TryGetValue(name, out var v) && v is T;
      value = found ? (T)v : default;
      return found;
    }

    /// <summary>Sets a value the caller reads back after the callback returns.</summary>
    public void Set(string name, bool value) => m_values[name] = value;

    public bool TryGetRhinoObjects(string name, out DocObjects.RhinoObject[] value)
    {
      var found = m_values.TryGetValue(name, out var v) && v is DocObjects.RhinoObject[];
      value = found ? (DocObjects.RhinoObject[])v : null;
      return found;
    }
  }
}
