/*
 * Converts labels holding 1D barcode objects and checks symbology codes, data rewriting, formulas
 * and messages. Barcode writes an object section with a fixed frame, bar widths and height, plus
 * any extra fields, and the tests append these to a base label. The first test covers the main
 * families together with HIBC primary and secondary data and multi-AI data. The others each check
 * one rule: readable text on a graphical barcode, trimming of EAN.UCC data, counter warnings, Code
 * 128 control characters, SSCC in Interleaved 2 of 5, and Codabar start and stop letters.
 */
using System.Linq;
using System.Xml.Linq;
using Xunit;
using static LvConverter.Tests.LabelRun;

namespace LvConverter.Tests
{
    /// <summary>1D barcodes: symbology families, human readable text, HIBC and multi-AI.</summary>
    public class BarcodeTests
    {
        /// <summary>A barcode object of the given name, type and fixed data, followed by its extra fields.</summary>
        internal static string Barcode(string name, int type, string data, params string[] fields)
        {
            // Every barcode gets the same frame and bar settings, so only the type, data and extra
            // fields decide what each test checks.
            return $@"
[Object]
x1=50
y1=50
x2=250
y2=150
[Barcode]
object_name={name}
type={type}
text_string={data}
datasource=0
narrowbar=2
widebar=5
multiplier=1
height=100
" + string.Join("\n", fields) + "\n";
        }

        [Fact]
        public void ConvertsEachOneDimensionalFamilyWithHibcAndMultiAi()
        {
            // PrimaryData is static and is read while converting. Clearing it first keeps a value
            // left by an earlier conversion out of the secondary HIBC formula checked at the end.
            SymbologyCodeConverter.PrimaryData = string.Empty;
            // This holds the primary HIBC fields shared by P39 and P128, one per line, so they
            // join the other fields as three separate lines.
            const string hibc = "HIBC_Date=A123\nHIBC_Lot=ITEM01\nHIBC_Qty=1";
            var run = LabelRun.Convert(LabelRun.WindowsLabel +
                Barcode("C39", 1, "abc123") + Barcode("C128", 26, @"A\1") + Barcode("EAN13", 8, "590123412345") +
                Barcode("UPCA", 13, "01234567890") + Barcode("ITF", 9, "123456") + Barcode("GS1", 41, "0109501101530003") +
                Barcode("MultiAI", 44, "", "AI_1=01", "data_field1=09501101530003", "AI_2=10", "data_field2=ABC", "AI_3=21", "data_field3=7") +
                // HIBC without readable text: Code 39 read its output mask from a missing HumanReadable.
                Barcode("P39", 1, "", "HIBC_type=1", hibc) + Barcode("S39", 1, "", "HIBC_type=2", "HIBC_Date=261231", "HIBC_Lot=LOT9", "HIBC_Qty=5") +
                Barcode("P128", 26, "", "HIBC_type=1", hibc) + Barcode("S128", 26, "", "HIBC_type=2", "HIBC_Lot=LOT9"));

            Assert.True(run.Converted);
            // Unlike the 2D test, warnings are allowed here and only errors fail.
            Assert.DoesNotContain(run.AllMessages, m => m.Severity == MessageSeverity.Error);
            var codes = new[] { "C39", "C128", "EAN13", "UPCA", "ITF", "GS1", "MultiAI", "P39", "P128" }.Select(n => Value(run.Named("Barcode", n), "SymbologyCode"));
            // ITF and GS1 share codes with other families: GS1 and MultiAI are both 68, and the
            // HIBC barcodes keep the codes of Code 39 (51) and Code 128 (67).
            Assert.Equal(new[] { "51", "67", "69", "85", "50", "68", "68", "51", "67" }, codes);
            // Code 39 data is uppercased: abc123 becomes ABC123.
            Assert.Equal("ABC123", Value(run.Named("Barcode", "C39"), "Data"));
            Assert.Equal(@"A\\1", Value(run.Named("Barcode", "C128"), "Data"));
            // The UPC-A variable's name is read from the barcode itself, and its formula keeps the
            // first 11 characters of the data.
            Assert.Equal("left(\"01234567890\",11)", run.Formula(Value(run.Named("Barcode", "UPCA"), "VariableName")));
            // The AIs and their data are chained in order. {FNC1} follows the data of AI 10 but
            // not the data of AI 01.
            Assert.Equal("\"01\"&\"09501101530003\"&\"10\"&\"ABC\"&\"{FNC1}\"&\"21\"&\"7\"", run.Formula("MultiAI_Formula"));
            // Option 1 marks the Code 39 primary HIBC barcode.
            Assert.Equal("1", Value(run.Named("Barcode", "P39"), "Option"));
            // The primary is a plus sign followed by the uppercased, padded date, the lot and the
            // quantity.
            const string primary = "\"+\"&upper(pad(\"A123\",4,0)&\"ITEM01\"&\"1\")";
            // For the Code 39 primary, the whole primary expression is wrapped in addmodulo43.
            Assert.Equal("addmodulo43(" + primary + ")", run.Formula("P39_Formula"));
            // A secondary carries the check character of the first primary.
            Assert.EndsWith("\"LOT9\" & modulo43(" + primary + ")))", run.Formula("S128_Formula"));
        }

