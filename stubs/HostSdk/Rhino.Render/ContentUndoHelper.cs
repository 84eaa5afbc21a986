// Stand-in for the host SDK's ContentUndoHelper: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class ContentUndoHelper : IDisposable
  {
    public void TweakContent(object parent_content, string arg1) { }
    public ContentUndoHelper(object documentAssoc) { }

    public void Dispose() { }
  }
}
