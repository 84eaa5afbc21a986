// Stand-in for the host SDK's ParamBlock: a content's parameters (its fields), as an automatic user interface lists and
// edits them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Render
{
  public class ParamBlock
  {
    public enum UiHints
    {
      None,
      LatLong,
      SolarVector,
      Folder,
      Filename,
      Combo,
    }

    readonly RenderContent m_content;

    internal ParamBlock(RenderContent content) { m_content = content; }

    /// <summary>The parameter of that name; null when the content has none.</summary>
    public Rhino.Render.Param GetParam(string paramName)
    {
      var field = m_content?.Fields.GetField(paramName);
      return field == null ? null : new Param(m_content, field);
    }

    public Rhino.Render.DataSources.ParamIterator NewIterator() => new Rhino.Render.DataSources.ParamIterator(m_content?.Fields.Select(f => f.Name).ToList() ?? new List<string>(), this);
  }
}
