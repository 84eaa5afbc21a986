// Stand-in for the host SDK's iterator over a rendering's post effects: walks the list it is given.
using System.Collections.Generic;

namespace Rhino.Render
{
  public class RenderingPostEffectsIterator
  {
    readonly IList<RenderingPostEffect> m_effects;
    int m_index;

    public RenderingPostEffectsIterator(IList<RenderingPostEffect> effects)
    {
      m_effects = effects;
    }

    /// <summary>The first post effect; null when there is none.</summary>
    public RenderingPostEffect First()
    {
      m_index = 0;
      return Next();
    }

    /// <summary>The next post effect; null after the last.</summary>
    public RenderingPostEffect Next() => m_index < m_effects.Count ? m_effects[m_index++] : null;

    /// <summary>Ends the iteration (the native iterator is freed).</summary>
    public void DeleteThis() { }
  }
}
