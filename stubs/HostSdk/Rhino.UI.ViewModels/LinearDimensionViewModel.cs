// Stand-in for the host SDK's linear dimension view model: the text of the dimensions being edited.
using System.Collections.Generic;
using Rhino.DocObjects;

namespace Rhino.UI.ViewModels
{
  public class LinearDimensionViewModel : AnnotationViewModel
  {
    public LinearDimensionViewModel(uint documentSerialNumber, RhinoDoc doc, IEnumerable<LinearDimensionObject> objects, ViewEditCreate editPart) : base(documentSerialNumber, doc, objects) { }
  }
}
