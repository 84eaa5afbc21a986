/*
 * Defines a built-in leather grain bump texture whose simulated image has a larger virtual size of
 * 800 by 800. The constructor sets world box projection, a 2 by 2 repeat and zero rotation without
 * reporting them as changes. SimulateTexture names the image and copies the repeat, Z rotation and
 * projection onto the simulation. GetParameter and PixelSize2 both report 800 and must be changed
 * together. The icon id is consumed by SimpleBumpTexture.VirtualIcon.
 */
using System.Reflection;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Render;
using Rhino.UI;

namespace RDK.ContentDefinitions
{
  /// <summary>
  /// The Guid is the content type id, and the attribute marks the type as built-in, image-based
  /// content.
  /// </summary>
  [System.Runtime.InteropServices.Guid("5DFB43E6-2F03-432F-BECF-9F9AB30C8941")]
  [CustomRenderContent("", false, "General", false, false, false, Category = "image-based", IsElevated = true, IsBuiltIn = true, ImageBased = true)]
  public class LeatherGrainTexture : SimpleBumpTexture
  {

    private readonly Assembly m_asm = typeof(LeatherGrainTexture).Assembly;

    public LeatherGrainTexture()
    {
      ModifyRenderContentStyles(RenderContentStyles.LocalTextureMapping, RenderContentStyles.TextureSummary);
      SetProjectionMode(TextureProjectionMode.WcsBox, ChangeContexts.Ignore);
      // A repeat of 2 by 2 becomes the simulation's (2, 2), and the Z of 1 is not used.
      SetRepeat(new Vector3d(2.0, 2.0, 1.0), ChangeContexts.Ignore);
      SetRotation(new Vector3d(0, 0, 0), ChangeContexts.Ignore);
    }

    protected override uint IconId()
    {
      return 6017;
    }

    public override string TypeName => Localization.LocalizeString("Leather Grain Bump Texture", m_asm, 1126);

    public override string TypeDescription => Localization.LocalizeString("Leather Grain texture, ideal for bump maps", m_asm, 1127);

    public override object GetParameter(string parameterName)
    {
      // Set some constants that don't really have official methods to get/set them...
      if (parameterName.Equals("pixel-height"))
      {
        // Both dimensions return 800, matching PixelSize2. Names not matched here go to the base
        // lookup.
        return 800;
      }
      else if (parameterName.Equals("pixel-width"))
      {
        return 800;
      }

      return base.GetParameter(parameterName);
    }

    public override (int, int, int)? PixelSize2
    {
      // The third value is 0, as in the sibling bump textures.
      get
      {
        // Return the virtual pixel size, which may be different from the pixel size of the
        // simulated texture returned by the SimulateTexture function.
        return (800, 800, 0);
      }
    }

    public override void SimulateTexture(ref SimulatedTexture simulation, TextureGeneration tg, int size = -1, RhinoObject obj = null)
    {
      simulation.Filename = "bump_leather.png";

      // Set up the repeat etc
      var repeatU = GetRepeat().X;
      var repeatV = GetRepeat().Y;
      // The stored repeat's X and Y map to U and V, and the Z is discarded.
      simulation.Repeat = new Vector2d(repeatU, repeatV);
      simulation.Rotation = GetRotation().Z;
      simulation.ProjectionMode = GetProjectionMode();
    }
  }
}
