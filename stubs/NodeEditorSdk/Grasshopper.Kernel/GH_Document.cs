// Stand-in for the node editor's document: its objects in memory; a solution solves each component in turn on
// the data it holds (the stand-in has no wires between objects).
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;

namespace Grasshopper.Kernel
{
  public class GH_Document : IDisposable
  {
    readonly List<IGH_DocumentObject> m_objects = new List<IGH_DocumentObject>();

    /// <summary>The editor-wide switch for solutions.</summary>
    public static bool EnableSolutions { get; set; } = true;

    /// <summary>Whether the user is pressing Escape to stop a solution; the host reads no keyboard, so never.</summary>
    public static bool IsEscapeKeyDown() => false;

    public GH_Document()
    {
      RhinoDocument = RhinoDoc.ActiveDoc;
    }

    public bool Enabled { get; set; } = true;

    public bool RaiseEvents { get; set; } = true;

    public string FilePath { get; set; }

    public bool IsModified { get; set; }

    /// <summary>The host document this editor document belongs to.</summary>
    public RhinoDoc RhinoDocument { get; set; }

    public Guid DocumentID { get; } = Guid.NewGuid();

    public event EventHandler<GH_DocObjectEventArgs> ObjectsAdded;

    public event EventHandler<GH_DocObjectEventArgs> ObjectsDeleted;

    /// <summary>The object of this document with that instance id (topLevel: the stand-in has no nested objects), or null.</summary>
    public IGH_DocumentObject FindObject(Guid id, bool topLevel) => m_objects.FirstOrDefault(o => o.InstanceGuid == id);

    public IList<IGH_DocumentObject> Objects => m_objects.AsReadOnly();

    /// <summary>Places the object in this document (update: solve it straight away).</summary>
    public bool AddObject(IGH_DocumentObject docObject, bool update)
    {
      if (docObject == null || m_objects.Contains(docObject))
        return false;
      m_objects.Add(docObject);
      if (docObject is GH_DocumentObject documentObject)
      {
        documentObject.m_document = this;
        documentObject.AddedToDocument(this);
      }
      if (update)
        NewSolution(false);
      return true;
    }

    public int ObjectCount => m_objects.Count;

    /// <summary>The active objects that are not locked (disabled).</summary>
    public List<IGH_ActiveObject> EnabledObjects() => m_objects.OfType<IGH_ActiveObject>().Where(o => !(o is GH_ActiveObject a && a.Locked)).ToList();

    /// <summary>Collects every enabled parameter's data anew and solves every enabled component, when solutions are on and the document is enabled.</summary>
    public void NewSolution(bool expireAllObjects) => NewSolution(expireAllObjects, GH_SolutionMode.Default);

    public void NewSolution(bool expireAllObjects, GH_SolutionMode mode)
    {
      if (!EnableSolutions || !Enabled)
        return;
      foreach (var param in EnabledObjects().OfType<IGH_Param>())
      {
        param.ClearData();
        param.CollectData();
      }
      foreach (var component in EnabledObjects().OfType<IGH_Component>())
        component.ComputeData();
    }

    public void Dispose() => m_objects.Clear();

    /// <summary>Names of the undo records made (the stand-in keeps no undo states).</summary>
    public List<string> UndoRecords { get; } = new List<string>();

    public GH_UndoUtil UndoUtil => new GH_UndoUtil(this);

    public Expressions.GH_ExpressionParser CreateExpressionParser() => new Expressions.GH_ExpressionParser();
  }
}
