using Eto.Forms;

namespace Commands.UI
{
  /// <summary>
  /// This part's name for the dialog that sizes itself to its content (written from its caller, NotificationModal): the
  /// auto-sizing dialog the account library (TelteRa) already holds.
  /// </summary>
  class AutoSizingDialogCommands<T> : AutoSizingDialog<T>
  {
  }
}
