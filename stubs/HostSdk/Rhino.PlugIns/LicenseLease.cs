// Stand-in for the host SDK's cloud licence lease, as the licence client hands it to the product.
using System;

namespace Rhino.PlugIns
{
  public class LicenseLease
  {
    public LicenseLease(string productId, string groupName, string groupId, string ownerName, string borrowerId, string productTitle, string productVersion, string productType, string leaseId, DateTime issuedAt, DateTime expiration, DateTime renewableUntil)
    {
      ProductId = productId;
      GroupName = groupName;
      GroupId = groupId;
      OwnerName = ownerName;
      BorrowerId = borrowerId;
      ProductTitle = productTitle;
      ProductVersion = productVersion;
      ProductType = productType;
      LeaseId = leaseId;
      IssuedAt = issuedAt;
      Expiration = expiration;
      RenewableUntil = renewableUntil;
    }

    public string ProductId { get; }
    public string GroupName { get; }
    public string GroupId { get; }
    public string OwnerName { get; }
    public string BorrowerId { get; }
    public string ProductTitle { get; }
    public string ProductVersion { get; }
    public string ProductType { get; }
    public string LeaseId { get; }
    public DateTime IssuedAt { get; }
    public DateTime Expiration { get; }
    public DateTime RenewableUntil { get; }
  }
}
