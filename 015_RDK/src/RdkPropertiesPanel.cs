using System.Threading;
using System.Threading.Tasks;
using Rhino;
using Rhino.DocObjects;

namespace RDK
{
  /// <summary>
  /// The panel an object properties page of the rendering kit shows: the page hands it the document and the
  /// selected objects (DisplayData), tells it when it opens or closes, and lets it clean up.
  /// </summary>
  public class RdkPropertiesPanel : Eto.Forms.Panel
  {
    /// <summary>The document the panel last displayed.</summary>
    public RhinoDoc m_doc { get; set; }

    /// <summary>The preview task last started for the panel, and its cancellation.</summary>
    public static Task _latestTask { get; set; }

    public static CancellationTokenSource m_source { get; set; }

    public static CancellationToken m_token { get; set; }

    public virtual void DisplayData(RhinoDoc doc) => m_doc = doc;

    public virtual void DisplayData(RhinoDoc doc, RhinoObject[] objects) => DisplayData(doc);

    public virtual void DisplayData(RhinoDoc doc, System.Collections.Generic.List<uint> objectSerialNumbers) => DisplayData(doc);

    public virtual void PageOpening(bool active) { }

    public virtual void CleanUp() { }

    /// <summary>A label of the panel's kind.</summary>
    public Eto.Forms.Label NewLabel(string text) => new Eto.Forms.Label { Text = text };

    /// <summary>The document's views show the modifier's change (whether it is on or not).</summary>
    public void ReDraw(bool? on) => m_doc?.Views.Redraw();

    public void ReDraw() => m_doc?.Views.Redraw();
  }
}
