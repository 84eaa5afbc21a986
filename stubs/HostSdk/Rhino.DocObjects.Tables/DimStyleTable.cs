// Stand-in for the host SDK's annotation style table: this host keeps no annotation styles.
using System;

namespace Rhino.DocObjects.Tables
{
  public class DimStyleTable
  {
    internal DimStyleTable() { }

    public DimensionStyle Find(Guid id, bool ignoreDeleted) => null;
  }
}
