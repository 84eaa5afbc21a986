// Stand-in for the host SDK's named-callback arguments: values by name (nothing in this host sends any).
using System.Collections.Generic;

namespace Rhino.Runtime
{
  public class NamedParametersEventArgs : System.EventArgs
  {
    readonly Dictionary<string, object> m_values = new Dictionary<string, object>();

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

    public bool TryGetString(string name, out string value)
    {
      var found = m_values.TryGetValue(name, out var v) && v is string;
      value = found ? (string)v : null;
      return found;
    }

    public bool TryGetRhinoObjects(string name, out DocObjects.RhinoObject[] value)
    {
      var found = m_values.TryGetValue(name, out var v) && v is DocObjects.RhinoObject[];
      value = found ? (DocObjects.RhinoObject[])v : null;
      return found;
    }
  }
}
