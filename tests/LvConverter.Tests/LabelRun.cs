using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using LvConverter;

namespace LvConverter.Tests
{
    /// <summary>
    /// Converts a label description (the stand-in loader's format, README.md) the
    /// way the host does: options, Converter with passwords, ConvertToUld(label, uld).
    /// </summary>
    internal sealed class LabelRun
    {
        /// <summary>A Windows-printer label of 4 x 2 inch; objects are appended to it.</summary>
        public const string WindowsLabel = @"
[Label]
version=8.0
width=400
height=200
formats_across=1
formats_down=1
printerName=Test Printer
[PclCfg]
printer_type=0
printerName=Test Printer
[Engine]
hdpi=300
vdpi=300
windows_printers=Test Printer
fonts=Arial
font_kinds=truetype
";

        /// <summary>A label for the native printer Zebra ZT410 of the native device database, without objects.</summary>
        public const string NativeLabel = @"
[Label]
version=8.0
width_ti=4000
height_ti=2000
formats_across=1
formats_down=1
printerName=Zebra ZT410
[PclCfg]
printer_type=2
printerName=Zebra ZT410
printerPort=LPT1:
[Engine]
hdpi=203
vdpi=203
family=zebra
fonts=Font A,Font B,Font 0
";

        /// <summary>A label for the extended printer ZEBRA ZT410 of the CS device database.</summary>
        public const string ExtendedLabel = @"
[Label]
version=8.0
width_ti=4000
height_ti=2000
formats_across=1
formats_down=1
[PclCfg]
printer_type=1
printerName=ZEBRA ZT410 - (X)
printerPort=USB001
[Engine]
hdpi=203
vdpi=203
family=zebra
manufacturer=Zebra
driver=ZEBRA
model=ZT410
fonts=Zebra A,Zebra B,Zebra 0
devmode=AQID
";

        public bool Converted { get; private set; }
        public ConversionReport Report { get; private set; }
        public XDocument Uld { get; private set; }
        public string Folder { get; private set; }
        public string UldPath { get; private set; }

        /// <summary>Every message of the report, nested ones included.</summary>
        public IEnumerable<ConversionMessage> AllMessages
        {
            get { return Flatten(Report.Messages); }
        }

        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "lvconv-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Writes the description as label.lvt into a new folder (or the given one, where the
        /// label's files lie), points every source folder at it and every destination folder at its
        /// subfolder "out", and converts it with the warnings on design and behaviour differences off.
        /// </summary>
        public static LabelRun Convert(string description, Action<ConversionOptions> setup = null, string[] passwords = null, string folder = null)
        {
            folder = folder ?? NewFolder();
            string label = Path.Combine(folder, "label.lvt");
            File.WriteAllText(label, description);
            string output = Path.Combine(folder, "out");
            Directory.CreateDirectory(output);

            var options = new ConversionOptions();
            options.AdvancedOptions.WarningOnDesignDifferences = false;
            options.AdvancedOptions.WarningOnBehaviorDifferences = false;
            var s = options.SourceDirectories;
            s.AccumSerialFilePath = s.TextFilePath = s.PictureFilePath = s.ShapeFilePath = s.DatabaseFilePath = s.DbConnectionFilePath =
                s.PickListFilePath = s.DataDictionaryPath = s.TemplateFilePath = s.MiscellaneousFilePath = s.ComwatchFilePath = folder;
            var d = options.DestinationDirectories;
            d.DataPath = d.ImagePath = d.ShapePath = d.LFMPath = d.DevicesPath = output;
            setup?.Invoke(options);

            var converter = new Converter(options) { Passwords = passwords };
            var run = new LabelRun { Folder = folder, UldPath = Path.Combine(output, "label.uld") };
            run.Converted = converter.ConvertToUld(label, run.UldPath);
            run.Report = converter.Report;
            if (File.Exists(run.UldPath))
                run.Uld = XDocument.Load(run.UldPath);
            return run;
        }

        public bool Has(MessageID id)
        {
            return AllMessages.Any(m => m.ID == id);
        }

        /// <summary>The first element of the .uld with this name, e.g. "Barcode".</summary>
        public XElement First(string name)
        {
            return Uld.Descendants(name).First();
        }

        /// <summary>The element of the .uld with this name whose Name is name, e.g. Named("Barcode", "Code").</summary>
        public XElement Named(string element, string name)
        {
            return Uld.Descendants(element).Single(e => Value(e, "Name") == name);
        }

        /// <summary>The expression of the formula variable of this name.</summary>
        public string Formula(string name)
        {
            return Value(Named("Formula", name), "Expression");
        }

        public static string Value(XElement e, string name)
        {
            return e.Element(name)?.Value;
        }

        private static IEnumerable<ConversionMessage> Flatten(IEnumerable<ConversionMessage> messages)
        {
            foreach (var message in messages)
            {
                yield return message;
                foreach (var child in Flatten(message.Messages))
                    yield return child;
            }
        }
    }
}
