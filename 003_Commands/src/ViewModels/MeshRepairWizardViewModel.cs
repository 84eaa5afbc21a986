/*
 * Three-page wizard state for one picked mesh, held by its object id together with the last
 * check's counts. CheckMesh stores the id and calls Report, which reruns the check, shows its log
 * and ticks each problem whose count is above zero. RepairMesh and Undo replace the document's
 * object under that id and then call Report, so the counts follow the mesh now in the document.
 * The document is found by runtime serial number on each use, and page 2's buttons act through
 * host commands rather than through this class.
 */
using System;
using System.Linq;
using Commands.Commands;
using Eto.Forms;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;

namespace Commands.ViewModels
{
  /// <summary>
  /// The Mesh Repair wizard of a document: page 0 checks a mesh and reports on it, page 1 repairs the problems
  /// found (those checked), page 2 hands the mesh to the host's mesh editing commands. A repair can be undone.
  /// </summary>
  class MeshRepairWizardViewModel : ViewModel
  {
    /// <summary>
    /// Document resolves this number each time and is null once that document has closed, which
    /// disables the check button.
    /// </summary>
    readonly uint m_doc;
    int m_page;
    string m_text = Localization.LocalizeString("Check a mesh to see what is wrong with it.", 1219);
    Guid m_mesh_id;
    /// <summary>
    /// A copy of the mesh before the latest repair. Null means there is nothing to undo.
    /// </summary>
    Mesh m_before_repair;
    /// <summary>
    /// Null until a check has run. Until then the count texts show 0 and repair stays disabled.
    /// </summary>
    CRhCheckMeshOutput m_output;
    bool m_degenerate, m_zero_length, m_duplicate, m_non_manifold, m_normals, m_disjoint, m_unify_normals;

    public MeshRepairWizardViewModel(uint documentRuntimeSerialNumber)
    {
      m_doc = documentRuntimeSerialNumber;
      CheckMeshCommand = new Command((s, e) => CheckMesh());
      RepairMeshCommand = new Command((s, e) => RepairMesh());
      UndoCommand = new Command((s, e) => Undo());
      // Next and Back clamp to pages 0..2. On page 2, Next sets 2 again, which the setter ignores
      // without raising CurrentPanelIndexChanged.
      NextCommand = new Command((s, e) => CurrentPanelIndex = Math.Min(2, CurrentPanelIndex + 1));
      BackCommand = new Command((s, e) => CurrentPanelIndex = Math.Max(0, CurrentPanelIndex - 1));
      FinishCommand = new Command((s, e) => { CurrentPanelIndex = 0; Panels.ClosePanel(UI.MeshRepair.MeshRepairPanel.PanelId); });
      // Page 2's buttons run the host's mesh commands on the mesh; their help buttons show each command's help.
      var commands = new[] { "MatchMeshEdge", "DeleteMeshFaces", "PatchSingleFace", "FillMeshHole", "FillMeshHoles", "SplitMeshEdge", "SwapMeshEdge", "RebuildMesh", "AlignMeshVertices" };
      // The underscore prefix runs the English command name whatever the interface language, and
      // the true argument echoes the script to the command line.
      Command Run(string name) => new Command((s, e) => RhinoApp.RunScript("_" + name, true));
      Command Help(string name) => new Command((s, e) => RhinoHelp.Show($"commands/{name.ToLowerInvariant()}.htm"));
      // The array order ties buttons to commands: index 0, MatchMeshEdge, serves the merge-edge
      // button and help button 0.
      P2MergeMeshEdgeCmd = Run(commands[0]);
      P2DeleteFacesCmd = Run(commands[1]);
      P2PatchFaceCmd = Run(commands[2]);
      P2FillHoleCmd = Run(commands[3]);
      P2FillAllHolesCmd = Run(commands[4]);
      P2SplitEdgeCmd = Run(commands[5]);
      P2SwapEdgeCmd = Run(commands[6]);
      P2RebuildMeshCmd = Run(commands[7]);
      P2AlignMeshVerticesCmd = Run(commands[8]);
      P2HelpCmd0 = Help(commands[0]);
      P2HelpCmd1 = Help(commands[1]);
      P2HelpCmd2 = Help(commands[2]);
      P2HelpCmd3 = Help(commands[3]);
      P2HelpCmd4 = Help(commands[4]);
      P2HelpCmd5 = Help(commands[5]);
      P2HelpCmd6 = Help(commands[6]);
      P2HelpCmd7 = Help(commands[7]);
      P2HelpCmd8 = Help(commands[8]);
    }

