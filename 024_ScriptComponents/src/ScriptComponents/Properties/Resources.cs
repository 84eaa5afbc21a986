namespace ScriptComponents.Properties
{
    /// <summary>
    /// The legacy C# component reads its script template under this name; the part's resources
    /// class (ScriptComponents.Resources) holds it.
    /// </summary>
    internal static class Resources
    {
        public static string Legacy_CS_Script_Template
        {
            get { return ScriptComponents.Resources.Legacy_CS_Script_Template; }
        }
    }
}
