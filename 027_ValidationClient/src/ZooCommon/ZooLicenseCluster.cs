/*
 * Groups ZooLicense objects into one cluster with its own random ClusterId, and derives display
 * values for the whole group from its members. Licenses is a plain public list: constructors and
 * Add append to it, Remove shrinks it, and every property reads it again on each call. The cluster
 * is valid only when every member is valid, and lookups match on the header's LicenseId. State,
 * Computer and User come from the most advanced member or the first member that is not available.
 * SortKey combines one of these values with the first member's serial number and instance so a
 * list of clusters can be ordered by a chosen column.
 */
using Rhino.UI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZooCommon
{
  [System.Runtime.Serialization.DataContract]
  public class ZooLicenseCluster : IComparable
  {
    /// <summary>
    /// Insertion order is kept, and the member at index 0 supplies the serial number, instance and
    /// product used by SortKey and SerialNo.
    /// </summary>
    [System.Runtime.Serialization.DataMember]
    public List<ZooLicense> Licenses = new List<ZooLicense>();

    [System.Runtime.Serialization.DataMember]
    public Guid ClusterId = Guid.NewGuid();

    public ZooLicenseCluster(IEnumerable<ZooLicense> items)
    {
      foreach (var li in items)
        Licenses.Add(li);
    }

    public ZooLicenseCluster(ZooLicense item)
    {
      Licenses.Add(item);
    }

    public void Add(ZooLicense license)
    {
      Licenses.Add(license);
    }

    public void Remove(ZooLicense license)
    {
      Licenses.Remove(license);
    }

    /// <summary>
    /// An empty cluster counts as valid because the loop never runs.
    /// </summary>
    public bool IsValid()
    {
      foreach (var li in Licenses)
        if (!li.IsValid())
          return false;
      return true;
    }

    public ZooLicense GetMatchingLicense(ZooLicenseHeader header)
    {
      foreach (var li in Licenses)
      {
        // Only LicenseId is compared, so the first member with that id is returned whatever its
        // instance number.
        if (li.Header.LicenseId.Equals(header.LicenseId))
          return li;
      }
      return null;
    }

    /// <summary>
    /// Returns 0 when every license here is also contained in the other cluster, using ZooLicense
    /// equality through Contains, and -1 otherwise; it never returns a positive value.
    /// </summary>
    public int CompareTo(object other)
    {
      var cluster = other as ZooLicenseCluster;
      if (cluster == null)
        return -1;

      foreach (var li in Licenses)
        if (!cluster.Licenses.Contains(li))
          return -1;
      return 0;
    }

    public string Product
    {
      get
      {
        // Reduces the member product names to their longest common prefix, e.g. "Rhino 7 Beta" and
        // "Rhino 7" give "Rhino 7". Unrelated names give an empty string, and the next member's
        // name then starts over.
        string s = "";
        foreach (var l in Licenses)
        {
          if (string.IsNullOrWhiteSpace(s))
            s = l.Product;
          else
          {
            var samples = new[] { s, l.Product };
            s = new string(samples.First().Substring(0, samples.Min(sample => sample.Length)).TakeWhile((c, i) => samples.All(sample => sample[i] == c)).ToArray());
          }
        }
        return s;
      }
    }
    public string SortKey(string method)
    {
      // The "zzzzz" key sorts empty clusters after ordinary text keys.
      if (Licenses.Count == 0)
        return "zzzzz";

      switch (method)
      {
        // The instance is padded to four digits, e.g. 7 becomes 0007, so instances sort in numeric
        // order within one serial number.
        case "sn": return $"{Licenses[0].Data.SerialNumber} {Licenses[0].Header.LicenseInstance:0000}";
        case "type": return $"{Type} {Licenses[0].Data.SerialNumber} {Licenses[0].Header.LicenseInstance:0000}";
        case "state": return $"{State} {Licenses[0].Data.SerialNumber} {Licenses[0].Header.LicenseInstance:0000}";
        case "user": return $"{User} {Licenses[0].Data.SerialNumber} {Licenses[0].Header.LicenseInstance:0000}";
        case "computer": return $"{Computer} {Licenses[0].Data.SerialNumber} {Licenses[0].Header.LicenseInstance:0000}";
        case "product":
        default: return $"{Licenses[0].Product} {Licenses[0].Data.SerialNumber} {Licenses[0].Header.LicenseInstance:0000}";
      }
    }
    public string SerialNo {  get { return Licenses[0].SerialNo; } }
    public string Type { get { if (Licenses.Count > 0) return Licenses.First().Type; return "INVALID"; } }
    public string State
    {
      get
      {
        // Takes the highest StateType among the members by enum value. Only CheckedOut and
        // LoanedOut get their own text, and any other maximum reads as Available.
        LicenseStateType max = LicenseStateType.Available;
        foreach (var lic in Licenses)
          if (lic.Status.StateType > max)
            max = lic.Status.StateType;

        switch (max)
        {
          case LicenseStateType.CheckedOut: return "Checked Out";
          case LicenseStateType.LoanedOut: return "In Use";
          default: return "Available";
        }
      }
    }
    public string Computer
    {
      get
      {
        // Reports the computer of the first member that is not Available, or an empty string when
        // all members are available.
        foreach (var lic in Licenses)
          if (lic.Status.StateType != LicenseStateType.Available)
            return lic.Computer;
        return "";
      }
    }
    public string User
    {
      get
      {
        foreach (var lic in Licenses)
          if (lic.Status.StateType != LicenseStateType.Available)
            return lic.User;
        return "";
      }
    }
    public string DateAssigned
    {
      get
      {
        foreach (var lic in Licenses)
        {
          if (lic.Status.DateAssigned.HasValue)
          {
            var date = lic.Status.DateAssigned.Value;
            // Uses the first member that has an assignment date, converted to local time and
            // formatted with the short date and time pattern "g".
            return date.ToLocalTime().ToString("g");
          }
        }
        return "";
      }
    }
  }
}
