namespace Commands.Commands.TestCommands
{
  /// <summary>
  /// TestMeshSphere's options: the sphere styles and face or subdivision counts of SubDSphere's options, kept in the
  /// command's own settings.
  /// </summary>
  class MeshSphereOptions : SubDSphereOptions
  {
  }
}
