// Stand-in for the host SDK's SimulatedTexture: a texture's stand-in for display (an image file and its mapping).
using System;

namespace Rhino.Render
{
  public class SimulatedTexture
  {
    public enum EnvironmentMappingModes
    {
      Automatic,
    }

    public SimulatedTexture() { }

    /// <summary>The simulation of a display texture: its image file.</summary>
    public SimulatedTexture(RhinoDoc doc, DocObjects.Texture texture)
    {
      Filename = texture?.FileName;
    }

    public string Filename { get; set; }

    public Geometry.Vector2d Repeat { get; set; } = new Geometry.Vector2d(1, 1);

    public double Rotation { get; set; }

    public TextureProjectionMode ProjectionMode { get; set; }

    public int MappingChannel { get; set; }

    public void SetMappingChannelAndProjectionMode(TextureProjectionMode projectionMode, int mappingChannel, EnvironmentMappingModes environmentMappingMode)
    {
      ProjectionMode = projectionMode;
      MappingChannel = mappingChannel;
    }

    /// <summary>A display texture of the simulation's image file.</summary>
    public DocObjects.Texture Texture() => new DocObjects.Texture { FileName = Filename };

    public SimulatedTexture(Rhino.RhinoDoc documentAssoc, object drdk_tex) { }
  }
}
