/*
 * Colors picked surface faces: the user selects faces of breps, surfaces or SubDs and then a
 * color, and each chosen face gets that per-face color. Picks are first grouped into a dictionary
 * keyed by object id, holding SubD face ids or brep face indices. Each object is then fetched and
 * committed once, however many of its faces were picked.
 */
using System.Collections.Generic;
using System.Drawing;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

namespace Commands.Commands.TestCommands
{
    [CommandStyle(Style.Hidden)]
    public class TestSetPerFaceColor : Command
    {
        public override string EnglishName => "TestSetPerFaceColor";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            using(var go = new GetObject())
            {
                go.SetCommandPrompt("Select faces");
                // SubSurface limits picks to individual faces rather than whole objects, and the
                // custom filter further limits them to brep, surface and SubD objects.
                go.GeometryAttributeFilter = GeometryAttributeFilter.SubSurface;
                go.GeometryFilter = ObjectType.Surface | ObjectType.SubD;
                go.SetCustomGeometryFilter((rhObject, geometry, componentIndex) =>
                {
                    return rhObject is BrepObject || rhObject is SurfaceObject || rhObject is SubDObject;
                });
                go.ProxyBrepFromSubD = false; // To avoid getting proxy Brep(converted from SubD) objects.
                // Requires at least one face and sets no upper limit; a cancel or any other
                // non-success result is passed straight back.
                go.GetMultiple(1, 0);
                if (go.CommandResult() != Result.Success)
                    return go.CommandResult();

                var objRefs = go.Objects();
                // Returns Nothing if the pick produced no references.
                if (objRefs == null || objRefs.Length < 1)
                    return Result.Nothing;

                // Set face color
                var color = Color.Black;
                // Black is the starting color; cancelling the color prompt returns its result
                // without changing anything.
                var rc = RhinoGet.GetColor("Color", false, ref color);
                if (rc != Result.Success)
                    return rc;

                // Example: faces 0 and 2 of one brep plus SubD face id 7 give {brepId: [0, 2],
                // subdId: [7]}; both kinds are stored as uint so one dictionary serves both.
                var selFacesBBObject = new Dictionary<System.Guid, List<uint>>();
                for (var i = 0; i < objRefs.Length; i++)
                {
                    // Each ObjRef is disposed once its face has been read.
                    using (var objRef = objRefs[i])
                    {
                        var objectId = objRef.ObjectId;
                        var subdFace = objRef.SubDFace();
                        if (subdFace != null)
                        {
                            // SubDFace implements Id(uint), not Index.
                            var faceId = subdFace.Id;
                            if (!selFacesBBObject.ContainsKey(objectId))
                                selFacesBBObject.Add(objectId, new List<uint>());
                            selFacesBBObject[objectId].Add(faceId);
                        }
                        else
                        {
                            // Non-SubD picks are read as brep faces; a pick that yields neither is
                            // skipped.
                            var face = objRef.Face();
                            if (face != null)
                            {
                                // BrepFace implements FaceIndex(int)
                                var faceIndex = (uint)face.FaceIndex;
                                if (!selFacesBBObject.ContainsKey(objectId))
                                    selFacesBBObject.Add(objectId, new List<uint>());
                                selFacesBBObject[objectId].Add(faceIndex);
                                face.Dispose();
                            }
                        }
                    }
                }

                // enumerate the BrepObjects in the dictionary
                foreach (var objIdBbFacesPair in selFacesBBObject)
                {
                    // An object that can no longer be found is neither a BrepObject nor a
                    // SubDObject, so it is skipped.
                    var rhinoObject = doc.Objects.Find(objIdBbFacesPair.Key);
                    var brepObject = rhinoObject as BrepObject;
                    var subDObject = rhinoObject as SubDObject;
                    if (brepObject != null)
                    {
                        // Faces are edited on the object's brep geometry, and CommitChanges writes
                        // the change back to the document object.
                        var tempBrep = brepObject.BrepGeometry;
                        for (var j = 0; j < objIdBbFacesPair.Value.Count; j++)
                        {
                            var faceIndex = (int)objIdBbFacesPair.Value[j];
                            tempBrep.Faces[faceIndex].PerFaceColor = color;
                        }
                        rhinoObject.CommitChanges();
                    }
                    if (subDObject != null)
                    {
                        var subdType = subDObject.Geometry as SubD;
                        for (var j = 0; j < objIdBbFacesPair.Value.Count; j++)
                        {
                            var faceId = objIdBbFacesPair.Value[j];
                            // SubD faces are looked up by id; an id with no matching face is
                            // skipped.
                            var face = subdType.Faces.Find(faceId);
                            if (face != null)
                            {
                                face.PerFaceColor = color;
                            }
                        }
                        subDObject.CommitChanges();
                    }
                }
                // One redraw after all objects are committed.
                doc.Views.Redraw();
            }
            return Result.Success;
        }
    }
}
