/*
 * A data-contract record of a LAN licence's status, with copying, reset and check-out expiry
 * queries. Initialize, run by both constructors, sets the state to Available with an empty session
 * list and no dates; the copy constructor then takes over another status's values. Expiry is
 * measured against the current UTC time, and a missing expiry date means the check-out never
 * expires.
 */
namespace ZooCommon
{
  using System;
  using System.Collections.Generic;
  using System.Runtime.Serialization;

  /// <summary>
  /// A LAN licence's state as its server reports it: who holds it and until when a check-out runs.
  /// </summary>
  [DataContract]
  public class ZooLicenseStatus : IExtensibleDataObject
  {
    /// <summary>
    /// Holds members the data contract does not know, so they survive being read and written again.
    /// </summary>
    public ExtensionDataObject ExtensionData { get; set; }

    [DataMember]
    public LicenseStateType StateType { get; set; }

    /// <summary>
    /// The users holding the licence.
    /// </summary>
    [DataMember]
    public List<ZooLicenseUser> Sessions { get; set; }

    [DataMember]
    public DateTime? DateAssigned { get; set; }

    [DataMember]
    public DateTime? DateUpdated { get; set; }

    /// <summary>
    /// Null when a check-out does not expire.
    /// </summary>
    [DataMember]
    public DateTime? DateToExpireCheckOut { get; set; }

    public ZooLicenseStatus()
    {
      Initialize();
    }

    public ZooLicenseStatus(ZooLicenseStatus src)
    {
      Initialize();
      if (null != src)
      {
        StateType = src.StateType;
        // A new list with the same sessions, so adding to or removing from one status's list
        // leaves the other's alone; a null source list becomes an empty one.
        Sessions = new List<ZooLicenseUser>(src.Sessions ?? new List<ZooLicenseUser>());
        DateAssigned = src.DateAssigned;
        DateUpdated = src.DateUpdated;
        DateToExpireCheckOut = src.DateToExpireCheckOut;
      }
    }

    public void Initialize()
    {
      StateType = LicenseStateType.Available;
      Sessions = new List<ZooLicenseUser>();
      DateAssigned = null;
      DateUpdated = null;
      DateToExpireCheckOut = null;
    }

    public bool IsValid()
    {
      // Deserialization does not run constructors, so a status read from data can lack a session
      // list; this check catches that, as well as a state value outside the enum.
      return Enum.IsDefined(typeof(LicenseStateType), StateType) && null != Sessions;
    }

    public bool CheckOutExpires()
    {
      return DateToExpireCheckOut.HasValue;
    }

    public bool IsCheckOutExpired()
    {
      return DateToExpireCheckOut.HasValue && DateToExpireCheckOut.Value < DateTime.UtcNow;
    }

    public bool DaysToCheckOutExpire(ref int remainingDays)
    {
      // remainingDays is left as it was when there is no expiry date.
      if (!DateToExpireCheckOut.HasValue)
        return false;
      // Days is the whole-day part, cut toward zero: 1.9 days left gives 1, expired half a day ago
      // gives 0, expired 2.5 days ago gives -2.
      remainingDays = (DateToExpireCheckOut.Value - DateTime.UtcNow).Days;
      return true;
    }
  }
}
