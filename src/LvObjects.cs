/*
 * Declares managed structs and classes whose field order, Pack setting and MarshalAs sizes fix a
 * byte layout, so instances can be marshaled to and from unmanaged memory as flat records. The
 * text, barcode, plugin, paragraph, picture and two-dimensional symbol records each embed a
 * DBData_Object inline, and they use the shared length constants for their fixed string buffers.
 * TwoDimSymb_Object also nests the small typ* option structs and a LOGFONT by value. Only a few
 * members hold logic: the serial-name properties turn a fixed char array into a string, and
 * CopyObject and CopyTo duplicate fields by hand. Because layout is positional, reordering,
 * resizing or inserting a field shifts the offset of every field after it.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace LvConverter
{
    /// <summary>
    /// Defines
    /// </summary>
    public class LvObjects
    {
        /// <summary>
        /// Buffer length used as SizeConst for text_string, orig_text_string and similar fields;
        /// changing it changes the unmanaged size of every struct that uses it, not only the
        /// managed view.
        /// </summary>
        public const Int32 TEXTBUFLEN = 256;

        /// <summary>
        /// These must stay const because attribute arguments such as SizeConst only accept
        /// compile-time constants. They size the DBData_Object buffers and the dbf_* name fields,
        /// so together they set how many bytes each embedded database block takes.
        /// </summary>
        public const Int32 dfDBOBJECT_MAXNAME = 260;
        public const Int32 dfDBOBJECT_MAXCONNECTNAME = 260;
        public const Int32 dfDBOBJECT_MAXKEYVALUE = 256;
        public const Int32 dfDBOBJECT_MAXSQLSTR = 1024;
        public const Int32 dfDBOBJECT_MAXPASSWORD = 64;

        /// <summary>
        /// LvLabel Object Structures
        /// </summary>

        [StructLayout(LayoutKind.Sequential, Pack = 2)]
        public struct Text_Object
        {
            /// <summary>
            /// With Pack = 2 on this struct, no field aligns past two bytes, and under the default
            /// ANSI character set each ByValTStr buffer takes one byte per character. Tracing the
            /// start: the 18 shorts fill offsets 0 to 35, old_object_name takes 36 to 46, prompt 47
            /// to 67 and text_string 68 to 323, so reset_increment_option lands at 324.
            /// </summary>
            public short x;
            public short y;
            public short font_choice;
            public short font_width;
            public short font_height;
            public short font_space;
            public short xfactor;
            public short yfactor;
            public short orientation;
            public short reverse;
            public short datasource;
            public short max_strlen;
            public short justification;
            public short increment;
            public short phantom;
            public short required;
            public short must_fill;
            public short type_face;

            /// <summary>
            /// ByValTStr with SizeConst lays the string out inline as a fixed buffer of that many
            /// characters rather than as a pointer, so the managed string is truncated when it is
            /// longer than the buffer on the way out.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
            public string old_object_name;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 21)]
            public string prompt;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = TEXTBUFLEN)]
            public string text_string;
            public short reset_increment_option;
            public short clear_after_print;
            public short increment_frequency;
            public short DL_font_ptsize;
            public short DL_font_style;
            public short minimum_width;
            public short intl_char_set;
            public short time_fmt;
            public short date_fmt;
            public short CharSet;
            public short RepeatPrompt;
            public short font_char_group;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 36)]
            public string old_spacing_template;
            public short log;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 30)]
            public string DL_FontName;

            /// <summary>
            /// Marshaled as nine inline characters rather than as a string, so the managed array
            /// can keep embedded NUL characters; SerilaFileNameWithoutExtension below depends on
            /// seeing them.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
            public char[] serial_name;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 61)]
            public string date_offset;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 5)]
            public string eltron_variable_name;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
            public string object_name;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 36)]
            public string InputMask;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 36)]
            public string Header;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 36)]
            public string Trailer;
            public short UseDD;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
            public string DDFile;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
            public string DDField;
            public short dateORtime_offset_unit_type;
            public short dateORtimeOption1;
            public short timeClockCycle;
            /// <summary>
            /// A char field under the struct's default ANSI character set marshals as a single
            /// byte, so the following ByValTStr buffer starts right after it with no padding.
            /// </summary>
            public char timeSeperator;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
            public string timeAMstr;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
            public string timePMstr;
            public short datasource2;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
            public string AcmFileToUpdate;
            public short customHR;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 205)]
            public string spacing_template;
            public short ttfWidthPercent;
            /// <summary>
            /// Embedded by value, so its whole fixed block of database buffers sits inline at the
            /// end of this struct and adds to its unmanaged size.
            /// </summary>
            public LvObjects.DBData_Object stDb;

            /// <summary>
            /// Builds a string from the nine serial_name characters and checks for a NUL
            /// terminator. When one is found, it returns the characters before the first NUL and
            /// ignores date_offset. Only when the array has no NUL at all does it append
            /// date_offset.
            /// </summary>
            public string SerilaFileNameWithoutExtension
            {
                get
                {
                    var name = new string(serial_name);
                    int end = name.IndexOf('\0');
                    // No NUL means all nine slots hold characters; for example, "ABCDEFGHI" with
                    // date_offset "X" yields "ABCDEFGHIX".
                    if (end < 0)
                        return $"{name}{date_offset}";
                    // Stops at the first NUL, so "ABC" followed by six NULs yields "ABC", and a
                    // NUL in the first slot yields an empty string.
                    return name.Substring(0, end);
                }
            }

            /// <summary>
            /// Returns the fixed-buffer string as is, so it may be null on a default instance.
            /// </summary>
            public string AccumaulatorFileNameForUpdate => AcmFileToUpdate;

            /// <summary>
            /// Builds a new instance by assigning the fields one by one from obj. Value fields and
            /// the embedded stDb struct are copied by value, and strings are immutable, so sharing
            /// them is harmless. The serial_name array, however, is the same reference in both
            /// copies.
            /// </summary>
            public static Text_Object CopyObject(Text_Object obj)
            {
                // Because serial_name is assigned by reference, writing an element of the copy's
                // array also changes the original's array; assign a new array to separate them.
                return new Text_Object()
                {
                    ttfWidthPercent = obj.ttfWidthPercent,
                    AcmFileToUpdate = obj.AcmFileToUpdate,
                    CharSet = obj.CharSet,
                    clear_after_print = obj.clear_after_print,
                    customHR = obj.customHR,
                    datasource = obj.datasource,
                    datasource2 = obj.datasource2,
                    date_fmt = obj.date_fmt,
                    date_offset = obj.date_offset,
                    dateORtime_offset_unit_type = obj.dateORtime_offset_unit_type,
                    dateORtimeOption1 = obj.dateORtimeOption1,
                    DDField = obj.DDField,
                    DDFile = obj.DDFile,
                    DL_font_ptsize = obj.DL_font_ptsize,
                    DL_font_style = obj.DL_font_style,
                    DL_FontName = obj.DL_FontName,
                    eltron_variable_name = obj.eltron_variable_name,
                    font_char_group = obj.font_char_group,
                    font_choice = obj.font_choice,
                    font_height = obj.font_height,
                    font_space = obj.font_space,
                    font_width = obj.font_width,
                    Header = obj.Header,
                    increment = obj.increment,
                    increment_frequency = obj.increment_frequency,
                    InputMask = obj.InputMask,
                    intl_char_set = obj.intl_char_set,
                    justification = obj.justification,
                    log = obj.log,
                    max_strlen = obj.max_strlen,
                    minimum_width = obj.minimum_width,
                    must_fill = obj.must_fill,
                    object_name = obj.object_name,
                    old_object_name = obj.old_object_name,
                    old_spacing_template = obj.old_spacing_template,
                    orientation = obj.orientation,
                    phantom = obj.phantom,
                    prompt = obj.prompt,
                    RepeatPrompt = obj.RepeatPrompt,
                    required = obj.required,
                    reset_increment_option = obj.reset_increment_option,
                    reverse = obj.reverse,
                    serial_name = obj.serial_name,
                    spacing_template = obj.spacing_template,
                    text_string = obj.text_string,
                    time_fmt = obj.time_fmt,
                    timeAMstr = obj.timeAMstr,
                    timeClockCycle = obj.timeClockCycle,
                    timePMstr = obj.timePMstr,
                    timeSeperator = obj.timeSeperator,
                    Trailer = obj.Trailer,
                    type_face = obj.type_face,
                    UseDD = obj.UseDD,
                    x = obj.x,
                    xfactor = obj.xfactor,
                    y = obj.y,
                    yfactor = obj.yfactor,
                    stDb = obj.stDb
                };
            }
        }

        /// <summary>
        /// Same Pack = 2, sequential rule as Text_Object, but with its own field order. Fields
        /// cannot be matched between the two structs by offset even where names repeat, so each
        /// struct has to be marshaled as its own type.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 2)]
        public struct Barcode_Object
        {

            /// <summary>
            /// Every field below is positional; inserting a field here, even a reserved one, moves
            /// all later offsets, including stDb and the fields after it.
            /// </summary>
            public short x;
            public short y;
            public short type;
            public short height;
            public short widebar;
            public short narrowbar;
            public short ratio_id;
            public short multiplier;
            public short multiplier_id;
            public short human_readable;
            public short orientation;
            public short datasource;
            public short max_strlen;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
            public string old_object_name;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 21)]
            public string prompt;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = TEXTBUFLEN)]
            public string text_string;
            public short reset_increment_option;
            public short clear_after_print;
            public short justification;
            public short increment;
            public short required;
            public short must_fill;
            public short increment_frequency;
            public short log;
            public short HIBC_type;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 15)]
            public string HIBC_AI;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 15)]
            public string HIBC_Qty;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 15)]
            public string HIBC_Date;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 15)]
            public string HIBC_Lot;
            /// <summary>
            /// Each dbf_* name buffer is dfDBOBJECT_MAXNAME characters wide, so the four HIBC ones
            /// alone take 1040 bytes under ANSI marshaling.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = dfDBOBJECT_MAXNAME)]
            public string dbf_HIBC_AI;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = dfDBOBJECT_MAXNAME)]
            public string dbf_HIBC_Qty;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = dfDBOBJECT_MAXNAME)]
            public string dbf_HIBC_Date;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = dfDBOBJECT_MAXNAME)]
            public string dbf_HIBC_Lot;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 5)]
            public string AI_1;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = dfDBOBJECT_MAXNAME)]
            public string data_field1;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 5)]
            public string AI_2;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = dfDBOBJECT_MAXNAME)]
            public string data_field2;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 5)]
            public string AI_3;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = dfDBOBJECT_MAXNAME)]
            public string data_field3;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 5)]
            public string AI_4;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = dfDBOBJECT_MAXNAME)]
            public string data_field4;
            public short minimum_width;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
            public char[] serial_name;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 61)]
            public string date_offset;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 5)]
            public string eltron_variable_name;
            public short RepeatPrompt;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 14)]
            public string future_use;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
            public string object_name;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 36)]
            public string InputMask;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 36)]
            public string Header;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 36)]
            public string Trailer;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
            public string HumanReadableFormat;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 36)]
            public string old_spacing_template;
            public short UseDD;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string DDFile;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string DDField;
            public short custom_font;
            public short font_choice;
            public short font_width;
            public short font_height;
            public short font_space;
            public short xfactor;
            public short yfactor;
            public short type_face;
            public short DL_font_ptsize;
            public short DL_font_style;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 30)]
            public string DL_FontName;
            public short hr_vert_gap;
            public short hr_justification;
            public short hr_location;
            public short hr_x1;
            public short hr_y1;
            public short hr_x2;
            public short hr_y2;
            public short datasource2;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
            public string AcmFileToUpdate;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 205)]
            public string spacing_template;
            public short bCode128cMod10Type;
            public short upcean_eCouponFormat;
            /// <summary>
            /// Unlike in the text record, the embedded database block is not the last field here:
            /// bearer_bars through check_K follow it, so their offsets depend on DBData_Object's
            /// full size.
            /// </summary>
            public DBData_Object stDb;

            public short bearer_bars;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 5)]
            public string AI_5;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = dfDBOBJECT_MAXNAME)]
            public string data_field5;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 5)]
            public string AI_6;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = dfDBOBJECT_MAXNAME)]
            public string data_field6;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = dfDBOBJECT_MAXNAME)]
            public string dbf_data_field5;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = dfDBOBJECT_MAXNAME)]
            public string dbf_data_field6;
            /// <summary>
            /// These two are unsigned shorts; their two-byte size matches the short fields, so the
            /// choice affects value range rather than layout.
            /// </summary>
            public ushort subtype;
            public ushort check_K;

            /// <summary>
            /// Same logic as the text record: returns the part before the first NUL, or all nine
            /// characters plus date_offset when there is no NUL.
            /// </summary>
            public string SerilaFileNameWithoutExtension
            {
                get
                {
                    var name = new string(serial_name);
                    int end = name.IndexOf('\0');
                    if (end < 0)
                        return $"{name}{date_offset}";
                    return name.Substring(0, end);
                }
            }
            public string AccumaulatorFileNameForUpdate => AcmFileToUpdate;
        }

        /// <summary>
        /// Starts with the same leading run of fields as Text_Object, though the field there named
        /// CharSet is charSet here, and then adds the MenuIndex-to-ShadowWidth block, an RTF
        /// pointer and the database block. Code that treats the two as interchangeable would have
        /// to stop before ttfWidthPercent's successors.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 2)]
        public struct Plugin_Object
        {
            public short x;
            public short y;
            public short font_choice;
            public short font_width;
            public short font_height;
            public short font_space;
            public short xfactor;
            public short yfactor;
            public short orientation;
            public short reverse;
            public short datasource;
            public short max_strlen;
            public short justification;
            public short increment;
            public short phantom;
            public short required;
            public short must_fill;
            public short type_face;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
            public string old_object_name;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 21)]
            public string prompt;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = TEXTBUFLEN)]
            public string text_string;
            public short reset_increment_option;
            public short clear_after_print;
            public short increment_frequency;
            public short DL_font_ptsize;
            public short DL_font_style;
            public short minimum_width;
            public short intl_char_set;
            public short time_fmt;
            public short date_fmt;
            public short charSet;
            public short RepeatPrompt;
            public short font_char_group;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 36)]
            public string old_spacing_template;
            public short log;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 30)]
            public string DL_FontName;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
            public char[] serial_name;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 61)]
            public string date_offset;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 5)]
            public string eltron_variable_name;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
            public string object_name;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 36)]
            public string InputMask;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 36)]
            public string Header;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 36)]
            public string Trailer;
            public short UseDD;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
            public string DDFile;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
            public string DDField;
            public short dateORtime_offset_unit_type;
            public short dateORtimeOption1;
            public short timeClockCycle;
            public char timeSeperator;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
            public string timeAMstr;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
            public string timePMstr;
            public short datasource2;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
            public string AcmFileToUpdate;
            public short customHR;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 205)]
            public string spacing_template;
            public short ttfWidthPercent;
            /// <summary>
            /// An int after a short is placed at the next even offset under Pack = 2, not the next
            /// multiple of four.
            /// </summary>
            public int MenuIndex;
            public uint ObjectType;
            public short BendToShape;
            public short StartAngle;
            public short SweepAngle;
            public short hAlignment;
            public short vAlignment;
            public short LineBreak;
            public short CharSpacing;
            public short CustomSpacing;
            public short RotatedChars;
            public short Shape;
            public short PctY;
            public short PctX;
            public short UseBackground;
            public uint BackgroundColor;
            public short BackgroundPattern;
            public uint BackgroundBackColor;
            public short InternalMargin;
            public short UseBorder;
            public uint BorderColor;
            public short BorderPattern;
            public uint BorderBackColor;
            public short BorderDashStyle;
            public short BorderDashCap;
            public short BorderWidth;
            public short BorderOutline;
            public short UseFill;
            public uint FillColor;
            public short UseOutline;
            public uint OutlineColor;
            public short OutlineWidth;
            public short UseShadow;
            public uint ShadowColor;
            public short ShadowWidth;
            /// <summary>
            /// Paired with rtfText; the struct stores a size and a raw pointer, and the bytes it
            /// points to are not part of this struct's marshaled block.
            /// </summary>
            public uint rtfTextSize;
            /// <summary>
            /// IntPtr is four bytes in a 32-bit process and eight in a 64-bit one, so this struct's
            /// unmanaged size and every later offset, including stDb, change with process bitness.
            /// </summary>
            public IntPtr rtfText;

            public DBData_Object stDb;

            /// <summary>
            /// Unlike the text and barcode versions, it removes every NUL instead of cutting at the
            /// first one. For example, "AB", NUL, "C", then six NULs yields "ABC" here but "AB" in
            /// Text_Object. It also appends date_offset only when no NUL is present.
            /// </summary>
            public string SerilaFileNameWithoutExtension
            {
                get
                {
                    var name = new string(serial_name);
                    // Contains is checked on the string, so a NUL anywhere in the nine slots
                    // switches to the Replace branch.
                    if (name.Contains("\0"))
                        return name.Replace("\0", "");
                    return $"{name}{date_offset}";
                }
            }
            public string AccumaulatorFileNameForUpdate => AcmFileToUpdate;

        }

        /// <summary>
        /// A formatted class rather than a struct, so it is passed by reference and has no Pack
        /// setting. Its fields are naturally aligned anyway: four ints take 16 bytes, four Int16
        /// take 8, and the two 256-character buffers bring it to 536 bytes under ANSI marshaling.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class LvOLEObject
        {
            public int x1;
            public int y1;
            public int x2;
            public int y2;
            public Int16 drawAspect;
            public Int16 isPrintable;
            public Int16 orientation;
            public Int16 typeObject;


            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string connectedServer;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string linkedFileName;

            /// <summary>
            /// Copies only the fields declared in LvOLEObject into an existing instance. When
            /// target is an OLEObject, its nativeObject array is left as it was.
            /// </summary>
            public void CopyTo(LvOLEObject target)
            {
                // A null target is ignored silently rather than raising an exception, so callers
                // get no signal that nothing was copied.
                if (target == null) return;

                target.x1 = this.x1;
                target.y1 = this.y1;
                target.x2 = this.x2;
                target.y2 = this.y2;
                target.drawAspect = this.drawAspect;
                target.isPrintable = this.isPrintable;
                target.orientation = this.orientation;
                target.typeObject = this.typeObject;
                // Strings are assigned by reference, which is enough because string contents
                // cannot change.
                target.connectedServer = this.connectedServer;
                target.linkedFileName = this.linkedFileName;
            }
        }

        /// <summary>
        /// Adds a variable-length byte array that is not a fixed buffer, so it is not part of the
        /// fixed layout declared by the base class.
        /// </summary>
        public class OLEObject : LvOLEObject
        {
            public byte[] nativeObject;
        }


        /// <summary>
        /// Six shorts with Pack = 2 give a 12-byte record with no padding.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 2)]
        public struct Box_Object
        {
            public short x1;
            public short y1;
            public short x2;
            public short y2;
            public short vertical_thickness;
            public short horizontal_thickness;
        }

        /// <summary>
        /// Fixed database block embedded in several object records. Summing it under ANSI
        /// marshaling: three name buffers take 780 bytes, key_fld_recno brings it to 784,
        /// key_fld_value to 1040, ConnectionString to 1300, CustSQLStr to 2324 and
        /// ConnectionPassword to 2388, and the three shorts end it at 2394 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 2)]
        public struct DBData_Object
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = dfDBOBJECT_MAXNAME)]
            public string dbfname;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = dfDBOBJECT_MAXNAME)]
            public string keyfldname;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = dfDBOBJECT_MAXNAME)]
            public string outfldname;
            /// <summary>
            /// Sits at offset 780, an even offset, so Pack = 2 adds no padding before this int.
            /// </summary>
            public Int32 key_fld_recno;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = dfDBOBJECT_MAXKEYVALUE)]
            public string key_fld_value;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = dfDBOBJECT_MAXCONNECTNAME)]
            public string ConnectionString;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = dfDBOBJECT_MAXSQLSTR)]
            public string CustSQLStr;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = dfDBOBJECT_MAXPASSWORD)]
            public string ConnectionPassword;
            /// <summary>
            /// Int16 and short are the same type; the differing spellings have no effect on layout.
            /// </summary>
            public Int16 bCustSQL;
            public short keydata;
            public short dbf_update;

        }

        // Plugin reference Guides
        public enum EnumPluginObjectID
        {
            /// <summary>
            /// Members carry no explicit values, so they number from 0 in declaration order, up to
            /// 6 for piObjsImage; inserting a member renumbers all those after it.
            /// </summary>
            piObjs3DChart,
            piObjsTextArt,
            piObjsShape,
            piObjsColorField,
            piObjsListField,
            piObjsRichTextField,
            piObjsImage            
        }

        /// <summary>
        /// Has no StructLayout attribute; C# structs default to sequential layout with the ANSI
        /// character set. The fields are naturally aligned: five ints take 20 bytes, eight bytes
        /// bring it to 28, and lfFaceName's 32 characters give 60 bytes.
        /// </summary>
        public struct LOGFONT
        {
            public int lfHeight;
            public int lfWidth;
            public int lfEscapement;
            public int lfOrientation;
            public int lfWeight;
            public byte lfItalic;
            public byte lfUnderline;
            public byte lfStrikeOut;
            public byte lfCharSet;
            public byte lfOutPrecision;
            public byte lfClipPrecision;
            public byte lfQuality;
            public byte lfPitchAndFamily;
            /// <summary>
            /// Thirty-two inline characters under the struct's default ANSI character set, so a
            /// longer face name is truncated when marshaled.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string lfFaceName;
        }


        /// <summary>
        /// Four shorts with Pack = 2 form an 8-byte record.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 2)]
        public struct Line_Object
        {
            public short x1;
            public short y1;
            public short x2;
            public short y2;
        }


        /// <summary>
        /// The Int16 underlying type keeps fields of this enum at two bytes, so Picture_Object can
        /// hold one where a short would otherwise go without changing its layout. Values run 0 to
        /// 3.
        /// </summary>
        public enum LvColorReduction : Int16
        {
            Halftone = 0,
            Diffusion,
            Threshold,
            Bayer
        }
        /// <summary>
        /// Also Int16-based, with values 0 to 2 in declaration order.
        /// </summary>
        public enum LvPathToPicture : Int16
        {
            Image = 0,
            Shape,
            Temp
        }
        /// <summary>
        /// Int16-based like the others, and used by Picture_Object.proportion_type; values run 0 to
        /// 2.
        /// </summary>
        public enum LvPictureStretch : Int16
        {
            FixedRatio = 0,
            Stretchable,
            NonResizable
        }


        /// <summary>
        /// Generic record with a type code, bounding coordinates and two pointer-sized handles,
        /// packed to two bytes. In a 64-bit process, objectHandle starts at offset 10, right after
        /// object_type, and the struct totals 44 bytes. In a 32-bit process it totals 36 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 2)]
        public struct Object
        {
            public short x1;
            public short y1;
            public short x2;
            public short y2;
            public short object_type;
            /// <summary>
            /// The handle fields are IntPtr, so the struct carries raw pointers; their width, and
            /// therefore every later offset, depends on process bitness.
            /// </summary>
            public IntPtr objectHandle;
            public IntPtr nextObjectHandle;
            public int future_1;
            public int future_2;
            public uint color;
            public short run_seperator_object;
            /// <summary>
            /// Follows a short, and under Pack = 2 it needs no padding; in a 64-bit process it sits
            /// at offset 40.
            /// </summary>
            public uint color2;
            /// <summary>
            /// The initializer sets each field to zero, which matches default(Object). Because
            /// Object is a struct, reading Null hands out a copy, so changing that copy does not
            /// alter the shared field.
            /// </summary>
            public static Object Null = new Object()
            {
                future_1 = 0,
                future_2 = 0,
                objectHandle = IntPtr.Zero,
                nextObjectHandle = IntPtr.Zero,
                object_type = 0,
                x1 = 0,
                x2 = 0,
                y1 = 0,
                y2 = 0,
                color = 0,
                run_seperator_object = 0,
                color2 = 0
            };

        }

        /// <summary>
        /// An int followed by ten shorts, for 24 bytes with no padding.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 2)]
        public struct PDFDetailRec
        {
            public int nSizeEstimate;
            public short nWidth;
            public short nHeight;
            public short nPadCW;
            public short nMpdfCW;
            public short nDataCW;
            public short nEccCW;
            public short nStyle;
            public short nRows;
            public short nCols;
            public short nEccLevel;
        }


        /// <summary>
        /// Another positional record sharing the database block at its end. Its leading run is
        /// similar to Text_Object's but not the same: it has no increment or phantom, and it adds
        /// chars_per_line through word_wrap, so offsets differ from the text record's.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 2)]
        public struct Paragraph_Object
        {
            public short x;
            public short y;
            public short font_choice;
            public short font_width;
            public short font_height;
            public short font_space;
            public short xfactor;
            public short yfactor;
            public short orientation;
            public short reverse;
            public short datasource;
            public short max_strlen;
            public short justification;
            public short required;
            public short must_fill;
            public short type_face;
            public short chars_per_line;
            public short max_lines;
            public short box_width;
            public short box_height;
            public short line_space;
            public short word_wrap;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 21)]
            public string prompt;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = TEXTBUFLEN)]
            public string text_string;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 30)]
            public string DL_FontName;
            public short DL_font_ptsize;
            public short DL_font_style;
            public UInt16 SL_Character_Set;
            public UInt16 SL_Spacing;
            public UInt16 SL_Font_Size;
            public UInt16 SL_Style;
            public Int16 SL_Weight;
            public short charSet;
            public Int16 SL_Scalable;
            public short font_char_group;
            public short stretch_to_fit;

            /// <summary>
            /// The future_* shorts hold space in the layout; removing any of them would shift log,
            /// object_name and stDb.
            /// </summary>
            public short future_2;
            public short future_3;
            public short future_4;
            public short future_5;
            public short future_6;
            public short future_7;
            public short future_8;
            public short future_9;
            public short future_10;
            public short future_11;
            public short future_12;
            public short future_13;
            public short future_14;
            public short future_15;
            public short future_16;
            public short future_17;
            public short future_18;
            public short log;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
            public string object_name;
            public DBData_Object stDb;
        }

        /// <summary>
        /// Mixes enum fields into the layout; convert1bit and proportion_type use Int16-based
        /// enums, so they take the same two bytes as the surrounding shorts.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 2)]
        public struct Picture_Object
        {
            public short x1;
            public short y1;
            public short x2;
            public short y2;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = TEXTBUFLEN)]
            public string text_string;
            public short orientation;
            /// <summary>
            /// Marshaled by its Int16 underlying value, so an unmanaged value outside 0 to 3 still
            /// arrives here as an unnamed enum value rather than failing.
            /// </summary>
            public LvColorReduction convert1bit;
            public short datasource;
            public short max_strlen;
            public short justification;
            public short colorsep;
            public LvPictureStretch proportion_type;
            public short reduce_parameter;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 21)]
            public string prompt;
            public short log;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
            public string object_name;
            public short color_scheme;
            public short Mirror;
            public short Contrast;
            public short Brightness;
            public short PicType;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = TEXTBUFLEN)]
            public string orig_text_string;
            public short orig_FromFile;
            public DBData_Object stDb;
        }

        /// <summary>
        /// The largest record here: 18 leading shorts, many fixed buffers, the nested barcode
        /// option structs and a LOGFONT held by value, a pointer with its length, a 3584-character
        /// buffer and the database block. Its size depends on process bitness because of
        /// dyn_link_expression.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 2)]
        public struct TwoDimSymb_Object
        {
            public short x;
            public short y;
            public short type;
            public short rows;
            public short cols;
            public short ECC_level;
            public short ECC_percent;
            public short x_multiplier;
            public short y_multiplier;
            public short orientation;
            public short datasource;
            public short max_strlen;
            public short truncated;
            public short reduce_bar_height;
            public short reduce_bar_width;
            public short aspect_ratio;
            public short force_as_graphics;
            public short combine_database_records;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 13)]
            public string future_use1;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = TEXTBUFLEN)]
            public string text_string;
            public short mode;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 15)]
            public string data_field1;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 15)]
            public string data_field2;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 15)]
            public string data_field3;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = dfDBOBJECT_MAXNAME)]
            public string dbf_outfldname1;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = dfDBOBJECT_MAXNAME)]
            public string dbf_outfldname2;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = dfDBOBJECT_MAXNAME)]
            public string dbf_outfldname3;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 57)]
            public string future_use2;
            public short log;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 30)]
            public string MC_tracking_num;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 15)]
            public string MC_UPS_shipper_num;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 15)]
            public string MC_julian_pickup_date;
            /// <summary>
            /// The sums are folded at compile time: 40 + 30 gives a 70-character buffer, and the
            /// next address and city fields below get 70 and 50.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40 + 30)]
            public string MC_shipment_id;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 15)]
            public string MC_package_num;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 15)]
            public string MC_total_packages;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 15)]
            public string MC_package_weight;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 15)]
            public string MC_address_validation;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = (35 * 2))]
            public string MC_ship_to_address;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = (25 * 2))]
            public string MC_ship_to_city;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 15)]
            public string MC_ship_to_state;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = dfDBOBJECT_MAXNAME)]
            public string dbf_MC_tracking_num;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = dfDBOBJECT_MAXNAME)]
            public string dbf_MC_UPS_shipper_num;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = dfDBOBJECT_MAXNAME)]
            public string dbf_MC_julian_pickup_date;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = dfDBOBJECT_MAXNAME)]
            public string dbf_MC_shipment_id;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = dfDBOBJECT_MAXNAME)]
            public string dbf_MC_package_num;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = dfDBOBJECT_MAXNAME)]
            public string dbf_MC_total_packages;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = dfDBOBJECT_MAXNAME)]
            public string dbf_MC_package_weight;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = dfDBOBJECT_MAXNAME)]
            public string dbf_MC_address_validation;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = dfDBOBJECT_MAXNAME)]
            public string dbf_MC_ship_to_address;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = dfDBOBJECT_MAXNAME)]
            public string dbf_MC_ship_to_city;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = dfDBOBJECT_MAXNAME)]
            public string dbf_MC_ship_to_state;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
            public string object_name;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 267)]
            public string link_expression;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 21)]
            public string prompt;
            public short FromFile;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = TEXTBUFLEN)]
            public string text_string2;

            /// <summary>
            /// Each typ* field is embedded by value in declaration order. The four typCode16k
            /// fields add 8 bytes each, and changing any nested struct resizes this one.
            /// </summary>
            public LvObjects.typDatamatrix datamatrix;
            public LvObjects.typCode49 code49;
            public LvObjects.typCode16k code16kAuto;
            public LvObjects.typCode16k code16kA;
            public LvObjects.typCode16k code16kB;
            public LvObjects.typCode16k code16kC;
            public LvObjects.typMicroPDF microPDF;
            public LvObjects.typAztec aztec;
            public LvObjects.typAztecMesa aztecMesa;
            public LvObjects.typEanUccComposite eanUccComp;
            public LvObjects.typTLC39 tcl39;
            public LvObjects.typQrCode qrCode;
            public LvObjects.typRss14 rss14;
            /// <summary>
            /// The LOGFONT is embedded by value and takes 60 bytes; its position follows all the
            /// option structs before it.
            /// </summary>
            public LvObjects.LOGFONT lf;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string hrTemplate;
            /// <summary>
            /// Length paired with dyn_link_expression; the pointed-to characters are not marshaled
            /// with the struct, only the pointer value is.
            /// </summary>
            public uint dyn_link_expression_length;
            public IntPtr dyn_link_expression;
            /// <summary>
            /// 14 * 256 gives a 3584-character inline buffer, by far the largest fixed string in
            /// this record.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 14 * 256)]
            public string text_string3;
            public DBData_Object stDb;
        }


        /// <summary>
        /// Under Pack = 2 the short follows the int directly, for a 6-byte struct instead of the 8
        /// bytes natural alignment would give.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 2)]
        public struct typAztec
        {
            public int density;
            public short readerInitSymb;
        }

        /// <summary>
        /// One int and four shorts, for 12 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 2)]
        public struct typAztecMesa
        {
            public int density;
            public short readerInitSymb;
            public short linearHost;
            public short barrierBar;
            public short symmetry;
        }

        /// <summary>
        /// Two ints, 8 bytes; typCode49 below has the same shape.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 2)]
        public struct typCode16k
        {
            public int density;
            public int barHeight;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 2)]
        public struct typCode49
        {
            public int density;
            public int barHeight;
        }


        /// <summary>
        /// An int and four shorts, for 12 bytes with no padding.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 2)]
        public struct typDatamatrix
        {
            public int density;
            public short charset;
            public short ecc;
            public short borderWidth;
            public short rectangle;
        }

        /// <summary>
        /// Offsets: density at 0, type at 4, segments at 6, linearHeight at 8, hr at 12 and
        /// checkSum at 14, for 16 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 2)]
        public struct typEanUccComposite
        {
            public int density;
            public short type;
            public short segments;
            public int linearHeight;
            public short hr;
            public short checkSum;
        }

        /// <summary>
        /// Pack = 2 matters here because a short comes before the int. mode is at 0, density at 2
        /// rather than 4, and the four shorts end the struct at 14 bytes, where natural alignment
        /// would give 16.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 2)]
        public struct typMicroPDF
        {
            public short mode;
            public int density;
            public short aspect_ratio;
            public short code128;
            public short readerInitSymb;
            public short noMicroCharSubst;
        }

        /// <summary>
        /// An int and two shorts, for 8 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 2)]
        public struct typQrCode
        {
            public int density;
            public short model;
            public short ecc;
        }


        /// <summary>
        /// type at 0, density at 2, segments at 6, hr at 8, for 10 bytes; without Pack = 2, density
        /// would move to 4 and the total would grow to 12.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 2)]
        public struct typRss14
        {
            public short type;
            public int density;
            public short segments;
            public short hr;
        }


        /// <summary>
        /// Offsets: mode at 0, density at 2, aspect_ratio at 6, code128 at 8, ratio at 10,
        /// barHeight at 12 and noMicroCharSubst at 16, for 18 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 2)]
        public struct typTLC39
        {
            public short mode;
            public int density;
            public short aspect_ratio;
            public short code128;
            public short ratio;
            public int barHeight;
            public short noMicroCharSubst;
        };
    }
}
