// Stand-in for the host SDK's angular dimension view model: the text of the dimensions being edited.
using System.Collections.Generic;
using Rhino.DocObjects;

namespace Rhino.UI.ViewModels
{
  public class AngularDimensionViewModel : AnnotationViewModel
  {
    public AngularDimensionViewModel(uint documentSerialNumber, RhinoDoc doc, IEnumerable<AngularDimensionObject> objects, Cep editPart) : base(documentSerialNumber, doc, objects) { }
  }
}
