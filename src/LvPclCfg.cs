using System.Runtime.InteropServices;

namespace LvConverter
{
    /// <summary>
    /// Pack = 2 and field order must match the native layout byte for byte; reordering, adding or
    /// resizing a field shifts every later offset.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public struct LvPclCfg
    {
        /// <summary>
        /// Holds an LvPrinterType value; it decides which of the fields below have meaning.
        /// </summary>
        public int printer_type;                                          // LV_WINDOWS, LV_EXTENDED or LV_NATIVE
        /// <summary>
        /// ByValTStr size counts the terminator, so at most 8 characters survive marshalling and
        /// longer text is truncated.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
        public string printerDriver;                                      // LV_WINDOWS
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 200)]
        public string printerPort;                                        // LV_WINDOWS
        /// <summary>
        /// Each per-port array must hold exactly 5 elements when marshalled to native code.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public uint[] baud_rate;                                            // LV_EXTENDED (COM ports only)
        public int extra_memory;                                          // LV_EXTENDED ONLY
        public char memory_cartridge_slot;                                // LV_EXTENDED ONLY
        public double width;                                                // LV_EXTENDED and LV_NATIVE ONLY!
        public double height;                                               // LV_EXTENDED and LV_NATIVE ONLY!
        public int window_ratio;                                          // LV_WINDOWS ONLY!
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public int[] parity;                                              // LV_EXTENDED and LV_NATIVE (COM ports only)
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public int[] data_bits;                                           // LV_EXTENDED and LV_NATIVE (COM ports only)
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public int[] stop_bits;                                           // LV_EXTENDED and LV_NATIVE (COM ports only)
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public int[] flow_control;                                        // LV_EXTENDED and LV_NATIVE (COM ports only)
        public int screen_language;                                       // LV_NATIVE ONLY!
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string old_printerName;                                    // LV_WINDOWS
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 201)]
        public string printerName;                                        // LV_WINDOWS
        public short code39PutStars;
        /// <summary>
        /// Embedded by value, so the whole system path block is part of this struct's size.
        /// </summary>
        LvSystemCfg sys_cfg;                                        // sys cfg file
    }
}
