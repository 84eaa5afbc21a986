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
    }

    static uint g_lastSerialNumber;

    public uint RuntimeSerialNumber { get; }

    /// <summary>Whether the document is open for work (this host has no documents that are being loaded or closed).</summary>
    public bool IsAvailable => true;

    /// <summary>The open documents: this host has one, the active one.</summary>
    public static RhinoDoc[] OpenDocuments() => ActiveDoc == null ? new RhinoDoc[0] : new[] { ActiveDoc };

    public static event System.EventHandler<DocumentEventArgs> CloseDocument;

    public static event System.EventHandler<DocumentEventArgs> ActiveDocumentChanged;

    public static RhinoDoc ActiveDoc { get; internal set; }

    public bool IsHeadless { get; }

    public DocObjects.Tables.ObjectTable Objects { get; }

    public double ModelAngleToleranceRadians { get; set; } = System.Math.PI / 180;

    public DocObjects.Tables.ViewTable Views { get; } = new DocObjects.Tables.ViewTable();

    public double ModelAbsoluteTolerance { get; set; } = 0.01;

    public DocObjects.ObjectAttributes CreateDefaultAttributes() => new DocObjects.ObjectAttributes();
  }
}
