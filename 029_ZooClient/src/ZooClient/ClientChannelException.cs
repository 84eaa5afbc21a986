/*
 * Defines an application exception type with the usual empty, message and message-plus-inner
 * constructors, plus a protected serialization constructor that takes serialization info and
 * context.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Authentication;
using Newtonsoft.Json.Linq;
using TelteRa.RhinoAccounts;
using Rhino.Runtime;
using ZooCommon;
using static ZooCommon.Log;

namespace ZooClient
{
  class ClientChannelException : ApplicationException
  {
    public ClientChannelException()
    {
    }

    public ClientChannelException(string message)
      : base(message)
    {
    }

    public ClientChannelException(string message, Exception inner)
      : base(message, inner)
    {
    }

    protected ClientChannelException(SerializationInfo info, StreamingContext context)
    {
    }
  }
}