    public event EventHandler CurrentPanelIndexChanged;

    public int CurrentPanelIndex
    {
      get => m_page;
      set
      {
        if (value == m_page)
          return;
        m_page = value;
        CurrentPanelIndexChanged?.Invoke(this, EventArgs.Empty);
      }
    }

    public string TextAreaText
    {
      get => m_text;
      set => SetProperty(value, ref m_text);
    }

    RhinoDoc Document => RhinoDoc.FromRuntimeSerialNumber(m_doc);

    public bool CheckButtonEnabled => Document != null;

    /// <summary>
    /// The page 2 unify-normals option alone does not enable Repair. A check must have run and a
    /// page 1 box must be ticked.
    /// </summary>
    public bool RepairMeshBtnEnabled => m_output != null && (m_degenerate || m_zero_length || m_duplicate || m_non_manifold || m_normals || m_disjoint);

    public bool NextButtonEnabled => m_mesh_id != Guid.Empty;

    public bool UndoButtonEnabled => m_before_repair != null;

    public Command CheckMeshCommand { get; }
    public Command RepairMeshCommand { get; }
    public Command UndoCommand { get; }
    public Command NextCommand { get; }
    public Command BackCommand { get; }
    public Command FinishCommand { get; }
    public Command P2DeleteFacesCmd { get; }
    public Command P2PatchFaceCmd { get; }
    public Command P2FillHoleCmd { get; }
    public Command P2FillAllHolesCmd { get; }
    public Command P2SplitEdgeCmd { get; }
    public Command P2SwapEdgeCmd { get; }
    public Command P2RebuildMeshCmd { get; }
    public Command P2MergeMeshEdgeCmd { get; }
    public Command P2AlignMeshVerticesCmd { get; }
    public Command P2HelpCmd0 { get; }
    public Command P2HelpCmd1 { get; }
    public Command P2HelpCmd2 { get; }
    public Command P2HelpCmd3 { get; }
    public Command P2HelpCmd4 { get; }
    public Command P2HelpCmd5 { get; }
    public Command P2HelpCmd6 { get; }
    public Command P2HelpCmd7 { get; }
    public Command P2HelpCmd8 { get; }

    string Count(string what, int count) => string.Format(Localization.LocalizeString("{0}: {1}", 1220), what, count);

    public string DegenerateFacesText => Count(Localization.LocalizeString("Degenerate faces", 1221), m_output?.TotalDegenerateFaceCt ?? 0);
    public bool DegererateFacesChecked { get => m_degenerate; set => SetProperty(value, ref m_degenerate); }
    public string ZeroLengthEdgesText => Count(Localization.LocalizeString("Zero length edges", 1222), m_output?.TotalExtremelyShortEdgesCt ?? 0);
    public bool ZeroLengthEdgesChecked { get => m_zero_length; set => SetProperty(value, ref m_zero_length); }
    public string DuplicateFacesText => Count(Localization.LocalizeString("Duplicate faces", 1223), m_output?.TotalDuplicateFaceCt ?? 0);
    public bool DuplicateFacesChecked { get => m_duplicate; set => SetProperty(value, ref m_duplicate); }
    public string NonManifoldEdgesText => Count(Localization.LocalizeString("Non-manifold edges", 1224), m_output?.TotalNonManifoldEdgeCt ?? 0);
    public bool NonManifoldEdgesChecked { get => m_non_manifold; set => SetProperty(value, ref m_non_manifold); }
    public string InconsistentNormalsText => Count(Localization.LocalizeString("Inconsistent normals", 1225), m_output?.TotalRandomFaceNormalCt ?? 0);
    public bool InconsistentNormalsChecked { get => m_normals; set => SetProperty(value, ref m_normals); }
    public string DisjointPiecesText => Count(Localization.LocalizeString("Disjoint pieces", 1226), m_output?.TotalDisjointMeshCt ?? 0);
    public bool DisjointChecked { get => m_disjoint; set => SetProperty(value, ref m_disjoint); }
    public string P2ChkUnifyMeshNormalsTxt => Localization.LocalizeString("Unify mesh normals", 1227);
    public bool P2ChkUnifyMeshNormalsChecked { get => m_unify_normals; set => SetProperty(value, ref m_unify_normals); }

