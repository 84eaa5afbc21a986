/*
 * Two Grasshopper components that build planar Voronoi cells from points. The first maps its
 * points into a plane's 2D coordinates with TwoDUtil.MapPointsToPlane, builds a boundary polygon,
 * solves the cells, turns them into curves and applies the on_plane transform to place them. Its
 * m_brute_force flag links the context menu, the component Message and file serialization. The
 * second, obsolete component solves one diagram per point "generation". Each generation's points
 * are split among the cells of the previous generation, and each cell is solved on its own; the
 * resulting cells become the regions for the next generation.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Geometry;
using Grasshopper.Kernel.Geometry.Delaunay;
using Grasshopper.Kernel.Geometry.Voronoi;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using Grasshopper;
using Grasshopper.GUI;
using GH_IO.Serialization;

namespace TriangulationComponents
{
    public class Component_PlanarVoronoi : GH_Component
    {
        /// <summary>
        /// When true, every solve uses the brute-force solver whatever the point count. It is
        /// toggled from the context menu, shown through UpdateMessage and saved under
        /// "BruteForceOverride".
        /// </summary>
        protected bool m_brute_force;
        public Component_PlanarVoronoi() : base("Voronoi", "Voronoi", "Planar voronoi diagram for a collection of points", "Mesh", "Triangulation")
        {
            m_brute_force = false;
            // Syncs Message with the flag's initial false value, which leaves Message null.
            UpdateMessage();
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "P", "Points for Voronoi diagram", GH_ParamAccess.list);
            // If no radius is supplied, SolveInstance keeps its Double.MaxValue sentinel, and the
            // cells come out as plain polylines instead of radius-limited polycurves.
            pManager.AddNumberParameter("Radius", "R", "Optional cell radius", GH_ParamAccess.item);
            pManager.AddRectangleParameter("Boundary", "B", "Optional containment boundary for diagram.", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane", "Pl", "Optional base plane. If no plane is provided, then the best-fit plane will be used.", GH_ParamAccess.item);
            // Indices 1 to 3 are Radius, Boundary and Plane, so only the point list is required.
            pManager[1].Optional = true;
            pManager[2].Optional = true;
            pManager[3].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Cells", "C", "Cells of the voronoi diagram.", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var points = new List<GH_Point>();
            // If the point list can't be read, the method does nothing and no output is set.
            if (DA.GetDataList(0, points))
            {
                points = DA.Util_RemoveNullRefs(points);
                if (points.Count == 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Insufficient points for voronoi diagram. You need at least one.");
                    return;
                }

                double radius = Double.MaxValue;
                DA.GetData(1, ref radius);
                // Any positive value below tolerance, and any zero or negative value, is raised to
                // the document tolerance with a warning. For example, with a tolerance of 0.01 a
                // radius of 0.001 becomes 0.01.
                if (radius < GH_Component.DocumentTolerance())
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Radius too small.");
                    radius = GH_Component.DocumentTolerance();
                }

                // Rectangle3d.Unset is invalid, so bounds.IsValid later tells whether a boundary
                // was actually supplied.
                Rectangle3d bounds = Rectangle3d.Unset;
                DA.GetData(2, ref bounds);
                // A degenerate rectangle is rejected only when one was given; an absent boundary
                // passes through.
                if (bounds.IsValid && (bounds.Width <= 0 || bounds.Height <= 0))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Bounds rectangle must have non-zero width and height");
                    return;
                }

                Plane plane = Plane.Unset;
                DA.GetData(3, ref plane);
                // Without an explicit plane, the boundary's own plane is used, so the points and
                // the projected rectangle corners share one 2D frame.
                if (!plane.IsValid && bounds.IsValid)
                {
                    plane = bounds.Plane;
                }
                
                Transform on_world = new Transform();
                Transform on_plane = new Transform();
                Node2List nodes = null;
                // Passes the plane, both transforms and the node list by reference for the mapping
                // to fill. On failure, the error text is read from TwoDUtil.LastError.
                if (!TwoDUtil.MapPointsToPlane(points, ref plane, ref on_world, ref on_plane, ref nodes))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, TwoDUtil.LastError);
                    return;
                }

                // Duplicates are only reported as a warning here; the solve still goes ahead with
                // the same node list.
                int num_nulled = nodes.NullifyDuplicates();
                if (num_nulled > 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, num_nulled + " duplicate points were found. They will be ignored during the solution.");
                }

                Node2List boundary = null;
                if (bounds.IsValid)
                {
                    // The rectangle corners are converted into (u,v) parameters on the plane, so
                    // they match the mapped nodes.
                    boundary = RectanglePlaneBoundary(bounds, plane);
                }

                if (boundary == null)
                {
                    double min_u = 0, min_v = 0, max_u = 0, max_v = 0;
                    // Without a rectangle, the boundary is an oversized box around the nodes, with
                    // 2.0 passed as the growth argument to BoundingBox.
                    nodes.BoundingBox(2.0, false, ref min_u, ref max_u, ref min_v, ref max_v);
                    boundary = new Node2List();
                    // The corners go in order (min,min), (max,min), (max,max), (min,max), walking
                    // around the box without crossing.
                    boundary.Append(new Node2(min_u, min_v));
                    boundary.Append(new Node2(max_u, min_v));
                    boundary.Append(new Node2(max_u, max_v));
                    boundary.Append(new Node2(min_u, max_v));
                }

                List<Cell2> cells;
                // Small inputs, under 20 nodes, and the brute-force override skip triangulation.
                // Larger inputs first build a Delaunay connectivity, with 0.001 as its tolerance,
                // and derive the cells from it.
                if (m_brute_force || nodes.Count < 20)
                {
                    cells = Grasshopper.Kernel.Geometry.Voronoi.Solver.Solve_BruteForce(nodes, boundary.InternalList);
                }
                else
                {
                    Connectivity triangles = Grasshopper.Kernel.Geometry.Delaunay.Solver.Solve_Connectivity(nodes, 0.001, true);
                    cells = Grasshopper.Kernel.Geometry.Voronoi.Solver.Solve_Connectivity(nodes, triangles, boundary.InternalList);
                }

                // A null result from either solver aborts with an error, and no output is set.
                if (cells == null)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Voronoi diagram could not be solved");
                    return;
                }

                List<GH_Curve> list = new List<GH_Curve>();
                // One entry is added per cell, with null placeholders for cells that can't be
                // drawn, so output indices follow the cell list.
                for (int i = 0; i <= cells.Count - 1; i++)
                {
                    // A cell with fewer than two corners can't form a curve, so it yields a null
                    // entry.
                    if (cells[i] == null || cells[i].C.Count < 2)
                    {
                        list.Add(null);
                    }
                    else if (radius == Double.MaxValue)
                    {
                        // This branch runs only when no radius input was given, because radius is
                        // still the sentinel.
                        Polyline poly = cells[i].ToPolyline();
                        if (poly == null)
                        {
                            list.Add(null);
                        }
                        else
                        {
                            var rc = new PolylineCurve(poly);
                            list.Add(new GH_Curve(rc));
                        }
                    }
                    else
                    {
                        // With a radius, the cell is converted through ToPolyCurve(radius) instead
                        // of a polyline.
                        PolyCurve pcurve = cells[i].ToPolyCurve(radius);
                        if (pcurve == null)
                        {
                            list.Add(null);
                        }
                        else
                        {
                            list.Add(new GH_Curve(pcurve));
                        }
                    }
                }

                // The curves are built in the plane's 2D coordinates, and only afterwards is each
                // non-null one moved by on_plane.
                for (int i = 0; i <= list.Count - 1; i++)
                {
                    if (list[i] != null)
                    {
                        list[i].Value.Transform(on_plane);
                    }
                }
            
                DA.SetDataList(0, list);
            }
        }

        /// <summary>
        /// Converts each of the four rectangle corners into plane parameters. For example, on
        /// WorldXY the corner (5,3,0) gives u=5 and v=3, and a corner off the plane gets the
        /// parameters of its closest point.
        /// </summary>
        public static Node2List RectanglePlaneBoundary(Rectangle3d bounds, Plane plane)
        {
            var rc = new Node2List();
            // Exactly four corners are appended, so the capacity is preset to four.
            rc.Capacity = 4;
            for (int i = 0; i <= 3; i++)
            {
                Point3d @corner = bounds.Corner(i);
                double u, v;
                plane.ClosestParameter(corner, out u, out v);
                rc.Append(new Node2(u, v));
            }
            return rc;
        }

        /// <summary>
        /// Places the component in the secondary group of its panel.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.secondary;
            }
        }
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{A4011BE0-1C91-45BD-8280-17DD3A9F46F1}");
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return My.Resources.Resources.Voronoi_24x24;
            }
        }

        protected override void AppendAdditionalComponentMenuItems(System.Windows.Forms.ToolStripDropDown menu)
        {
            base.AppendAdditionalComponentMenuItems(menu);
            // The final argument shows the item as checked when the override is on.
            GH_DocumentObject.Menu_AppendItem(menu, "Brute Force", BruteForce_Clicked, true, m_brute_force);
        }

        private void BruteForce_Clicked(object sender, EventArgs e)
        {
            // Toggling also refreshes the Message and expires the solution, so the diagram is
            // recomputed with the chosen solver.
            m_brute_force = !m_brute_force;
            UpdateMessage();
            ExpireSolution(true);
        }

        public override bool Write(GH_IWriter writer)
        {
            // The flag is written before base.Write so it is stored with the component's other
            // data.
            writer.SetBoolean("BruteForceOverride", m_brute_force);
            return base.Write(writer);
        }

        public override bool Read(GH_IReader reader)
        {
            // Resets the flag first, so a file without the "BruteForceOverride" key loads with the
            // override off.
            m_brute_force = false;
            if (reader.ItemExists("BruteForceOverride")) { m_brute_force = reader.GetBoolean("BruteForceOverride"); }
            UpdateMessage();
            return base.Read(reader);
        }

        private void UpdateMessage()
        {
            // Message shows "Brute Force" while the override is on and is cleared otherwise.
            if (m_brute_force)
            {
                Message = "Brute Force";
            }
            else
            {
                Message = null;
            }
        }
    }

    /// <summary>
    /// Hidden, obsolete component for nested Voronoi diagrams. Each generation input is solved
    /// inside the cells of the generation before it.
    /// </summary>
    [Obsolete]
    public class Component_RecursivePlanarVoronoi_OBSOLETE : GH_Component, IGH_VarParamComponent
    {
        public Component_RecursivePlanarVoronoi_OBSOLETE() : base("Voronoi Groups", "VorGroup", "Compute a custom set of nested voronoi diagrams.", "Mesh", "Triangulation")
        {
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.hidden;
            }
        }
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{AB454A50-DEBF-46d1-9BD1-82648416A802}");
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return My.Resources.Resources.VoronoiRecursive_24x24;
            }
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // The plane defaults to WorldXY, so GetData on index 0 succeeds unless the input holds
            // no usable value.
            pManager.AddPlaneParameter("Plane", "P", "Plane for diagram", GH_ParamAccess.item, Plane.WorldXY);
            pManager.AddPointParameter("Generation 1", "G1", "Points in generation 1", GH_ParamAccess.list);
            pManager.AddPointParameter("Generation 2", "G2", "Points in generation 2", GH_ParamAccess.list);
            pManager[1].Optional = true;
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Diagram 1", "D1", "Voronoi diagram for generation 1 points", GH_ParamAccess.list);
            pManager.AddCurveParameter("Diagram 2", "D2", "Voronoi diagram for generation 2 points", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Plane base_plane = Plane.Unset;
            if (!DA.GetData(0, ref base_plane))
            {
                return;
            }

            List<GH_Point> pts = new List<GH_Point>();
            if (!DA.GetDataList(1, pts))
            {
                return;
            }

            // Generation 1 is read here only to size the outer boundary. The loop below reads it
            // again as its first generation.
            if (DA.Util_CountNullRefs(pts) > 0)
            {
                pts = DA.Util_RemoveNullRefs(pts);                   // Remove Null references
            }

            if (pts.Count == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Insufficient points for Voronoi solution, you need at least 1");
                return;
            }

            // Project points to plane
            Node2List nodes = null;
            Transform on_world = default(Transform);
            Transform on_plane = default(Transform);
            // All generations are mapped with this same base_plane, so their 2D coordinates line
            // up.
            if (!TwoDUtil.MapPointsToPlane(pts, ref base_plane, ref on_world, ref on_plane, ref nodes))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, TwoDUtil.LastError);
                return;
            }

            // Get bounding box of all points
            double min_x = default(double), max_x = default(double), min_y = default(double), max_y = default(double);
            // The box is grown with 2 as the growth argument, as in the other component, so the
            // outer region encloses every generation 1 point.
            if (!nodes.BoundingBox(2, false, ref min_x, ref max_x, ref min_y, ref max_y))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Boundingbox could not be solved");
                return;
            }

            // Set up oversize bounding polygon
            Node2List boundary = new Node2List();
            boundary.Append(new Node2(min_x, min_y));
            boundary.Append(new Node2(max_x, min_y));
            boundary.Append(new Node2(max_x, max_y));
            boundary.Append(new Node2(min_x, max_y));

            // Holds the regions the current generation must be split into. It starts as the single
            // outer box and is replaced by each generation's cells after that generation is
            // solved.
            List<Node2List> regions = new List<Node2List>();
            regions.Add(boundary);
            // Input 0 is the plane, so input i feeds output i - 1. This works only because
            // ParametersModified keeps one output per generation input.
            for (int i = 1; i <= Params.Input.Count - 1; i++)
            {
                List<Cell2> cells = new List<Cell2>();
                pts.Clear();
                // An empty or unreadable generation is skipped. Its output stays unset, and the
                // regions from the last solved generation are carried on.
                if (DA.GetDataList(i, pts))
                {
                    pts = DA.Util_RemoveNullRefs(pts);                    // Remove Null references
                    if (pts.Count == 0)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Insufficient points for voronoi diagram.");
                        return;
                    }

                    nodes = null;
                    if (!TwoDUtil.MapPointsToPlane(pts, ref base_plane, ref on_world, ref on_plane, ref nodes))
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, TwoDUtil.LastError);
                        return;
                    }

                    if (nodes == null || nodes.Count == 0)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Insufficient points for Voronoi diagram");
                        return;
                    }

                    for (int j = 0; j <= regions.Count - 1; j++)
                    {
                        Region2 region = new Region2(regions[j]);
                        Node2List subset = new Node2List();
                        // Each contained node is moved into the region's subset and set to null.
                        // This way a node is claimed by only the first region that contains it,
                        // and a node outside every region is dropped.
                        for (int k = 0; k <= nodes.Count - 1; k++)
                        {
                            if (nodes[k] == null)
                            {
                                continue;
                            }

                            if (region.Contains((nodes[k])))
                            {
                                subset.Append(nodes[k]);
                                nodes[k] = null;
                            }
                        }

                        List<Cell2> segment;
                        // Subsets under 20 nodes, including empty ones, use the brute-force
                        // solver. Larger ones use the Delaunay connectivity with 0.1 times the
                        // document tolerance.
                        if (subset.Count < 20)
                        {
                            segment = Grasshopper.Kernel.Geometry.Voronoi.Solver.Solve_BruteForce(subset, regions[j]);
                        }
                        else
                        {
                            Connectivity triangles = Grasshopper.Kernel.Geometry.Delaunay.Solver.Solve_Connectivity(subset, 0.1 * GH_Component.DocumentTolerance(), true);
                            segment = Grasshopper.Kernel.Geometry.Voronoi.Solver.Solve_Connectivity(subset, triangles, regions[j]);
                        }

                        // A region that fails to solve only produces a warning and adds no cells;
                        // the other regions still contribute.
                        if (segment == null)
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Local diagram could not be solved");
                        }
                        else
                        {
                            cells.AddRange(segment);
                            segment = null;
                        }
                    }

                    // Outputs the cells of all regions of this generation together, in region
                    // order.
                    AddCells(DA, cells, on_plane, i - 1);
                    regions.Clear();
                    // Each non-null cell's corner list becomes a region for the next generation.
                    foreach (Cell2 c in cells)
                    {
                        if (c != null)
                        {
                            regions.Add(new Node2List(c.C));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turns each cell into a polyline, moves it by map before wrapping it as a curve, and
        /// keeps null placeholders so the list stays index-aligned with the cells.
        /// </summary>
        private void AddCells(IGH_DataAccess DA, List<Cell2> cells, Transform map, int out_param_index)
        {
            List<GH_Curve> list = new List<GH_Curve>();
            for (int i = 0; i <= cells.Count - 1; i++)
            {
                if (cells[i] == null)
                {
                    list.Add(null);
                }
                else
                {
                    Polyline poly = cells[i].ToPolyline();

                    if (poly == null)
                    {
                        list.Add(null);
                    }
                    else
                    {
                        poly.Transform(map);
                        var rc = new PolylineCurve(poly);
                        list.Add(new GH_Curve(rc));
                    }
                }
            }

            DA.SetDataList(out_param_index, list);
        }

        // Members for Input Variable Param
        public Boolean IsInputVariable
        {
            get
            {
                return true;
            }
        }

        public Boolean IsOutputVariable
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Only input positions above 2 count as variable. The plane, Generation 1 and Generation 2
        /// can't be removed, and new inputs can only be added after them.
        /// </summary>
        public Boolean IsVariableParam(GH_VarParamEventArgs e)
        {
            if (e.Side != GH_VarParamSide.Input)
            {
                return false;
            }
            else
            {
                return e.Index > 2;
            }
        }

        /// <summary>
        /// The name follows the insertion index; index 3, for example, gives "Generation 3" with
        /// the nickname "G3". The new input is optional and list-access like the fixed generation
        /// inputs.
        /// </summary>
        public IGH_Param ConstructVariable(GH_VarParamEventArgs e)
        {
            Param_Point param = new Param_Point();           // Create new parameter
            param.Name = "Generation " + e.Index;             // Param Name
            param.NickName = "G" + e.Index.ToString();        // Param NickName
            param.Description = "Points in generation " + e.Index;    // Param Description
            param.Optional = true;                                 // Param Optional => True.
            param.Access = GH_ParamAccess.list;               // Param Access => List
            return param;
        }

        public void ManagerConstructed(GH_VarParamSide side, GH_VariableParameterManager manager)
        {
            IGH_ParamNameConstructor construct = new GH_IncrementalParamNameConstructor("G{0}", 0);               // Set name schema to G0, G1, G2...
            manager.NameConstructor = construct;
        }

        /// <summary>
        /// Renumbers every input after the plane, and adds a "Diagram i" output for any generation
        /// that lacks one.
        /// </summary>
        public void ParametersModified(GH_VarParamSide side)
        {
            for (int i = 1; i <= Params.Input.Count - 1; i++)
            {
                Params.Input[i].Name = "Generation " + i;
                Params.Input[i].NickName = "G" + i;
                Params.Input[i].Description = "Point in generation " + i;
                Params.Input[i].Access = GH_ParamAccess.list;
                Params.Input[i].Optional = true;
                if (i - 1 >= Params.Output.Count)
                {
                    Param_Curve param = new Param_Curve();
                    param.Name = "Diagram " + i;
                    param.NickName = "D" + i;
                    param.Description = "Voronoi diagram for generation " + i + " points";
                    param.Access = GH_ParamAccess.list;
                    Params.RegisterOutputParam(param);
                }
            }

            // Removes outputs from the end until there are exactly Input.Count - 1. For example,
            // with 4 inputs and 5 outputs, indices 4 and 3 are removed, leaving D1 to D3.
            for (int i = Params.Output.Count - 1; i >= Params.Input.Count - 1; i += -1)
            {
                Params.UnregisterOutputParameter(Params.Output[i]);
            }
        }
    }
}
