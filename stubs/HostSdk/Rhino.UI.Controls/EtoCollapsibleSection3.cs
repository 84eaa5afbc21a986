// Stand-in for the host SDK's EtoCollapsibleSection3: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI.Controls
{
  public class EtoCollapsibleSection3 : EtoCollapsibleSection
  {
    public Eto.Drawing.Size Spacing() => default;
    public Rhino.UI.Controls.InternalRdkViewModel ViewModel { get; set; }
    public virtual Guid ViewModelId { get; set; }
    public virtual int SectionHeight { get; set; }
    public virtual Rhino.UI.LocalizeStringPair Caption { get; set; }
  }
}
