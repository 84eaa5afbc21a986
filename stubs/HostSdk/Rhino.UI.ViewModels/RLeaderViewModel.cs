// Stand-in for the host SDK's leader view model: the leader's text and style, and its wrap width.
using System.Collections.Generic;
using System.Linq;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Rhino.UI.ViewModels
{
  public class RLeaderViewModel : AnnotationViewModel
  {
    readonly Leader m_leader;
    double? m_wrap_width;

    public RLeaderViewModel(uint documentSerialNumber, RhinoDoc doc, Leader leader, DimensionStyle style) : base(documentSerialNumber, doc, leader, style)
    {
      m_leader = leader;
    }

    public RLeaderViewModel(uint documentSerialNumber, RhinoDoc doc, IEnumerable<LeaderObject> objects, Cep editPart) : base(documentSerialNumber, doc, objects)
    {
      m_leader = objects?.FirstOrDefault()?.LeaderGeometry;
    }

    /// <summary>The width text wraps at: the text's own width until it is set.</summary>
    public double WrapWidth
    {
      get => m_wrap_width ?? m_leader?.TextModelWidth ?? 0;
      set => m_wrap_width = value;
    }
  }
}
