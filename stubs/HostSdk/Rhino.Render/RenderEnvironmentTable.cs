// Stand-in for the host SDK's RenderEnvironmentTable: the document's environments.
namespace Rhino.Render
{
  public class RenderEnvironmentTable : RenderContentTable
  {
    internal RenderEnvironmentTable(RhinoDoc doc) : base(doc) { }

    /// <summary>The table's environments (the table holds only environments).</summary>
    public new System.Collections.Generic.IEnumerator<RenderEnvironment> GetEnumerator()
    {
      foreach (var content in (RenderContentTable)this)
        if (content is RenderEnvironment c)
          yield return c;
    }
  }
}
