using System.Runtime.InteropServices;

namespace LvConverter
{
    /// <summary>
    /// Nine fixed 512-character buffers; each path keeps at most 511 characters after marshalling.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public struct LvSystemCfg
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)]
        public string serialFilePath;                                   // Serialization file path
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)]
        public string textFilePath;                                     // Text file path
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)]
        public string picturePath;                                      // Picture file path
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)]
        public string databasePath;                                     // Database file path
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)]
        public string labelPath;                                        // Label file path
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)]
        public string pickFilePath;                                     // Picklist file path
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)]
        public string miscFilePath;                                     // Miscellaneous files path         (serial form files)
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)]
        public string templateFilePath;                                 // Template file path
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)]
        public string formFilePath;                                     // Form file path                   (non-serial form files)
    }
}
