// Stand-in for the update-service client's channel: it connects to the update service on a host. No update service
// runs here, so creating the channel finds no endpoint, as the client does when the service is not running, and a
// channel that was never connected refuses requests.
using System;
using System.Globalization;
using System.ServiceModel;

namespace TelteRaUpdateClient
{
  public class ClientChannel : IDisposable
  {
    const string NotConnected = "The channel is not connected to the update service.";

    public void Create(string host) => throw new EndpointNotFoundException($"No update service is listening on {host}.");

    public void RegisterProduct(CallerId caller, Guid productId, Version version, Platform platform, Edition edition, CultureInfo locale, StabilityLevel stabilityLevel) =>
      throw new CommunicationObjectFaultedException(NotConnected);

    public ProductUpdateStatus GetUpdateStatus(CallerId caller, Guid productId, Version version, Platform platform, Edition edition, CultureInfo locale, StabilityLevel stabilityLevel) =>
      throw new CommunicationObjectFaultedException(NotConnected);

    public void Dispose() { }
  }
}
