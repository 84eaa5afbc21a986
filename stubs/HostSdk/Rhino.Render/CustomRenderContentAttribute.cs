// Stand-in for the host SDK's CustomRenderContentAttribute: marks a class as a render content type to register.
using System;

namespace Rhino.Render
{
  [AttributeUsage(AttributeTargets.Class)]
  public sealed class CustomRenderContentAttribute : Attribute
  {
    public CustomRenderContentAttribute(string renderEngineGuid, bool imageBased, string category, bool isElevated, bool isBuiltIn, bool isPrivate)
    {
      RenderEngineId = string.IsNullOrEmpty(renderEngineGuid) ? Guid.Empty : new Guid(renderEngineGuid);
      ImageBased = imageBased;
      Category = category;
      IsElevated = isElevated;
      IsBuiltIn = isBuiltIn;
      IsPrivate = isPrivate;
    }

    public CustomRenderContentAttribute(string renderEngineGuid, bool imageBased, string category)
      : this(renderEngineGuid, imageBased, category, false, false, false)
    {
    }

    public CustomRenderContentAttribute(string renderEngineGuid, bool imageBased)
      : this(renderEngineGuid, imageBased, "", false, false, false)
    {
    }

    public Guid RenderEngineId { get; set; }

    public bool ImageBased { get; set; }

    public string Category { get; set; }

    public bool IsElevated { get; set; }

    public bool IsBuiltIn { get; set; }

    public bool IsPrivate { get; set; }

    public bool IsLinear { get; set; }

    public bool IsHdrCapable { get; set; }

    public bool IsNormalMap { get; set; }
  }
}
