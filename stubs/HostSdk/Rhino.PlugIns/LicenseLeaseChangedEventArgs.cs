// Stand-in for the host SDK's lease change: the new lease, or null when the lease was voided.
namespace Rhino.PlugIns
{
  public class LicenseLeaseChangedEventArgs : System.EventArgs
  {
    public LicenseLeaseChangedEventArgs(LicenseLease lease)
    {
      Lease = lease;
    }

    public LicenseLease Lease { get; }
  }
}
