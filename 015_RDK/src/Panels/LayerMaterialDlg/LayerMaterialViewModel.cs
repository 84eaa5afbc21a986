/*
 * View model for the layer material dialog, adding nothing to GenericController.
 */
using RDK.Controls;

namespace RDK.Panels.LayerMaterialDlg
{
  class LayerMaterialViewModel : GenericController
  {
    public LayerMaterialViewModel() : base()
    {
    }
  }
}
