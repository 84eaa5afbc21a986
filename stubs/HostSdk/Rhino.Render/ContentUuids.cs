// Stand-in for the host SDK's ContentUuids: the type ids of the rendering kit's built-in contents (one distinct id each).
using System;

namespace Rhino.Render
{
  public static class ContentUuids
  {
    /// <summary>
    /// Every id here except PhysicallyBasedMaterialType is a sequential placeholder, not the GUID
    /// the SDK gives that content, so none of them match the type ids of real render contents.
    /// </summary>
    public static readonly Guid AdvancedDotTextureType = new Guid("00000000-0000-0000-0001-000000000001");

    public static readonly Guid BasicEnvironmentType = new Guid("00000000-0000-0000-0001-000000000002");

    public static readonly Guid BasicMaterialType = new Guid("00000000-0000-0000-0001-000000000003");

    public static readonly Guid BitmapTextureType = new Guid("00000000-0000-0000-0001-000000000004");

    public static readonly Guid BlendTextureType = new Guid("00000000-0000-0000-0001-000000000005");

    public static readonly Guid DefaultEnvironmentInstance = new Guid("00000000-0000-0000-0001-000000000006");

    public static readonly Guid DefaultMaterialInstance = new Guid("00000000-0000-0000-0001-000000000007");

    public static readonly Guid DisplayAttributeMaterialType = new Guid("00000000-0000-0000-0001-000000000008");

    public static readonly Guid DoubleSidedMaterialType = new Guid("00000000-0000-0000-0001-000000000009");

    public static readonly Guid EmissionMaterialType = new Guid("00000000-0000-0000-0001-00000000000a");

    public static readonly Guid ExposureTextureType = new Guid("00000000-0000-0000-0001-00000000000b");

    public static readonly Guid FBmTextureType = new Guid("00000000-0000-0000-0001-00000000000c");

    public static readonly Guid GemMaterialType = new Guid("00000000-0000-0000-0001-00000000000d");

    public static readonly Guid GlassMaterialType = new Guid("00000000-0000-0000-0001-00000000000e");

    public static readonly Guid GradientTextureType = new Guid("00000000-0000-0000-0001-00000000000f");

    public static readonly Guid GraniteTextureType = new Guid("00000000-0000-0000-0001-000000000010");

    public static readonly Guid GridTextureType = new Guid("00000000-0000-0000-0001-000000000011");

    public static readonly Guid HDRTextureType = new Guid("00000000-0000-0000-0001-000000000012");

    public static readonly Guid MarbleTextureType = new Guid("00000000-0000-0000-0001-000000000013");

    public static readonly Guid MaskTextureType = new Guid("00000000-0000-0000-0001-000000000014");

    public static readonly Guid MetalMaterialType = new Guid("00000000-0000-0000-0001-000000000015");

    public static readonly Guid NoiseTextureType = new Guid("00000000-0000-0000-0001-000000000016");

    public static readonly Guid PaintMaterialType = new Guid("00000000-0000-0000-0001-000000000017");

    public static readonly Guid PerlinMarbleTextureType = new Guid("00000000-0000-0000-0001-000000000018");

    public static readonly Guid PerturbingTextureType = new Guid("00000000-0000-0000-0001-000000000019");

    public static readonly Guid PhysicallyBasedMaterialType = new Guid("5A8D7B9B-CDC9-49DE-8C16-2EF64FB097AB");

    public static readonly Guid PictureMaterialType = new Guid("00000000-0000-0000-0001-00000000001b");

    public static readonly Guid PlasterMaterialType = new Guid("00000000-0000-0000-0001-00000000001c");

    public static readonly Guid PlasticMaterialType = new Guid("00000000-0000-0000-0001-00000000001d");

    public static readonly Guid ProjectionChangerTextureType = new Guid("00000000-0000-0000-0001-00000000001e");

    public static readonly Guid ResampleTextureType = new Guid("00000000-0000-0000-0001-00000000001f");

    public static readonly Guid SimpleBitmapTextureType = new Guid("00000000-0000-0000-0001-000000000020");

    public static readonly Guid SingleColorTextureType = new Guid("00000000-0000-0000-0001-000000000021");

    public static readonly Guid StuccoTextureType = new Guid("00000000-0000-0000-0001-000000000022");

    public static readonly Guid Texture2DCheckerTextureType = new Guid("00000000-0000-0000-0001-000000000023");

    public static readonly Guid Texture3DCheckerTextureType = new Guid("00000000-0000-0000-0001-000000000024");

    public static readonly Guid TextureAdjustmentTextureType = new Guid("00000000-0000-0000-0001-000000000025");

    public static readonly Guid TileTextureType = new Guid("00000000-0000-0000-0001-000000000026");

    public static readonly Guid TurbulenceTextureType = new Guid("00000000-0000-0000-0001-000000000027");

    public static readonly Guid WavesTextureType = new Guid("00000000-0000-0000-0001-000000000028");

    public static readonly Guid WoodTextureType = new Guid("00000000-0000-0000-0001-000000000029");
  }
}
