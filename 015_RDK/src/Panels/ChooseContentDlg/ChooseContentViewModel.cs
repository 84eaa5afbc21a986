/*
 * Declares an empty ChooseContentViewModel deriving from GenericController.
 */
namespace RDK.Panels.ChooseContentDlg
{
  internal class ChooseContentViewModel : RDK.Controls.GenericController
    {
        public ChooseContentViewModel() { }
    }
}
