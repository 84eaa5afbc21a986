// Stand-in for the host SDK's EtoContentUISection3: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI.Controls
{
  public class EtoContentUISection3 : EtoCollapsibleSection3
  {
    public Rhino.UI.Controls.InternalRdkViewModel ViewModel { get; set; }
    public event EventHandler ViewModelActivated;

    /// <summary>Tells the section its view model is there, as the host's native side does once it gave it one.</summary>
    internal void ActivateViewModel() => ViewModelActivated?.Invoke(this, EventArgs.Empty);
    /// <summary>The text in the host's language: English here.</summary>
    public string LocalizeString(string arg0) => arg0;
    public void ShowHeaderButton(int arg0, bool arg1) { }
    public virtual void UpdateView(uint flags) { }
    public virtual void HolderVisible(bool visible) { }
    public virtual bool InitiallyExpanded { get; set; }
    public virtual Rhino.UI.Controls.IHeaderButtonHandler NewHeaderButtonHandler() => default;
    public virtual int SectionHeight { get; set; }
    public virtual Guid ViewModelId { get; set; }
    public virtual Rhino.UI.LocalizeStringPair Caption { get; set; }

    public string LocalizeString(string arg0, int arg1) => arg0;

    public virtual void OnViewModelActivated(object sender, EventArgs e) { }

    public event EventHandler<Rhino.UI.Controls.DataSource.EventArgs> DataChanged;
  }
}
