// Written from its callers (the file is not in the part): how far a package browser has catalogued a package
// (0: not started).
namespace RhinoDLR_Python
{
  enum ModuleState
  {
    Building = 1,
    Built = 2
  }
}
