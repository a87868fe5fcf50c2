using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace LvConverter
{
    /// <summary>
    /// Container for the Label record that holds a label's printer and media settings.
    /// </summary>
    public class LvLabel
    {
        /// <summary>
        /// The record must match the stored binary layout byte for byte. Changing the order, type
        /// or SizeConst of any field shifts every field after it. Pack = 2 aligns shorts to even
        /// offsets. With CharSet.Ansi, each char marshals as one byte and each string as
        /// single-byte text.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Ansi, Pack = 2)]
        public struct Label
        {
            /* Printer information */
            public short printer_type;                  // compiler build options
            /// <summary>
            /// A ByValTStr field keeps SizeConst bytes including a terminating null. On write, at
            /// most SizeConst - 1 characters are stored, so 6 bytes hold 5 characters. On read, the
            /// text stops at the first null byte.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 6)]
            public String version;                      // software version in NNNNNN format

            /* setup infomation */
            public short width;                         // width of the label in 1/100ths of an inch
            public short height;                        // height of the label in 1/100ths of an inch
            public short speed;                         // speed of the printer in 1/10ths of an ips
            public short temperature;                   // temperature of the printer
            public short horz_dot_size;                 // horizontal dot size in microns
            public short vert_dot_size;                 // vertical dot size in microns

            public short left_margin;                   // controls the offset from left of the prtinter for printing
            public short label_offset;                  // controls the offset from label for peel-off mode printing
            public short cutter;                        // use cutter or not = 1 cut 0 not cut

            public short saved_with_security_key;       // flag indicating that the label was saved with a security support key
            public short sensor_type;                   // variable indicating which type of sensor to use for the history graph
            // 0 = none
            // 1 = internal temperature
            // 2 = compact metal sensor
            // 3 = sensor in printhead assembly

            public short formats_across;                // Numbers of formats across
            public short horizontal_seperation;         // horizontal seperation between formats
            public short flip_label;                    //  0 = normal image
            //  1 = flip label 180 degrees 
            public short resolution;                    //  200 / 300 DPI = 0
            //  203 / 305 DPI = 1
            //  406 DPI       = 2
            public short rollback_offset;               // used with Fastrip this controls the posotioning of the label
            // buffer so the next label prints flush agianst the tear bar not under the tearbar
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
            public String label_stock;                  // Label stock type / part number

            public short vertical_gap;                  // Vertical Gap
            public short ribbon;                        // Stock type  0 = Media / ribbon    1 = Direct Thermal
            public short formats_down;                  // Numbers of formats down
            /// <summary>
            /// Unsigned, so it reaches 65535 thousandths, i.e. 65.535 inches. width_ti is a signed
            /// short and tops out at 32.767 inches.
            /// </summary>
            public UInt16 height_ti;                    // height in thousands of inches
            /// <summary>
            /// Each of these chars takes one byte in the record. A character outside the ANSI code
            /// page does not convert back to the same value.
            /// </summary>
            public char eltron_time_component_1;        // first component of ZPL time
            public char eltron_time_component_2;        // second component of ZPL time
            public char eltron_time_component_3;        // third component of ZPL time
            public char eltron_time_component_4;        // fourth component of ZPL time

            public char eltron_time_separator_1;        // first ZPL time component: 255 = hold
            public char eltron_time_separator_2;        // second ZPL time component:     417 = pause
            public char eltron_time_separator_3;        // third ZPL time component: 2543 pick list label (Sato Only)   simple counter     
            
            public char eltron_date_component_1;        // first component of ZPL date
            public char eltron_date_component_2;        // second component of ZPL date 
            public char eltron_date_component_3;        // third component of ZPL date    

            /// <summary>
            /// The twelve one-byte fields from eltron_time_component_1 to here are an even count,
            /// so view_orientation needs no pad byte. Adding or removing one would insert a hidden
            /// pad byte under Pack = 2.
            /// </summary>
            public char eltron_date_separator_1;        // first ZPL date component  : 
            public char eltron_date_separator_2;        // second ZPL date component : (colon)
            public short view_orientation;              // View orientation flag
            public short cut_offset;                    // controls the offset after cutting for next cut position
            public short qty_datasource;                // adjust qty per sheet

            /// <summary>
            /// This 99-byte field ends at an odd offset, so one pad byte sits before width_ti. The
            /// field can hold 98 characters.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 99)]
            public String qty_text_string;              /* Keep it For compatibility */
            public short width_ti;                      // width in thousands of inches
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public String old_printerName;              // name of printer recorded by the program when the label was saved
            /// <summary>
            /// The two one-byte fields keep the offset even for ODBCstr and the fields that follow.
            /// </summary>
            public char increment_method;               // saves printing count at the end of a print job
            public char mirror_image;                   // Used to flip between legal(FALSE) and Mirror image(TRUE)
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 200)]
            public String ODBCstr;                      // ODBC string
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public String qty_dbfname;                  // adjust qty per sheet from ODBC database
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public String qty_outfldname;               // adjust qty per sheet from ODBC database

            public short image_bands;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 150)]
            public String description;                  // description of label

            /// <summary>
            /// 9 bytes hold up to 8 characters plus the terminator. With print_password the two
            /// fields total 18 bytes, keeping printpad_port at an even offset.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
            public String password;                     // Editing Password

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
            public String print_password;               // Printing Password

            public short printpad_port;                 // printpad in printer note: obsolete will always be false

            public short slew_speed;                    // Kdyocera desktop specific this controls the speed between prints

            public short media_sensitivity;             // versalogic specific variable 0 = transmissive / 1 = inverted transmissive / 2 = reflective
            public short panel_length;                  // versalogic specific variable in inches  Advise compund5 7.2 &other 10.7

            /// <summary>
            /// The 23-byte field and the 201-byte printerName after it total 224 bytes, so the
            /// shorts that follow stay aligned without padding. Resizing only one of them shifts
            /// the alignment.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 23)]
            public String future_use;                   // NOT BEING USED at this time...should align structures with Tag

            //LabelView 8
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 201)]
            public String printerName;

            /// <summary>
            /// 13 bytes end at an odd offset, so a pad byte comes before temperatureExt.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 13)]
            public String job_modifier_file;
            /// <summary>
            /// ByValArray fields take exactly SizeConst elements in the record, here 4 shorts = 8
            /// bytes. A default Label leaves these arrays null, so they should hold 4 elements
            /// before the struct is marshalled out.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public short[] temperatureExt;
            /// <summary>
            /// A single byte after the short array leaves an odd offset, so a pad byte comes before
            /// headVoltages.
            /// </summary>
            public char ribbon_type;

           [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public short[] headVoltages;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public short[] headBackTension;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public short[] headAdjustX;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public short[] headAdjustY;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public String ConnectionString;
            // LabelView 9 New properties to deal with CR DL
            public short paper_tray;                   // variable to store paper tray chosen by printer driver
            public short print_mode;                   // Fast or Quality
            public short clear_print_buffer;           // Option to clear the prient buffer after printing
            public short fast_print_picture;           // Option to disable images
            public short cut_mode;                     // Cutting Mode options: None, Cutt After every count, at the end of each batch
            public short flag_label;                   
            public short use_printer_setting_adjust_XY; // Use the adjust x y value from EVOLIS printer.
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public String label_stock_netDir;          //network dir to save the linked label stock
            /// <summary>
            /// One byte, so a pad byte comes before x_offset to keep the short aligned.
            /// </summary>
            public byte darknessRange;                 //range selection that will be used when printing
            public short x_offset;                    // offset of label / Sato Specific
            public short y_offset;                    // offset of label / Sato Specific

            /// <summary>
            /// Each of these strings holds one character fewer than its SizeConst, because the last
            /// byte is the terminator.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string label_stock_name;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
            public string label_stock_type;        
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string label_stock_mfg;
        }
        
            public LvLabel()
            {
            }


    }
}
