/*
 * Declares a view model class that adds no members to GenericController.
 */
using Eto.Forms;
using RDK.Controls;

namespace RDK.Panels.ObjectMaterialPropertiesPage
{
  class ObjectMaterialViewModel : GenericController
  {
    public ObjectMaterialViewModel()
    {
    }
  }
}
