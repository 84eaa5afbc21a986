namespace ZooCommon
{
  using System.Runtime.Serialization;

  /// <summary>
  /// Who asks the LAN licence server for a licence: the user, the computer, and how many processors
  /// a per-core licence counts.
  /// </summary>
  [DataContract]
  public class ZooLicenseUser : IExtensibleDataObject
  {
    public ExtensionDataObject ExtensionData { get; set; }

    [DataMember]
    public string UserName { get; set; }

    [DataMember]
    public string ComputerName { get; set; }

    [DataMember]
    public int ProcessorCount { get; set; } = 1;
  }
}
