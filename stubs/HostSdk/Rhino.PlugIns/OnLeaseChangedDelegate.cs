// Stand-in for the host SDK's lease callback of a product; the product may give an icon for its licence.
namespace Rhino.PlugIns
{
  public delegate void OnLeaseChangedDelegate(LicenseLeaseChangedEventArgs args, out System.Drawing.Icon icon);
}
