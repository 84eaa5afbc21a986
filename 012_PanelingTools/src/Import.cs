/// <summary>
/// Holds the native library name for interop declarations to reference.
/// </summary>
internal class Import
{
    public const string lib = "__Internal";
}
