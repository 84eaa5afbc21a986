/*
 * Supplies the shared base for panels that switch a Rhino visual analysis mode on and off. Each
 * constructed subclass records its type in a static list, and one static document-close handler
 * hides every recorded panel once no other document stays open. OnAddRemoveObjects picks objects
 * through GetAnalysisObject, which uses a per-mode geometry filter and prompt. It then hands them
 * to EnableAnalysisMode, which toggles each object with redraw suspended and redraws once if
 * anything changed. Closing the panel clears the mode from every object in every open document and
 * turns off the mode's user interface.
 */
using System;
using System.Collections.Generic;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input.Custom;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.UI.Controls;
using static Rhino.UI.Panels;

namespace Commands.UI
{
  public abstract class AnalysisDisplayPanel : Scrollable, IPanel
  {

    /// <summary>
    /// Static so that the CloseDocument subscription is made once for all panel instances; a
    /// non-null value marks the hook as done.
    /// </summary>
    static EventHandler<DocumentEventArgs> _onCloseDocument;
    /// <summary>
    /// Holds each concrete panel type constructed so far, once each; OnCloseDocument walks this
    /// list to hide them.
    /// </summary>
    static readonly List<Type> _panelTypes = new List<Type>();

    /// <summary>
    /// Re-entry guard: it is set while PanelClosing disables the mode, so a nested PanelClosing
    /// call returns at once.
    /// </summary>
    bool _panelClosing;

    protected AnalysisDisplayPanel(Guid analysisModeId)
    {
      Border = BorderType.None;
      AnalysisModeId = analysisModeId;
      Padding = RhinoLayout.Padding(3);

      // Make sure we hook the document close event so we can hide this tab when the last doc gets closed.
      if (_onCloseDocument == null)
        RhinoDoc.CloseDocument += _onCloseDocument = OnCloseDocument;

      // GetType yields the concrete subclass, so the derived panel is recorded rather than this
      // abstract base.
      var panelType = GetType();

      if (!_panelTypes.Contains(panelType))
        _panelTypes.Add(panelType);
    }

    private void OnCloseDocument(object sender, DocumentEventArgs e)
    {
      // With two or more documents open, the closing one is not the last and nothing is hidden.
      // For example, a Length of 2 returns here. A null result or a Length of 0 or 1 goes on to
      // hide the panels.
      var openDocs = RhinoDoc.OpenDocuments();
      if (openDocs != null && openDocs.Length > 1)
        return;

      // On macOS each panel is hidden through its floating panel. Elsewhere the dock bar tab is
      // closed for the closing document's serial number, or 0 when the event carries no document.
      var runningOnMac = HostUtils.RunningOnOSX;

      foreach (var pt in _panelTypes)
      {
        if (runningOnMac)
          Panels.FloatPanel(pt, FloatPanelMode.Hide);
        else
        {
          var document = e?.Document?.RuntimeSerialNumber;
          UnsafeNativeMethods.RHC_RhinoUiOpenCloseDockbarTab(document ?? 0, pt.GUID, false, false);
        }
      }
    }

    public Guid AnalysisModeId { get; }

    /// <summary>
    /// Looked up again on every access, not cached.
    /// </summary>
    VisualAnalysisMode AnalysisMode => VisualAnalysisMode.Find(AnalysisModeId);

    #region IPanel methods

    /// <summary>
    /// An empty or null iconResource registers no icon. perDocPanel chooses a per-document panel
    /// over a system-wide one.
    /// </summary>
    public static void RegisterPanel(Type type, string name, string iconResource, bool perDocPanel = false)
    {
      Panels.RegisterPanel(
        CommandsPlugIn.Instance,
        type,
        name,
        string.IsNullOrEmpty(iconResource) ? null : Rhino.Resources.Assets.Rhino.SystemDrawing.Icons.TryGet(iconResource),
        perDocPanel ? Rhino.UI.PanelType.PerDoc : Rhino.UI.PanelType.System);
    }

