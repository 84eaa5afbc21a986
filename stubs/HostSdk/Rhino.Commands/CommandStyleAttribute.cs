// Stand-in for the host SDK's command style attribute.
using System;

namespace Rhino.Commands
{
  [AttributeUsage(AttributeTargets.Class)]
  public sealed class CommandStyleAttribute : Attribute
  {
    public CommandStyleAttribute(Style styles) { Styles = styles; }

    public Style Styles { get; }
  }
}
