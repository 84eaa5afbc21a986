// Stand-in for the host SDK's IHeaderButtonHandler: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI.Controls
{
  public interface IHeaderButtonHandler
  {
  }
}
