/*
 * Defines a built-in cross-hatch bump texture whose preview is a fixed image file, not generated
 * pixels. The constructor sets the defaults: world box projection, repeat 200 by 200 and a 45
 * rotation about Z. GetParameter and PixelSize2 report the same 256 by 256 size. SimulateTexture
 * copies the current repeat, rotation and projection onto the simulation along with the image
 * name. Its icon comes from SimpleBumpTexture.VirtualIcon, which requests the built-in icon whose
 * id IconId returns.
 */
using System.Reflection;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Render;
using Rhino.UI;

namespace RDK.ContentDefinitions
{
  /// <summary>
  /// The Guid gives this content type its identity, and the attribute files it as built-in,
  /// image-based content.
  /// </summary>
  [System.Runtime.InteropServices.Guid("6E9C1863-9015-44A4-AF6C-C427210EA8DE")]
  [CustomRenderContent("", false, "General", false, false, false, Category = "image-based", IsElevated = true, IsBuiltIn = true, ImageBased = true)]
  public class CrossHatchTexture : SimpleBumpTexture
  {

    private readonly Assembly m_asm = typeof(CrossHatchTexture).Assembly;

    public CrossHatchTexture()
    {
      // Adds local texture mapping and removes the texture summary style.
      ModifyRenderContentStyles(RenderContentStyles.LocalTextureMapping, RenderContentStyles.TextureSummary);
      SetProjectionMode(TextureProjectionMode.WcsBox, ChangeContexts.Ignore);
      SetRepeat(new Vector3d(200.0, 200.0, 1.0), ChangeContexts.Ignore);
      SetRotation(new Vector3d(0, 0, 45), ChangeContexts.Ignore);
    }

    protected override uint IconId()
    {
      return 6006;
    }

    public override string TypeName => Localization.LocalizeString("Crosshatch Bump Texture", m_asm, 1120);

    public override string TypeDescription => Localization.LocalizeString("Simple cross-hatch texture, ideal for bump maps", m_asm, 1121);

    public override object GetParameter(string parameterName)
    {
      // Set some constants that don't really have official methods to get/set them...
      if (parameterName.Equals("pixel-height"))
      {
        // Must agree with PixelSize2. The string check is case-sensitive, so any other spelling
        // falls through to the base lookup.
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
      simulation.Filename = "bump_cross_hatch.png";

      // Set up the repeat etc
      var repeatU = GetRepeat().X;
      var repeatV = GetRepeat().Y;
      simulation.Repeat = new Vector2d(repeatU, repeatV);
      // Only Z is read, so the default 45 becomes the simulation's rotation, and the repeat's Z of
      // 1 is dropped.
      simulation.Rotation = GetRotation().Z;
      simulation.ProjectionMode = GetProjectionMode();
    }
  }
}
