// Stand-in for the host SDK's render settings of a document: kept as set.
using System.Collections.Generic;

namespace Rhino.Render
{
  public class RenderSettings
  {
    /// <summary>What an environment is used for.</summary>
    public enum EnvironmentUsage
    {
      Background,
      Reflection,
      Skylighting,
    }

    /// <summary>Whether the environment asked for is the one set for that use, or the one rendering uses for it.</summary>
    public enum EnvironmentPurpose
    {
      Standard,
      ForRendering,
    }

    /// <summary>Where a rendering is seen from.</summary>
    public enum RenderingSources
    {
      ActiveViewport,
      SpecificViewport,
      NamedView,
      Snapshot,
      SnapShot = Snapshot,
      CurrentViewport = ActiveViewport,
    }

    public RenderingSources RenderSource { get; set; } = RenderingSources.ActiveViewport;

    /// <summary>The size of rendered images (or the viewport's, when UseViewportSize).</summary>
    public System.Drawing.Size ImageSize { get; set; } = new System.Drawing.Size(640, 480);

    public bool UseViewportSize { get; set; } = true;

    public AntialiasLevel AntialiasLevel { get; set; } = AntialiasLevel.Good;

    public Display.BackgroundStyle BackgroundStyle { get; set; } = Display.BackgroundStyle.SolidColor;

    public System.Drawing.Color BackgroundColorTop { get; set; } = System.Drawing.Color.White;

    public System.Drawing.Color BackgroundColorBottom { get; set; } = System.Drawing.Color.White;

    public bool ScaleBackgroundToFit { get; set; }

    public System.Drawing.Color AmbientLight { get; set; } = System.Drawing.Color.Black;

    public bool UseHiddenLights { get; set; }

    /// <summary>The document's linear workflow (gamma of input colours and textures, and of the output).</summary>
    public LinearWorkflow LinearWorkflow { get; } = new LinearWorkflow(null);

    /// <summary>Which kinds of object rendering draws besides surfaces.</summary>
    public bool RenderCurves { get; set; }

    public bool RenderIsoparams { get; set; }

    public bool RenderPoints { get; set; }

    public bool RenderAnnotations { get; set; }

    /// <summary>Whether an environment of its own is set for that use (in place of the background's).</summary>
    public bool RenderEnvironmentOverride(EnvironmentUsage usage) => m_environments.TryGetValue(usage, out var environment) && environment != null;

    /// <summary>The viewport, named view and snapshot a rendering is seen from when its source says so.</summary>
    public string SpecificViewport { get; set; } = "";

    public string NamedView { get; set; } = "";

    public string Snapshot { get; set; } = "";

    /// <summary>The renderer's own values kept with the settings.</summary>
    public Collections.ArchivableDictionary UserDictionary { get; } = new Collections.ArchivableDictionary();

    readonly Dictionary<EnvironmentUsage, RenderEnvironment> m_environments = new Dictionary<EnvironmentUsage, RenderEnvironment>();

    /// <summary>The environment set for that use; for rendering, the background's stands in for a use that has none.</summary>
    public RenderEnvironment RenderEnvironment(EnvironmentUsage usage, EnvironmentPurpose purpose)
    {
      if (m_environments.TryGetValue(usage, out var environment) && environment != null)
        return environment;
      return purpose == EnvironmentPurpose.ForRendering && usage != EnvironmentUsage.Background ? RenderEnvironment(EnvironmentUsage.Background, purpose) : null;
    }

    public void SetRenderEnvironment(EnvironmentUsage usage, RenderEnvironment environment) => m_environments[usage] = environment;
    public bool TransparentBackground { get; set; }

    /// <summary>Dots per inch of rendered and captured images.</summary>
    public double ImageDpi { get; set; } = 72;
  }
}
