/*
 * Lets the user pick seed faces on one or more meshes and grows each seed into a region of
 * connected faces, then selects, extracts or outlines that region. The region grows either by the
 * angle between neighbouring face normals or by plain connectivity. A per-mesh record keeps two
 * face-indexed flag arrays: the faces the user picked and the faces derived from them. A pick or a
 * property change ends in UpdateView, which clears and rebuilds the derived flags from the picks,
 * updates the prompt count and redraws the highlight lines. After the dialog or the command-line
 * loop finishes, SelectResultsInDoc or AddResultsToDoc applies the highlighted faces to the
 * document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.UI;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.DocObjects;

using Eto.Forms;
using Eto.Drawing;

namespace Commands.Commands
{
    /// <summary>
    /// Tracks one picked mesh. Both arrays are sized to the mesh's face count at construction and
    /// indexed by face index: the selected array holds the user's seed faces and the highlighted
    /// array holds the region grown from them.
    /// </summary>
    class mesh_face_status
    {
        /// <summary>
        /// The selected mesh
        /// </summary>
        public ObjRef m_objref;
        /// <summary>
        /// mesh face indexes that are user selected
        /// </summary>
        public bool[] m_selected_face_indexes;
        /// <summary>
        /// mesh face indexes that are to be extraced or selected
        /// </summary>
        public bool[] m_highlighted_face_indexes;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="objref">ObjRef of the selected mesh</param>
        internal mesh_face_status(ObjRef objref)
        {            
            m_objref = objref;
            Mesh m = m_objref.Mesh();
            // If the reference no longer yields a mesh, both arrays stay null and IsValid reports
            // false.
            if (null != m)
            {
                m_selected_face_indexes = new bool[m.Faces.Count]; // all false
                m_highlighted_face_indexes = new bool[m.Faces.Count];
            }
        }

        /// <summary>
        /// Holds only while the mesh resolves and both arrays still match its face count, so a mesh
        /// whose face count changed since construction fails here and callers skip it rather than
        /// index past its arrays.
        /// </summary>
        public bool IsValid()
        {
            Mesh m = m_objref.Mesh();
            if (null == m)
                return false;

            if (null == m_selected_face_indexes || null == m_highlighted_face_indexes)
                return false;

            if (m.Faces.Count != m_selected_face_indexes.Length)
                return false;

            if (m.Faces.Count != m_highlighted_face_indexes.Length)
                return false;

            return true;
        }

        /// <summary>
        /// Selects the face
        /// </summary>
        /// <param name="idx">face index</param>
        /// <returns>true if succeeded</returns>
        public bool SelectFace(int idx)
        {
            // An index outside the array is ignored and reported as false instead of throwing.
            if (0 <= idx && m_selected_face_indexes.Length > idx)
            {
                m_selected_face_indexes[idx] = true;
                return true;
            }
            return false;
        }

        internal Mesh Mesh()
        {
            return m_objref.Mesh();
        }

        /// <summary>
        /// Collects highlighted face indexes in ascending order; for example, flags [F,T,F,T] give
        /// [1,3].
        /// </summary>
        internal List<int> HighlightedFaces()
        {
            var length = m_highlighted_face_indexes.Length;
            var list = new List<int>(length);
            for (int fi = 0; fi < length; fi++)
            {
                if (m_highlighted_face_indexes[fi])
                {
                    list.Add(fi);
                }
            }

            return list;
        }

        /// <summary>
        /// Builds a new list of seed indexes in ascending order, which MakeFaceList then expands
        /// one by one.
        /// </summary>
        internal List<int> SelectedFaces()
        {
            var length = m_selected_face_indexes.Length;
            var list = new List<int>(length);
            for (int fi = 0; fi < length; fi++)
            {
                if (m_selected_face_indexes[fi])
                    list.Add(fi);
            }

            return list;
        }

        /// <summary>
        /// Counts the derived flags of this mesh only; the view model sums these across meshes for
        /// the prompt.
        /// </summary>
        internal int HilightedFaceCount()
        {
            var length = m_highlighted_face_indexes.Length;
            var cnt = 0;
            for (int fi = 0; fi < length; fi++)
            {
                if (m_highlighted_face_indexes[fi])
                    cnt++;
            }

            return cnt;
        }

        /// <summary>
        /// Clears only the derived flags, so the seed selection survives and the region can be
        /// regrown with new settings.
        /// </summary>
        public void ResetHighlights()
        {
            var length = m_highlighted_face_indexes.Length;
            for (int fi = 0; fi < length; fi++)
            {
                m_highlighted_face_indexes[fi] = false;
            }
        }
    };


    /// <summary>
    /// Exposes the command's options as bindable properties for both the dialog and the
    /// command-line loop, and keeps the list of picked meshes; m_hilights draws the highlighted
    /// faces in the viewports while it is enabled.
    /// </summary>
    class ExtractConnectedMeshFacesViewModel : ViewModel
    {
        private readonly ExtractConnectedMeshFacesDlg m_dlg;
        private readonly RhinoDoc m_doc;
        /// <summary>
        /// Holds one entry per distinct mesh object, matched by ObjectId in EditFaceSelection.
        /// </summary>
        private readonly List<mesh_face_status> m_mesh_array;
        private List<PickedFace> m_picked_faces;
        private readonly HilightMesh m_hilights = new HilightMesh();

        /// <summary>
        /// Marks the picked component as a seed. A mesh-face pick marks faceIdx itself, while an
        /// ngon pick treats faceIdx as an ngon index and marks every face of that ngon. Returns 1
        /// when the component type was handled, and 0 for other types or when the mesh or ngon
        /// cannot be resolved.
        /// </summary>
        private Int32 SelectFaces(mesh_face_status mfs, ObjRef objref, int faceIdx)
        {
            ComponentIndex ci = objref.GeometryComponentIndex;
            if (ComponentIndexType.MeshFace == ci.ComponentIndexType)
            {
                mfs.SelectFace(faceIdx);
                return 1;
            }

            if (ComponentIndexType.MeshNgon == ci.ComponentIndexType)
            {
                Mesh m = objref.Mesh();
                if (null == m)
                    return 0;

                MeshNgon ngon = m.Ngons[faceIdx];
                if (null == ngon)
                    return 0;

                var count = ngon.FaceCount;
                for (int fi = 0; fi < count; fi++)
                {
                    mfs.SelectFace((int)ngon.FaceIndexList()[fi]);
                }
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// Adds seeds to the existing record for this object, or creates a record for a new object
        /// and keeps it only if it is valid. The clicked index and object are then passed on so
        /// MakeFaceList can detect a click on a face that was already highlighted.
        /// </summary>
        public void EditFaceSelection(ObjRef objref, int faceIdx)
        {
            bool found = false;
            foreach (var mfs in m_mesh_array)
            {
                if (objref.ObjectId == mfs.m_objref.ObjectId)
                {
                    found = true;
                    SelectFaces(mfs, objref, faceIdx);
                }
            }
            if (!found)
            {
                mesh_face_status mfs = new mesh_face_status(objref);
                if (mfs.IsValid())
                {
                    SelectFaces(mfs, objref, faceIdx);
                    m_mesh_array.Add(mfs);
                }
            }
            UpdateView(faceIdx, objref);
        }

        /// <summary>
        /// Stores the initial options straight into the backing fields, so no change notification
        /// fires before the handler below is attached.
        /// </summary>
        public ExtractConnectedMeshFacesViewModel(RhinoDoc doc, double angleBetweenDegrees, bool wholeDisjointParts, bool joinOutput, int selectFacesBy, CommandMode mode)
        {
            this.m_b_joinoutput = joinOutput;
            this.m_b_wholedisjoint = wholeDisjointParts;
            this.m_angle_between_degrees = angleBetweenDegrees;
            this.m_select_faces_by = selectFacesBy;
            this.m_mode = mode;
            m_doc = doc;
            m_mesh_array = new List<mesh_face_status>();
            m_picked_faces = new List<PickedFace>();            
            // The dialog gets a step value derived from the starting angle, and it binds to this
            // view model through DataContext.
            double inc = ExtractMeshFacesByEdgeLengthViewModel.GetIncrement(this.AngleBetweenDegrees);

            m_dlg = new ExtractConnectedMeshFacesDlg(inc, mode)
            {
                DataContext = this
            };

            // Calls UpdateView with its defaults, so a property change regrows all regions without
            // the toggle-off check that a click can trigger.
            PropertyChanged += (sender, e) =>
            {
                UpdateView();
            };
        }

        private CommandMode m_mode;
        public CommandMode Mode
        {
            get { return m_mode; }
            set { SetProperty(value, ref m_mode, "Mode"); }
        }

        private double m_angle_between_degrees;
        public double AngleBetweenDegrees
        {
            get { return m_angle_between_degrees; }
            set { SetProperty(value, ref m_angle_between_degrees, "AngleBetweenDegrees"); }
        }

        /// <summary>
        /// Selects the growth rule. 0 and 1 are angle modes, passed to GetConnectedFaces with
        /// "greater than" set when the value is not 0; 2 or more ignores angles and uses
        /// connectivity.
        /// </summary>
        private int m_select_faces_by;
        public int SelectFacesBy
        {
            get { return m_select_faces_by; }
            set { SetProperty(value, ref m_select_faces_by, "SelectFacesBy"); }
        }

        /// <summary>
        /// Read only in connectivity mode without WholeDisjoint, where it is passed to
        /// GetConnectedFacesToEdges.
        /// </summary>
        private bool m_b_nonmanifold;
        public bool Nonmanifold
        {
            get { return m_b_nonmanifold; }
            set { SetProperty(value, ref m_b_nonmanifold, "Nonmanifold"); }
        }

        /// <summary>
        /// In connectivity mode, true takes every face connected to the seed instead of using
        /// GetConnectedFacesToEdges.
        /// </summary>
        private bool m_b_wholedisjoint;
        public bool WholeDisjoint
        {
            get { return m_b_wholedisjoint; }
            set { SetProperty(value, ref m_b_wholedisjoint, "WholeDisjoint"); }
        }

        /// <summary>
        /// Passed inverted to ExtractMeshFaces.
        /// </summary>
        private bool m_b_joinoutput;
        public bool JoinOutput
        {
            get { return m_b_joinoutput; }
            set { SetProperty(value, ref m_b_joinoutput, "JoinOutput"); }
        }

        /// <summary>
        /// Sums the total face count of all tracked meshes, not the number of selected faces.
        /// </summary>
        private int FaceCount()
        {
            var cnt = 0;
            foreach (var mfs in m_mesh_array)
            {
                cnt += (mfs.m_selected_face_indexes.Length);
            }
            return cnt;
        }

        private int HilightedFaceCount()
        {
            var cnt = 0;
            foreach (var mfs in m_mesh_array)
            {
                cnt += mfs.HilightedFaceCount();
            }
            return cnt;
        }

        /// <summary>
        /// Process the selected faces - expand that by connectedness and mark the expanded list as highlighted
        /// </summary>
        /// <param name="selectedFace">If the last face selection operation was by edit, this is the index of the changed face's</param>
        /// <param name="obj">If the last face selection operation was by edit, this is the ObjRef of the associated mesh</param>
        private void MakeFaceList(int selectedFace, ObjRef obj=null)
        {
            if (null == m_mesh_array)
                return;

            // Rebuilds each mesh's highlights from scratch: clear the derived flags, grow every
            // seed, then mark the union of the grown faces.
            var mesh_count = m_mesh_array.Count;
            for (int mi = 0; mi < mesh_count; mi++)
            {
                bool b_was_selected = false;
                // Must be read before ResetHighlights below clears the flags. It is true only for
                // the mesh that was clicked, and only when the clicked face was already
                // highlighted before this click.
                if (0 <= selectedFace && m_mesh_array[mi].m_highlighted_face_indexes.Length > selectedFace && null!=obj && m_mesh_array[mi].m_objref.ObjectId==obj.ObjectId && m_mesh_array[mi].m_highlighted_face_indexes[selectedFace])
                {
                    b_was_selected = true;
                }
                m_mesh_array[mi].ResetHighlights();
                var selected = m_mesh_array[mi].SelectedFaces();
                var number_of_selected = selected.Count;
                var expanded = new List<int>();
                for (int sfi = 0; sfi < number_of_selected; sfi++)
                {
                    int[] idxs;
                    // The angle modes convert degrees to radians; for example, 30 degrees becomes
                    // about 0.5236.
                    Mesh m = m_mesh_array[mi].m_objref.Mesh();
                    if (null != m)
                    {
                        if (SelectFacesBy < 2)
                        {
                            idxs =
                                m.Faces.GetConnectedFaces(selected[sfi], AngleBetweenDegrees * (Math.PI / 180.0), (SelectFacesBy != 0));
                        }
                        else
                        {
                            if (WholeDisjoint)
                            {
                                idxs = m.Faces.GetConnectedFaces(selected[sfi]);
                            }
                            else
                            {
                                // Find faces connected up to the edges, optionally stopping at non-manifold edges
                                idxs = m.Faces.GetConnectedFacesToEdges(selected[sfi], Nonmanifold);
                            }
                        }

                        // Example: seed 5 grew to {5,6,7} and the user clicks 7, which
                        // EditFaceSelection has already made a seed. For seed 5 the result
                        // contains 5 and 7 once each, so count is 2, 5 is unselected and its
                        // region is skipped. For seed 7 both tests match the same entry, again
                        // giving 2. The region vanishes, so clicking a highlighted face toggles it
                        // off.
                        if (b_was_selected)
                        {
                            // If the index is in both lists (ie, it was selected before the op and it was encountered twice
                            // by the op, chances are that it was hit once but it started out selected, so we don't extract it
                            int num_idxs = idxs.Length;
                            int count = 0;
                            for (int je = 0; je < num_idxs; je++)
                            {
                                if (selected[sfi] == idxs[je])
                                    count++;
                                if (selectedFace == idxs[je])
                                    count++;
                            }
                            if (2 == count)
                            {
                                // Only the seed flag is cleared; the loop iterates over the list
                                // copied earlier by SelectedFaces, so it continues unaffected.
                                m_mesh_array[mi].m_selected_face_indexes[selected[sfi]] = false;
                                continue;
                            }
                        }
                        expanded.AddRange(idxs);
                    }
                }

                // Sorting groups duplicates from overlapping regions, so each index is written
                // once; for example, [3,1,3] becomes [1,3,3] and marks faces 1 and 3.
                expanded.Sort();
                int count_expanded = expanded.Count;
                int last = -1;
                for (int ei = 0; ei < count_expanded; ei++)
                {
                    if (last != expanded[ei])
                    {
                        last = expanded[ei];
                        m_mesh_array[mi].m_highlighted_face_indexes[expanded[ei]] = true;
                    }
                }
            }
        }

        /// <summary>
        /// Skips invalid meshes and stops at the first mesh whose selection does not return
        /// Success, returning that result.
        /// </summary>
        public Result SelectResultsInDoc()
        {
            if (null == m_mesh_array)
                return Result.Failure;

            Result rc = Result.Success;
            var count = m_mesh_array.Count;
            for (int mi = 0; mi < count && Result.Success==rc; mi++)
            {
                if (m_mesh_array[mi].IsValid())
                {
                    rc = ExtractMeshFacesByEdgeLengthCommand.SelectMeshFaces(m_doc, m_mesh_array[mi].m_objref, m_mesh_array[mi].HighlightedFaces());
                }
            }

            return rc;
        }

        /// <summary>
        /// In Border mode, turns each mesh's highlighted faces into lines and adds them to the
        /// document; a reference object gets the document's default attributes instead of its own.
        /// Other modes extract the faces. The loop stops at the first result that is not Success.
        /// </summary>
        public Result AddResultsToDoc()
        {
            if (null == m_mesh_array)
                return Result.Failure;

            Result rc = Result.Success;
            var count = m_mesh_array.Count;
            for (int mi = 0; mi < count && Result.Success==rc; mi++)
            {
                if (m_mesh_array[mi].IsValid())
                {
                    if (CommandMode.Border == Mode)
                    {
                        m_hilights.MakeFaceLines(m_mesh_array[mi].Mesh(), m_mesh_array[mi].HighlightedFaces(), Mode);
                        ObjectAttributes attr = m_mesh_array[mi].m_objref.Object().Attributes;
                        if (m_mesh_array[mi].m_objref.Object().IsReference)
                        {
                            attr = m_doc.CreateDefaultAttributes();
                        }
                        rc = ExtractMeshFacesByDraftAngleViewModel.AddDisplayLinesToDoc(attr, m_doc, m_hilights, true);
                    }
                    else
                    {
                        rc = ExtractMeshFacesByEdgeLengthCommand.ExtractMeshFaces(m_doc, m_mesh_array[mi].m_objref, m_mesh_array[mi].HighlightedFaces(), Mode, false == JoinOutput);
                    }
                }
            }

            return rc;
        }

        public void UpdateView(int selectedFace=-1, ObjRef obj=null)
        {
            m_doc.Objects.UnselectAll();
            
            // Highlights stay off while the lines are rebuilt, and EnableHighlights turns them
            // back on and redraws at the end.
            m_hilights.Enabled = false;

            MakeFaceList(selectedFace, obj);
            // The count covers the highlighted faces of all tracked meshes, not just the clicked
            // one.
            RhinoApp.SetCommandPrompt(string.Format(Localization.LocalizeString("Selected {0} faces", 271), HilightedFaceCount()));

            m_hilights.MakeFaceLines(m_mesh_array, Mode);

            EnableHighlights();
        }

        /// <summary>
        /// Pairs a mesh reference with a picked component index.
        /// </summary>
        private struct PickedFace
        {
            public readonly ObjRef MeshRef;
            public ComponentIndex FaceIndex;

            public PickedFace(ObjRef meshRef, ComponentIndex index)
            {
                MeshRef = meshRef;
                FaceIndex = index;
            }
        }

        /// <summary>
        /// Comparison that orders picked faces by the ObjectId of their mesh.
        /// </summary>
        private int SortByMeshRef(PickedFace face1, PickedFace face2)
        {
            return face1.MeshRef.ObjectId.CompareTo(face2.MeshRef.ObjectId);
        }

        /// <summary>
        /// Asks for exactly two mesh faces and sets AngleBetweenDegrees to the angle between their
        /// face normals. It returns Cancel and leaves the angle unchanged when the pick fails, a
        /// component is not a single face, or normals are unavailable.
        /// </summary>
        public Result GetAngleBetweenFaceNormals()
        {
            m_doc.Objects.UnselectAll();

            m_hilights.Enabled = false;
            m_doc.Views.Redraw();

            var go = new GetObject();
            go.SetCommandPrompt(Localization.LocalizeString("Select mesh faces", 272));
            go.GeometryFilter = ObjectType.MeshFace;
            GetResult selectget_rc = go.GetMultiple(2, 2);
            Result rc = Result.Cancel;
            if (GetResult.Object == selectget_rc && 2 == go.Objects().Length)
            {
                Mesh mesh1 = go.Object(0).Mesh();
                Mesh mesh2 = go.Object(1).Mesh();
                if (null != mesh1 && null != mesh2)
                {
                    ComponentIndex ci1 = go.Object(0).GeometryComponentIndex;
                    ComponentIndex ci2 = go.Object(1).GeometryComponentIndex;
                    if (ComponentIndexType.MeshFace == ci1.ComponentIndexType && ComponentIndexType.MeshFace == ci2.ComponentIndexType)
                    {
                        Vector3f norm1 = Vector3f.Unset;
                        Vector3f norm2 = Vector3f.Unset;
                        // Face normals are read only when the mesh has one per face; otherwise the
                        // normal stays Unset and the angle is not set.
                        if (mesh1.Faces.Count == mesh1.FaceNormals.Count)
                        {
                            norm1 = mesh1.FaceNormals[ci1.Index];
                        }

                        if (mesh2.Faces.Count == mesh2.FaceNormals.Count)
                        {
                            norm2 = mesh2.FaceNormals[ci2.Index];
                        }

                        if (Vector3f.Unset != norm1 && Vector3f.Unset != norm2)
                        {
                            // The angle in radians, from the normalised
                            // dot product; perpendicular normals give pi/2, which becomes 90
                            // degrees.
                            var angle = Math.Acos((norm1 * norm2) / (norm1.Length * norm2.Length));
                            // Goes through the property setter so the bound dialog and the regrown
                            // regions use the measured value; for example, 0.5236 rad gives 30
                            // degrees.
                            AngleBetweenDegrees = 180.0 * angle / Math.PI;
                            rc = Result.Success;
                        }
                    }
                }
            }

            // Clears the pick prompt and rebuilds the highlights that were hidden during the pick.
            RhinoApp.SetCommandPrompt("");
            UpdateView();

            return rc;
        }

        /// <summary>
        /// Shows the options dialog semi-modally over the main window, with the title and default
        /// button chosen by whether the mode selects or extracts. Highlights are hidden once the
        /// dialog closes, whatever its result.
        /// </summary>
        public Result Dialog()
        {
            var cmddlg = new Rhino.UI.Forms.CommandDialog()
            {
                Title = (CommandMode.SelectFaces!=this.Mode)? Localization.LocalizeString("Extract connected mesh faces", 243) : Localization.LocalizeString("Select connected mesh faces", 569),
                Content = m_dlg,
                DefaultButton = { Text= (CommandMode.SelectFaces!=this.Mode)? Localization.LocalizeString("Extract", 407):Localization.LocalizeString("Select", 571) }
            };
            var rc = cmddlg.ShowSemiModal(m_doc, RhinoEtoApp.MainWindow);
            DisableHighlights();

            return rc;
        }

        public void EnableHighlights()
        {
            m_hilights.Enabled = true;
            m_doc.Views.Redraw();
        }

        public void DisableHighlights()
        {
            m_hilights.Enabled = false;
            m_doc.Views.Redraw();
        }

        /// <summary>
        /// Runs the command-line flow. Scripted runs, or connectivity mode exactly 2, loop until
        /// Enter so several faces can be picked; otherwise the first pick returns at once.
        /// </summary>
        internal Result CommandLine(bool bScripted)
        {
            var rc = Result.Success;

            GetObject go = new GetObject();
            go.GeometryFilter = ObjectType.MeshFace;

            if (bScripted || 2 == m_select_faces_by)
            {
                if (bScripted)
                {
                    go.SetCommandPrompt(Localization.LocalizeString("Select faces or change option, press Enter to accept", 274));
                }
                else
                {
                    go.SetCommandPrompt(Localization.LocalizeString("Select faces, press Enter to accept", 1748));
                }
            } else
            {
                go.SetCommandPrompt(Localization.LocalizeString("Select face", 236));
            }

            // Enter with nothing picked ends the loop, and preselected objects are ignored, so
            // each seed comes from an explicit pick.
            go.AcceptNothing(true);
            go.DisablePreSelect();

            // These local flags mirror Mode for building the option list; the toggles below update
            // both the flag and Mode.
            bool bBorderOnly = (CommandMode.Border==this.Mode);
            bool bSelectOnly = (CommandMode.SelectFaces==this.Mode);
            bool bMakeCopy = (CommandMode.CopyFaces==this.Mode);

            var optNo = Localization.LocalizeCommandOptionValue("No", 418);
            var optYes = Localization.LocalizeCommandOptionValue("Yes", 419);

            while (rc == Result.Success)
            {
                int idxAngleBetweenDegrees = -1;
                int idxSelectFacesBy = -1;
                int idxWholeDisjoint = -1;
                int idxNonmanifold = -1;
                int idxMakeCopy = -1;
                int idxBorderOnly = -1;
                int idxJoinOutput = -1;
                // Options are rebuilt on every pass because which ones appear depends on the
                // current mode and flags. For example, turning WholeDisjoint on hides the
                // Nonmanifold option at the next prompt. The angle option is limited to 0 to 180.
                var optAngleBetweenDegrees = new OptionDouble(AngleBetweenDegrees, 0.0, 180.0);
                var optSelectFacesBy = new Rhino.Input.Custom.OptionToggle(0 != SelectFacesBy, Localization.LocalizeCommandOptionValue("LessThan", 411), Localization.LocalizeCommandOptionValue("GreaterThan", 414));
                var optBorderOnly = new Rhino.Input.Custom.OptionToggle(bBorderOnly, optNo, optYes);
                var optMakeCopy = new Rhino.Input.Custom.OptionToggle(bMakeCopy, optNo, optYes);
                var optWholeDisjointPart = new Rhino.Input.Custom.OptionToggle(WholeDisjoint, optNo, optYes);
                var optNonmanifold = new Rhino.Input.Custom.OptionToggle(Nonmanifold, optNo, optYes);
                var optJoinOutput = new Rhino.Input.Custom.OptionToggle(JoinOutput, optNo, optYes);

                go.ClearCommandOptions();
                if (bScripted)
                {
                    // The angle options appear only in the two angle modes; connectivity mode
                    // shows the disjoint, join and non-manifold options instead.
                    if (SelectFacesBy < 2)
                    {
                        idxAngleBetweenDegrees = go.AddOptionDouble(Localization.LocalizeCommandOptionName("AngleBetween", 237), ref optAngleBetweenDegrees);
                        idxSelectFacesBy = go.AddOptionToggle(Localization.LocalizeCommandOptionName("SelectFacesBy", 238), ref optSelectFacesBy);
                    }
                    if (!bSelectOnly)
                    {
                        idxBorderOnly = go.AddOptionToggle(Localization.LocalizeCommandOptionName("BorderOnly", 241), ref optBorderOnly);
                        if (!bBorderOnly)
                        {
                            idxMakeCopy = go.AddOptionToggle(Localization.LocalizeCommandOptionName("MakeCopy", 242), ref optMakeCopy);
                        }
                    }
                    if (SelectFacesBy >= 2)
                    {
                        if (!bBorderOnly)
                        {
                            idxWholeDisjoint = go.AddOptionToggle(bSelectOnly ? Localization.LocalizeCommandOptionName("SelectWholeDisjointParts", 2195) : Localization.LocalizeCommandOptionName("ExtractWholeDisjointParts", 2194), ref optWholeDisjointPart);
                            if (!bSelectOnly)
                            {
                                idxJoinOutput = go.AddOptionToggle(Localization.LocalizeCommandOptionName("JoinOutput", 2196), ref optJoinOutput);
                            }
                        }

                        if (!WholeDisjoint)
                        {
                            idxNonmanifold = go.AddOptionToggle(bSelectOnly ? Localization.LocalizeCommandOptionName("SelectToNonManifoldEdges", 1405) : Localization.LocalizeCommandOptionName("ExtractToNonManifoldEdges", 245), ref optNonmanifold);
                        }
                    }
                }

                GetResult get_rc = go.Get();
                // CommandResult reports cancellation, and any result other than Success ends the
                // while loop through its condition.
                rc = go.CommandResult();

                if (rc != Result.Success)
                    continue;

                if (get_rc == GetResult.Option)
                {
                    if (null == go.Option())
                        continue;

                    // Every index variable starts at -1 on each pass, so only options actually
                    // listed this pass can match.
                    int li = go.Option().Index;

                    if (idxAngleBetweenDegrees == li && null != optAngleBetweenDegrees)
                    {
                        AngleBetweenDegrees = optAngleBetweenDegrees.CurrentValue;
                        continue;
                    }
                    
                    if (idxSelectFacesBy == li)
                    {
                        // The toggle only switches between 0 and 1, so mode 2 is never set from
                        // here.
                        SelectFacesBy = (optSelectFacesBy.CurrentValue ? 1 : 0);
                        continue;
                    }
                    
                    if (idxBorderOnly == li)
                    {
                        bBorderOnly = optBorderOnly.CurrentValue;
                        Mode = (bBorderOnly) ? CommandMode.Border : 0;
                        continue;
                    }
                    else
                    {
                        if (idxWholeDisjoint == li)
                        {
                            WholeDisjoint = optWholeDisjointPart.CurrentValue;
                            continue;
                        }
                        
                        if (idxNonmanifold == li)
                        {
                            Nonmanifold = optNonmanifold.CurrentValue;
                            continue;
                        }
                        
                    }
                    if (idxJoinOutput == li)
                    {
                        JoinOutput = optJoinOutput.CurrentValue;
                        continue;
                    }
                    if (idxMakeCopy == li)
                    {
                        bMakeCopy = optMakeCopy.CurrentValue;
                        Mode = (bMakeCopy) ? CommandMode.CopyFaces : 0;
                        continue;
                    }
                    continue;
                }

                // The picked component goes through EditFaceSelection, which also triggers the
                // regrowth and redraw.
                if (get_rc == GetResult.Object && null != go.Object(0))
                {
                    var obj = go.Object(0).Mesh();
                    if (null != obj)
                    {
                        var ci = go.Object(0).GeometryComponentIndex;
                        if (ComponentIndexType.MeshFace == ci.ComponentIndexType || ComponentIndexType.MeshNgon == ci.ComponentIndexType)
                        {
                            EditFaceSelection(go.Object(0), ci.Index);
                        }
                    }
                    // In single-pick mode the first pick ends the command with Success.
                    if (!bScripted && 2 != m_select_faces_by)
                        return rc;
                }
                else
                {
                    if (GetResult.Cancel == get_rc)
                    {
                        rc = Result.Cancel;
                        break;
                    }
                    else
                    {
                        if (GetResult.Nothing == get_rc)
                        {
                            // Enter with no mesh ever picked cancels; otherwise it accepts the
                            // current selection.
                            if (m_mesh_array.Count == 0)
                            {
                                rc = Result.Cancel;
                                break;
                            }
                            else
                                break;
                        }
                    }
                }
            }

            return rc;
        }
    }
}
