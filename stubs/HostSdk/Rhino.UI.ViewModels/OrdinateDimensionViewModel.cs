// Stand-in for the host SDK's ordinate dimension view model: the text of the dimensions being edited.
using System.Collections.Generic;
using Rhino.DocObjects;

namespace Rhino.UI.ViewModels
{
  public class OrdinateDimensionViewModel : AnnotationViewModel
  {
    public OrdinateDimensionViewModel(uint documentSerialNumber, RhinoDoc doc, IEnumerable<OrdinateDimensionObject> objects, Cep editPart) : base(documentSerialNumber, doc, objects) { }
  }
}