    /// <summary>
    /// Both arguments are ignored; the mode is turned off in all open documents, not just the one
    /// whose panel closes.
    /// </summary>
    public void PanelClosing(uint documentSerialNumber, bool onCloseDocument)
    {
      if (_panelClosing)
        return;

      _panelClosing = true;

      DisableAnalysisMode();

      _panelClosing = false;
    }

    public void PanelHidden(uint documentSerialNumber, ShowPanelReason reason)
    { }

    public void PanelShown(uint documentSerialNumber, ShowPanelReason reason)
    { }
    #endregion

    /// <summary>
    /// Returns true only when the object is non-null, supports the mode, is not already in the
    /// requested state, and its own call reports success. For example, enable=true on an object
    /// already in the mode returns false without touching it.
    /// </summary>
    protected static bool EnableVisualAnalysisMode(RhinoObject obj, VisualAnalysisMode mode, bool enable)
    {
      if (obj == null || !mode.ObjectSupportsAnalysisMode(obj))
        return false;

      var inMode = enable == obj.InVisualAnalysisMode(mode);

      if (inMode) // no state change
        return false;

      if (mode.Id == VisualAnalysisMode.RhinoEdgeAnalysisModeId)
        obj.Select(true, true, false, false, false, false);

      return obj.EnableVisualAnalysisMode(mode, enable);
    }

    public bool EnableAnalysisMode(IEnumerable<ObjRef> objects, bool enable)
    {
      return EnableAnalysisMode(objects, AnalysisModeId, enable);
    }

    /// <summary>
    /// The document comes from the first object that has one. From that point until the loop ends,
    /// redraw stays off, so many objects cost a single redraw. Returns false when no object yielded
    /// a document or none changed state.
    /// </summary>
    public static bool EnableAnalysisMode(IEnumerable<ObjRef> objects, Guid analysisModeId, bool enable)
    {
      var changedMode = false;
      var mode = VisualAnalysisMode.Find(analysisModeId);

      RhinoDoc doc = null;

      foreach (var o in objects)
      {
        // A null ObjRef gives a null object, which EnableVisualAnalysisMode rejects as unchanged.
        var obj = o?.Object();

        if (doc == null)
        {
          doc = obj?.Document;

          if (doc != null)
            doc.Views.RedrawEnabled = false;
        }

        changedMode |= EnableVisualAnalysisMode(obj, mode, enable);
      }

      if (doc != null)
        doc.Views.RedrawEnabled = true;

      if (doc == null || !changedMode)
        return false;

      // Required to update the view.
      if (changedMode)
        doc.Views.Redraw();

      return changedMode;
    }

    /// <summary>
    /// Visits every object of every open document and redraws only those documents in which at
    /// least one object changed.
    /// </summary>
    public static void DisableAnalysisMode(Guid analysisModeId)
    {
      var mode = VisualAnalysisMode.Find(analysisModeId);

      var docs = RhinoDoc.OpenDocuments();
      foreach (var doc in docs)
      {
        doc.Views.RedrawEnabled = false;

        var changedObject = false;
        var objects = doc.Objects;

        foreach (var obj in objects)
        {
          changedObject |= EnableVisualAnalysisMode(obj, mode, false);
        }

        doc.Views.RedrawEnabled = true;

        if (changedObject)
          doc.Views.Redraw();
      }

      // Required to update view and enable (or disable) the panel UI (CRhinoVisualAnalysisMode::EnableUserInterface).
      mode?.EnableUserInterface(false);
    }

    protected void DisableAnalysisMode()
    {
      DisableAnalysisMode(AnalysisModeId);
    }

    public static void RedrawAllDocuments()
    {
      var docs = RhinoDoc.OpenDocuments();

      foreach (var doc in docs)
        doc.Views.Redraw();
    }

