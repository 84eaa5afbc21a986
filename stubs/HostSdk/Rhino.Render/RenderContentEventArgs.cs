// Stand-in for the host SDK's RenderContentEventArgs: the document and the content an event is about.
using System;

namespace Rhino.Render
{
  public class RenderContentEventArgs : EventArgs
  {
    internal RenderContentEventArgs(RhinoDoc document, RenderContent content)
    {
      Document = document;
      Content = content;
    }

    public RhinoDoc Document { get; }

    public RenderContent Content { get; }
  }
}
