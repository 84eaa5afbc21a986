/*
 * Named integer sub-status codes for the licence discovery service's answers. Because they are
 * const, each value is compiled into every assembly that uses it, so a change here reaches those
 * assemblies only when they are rebuilt.
 */
namespace ZooConfig
{
  /// <summary>
  /// The sub-status the licence discovery service answers with.
  /// </summary>
  public static class SubStatus
  {
    public const int LICENSE_KEY_MISMATCH = 902;
    public const int NO_STATUS = 907;
    public const int UNASSIGNED_LICENSE_FOUND = 908;
    public const int MOVE_COMPLETE = 909;
    public const int ASSIGN_COMPLETE = 910;
    public const int NOT_FOUND_IN_SYSTEM = 911;
    public const int REQUEST_VERIFEID_LICENSE = 913;
    public const int REQUEST_LICENSE_KEY = 914;
    public const int EMAIL_MISMATCH = 915;
    public const int ASSIGNED_TO_DEVICE = 916;
    public const int ASSIGNED_TO_EXTERNAL_DEVICE = 917;
    public const int TRANSFER_SID_TO_EXERNAL_DEVICE = 918;
    public const int TRANSFER_NON_SID_TO_EXERNAL_DEVICE = 919;
    public const int TRANSFER_CLOUD_TO_EXTERNAL_DEVICE = 920;
    public const int ENTITLEMENT_FOUND = 921;
    public const int ENTITLEMENT_NOT_FOUND = 922;
    public const int DEBUG_EXIT = 999;
  }
}
