namespace ZooCommon
{
  using System;
  using System.ServiceModel;

  /// <summary>
  /// The LAN licence server's client service (SOAP 1.1): a failed operation answers with a fault
  /// whose code names a ZooServiceFault.
  /// </summary>
  [ServiceContract]
  public interface IZooClientService
  {
    [OperationContract]
    string Echo(string message);

    [OperationContract]
    ZooLicense LoanOutLicense(ZooLicenseUser user, Guid productId, int productBuildType, string productTitle);

    [OperationContract]
    bool LoanInLicense(ZooLicenseUser user, ZooLicenseHeader header);

    [OperationContract]
    ZooLicenseStatus CheckOutLicense(ZooLicenseUser user, ZooLicenseHeader header);

    [OperationContract]
    ZooLicenseStatus CheckInLicense(ZooLicenseUser user, ZooLicenseHeader header);

    [OperationContract]
    bool UpdateLicense(ZooLicenseUser user, ZooLicenseHeader header);

    [OperationContract]
    bool IsCheckOutEnabled(ZooLicenseUser user);
  }
}
