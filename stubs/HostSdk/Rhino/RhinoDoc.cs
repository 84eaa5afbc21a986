// Stand-in for the host SDK's document: its object table in memory.
namespace Rhino
{
  public class RhinoDoc
  {
    public RhinoDoc(bool headless = false)
    {
      IsHeadless = headless;
      Objects = new DocObjects.Tables.ObjectTable(this);
      RuntimeSerialNumber = ++g_lastSerialNumber;
      g_documents[RuntimeSerialNumber] = new System.WeakReference<RhinoDoc>(this);
      Views = new DocObjects.Tables.ViewTable(this);
    }

    static uint g_lastSerialNumber;
    static readonly System.Collections.Generic.Dictionary<uint, System.WeakReference<RhinoDoc>> g_documents = new System.Collections.Generic.Dictionary<uint, System.WeakReference<RhinoDoc>>();

    /// <summary>The document's number for this session.</summary>
    public uint RuntimeSerialNumber { get; }

    public static RhinoDoc FromRuntimeSerialNumber(uint serialNumber) =>
      g_documents.TryGetValue(serialNumber, out var doc) && doc.TryGetTarget(out var target) ? target : null;

    public DocObjects.Tables.LayerTable Layers { get; } = new DocObjects.Tables.LayerTable();

    public static RhinoDoc ActiveDoc { get; internal set; }

    public bool IsHeadless { get; }

    public DocObjects.Tables.ObjectTable Objects { get; }

    public DocObjects.Tables.ViewTable Views { get; }

    public double ModelAbsoluteTolerance { get; set; } = 0.01;

    public DocObjects.ObjectAttributes CreateDefaultAttributes() => new DocObjects.ObjectAttributes();
  }
}
