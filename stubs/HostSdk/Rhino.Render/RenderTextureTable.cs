// Stand-in for the host SDK's RenderTextureTable: the document's textures.
namespace Rhino.Render
{
  public class RenderTextureTable : RenderContentTable
  {
    internal RenderTextureTable(RhinoDoc doc) : base(doc) { }

    /// <summary>The table's textures (the table holds only textures).</summary>
    public new System.Collections.Generic.IEnumerator<RenderTexture> GetEnumerator()
    {
      foreach (var content in (RenderContentTable)this)
        if (content is RenderTexture c)
          yield return c;
    }
  }
}
