/*
 * Names two UI modalities: modeless as zero and modal as one.
 */
#pragma warning disable 1591
namespace RDK.Controls.Definitions
{
  internal enum RhRdkUiModalities
  {
    Modeless    = 0,
    Modal       = 1,
  }

}
#pragma warning restore 1591
