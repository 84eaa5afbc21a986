// Stand-in for the host SDK's ParamIterator: walks a parameter block's parameters, in order.
using System;
using System.Collections.Generic;

namespace Rhino.Render.DataSources
{
  public class ParamIterator
  {
    readonly List<string> m_names;
    readonly ParamBlock m_block;
    int m_next;

    internal ParamIterator(List<string> names, ParamBlock block)
    {
      m_names = names;
      m_block = block;
    }

    public void DeleteThis() { }

    /// <summary>The next parameter's name and value; false after the last.</summary>
    public bool Next(ref string paramName, Rhino.Render.Variant value)
    {
      if (m_next >= m_names.Count)
        return false;
      paramName = m_names[m_next++];
      value.Set(m_block.GetParam(paramName)?.Value());
      return true;
    }
  }
}
