using System;
using Rhino.UI;

namespace RDK.Panels
{
  /// <summary>
  /// An object properties page of the rendering kit: the page builds its panel on first use (NewPanel) and
  /// refreshes it with the selection it was last given (UpdateDisplay).
  /// </summary>
  public abstract class RdkPropertiesPage : ObjectPropertiesPage, IDisposable
  {
    public enum RdkPageType
    {
      Normal,
    }

    protected RdkPropertiesPage(RdkPageType type)
    {
      PageKind = type;
    }

    public RdkPageType PageKind { get; }

    /// <summary>Whether every selected object must be of a supported type for the page to show.</summary>
    public bool AllObjectsMustBeSupported { get; set; } = true;

    /// <summary>Restarted on each change of the selection; when it elapses the page refreshes its display once.</summary>
    protected readonly Eto.Forms.UITimer m_timer = new Eto.Forms.UITimer { Interval = 0.1 };

    /// <summary>Whether the page's panel sits in a scrollable container.</summary>
    internal virtual bool UseScrollbar => true;

    /// <summary>Whether the page works on sub-objects (faces of a polysurface or mesh).</summary>
    public virtual bool SupportsSubObjects => false;

    /// <summary>The panel the page shows.</summary>
    protected abstract RdkPropertiesPanel NewPanel();

    public virtual void UpdateDisplay() { }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool bDisposing)
    {
      m_timer.Stop();
    }
  }
}