    /// <summary>Asks for a mesh and reports on it; each problem found is checked for repair.</summary>
    void CheckMesh()
    {
      var go = new GetObject();
      go.SetCommandPrompt(Localization.LocalizeString("Select mesh to check", 1228));
      go.GeometryFilter = ObjectType.Mesh;
      // A cancelled pick keeps the earlier mesh and its report.
      if (go.Get() != GetResult.Object)
        return;
      m_mesh_id = go.Object(0).ObjectId;
      Report();
    }

    void Report()
    {
      var objref = new ObjRef(m_mesh_id);
      var output = new CRhCheckMeshOutput();
      MeshRepairTools.RhCheckMesh(new[] { objref }, out var log, ref output);
      m_output = output;
      TextAreaText = log.ToString();
      DegererateFacesChecked = output.TotalDegenerateFaceCt > 0;
      ZeroLengthEdgesChecked = output.TotalExtremelyShortEdgesCt > 0;
      DuplicateFacesChecked = output.TotalDuplicateFaceCt > 0;
      NonManifoldEdgesChecked = output.TotalNonManifoldEdgeCt > 0;
      InconsistentNormalsChecked = output.TotalRandomFaceNormalCt > 0;
      DisjointChecked = output.TotalDisjointMeshCt > 0;
      // A null property name tells listeners that every property may have changed, so all count
      // texts and enabled states refresh together.
      RaisePropertyChanged(null);
    }

    /// <summary>Repairs the problems checked on a copy of the mesh, which takes its place (the old one is kept for Undo).</summary>
    void RepairMesh()
    {
      var doc = Document;
      var obj = doc?.Objects.FindId(m_mesh_id);
      // No document, a deleted object, or an object that is no longer a mesh leaves the document
      // untouched.
      if (!(obj?.Geometry is Mesh mesh))
        return;
      // The work is done on a duplicate, so the document's mesh changes only at Replace.
      var repaired = mesh.DuplicateMesh();
      if (DegererateFacesChecked)
        repaired.Faces.CullDegenerateFaces();
      // Edges shorter than a millionth of the bounding-box diagonal collapse. For example, a flat
      // 100 by 100 mesh has a diagonal of about 141.4, so edges under about 0.000141 go.
      if (ZeroLengthEdgesChecked)
        repaired.CollapseFacesByEdgeLength(false, 1e-6 * repaired.GetBoundingBox(true).Diagonal.Length);
      // This call and ExtractNonManifoldEdges remove faces from the repaired mesh and return them
      // as a separate mesh, which is dropped.
      if (DuplicateFacesChecked)
        repaired.Faces.ExtractDuplicateFaces();
      if (NonManifoldEdgesChecked)
        repaired.ExtractNonManifoldEdges(false);
      if (InconsistentNormalsChecked || P2ChkUnifyMeshNormalsChecked)
        repaired.UnifyNormals();
      // Each repair overwrites this copy, so Undo reaches back only one repair.
      m_before_repair = mesh.DuplicateMesh();
      doc.Objects.Replace(m_mesh_id, repaired);
      if (DisjointChecked)
      {
        // With three pieces, piece 0 replaces the object under the id and pieces 1 and 2 become
        // new objects with the old attributes. Undo later replaces only the object under the id
        // and leaves the added pieces.
        var pieces = repaired.SplitDisjointPieces();
        if (pieces.Length > 1)
        {
          doc.Objects.Replace(m_mesh_id, pieces[0]);
          foreach (var piece in pieces.Skip(1))
            doc.Objects.AddMesh(piece, obj.Attributes);
        }
      }
      doc.Views.Redraw();
      Report();
    }

    void Undo()
    {
      // Clearing the copy after use makes a second Undo do nothing.
      if (m_before_repair == null)
        return;
      Document?.Objects.Replace(m_mesh_id, m_before_repair);
      m_before_repair = null;
      Report();
    }
  }
}
