using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Rhino.UI;

namespace ZooClient
{
  /// <summary>
  /// Wraps one WCF channel to the license server. Any failed call throws a ClientChannelException
  /// with a localized message. After that the channel is spent and IsValid stays false.
  /// </summary>
  class ClientChannel : IDisposable
  {
    string m_host_name;
    ChannelFactory<ZooCommon.IZooClientService> m_factory;
    ZooCommon.IZooClientService m_channel;
    BasicHttpBinding m_binding;
    EndpointAddress m_endpoint;
    object m_locker;
    bool m_disposed;

    /// <summary>
    /// Format template shared by both ThrowFaultException overloads. {0} receives the message
    /// mapped from the server fault.
    /// </summary>
    string sysAdminMessage = Localization.LocalizeString("{0}\n\nPlease contact your system administrator for assistance.",2);

    public ClientChannel()
    {
      m_host_name = string.Empty;
      m_locker = new object();
      m_disposed = false;
    }

    /// <summary>
    /// Returns false on a null or empty host without building anything. A creation failure throws
    /// instead of returning false.
    /// </summary>
    public bool Create(string host)
    {
      m_host_name = host;
      if (string.IsNullOrEmpty(m_host_name))
        return false;

      bool rc = false;
      try
      {
        m_binding = new BasicHttpBinding();
        var endpoint_address = string.Format("http://{0}:80/teltera/zoo/5/client/basic", m_host_name);
        m_endpoint = new EndpointAddress(endpoint_address);
        m_factory = new ChannelFactory<ZooCommon.IZooClientService>(m_binding, m_endpoint);
        m_channel = m_factory.CreateChannel();
        rc = true;
      }
      catch(Exception ex)
      {
        // The Throw helpers always throw, so the fields assigned before the failure are released
        // first.
        Dispose();
        ThrowCreationException(ex);
      }
      return rc;
    }

    /// <summary>
    /// Every service wrapper checks this first. A disposed or half-built channel makes the wrapper
    /// return its default result (null or false) without calling out.
    /// </summary>
    public bool IsValid()
    {
      if (null != m_factory && null != m_channel && !m_disposed)
        return true;
      return false;
    }

    /// <summary>
    /// Catch order matters: FaultException derives from CommunicationException, so it must come
    /// before it to get the server fault code mapped.
    /// </summary>
    public string Echo(string message)
    {
      if (IsValid())
      {
        try
        {
          return m_channel.Echo(message);
        }
        catch(FaultException ex)
        {
          Dispose();
          ThrowFaultException(ex);
        }
        catch (CommunicationException ex)
        {
          Dispose();
          ThrowCommunicationException(ex);
        }
        catch(TimeoutException ex)
        {
          Dispose();
          ThrowTimeoutException(ex);
        }
        catch (System.Exception ex)
        {
          Dispose();
          ThrowGeneralException(ex);
        }
      }
      return null;
    }

    public ZooCommon.ZooLicense LoanOutLicense(ZooCommon.ZooLicenseUser user, Guid productId, int productBuildType, string productTitle)
    {
      if (IsValid())
      {
        try
        {
          var lic = m_channel.LoanOutLicense(user, productId, productBuildType, productTitle);
          // A reply that fails its own IsValid check is reported as null, the same as when no call
          // was made.
          if (lic.IsValid())
            return lic;
          else
            return null;
        }
        catch (FaultException ex)
        {
          // Passing the product title lets a NoLicenseAvailable fault name the product in its
          // message.
          Dispose();
          ThrowFaultException(ex, productTitle);
        }
        catch (CommunicationException ex)
        {
          Dispose();
          ThrowCommunicationException(ex);
        }
        catch (TimeoutException ex)
        {
          Dispose();
          ThrowTimeoutException(ex);
        }
        catch (System.Exception ex)
        {
          Dispose();
          ThrowGeneralException(ex);
        }
      }
      return null;
    }

