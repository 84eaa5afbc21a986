// Stand-in for the host SDK's ContentCtrlInfo: the data of a content control (the contents it shows), kept as set.
using System;
using System.Collections.Generic;

namespace Rhino.UI.Controls
{
  public class ContentCtrlInfo
  {
    Rhino.Render.RenderContentCollection m_contents = new Rhino.Render.RenderContentCollection();

    public void SetContentArray(Rhino.Render.RenderContentCollection collection) => m_contents = collection ?? new Rhino.Render.RenderContentCollection();
    public Rhino.Render.RenderContentCollection GetContentArray() => m_contents;
  }
}
