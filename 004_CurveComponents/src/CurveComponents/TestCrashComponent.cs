/*
 * Defines a component, hidden from the toolbar, whose Boolean input, when true, finds a mesh
 * object's id in the active Rhino document and applies 100 box texture mappings to it from a
 * Parallel.For loop. Nothing is output.
 */
using System;

using Grasshopper.Kernel;
using Rhino.DocObjects;
using Rhino.Geometry;
using System.Threading.Tasks;
using Grasshopper;
using Rhino.Render;

// ReSharper disable All

namespace CurveComponents
{
  [System.Runtime.InteropServices.Guid("F3C769FD-AA9B-4695-A1CE-3AD4C53D1440")]
  public class TestCrashComponent : GH_Component
  {
    public TestCrashComponent() : base("Test Crash", "Test Crash", "Test crashing of GH", "Display", "Test")
    {
    }

    /// <summary>
    /// The component id is read from the Guid attribute on the class.
    /// </summary>
    public override Guid ComponentGuid => base.GetType().GUID;

    public override GH_Exposure Exposure => GH_Exposure.hidden;

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
          pManager.AddBooleanParameter("Crash", "C", "crash", GH_ParamAccess.item, false);
    }

    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
          bool crash = false;
          // Nothing runs unless the input is read and set to true.
          if (DA.GetData(0, ref crash) && crash)
          {
              var meshes =
                Instances.ActiveRhinoDoc.Objects.GetObjectsByType<MeshObject>();
              var id = Guid.Empty;
              // After the loop, id holds the last mesh object enumerated, or Guid.Empty when the
              // document has no meshes.
              foreach (var m in meshes)
              {
                  id = m.Id; // grab the last mesh in the loop
              }

              Parallel.For(0, 100, i =>
              {
                  Plane p = Plane.WorldXY;
                  // The y and z ranges grow with the iteration index: for i = 3 they are 0..13 and
                  // 0..16.
                  var texMap = TextureMapping.CreateBoxMapping(p, new Interval(0, 10),
                    new Interval(0, 10 + i), new Interval(0, 10 + 2 * i), true);
                  // Each iteration passes its mapping as channel 1 of the same object, while the
                  // other iterations do the same.
                  Instances.ActiveRhinoDoc.Objects.ModifyTextureMapping(id, 1, texMap);
              });
          }
      }
  }
}