        [Fact]
        public void GraphicalBarcodeWithReadableTextIsMeasuredThroughTheGdiStandIn()
        {
            // The native label with a custom font and readable text makes the readable text go
            // through font measuring. ITF-14 with bearer bars is expected to get code 121.
            var run = LabelRun.Convert(DataSourceTests.NativeLabel + Barcode("ITF14", 34, "1234567890123",
                "human_readable=1", "custom_font=1", "DL_FontName=Arial", "DL_font_ptsize=10", "font_height=20", "bearer_bars=1"));

            Assert.False(run.Has(MessageID.ObjectConvGeneralFailure));
            var barcode = run.First("Barcode");
            Assert.Equal("121", Value(barcode, "SymbologyCode"));
            // A NarrowBarWidth of -1 is expected for this graphical barcode.
            Assert.Equal("-1", barcode.Element("Code1D").Element("NarrowBarWidth").Value);
            Assert.Equal("Below", barcode.Element("HumanReadable").Element("Position").Value);
        }

        [Fact]
        public void EanUccThirteenAndEightTrimTheirDataWhenItBecomesAVariable()
        {
            // Increment on E13 and logging on E8 both turn their fixed data into a variable.
            var run = LabelRun.Convert(LabelRun.WindowsLabel +
                Barcode("E13", 36, "01234567890128", "increment=1") + Barcode("E8", 35, "00000012345670", "log=1"));

            Assert.False(run.Has(MessageID.ObjectConvGeneralFailure));
            // The 14 digits 01234567890128 lose the leading 0 and the last digit, which leaves
            // 123456789012.
            Assert.Equal("123456789012", Value(run.Named("Barcode", "E13"), "Data"));
            // 00000012345670 loses its six leading zeros and its last digit, which leaves 1234567.
            Assert.Equal("1234567", Value(run.Named("Barcode", "E8"), "Data"));
            Assert.Equal("E8_Free", Value(run.Named("Barcode", "E8"), "VariableName"));
        }

        [Fact]
        public void OnlyACountingBarcodeGetsCounterWarnings()
        {
            // This adds increment_method=2 to the label settings right after the version line.
            var label = LabelRun.WindowsLabel.Replace("version=8.0", "version=8.0\nincrement_method=2");
            var run = LabelRun.Convert(label + Barcode("Logged", 1, "XYZ", "log=1"));

            Assert.True(run.Converted);
            // The barcode is only logged and does not count, so no warning about a hexadecimal
            // counter base is expected.
            Assert.False(run.Has(MessageID.CounterBaseHexToAlphanumeric));
            // A logged Code 39 barcode gets a _Data variable name, whereas the logged EAN.UCC 8
            // above gets _Free.
            Assert.Equal("Logged_Data", Value(run.First("Barcode"), "VariableName"));
        }

        [Fact]
        public void Code128ControlCharactersBecomeTheirNames()
        {
            // Types 26 and 4 are both Code 128. The data holds single characters that stand for
            // control codes.
            var run = LabelRun.Convert(LabelRun.WindowsLabel + Barcode("Auto", 26, "å‡12Š") + Barcode("C", 4, "‡AB"));

            // å, ‡ and Š are written as {FNC1}, {CODE A} and {STOP}, with the digits between them
            // left as they are.
            Assert.Equal("{FNC1}{CODE A}12{STOP}", Value(run.Named("Barcode", "Auto"), "Data"));
            Assert.Equal("{CODE A}AB", Value(run.Named("Barcode", "C"), "Data"));
        }

        [Fact]
        public void SsccFourteenInInterleavedTwoOfFiveKeepsItsSymbology()
        {
            var run = LabelRun.Convert(LabelRun.WindowsLabel + Barcode("SSCC", 30, "1234567890123"));

            // SSCC (type 30) keeps code 50, the same code ITF gets in the first test.
            Assert.Equal("50", Value(run.First("Barcode"), "SymbologyCode"));
        }

        [Fact]
        public void CodabarGetsStartAndStopLettersAndReportsInvalidCharacters()
        {
            // 123D already ends in a valid stop letter. A1X2B contains the invalid character X.
            var run = LabelRun.Convert(LabelRun.WindowsLabel + Barcode("Ok", 0, "123D") + Barcode("Bad", 0, "A1X2B"));

            // A is added as the start letter, D is kept as the stop letter, and each of the two is
            // marked with @: 123D becomes @A123@D.
            Assert.Equal("@A123@D", Value(run.Named("Barcode", "Ok"), "Data"));
            Assert.True(run.Has(MessageID.IncorrectCodabarData));
        }
    }
}
