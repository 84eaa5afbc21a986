/*
 * Implements the shared edge-length mesh command, which the collapse and select commands reuse by
 * presetting Mode. RunCommand asks for one mesh and hands it to a view model along with an empty
 * face-index list, the saved settings and the current Mode. The view model then shows a dialog or,
 * when scripted, command-line options. On success RunCommand saves the settings, takes the view
 * model's mode and dispatches it: collapse faces in place, add border display lines, copy or
 * extract the listed faces into new mesh objects, or sub-select them. ReportDetailsToUser prints
 * the matching count message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;

namespace Commands.Commands
{
    /// <summary>
    /// This class is the base class that extends a command and uses it for CollapseMeshFacesByEdgeLengthCommand
    /// and SelectMeshFacesByEdgeLengthCommand
    /// </summary>
    public class ExtractMeshFacesByEdgeLengthCommand : Command
    {
        /// <summary>
        /// See the static Mode property in the derived command classes.  For this command, it will be either
        /// CommandMode.Collapse or CommandMode.SelectFaces
        /// </summary>
        protected CommandMode Mode;

        /// <summary>
        /// The name of the command
        /// </summary>

        public override string EnglishName => LOC.COMMANDNAME("ExtractMeshFacesByEdgeLength");

        /// <summary>
        /// Because this command has different uses, this method will report back to the user the results
        /// depending on what the use was.
        /// </summary>
        /// <param name="count">The number of mesh faces modified</param>
        /// <param name="mode">How the mesh was modified.  This will be one of the static properties in the derived
        /// classes.</param>
        public static void ReportDetailsToUser(int count, CommandMode mode)
        {

            string str;
            // Each count from 0 to 9 has its own fixed sentence per mode, with singular wording
            // for 1. Extract, Collapse and CopyFaces get their own verbs, and every other mode,
            // SelectFaces included, falls to the Selected wording.
            switch (count)
            {
            case 0:
                switch (mode)
                {
                case CommandMode.Extract:
                    str = Localization.LocalizeString("Extracted 0 faces.", 249);
                    break;
                case CommandMode.Collapse:
                    str = Localization.LocalizeString("Collapsed 0 faces.", 311);
                    break;
                case CommandMode.CopyFaces:
                    str = Localization.LocalizeString("Copied 0 faces.", 573);
                    break;
                default:
                    str = Localization.LocalizeString("Selected 0 faces.", 623);
                    break;
                }
                break;
            case 1:
                switch (mode)
                {
                case CommandMode.Extract:
                    str = Localization.LocalizeString("Extracted 1 face.", 250);
                    break;
                case CommandMode.Collapse:
                    str = Localization.LocalizeString("Collapsed 1 face.", 312);
                    break;
                case CommandMode.CopyFaces:
                    str = Localization.LocalizeString("Copied 1 face.", 574);
                    break;
                default:
                    str = Localization.LocalizeString("Selected 1 face.", 624);
                    break;
                }
                break;
            case 2:
                switch (mode)
                {
                case CommandMode.Extract:
                    str = Localization.LocalizeString("Extracted 2 faces.", 251);
                    break;
                case CommandMode.Collapse:
                    str = Localization.LocalizeString("Collapsed 2 faces.", 313);
                    break;
                case CommandMode.CopyFaces:
                    str = Localization.LocalizeString("Copied 2 faces.", 575);
                    break;
                default:
                    str = Localization.LocalizeString("Selected 2 faces.", 625);
                    break;
                }
                break;
            case 3:
                switch (mode)
                {
                case CommandMode.Extract:
                    str = Localization.LocalizeString("Extracted 3 faces.", 252);
                    break;
                case CommandMode.Collapse:
                    str = Localization.LocalizeString("Collapsed 3 faces.", 314);
                    break;
                case CommandMode.CopyFaces:
                    str = Localization.LocalizeString("Copied 3 faces.", 576);
                    break;
                default:
                    str = Localization.LocalizeString("Selected 3 faces.", 626);
                    break;
                }
                break;
            case 4:
                switch (mode)
                {
                case CommandMode.Extract:
                    str = Localization.LocalizeString("Extracted 4 faces.", 275);
                    break;
                case CommandMode.Collapse:
                    str = Localization.LocalizeString("Collapsed 4 faces.", 315);
                    break;
                case CommandMode.CopyFaces:
                    str = Localization.LocalizeString("Copied 4 faces.", 577);
                    break;
                default:
                    str = Localization.LocalizeString("Selected 4 faces.", 627);
                    break;
                }
                break;
            case 5:
                switch (mode)
                {
                case CommandMode.Extract:
                    str = Localization.LocalizeString("Extracted 5 faces.", 276);
                    break;
                case CommandMode.Collapse:
                    str = Localization.LocalizeString("Collapsed 5 faces.", 316);
                    break;
                case CommandMode.CopyFaces:
                    str = Localization.LocalizeString("Copied 5 faces.", 578);
                    break;
                default:
                    str = Localization.LocalizeString("Selected 5 faces.", 628);
                    break;
                }
                break;
            case 6:
                switch (mode)
                {
                case CommandMode.Extract:
                    str = Localization.LocalizeString("Extracted 6 faces.", 277);
                    break;
                case CommandMode.Collapse:
                    str = Localization.LocalizeString("Collapsed 6 faces.", 317);
                    break;
                case CommandMode.CopyFaces:
                    str = Localization.LocalizeString("Copied 6 faces.", 579);
                    break;
                default:
                    str = Localization.LocalizeString("Selected 6 faces.", 629);
                    break;
                }
                break;
            case 7:
                switch (mode)
                {
                case CommandMode.Extract:
                    str = Localization.LocalizeString("Extracted 7 faces.", 278);
                    break;
                case CommandMode.Collapse:
                    str = Localization.LocalizeString("Collapsed 7 faces.", 318);
                    break;
                case CommandMode.CopyFaces:
                    str = Localization.LocalizeString("Copied 7 faces.", 580);
                    break;
                default:
                    str = Localization.LocalizeString("Selected 7 faces.", 630);
                    break;
                }
                break;
            case 8:
                switch (mode)
                {
                case CommandMode.Extract:
                    str = Localization.LocalizeString("Extracted 8 faces.", 279);
                    break;
                case CommandMode.Collapse:
                    str = Localization.LocalizeString("Collapsed 8 faces.", 319);
                    break;
                case CommandMode.CopyFaces:
                    str = Localization.LocalizeString("Copied 8 faces.", 581);
                    break;
                default:
                    str = Localization.LocalizeString("Selected 8 faces.", 631);
                    break;
                }
                break;
            case 9:
                switch (mode)
                {
                case CommandMode.Extract:
                    str = Localization.LocalizeString("Extracted 9 faces.", 280);
                    break;
                case CommandMode.Collapse:
                    str = Localization.LocalizeString("Collapsed 9 faces.", 320);
                    break;
                case CommandMode.CopyFaces:
                    str = Localization.LocalizeString("Copied 9 faces.", 582);
                    break;
                default:
                    str = Localization.LocalizeString("Selected 9 faces.", 632);
                    break;
                }
                break;
            // Counts of 10 or more, and any negative count, insert the number into a format
            // string; count 12 in Collapse mode prints Collapsed 12 faces.
            default:
                switch (mode)
                {
                case CommandMode.Extract:
                    str = string.Format(Localization.LocalizeString("Extracted {0} faces.", 281), count);
                    break;
                case CommandMode.Collapse:
                    str = string.Format(Localization.LocalizeString("Collapsed {0} faces.", 321), count);
                    break;
                case CommandMode.CopyFaces:
                    str = string.Format(Localization.LocalizeString("Copied {0} faces.", 583), count);
                    break;
                default:
                    str = string.Format(Localization.LocalizeString("Selected {0} faces.", 633), count);
                    break;
                }
                break;
            }
            // The message goes to the command-line history as one line.
            RhinoApp.WriteLine(str);
        }

        /// <summary>
        /// The faces to be worked on have been calculated.  Select them in the document
        /// </summary>
        /// <param name="doc">The active rhino document {Required}</param>
        /// <param name="obj">The selected mesh {Required}</param>
        /// <param name="facesToExtract">The faces to extract and select {Required}</param>
        /// <returns></returns>
        public static Result SelectMeshFaces(RhinoDoc doc, ObjRef obj, List<int> facesToExtract)
        {
            // An empty face list counts as failure, so nothing is selected or redrawn; the list
            // itself must not be null because its Count is read.
            if (null == doc || null == obj || 0 == facesToExtract.Count) 
                return Result.Failure;

            // A positive SelectSubObject result is treated as success. success starts at 1 so the
            // loop runs, and the first non-positive result stops it. With faces 4, 7 and 9, a zero
            // for face 7 leaves face 9 unselected and returns Failure, while face 4 stays
            // selected.
            var success = 1;

            for (int i = 0, count = facesToExtract.Count; 0 < success && i < count; i++)
            {
                // Addresses one face of the mesh object by its index, as a sub-object of that
                // object.
                var id = new ComponentIndex(ComponentIndexType.MeshFace, facesToExtract[i]);
                success = obj.Object().SelectSubObject(id, true, true, true);
            }

            // One redraw after the loop shows all the new sub-selections at once.
            doc.Views.Redraw();
            return 0 < success ? Result.Success : Result.Failure;
        }

        /// <summary>
        /// Collapses the mesh faces whose edges fall within the edge length parameters.
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        private Result CollapseFacesByEdgeLength(RhinoDoc doc, ObjRef obj, double maxEdgeLength)
        {
            if (null == doc || null == obj)
                return Result.Failure;

            var mesh = obj.Mesh();
            if (mesh == null) 
                return Result.Failure;

            // RunCommand has already updated SelectFacesBy from the view model before this call,
            // so it holds the user's latest choice. The return value is the number of faces
            // collapsed.
            var facesCollapsed = mesh.CollapseFacesByEdgeLength(SelectFacesBy, maxEdgeLength);

            // The document changes only when the mesh is still valid and at least one face
            // collapsed. Otherwise no message is printed, the object is left as it was and Failure
            // is returned.
            if (mesh.IsValid && 0 < facesCollapsed)
            {
                ReportDetailsToUser(facesCollapsed, Mode);

                // Replace swaps in the edited geometry under the same object id.
                doc.Objects.Replace(obj.ObjectId, mesh);
                doc.Views.Redraw();
                return Result.Success;
            }
            return Result.Failure;
        }

        /// <summary>
        /// Separate the given subset of faces out into a new mesh object.  We're trading
        /// efficiency of selection for this separation...
        /// </summary>
        /// <param name="doc">The active rhino document {Required}</param>
        /// <param name="obj">The selected mesh {Required}</param>
        /// <param name="facesToExtract">The faces to extract and select {Required}</param>
        /// <param name="mode">Mode determines the final output of the command {Required}</param>
        /// <param name="splitOutput">If true split the output mesh into pieces - otherwise just
        /// return the mesh</param>
        /// <returns></returns>
        public static Result ExtractMeshFaces(RhinoDoc doc, ObjRef obj, List<int> facesToExtract, CommandMode mode, bool splitOutput = false)
        {
            if (null == doc || null == obj || 0 == facesToExtract.Count)
                return Result.Failure;

            // New meshes reuse the source object's attributes, so they land on its layer with its
            // display settings.
            var attributes = obj.Object().Attributes;
            // A reference object's attributes are swapped for the document's defaults before
            // anything is added.
            if (obj.Object().IsReference)
            {
                attributes = doc.CreateDefaultAttributes();
            }

            var originalMesh = obj.Mesh();

            // Fails before any copy is made if the attributes or the source mesh are missing.
            if (attributes == null || originalMesh == null) 
                return Result.Failure;

            // Even when only copying faces, we're still going to take the original mesh apart
            // just in a different way than when we keep the faces.
            var extractedMesh = new Mesh();
            // The extracted mesh starts as a full copy of the source. The faces not chosen are
            // then deleted from it, leaving exactly the chosen ones.
            extractedMesh.CopyFrom(originalMesh);

            // Get the indices of the faces that we don't want, and tell the pieces of the original mesh
            // to delete those faces.
            facesToExtract.Sort();
            // The sort just above is what makes the BinarySearch below valid; it also reorders the
            // caller's list in place.
            var facesToRemove = new List<int>();

            for (int i = 0, count = originalMesh.Faces.Count;  i < count; i++)
            {
                // BinarySearch returns a negative value when i is not in the list. With 6 faces
                // and a list of 5, 1, 3 sorted to 1, 3, 5, faces 0, 2 and 4 are collected for
                // removal.
                if (0 > facesToExtract.BinarySearch(i))
                {
                    facesToRemove.Add(i);
                }
            }

            // Only the copy loses faces here; the source mesh is left alone until the mode check.
            extractedMesh.Faces.DeleteFaces(facesToRemove);

            if (CommandMode.CopyFaces != mode)
            {
                // When we're not just copying the faces, we need to modify the original mesh too - 
                // it should be the rest of the mesh we haven't extracted anything from.
                originalMesh.Faces.DeleteFaces(facesToExtract);
            }

            // Both meshes must be valid before anything is added or replaced; otherwise the
            // document is left untouched.
            if (originalMesh.IsValid && extractedMesh.IsValid)
            {
                // The reported count is the length of the requested index list.
                ReportDetailsToUser(facesToExtract.Count, mode);

                // Without splitting, all extracted faces form one new object; with splitting, each
                // disjoint piece becomes its own object. Every added object is selected.
                if (!splitOutput)
                {
                    var id = doc.Objects.AddMesh(extractedMesh, attributes);
                    doc.Objects.Select(id);
                }
                else
                {
                    var meshList = extractedMesh.SplitDisjointPieces();

                    for (int i = 0, count = meshList.Length; i < count; i++)
                    {
                        var id = doc.Objects.AddMesh(meshList[i], attributes);
                        doc.Objects.Select(id);
                    }
                }

                if (CommandMode.CopyFaces != mode)
                {
                    // The source object is replaced by the remaining faces only when faces were
                    // taken out of it; CopyFaces leaves it unchanged.
                    doc.Objects.Replace(obj.ObjectId, originalMesh);
                }

                doc.Views.Redraw();
            }
            return Result.Success;
        }

        #region setting properties

        /// <summary>
        /// Saved between runs. RunCommand stores true when the view model's GreaterThan value is
        /// nonzero, and false is returned until something is stored. Collapse passes this flag
        /// straight to the mesh.
        /// </summary>
        private bool SelectFacesBy
        {
            get
            {
                return Settings.GetBool("Select faces by", false);
            }
            set
            {
                Settings.SetBool("Select faces by", value);
            }
        }

        /// <summary>
        /// Saved between runs and given to the view model as its starting length; -1.0 is returned
        /// until a length has been stored.
        /// </summary>
        private double EdgeLength
        {
            get
            {
                return Settings.GetDouble("EdgeLength", -1.0);

            }
            set
            {
                Settings.SetDouble("EdgeLength", value);
            }
        }
        #endregion

        /// <summary>
        /// This is the main method of the command - get the mesh, select the faces that pass the filter,
        /// and do something with the selected faces.  It will either:
        ///     Extract the faces and put them into a new mesh (CommandMode.Extract) OR
        ///     Select the faces directly in the mesh (CommandMode.SelectFaces)
        /// </summary>
        /// <param name="doc">The active rhino document</param>
        /// <param name="mode">This determines how the command will be run - either scripted or interactively</param>
        /// <returns></returns>
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            Mesh mesh;
            ObjRef obj;

            var go = new GetObject();
            go.SetCommandPrompt(Localization.LocalizeString("Select mesh", 495));

            // Only mesh objects can be picked.
            go.GeometryFilter = ObjectType.Mesh;

            GetResult rc = go.Get();

            // Anything other than a picked object, such as Escape, ends the command with Cancel
            // before the document is touched.
            if (rc == GetResult.Object && 0 != go.Objects().Length)
            {
                obj = go.Object(0);
                if (obj == null) return Result.Failure;
                mesh = obj.Mesh();
                if (mesh == null)
                {
                    return Result.Failure;
                }

                // unselect the object so that we can see the results of the operation
                doc.Objects.UnselectAll();
                doc.Views.Redraw();
            }
            else
            {
                return Result.Cancel;
            }

            // Starts empty with room for every face. The view model receives this list, and its
            // contents afterwards decide which faces Extract, CopyFaces and SelectFaces act on.
            var facesSelected = new List<int>(mesh.Faces.Count);

            // Clears the prompt left by the mesh pick before the view model takes over.
            RhinoApp.SetCommandPrompt("");

            var facesBy = SelectFacesBy;

            // The view model starts from the current Mode, the saved Select faces by flag and the
            // saved edge length.
            var viewModel = new ExtractMeshFacesByEdgeLengthViewModel(doc, mesh, facesSelected, facesBy, Mode, EdgeLength);
            viewModel.UpdateView();

            // A scripted run gets command-line options; any other run gets the dialog.
            var result = (mode == RunMode.Scripted) ? viewModel.CommandLine() : viewModel.Dialog();

            // Settings are saved and the action runs only on Success, so a cancelled dialog leaves
            // the saved values and the document as they were.
            if (result == Result.Success)
            {
                SelectFacesBy = viewModel.GreaterThan != 0;
                EdgeLength = viewModel.EdgeLength;
                // The user may have switched modes in the view model; its mode replaces the field
                // and chooses the branch below.
                Mode = viewModel.Mode;

                switch (Mode)
                {
                    case CommandMode.Collapse:
                        result = CollapseFacesByEdgeLength(doc, obj, viewModel.EdgeLength);
                        break;
                    case CommandMode.Border:
                        // Border mode adds the view model's display lines using the picked
                        // object's attributes.
                        result = viewModel.AddDisplayLinesToDoc(obj.Object().Attributes);
                        break;
                    case CommandMode.Extract:
                    case CommandMode.CopyFaces:
                        // Both modes share one path, and ExtractMeshFaces checks the mode to
                        // decide whether the source loses the faces. Split output is not
                        // requested, so each result is a single mesh.
                        result = ExtractMeshFaces(doc, obj, facesSelected, Mode);
                        break;
                    case CommandMode.SelectFaces:
                        result = SelectMeshFaces(doc, obj, facesSelected);
                        break;
                    default:
                        // A mode outside these cases fails without changing the document.
                        result = Result.Failure;
                        break;
                }
            }

            return result;
        }
    }
}
