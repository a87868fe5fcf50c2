/*
 * Each test converts one label made of 2D symbol objects and checks the barcode elements and
 * formulas that come out. Symbol writes an object section with a fixed frame and magnifiers, so
 * only the name, type, data and extra fields vary. The tests append these sections to
 * LabelRun.WindowsLabel and read the result through the run's Named, Value and Formula helpers.
 * The checks cover the symbology code for each type, backslash escaping, error correction levels,
 * MaxiCode header formulas, composite data, rotation of the symbol and its readable text, and an
 * unsupported type.
 */
using System.Linq;
using System.Xml.Linq;
using Xunit;
using static LvConverter.Tests.LabelRun;

namespace LvConverter.Tests
{
    /// <summary>2D codes: QR, DataMatrix, PDF417, MaxiCode, Aztec, DataBar/composite, Code 16K/49, MicroPDF.</summary>
    public class Barcode2DTests
    {
        /// <summary>A 2D symbol of the given name, type and fixed data, followed by its extra fields.</summary>
        private static string Symbol(string name, int type, string data, params string[] fields)
        {
            // The frame always runs from 50,50 to 250,150. Extra fields go one per line after the
            // fixed ones, and the closing newline makes the next appended section start on a line
            // of its own.
            return $@"
[Object]
x1=50
y1=50
x2=250
y2=150
[TwoDimSymb]
object_name={name}
type={type}
text_string={data}
datasource=0
x_multiplier=4
y_multiplier=4
" + string.Join("\n", fields) + "\n";
        }

        [Fact]
        public void ConvertsEachTwoDimensionalFamily()
        {
            // All ten symbols share one label, so a single conversion covers every family; each
            // symbol is told apart by its object name.
            var run = LabelRun.Convert(LabelRun.WindowsLabel +
                Symbol("QR", 4, @"a\b", "qrCode.density=10", "qrCode.model=2", "qrCode.ecc=2") +
                Symbol("DM", 3, "dm", "datamatrix.density=10") + Symbol("PDF", 0, "pdf", "ECC_level=3") +
                Symbol("MAXI", 1, "", "mode=2", "data_field1=841706672", "data_field2=840", "data_field3=001", "MC_tracking_num=1Z1") +
                Symbol("AZ", 11, "az", "aztec.density=10") + Symbol("RSS", 13, "0123456789012", "rss14.density=9") +
                Symbol("COMP", 15, "0123456789012", "text_string2=ABC", "rss14.type=1", "eanUccComp.density=9") +
                Symbol("C16", 7, "c16", "code16kAuto.density=9") + Symbol("C49", 6, "c49", "code49.density=9") +
                Symbol("MPDF", 2, "mpdf", "microPDF.density=10"));

            Assert.True(run.Converted);
            // Warnings fail the test as well as errors, since any severity at Warning or above
            // counts.
            Assert.DoesNotContain(run.AllMessages, m => m.Severity >= MessageSeverity.Warning);
            // The names are in the same order as the expected codes on the next line, so each code
            // lines up with its type.
            var codes = new[] { "QR", "DM", "PDF", "MAXI", "AZ", "RSS", "COMP", "C16", "C49", "MPDF" }.Select(n => Value(run.Named("Barcode", n), "SymbologyCode"));
            Assert.Equal(new[] { "123", "120", "122", "53", "128", "124", "125", "54", "52", "59" }, codes);
            // The single backslash in the fixed data a\b comes out doubled in Data.
            Assert.Equal(@"a\\b", Value(run.Named("Barcode", "QR"), "Data"));
            // qrCode.ecc=2 is expected to come out as level M.
            Assert.Equal("M", run.Named("Barcode", "QR").Element("Code2D").Element("ECC").Value);
            // The DataMatrix data is expected as a formula that doubles every backslash in the
            // text FileToData returns.
            Assert.Equal("ReplaceString(FileToData(\"dm\", \"dm\", 10000), \"\\\", \"\\\\\")", run.Formula("DM_Formula"));
            // PDF417's ECC_level=3 is expected to be written as 2.
            Assert.Equal("2", run.Named("Barcode", "PDF").Element("Code2D").Element("ECC").Value);
            // For MaxiCode mode 2, the formula starts with a fixed header and then chains
            // data_field1 to data_field3 and the tracking number, with {GS} between them. Only the
            // start is compared.
            Assert.StartsWith("\"[)>{RS}01{GS}96\"&\"841706672\"&\"{GS}\"&\"840\"&\"{GS}\"&\"001\"&\"{GS}\"&\"1Z1\"&", run.Formula("MAXI_Formula"));
            // The composite's primary data and text_string2 are joined with a bar inside
            // DataBarData.
            Assert.Equal("DataBarData(\"0123456789012|ABC\",\"11\",\"11\",\"1\")", run.Formula("COMP_Data"));
            // Code 16K gets no Code2D element, and Code 49 is written with a Code1D element.
            Assert.Null(run.Named("Barcode", "C16").Element("Code2D"));
            Assert.NotNull(run.Named("Barcode", "C49").Element("Code1D"));
        }

