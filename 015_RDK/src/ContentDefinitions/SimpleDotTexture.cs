/*
 * Defines a built-in bump texture showing a grid of dots, backed by a fixed image file. The
 * constructor sets world box projection, repeat 200 by 200 and a 45 rotation about Z. GetParameter
 * and PixelSize2 both report 256 by 256, and all other parameter names fall back to the base
 * class. SimulateTexture hands the display an image name plus the current repeat, rotation and
 * projection. SimpleBumpTexture.VirtualIcon turns the id from IconId into the preview icon.
 */
using System.Reflection;

using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Render;
using Rhino.UI;

namespace RDK.ContentDefinitions
{
  /// <summary>
  /// The Guid fixes the content type's identity, and the attribute places it among the built-in,
  /// image-based types.
  /// </summary>
  [System.Runtime.InteropServices.Guid("FEE0999D-26F1-4AEA-81FE-8570286AE964")]
  [CustomRenderContent("", false, "General", false, false, false, Category = "image-based", IsElevated = true, IsBuiltIn = true, ImageBased = true)]
  public class SimpleDotTexture : SimpleBumpTexture
  {
    private readonly Assembly m_asm = typeof(SimpleDotTexture).Assembly;

    public SimpleDotTexture()
    {
      // Enables local texture mapping and disables the texture summary style for this content.
      ModifyRenderContentStyles(RenderContentStyles.LocalTextureMapping, RenderContentStyles.TextureSummary);
      SetProjectionMode(TextureProjectionMode.WcsBox, ChangeContexts.Ignore);
      SetRepeat(new Vector3d(200.0, 200.0, 1.0), ChangeContexts.Ignore);
      SetRotation(new Vector3d(0, 0, 45), ChangeContexts.Ignore);
    }

    protected override uint IconId()
    {
      return 6031;
    }

    public override string TypeName => Localization.LocalizeString("Simple Dot Bump Texture", m_asm, 1122);

    public override string TypeDescription => Localization.LocalizeString("Simple grid-of-dots texture, ideal for bump maps", m_asm, 1123);

    public override object GetParameter(string parameterName)
    {
      // Set some constants that don't really have official methods to get/set them...
      if (parameterName.Equals("pixel-height"))
      {
        // This value must stay equal to the 256 in PixelSize2.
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
      simulation.Filename = "bump_dot.png";

      // Set up the repeat etc
      var repeatU = GetRepeat().X;
      var repeatV = GetRepeat().Y;
      simulation.Repeat = new Vector2d(repeatU, repeatV);
      // Only the Z component of the rotation is used, so the default gives 45.
      simulation.Rotation = GetRotation().Z;
      simulation.ProjectionMode = GetProjectionMode();
    }
  }
}
