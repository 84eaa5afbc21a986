// Stand-in for the host SDK's ParamBlock: contents' parameters (their fields), as an automatic user interface lists and
// edits them; or the texture summary of contents: a row for each texture in their child slots.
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

    readonly RenderContent[] m_contents;
    readonly List<Param> m_params;

    /// <summary>The parameters of the contents: the first one's fields, each set in all of them.</summary>
    internal ParamBlock(RenderContent[] contents) { m_contents = contents; }

    /// <summary>The texture summary of the contents: each texture in their child slots (and in its own), named after its
    /// slot, showing its name (and its file's).</summary>
    internal ParamBlock(IEnumerable<RenderContent> contents)
    {
      m_params = new List<Param>();
      foreach (var content in contents)
        AddTextures(content);
    }

    void AddTextures(RenderContent content)
    {
      for (var child = content.FirstChild; child != null; child = child.NextSibling)
      {
        if (child is RenderTexture)
          m_params.Add(new Param($"{content.Id}/{child.ChildSlotName}", child.ChildSlotDisplayName,
            string.IsNullOrEmpty(child.Filename) ? child.DisplayName : $"{child.DisplayName} {System.IO.Path.GetFileName(child.Filename)}"));
        AddTextures(child);
      }
    }

    /// <summary>The parameter of that name; null when the content has none.</summary>
    public Rhino.Render.Param GetParam(string paramName)
    {
      if (m_params != null)
        return m_params.FirstOrDefault(p => p.ParamName() == paramName);
      var field = m_contents.FirstOrDefault()?.Fields.GetField(paramName);
      return field == null ? null : new Param(m_contents, field);
    }

    public Rhino.Render.DataSources.ParamIterator NewIterator() =>
      new Rhino.Render.DataSources.ParamIterator(m_params?.Select(p => p.ParamName()).ToList() ?? m_contents.FirstOrDefault()?.Fields.Select(f => f.Name).ToList() ?? new List<string>(), this);
  }
}
