// Stand-in for the host SDK's document: its object table in memory.
namespace Rhino
{
  public class RhinoDoc
  {
    public RhinoDoc(bool headless = false)
    {
      IsHeadless = headless;
      Objects = new DocObjects.Tables.ObjectTable(this);
    }

    public static RhinoDoc ActiveDoc { get; internal set; }

    public bool IsHeadless { get; }

    public DocObjects.Tables.ObjectTable Objects { get; }

    public DocObjects.Tables.ViewTable Views { get; } = new DocObjects.Tables.ViewTable();

    /// <summary>The model's absolute tolerance (a new document's default, in its units).</summary>
    public double ModelAbsoluteTolerance { get; set; } = 0.001;

    public double ModelAngleToleranceRadians { get; set; } = System.Math.PI / 180;
  }
}
