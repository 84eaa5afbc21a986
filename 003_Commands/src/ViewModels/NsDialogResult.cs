namespace Commands.ViewModels
{
    /// <summary>
    /// Describes the result from an Append/Replace dialog.
    /// </summary>
    internal enum NsDialogResult
    {
        /// <summary>
        /// Cancel is first and so is the default value of this enum.
        /// </summary>
        Cancel,
        Append,
        Replace
    }
}
