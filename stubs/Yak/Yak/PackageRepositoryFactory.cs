// Stand-in for the package client's repository factory: every source is a folder on this machine (no package server
// can be reached here), so the HTTP client and product header are not used.
using System.Net.Http;

namespace Yak
{
  public static class PackageRepositoryFactory
  {
    public static IPackageRepository Create(string source, HttpClient client, ProductHeaderValue header) => new FolderRepository(source);

    public static IPackageRepository Create(string source, ProductHeaderValue header) => new FolderRepository(source);
  }
}
