// Stand-in for the host SDK's RenderContentChangedEventArgs: the content that changed and how.
using System;

namespace Rhino.Render
{
  public class RenderContentChangedEventArgs : EventArgs
  {
    internal RenderContentChangedEventArgs(RenderContent content, RenderContent.ChangeContexts context)
    {
      Content = content;
      ChangeContext = context;
    }

    public RenderContent Content { get; }

    public RenderContent.ChangeContexts ChangeContext { get; }
  }
}
