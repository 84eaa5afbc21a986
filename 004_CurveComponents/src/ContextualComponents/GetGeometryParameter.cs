/*
 * Provides a Grasshopper parameter that lets the user pick Rhino geometry from the command line,
 * with a right-click menu that holds a per-type selection filter and a delete-input toggle.
 * AutoAssignContextualData runs a GetObject prompt loop and collects picks into the shared
 * geometries list until Enter, Cancel or the AtMost limit is reached. Picks pass through
 * AssignContextualData, either after every pick when Immediate is set or once at the end. The Undo
 * option removes the last pick, or steps the context's SolveIndex back when there are no picks.
 * The filter and the toggle are saved by Write and restored by Read, and the preview members let
 * the parameter draw its data in the viewports.
 */
namespace ContextualComponents
{
    [System.Runtime.InteropServices.Guid("41DD7BA9-1F53-49D9-AF42-A9270B0E9454")]
    public sealed class GetGeometryParameter : ContextualParameter<Grasshopper.Kernel.Types.IGH_GeometricGoo>, Grasshopper.Kernel.IGH_PreviewObject
    {
        private bool m_hidden;

        // Geometry list containing the currently selected geometries.
        private System.Collections.Generic.List<Grasshopper.Kernel.Types.IGH_GeometricGoo> geometries = new System.Collections.Generic.List<Grasshopper.Kernel.Types.IGH_GeometricGoo>();



        /// <summary>
        /// Get the default Contextual option filter. PointCloud and Grips cannot be requested from Get objects.
        /// </summary>
        private static Rhino.DocObjects.ObjectType DefaultFilter => Rhino.DocObjects.ObjectType.Point | Rhino.DocObjects.ObjectType.Curve | Rhino.DocObjects.ObjectType.Surface | Rhino.DocObjects.ObjectType.Brep | Rhino.DocObjects.ObjectType.PolysrfFilter | Rhino.DocObjects.ObjectType.Mesh | Rhino.DocObjects.ObjectType.SubD;

        /// <summary>
        /// The option filter used for retrieving geometry.
        /// </summary>
        private Rhino.DocObjects.ObjectType Filter { get;set; }

        /// <summary>
        /// If set to true, the parameter will delete geometry input every time the solution recomputes.
        /// </summary>
        private bool DeleteInput { get;set; }



        /// <summary>
        /// Initializes a new instance of the Contextual Geometry Parameter class.
        /// </summary>
        public GetGeometryParameter()
          : base("Get Geometry", "Get Geometry", "Contextual geometry input.")
        {
            // Starting from DefaultFilter means all six menu types start checked on a new
            // parameter; Read replaces this with the stored filter when a file is loaded.
            Filter = DefaultFilter;
        }
        /// <summary>
        /// Hidden, IsPreviewCapable, ClippingBox and the two draw methods implement
        /// IGH_PreviewObject by forwarding to the base class's preview helpers.
        /// </summary>
        public bool Hidden { get{return m_hidden;}set{m_hidden = value; } }
        public bool IsPreviewCapable { get{return true;} }
        public Rhino.Geometry.BoundingBox ClippingBox { get{return Preview_ComputeClippingBox();} }

        public void DrawViewportMeshes(Grasshopper.Kernel.IGH_PreviewArgs args)
        {
            Preview_DrawMeshes(args);
        }

        public void DrawViewportWires(Grasshopper.Kernel.IGH_PreviewArgs args)
        {
            Preview_DrawWires(args);
        }

        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            // The flags are widened through uint before being stored as a long, so the stored
            // value is never negative.
            writer.SetInt64("Filter", (uint)Filter);
            writer.SetBoolean("DeleteInput", DeleteInput);
            return base.Write(writer);
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            // A file without the key leaves the toggle off.
            bool deleteinput=false;
            reader.TryGetBoolean("DeleteInput", ref deleteinput);
            DeleteInput=deleteinput;