    public bool LoanInLicense(ZooCommon.ZooLicenseUser user, ZooCommon.ZooLicenseHeader header)
    {
      if (IsValid())
      {
        try
        {
          return m_channel.LoanInLicense(user, header);
        }
        catch (FaultException ex)
        {
          Dispose();
          ThrowFaultException(ex);
        }
        catch (CommunicationException ex)
        {
          Dispose();
          ThrowCommunicationException(ex);
        }
        catch (TimeoutException ex)
        {
          Dispose();
          ThrowTimeoutException(ex);
        }
        catch (System.Exception ex)
        {
          Dispose();
          ThrowGeneralException(ex);
        }
      }
      return false;
    }

    public ZooCommon.ZooLicenseStatus CheckOutLicense(ZooCommon.ZooLicenseUser user, ZooCommon.ZooLicenseHeader header)
    {
      if (IsValid())
      {
        try
        {
          var status = m_channel.CheckOutLicense(user, header);
          if (status.IsValid())
            return status;
          else
            return null;
        }
        catch (FaultException ex)
        {
          Dispose();
          ThrowFaultException(ex);
        }
        catch (CommunicationException ex)
        {
          Dispose();
          ThrowCommunicationException(ex);
        }
        catch (TimeoutException ex)
        {
          Dispose();
          ThrowTimeoutException(ex);
        }
        catch (System.Exception ex)
        {
          Dispose();
          ThrowGeneralException(ex);
        }
      }
      return null;
    }

    public ZooCommon.ZooLicenseStatus CheckInLicense(ZooCommon.ZooLicenseUser user, ZooCommon.ZooLicenseHeader header)
    {
      if (IsValid())
      {
        try
        {
          var status = m_channel.CheckInLicense(user, header);
          if (status.IsValid())
            return status;
          else
            return null;
        }
        catch (FaultException ex)
        {
          Dispose();
          ThrowFaultException(ex);
        }
        catch (CommunicationException ex)
        {
          Dispose();
          ThrowCommunicationException(ex);
        }
        catch (TimeoutException ex)
        {
          Dispose();
          ThrowTimeoutException(ex);
        }
        catch (System.Exception ex)
        {
          Dispose();
          ThrowGeneralException(ex);
        }
      }
      return null;
    }

    public bool UpdateLicense(ZooCommon.ZooLicenseUser user, ZooCommon.ZooLicenseHeader header)
    {
      if (IsValid())
      {
        try
        {
          return m_channel.UpdateLicense(user, header);
        }
        catch (FaultException ex)
        {
          Dispose();
          ThrowFaultException(ex);
        }
        catch (CommunicationException ex)
        {
          Dispose();
          ThrowCommunicationException(ex);
        }
        catch (TimeoutException ex)
        {
          Dispose();
          ThrowTimeoutException(ex);
        }
        catch (System.Exception ex)
        {
          Dispose();
          ThrowGeneralException(ex);
        }
      }
      return false;
    }

    public bool IsCheckOutEnabled(ZooCommon.ZooLicenseUser user)
    {
      if (IsValid())
      {
        try
        {
          return m_channel.IsCheckOutEnabled(user);
        }
        catch (FaultException ex)
        {
          Dispose();
          ThrowFaultException(ex);
        }
        catch (CommunicationException ex)
        {
          Dispose();
          ThrowCommunicationException(ex);
        }
        catch (TimeoutException ex)
        {
          Dispose();
          ThrowTimeoutException(ex);
        }
        catch (System.Exception ex)
        {
          Dispose();
          ThrowGeneralException(ex);
        }
      }
      return false;
    }

    /// <summary>
    /// Standard dispose pattern. Only the disposing branch releases anything, and m_disposed is set
    /// only there.
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    public void Dispose(bool disposing)
    {
      if (!m_disposed)
      {
        if (disposing)
        {
          // Get rid of managed resources
          lock (m_locker)
          {
            // Abort is used instead of Close, so teardown does not block or throw on a channel
            // that is already faulted.
            if (null != m_channel)
            {
              ((IClientChannel)m_channel).Abort();
              m_channel = null;
            }
            if (null != m_factory)
            {
              m_factory.Abort();
              m_factory = null;
            }
            m_endpoint = null;
            m_binding = null;
          }
          m_disposed = true;
        }
      }
    }