        [Fact]
        public void DataBarReadableTextTurnsWithTheSymbol()
        {
            // orientation=2 on the plain DataBar should turn both the symbol and its readable
            // text.
            var run = LabelRun.Convert(LabelRun.WindowsLabel + Symbol("RSS", 13, "0123456789012",
                "rss14.density=9", "rss14.hr=1", "orientation=2", "lf.lfHeight=10", "lf.lfFaceName=Arial", "lf.lfWeight=400") +
                // A GS1 DataBar composite takes its readable text's position (2, above) from the DataBar settings.
                Symbol("GDB", 17, "0123456789012", "text_string2=ABC", "rss14.type=1", "rss14.density=9", "rss14.hr=2", "lf.lfHeight=10", "lf.lfFaceName=Arial"));

            var barcode = run.Named("Barcode", "RSS");
            // Both the shape rotation and the font escapement are expected to be 900.
            Assert.Equal("900", barcode.Element("ShapeSettings").Element("Rotation").Value);
            Assert.Equal("900", barcode.Element("HumanReadable").Element("Font").Element("Escapement").Value);
            // rss14.hr=2 on the composite comes out as Above.
            Assert.Equal("Above", run.Named("Barcode", "GDB").Element("HumanReadable").Element("Position").Value);
        }

        [Fact]
        public void MaxiCodeAnchorMatchesItsReversedRotation()
        {
            // Both MaxiCodes use mode 4. Only the second one sets an orientation, so the two
            // placements show how the orientation changes rotation and anchor together.
            var run = LabelRun.Convert(LabelRun.WindowsLabel + Symbol("M0", 1, "x", "mode=4") + Symbol("M1", 1, "x", "mode=4", "orientation=1"));

            string Placement(string name)
            {
                var b = run.Named("Barcode", name);
                return b.Element("ShapeSettings").Element("Rotation").Value + " " + b.Element("Location").Element("AnchorPoint").Value;
            }
            // With no orientation field, the symbol is written turned 1800 and anchored
            // BottomRight. With orientation=1 it is 900 and TopRight.
            Assert.Equal("1800 BottomRight", Placement("M0"));
            Assert.Equal("900 TopRight", Placement("M1"));
            // In mode 4 the formula is only the quoted data, with none of the header that mode 2
            // builds.
            Assert.Equal("\"x\"", run.Formula("M0_Formula"));
        }

        [Fact]
        public void RotatedQrCodeIsPrintedAsGraphics()
        {
            // orientation=3 on a QR code is expected to make the barcode graphical instead of
            // printed by the device.
            var run = LabelRun.Convert(LabelRun.WindowsLabel + Symbol("QR", 4, "q", "qrCode.density=10", "orientation=3"));

            Assert.Equal("false", Value(run.First("Barcode"), "IsDevice"));
        }

        [Fact]
        public void UnknownTypeIsReportedAsNotSupported()
        {
            // Type 18 is outside the mapped families.
            var run = LabelRun.Convert(LabelRun.WindowsLabel + Symbol("Bad", 18, "x"));

            Assert.True(run.Has(MessageID.BarcodeTypeNotSupported));
            // The unsupported object is reported and left out of the document entirely, not
            // written in a fallback form.
            Assert.Empty(run.Uld.Descendants("Barcode"));
        }
    }
}
