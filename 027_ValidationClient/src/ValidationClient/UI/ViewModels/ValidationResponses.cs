/*
 * Plain field holders for a validation result: ValidationResponse pairs a success part (validation
 * code, expiry, serials) with an error part (code, description, contact).
 */
using System.Collections.Generic;

namespace ValidationClient.UI.ViewModels
{
  class ValidationSuccessResponse
  {
    public int code;
    public string description;
    public string version;
    public List<string> cluster_serial_numbers;
    public string validation_code;
    public string expiration_date;
    public string key;
  }

  class ValidationErrorResponse
  {
    public int code;
    public string description;
    public string contact;

    public string existing_device_name;
    public string existing_device_hint;
    public string existing_email_hint;
    /// <summary>
    /// LicenseInCloudZoo uses this flag to choose its heading and whether the login link shows the
    /// registered email or existing_email_hint.
    /// </summary>
    public bool email_has_license_in_cloud_zoo;
  }

  class ValidationResponse
  {
    public ValidationSuccessResponse success;
    public ValidationErrorResponse error;
  }
}
