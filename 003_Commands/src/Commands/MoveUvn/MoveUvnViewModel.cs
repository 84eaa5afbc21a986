/*
 * Backs a dialog that nudges and smooths selected control-point grips along their local u, v and
 * normal directions. The ObjList property gathers preselected grips on demand and keeps them until
 * a selection change, or a replacement of one of their owners, empties the list, so the next read
 * gathers again. MoveSelectedGripsRelative and SmoothSelectedGrips place grips relative to their
 * original locations and redraw. MoveSelectedGrips steps them and then calls ReplaceOwnerSurfaces,
 * which runs MoveUvnCommand with the list to update the owners. GetUvnDir turns a compass
 * direction into a vector according to the move mode and the u/v symmetry flags, and CalcIncrement
 * scales every step from SliderScale and the modifier keys.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.Collections;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input.Custom;

namespace Commands.Commands.MoveUvn
{
    /// <summary>
    /// View model shared by the dialog and the display conduit; it holds the grip list, the move
    /// settings and the document event handlers that keep the list current.
    /// </summary>
    public class MoveUvnViewModel : Rhino.UI.ViewModel
    {
        /// <summary>
        /// Modifier key states, read only by CalcIncrement; Shift takes precedence over Control
        /// when both are set.
        /// </summary>
        public bool ControlKey { get; set; }
        public bool ShiftKey { get; set; }

        // Moving by an amount proportional to the Oslo slider scale seems to work pretty well.
        public double SliderScale
        {
            // Stored in the MoveUvnCommand settings rather than in a field, so every view model
            // reading it sees the same value; 2.0 is returned when nothing has been saved.
            get => MoveUvnCommand.Instance.Settings.GetDouble("SliderScale", 2.0);

            set
            {
                // Writes the setting and raises the change notification only when the value
                // differs, so assigning the same value does nothing.
                if (SliderScale != value)
                {
                    MoveUvnCommand.Instance.Settings.SetDouble("SliderScale", value);
                    RaisePropertyChanged(nameof(SliderScale));
                }
            }
        }

        /// <summary>
        /// Step size for the current operation, recomputed by CalcIncrement at the start of each
        /// move or smooth call; the constructor seeds it from SliderScale.
        /// </summary>
        private double m_increment;
        
        #region Target Objects

        private RhinoDoc m_doc;
        private TransformObjectList m_oblist;

        /// <summary>
        /// Caches the active document at its first read; the doc passed to the constructor is used
        /// only for its serial number.
        /// </summary>
        public RhinoDoc Doc => m_doc ?? (m_doc = RhinoDoc.ActiveDoc);

        /// <summary>
        /// List of objects to be transoformed
        /// </summary>
        public TransformObjectList ObjList
        {
            get
            {
                // Created lazily, so the list exists before the first pick fills it.
                if (null == m_oblist)
                {
                    m_oblist = new TransformObjectList();
                }

                // An empty list triggers a new pick, so the first read after the event handlers
                // clear it gathers the grips again.
                if (0 == m_oblist.Count)
                {
                    var getObject = new GetObject();
                    getObject.SetCommandPrompt("");
                    // Post-select is disabled, so only grips selected before this read are
                    // gathered.
                    getObject.EnablePostSelect(false);
                    getObject.GeometryFilter = ObjectType.Grip;
                    // Accepts at least one grip with no upper limit; on any other result the list
                    // stays empty and callers get a zero-length grip array.
                    if (GetResult.Object == getObject.GetMultiple(1, 0))
                    {
                        m_oblist.Clear();
                        m_oblist.AddObjects(getObject, true);
                    }
                }
                return m_oblist;
            }
        }

        #endregion Target Objects

        #region Display

        /// <summary>
        /// Conduit that highlights the grips being edited; it is created once in the constructor
        /// and switched on and off through EnableDraw.
        /// </summary>
        private readonly MoveUvnDraw m_draw;

        /// <summary>
        /// Writes Enabled only when the state actually changes.
        /// </summary>
        public void EnableDraw(bool bEnable)
        {
            if (m_draw.Enabled != bEnable)
            {
                m_draw.Enabled = bEnable;
            }
        }

        /// <summary>
        /// Draws each grip in the list as a control point in its object's display colour.
        /// </summary>
        private class MoveUvnDraw : DisplayConduit
        {
            private readonly MoveUvnViewModel m_vm;
            public MoveUvnDraw(MoveUvnViewModel vm)
            {
                m_vm = vm;
            }

            protected override void DrawOverlay(DrawEventArgs e)
            {
                // Reading ObjList here runs a pick when the list is empty.
                var objects = m_vm.ObjList.GripArray();
                foreach (var obj in objects)
                {
                    // Enabled is rechecked inside the loop, so drawing stops as soon as the
                    // conduit is disabled.
                    if (!Enabled)
                    {
                        break;
                    }
                    // Uses CurrentLocation, so the drawn points follow the grips as they are
                    // moved.
                    e.Display.DrawPoint(obj.CurrentLocation, PointStyle.ControlPoint, 2, obj.Attributes.DrawColor(m_vm.Doc));
                }
            }
        }

        #endregion   Display

        #region Extrapolation direction calculation

        /// <summary>
        /// Tangent uses the grip's own direction vectors, while Polygon and Extensions use the edge
        /// to a neighbouring grip; the numbers are what MoveMode exposes as an int.
        /// </summary>
        public enum EMoveMode
        {
            MmTangent = 0,
            MmPolygon = 1,
            MmExtensions = 2
        };

        /// <summary>
        /// Tangent is the starting mode for every new view model.
        /// </summary>
        private EMoveMode m_move_mode = EMoveMode.MmTangent;

        /// <summary>
        /// MoveCage对话框的MoveMode属性
        /// </summary>
        public int MoveMode
        {
            get => (int)m_move_mode;
            // The int is cast to the enum without a range check; a value outside 0 to 2 makes
            // GetUvnDir return false for every grip.
            set => SetProperty((EMoveMode)value, ref m_move_mode);
        }

        /// <summary>
        /// MoveCage对话框的USymmetry属性
        /// </summary>
        private bool m_b_u_symmetry;
        public bool USymmetry
        {
            get => m_b_u_symmetry;
            set => SetProperty(value, ref m_b_u_symmetry);
        }

        /// <summary>
        /// MoveCage对话框的VSymmetry属性
        /// </summary>
        private bool m_b_v_symmetry;
        public bool VSymmetry
        {
            get => m_b_v_symmetry;
            set => SetProperty(value, ref m_b_v_symmetry);
        }

        /// <summary>
        /// Identifies the owning document in OnCloseDocument; it is 0 when the constructor gets
        /// null.
        /// </summary>
        public uint DocumentRuntimeSerialNumber { get; }
        public MoveUvnViewModel(RhinoDoc doc)
        {
            DocumentRuntimeSerialNumber = doc?.RuntimeSerialNumber ?? 0;

            // Only a starting value; each move call recomputes it in CalcIncrement.
            m_increment = SliderScale;

            // The conduit needs a reference to this instance, so it is created here rather than in
            // the field initializer.
            m_draw = new MoveUvnDraw(this);
            // These are static document events. Handlers stay attached until the document closes,
            // so the events keep this instance alive until then.
            RhinoDoc.ReplaceRhinoObject += OnReplaceRhinoObject;
            RhinoDoc.SelectObjects += OnSelectionChange;
            RhinoDoc.DeselectObjects += OnSelectionChange;
            RhinoDoc.DeselectAllObjects += OnDeselectAll;
            RhinoDoc.CloseDocument += OnCloseDocument;
        }
        
        /// <summary>
        /// Closes are reported for every document; only the one matching
        /// DocumentRuntimeSerialNumber detaches the handlers, this one included.
        /// </summary>
        private void OnCloseDocument(object sender, DocumentEventArgs args)
        {
            if (args.DocumentSerialNumber != DocumentRuntimeSerialNumber)
            {
                return;
            }
            RhinoDoc.CloseDocument -= OnCloseDocument;
            RhinoDoc.ReplaceRhinoObject -= OnReplaceRhinoObject;
            RhinoDoc.SelectObjects -= OnSelectionChange;
            RhinoDoc.DeselectObjects -= OnSelectionChange;
            RhinoDoc.DeselectAllObjects -= OnDeselectAll;
        }

        /// <summary>
        /// Any select or deselect invalidates the gathered grips: drawing stops and the list is
        /// emptied, so the next ObjList read gathers again.
        /// </summary>
        private void OnSelectionChange(object sender, RhinoObjectSelectionEventArgs args)
        {
            EnableDraw(false);
            // Null-conditional because the list is created only on the first ObjList read.
            m_oblist?.Clear();
        }

        private void OnDeselectAll(object sender, RhinoDeselectAllObjectsEventArgs args)
        {
            EnableDraw(false);
            m_oblist?.Clear();
        }

        /// <summary>
        /// When the owner of any grip in the list is replaced, the list is emptied so that the next
        /// read gathers grips again.
        /// </summary>
        private void OnReplaceRhinoObject(object sender, RhinoReplaceObjectEventArgs args)
        {
            bool b_same = false;
            // Reading ObjList here may run a pick if the list is empty.
            foreach (var obj in ObjList.GripOwnerArray())
            {
                if (obj.Id == args.ObjectId)
                {
                    b_same = true;
                    break;
                }
            }
            if (b_same)
            {
                m_oblist.Clear();
            }
        }

        /// <summary>
        /// Busy means a command is running, no document is available, or a get operation is in
        /// progress; the three grip-moving methods return early in any of these cases.
        /// </summary>
        private bool RhinoIsBusy()
        {
            if (Command.InCommand())
            {
                return true;
            }
            return Doc == null || Rhino.Input.RhinoGet.InGet(Doc);
        }

        /// <summary>
        /// Calc current m_increment from the slider scale and the modifier keys
        /// </summary>
        private void CalcIncrement()
        {
            // Example with SliderScale 2: Shift gives 4, Control gives 1 and neither gives 2;
            // Shift wins when both are held.
            if (ShiftKey)
            {
                m_increment = 2 * SliderScale;
            }
            else if (ControlKey)
            {
                m_increment = 0.5 * SliderScale;
            }
            else
            {
                m_increment = SliderScale;
            }
        }

        public enum EMoveDir
        {
            MdEast = 0,
            MdWest,
            MdNorth,
            MdSouth,
            MdUp,
            MdDown
        }

        /// <summary>
        /// Calc uvn Direction
        /// </summary>
        /// <param name="gripObject"></param>
        /// <param name="dir"></param>
        /// <param name="unitV"></param>
        /// <param name="distance"></param>
        /// <returns></returns>
        private bool GetUvnDir(GripObject gripObject, EMoveDir dir, out Vector3d unitV, out double distance)
        {
            // distance stays RhinoMath.UnsetValue unless a neighbour edge supplies it; callers
            // treat only a positive distance as an edge length.
            unitV = Vector3d.Zero;
            distance = RhinoMath.UnsetValue;
            if (null == gripObject)
            {
                return false;
            }

            // Set when the result vector must point opposite to the chosen reference vector or
            // edge.
            bool b_reverse = false;
            // iDir, jDir and kDir serve East/West, North/South and Up/Down respectively; kDir is
            // returned as is and never unitized.
            if (!gripObject.GetGripDirections(out var iDir, out var jDir, out var kDir))
            {
                return false;
            }

            // u and v stay unset for owners other than a single-face brep or a morph control,
            // which switches off the symmetry checks below.
            double u = RhinoMath.UnsetValue;
            double v = RhinoMath.UnsetValue;
            // The defaults fit 0 to 1 cage parameters; a brep face or morph domain overrides them
            // below.
            double u_center = 0.5;
            double v_center = 0.5;
            double u_start = 0.0;
            double v_start = 0.0;

            var owner = Doc.Objects.Find(gripObject.OwnerId);
            if (null == owner)
            {
                return false;
            }

            if (ObjectType.Brep == owner.ObjectType)
            {
                gripObject.GetSurfaceParameters(out u, out v);
                var brep = ((BrepObject)owner).BrepGeometry;
                // Only single-face breps are handled; any other brep fails the whole call.
                if (null == brep || brep.Faces.Count != 1)
                {
                    return false;
                }
                // Example: a face u domain of [2, 10] gives u_start 2 and u_center 6.
                u_start = brep.Faces[0].Domain(0)[0];
                v_start = brep.Faces[0].Domain(1)[0];
                u_center = brep.Faces[0].Domain(0).ParameterAt(0.5);
                v_center = brep.Faces[0].Domain(1).ParameterAt(0.5);
            }
            else if (ObjectType.MorphControl == owner.ObjectType)
            {
                if (owner is MorphControlObject obMorph)
                {
                    var morph = obMorph.Geometry as MorphControl;
                    // A morph control grip may report curve, surface or cage parameters, and they
                    // are tried in that order; if none is reported the call fails.
                    if (null != morph && gripObject.GetCurveParameters(out u))
                    {
                        var nurbs = morph.Curve;
                        if (null != nurbs)
                        {
                            u_start = nurbs.Domain[0];
                            u_center = nurbs.Domain.ParameterAt(0.5);
                        }
                    }
                    else if (null != morph && gripObject.GetSurfaceParameters(out u, out v))
                    {
                        var nurbs = morph.Surface;
                        if (null != nurbs)
                        {
                            u_start = nurbs.Domain(0)[0];
                            v_start = nurbs.Domain(1)[0];
                            u_center = nurbs.Domain(0).ParameterAt(0.5);
                            v_center = nurbs.Domain(1).ParameterAt(0.5);
                        }
                    }
                    else if (gripObject.GetCageParameters(out u, out v, out double _))
                    {
                        // Cage parameters keep the 0.5 centres and a start of 0.
                        u_center = 0.5;
                        v_center = 0.5;
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            #region Extensions

            // 左右移动延U
            if (m_move_mode == EMoveMode.MmExtensions)
            {
                // With u symmetry, a grip on the centre column does not move East or West, and
                // grips past the centre get the opposite direction, so the two halves move as
                // mirror images.
                if (m_b_u_symmetry)
                {
                    if (u != RhinoMath.UnsetValue)
                    {
                        if (dir == EMoveDir.MdEast || dir == EMoveDir.MdWest)
                        {
                            // Anything within RhinoMath.SqrtEpsilon of the centre counts as on it;
                            // for example, domain [0, 1] with u 0.5 returns false here.
                            if (Math.Abs(u - u_center) < RhinoMath.SqrtEpsilon)
                            {
                                return false;
                            }
                            // Example with domain [0, 1]: u 0.75 turns East into West, while u
                            // 0.25 keeps East.
                            if (u > u_center || u < u_start)
                            {
                                dir = dir == EMoveDir.MdEast ? EMoveDir.MdWest : EMoveDir.MdEast;
                            }
                        }
                    }
                }
                // 上下移动延V
                if (m_b_v_symmetry)
                {
                    // Same rule along v, swapping North and South.
                    if (v != RhinoMath.UnsetValue)
                    {
                        if (dir == EMoveDir.MdNorth || dir == EMoveDir.MdSouth)
                        {
                            if (Math.Abs(v - v_center) < RhinoMath.SqrtEpsilon)
                            {
                                return false;
                            }
                            if (v > v_center || v < v_start)
                            {
                                dir = dir == EMoveDir.MdNorth ? EMoveDir.MdSouth : EMoveDir.MdNorth;
                            }
                        }
                    }
                }

                // Extensions mode: East prefers the previous grip in i and points away from it,
                // extending the incoming edge; only when that grip is missing does it use the next
                // grip and point toward it.
                GripObject gripNeighbor = null;
                switch (dir)
                {
                    case EMoveDir.MdEast:
                        gripNeighbor = gripObject.NeighborGrip(-1, 0, 0, true);
                        if (null == gripNeighbor)
                        {
                            gripNeighbor = gripObject.NeighborGrip(1, 0, 0, true);
                        }
                        else
                        {
                            b_reverse = true;
                        }
                        break;
                    case EMoveDir.MdWest:
                        gripNeighbor = gripObject.NeighborGrip(1, 0, 0, true);
                        if (null == gripNeighbor)
                        {
                            gripNeighbor = gripObject.NeighborGrip(-1, 0, 0, true);
                        }
                        else
                        {
                            b_reverse = true;
                        }
                        break;
                    case EMoveDir.MdNorth:
                        gripNeighbor = gripObject.NeighborGrip(0, -1, 0, true);
                        if (null == gripNeighbor)
                        {
                            gripNeighbor = gripObject.NeighborGrip(0, 1, 0, true);
                        }
                        else
                        {
                            b_reverse = true;
                        }
                        break;
                    case EMoveDir.MdSouth:
                        gripNeighbor = gripObject.NeighborGrip(0, 1, 0, true);
                        if (null == gripNeighbor)
                        {
                            gripNeighbor = gripObject.NeighborGrip(0, -1, 0, true);
                        }
                        else
                        {
                            b_reverse = true;
                        }
                        break;
                    // Up and Down use kDir directly and leave distance unset.
                    case EMoveDir.MdUp:
                        unitV = kDir;
                        return true;
                    case EMoveDir.MdDown:
                        unitV = kDir;
                        unitV.Reverse();
                        return true;
                }

                if (null != gripNeighbor)
                {
                    // Using OriginalLocation keeps the edge, and so the direction, the same while
                    // grips are being moved.
                    unitV = gripNeighbor.OriginalLocation - gripObject.OriginalLocation;
                    distance = unitV.Length;
                    // In this mode the preferred, reversed case keeps the edge length and the
                    // fallback reports -1, so callers do not scale a step by the fallback edge.
                    if (!b_reverse)
                    {
                        distance = -1;
                    }
                    unitV.Unitize();
                    if (b_reverse)
                    {
                        unitV.Reverse();
                    }
                    return true;
                }
                // Neither neighbour exists, so there is no edge to follow.
                return false;
            }
            #endregion Extensions

            #region Polygon

            else if (m_move_mode == EMoveMode.MmPolygon)
            {
                if (m_b_u_symmetry)
                {
                    if (u != RhinoMath.UnsetValue)
                    {
                        if (dir == EMoveDir.MdEast || dir == EMoveDir.MdWest)
                        {
                            if (Math.Abs(u - u_center) < RhinoMath.SqrtEpsilon)
                            {
                                return false;
                            }
                            if (u > u_center || u < u_start)
                            {
                                dir = dir == EMoveDir.MdEast ? EMoveDir.MdWest : EMoveDir.MdEast;
                            }
                        }
                    }
                }
                // 上下移动延V
                if (m_b_v_symmetry)
                {
                    if (v != RhinoMath.UnsetValue)
                    {
                        if (dir == EMoveDir.MdNorth || dir == EMoveDir.MdSouth)
                        {
                            if (Math.Abs(v - v_center) < RhinoMath.SqrtEpsilon)
                            {
                                return false;
                            }
                            if (v > v_center || v < v_start)
                            {
                                dir = dir == EMoveDir.MdNorth ? EMoveDir.MdSouth : EMoveDir.MdNorth;
                            }
                        }
                    }
                }
                // Polygon mode: East points along the edge to the next grip in i; where that grip
                // is missing, it uses the previous one, reversed so the vector still points away
                // from it, and reports distance -1.
                GripObject gripNeighbor = null;
                switch (dir)
                {
                    case EMoveDir.MdEast:
                        gripNeighbor = gripObject.NeighborGrip(+1, 0, 0, true);
                        if (null == gripNeighbor)
                        {
                            gripNeighbor = gripObject.NeighborGrip(-1, 0, 0, true);
                            b_reverse = true;
                        }
                        break;
                    case EMoveDir.MdWest:
                        gripNeighbor = gripObject.NeighborGrip(-1, 0, 0, true);
                        if (null == gripNeighbor)
                        {
                            gripNeighbor = gripObject.NeighborGrip(+1, 0, 0, true);
                            b_reverse = true;
                        }
                        break;
                    case EMoveDir.MdNorth:
                        gripNeighbor = gripObject.NeighborGrip(0, 1, 0, true);
                        if (null == gripNeighbor)
                        {
                            gripNeighbor = gripObject.NeighborGrip(0, -1, 0, true);
                            b_reverse = true;
                        }
                        break;
                    case EMoveDir.MdSouth:
                        gripNeighbor = gripObject.NeighborGrip(0, -1, 0, true);
                        if (null == gripNeighbor)
                        {
                            gripNeighbor = gripObject.NeighborGrip(0, 1, 0, true);
                            b_reverse = true;
                        }
                        break;
                    case EMoveDir.MdUp:
                        unitV = kDir;
                        return true;
                    case EMoveDir.MdDown:
                        unitV = kDir;
                        unitV.Reverse();
                        return true;
                }

                if (null != gripNeighbor)
                {
                    unitV = gripNeighbor.OriginalLocation - gripObject.OriginalLocation;
                    // The direct neighbour supplies the edge length, which callers use to size a
                    // step up to reaching that grip.
                    distance = unitV.Length;
                    if (b_reverse)
                    {
                        distance = -1;
                    }
                    unitV.Unitize();
                    if (b_reverse)
                    {
                        unitV.Reverse();
                    }
                    return true;
                }
                return false;
            }
            #endregion Polygon

            else if (m_move_mode == EMoveMode.MmTangent)
            {
                // Tangent mode uses the grip direction vectors; West, South and Down reverse them
                // instead of looking at neighbours, and distance stays unset.
                switch (dir)
                {
                    case EMoveDir.MdEast:
                        unitV = iDir;
                        unitV.Unitize();
                        break;
                    case EMoveDir.MdWest:
                        unitV = iDir;
                        unitV.Unitize();
                        b_reverse = true;
                        break;
                    case EMoveDir.MdNorth:
                        unitV = jDir;
                        unitV.Unitize();
                        break;
                    case EMoveDir.MdSouth:
                        unitV = jDir;
                        unitV.Unitize();
                        b_reverse = true;
                        break;
                    case EMoveDir.MdUp:
                        // kDir is not unitized, so any length it has scales the step.
                        unitV = kDir;
                        break;
                    case EMoveDir.MdDown:
                        unitV = kDir;
                        b_reverse = true;
                        break;
                    // Reached only for a value outside EMoveDir.
                    default:
                        return false;
                }

                // Symmetry here flips the sign instead of swapping the direction, using the same
                // centre and far-side tests as the other modes.
                if (m_b_u_symmetry)
                {
                    if (u != RhinoMath.UnsetValue)
                    {
                        if (dir == EMoveDir.MdEast || dir == EMoveDir.MdWest)
                        {
                            if (Math.Abs(u - u_center) < RhinoMath.SqrtEpsilon)
                            {
                                return false;
                            }
                            if (u > u_center || u < u_start)
                            {
                                b_reverse = !b_reverse;
                            }
                        }
                    }
                }
                if (m_b_v_symmetry)
                {
                    if (v != RhinoMath.UnsetValue)
                    {
                        if (dir == EMoveDir.MdNorth || dir == EMoveDir.MdSouth)
                        {
                            if (Math.Abs(v - v_center) < RhinoMath.SqrtEpsilon)
                            {
                                return false;
                            }
                            if (v > v_center || v < v_start)
                            {
                                b_reverse = !b_reverse;
                            }
                        }
                    }
                }

                // One reversal for the direction and one for the symmetry cancel out; for example,
                // West on the far side points along +iDir.
                if (b_reverse)
                {
                    unitV.Reverse();
                }
                return true;
            }

            // A MoveMode value outside the enum lands here.
            return false;
        }

        /// <summary>
        /// Smooth selected grips
        /// </summary>
        /// <param name="dir"></param>
        /// <param name="dist"></param>
        /// <returns></returns>
        public bool SmoothSelectedGrips(int dir, int dist)
        {
            // Returns false without moving anything when Rhino is busy or no grips are gathered.
            if (RhinoIsBusy())
            {
                return false;
            }

            var theGrips = ObjList.GripArray();
            int nCount = theGrips.Length;
            if (0 == nCount)
            {
                return false;
            }

            EnableDraw(true);

            CalcIncrement();

            // A negative SliderScale, and so a negative increment, flips the sign so grips move
            // away from the midpoint; the increment's size itself is not used.
            if (m_increment < 0)
            {
                dist = -dist;
            }

            // dist is a percentage: 50 gives t 0.5, moving each grip halfway toward the midpoint
            // of its two neighbours.
            double t = dist * 0.01;

            for (int i = 0; i < nCount; i++)
            {
                var gripObject = theGrips[i];
                if (null == gripObject) continue;
                Point3d prev_grip = Point3d.Unset;
                // dir 0 smooths along i and dir 1 along j; any other value leaves prev_grip unset,
                // so nothing moves.
                switch (dir)
                {
                    case 0: // uDir
                        {
                            var gripL = gripObject.NeighborGrip(-1, 0, 0, true); // left
                            var gripR = gripObject.NeighborGrip(+1, 0, 0, true); // right
                            // A grip lacking either neighbour is left in place.
                            if (null != gripR && null != gripL)
                            {
                                // Neighbours are read at their current locations, so grips that
                                // were already moved contribute their moved positions.
                                prev_grip = (gripR.CurrentLocation + gripL.CurrentLocation) * 0.5;
                            }
                            break;
                        }
                    case 1: // vDir
                        {
                            var gripU = gripObject.NeighborGrip(0, +1, 0, true); // up
                            var gripD = gripObject.NeighborGrip(0, -1, 0, true); // down
                            if (gripU != null && gripD != null)
                            {
                                prev_grip = (gripU.CurrentLocation + gripD.CurrentLocation) * 0.5;
                            }

                            break;
                        }
                }

                if (Point3d.Unset != prev_grip)
                {
                    // The offset starts from OriginalLocation, so each call replaces the previous
                    // smoothing instead of adding to it; example: original (0,0,0), midpoint
                    // (2,0,0) and t 0.5 move the grip to (1,0,0).
                    var vec = prev_grip - gripObject.OriginalLocation;
                    vec *= t;
                    gripObject.Move(gripObject.OriginalLocation + vec);
                }
            }

            // The owners are not updated here; ReplaceOwnerSurfaces does that.
            Doc.Views.Redraw();
            return true;
        }

        /// <summary>
        /// Move selected grips relative
        /// </summary>
        /// <param name="udist0"></param>
        /// <param name="vdist0"></param>
        /// <param name="ndist0"></param>
        /// <returns></returns>
        public bool MoveSelectedGripsRelative(int udist0, int vdist0, int ndist0)
        {
            // Arguments are slider positions: each is divided by 64, u and v are clamped to [-1,
            // 1], and the resulting offsets per axis are summed.
            if (RhinoIsBusy())
            {
                return false;
            }

            CalcIncrement();

            var theGrips = ObjList.GripArray();
            int nCount = theGrips.Length;
            if (0 == nCount)
            {
                return false;
            }

            EnableDraw(true);

            for (int i = 0; i < nCount; i++)
            {
                // Example: udist0 32 gives 0.5, half of the u edge when an edge length is
                // available; ndist is never clamped.
                double udist = udist0 / 64.0;
                double vdist = vdist0 / 64.0;
                double ndist = ndist0 / 64.0;

                Vector3d dirU, dirV, dirN;

                var gripObject = theGrips[i];
                if (null == gripObject) continue;

                // Clamp input... Don't allow more than +-
                if (udist > 1.0) udist = 1.0;
                if (udist < -1.0) udist = -1.0;
                // Values within RhinoMath.SqrtEpsilon of zero count as no motion along that axis.
                if (udist > RhinoMath.SqrtEpsilon) // U+
                {
                    // If the direction for any requested axis cannot be found, the whole grip is
                    // skipped, including its other axes.
                    if (!GetUvnDir(gripObject, EMoveDir.MdEast, out dirU, out var distU))
                    {
                        continue;
                    }
                    // A positive distance is an edge length, so the fraction becomes a length
                    // along that edge; for example, 0.5 of an edge of 4 gives 2. A negative
                    // distance, from a fallback edge or from tangent mode where it stays
                    // RhinoMath.UnsetValue, leaves the fraction as it is.
                    if (distU > 0)
                    {
                        udist = distU * udist;
                        if (udist > distU)
                        {
                            udist = distU;
                        }
                    }
                }
                else if (udist < -RhinoMath.SqrtEpsilon) // U-
                {
                    // Negative u uses West; the sign of udist does not matter later, because only
                    // its absolute value multiplies the direction vector.
                    if (!GetUvnDir(gripObject, EMoveDir.MdWest, out dirU, out var distU))
                    {
                        continue;
                    }
                    if (distU > 0)
                    {
                        udist = distU * udist;
                        if (udist < -distU)
                        {
                            udist = -distU;
                        }
                    }
                }
                else
                {
                    // A zero vector, so the sum below ignores this axis.
                    dirU = Vector3d.Zero;
                }

                // Clamp input... Don't allow more than +-
                if (vdist > 1.0) vdist = 1.0;
                if (vdist < -1.0) vdist = -1.0;
                if (vdist > RhinoMath.SqrtEpsilon) // V+
                {
                    if (!GetUvnDir(gripObject, EMoveDir.MdNorth, out dirV, out var distV))
                    {
                        continue;
                    }
                    if (distV > 0)
                    {
                        vdist = distV * vdist;
                        if (vdist > distV)
                        {
                            vdist = distV;
                        }
                    }
                }
                else if (vdist < -RhinoMath.SqrtEpsilon) // V-
                {
                    if (!GetUvnDir(gripObject, EMoveDir.MdSouth, out dirV, out var distV))
                    {
                        continue;
                    }
                    if (distV > 0)
                    {
                        vdist = distV * -vdist;
                        if (vdist < -distV)
                        {
                            vdist = -distV;
                        }
                    }
                }
                else
                {
                    dirV = Vector3d.Zero;
                }

                // Normal motion is the fraction times kDir, without edge scaling.
                if (ndist > RhinoMath.SqrtEpsilon) // N+
                {
                    if (!GetUvnDir(gripObject, EMoveDir.MdUp, out dirN, out var distN))
                    {
                        continue;
                    }
                }
                else if (ndist < -RhinoMath.SqrtEpsilon) // N-
                {
                    if (!GetUvnDir(gripObject, EMoveDir.MdDown, out dirN, out var distN))
                    {
                        continue;
                    }
                }
                else
                {
                    dirN = Vector3d.Zero;
                }
                // Skips the grip if any distance or vector is invalid, such as an unset value.
                if (RhinoMath.IsValidDouble(udist) && RhinoMath.IsValidDouble(vdist) && RhinoMath.IsValidDouble(ndist) && dirU.IsValid && dirV.IsValid && dirN.IsValid)
                {
                    dirU *= Math.Abs(udist);
                    dirV *= Math.Abs(vdist);
                    dirN *= Math.Abs(ndist);
                    // Example: udist 2 along a unit dirU, with increment 4 from SliderScale 2 and
                    // Shift, moves 8 units.
                    var move = (dirU + dirV + dirN) * m_increment;
                    // Rejects offsets with a coordinate beyond 1e+50.
                    if (move.IsValid && !(move.MaximumCoordinate > 1e+50))
                    {
                        // Placed relative to OriginalLocation, so repeated calls while a slider
                        // moves replace the offset instead of accumulating it.
                        gripObject.Move(gripObject.OriginalLocation + move);
                    }
                }
            }

            Doc.Views.Redraw();
            return true;
        }

        /// <summary>
        /// After adjusting the grid, you should update the owner object (BrepObject or MorphControlObject.
        /// </summary>
        public void ReplaceOwnerSurfaces()
        {
            // Stops the overlay before the owners are rebuilt.
            EnableDraw(false);
            // The command runs only when no other command is active and a document exists; the
            // list is cleared either way.
            if (!Command.InCommand() && null != Doc)
            {
                // The grips reach the command through its shared instance, set just before the run
                // and reset to null afterwards so later runs do not see these grips.
                MoveUvnCommand.Instance.ObjList = ObjList;
                // The underscore prefix runs the command by its English name whatever the
                // interface language.
                string cmd = "_" + MoveUvnCommand.Instance.EnglishName;
                RhinoApp.ExecuteCommand(Doc, cmd);
                MoveUvnCommand.Instance.ObjList = null;
            }
            // Emptying the list makes the next ObjList read gather the current selection again.
            ObjList.Clear();
            Doc?.Views.Redraw();
        }

        /// <summary>
        /// Mouse drag gripping point movement
        /// </summary>
        /// <param name="dir">mouse drag direction</param>
        public void MoveSelectedGrips(EMoveDir dir)
        {
            // Steps each grip one increment in the chosen direction and commits at once, unlike
            // the relative and smooth methods.
            if (RhinoIsBusy())
            {
                return;
            }

            CalcIncrement();

            var theGrips = ObjList.GripArray();
            foreach (var gripObject in theGrips)
            {
                if (null == gripObject)
                {
                    continue;
                }

                // Each step is m_increment times the returned vector, so its length follows that
                // vector.
                if (GetUvnDir(gripObject, dir, out var unitV, out double distance))
                {
                    double max_distance = m_increment;
                    // Passes an offset vector to GripObject.Move rather than a target point.
                    gripObject.Move(unitV * max_distance);
                }
            }

            // Commits the moved grips to their owners and clears the list.
            ReplaceOwnerSurfaces();
        }

        #endregion Extrapolation direction calculation
    }
}
