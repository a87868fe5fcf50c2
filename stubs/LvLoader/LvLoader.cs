// Stand-in for the native label engine (Context.Loader): it reads a text description of a label
// (README.md, "Label description format") instead of the binary label format; LvLoader.Reading.cs reads the file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using FenritorRFTAG;
using static LvConverter.LvObjects;

namespace LvConverter
{
    public partial class LvLoader
    {
        /// <summary>
        /// The codes stored in LvObjects.Object.object_type, in the order of the stacking-offset
        /// fields of DocumentConverter; ObjectWithDSConverter.ProcessLinkedDataSource singles out
        /// code 6, the 2D symbol, whose converter widens linked outputs the same way.
        /// </summary>
        public enum ObjectType { TEXT, BOX, LINE, BARCODE, PICTURE, PARAGRAPH, TWO_DIM_SYMB, PLUGIN }

        private readonly ConversionContext _context;
        private readonly List<LoaderErrors> _errors = new List<LoaderErrors>();

        /// <summary>Reads nothing from the context: its Options and Document are not set yet.</summary>
        public LvLoader(ConversionContext context)
        {
            _context = context;
            CloseLabel();
        }

        #region Label file

        /// <summary>The [Label] password, read without loading the label; "" when there is none.</summary>
        public string GetLabelPassword(string lvFilePath)
        {
            return ReadSections(lvFilePath).Where(s => s.Name == "Label").SelectMany(s => s.Entries)
                .LastOrDefault(e => e.Key == "password").Value ?? "";
        }

        /// <summary>The stand-in has no configuration files of its own; paths come from the options when needed.</summary>
        public void UpdateLoaderConfigFilePaths()
        {
        }

        public LvLabel.Label GetLabel() => _label;

        public LvPclCfg GetPclConfiguration() => _pclCfg;

        public int GetErrorsCount() => _errors.Count;

        /// <summary>Returns the most recent loader error and removes it from the queue.</summary>
        public int GetLastError()
        {
            var error = _errors[_errors.Count - 1];
            _errors.RemoveAt(_errors.Count - 1);
            return (int)error;
        }

        #endregion

        #region Objects

        public IntPtr GetNextLabelObject(IntPtr current)
        {
            int next = (int)current + 1;
            return next <= _objects.Count ? (IntPtr)next : IntPtr.Zero;
        }

        /// <summary>The header at a handle from GetNextLabelObject.</summary>
        public object GetObject(IntPtr element, Type type) => _objects[(int)element - 1].Header;

        /// <summary>The record of the object (Text_Object, Barcode_Object, ...), found by its objectHandle.</summary>
        public object GetObject(LvObjects.Object lvObj, Type type) => EntryOf(lvObj).Record;

        /// <summary>
        /// Counts the references to this object that the converters resolve by its converted name:
        /// the other objects that name it (ReferencesOf), and the label's linked print quantity.
        /// </summary>
        public int GetLinksCount(LvObjects.Object lvObj)
        {
            var name = Field(EntryOf(lvObj).Record, "object_name") as string;
            if (string.IsNullOrEmpty(name))
                return 0;
            var names = new Regex(@"(?<!\w)" + Regex.Escape(name) + @"(?!\w)", RegexOptions.IgnoreCase);
            return _objects.Count(e => e.Header.objectHandle != lvObj.objectHandle && names.IsMatch(ReferencesOf(e.Record)))
                + (_label.qty_datasource == (int)LvConstants.LvObjectsDatasources.LINKED && names.IsMatch(_label.qty_text_string ?? "") ? 1 : 0);
        }

        /// <summary>Returns the OLE objects in file order, then null; next counts the ones returned.</summary>
        public object GetNextOLEObject(ref IntPtr next)
        {
            int index = (int)next;
            if (index >= _oleObjects.Count)
                return null;
            next = (IntPtr)(index + 1);
            return _oleObjects[index];
        }

        /// <summary>The database block of the first object, in file order, whose data source is dataSourceType.</summary>
        public DBData_Object? GetFirstDbDataObject(int dataSourceType)
        {
            foreach (var e in _objects)
            {
                if (Convert.ToInt32(Field(e.Record, "datasource") ?? -1) == dataSourceType && Field(e.Record, "stDb") is DBData_Object db)
                    return db;
            }
            return null;
        }

        /// <summary>The [PDFDetail] section given after the object's record, if any.</summary>
        public bool GetPDF417DetalInfo(LvObjects.Object lvObj, out PDFDetailRec detail)
        {
            var pdf = EntryOf(lvObj).Pdf;
            detail = pdf ?? default(PDFDetailRec);
            return pdf.HasValue;
        }

