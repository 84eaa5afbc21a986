// Stand-in for the node editor SDK's upgrader interface: replaces an old object (by its guid) with a new one.
using System;

namespace Grasshopper.Kernel
{
  public interface IGH_UpgradeObject
  {
    Guid UpgradeFrom { get; }
    Guid UpgradeTo { get; }
    DateTime Version { get; }
    IGH_DocumentObject Upgrade(IGH_DocumentObject target, GH_Document document);
  }
}
