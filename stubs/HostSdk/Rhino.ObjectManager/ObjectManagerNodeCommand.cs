// Stand-in for the host SDK's object manager command: a command a node offers in its menu.
using System;

namespace Rhino.ObjectManager
{
  public class ObjectManagerNodeCommand : IDisposable
  {
    public virtual Guid Id { get; set; }

    public virtual string EnglishName { get; set; } = "";

    public virtual string LocalizedName { get; set; } = "";

    public virtual int MenuOrder { get; set; }

    public virtual bool IsEnabled { get; set; } = true;

    public virtual bool IsDefault { get; set; }

    public virtual bool IsSeparator { get; set; }

    public virtual bool IsCheckbox { get; set; }

    public virtual bool IsRadioButton { get; set; }

    public virtual bool State { get; set; }

    public virtual bool SupportsMultipleSelection { get; set; }

    public virtual ObjectManagerNodeCommand[] SubCommands => null;

    public virtual System.Drawing.Bitmap Image(System.Drawing.Size size, ObjectManagerImageUsage usage) => null;

    /// <summary>What the host does when the command runs (null: nothing here).</summary>
    internal Func<bool> Run { get; set; }

    public virtual bool Execute() => Run?.Invoke() ?? false;

    public void Dispose() { }
  }
}
