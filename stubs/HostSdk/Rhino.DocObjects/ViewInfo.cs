// Stand-in for the host SDK's saved view: its name, its viewport projection and its focal blur; a view info made from a
// viewport reads and sets that viewport's focal blur.
namespace Rhino.DocObjects
{
  public class ViewInfo : System.IDisposable
  {
    readonly Display.RhinoViewport m_viewport;
    Rhino.UI.ViewInfoFocalBlurModes m_mode = Rhino.UI.ViewInfoFocalBlurModes.None;
    double m_distance = 100, m_aperture = 64, m_jitter = 0.1;
    uint m_sample_count = 10;

    internal ViewInfo(string name, ViewportInfo viewport)
    {
      Name = name;
      Viewport = viewport;
    }

    /// <summary>The view of the viewport.</summary>
    public ViewInfo(Display.RhinoViewport viewport) : this(viewport?.Name ?? "", new ViewportInfo(viewport))
    {
      m_viewport = viewport;
    }

    /// <summary>A native view: the host's native views are not here, so an empty one.</summary>
    public ViewInfo(System.IntPtr pView, bool constPointer) : this("", new ViewportInfo()) { }

    public string Name { get; set; }

    public ViewportInfo Viewport { get; }

    public Rhino.UI.ViewInfoFocalBlurModes FocalBlurMode
    {
      get => m_viewport?.FocalBlurMode ?? m_mode;
      set { if (m_viewport != null) m_viewport.FocalBlurMode = value; else m_mode = value; }
    }

    public double FocalBlurDistance
    {
      get => m_viewport?.FocalBlurDistance ?? m_distance;
      set { if (m_viewport != null) m_viewport.FocalBlurDistance = value; else m_distance = value; }
    }

    public double FocalBlurAperture
    {
      get => m_viewport?.FocalBlurAperture ?? m_aperture;
      set { if (m_viewport != null) m_viewport.FocalBlurAperture = value; else m_aperture = value; }
    }

    public double FocalBlurJitter
    {
      get => m_viewport?.FocalBlurJitter ?? m_jitter;
      set { if (m_viewport != null) m_viewport.FocalBlurJitter = value; else m_jitter = value; }
    }

    public uint FocalBlurSampleCount
    {
      get => m_viewport?.FocalBlurSampleCount ?? m_sample_count;
      set { if (m_viewport != null) m_viewport.FocalBlurSampleCount = value; else m_sample_count = value; }
    }

    public void Dispose() { }
  }
}
