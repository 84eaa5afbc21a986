/*
 * Names two side panel kinds, Online and Installed, for choosing panel content.
 */
namespace Commands.UI
{
  enum SidePanelType
  {
    Online, Installed
  }
}
