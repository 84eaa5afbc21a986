// Stand-in for the host SDK's RenderMaterialTable: the document's materials.
namespace Rhino.Render
{
  public class RenderMaterialTable : RenderContentTable
  {
    internal RenderMaterialTable(RhinoDoc doc) : base(doc) { }

    /// <summary>The table's materials (the table holds only materials).</summary>
    public new System.Collections.Generic.IEnumerator<RenderMaterial> GetEnumerator()
    {
      foreach (var content in (RenderContentTable)this)
        if (content is RenderMaterial c)
          yield return c;
    }
  }
}