    public bool IsDisposed()
    {
      return m_disposed;
    }

    /// <summary>
    /// Each Throw helper always throws. The exception argument is not included in the message shown
    /// to the user.
    /// </summary>
    public void ThrowCreationException(System.Exception ex)
    {
      throw new ClientChannelException(string.Format(Localization.LocalizeString("There was a problem creating a communication channel with \"{0}\".\n\nPlease contact your system administrator for assistance.", 1), m_host_name));
    }

    public void ThrowFaultException(System.ServiceModel.FaultException ex)
    {
      var msg = FaultExceptionMessage(ex, null);
      throw new ClientChannelException(string.Format(sysAdminMessage, msg));
    } 

    public void ThrowFaultException(System.ServiceModel.FaultException ex, string productTitle)
    {
      var msg = FaultExceptionMessage(ex, productTitle);
      throw new ClientChannelException(string.Format(sysAdminMessage, msg));
    }

    public void ThrowCommunicationException(System.ServiceModel.CommunicationException ex)
    {
      throw new ClientChannelException(string.Format(Localization.LocalizeString("There was a problem communicating with \"{0}\".\n\nPlease contact your system administrator for assistance.", 3), m_host_name));
    }

    public void ThrowTimeoutException(System.TimeoutException ex)
    {
      throw new ClientChannelException(string.Format(Localization.LocalizeString("The service operation has timed out.\n\nPlease contact your system administrator for assistance.", 4)));
    }

    public void ThrowGeneralException(System.Exception ex)
    {
      throw new ClientChannelException(string.Format(Localization.LocalizeString("An unknown exception has occurred.\n\nPlease contact your system administrator for assistance.",5)));
    }

    /// <summary>
    /// Maps a numeric fault code name to a localized message. A null exception gives an empty
    /// string. A non-numeric or unmapped code, or a code whose mapped text is empty, falls back to
    /// ex.Message.
    /// </summary>
    public string FaultExceptionMessage(System.ServiceModel.FaultException ex, string productTitle)
    {
      string message = string.Empty;
      if (null == ex)
        return message;

      if (false == string.IsNullOrEmpty(ex.Code.Name))
      {
        int ex_val = 0;
        if (int.TryParse(ex.Code.Name, out ex_val))
        {
          switch ((ZooCommon.ZooServiceFault)(ex_val))
          {
            case ZooCommon.ZooServiceFault.UnknownError:
              message = Localization.LocalizeString("Zoo server unknown error.", 88);
              break;
            case ZooCommon.ZooServiceFault.UnauthorizedClient:
              message = Localization.LocalizeString("This host is not an authorized client of this Zoo server.", 89);
              break;
            case ZooCommon.ZooServiceFault.LicenseTableError:
              message = Localization.LocalizeString("Zoo server license table error.", 90);
              break;
            case ZooCommon.ZooServiceFault.NoLicenseAvailable:
              if (string.IsNullOrEmpty(productTitle))
                message = Localization.LocalizeString("No licenses available.", 91);
              else
                message = String.Format(Localization.LocalizeString("No {0} licenses available.", 92), productTitle);
              break;
            case ZooCommon.ZooServiceFault.LicenseCheckOutNotEnabled:
              message = Localization.LocalizeString("License check out not enabled on this Zoo server.", 93);
              break;
            case ZooCommon.ZooServiceFault.LicenseCheckOutFailure:
              message = Localization.LocalizeString("Zoo server license check out failure.", 94);
              break;
            case ZooCommon.ZooServiceFault.LicenseCheckInNotEnabled:
              message = Localization.LocalizeString("License check in not enabled on this Zoo server.", 95);
              break;
            case ZooCommon.ZooServiceFault.LicenseCheckInFailure:
              message = Localization.LocalizeString("Zoo server license check in failure.", 96);
              break;
          }
        }
      }

      if (string.IsNullOrEmpty(message))
        message = ex.Message;

      return message;
    }

  }
}
