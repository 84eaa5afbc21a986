/*
 * Copies one optional geometry item across a 3D grid of translations whose step sizes come from
 * the edges of a box cell. SolveInstance reads the cell and three signed counts and turns the box
 * edges into step vectors. It then walks the grid with z outermost and x innermost, emitting one
 * translation per cell and a transformed duplicate of the geometry alongside it. The two output
 * lists have equal length, holding null geometry entries when no geometry is supplied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Types.Transforms;
using Rhino.Geometry;

namespace MassXForms
{
  public class Component_ArrayBox : GH_Component
  {
    public Component_ArrayBox()
      : base("Box Array", "ArrBox", "Create a box array of geometry.",
             "Transform", "Array")
    { }

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddGeometryParameter("Geometry", "G", "Base geometry", GH_ParamAccess.item);
      pManager.AddBoxParameter("Cell", "C", "3D Box array cell", GH_ParamAccess.item, new Box(Plane.WorldXY, new Interval(0, 10), new Interval(0, 5), new Interval(0, 2)));
      pManager.AddIntegerParameter("X Count", "X", "Number of elements in the array x-direction.", GH_ParamAccess.item, 4);
      pManager.AddIntegerParameter("Y Count", "Y", "Number of elements in the array y-direction.", GH_ParamAccess.item, 3);
      pManager.AddIntegerParameter("Z Count", "Z", "Number of elements in the array z-direction.", GH_ParamAccess.item, 2);
      // Geometry may be left empty; the component still outputs the grid of transforms.
      pManager[0].Optional = true;
    }

    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddGeometryParameter("Geometry", "G", "Arrayed geometry", GH_ParamAccess.list);
      pManager.AddTransformParameter("Transform", "X", "Transformation data", GH_ParamAccess.list);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      IGH_GeometricGoo geometry = null;
      DA.GetData(0, ref geometry);

      Box cell = Box.Unset;
      if (!DA.GetData(1, ref cell)) { return; }
      if (!cell.IsValid) { return; }

      int xCount = 0;
      int yCount = 0;
      int zCount = 0;
      if (!DA.GetData(2, ref xCount)) { return; }
      if (!DA.GetData(3, ref yCount)) { return; }
      if (!DA.GetData(4, ref zCount)) { return; }

      // Any zero count means an empty grid, so nothing is output.
      if (xCount == 0 || yCount == 0 || zCount == 0) { return; }

      var transforms = new List<GH_Transform>();
      var geometries = new List<IGH_GeometricGoo>();

      // Box corners 1, 3 and 4 lie one edge away from corner 0, so each vector spans the cell's
      // full size along one box axis; the default 10 x 5 x 2 cell on WorldXY gives (10,0,0),
      // (0,5,0) and (0,0,2).
      var corners = cell.GetCorners();
      var vecX = corners[1] - corners[0];
      var vecY = corners[3] - corners[0];
      var vecZ = corners[4] - corners[0];

      // A negative count flips its step direction and keeps its magnitude, so X = -4 yields four
      // copies stepping toward negative X.
      if (xCount < 0) { vecX.Reverse(); xCount = -xCount; }
      if (yCount < 0) { vecY.Reverse(); yCount = -yCount; }
      if (zCount < 0) { vecZ.Reverse(); zCount = -zCount; }

      for (int k = 0; k < zCount; k++)
      {
        for (int j = 0; j < yCount; j++)
        {
          for (int i = 0; i < xCount; i++)
          {
            // Item order is k*yCount*xCount + j*xCount + i; with the default counts 4, 3, 2 the
            // lists hold 24 entries, and i=2, j=1, k=1 is entry 18, a move of (20,5,2).
            var xform = new Translation(vecZ * k + vecY * j + vecX * i);
            transforms.Add(new GH_Transform(xform));

            if (geometry != null)
            {
              var dupe = geometry.DuplicateGeometry();
              dupe = dupe.Transform(xform.ToMatrix());
              geometries.Add(dupe);
            }
            else { geometries.Add(null); }
          }
        }
      }

      DA.SetDataList(0, geometries);
      DA.SetDataList(1, transforms);
    }

    public override GH_Exposure Exposure
    {
      get { return GH_Exposure.primary | GH_Exposure.obscure; }
    }

    public override Guid ComponentGuid
    {
      get { return new Guid("{9F6F954C-BA7B-4428-BF1E-1768CDFF666C}"); }
    }

    protected override System.Drawing.Bitmap Icon
    {
      get { return XformComponents.Properties.Resources.BoxArray_24x24; }
    }
  }
}