    /// <summary>
    /// Returns true when objects were added or removed and false when selection was cancelled or
    /// nothing changed.
    /// </summary>
    protected bool OnAddRemoveObjects(bool addObject)
    {
      // Uses the active document's serial number, or 0 when there is no active document.
      UnsafeNativeMethods.CRhinoApp_SetFocusToMainWindow(RhinoDoc.ActiveDoc?.RuntimeSerialNumber ?? 0);

      // Edge continuity picks no objects here: a native call adds or removes a pair, all documents
      // are redrawn, and the result is always true.
      if (AnalysisModeId == VisualAnalysisMode.RhinoEdgeContinuityAlalysisModeId)
      {
        if (addObject)
          UnsafeNativeMethods.CRhEdgeContinuity_AddEdgeContinuityPair();
        else
          UnsafeNativeMethods.CRhEdgeContinuity_RemoveEdgeContinuityPair();

        RedrawAllDocuments();

        return true;
      }

      // The constructor sets the prompt and throws for any mode id outside the seven it knows.
      // That is the same set the filter branches below accept.
      var go = new GetAnalysisObject(AnalysisModeId, addObject);
      var mode = AnalysisMode;

      if (mode == null)
        return false;

      // The base filter is shared by every mode; each branch below widens it with the extra object
      // types that mode accepts.
      var filter = (ObjectType.Surface
                    | ObjectType.Brep
                    | ObjectType.PolysrfFilter
                    | ObjectType.Extrusion);

      if (AnalysisModeId == VisualAnalysisMode.RhinoEdgeAnalysisModeId)
      {
        go.GeometryFilter = filter | ObjectType.Mesh | ObjectType.InstanceReference;
      }
      else if (AnalysisModeId == VisualAnalysisMode.RhinoCurvatureGraphAnalysisModeId)
      {
        go.GeometryFilter = filter | ObjectType.Curve | ObjectType.InstanceReference;
      }
      else if (AnalysisModeId == VisualAnalysisMode.RhinoZebraStripeAnalysisModeId
               || AnalysisModeId == VisualAnalysisMode.RhinoEmapAnalysisModeId
               || AnalysisModeId == VisualAnalysisMode.RhinoDraftAngleAnalysisModeId)
      {
        go.GeometryFilter = filter | ObjectType.Mesh | ObjectType.SubD;
      }
      else if (AnalysisModeId == VisualAnalysisMode.RhinoCurvatureColorAnalyisModeId)
      {
        go.GeometryFilter = filter | ObjectType.Mesh;
      }
      else if (AnalysisModeId == VisualAnalysisMode.RhinoThicknessAnalysisModeId)
      {
        go.GeometryFilter = filter | ObjectType.Mesh;
      }
      else
      {
        throw new Exception("Unsupported analysis mode");
      }

      go.EnablePressEnterWhenDonePrompt(true);
      go.SubObjectSelect = false;
      go.GroupSelect = true;

      // Requires at least one object; a maximum of 0 places no upper limit on the count.
      go.GetMultiple(1, 0);

      // Cancel or any other non-success result returns without changing any object.
      if (go.CommandResult() != Result.Success)
        return false;

      var objects = go.Objects();

      return EnableAnalysisMode(objects, addObject);
    }

    /// <summary>
    /// Object picker that carries the analysis mode id, so that its prompt and filter can depend on
    /// the mode.
    /// </summary>
    class GetAnalysisObject : GetObject
    {
      public GetAnalysisObject(Guid analysisModeId, bool add)
      {
        AnalysisModeId = analysisModeId;

        if (add)
          SetAddPrompt();
        else
          SetRemovePrompt();
      }

      Guid AnalysisModeId { get; }

      /// <summary>
      /// In curvature color mode, a mesh object whose mesh already has principal curvatures is
      /// refused. All other cases defer to the base filter.
      /// </summary>
      public override bool CustomGeometryFilter(RhinoObject rhObject, GeometryBase geometry, ComponentIndex componentIndex)
      {
        // Don't allow principal curvature display to be set if the
        // mesh already has it.
        if (AnalysisModeId == VisualAnalysisMode.RhinoCurvatureColorAnalyisModeId)
        {
          if (rhObject is MeshObject meshObject)
          {
            var mesh = meshObject.MeshGeometry;

            if (mesh.HasPrincipalCurvatures)
              return false;
          }
        }
        return base.CustomGeometryFilter(rhObject, geometry, componentIndex);
      }