            // When the key is missing, the filter falls back to DefaultFilter; the long is
            // narrowed back through uint to rebuild the flags.
            long filter=(uint)DefaultFilter;//cast as uint
            reader.TryGetInt64("Filter", ref filter);
            Filter=(Rhino.DocObjects.ObjectType)(uint)filter;
            return base.Read(reader);
        }

        // Use the standard geometry parameter icon, marked as contextual.
        protected override System.Drawing.Bitmap Internal_Icon_24x24 { get { System.Guid geometryParamGuid = new System.Guid("AC2BC2CB-70FB-4dd5-9C78-7E1EA97FE278"); System.Drawing.Bitmap geometryParamIcon = Grasshopper.Instances.ComponentServer.EmitObjectIcon(geometryParamGuid); return ContextualiseIcon(geometryParamIcon); } }

        /// <summary>
        /// Returns whether the input geometry should be deleted after solving.
        /// </summary>
        public bool GetDeleteInputValue()
        {
            return DeleteInput;
        }
        
        /// <summary>
        /// We override the menu append function here so we can add a toggle for deleting geometry after the solution recomputes. Doing so 
        /// emulates Rhino's input behavior when running commands.
        /// </summary>
        /// <param name="menu"></param>
        protected override void Menu_AppendContextualItems(System.Windows.Forms.ToolStripDropDown menu)
        {
            //Add our contextual option filter to the menu append handler.
            Menu_AppendSeparator(menu);
            // Items get no click handler; the shared MouseDown handler reads the type from Tag,
            // which lets it tell left clicks from right clicks.
            System.Windows.Forms.ToolStripMenuItem tmipoints = Menu_AppendItem(menu, "Points", null, true, Filter.HasFlag(Rhino.DocObjects.ObjectType.Point));
            tmipoints.Tag = Rhino.DocObjects.ObjectType.Point;
            tmipoints.MouseDown += MenuItem_MouseDown;

            System.Windows.Forms.ToolStripMenuItem tmicurves = Menu_AppendItem(menu, "Curves", null, true, Filter.HasFlag(Rhino.DocObjects.ObjectType.Curve));
            tmicurves.Tag = Rhino.DocObjects.ObjectType.Curve;
            tmicurves.MouseDown += MenuItem_MouseDown;

            System.Windows.Forms.ToolStripMenuItem tmisurfaces = Menu_AppendItem( menu, "Surfaces", null, true, Filter.HasFlag(Rhino.DocObjects.ObjectType.Surface));
            tmisurfaces.Tag = Rhino.DocObjects.ObjectType.Surface;
            tmisurfaces.MouseDown += MenuItem_MouseDown;

            System.Windows.Forms.ToolStripMenuItem tmibreps = Menu_AppendItem( menu, "Breps", null, true, Filter.HasFlag(Rhino.DocObjects.ObjectType.Brep));
            tmibreps.Tag = Rhino.DocObjects.ObjectType.Brep;
            tmibreps.MouseDown += MenuItem_MouseDown;

            System.Windows.Forms.ToolStripMenuItem tmisubds = Menu_AppendItem( menu, "SubDs", null, true, Filter.HasFlag(Rhino.DocObjects.ObjectType.SubD));
            tmisubds.Tag = Rhino.DocObjects.ObjectType.SubD;
            tmisubds.MouseDown += MenuItem_MouseDown;

            System.Windows.Forms.ToolStripMenuItem tmimeshes = Menu_AppendItem( menu, "Meshes", null, true, Filter.HasFlag(Rhino.DocObjects.ObjectType.Mesh));
            tmimeshes.Tag = Rhino.DocObjects.ObjectType.Mesh;
            tmimeshes.MouseDown += MenuItem_MouseDown;

            //Add a clickable toggle for input deletion.
            Menu_AppendSeparator(menu);
            // Unlike the filter items, this toggle uses an ordinary click handler, and changing it
            // expires the solution.
            Menu_AppendItem(menu, "Delete input after solve", DeleteInputClickHandler, true, this.DeleteInput);
        }

