using System.Reflection;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Render;
using Rhino.UI;

namespace RDK.ContentDefinitions
{
  /// <summary>
  /// The Guid serves as the content type id, and the attribute registers the type as built-in and
  /// image-based.
  /// </summary>
  [System.Runtime.InteropServices.Guid("F1BF487D-E84D-4693-AFFC-3F39F239C26C")]
  [CustomRenderContent("", false, "General", false, false, false, Category = "image-based", IsElevated = true, IsBuiltIn = true, ImageBased = true)]
  public class SpeckleTexture : SimpleBumpTexture
  {
    private readonly Assembly m_asm = typeof(SpeckleTexture).Assembly;

    public SpeckleTexture()
    {
      ModifyRenderContentStyles(RenderContentStyles.LocalTextureMapping, RenderContentStyles.TextureSummary);
      SetProjectionMode(TextureProjectionMode.WcsBox, ChangeContexts.Ignore);
      // The default 10 by 10 repeat later reaches the simulation as (10, 10).
      SetRepeat(new Vector3d(10, 10, 1), ChangeContexts.Ignore);
      SetRotation(new Vector3d(0, 0, 0), ChangeContexts.Ignore);
    }

    protected override uint IconId()
    {
      return 6034;
    }

    public override string TypeName => Localization.LocalizeString("Speckle Bump Texture", m_asm, 1128);

    public override string TypeDescription => Localization.LocalizeString("Speckle texture, ideal for bump maps", m_asm, 1129);

    public override object GetParameter(string parameterName)
    {
      // Set some constants that don't really have official methods to get/set them...
      if (parameterName.Equals("pixel-height"))
      {
        // Both dimensions return 512, matching PixelSize2. Matching is case-sensitive.
        return 512;
      }
      else if (parameterName.Equals("pixel-width"))
      {
        return 512;
      }

      return base.GetParameter(parameterName);
    }

    public override (int, int, int)? PixelSize2
    {
      get
      {
        // Return the virtual pixel size, which may be different from the pixel size of the
        // simulated texture returned by the SimulateTexture function.
        return (512, 512, 0);
      }
    }

    public override void SimulateTexture(ref SimulatedTexture simulation, TextureGeneration tg, int size = -1, RhinoObject obj = null)
    {
      simulation.Filename = "bump_speckle.png";

      // Set up the repeat etc
      var repeatU = GetRepeat().X;
      var repeatV = GetRepeat().Y;
      // Only the X and Y of the repeat are copied, and its Z is dropped.
      simulation.Repeat = new Vector2d(repeatU, repeatV);
      simulation.Rotation = GetRotation().Z;
      simulation.ProjectionMode = GetProjectionMode();
    }
  }
}
