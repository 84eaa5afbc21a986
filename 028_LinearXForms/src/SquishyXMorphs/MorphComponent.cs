using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Grasshopper.Kernel.Parameters;
using Rhino;
using Grasshopper.GUI;
using Rhino.Geometry.Morphs;
using Grasshopper.GUI.Canvas;

namespace SquishyXMorphs
{
  /// <summary>
  /// Abstract base class for all morph components.
  /// </summary>
  public abstract class MorphComponent : GH_Component
  {
    /// <summary>
    /// Every morph component is placed in the Transform tab, Morph panel.
    /// </summary>
    protected MorphComponent(string name, string nickname, string description)
      : base(name, nickname, description, "Transform", "Morph")
    { }

    public override GH_Exposure Exposure
    {
      get { return GH_Exposure.secondary | GH_Exposure.obscure; }
    }

    /// <summary>
    /// Sends a space morph off to the geometry's Duplicate method to get morphed.
    /// Each subclass should handle all its Grasshopper API before calling this method.
    /// </summary>
    /// <param name="morph">Space morph created in subclass</param>
    /// <param name="geometry">Morph geometry</param>
    /// <param name="rigid">"Is this a rigid transformation?"</param>
    public IGH_GeometricGoo SolveInstanceHelper(SpaceMorph morph, IGH_GeometricGoo geometry, bool rigid)
    {
      // Stays null when the morph or the geometry is null, so the output is then null.
      IGH_GeometricGoo GG = null;
      if (morph != null && geometry != null)
      {
        if (rigid)
        {
          // get the bounding box center for the plane
          var bbox = geometry.GetBoundingBox(new Transform(1.0));
          var plane = Plane.WorldXY;
          plane.Origin = bbox.Center;

          // get the deformed version of the plane
          var plane2 = plane;
          // If the plane cannot be morphed, the same plane is kept, so the rigid result is an
          // unchanged copy.
          if (!morph.Morph(ref plane2))
          {
            plane2 = plane;
          }

          // calculate the transform from the unmoved plane to the deformed plane, and apply to the geometry
          var xform = Transform.PlaneToPlane(plane, plane2);
          GG = geometry.DuplicateGeometry().Transform(xform);
        }
        else
        {
          GG = geometry.DuplicateGeometry().Morph(morph);
        }
      }
      return GG;
    }

    /// <summary>
    /// Insert a "Rigid" boolean into place for geometry morphers. This is used for backwards compatability upgrade.
    /// </summary>
    /// <param name="reader">The reader to modify before execution.</param>
    /// <param name="index">The index of the rigid switch.</param>
    protected static void EnsureRigidInputData(GH_IO.Serialization.GH_IReader reader, int index)
    {
      if (reader.ChunkExists("param_input", index)) { return; }

      var chunk = reader as GH_IO.Serialization.GH_Chunk;
      // Only a writable chunk can receive new children; other readers are left as they are.
      if (chunk == null) { return; }

      var input = chunk.CreateChunk("param_input", index);
      input.SetInt32("SourceCount", 0);
      var data = input.CreateChunk("PersistentData");
      data.SetInt32("Count", 1);
      var branch = data.CreateChunk("Branch", 0);
      branch.SetInt32("Count", 1);
      branch.SetString("Path", "{0}");
      branch.CreateChunk("Item", 0).SetBoolean("boolean", false);
    }

  }
}
