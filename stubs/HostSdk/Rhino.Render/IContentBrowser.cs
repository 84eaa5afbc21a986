// Stand-in for the host SDK's IContentBrowser: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public interface IContentBrowser
  {
    bool FactoryCanBeListed(Rhino.Render.ContentFactory factory);
  }
}
