/*
 * Event arguments that describe a product by its id, title, version and type, passed as separate
 * values rather than as a LeaseToken. All four are fixed at construction.
 */
using System;

namespace TelteRa.CloudZoo
{
  public class OnLeaseVoidedArgs : EventArgs
  {
    public OnLeaseVoidedArgs(Guid productId, string productTitle, string productVersion, string productType)
    {
      ProductId = productId;
      ProductTitle = productTitle;
      ProductVersion = productVersion;
      ProductType = productType;
    }
    public Guid ProductId { get; private set; }
    public string ProductTitle { get; private set; }
    public string ProductVersion { get; private set; }
    public string ProductType { get; private set; }
  }
}
