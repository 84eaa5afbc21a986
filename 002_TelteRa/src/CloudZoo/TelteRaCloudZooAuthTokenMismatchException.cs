/*
 * Defines the error raised when a newly signed-in account differs from the one already in use in
 * Rhino; each constructor builds a localized message and hands it, with an optional inner
 * exception, to TelteRaCloudZooException.
 */
using System;
using RhinoAccounts = TelteRa.RhinoAccounts;
using Localization = Rhino.UI.Localization;

namespace TelteRa.CloudZoo
{
  /// <summary>
  /// Raised when there is a mismatch in credentials while replacing accounts, such as
  /// replacing a TelteRaAccounts.OpenIDConnectToken with a different user's credentials.
  /// </summary>
  [Serializable]
  public class TelteRaCloudZooAuthTokenMismatchException : TelteRaCloudZooException
  {
    /// <summary>
    /// The format puts newUsername at {0} and currentUsername at {1}, so ("old", "new") reads
    /// "logged in as (new) ... using in Rhino (old)".
    /// </summary>
    public TelteRaCloudZooAuthTokenMismatchException(string currentUsername, string newUsername, Exception innerException = null)
    : base(string.Format(Localization.LocalizeString("The account you logged in as ({0}) is different from the one you are currently using in Rhino ({1}).", 18), newUsername, currentUsername), innerException) { }

    public TelteRaCloudZooAuthTokenMismatchException(string message, Exception innerException = null)
    : base(message, innerException) { }

    public TelteRaCloudZooAuthTokenMismatchException(Exception innerException = null)
    : this(Localization.LocalizeString("The credentials of the newly logged in user are not the same as the currently logged in user.", 6), innerException) { }

    /// <summary>
    /// Serialization constructor, which lets the exception be rebuilt from SerializationInfo.
    /// </summary>
    public TelteRaCloudZooAuthTokenMismatchException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
    : base(info, context) { }
  }
}