      /// <summary>
      /// Either sets a mode-specific prompt and returns true or throws for an unknown mode.
      /// </summary>
      public bool SetAddPrompt()
      {
        var assembly = GetType().Assembly;

        if (VisualAnalysisMode.RhinoCurvatureGraphAnalysisModeId == AnalysisModeId)
          SetCommandPrompt(Localization.LocalizeString("Select objects for curvature graph display", assembly, 1997));
        else if (VisualAnalysisMode.RhinoEdgeAnalysisModeId == AnalysisModeId)
          SetCommandPrompt(Localization.LocalizeString("Select surfaces, polysurfaces or meshes for edge display", assembly, 1998));
        else if (VisualAnalysisMode.RhinoZebraStripeAnalysisModeId == AnalysisModeId)
          SetCommandPrompt(Localization.LocalizeString("Select objects for zebra stripe analysis", assembly, 1999));
        else if (VisualAnalysisMode.RhinoEmapAnalysisModeId == AnalysisModeId)
          SetCommandPrompt(Localization.LocalizeString("Select objects for environment map analysis", assembly, 2000));
        else if (VisualAnalysisMode.RhinoCurvatureColorAnalyisModeId == AnalysisModeId)
          SetCommandPrompt(Localization.LocalizeString("Select objects for curvature analysis", assembly, 2001));
        else if (VisualAnalysisMode.RhinoDraftAngleAnalysisModeId == AnalysisModeId)
          SetCommandPrompt(Localization.LocalizeString("Select objects for draft angle analysis", assembly, 2002));
        else if (VisualAnalysisMode.RhinoThicknessAnalysisModeId == AnalysisModeId)
          SetCommandPrompt(Localization.LocalizeString("Select objects for thickness analysis", assembly, 2003));
        else
          throw new Exception("Unsupported analysis mode");

        return true;
      }

      /// <summary>
      /// Mirrors SetAddPrompt with removal wording for the same seven modes.
      /// </summary>
      public bool SetRemovePrompt()
      {
        var assembly = GetType().Assembly;

        if (VisualAnalysisMode.RhinoCurvatureGraphAnalysisModeId == AnalysisModeId)
          SetCommandPrompt(Localization.LocalizeString("Select objects to remove curvature graph display", assembly, 2007));
        else if (VisualAnalysisMode.RhinoEdgeAnalysisModeId == AnalysisModeId)
          SetCommandPrompt(Localization.LocalizeString("Select surfaces, polysurfaces or meshes to remove edge display", assembly, 2008));
        else if (VisualAnalysisMode.RhinoZebraStripeAnalysisModeId == AnalysisModeId)
          SetCommandPrompt(Localization.LocalizeString("Select objects to remove zebra stripe analysis", assembly, 2009));
        else if (VisualAnalysisMode.RhinoEmapAnalysisModeId == AnalysisModeId)
          SetCommandPrompt(Localization.LocalizeString("Select objects to remove environment map analysis", assembly, 2010));
        else if (VisualAnalysisMode.RhinoCurvatureColorAnalyisModeId == AnalysisModeId)
          SetCommandPrompt(Localization.LocalizeString("Select objects to remove curvature analysis", assembly, 2011));
        else if (VisualAnalysisMode.RhinoDraftAngleAnalysisModeId == AnalysisModeId)
          SetCommandPrompt(Localization.LocalizeString("Select objects to remove draft angle analysis", assembly, 2012));
        else if (VisualAnalysisMode.RhinoThicknessAnalysisModeId == AnalysisModeId)
          SetCommandPrompt(Localization.LocalizeString("Select objects to remove thickness analysis", assembly, 2013));
        else
          throw new Exception("Unsupported analysis mode");

        return true;
      }
    }
  }
}
