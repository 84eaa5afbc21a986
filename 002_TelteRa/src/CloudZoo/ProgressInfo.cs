/*
 * Describes a progress step with a ProgressState, a human-readable description and a metadata
 * dictionary. The description comes from the caller when one is given; otherwise a localized
 * default text is chosen by state. Metadata is copied on the way in and again on each read, so the
 * instance never shares storage with the caller's dictionary or with a returned one.
 */
using System.Collections.Generic;
using Rhino.UI;

namespace TelteRa.CloudZoo
{
  public enum ProgressState
  {
    AwaitingLogin,
    UpdatingOpenIDToken,
    GettingLease,
    VoidingLease,
    VoidingLeases,
    LoggingOut,
    Other,
    Info,
    InProgress
  }

  public class ProgressInfo
  {
    public ProgressInfo(ProgressState state, Dictionary<object, object> metadata = null, string customDescription = null)
    {
      // A null metadata argument yields an empty dictionary, so Metadata never returns null.
      if (metadata != null)
        _metadata = new Dictionary<object, object>(metadata);
      else
        _metadata = new Dictionary<object, object>();

      // An empty custom description is still used as given; only null selects the default text.
      if (customDescription != null)
        Description = customDescription;
      else
        Description = _GetProgressStateDescription(state);

      State = state;
    }

    private Dictionary<object,object> _metadata;
    public Dictionary<object,object> Metadata { get { return new Dictionary<object, object>(_metadata); } }

    private string _GetProgressStateDescription(ProgressState state)
    {
      switch (state)
      {
        case ProgressState.AwaitingLogin:
          return Localization.LocalizeString("Your web browser opened to login. Waiting for you to login...", 19);
        case ProgressState.UpdatingOpenIDToken:
          return Localization.LocalizeString("Fetching latest account information...", 20);
        case ProgressState.GettingLease:
          return Localization.LocalizeString("Fetching license from Cloud Zoo...", 21);
        case ProgressState.VoidingLease:
          return Localization.LocalizeString("Returning license to Cloud Zoo...", 22);
        case ProgressState.VoidingLeases:
          return Localization.LocalizeString("Returning licenses to Cloud Zoo...", 23);
        case ProgressState.LoggingOut:
          return Localization.LocalizeString("Logging out of Rhino...", 24);
        // Info and InProgress have no case of their own and get this general text.
        case ProgressState.Other:
        default:
          return Localization.LocalizeString("Performing Cloud Zoo tasks...", 25);
      }
    }

    public string Description { get; private set; }
    public ProgressState State { get; private set; }
  }
}
