/*
 * MenuTask.UserExecute casts its native integer result straight to these values.
 */
#pragma warning disable 1591

namespace RDK.Controls.Definitions
{
  internal enum UserExecuteResult
  { // return value from UserExecute(...)
    kSuccess  = 0,
    kFailure  = 1,
    kCancel   = 2
  }
}

#pragma warning restore 1591
