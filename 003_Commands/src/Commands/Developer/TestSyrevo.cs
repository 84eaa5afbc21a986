using System;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.DocObjects;
using System.Collections.Generic;
using System.Linq;

namespace Commands.Commands.Developer
{
  [CommandStyle(Style.ScriptRunner)]
  public class TestSyrevo : Command
  {
    public override string EnglishName => "TestSyrevo";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      try
      {
        ObjRef obj_ref;
        var rc = RhinoGet.GetOneObject("Select surface/polysurface to extract infinite region.", false, ObjectType.Surface | ObjectType.Brep, out obj_ref);
        if (rc == Result.Success)
        {
          Brep brep = null;

          // Surfaces and polysurfaces are converted to a Brep so region topology can be queried.
          if (obj_ref.Geometry().HasBrepForm)
          {
            brep = Brep.TryConvertBrep(obj_ref.Geometry());
            if (brep != null)
            {
              // Existing region topology is destroyed so GetRegions works from freshly built
              // topology.
              if (brep.HasRegionTopology)
                brep.DestroyRegionTopology();

              Brep new_brep = null;

              var rhinoRegions = brep.GetRegions();
              foreach (var rhinoRegion in rhinoRegions)
              {
                // Only the first infinite region is used; finite regions are ignored.
                if (!rhinoRegion.IsFinite)
                {
                  new_brep = SyrevoUtilities.GetBoundaryBrepFromRegion(rhinoRegion, doc.ModelAbsoluteTolerance);
                  break;
                }
              }

              // Success only when a brep was produced and added. Every other path, exceptions
              // included, ends in Failure.
              if (new_brep != null && doc.Objects.AddBrep(new_brep) != Guid.Empty)
              {
                return Result.Success;
              }
            }
          }
        }
      }
      catch (Exception exception)
      {
        RhinoApp.WriteLine(string.Format("Failed command, {0}, because {1}", EnglishName, exception.Message));
      }
      return Result.Failure;
    }
  }

  internal static class SyrevoUtilities
  {
    /// <summary>
    /// Returns the region's boundary with normals outward by default, or inward when outwardNormals
    /// is false. Returns null for a null region. The result is not always a solid when the region
    /// can't be sealed.
    /// </summary>
    public static Brep GetBoundaryBrepFromRegion(BrepRegion rhinoRegion, double tol, bool outwardNormals = true)
    {
      if (rhinoRegion == null)
        return null;

      //Get the boundary Brep of the region, if its closed and has a manifold edges and is a solid. 
      var regionBrep = rhinoRegion.BoundaryBrep();

      //If the above checks fail, try and dup faces from the unbounded region, join the faces together and check again.
      if (regionBrep == null || !regionBrep.IsValid || !regionBrep.IsSolid || !regionBrep.IsManifold)
      {
        // A manifold brep with exactly two regions (one infinite, one finite) encloses a single
        // volume, so the brep itself serves as the boundary.
        if (rhinoRegion.Brep.IsManifold && (rhinoRegion.Brep.GetRegions().Length == 2))
        {
          regionBrep = rhinoRegion.Brep;
        }
        else
        {
          var dupFacesList = new List<Brep>();

          //This next section is for not so well formed infinite regions.
          //Infinte regions are made up by "TopologySides" and not "BrepFaces".
          var topologySides = rhinoRegion.GetFaceSides();
          foreach (var topologySide in topologySides)
          {
            dupFacesList.Add(topologySide.Face.DuplicateFace(true));
          }

          // Joining can give one brep, several, or none. Several are merged into one; none leaves
          // regionBrep unchanged.
          var breps = Brep.JoinBreps(dupFacesList, tol);
          if (breps.Count() == 1)
          {
            regionBrep = breps[0];
          }

          else if (breps.Count() > 1)
          {
            regionBrep = Brep.MergeBreps(breps, tol);
          }
        }
      }

      //If after all the checks and steps above we have our sealed region brep, check and potentially flip normals based on user input.
      if (regionBrep != null && regionBrep.IsSolid)
      {
        // Flips only when the orientation opposes the requested direction. Unknown or unset
        // orientations are left as they are.
        if ((outwardNormals && regionBrep.SolidOrientation == BrepSolidOrientation.Inward) || (!outwardNormals && regionBrep.SolidOrientation == BrepSolidOrientation.Outward))
        {
          regionBrep.Flip();
        }
      }
      return regionBrep;
    }
  }
}
