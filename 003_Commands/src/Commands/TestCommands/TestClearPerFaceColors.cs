/*
 * Clears the per-face color overrides on one picked Brep, surface or SubD object. A filtered
 * GetObject returns a single object. Brep and SubD objects are handled in separate branches; each
 * blanks the PerFaceColor of every face, commits the edit to the document object and redraws the
 * views.
 */
using System.Drawing;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input.Custom;

namespace Commands.Commands.TestCommands
{
    [CommandStyle(Style.Hidden)]
    public class TestClearPerFaceColors : Command
    {
        public override string EnglishName => "TestClearPerFaceColors";

        protected override Result RunCommand(Rhino.RhinoDoc doc, RunMode mode)
        {
            using (var go = new GetObject())
            {
                go.SetCommandPrompt("Select surface");
                go.GeometryFilter = ObjectType.Surface | ObjectType.Brep | ObjectType.SubD;
                // The custom filter admits only objects whose runtime type is BrepObject,
                // SurfaceObject or SubDObject, which narrows what the geometry filter alone would
                // accept.
                go.SetCustomGeometryFilter((rhObject, geometry, componentIndex) => rhObject is BrepObject || rhObject is SurfaceObject || rhObject is SubDObject);
                go.Get();
                if (go.CommandResult() != Result.Success)
                    return go.CommandResult();

                var obj_ref = go.Objects();
                if (obj_ref == null || obj_ref.Length < 1)
                    return Result.Nothing;

                BrepObject brep_obj = obj_ref[0].Object() as BrepObject;
                if (null != brep_obj)
                {
                    Brep brep = brep_obj.BrepGeometry;
                    for (int i = 0; i < brep.Faces.Count; i++)
                        brep.Faces[i].PerFaceColor = Color.Empty;
                    // The edit is made on the geometry held by the object, so CommitChanges must
                    // push it into the document before the redraw can show it.
                    brep_obj.CommitChanges();
                    doc.Views.Redraw();
                }

                SubDObject subd_obj = obj_ref[0].Object() as SubDObject;
                if (null != subd_obj)
                {
                    SubD sub = subd_obj.Geometry as SubD;
                    foreach (var face in sub.Faces)
                    {
                        face.PerFaceColor = Color.Empty;
                    }
                    subd_obj.CommitChanges();
                    doc.Views.Redraw();
                }
                obj_ref[0].Dispose();
            }

            return Result.Success;
        }
    }
}
