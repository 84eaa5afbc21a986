// Stand-in for the host SDK's UICommandSeparator: where a menu command wants a separator line.
namespace Rhino.Render.UICommands
{
  public enum UICommandSeparator
  {
    None,
    Before,
    After,
    BeforeAfter,
    Surround = BeforeAfter,
    Both = BeforeAfter,
    above = Before,
    below = After,
    abovebelow = BeforeAfter,
    SeparatorAbove = Before,
    SeparatorAboveAndBelow = BeforeAfter,
    Upper = Before,
    Low = After,
    Left = Before,
    Right = After,
  }
}
