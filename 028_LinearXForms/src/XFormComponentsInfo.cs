/*
 * Library-level metadata that Grasshopper reads for this plugin assembly: description, icon,
 * licence, name, version, id and author details.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;

public class XFormComponentsInfo : GH_AssemblyInfo
{
  public override string Description => "Provides components for transformation and deformation operations";
  public override Bitmap Icon => XformComponents.Properties.Resources.TransformComponentsLibrary;
  /// <summary>
  /// The licence is given as an integer cast to GH_LibraryLicense rather than as a named member.
  /// </summary>
  public override GH_LibraryLicense License => (GH_LibraryLicense)7;

  public override string Name => "Transform Components";
  public override string Version => "1.0.0.0";
  public override Guid Id => new Guid("{AC1AF2EC-B5E5-4188-92C2-7ECCCE783090}");
  public override string AuthorName => "Example Software Group";
  public override string AuthorContact => "http://www.transform-tools.example";
}
