// Stand-in for the host SDK's EtoCollapsibleSection: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI.Controls
{
  public class EtoCollapsibleSection : Eto.Forms.Panel, ICollapsibleSection
  {
    public Rhino.UI.Controls.InternalRdkViewModel ViewModel { get; set; }
    public event EventHandler ViewModelActivated;
    public IntPtr CppPointer { get; set; }
    public Guid Id { get; } = Guid.NewGuid();
    public void CurrentRendererDependent(bool arg0) { }
    public virtual string SettingsTag { get; set; }
    public virtual bool Collapsible { get; set; }
    public virtual bool Hidden { get; set; }
    public virtual Guid ViewModelId { get; set; }
    public virtual int SectionHeight { get; set; }
    public virtual bool InitiallyExpanded { get; set; }
    public virtual Rhino.UI.LocalizeStringPair CommandOptionName { get; set; }
    public virtual Rhino.UI.LocalizeStringPair Caption { get; set; }

    public virtual void OnViewModelActivated(object sender, EventArgs e) { }
  }
}
