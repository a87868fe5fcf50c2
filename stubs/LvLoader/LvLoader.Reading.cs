// Stand-in for the native label engine: reads the text description of a label (README.md, "Label description format")
// instead of the binary label format, filling the record structs by reflection on their field names.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using FenritorRFTAG;
using static LvConverter.LvObjects;

namespace LvConverter
{
    public partial class LvLoader
    {
        /// <summary>Facts the engine knows about the printer and itself that no record holds: the [Engine] section.</summary>
        private class EngineFacts
        {
            public double hdpi, vdpi;
            public bool color_printer;
            public string family, driver, manufacturer, model;
            public string[] windows_printers;
            public double[] printing_offsets;
            public byte[] devmode;
            public string[] speeds;
            public int? print_speed, head_temperature;
            public int[] temperature_range;
            public string[] sensor_types;
            public bool allow_run_separator;
            public string[] fonts, font_kinds, installed_fonts;
            public string substitute_font;
            public short hr_font_choice, hr_font_height, hr_font_ptsize;
            public string hr_font_name;
            public int hr_gap;
            public int hibc_date_format_index;
            public string[] hibc_date_formats;
            public int software_incrementing;
            public string[] db_field_lengths;
            public string fiscal_start_date;
            public string[] date_formats, device_date_formats;
            public int[] date_offsets, device_date_offsets;
            public string[] time_formats, device_time_formats;
            public int[] time_offsets, device_time_offsets;
            public string[] time_custom_formats;
        }

        private class Entry
        {
            public LvObjects.Object Header;
            public object Record;
            public PDFDetailRec? Pdf;
        }

        private class Section
        {
            public string Name;
            public int Line;
            public List<(int Line, string Key, string Value)> Entries = new List<(int, string, string)>();
        }

        private static readonly Dictionary<string, (Type Record, ObjectType Type)> RecordSections = new Dictionary<string, (Type, ObjectType)>
        {
            { "Text", (typeof(Text_Object), ObjectType.TEXT) },
            { "Barcode", (typeof(Barcode_Object), ObjectType.BARCODE) },
            { "TwoDimSymb", (typeof(TwoDimSymb_Object), ObjectType.TWO_DIM_SYMB) },
            { "Box", (typeof(Box_Object), ObjectType.BOX) },
            { "Line", (typeof(Line_Object), ObjectType.LINE) },
            { "Picture", (typeof(Picture_Object), ObjectType.PICTURE) },
            { "Paragraph", (typeof(Paragraph_Object), ObjectType.PARAGRAPH) },
            { "Plugin", (typeof(Plugin_Object), ObjectType.PLUGIN) },
        };

        private string _path;
        private LvLabel.Label _label;
        private LvPclCfg _pclCfg;
        private EngineFacts _engine;
        private List<Entry> _objects;
        private List<LvObjects.OLEObject> _oleObjects;
        private RfTag _rfTag;
        private readonly List<IntPtr> _texts = new List<IntPtr>();