        /// <summary>The rtfText of the rich-text plug-in record.</summary>
        public string GetRichTextFieldString(LvObjects.Object lvObj)
        {
            var rtf = EntryOf(lvObj).Record is Plugin_Object plugin ? plugin.rtfText : IntPtr.Zero;
            return rtf == IntPtr.Zero ? "" : Marshal.PtrToStringAnsi(rtf);
        }

        /// <summary>The engine keeps the accumulator of an ACM data source in the record's serial_name.</summary>
        public string GetAcmFileName(LvObjects.Object lvObj) => SerialNameOf(lvObj);

        /// <summary>The engine keeps the comm-watch file of a COMWATCH data source in the record's serial_name.</summary>
        public string GetComWatchFileName(LvObjects.Object lvObj) => SerialNameOf(lvObj);

        public string GetAcmFileNameToUpdate(LvObjects.Object lvObj) => Field(EntryOf(lvObj).Record, "AcmFileToUpdate") as string ?? "";

        /// <summary>
        /// Reads the paragraph's text file and breaks each of its lines into lines of at most
        /// chars_per_line characters (at the last space when word_wrap is set), joined by tabs.
        /// For measuring (forParsing false) only the max_lines lines the paragraph shows are given.
        /// </summary>
        public string GetParagraphStrings(Paragraph_Object paragraph, string parPath, bool forParsing,
            out int fontHeight, out int dlFontPtSize, out bool isParagraph)
        {
            var lines = new List<string>();
            foreach (var fileLine in File.ReadAllLines(parPath))
            {
                var rest = fileLine;
                do
                {
                    int cut = paragraph.chars_per_line > 0 ? Math.Min(paragraph.chars_per_line, rest.Length) : rest.Length, skip = cut;
                    int space = cut < rest.Length && paragraph.word_wrap != 0 ? rest.LastIndexOf(' ', cut) : -1;
                    if (space > 0)
                    {
                        cut = space;
                        skip = space + 1;
                    }
                    lines.Add(rest.Substring(0, cut));
                    rest = rest.Substring(skip);
                } while (rest.Length > 0);
            }
            if (!forParsing && paragraph.max_lines > 0)
                lines = lines.Take(paragraph.max_lines).ToList();
            fontHeight = paragraph.font_height;
            dlFontPtSize = paragraph.DL_font_ptsize;
            isParagraph = true;
            return string.Join("\t", lines);
        }

        #endregion

        #region Text and barcode measures

        /// <summary>The text padded with 'X' to max_strlen characters.</summary>
        public string GetSampleString(Text_Object text) => (text.text_string ?? "").PadRight(text.max_strlen, 'X');

        /// <summary>
        /// The sample string drawn at the text's height in printer dots (point size at the vertical
        /// resolution, else font_height × yfactor), each character half as wide as high, scaled by
        /// ttfWidthPercent.
        /// </summary>
        public System.Windows.Size GetTextBitmapSize(Text_Object text)
        {
            double height = text.DL_font_ptsize > 0 ? text.DL_font_ptsize * _engine.vdpi / 72 : text.font_height * Math.Max(1, (int)text.yfactor);
            double width = GetSampleString(text).Length * height / 2 * text.ttfWidthPercent / 100;
            return new System.Windows.Size(Math.Max(0, width), Math.Max(0, height));
        }

        /// <summary>The printer's human-readable font ([Engine] hr_font_*) for the barcode's text and orientation.</summary>
        public Text_Object GetDefaultHumanReadable(Barcode_Object barcode)
        {
            var text = (Text_Object)Init(new Text_Object());
            text.font_choice = _engine.hr_font_choice;
            text.font_height = _engine.hr_font_height;
            text.DL_font_ptsize = _engine.hr_font_ptsize;
            text.DL_FontName = _engine.hr_font_name;
            text.xfactor = text.yfactor = 1;
            text.ttfWidthPercent = 100;
            text.orientation = barcode.orientation;
            text.object_name = barcode.object_name;
            text.text_string = barcode.text_string;
            return text;
        }

        public int GetGapOfHumanReadable(Barcode_Object barcode) => _engine.hr_gap;

        /// <summary>The width of the leading EAN digit, seven modules of narrowbar × multiplier dots, in 1/100 inch.</summary>
        public int GetBarcodeLeftExtraSize(Barcode_Object barcode) => (int)Math.Round(7.0 * barcode.narrowbar * barcode.multiplier * 100 / _engine.hdpi);