        private void MenuItem_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // The undo step is recorded before the button is checked, so a click with another
            // button records a step even though it changes nothing.
            RecordUndoEvent("Geometry Filter");
            var mi = (System.Windows.Forms.ToolStripMenuItem)sender;
            var o = (Rhino.DocObjects.ObjectType)mi.Tag;

            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                // Toggle the clicked geometry type in the filter.
                if (Filter.HasFlag(o))
                {
                    // Example: with Filter = Point | Curve, a left click on Curves clears that bit
                    // and leaves Point; a second left click sets it again.
                    Filter &= ~o;
                }
                else
                {
                    Filter |= o;
                }
            }
            else if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                // A right click isolates the clicked type: the filter is set to the clicked type
                // alone.
                Filter = o;
            }
        }

        /// <summary>
        /// Handle clicks on the "delete input" menu option.
        /// </summary>
        private void DeleteInputClickHandler(object sender, System.EventArgs e)
        {
            RecordUndoEvent("Delete Input Changed");
            DeleteInput = !DeleteInput;
            // Expiring with recompute makes the new setting take effect at once; filter edits, by
            // contrast, only affect the next prompt.
            ExpireSolution(true);
        }

        /// <summary>
        /// Auto-assign base class members using a GetObject interaction.
        /// </summary>
        public override bool AutoAssignContextualData(Grasshopper.Kernel.GH_ParameterContext context)
        {
            // Without an owning document there is nothing to re-solve, so the method returns false
            // before any prompt is shown.
            var parent_doc = OnPingDocument();
            if (parent_doc == null)
                return false;

            // Picks from an earlier call are discarded, so each call starts with an empty list.
            geometries.Clear();
            while (true)
            {
                // A new GetObject on each pass lets the options, the pre-selection mode and the
                // filter be rebuilt from the current pick count.
                using (var go = new Rhino.Input.Custom.GetObject())
                {
                    // If no Undo option is added, the int.MaxValue sentinel stays, and the
                    // OptionIndex comparison further down cannot match.
                    int option_index = int.MaxValue;
                    if (context.SolveIndex > 0 || geometries.Count > 0)
                    {
                        option_index = go.AddOption("Undo");
                    }

                    // Only the first pass accepts pre-selected objects; later passes turn this
                    // off, so objects still selected from earlier picks are not taken again
                    // automatically.
                    if (geometries.Count == 0)
                    {
                        go.EnablePreSelect(true, true);
                    }
                    else
                    {
                        go.EnablePreSelect(false, true);
                    }

                    go.AcceptNothing(true);

                    var filteroption = Filter;
                    // PolysrfFilter tracks the Brep bit, since the menu has no item for it:
                    // checking Breps also admits polysurfaces, and unchecking Breps removes them.
                    if ((filteroption & Rhino.DocObjects.ObjectType.Brep) == Rhino.DocObjects.ObjectType.Brep)
                    {
                        filteroption |= Rhino.DocObjects.ObjectType.PolysrfFilter;
                    }
                    else
                    {
                        filteroption &= ~Rhino.DocObjects.ObjectType.PolysrfFilter;
                    }

                    go.GeometryFilter = filteroption;
                    go.SetCommandPrompt(ImpliedPrompt);

                    // A single-item parameter uses a plain Get; otherwise GetMultiple enforces
                    // AtLeast, and an unbounded AtMost of int.MaxValue is passed as -1.
                    var rc = AtMost == 1 ? go.Get() : go.GetMultiple(AtLeast, AtMost == int.MaxValue ? -1 : AtMost);

                    // Cancel drops everything collected in this call and returns false, even if
                    // picks were made.
                    if (rc == Rhino.Input.GetResult.Cancel)
                    {
                        context.RhinoDoc.Objects.UnselectAll();
                        context.RhinoDoc.Views.Redraw();
                        return false;
                    }

                    // Pressing Enter with nothing selected ends the loop; the picks gathered so
                    // far are assigned after it.
                    if (rc == Rhino.Input.GetResult.Nothing)
                    {
                        break;
                    }

                    if (rc == Rhino.Input.GetResult.Object)
                    {
                        foreach (var objref in go.Objects())
                        {
                            // Extrusion sub-object picks keep only the picked profile curve or
                            // side surface, not the whole object.
                            if (objref.GeometryComponentIndex.ComponentIndexType == Rhino.Geometry.ComponentIndexType.ExtrusionProfile)
                            {
                                geometries.Add(new Grasshopper.Kernel.Types.GH_Curve(objref.Curve()));
                            }
                            else if (objref.GeometryComponentIndex.ComponentIndexType == Rhino.Geometry.ComponentIndexType.ExtrusionSurface)
                            {
                                geometries.Add(new Grasshopper.Kernel.Types.GH_Surface(objref.Surface()));
                            }
                            else
                            {
                                geometries.Add(Grasshopper.Kernel.GH_Convert.ObjRefToGeometry(objref));
                            }
                        }
                        // In Immediate mode the data is assigned and solved after every pick, so
                        // results appear while the prompt is still open.
                        if (Immediate)
                        {
                            AssignContextualData(geometries);
                            parent_doc.NewSolution(false, Grasshopper.Kernel.GH_SolutionMode.CommandLine);
                        }
                    }

                    // Undo with picks removes the last one and re-solves; with no picks and
                    // SolveIndex above zero, it clears the data, decrements SolveIndex and returns
                    // true.
                    if (rc == Rhino.Input.GetResult.Option && option_index == go.OptionIndex())
                    {
                        if (geometries.Count > 0)
                        {
                            geometries.RemoveAt(geometries.Count - 1);
                            AssignContextualData(geometries);
                            parent_doc.NewSolution(false, Grasshopper.Kernel.GH_SolutionMode.CommandLine);
                        }
                        else if (context.SolveIndex > 0)
                        {
                            geometries.Clear();
                            AssignContextualData(geometries);
                            parent_doc.NewSolution(false, Grasshopper.Kernel.GH_SolutionMode.CommandLine);
                            context.SolveIndex--;
                            context.RhinoDoc.Objects.UnselectAll();
                            context.RhinoDoc.Views.Redraw();
                            return true;
                        }
                    }

                    // Example: with AtMost = 3, the loop ends after the third pick without waiting
                    // for Enter.
                    if (geometries.Count >= AtMost)
                        break;
                }
            }

            context.RhinoDoc.Objects.UnselectAll();
            context.RhinoDoc.Views.Redraw();

            // With no picks, nothing is assigned and the method returns false.
            if (geometries.Count == 0)
                return false;

            AssignContextualData(geometries);
            return true;
        }

        /// <summary>
        /// Returns a typed enumerable list containing the items selected by the contextual rendering.
        /// </summary>
        public System.Collections.Generic.IEnumerable<Grasshopper.Kernel.Types.IGH_GeometricGoo> GetContextualGeometry()
        {
            // The iterator is lazy, so callers see the list as it is when they enumerate it, not
            // when they call.
            if (geometries.Count != 0)
            {
                foreach (Grasshopper.Kernel.Types.IGH_GeometricGoo geometry in geometries)
                {
                    yield return geometry;
                }
            }
        }

        protected override Grasshopper.Kernel.Types.IGH_GeometricGoo ToT(object value) { return Grasshopper.Kernel.GH_Convert.ToGeometricGoo(value); }
        protected override object FromT(Grasshopper.Kernel.Types.IGH_GeometricGoo value) { 
            var geom = Grasshopper.Kernel.GH_Convert.ToGeometryBase(value);
            // A Point geometry is unwrapped to its Point3d location; all other geometry is
            // returned as the GeometryBase from GH_Convert.
            if (geom is Rhino.Geometry.Point)
                return ((Rhino.Geometry.Point) geom).Location;
            return geom;
            
        }

        /// <summary>
        /// This function builds and returns a JSON array string for the parameter data.
        /// </summary>
        /// <param name="padding"></param>
        public override string VolatileDataToJsonArray(int padding)
        {
            // The array is always empty, whatever data the parameter holds: with padding 2 the
            // result is "[", a newline, "  ]" and a newline.
            string pad = "".PadRight(padding);
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.AppendLine("[");
            sb.AppendLine(pad + "]");
            return sb.ToString();
        }

    }
}
