using System;

namespace RDK.Panels
{
    /// <summary>
    /// Event arguments for when a light is modified
    /// </summary>
    public class LightModifiedEventArgs : EventArgs
    {
        /// <summary>
        /// The light element that was modified
        /// </summary>
        public LightElement LightItem;
    }
}
