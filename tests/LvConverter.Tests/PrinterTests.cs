/*
 * Converts labels built from LabelRun's printer templates, with extra sections and device-font
 * texts appended, and checks the printer, settings and font elements of the resulting .uld, along
 * with the report messages. Each test goes through LabelRun.Convert, which writes the description
 * to a new folder, converts it and loads the .uld. Printer reads children of the first Printer
 * element. The tests share no state: each one converts in its own temporary folder.
 */
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace LvConverter.Tests
{
    /// <summary>The printer of a label: Windows, extended and native printers, their settings and device fonts.</summary>
    public class PrinterTests
    {
        /// <summary>A text in the device font of font_choice (0-2: Font A, Font B, Font 0) with the given magnification.</summary>
        private static string DeviceText(int fontChoice, int xfactor, int yfactor) => $@"
[Object]
x1=20
y1=20
x2=220
y2=70
[Text]
object_name=T{fontChoice}
text_string=Hello
font_choice={fontChoice}
font_height=40
font_width=30
xfactor={xfactor}
yfactor={yfactor}
";

        private static string Printer(LabelRun run, string name) => run.First("Printer").Element(name)?.Value;

        [Fact]
        public void ConvertsANativePrinterWithItsSettingsAndDeviceFonts()
        {
            // The appended [Label] and [Engine] sections add settings and lookup tables to
            // NativeLabel. The two texts use Font B at magnification 2 x 2 and Font 0 at 3 x 1.
            var run = LabelRun.Convert(LabelRun.NativeLabel + @"
[Label]
sensor_type=1
speed=1
temperature=15
flip_label=1
cutter=-1
ribbon=2
[Engine]
sensor_types=No support,With gap
speeds=2 in. per sec.,4 in. per sec.
temperature_range=10,20,10,20
" + DeviceText(1, 2, 2) + DeviceText(2, 3, 1));
            Assert.True(run.Converted);
            Assert.Equal("ZEBRA ZT410", Printer(run, "PrinterName"));
            Assert.Equal("ZEBRA", Printer(run, "DriverName"));
            Assert.Equal("ZT410", Printer(run, "InternalModelName"));
            Assert.Equal("true", Printer(run, "THTPrinter"));
            var settings = run.First("PrinterSettings");
            Assert.Equal("STDSETTINGS SUPPORTSENSOR PRINTSPEED TEMPERATURE", settings.Element("Masks").Value);
            Assert.Equal((4 + 64 + 1024 + 2048).ToString(), settings.Element("StdOptions").Value);
            Assert.Equal("lppxLabelGap", settings.Element("SupportType").Value);
            Assert.Equal("1016", settings.Element("PrintSpeed").Value);
            Assert.Equal("50", settings.Element("HeadTemperature100").Value);
            // Has also searches nested messages, so the message may sit under another one.
            Assert.True(run.Has(MessageID.NativePrnSettingsNotConverted));
            // Font B maps to Zebra B, 11 dots at 203 dpi = 1.376 mm, doubled by the factor.
            var font = run.First("Font");
            Assert.Equal("Zebra B", font.Element("FaceName").Value);
            Assert.Equal("275", font.Element("Height").Value);
            // Font 0 maps to the vector font Zebra 0: 40 dots x 1 = 5.005 mm, width ratio 30 x 3 / 40.
            var vector = run.Uld.Descendants("Font").ElementAt(1);
            Assert.Equal("Zebra 0", vector.Element("FaceName").Value);
            Assert.Equal("500", vector.Element("Height").Value);
            Assert.Equal("225", vector.Element("WidthRatio").Value);
        }

        [Fact]
        public void ReportsANativePrinterMissingFromTheDeviceDatabase()
        {
            // string.Replace changes both printerName lines, the [Label] one and the [PclCfg] one,
            // so no name in the label matches the device database.
            var run = LabelRun.Convert(LabelRun.NativeLabel.Replace("printerName=Zebra ZT410", "printerName=Zebra ZT999"));
            Assert.True(run.Has(MessageID.NativePrinterNotSupported));
            Assert.Equal("", Printer(run, "PrinterName"));
            Assert.Equal("true", Printer(run, "UseDefaultPrinter"));
        }

        [Fact]
        public void ConvertsAnExtendedPrinterNamedWithItsMarker()
        {
            var run = LabelRun.Convert(LabelRun.ExtendedLabel);
            Assert.True(run.Converted);
            Assert.Equal("ZEBRA ZT410", Printer(run, "PrinterName"));
            Assert.Equal("ZEBRA", Printer(run, "DriverName"));
            Assert.Equal("ZT410", Printer(run, "InternalModelName"));
            Assert.Equal("false", Printer(run, "UseDefaultPrinter"));
            // The [Engine] devmode text AQID is expected back unchanged in DevModeABytes.
            Assert.Equal("AQID", run.First("DevModeABytes").Value);
        }

        /// <summary>An extended printer without the " - (X)" marker lost its name.</summary>
        [Fact]
        public void KeepsTheNameOfAnExtendedPrinterWithoutTheMarker()
        {
            // Removing the marker leaves "ZEBRA ZT410" in [PclCfg], yet the expected driver and
            // model are the same as with the marker.
            var run = LabelRun.Convert(LabelRun.ExtendedLabel.Replace(" - (X)", ""));
            Assert.Equal("ZEBRA ZT410", Printer(run, "PrinterName"));
            Assert.Equal("ZEBRA", Printer(run, "DriverName"));
            Assert.Equal("false", Printer(run, "UseDefaultPrinter"));
        }

        [Fact]
        public void KeepsAWindowsPrinterAsItIs()
        {
            var run = LabelRun.Convert(LabelRun.WindowsLabel);
            Assert.Equal("Test Printer", Printer(run, "PrinterName"));
            Assert.Equal("false", Printer(run, "THTPrinter"));
            Assert.Equal("SUPPORTSENSOR", run.First("Masks").Value);
        }

        [Fact]
        public void ReportsAMissingJobModifierFile()
        {
            var run = LabelRun.Convert(LabelRun.WindowsLabel + @"
[Label]
job_modifier_file=job
");
            // Single fails the test if JobModifierNotFound is reported zero times or more than
            // once.
            var message = run.AllMessages.Single(m => m.ID == MessageID.JobModifierNotFound);
            // job_modifier_file gives "job" without an extension, and the reported path ends in
            // job.jms.
            Assert.EndsWith("job.jms", (string)message.Parameters[0]);
        }

        /// <summary>
        /// A 180-degree paragraph starts at x + box height - font height, the font
        /// height of 203 dots at 203 dpi being 100 hundredths of an inch (not 1), so it starts left of the label.
        /// </summary>
        [Fact]
        public void WarnsOfARotatedParagraphStartingOutsideTheLabel()
        {
            // The paragraph's text file must exist in the folder LabelRun uses for every source
            // directory, because the loader reads it with File.ReadAllLines. With chars_per_line
            // 20, "Line one" stays a single line.
            string folder = LabelRun.NewFolder();
            System.IO.File.WriteAllText(System.IO.Path.Combine(folder, "para.txt"), "Line one");
            var run = LabelRun.Convert(LabelRun.NativeLabel + @"
[Object]
x1=10
y1=10
x2=110
y2=60
[Paragraph]
object_name=Para
x=10
y=10
text_string=para.txt
font_choice=1
font_height=203
xfactor=1
yfactor=1
orientation=2
chars_per_line=20
max_lines=2
box_width=100
box_height=50
", folder: folder);
            Assert.True(run.Has(MessageID.ObjectOutOfLabelBorder));
        }
    }
}
