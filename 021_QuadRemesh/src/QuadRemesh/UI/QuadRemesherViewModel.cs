using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using QuadRemesh.EngineClasses;

namespace QuadRemesh.UI
{
    /// <summary>
    /// What the dialog and the scripted command work on: the settings, the objects to remesh and
    /// the guide curves. Apply remeshes each object with the host's remesher and adds the results
    /// to the document; cancel drops the selection and any unsaved settings.
    /// </summary>
    public class QuadRemesherViewModel
    {
        readonly RhinoDoc m_doc;
        PersistentSettings m_persistentSettings;
        readonly List<RhinoObject> m_objects = new List<RhinoObject>();
        readonly List<RhinoObject> m_guideCurves = new List<RhinoObject>();

        public QuadRemesherViewModel(RhinoDoc doc)
        {
            m_doc = doc;
        }

        /// <summary>Where the settings are kept; setting it loads them.</summary>
        public PersistentSettings PersistentSettings
        {
            get { return m_persistentSettings; }
            set { m_persistentSettings = value; Load(); }
        }

        public QuadRemeshSettings EngineSettings { get; private set; } = QuadRemeshSettings.Load(new PersistentSettings());

        public bool ConvertToSubD { get; set; }

        public bool InterpolateSubD { get; set; }

        public bool SymmetryX { get { return HasAxis("X"); } set { SetAxis("X", value); } }
        public bool SymmetryY { get { return HasAxis("Y"); } set { SetAxis("Y", value); } }
        public bool SymmetryZ { get { return HasAxis("Z"); } set { SetAxis("Z", value); } }

        /// <summary>The axes on, as the host's symmetry flags (X 1, Y 2, Z 4).</summary>
        public int SymmetrySelectedIndex => (SymmetryX ? 1 : 0) | (SymmetryY ? 2 : 0) | (SymmetryZ ? 4 : 0);

        public double TargetEdgeLength
        {
            get { return EngineSettings.TargetEdgeLength; }
            set { EngineSettings.TargetEdgeLength = value; }
        }

        bool HasAxis(string axis) => EngineSettings.SymmetryAxis.Contains(axis);

        void SetAxis(string axis, bool on)
        {
            var axes = "XYZ".Where(a => a.ToString() == axis ? on : HasAxis(a.ToString()));
            EngineSettings.SymmetryAxis = new string(axes.ToArray());
        }

        void Load()
        {
            EngineSettings = QuadRemeshSettings.Load(m_persistentSettings);
            ConvertToSubD = m_persistentSettings.GetBool("ConvertToSubD", false);
            InterpolateSubD = m_persistentSettings.GetBool("InterpolateSubD", false);
        }

        public void SetSelectedObjects(List<RhinoObject> objects)
        {
            m_objects.Clear();
            m_objects.AddRange(objects);
        }

        public void SetSelectedGuideCurves(List<RhinoObject> curves)
        {
            m_guideCurves.Clear();
            m_guideCurves.AddRange(curves);
        }

        /// <summary>
        /// Keeps the settings, remeshes each selected object and adds each result to the document.
        /// An object the remesher fails on is reported and left as it is.
        /// </summary>
        public void ApplyButtonClick()
        {
            if (m_persistentSettings != null)
            {
                EngineSettings.Save(m_persistentSettings);
                m_persistentSettings.SetBool("ConvertToSubD", ConvertToSubD);
                m_persistentSettings.SetBool("InterpolateSubD", InterpolateSubD);
            }

            var parameters = EngineSettings.ToParameters();
            var guides = m_guideCurves.Select(c => c.Geometry as Curve).Where(c => c != null).ToList();
            var made = 0;
            foreach (var obj in m_objects)
            {
                var mesh = obj.Geometry as Mesh;
                if (mesh == null)
                {
                    RhinoApp.WriteLine("Quad remesh: a {0} is no mesh; skipped.", obj.ObjectType);
                    continue;
                }

                var quads = guides.Count == 0 ? mesh.QuadRemesh(parameters) : mesh.QuadRemesh(parameters, guides);
                GeometryBase result = quads;
                if (quads != null && ConvertToSubD)
                    result = SubD.CreateFromMesh(quads, new SubDCreationOptions { InterpolateMeshVertices = InterpolateSubD });
                if (result == null)
                {
                    RhinoApp.WriteLine("Quad remesh failed on a mesh of {0} faces.", mesh.Faces.Count);
                    continue;
                }

                m_doc.Objects.Add(result);
                made++;
            }

            m_doc.Views.Redraw();
            RhinoApp.WriteLine("Quad remesh: {0} of {1} object(s) remeshed.", made, m_objects.Count);
        }

        /// <summary>Drops the selection and the settings not applied; the document stays as it was.</summary>
        public void DialogCancelled()
        {
            m_objects.Clear();
            m_guideCurves.Clear();
            if (m_persistentSettings != null)
                Load();
        }
    }
}
