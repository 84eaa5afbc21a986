/*
 * Copies an Exception's type, target site, source, help link, stack trace, message, HResult and
 * Data entries into settable properties. It follows the InnerException chain, so each inner
 * exception becomes a nested ExceptionInfo. A null exception yields an instance whose only set
 * value is an empty Data dictionary.
 */
using System;
using System.Collections.Generic;

namespace TelteRa.CloudZoo
{
  public class ExceptionInfo
  {
    /// <summary>
    /// Initialized here so Data is empty rather than null when the exception is null or has no data
    /// entries.
    /// </summary>
    public Dictionary<object,object> Data { get; set; } = new Dictionary<object,object>();

    private void _RecursivelyConstructExceptionInfo(Exception exception)
    {
      Type = exception.GetType();
      TargetSite = exception.TargetSite?.ToString();
      Source = exception.Source;
      HelpLink = exception.HelpLink;
      StackTrace = exception.StackTrace;
      Message = exception.Message;
      HResult = exception.HResult;
      foreach (object key in exception.Data.Keys)
        Data[key] = exception.Data[key];
      // Recursion goes through the public constructor and stops at the innermost exception, whose
      // InnerExceptionInfo stays null.
      if (exception.InnerException != null)
        InnerExceptionInfo = new ExceptionInfo(exception.InnerException);
    }

    public ExceptionInfo(Exception exception)
    {
      if (exception != null)
        _RecursivelyConstructExceptionInfo(exception);
    }

    public Type Type { get; set; }
    public string TargetSite { get; set; }
    public string Source { get; set; }
    public string HelpLink { get; set; }
    public string StackTrace { get; set; }
    public virtual string Message { get; set; }
    public Int32 HResult { get; set; }
    public ExceptionInfo InnerExceptionInfo { get; set; }
  }
}
