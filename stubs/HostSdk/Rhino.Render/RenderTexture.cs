// Stand-in for the host SDK's RenderTexture: a render content of the texture kind, with its mapping (projection,
// repeat, rotation). Evaluating and rasterising textures is the renderer's work, which answers as a failed call.
using System;

namespace Rhino.Render
{
  public class RenderTexture : RenderContent
  {
    public enum TextureGeneration
    {
      Allow,
      Disallow,
      Skip,
    }

    public enum TextureEvaluatorFlags
    {
      Normal,
      DisableLocalMapping,
    }

    public enum eLocalMappingType
    {
      Enabled,
      lmt_3d,
    }

    TextureProjectionMode m_projection_mode;
    Geometry.Vector3d m_repeat = new Geometry.Vector3d(1, 1, 1);
    Geometry.Vector3d m_rotation;

    public TextureProjectionMode GetProjectionMode() => m_projection_mode;

    /// <summary>The mapping channel the texture reads when its projection is by mapping channel.</summary>
    public int GetMappingChannel() => m_mapping_channel;

    int m_mapping_channel = 1;

    public void SetProjectionMode(TextureProjectionMode value, ChangeContexts changeContext) => m_projection_mode = value;

    public Geometry.Vector3d GetRepeat() => m_repeat;

    public void SetRepeat(Geometry.Vector3d value, ChangeContexts changeContext) => m_repeat = value;

    public Geometry.Vector3d GetRotation() => m_rotation;

    public void SetRotation(Geometry.Vector3d value, ChangeContexts changeContext) => m_rotation = value;

    public eLocalMappingType GetLocalMappingType() => eLocalMappingType.Enabled;

    public bool IsImageBased() => GetType().GetCustomAttributes(typeof(CustomRenderContentAttribute), false) is CustomRenderContentAttribute[] a && a.Length > 0 && a[0].ImageBased;

    public virtual (int, int, int)? PixelSize2 => null;

    /// <summary>The texture's simulation for display: a new one that SimulateTexture fills in.</summary>
    public SimulatedTexture SimulatedTexture(TextureGeneration tg)
    {
      var simulation = new SimulatedTexture();
      SimulateTexture(ref simulation, tg, -1, null);
      return simulation;
    }

    public virtual void SimulateTexture(ref SimulatedTexture simulation, TextureGeneration tg, int size, DocObjects.RhinoObject obj) { }

    public virtual TextureEvaluator CreateEvaluator(TextureEvaluatorFlags flags) => null;

    public bool GenerateTextureSimulation(ref System.Drawing.Bitmap bitmap, TextureEvaluatorFlags flags) => false;

    public bool SaveAsImage(string fileName, int width, int height, int depth) => false;

    public void GraphInfo(ref TextureGraphInfo info) { }

    public void SetGraphInfo(TextureGraphInfo info) { }

    public static RenderTexture NewBitmapTexture(SimulatedTexture texture, RhinoDoc doc) => null;

    public void PixelSize(out int width, out int height, out int depth) { width = default; height = default; depth = default; }
  }
}
