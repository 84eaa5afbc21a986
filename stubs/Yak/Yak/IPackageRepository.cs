// Stand-in for the package client's repository: where the versions of packages come from.
using System.Collections.Generic;

namespace Yak
{
  public interface IPackageRepository
  {
    /// <summary>Every version of every package the repository holds.</summary>
    IEnumerable<Version> GetVersions();

    /// <summary>A stream of a file of a distribution (e.g. its icon); null when it has none of that name.</summary>
    System.IO.Stream OpenFile(Distribution distribution, string fileName);
  }
}
