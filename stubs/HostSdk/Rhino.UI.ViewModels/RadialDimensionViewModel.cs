// Stand-in for the host SDK's radial dimension view model: the text of the dimensions being edited.
using System.Collections.Generic;
using Rhino.DocObjects;

namespace Rhino.UI.ViewModels
{
  public class RadialDimensionViewModel : AnnotationViewModel
  {
    public RadialDimensionViewModel(uint documentSerialNumber, RhinoDoc doc, IEnumerable<RadialDimensionObject> objects, Cep editPart) : base(documentSerialNumber, doc, objects) { }
  }
}
