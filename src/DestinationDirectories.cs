using System;

namespace LvConverter
{
    /// <summary>
    /// The folders of the target product that converted labels refer to and copied files go to.
    /// They are empty until the host sets them, so file names stay relative to the working
    /// directory.
    /// </summary>
    [Serializable]
    public class DestinationDirectories
    {
        /// <summary>
        /// Data files: serial, accumulator, pick list, text and database files.
        /// </summary>
        public string DataPath { get; set; } = string.Empty;

        public string ImagePath { get; set; } = string.Empty;

        public string ShapePath { get; set; } = string.Empty;

        /// <summary>
        /// Label stock backgrounds (.emf).
        /// </summary>
        public string LFMPath { get; set; } = string.Empty;

        /// <summary>
        /// Port watch files made from comm watch files.
        /// </summary>
        public string DevicesPath { get; set; } = string.Empty;
    }
}
