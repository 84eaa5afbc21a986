/*
 * Holds a named page size: a width and a height paired with the unit system they are measured in.
 * All four values are set once by the constructor and are read-only from outside.
 */
using Rhino;

namespace Commands.ViewModels
{
  public class RcPageSize
  {
    public string Name { get; private set; }
    public double Width { get; private set; }
    public double Height { get; private set; }
    public UnitSystem Units { get; private set; }

    public RcPageSize(string name, double w, double h, UnitSystem units)
    {
      this.Name = name;
      this.Width = w;
      this.Height = h;
      this.Units = units;
    }
  }
}