        /// <summary>
        /// Reads the label description and queues the loader errors: Lv6OrLowerVersion for a label
        /// of version 6 or lower, MissingWindowsPrinter for a Windows-printer label whose printer
        /// is not among [Engine] windows_printers. A file that cannot be read throws.
        /// </summary>
        public void LoadFile(string lvFilePath)
        {
            CloseLabel();
            _errors.Clear();
            _path = lvFilePath;
            object label = Init(new LvLabel.Label()), pclCfg = Init(new LvPclCfg()), engine = Init(new EngineFacts());
            Section tag = null;
            var properties = new List<RfTagProperty>();
            var blocks = new List<(Section Section, List<BlockField> Fields)>();
            var sections = ReadSections(lvFilePath);
            if (!sections.Any(s => s.Name == "Label"))
                throw new FormatException(_path + ": no [Label] section, so the file is no label");
            foreach (var s in sections)
            {
                switch (s.Name)
                {
                    case "Label": Fill(label, s); break;
                    case "PclCfg": Fill(pclCfg, s); break;
                    case "Engine": Fill(engine, s); break;
                    case "Object": _objects.Add(new Entry { Header = (LvObjects.Object)Fill(Init(new LvObjects.Object()), s) }); break;
                    case "PDFDetail": LastObject(s).Pdf = (PDFDetailRec)Fill(new PDFDetailRec(), s); break;
                    case "OLE": _oleObjects.Add((LvObjects.OLEObject)Fill(Init(new LvObjects.OLEObject()), s)); break;
                    case "RfTag": tag = s; break;
                    case "RfTagProperty": properties.Add((RfTagProperty)Fill(Init(new RfTagProperty()), s)); break;
                    case "RfTagBlock": blocks.Add((s, new List<BlockField>())); break;
                    case "BlockField":
                        if (blocks.Count == 0)
                            throw Error(s.Line, "[BlockField] must follow an [RfTagBlock]");
                        blocks[blocks.Count - 1].Fields.Add((BlockField)Fill(Init(new BlockField()), s));
                        break;
                    default:
                        if (!RecordSections.TryGetValue(s.Name, out var record))
                            throw Error(s.Line, "unknown section [" + s.Name + "]");
                        var entry = LastObject(s);
                        if (entry.Record != null)
                            throw Error(s.Line, "the [Object] already has its record");
                        entry.Record = Fill(Init(Activator.CreateInstance(record.Record)), s);
                        entry.Header.object_type = (short)record.Type;
                        break;
                }
            }
            for (int i = 0; i < _objects.Count; i++)
            {
                _objects[i].Header.objectHandle = (IntPtr)(i + 1);
                _objects[i].Header.nextObjectHandle = i + 1 < _objects.Count ? (IntPtr)(i + 2) : IntPtr.Zero;
            }
            if (tag != null)
                _rfTag = (RfTag)Fill(Init(new RfTag(properties, blocks.Select(b => (RfTagBlock)Fill(Init(new RfTagBlock(b.Fields)), b.Section)))), tag);
            _label = (LvLabel.Label)label;
            _pclCfg = (LvPclCfg)pclCfg;
            _engine = (EngineFacts)engine;

            if (int.TryParse(new string(_label.version.TakeWhile(char.IsDigit).ToArray()), out int version) && version <= 6)
                _errors.Add(LoaderErrors.Lv6OrLowerVersion);
            else if (!IsDravenexPrinter(_pclCfg.printer_type) && !IsNativePrinter(_pclCfg.printer_type) && _engine.windows_printers != null
                     && !_engine.windows_printers.Contains(_label.printerName, StringComparer.OrdinalIgnoreCase))
                _errors.Add(LoaderErrors.MissingWindowsPrinter);
        }

        /// <summary>Forgets the loaded label and frees the texts allocated for its pointer fields.</summary>
        public void CloseLabel()
        {
            _texts.ForEach(Marshal.FreeHGlobal);
            _texts.Clear();
            _path = null;
            _label = default(LvLabel.Label);
            _pclCfg = default(LvPclCfg);
            _engine = (EngineFacts)Init(new EngineFacts());
            _objects = new List<Entry>();
            _oleObjects = new List<LvObjects.OLEObject>();
            _rfTag = null;
        }

        private Entry EntryOf(LvObjects.Object lvObj) => _objects[(int)lvObj.objectHandle - 1];

        private Entry LastObject(Section s)
        {
            if (_objects.Count == 0)
                throw Error(s.Line, "[" + s.Name + "] must follow an [Object]");
            return _objects[_objects.Count - 1];
        }

        private Exception Error(int line, string message) => new FormatException(string.Format("{0}({1}): {2}", _path, line, message));

        /// <summary>Splits the file into [Section]s of field=value lines; blank lines and lines starting with ; or # are skipped.</summary>
        private List<Section> ReadSections(string path)
        {
            _path = path;
            var sections = new List<Section>();
            int number = 0;
            foreach (var line in File.ReadAllLines(path, Encoding.UTF8).Select(l => l.Trim()))
            {
                number++;
                if (line.Length == 0 || line[0] == ';' || line[0] == '#')
                    continue;
                if (line[0] == '[' && line.EndsWith("]"))
                {
                    sections.Add(new Section { Name = line.Substring(1, line.Length - 2).Trim(), Line = number });
                    continue;
                }
                int eq = line.IndexOf('=');
                if (eq <= 0 || sections.Count == 0)
                    throw Error(number, "expected [Section] or field=value");
                sections[sections.Count - 1].Entries.Add((number, line.Substring(0, eq).Trim(), line.Substring(eq + 1).Trim()));
            }
            return sections;
        }

        /// <summary>Sets each field=value of the section on target (a boxed struct or an object) and returns target.</summary>
        private object Fill(object target, Section s)
        {
            foreach (var e in s.Entries)
            {
                try
                {
                    Assign(target, e.Key.Split('.'), 0, e.Value);
                }
                catch (Exception ex)
                {
                    throw new FormatException(string.Format("{0}({1}): [{2}] {3}: {4}", _path, e.Line, s.Name, e.Key, ex.Message), ex);
                }
            }
            return target;
        }

