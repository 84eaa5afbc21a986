// Stand-in for the package client's package version: what its manifest says, and its distributions.
using System;
using System.Collections.Generic;

namespace Yak
{
  public class Version
  {
    public string Name { get; internal set; }

    public string Number { get; internal set; }

    /// <summary>A version number with a pre-release tag (1.2.0-beta).</summary>
    public bool Prerelease => Number?.Contains("-") ?? false;

    public string Authors { get; internal set; }

    public string Description { get; internal set; }

    public string HomepageUrl { get; internal set; }

    /// <summary>The icon file's name in the package, as its manifest gives it.</summary>
    public string Icon { get; internal set; }

    /// <summary>Folder repositories serve icons from the package, never by address.</summary>
    public string IconUrl => null;

    /// <summary>When the version was published: its file's (or folder's) time.</summary>
    public DateTime CreatedAt { get; internal set; }

    public List<Distribution> Distributions { get; } = new List<Distribution>();
  }
}
