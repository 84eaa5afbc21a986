using Rhino;

namespace RDK.Panels.MeshModifiers
{
  /// <summary>
  /// An object properties page of a mesh modifier (thickening, edge softening, shut lining, displacement): it works
  /// on the document the page was last shown for.
  /// </summary>
  public abstract class MeshableObjectRdkPropertiesPage : RdkPropertiesPage
  {
    protected RhinoDoc m_doc;

    /// <summary>The objects a mesh modifier works on: those the host meshes.</summary>
    public override Rhino.DocObjects.ObjectType SupportedTypes => Rhino.DocObjects.ObjectType.Mesh | Rhino.DocObjects.ObjectType.Surface | Rhino.DocObjects.ObjectType.Brep | Rhino.DocObjects.ObjectType.Extrusion | Rhino.DocObjects.ObjectType.SubD;

    /// <summary>Whether the page works on sub-objects (faces of a polysurface or mesh).</summary>
    public virtual bool SupportsSubObjects => false;

    protected virtual void Dispose(bool bDisposing)
    {
      m_timer.Stop();
    }
  }
}
