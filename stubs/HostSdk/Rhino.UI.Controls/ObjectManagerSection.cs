// Stand-in for the host SDK's ObjectManagerSection: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI.Controls
{
  public class ObjectManagerSection
  {
    public System.ComponentModel.INotifyPropertyChanged NodeAccess { get; set; }
  }
}
