/*
 * Defines a built-in grit bump texture backed by a fixed image file and reported as 256 by 256.
 * The constructor sets world box projection, a 10 by 10 repeat and no rotation. SimulateTexture
 * turns those settings into a simulated texture for display. It differs from its siblings by
 * setting the mapping channel and environment mode together with the projection. The icon id feeds
 * SimpleBumpTexture.VirtualIcon, and the fixed size reaches callers through both GetParameter and
 * PixelSize2.
 */
using System.Reflection;
using Rhino.Geometry;
using Rhino.Render;
using Rhino.UI;
using Rhino.DocObjects;

namespace RDK.ContentDefinitions
{
  /// <summary>
  /// The Guid identifies the type, so changing it creates a different content type.
  /// </summary>
  [System.Runtime.InteropServices.Guid("1B762BB6-8B95-4C1B-B338-4593C33FFB65")]
  [CustomRenderContent("", false, "General", false, false, false, Category = "image-based", IsElevated = true, IsBuiltIn = true, ImageBased = true)]
  public class GritTexture : SimpleBumpTexture
  {
    private readonly Assembly m_asm = typeof(GritTexture).Assembly;

    public GritTexture()
    {
      // Turns on local texture mapping and turns off the texture summary style.
      ModifyRenderContentStyles(RenderContentStyles.LocalTextureMapping, RenderContentStyles.TextureSummary);
      SetProjectionMode(TextureProjectionMode.WcsBox, ChangeContexts.Ignore);
      // The repeat defaults to 10 by 10, and SimulateTexture passes it on as a two-component
      // repeat of (10, 10).
      SetRepeat(new Vector3d(10, 10, 1), ChangeContexts.Ignore);
      SetRotation(new Vector3d(0, 0, 0), ChangeContexts.Ignore);
    }

    protected override uint IconId()
    {
      return 6014;
    }

    public override string TypeName => Localization.LocalizeString("Grit Bump Texture", m_asm, 1124);

    public override string TypeDescription => Localization.LocalizeString("Grit texture, ideal for bump maps", m_asm, 1125);

    public override object GetParameter(string parameterName)
    {
      // Set some constants that don't really have official methods to get/set them...
      if (parameterName.Equals("pixel-height"))
      {
        // Kept equal to PixelSize2's 256 so both size queries agree.
        return 256;
      }
      else if (parameterName.Equals("pixel-width"))
      {
        return 256;
      }

      return base.GetParameter(parameterName);
    }

    public override (int, int, int)? PixelSize2
    {
      get
      {
        // Return the virtual pixel size, which may be different from the pixel size of the
        // simulated texture returned by the SimulateTexture function.
        return (256, 256, 0);
      }
    }

    public override void SimulateTexture(ref SimulatedTexture simulation, TextureGeneration tg, int size = -1, RhinoObject obj = null)
    {
      simulation.Filename = "bump_grit.png";

      // Set up the repeat etc
      var repeatU = GetRepeat().X;
      var repeatV = GetRepeat().Y;
      simulation.Repeat = new Vector2d(repeatU, repeatV);
      simulation.Rotation = GetRotation().Z;
      // Sets the projection together with mapping channel 0 and automatic environment mapping in
      // one call, not through the ProjectionMode property.
      simulation.SetMappingChannelAndProjectionMode(GetProjectionMode(), 0, Rhino.Render.SimulatedTexture.EnvironmentMappingModes.Automatic);
    }
  }
}
