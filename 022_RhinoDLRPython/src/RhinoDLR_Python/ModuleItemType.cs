// Written from its callers (the file is not in the part): the kind of an item in a package browser's tree.
namespace RhinoDLR_Python
{
  enum ModuleItemType
  {
    Unknown,
    Package,
    Module,
    Function,
    Property,
    Event,
    Enum
  }
}