        #endregion

        #region Printer

        public bool IsDravenexPrinter(int printerType) => printerType == (int)LvPrinterType.Extended;

        public bool IsNativePrinter(int printerType) => printerType == (int)LvPrinterType.Native;

        public bool IsColorNativePrinter(int printerType) => IsNativePrinter(printerType) && _engine.color_printer;

        public double GetPrinterHDPI(int printerType) => _engine.hdpi;

        public double GetPrinterVDPI(int printerType) => _engine.vdpi;

        public double GetWinPrinterHDpi() => _engine.hdpi;

        public double GetWinPrinterVDpi() => _engine.vdpi;

        public string GetDriverFamilyName() => _engine.family;

        public string GetCurrentPrinterFamilyName() => _engine.family;

        public string GetDravenexDriverName() => _engine.driver;

        public string GetDravenexMfgName() => _engine.manufacturer;

        public string GetDravenexModelName() => _engine.model;

        public System.Windows.Point GetWindowsPrintingOffsets()
        {
            var xy = _engine.printing_offsets ?? new double[2];
            return new System.Windows.Point(xy[0], xy[1]);
        }

        public byte[] GetDevMode() => _engine.devmode;

        public bool GetPrintSpeedX(string modelName, string port, out int speed)
        {
            speed = _engine.print_speed ?? 0;
            return _engine.print_speed.HasValue;
        }

        public string[] GetPrinterSpeeds() => _engine.speeds;

        public bool GetHeadTemperatureX(string modelName, string port, out int temperature)
        {
            temperature = _engine.head_temperature ?? 0;
            return _engine.head_temperature.HasValue;
        }

        public void GetTemperatureRange(out int min, out int max, out int txtMin, out int txtMax)
        {
            var range = _engine.temperature_range ?? new int[4];
            min = range[0];
            max = range[1];
            txtMin = range[2];
            txtMax = range[3];
        }

        public string GetSensorTypeDescription(int sensorType) => Item(_engine.sensor_types, sensorType) ?? "";

        public bool AllowRunSeparator() => _engine.allow_run_separator;

        public bool IsRfidAvailable() => _rfTag != null;

        public RfTag GetRfidObject() => _rfTag;

        #endregion

        #region Fonts

        public string[] ObtainPrinterFontsList() => _engine.fonts ?? new string[0];

        public bool IsTrueTypeFont(int fontChoice) => IsFontKind(fontChoice, "truetype");

        public bool IsVectorFont(int fontChoice) => IsFontKind(fontChoice, "vector");

        public bool IsProportionalFont(int fontChoice) => IsFontKind(fontChoice, "proportional");

        public bool IsDownloadableFont(int fontChoice) => IsFontKind(fontChoice, "downloadable");

        /// <summary>When [Engine] lists the installed fonts and fontName is not one of them, it becomes substitute_font.</summary>
        public bool VerifyTrueTypeFontExistenceAndChangeIfNeeded(ref string fontName)
        {
            var name = fontName;
            if (_engine.installed_fonts == null || _engine.installed_fonts.Any(f => string.Equals(f, name, StringComparison.OrdinalIgnoreCase)))
                return false;
            fontName = _engine.substitute_font;
            return true;
        }

        private bool IsFontKind(int fontChoice, string kind)
        {
            return (Item(_engine.font_kinds, fontChoice) ?? "").Split('+')
                .Any(k => string.Equals(k.Trim(), kind, StringComparison.OrdinalIgnoreCase));
        }

        #endregion

        #region Data sources

        public int GetHIBCDateFormatIndex() => _engine.hibc_date_format_index;

        public string GetHIBCDateFormat() => Item(_engine.hibc_date_formats, _engine.hibc_date_format_index) ?? "";

        /// <summary>The [Engine] db_field_lengths entry table.field; -1 when it is not listed.</summary>
        public int? GetDatabaseFieldLength(int dataSourceType, string connectionString, string dbfName, string outFieldName)
        {
            var length = Lookup(_engine.db_field_lengths, dbfName + "." + outFieldName);
            return length != null ? int.Parse(length) : -1;
        }

        /// <summary>The ConnectionString key of the connection file's [**Connection**] section.</summary>
        public string GetOLEDBConnectionString(string connectionFilePath)
        {
            return LvConverterUtilities.GetIniString(connectionFilePath, "**Connection**", "ConnectionString", "");
        }

