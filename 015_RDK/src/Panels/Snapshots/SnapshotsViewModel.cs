/*
 * Empty view model whose behaviour comes from GenericController.
 */
using Eto.Forms;
using RDK.Controls;

namespace RDK.Panels.Snapshots
{
  class SnapshotsViewModel : GenericController
  {
    public SnapshotsViewModel()
    {
    }
  }
}
