// Stand-in for the host SDK's EtoCollapsibleSection: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI.Controls
{
  public class EtoCollapsibleSection : Eto.Forms.Panel, ICollapsibleSection, IHasCppImplementation
  {
    public Rhino.UI.Controls.InternalRdkViewModel ViewModel { get; set; }
    public event EventHandler ViewModelActivated;
    /// <summary>Tells the section its view model is there (the host does when it holds the section).</summary>
    internal void ActivateViewModel() => ViewModelActivated?.Invoke(this, EventArgs.Empty);
    /// <summary>The section's native pointer: what the host's native side holds of it (Find gives the section back).</summary>
    public IntPtr CppPointer
    {
      get => m_pointer != IntPtr.Zero ? m_pointer : (m_pointer = System.Runtime.InteropServices.GCHandle.ToIntPtr(System.Runtime.InteropServices.GCHandle.Alloc(this)));
      set => m_pointer = value;
    }

    IntPtr m_pointer;

    internal static EtoCollapsibleSection Find(IntPtr pointer) => pointer == IntPtr.Zero ? null : System.Runtime.InteropServices.GCHandle.FromIntPtr(pointer).Target as EtoCollapsibleSection;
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