        /// <summary>
        /// The data of the shift file's [items] entry (start h:mm-stop h:mm-data) whose time span
        /// holds the current time; "" when none does.
        /// </summary>
        public string GetShiftCodeValue(string shiftCodeFileName)
        {
            var path = Path.Combine(_context.Options.SourceDirectories.MiscellaneousFilePath, shiftCodeFileName);
            var now = DateTime.Now.TimeOfDay;
            foreach (var key in LvConverterUtilities.GetIniAllEntriesForSection(path, "items"))
            {
                var m = Regex.Match(LvConverterUtilities.GetIniString(path, "items", key, ""), @"^(\d+)\s*:\s*(\d+)\s*-\s*(\d+)\s*:\s*(\d+)\s*-\s*(.*)$");
                if (!m.Success)
                    continue;
                var start = new TimeSpan(int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value), 0);
                var stop = new TimeSpan(int.Parse(m.Groups[3].Value), int.Parse(m.Groups[4].Value), 0);
                if (start <= stop ? start <= now && now < stop : now >= start || now < stop)
                    return m.Groups[5].Value;
            }
            return "";
        }

        public int IsSoftwareIncrementing() => _engine.software_incrementing;

        public string GetFiscalStartDate() => _engine.fiscal_start_date;

        /// <summary>Date twins of the time members below, for DateStampVariable (whose DateFormat and DateOffsets FiscalDateVariable reads).</summary>
        public IEnumerable<string> GetDateFormats(bool isDevice) => (isDevice ? _engine.device_date_formats : _engine.date_formats) ?? new string[0];

        public int[] GetDateStampOffsets(bool isDevice) => isDevice ? _engine.device_date_offsets : _engine.date_offsets;

        public IEnumerable<string> GetTimeFormats(bool isDevice) => (isDevice ? _engine.device_time_formats : _engine.time_formats) ?? new string[0];

        public int[] GetTimeStampOffsets(bool isDevice) => isDevice ? _engine.device_time_offsets : _engine.time_offsets;

        /// <summary>The [Engine] time_custom_formats entry of the object.</summary>
        public string GetTimeCustomFormat(string objectName) => Lookup(_engine.time_custom_formats, objectName) ?? "";

        #endregion

        #region Helpers

        private static string Item(string[] items, int index) => items != null && index >= 0 && index < items.Length ? items[index] : null;

        /// <summary>The value of the first "key=value" entry with that key, ignoring case.</summary>
        private static string Lookup(IEnumerable<string> entries, string key)
        {
            return (entries ?? new string[0]).Select(e => e.Split(new[] { '=' }, 2))
                .FirstOrDefault(kv => kv.Length == 2 && string.Equals(kv[0].Trim(), key, StringComparison.OrdinalIgnoreCase))?[1].Trim();
        }

        private string SerialNameOf(LvObjects.Object lvObj)
        {
            var record = EntryOf(lvObj).Record;
            return record?.GetType().GetProperty("SerilaFileNameWithoutExtension")?.GetValue(record) as string ?? "";
        }

        /// <summary>The record's texts that a linked data source reads: its text, data fields, HIBC and MaxiCode parts.</summary>
        private static readonly Regex LinkedFields = new Regex(@"^(text_string|data_field\d|HIBC_\w+|MC_\w+)$");

        /// <summary>
        /// The record's texts that name objects: its date offset and, for a LINKED data source or a
        /// database key linked to the object's data (keydata 1, DataBaseVariable.IsLinked), its expression.
        /// </summary>
        private static string ReferencesOf(object record)
        {
            var db = Field(record, "stDb") as DBData_Object?;
            bool linked = Convert.ToInt32(Field(record, "datasource") ?? -1) == (int)LvConstants.LvObjectsDatasources.LINKED
                || db?.keydata == 1 && !string.IsNullOrEmpty(db?.keyfldname);
            return Field(record, "date_offset") + "\n" + (linked ? LinkedExpressionOf(record) : "");
        }

        private static string LinkedExpressionOf(object record)
        {
            var parts = record.GetType().GetFields().Where(f => LinkedFields.IsMatch(f.Name)).Select(f => f.GetValue(record) as string);
            if (record is TwoDimSymb_Object symbol && symbol.dyn_link_expression != IntPtr.Zero)
                parts = parts.Append(Marshal.PtrToStringAnsi(symbol.dyn_link_expression));
            return string.Join("\n", parts);
        }

        private static object Field(object record, string name) => record?.GetType().GetField(name)?.GetValue(record);

        #endregion
    }
}