        /// <summary>Sets the field or property path[i] of target; a dotted path descends into nested structs.</summary>
        private object Assign(object target, string[] path, int i, string text)
        {
            var type = target.GetType();
            var field = type.GetField(path[i], BindingFlags.Public | BindingFlags.Instance);
            var property = field == null ? type.GetProperty(path[i], BindingFlags.Public | BindingFlags.Instance) : null;
            if (field == null && (property == null || !property.CanWrite))
                throw new FormatException(type.Name + " has no field " + path[i]);
            object value = i + 1 < path.Length
                ? Assign(field != null ? field.GetValue(target) : property.GetValue(target), path, i + 1, text)
                : Parse(field?.FieldType ?? property.PropertyType, text, field);
            if (field != null)
                field.SetValue(target, value);
            else
                property.SetValue(target, value);

            // A text given to a pointer field also sets its byte count (with the terminator) unless the file gave one.
            var count = field?.FieldType == typeof(IntPtr) ? type.GetField(path[i] + "_length") ?? type.GetField(path[i] + "Size") : null;
            if (count != null && (uint)count.GetValue(target) == 0)
                count.SetValue(target, (uint)(Encoding.Default.GetByteCount(text) + 1));
            return target;
        }

        private object Parse(Type type, string text, FieldInfo field)
        {
            var marshal = field == null ? null : (MarshalAsAttribute)Attribute.GetCustomAttribute(field, typeof(MarshalAsAttribute));
            int size = marshal?.SizeConst ?? 0;
            if (type == typeof(string))
            {
                if (size > 0 && text.Length >= size)
                    throw new FormatException("longer than " + (size - 1) + " characters");
                return text;
            }
            if (type == typeof(object))
            {
                if (text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"')
                    return text.Substring(1, text.Length - 2);
                if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int number))
                    return number;
                if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double real))
                    return real;
                return text;
            }
            if (type == typeof(IntPtr))
            {
                var pointer = Marshal.StringToHGlobalAnsi(text);
                _texts.Add(pointer);
                return pointer;
            }
            if (type == typeof(byte[]))
                return Convert.FromBase64String(text);
            if (type == typeof(char[]))
            {
                if (size > 0 && text.Length > size)
                    throw new FormatException("longer than " + size + " characters");
                var chars = new char[Math.Max(size, text.Length)];
                text.CopyTo(0, chars, 0, text.Length);
                return chars;
            }
            if (type.IsArray)
            {
                var items = Regex.Split(text, @"(?<!\\),").Select(item => item.Replace(@"\,", ",")).ToArray();
                if (size > 0 && items.Length > size)
                    throw new FormatException("more than " + size + " items");
                var array = Array.CreateInstance(type.GetElementType(), Math.Max(size, items.Length));
                for (int i = 0; i < items.Length; i++)
                    array.SetValue(Parse(type.GetElementType(), items[i].Trim(), null), i);
                return array;
            }
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsEnum)
                return Enum.Parse(type, text, true);
            if (type == typeof(char))
                return text.Length == 1 && !char.IsDigit(text[0]) ? text[0] : (char)ushort.Parse(text, CultureInfo.InvariantCulture);
            if (type == typeof(bool))
                return text == "1" || string.Equals(text, "true", StringComparison.OrdinalIgnoreCase);
            if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                return Convert.ChangeType(Convert.ToUInt64(text.Substring(2), 16), type, CultureInfo.InvariantCulture);
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Gives a new record what reading a stored one gives: empty strings, fixed-size arrays of
        /// their full length, nested structs likewise. Returns the (boxed) record.
        /// </summary>
        private static object Init(object record)
        {
            foreach (var field in record.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                var type = field.FieldType;
                var marshal = (MarshalAsAttribute)Attribute.GetCustomAttribute(field, typeof(MarshalAsAttribute));
                if (type == typeof(string))
                    field.SetValue(record, "");
                else if (type.IsArray && marshal?.SizeConst > 0)
                    field.SetValue(record, Array.CreateInstance(type.GetElementType(), marshal.SizeConst));
                else if (type.IsValueType && !type.IsPrimitive && !type.IsEnum && type != typeof(IntPtr) && Nullable.GetUnderlyingType(type) == null)
                    field.SetValue(record, Init(field.GetValue(record)));
            }
            foreach (var property in record.GetType().GetProperties().Where(p => p.PropertyType == typeof(string) && p.CanWrite))
                property.SetValue(record, "");
            return record;
        }
    }
}
