/*
 * Checks how text objects in a label source become Text elements with their font, colours,
 * placement and rotation. The Text helper builds one fixed-size object and appends the caller's
 * fields after its defaults. Each test converts it on a native, extended or Windows printer label
 * through LabelRun.Convert. TextNamed and FontOf then read back the converted element and its
 * first string's font, and run.AllMessages is checked for reported differences and failures.
 */
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace LvConverter.Tests
{
    /// <summary>
    /// Texts. TrueType fonts need WPF (PresentationCore), which Mono lacks, so the font
    /// cases run on the native printer "Zebra ZT410" and the extended printer "ZEBRA ZT410 - (X)"
    /// of data/, whose printer fonts work here (through the GDI stand-in for the extended one).
    /// </summary>
    public class TextTests
    {
        /// <summary>A text at (50,50)-(250,100), i.e. (1270,1270) of 5080 x 1270 in the .uld.</summary>
        private static string Text(string name, string fields)
        {
            // The fields come after the defaults, so a repeated key such as yfactor or
            // ttfWidthPercent replaces the default written here.
            return @"
[Object]
x1=50
y1=50
x2=250
y2=100
color=0x0000FF
color2=0xFFFFFF
[Text]
object_name=" + name + @"
text_string=Hello
xfactor=1
yfactor=1
ttfWidthPercent=100
" + fields + "\n";
        }

        private static XElement TextNamed(LabelRun run, string name)
        {
            // Single throws when no text has that name, so a text that failed to convert has to be
            // checked with a count instead.
            return run.Uld.Descendants("Text").Single(t => t.Element("Name").Value == name);
        }

        private static XElement FontOf(XElement text)
        {
            // Only the first String's font is read; each helper text holds a single string.
            return text.Element("Strings").Element("String").Element("Font");
        }

        [Fact]
        public void ConvertsATextInANativePrinterFont()
        {
            var run = LabelRun.Convert(LabelRun.NativeLabel + Text("T1", "font_choice=2\nfont_height=50\nfont_width=40\nDL_font_style=1"));

            Assert.True(run.Converted);
            var text = TextNamed(run, "T1");
            Assert.Equal("Hello", text.Element("Strings").Element("String").Element("Data").Value);
            // x1 = 50 at 25.4 per unit gives 1270.
            Assert.Equal("1270", text.Element("Location").Element("X").Value);
            Assert.Equal("20000", text.Element("OrderIndex").Value);
            var font = FontOf(text);
            Assert.Equal("Zebra 0", font.Element("FaceName").Value);
            Assert.Equal("626", font.Element("Height").Value); // 50 dots at 203 dpi = 6.26 mm
            // font_width 40 over font_height 50, times 100, gives the ratio 80.
            Assert.Equal("80", font.Element("WidthRatio").Value);
            Assert.Equal("true", font.Element("Bold").Value);
            Assert.DoesNotContain(run.AllMessages, m => m.Severity == MessageSeverity.Error);
        }

        [Fact]
        public void ReverseSwapsTheColoursPhantomPrintsBlackAndAnUnknownJustificationIsLeft()
        {
            var run = LabelRun.Convert(LabelRun.NativeLabel + Text("R", "font_choice=2\nfont_height=50\nreverse=1\njustification=9")
                + Text("P", "font_choice=2\nfont_height=50\nphantom=1"));

            var reverse = TextNamed(run, "R");
            var s = reverse.Element("Strings").Element("String");
            // Reverse puts color2 (white) in front and color, read as 255,0,0, behind it.
            // Justification 9 matches no known value and ends up as allLeft.
            Assert.Equal("255,255,255", s.Element("ForeColor").Value);
            Assert.Equal("255,0,0", s.Element("BackColor").Value);
            Assert.Equal("allLeft", reverse.Element("Alignment").Value);

            var phantom = TextNamed(run, "P");
            // The phantom text is kept in the output but marked not printable, with black as its
            // colour.
            Assert.Equal("false", phantom.Element("ShapeSettings").Element("IsPrintable").Value);
            Assert.Equal("0,0,0", phantom.Element("ShapeSettings").Element("ForeColor").Value);
        }

        [Fact]
        public void OrientationGivesTheRotationAndAnchorAndAnUnknownOneFailsTheText()
        {
            var run = LabelRun.Convert(LabelRun.NativeLabel + Text("T1", "font_choice=2\nfont_height=50\norientation=1")
                + Text("Bad", "font_choice=2\nfont_height=50\norientation=7"));

            var text = TextNamed(run, "T1");
            Assert.Equal("2700", text.Element("ShapeSettings").Element("Rotation").Value);
            Assert.Equal("BottomLeft", text.Element("Location").Element("AnchorPoint").Value);
            // Only T1 remains. The orientation 7 text is dropped, and its failure is reported with
            // the parameter "There is no such angle".
            Assert.Single(run.Uld.Descendants("Text"));
            Assert.Contains(run.AllMessages, m => m.ID == MessageID.ObjectConvGeneralFailure && m.Parameters.Contains("There is no such angle"));
        }

        [Fact]
        public void PromptedTextIsPlacedByItsJustification()
        {
            var run = LabelRun.Convert(LabelRun.NativeLabel + Text("T1", "font_choice=2\nfont_height=50\ndatasource=1\nprompt=Name?\nmax_strlen=10\njustification=2"));

            var location = TextNamed(run, "T1").Element("Location");
            // Justification 2 anchors the text at TopRight, so X comes from the right edge: 250
            // times 25.4 gives 6350.
            Assert.Equal("TopRight", location.Element("AnchorPoint").Value);
            Assert.Equal("6350", location.Element("X").Value); // x2 = 250
        }

        [Fact]
        public void NativeFontChoiceOutsideThePrinterFontsFallsBackToArial()
        {
            // font_choice 7 lies outside the printer's fonts, so the face falls back to Arial.
            // font_height 50 gives way to the default height.
            var run = LabelRun.Convert(LabelRun.NativeLabel + Text("T1", "font_choice=7\nfont_height=50"));

            var font = FontOf(TextNamed(run, "T1"));
            Assert.Equal("Arial", font.Element("FaceName").Value);
            Assert.Equal("150", font.Element("Height").Value); // the default 12 dots at 203 dpi
        }

        [Fact]
        public void NativePrinterMissingFromTheDeviceDatabaseGetsADefaultFont()
        {
            // Renaming the printer leaves it without device fonts, so NativeFontNotSupported is
            // raised and Arial keeps the given 50-dot height.
            var run = LabelRun.Convert(LabelRun.NativeLabel.Replace("Zebra ZT410", "Zebra ZT999")
                + Text("T1", "font_choice=2\nfont_height=50\nfont_width=50"));

            Assert.True(run.Has(MessageID.NativeFontNotSupported));
            var font = FontOf(TextNamed(run, "T1"));
            Assert.Equal("Arial", font.Element("FaceName").Value);
            Assert.Equal("626", font.Element("Height").Value);
            Assert.Equal("200", font.Element("WidthRatio").Value); // glyphs assumed half as wide as high
        }

        [Fact]
        public void ExtendedPrinterFontScalesByTheFactorsAndShiftsRotatedTextByTheDescent()
        {
            // Rotated by 900, the position moves by the source font's descent (measured through the
            // GDI stand-in) less the device font's: 0 for the dot-matrix Zebra A, 15 for the vector
            // Zebra 0 (leading 100 + 1000 - ascent 800 per mille of 50 dots).
            var run = LabelRun.Convert(LabelRun.ExtendedLabel
                + Text("A", "font_choice=0\nfont_height=25\nyfactor=2\nxfactor=1\norientation=2")
                + Text("Z", "font_choice=2\nfont_height=25\nyfactor=2\norientation=2"));

            Assert.DoesNotContain(run.AllMessages, m => m.Severity == MessageSeverity.Error);
            var a = TextNamed(run, "A");
            var z = TextNamed(run, "Z");
            // The dot-matrix font keeps width recalculation on. With xfactor 1 against yfactor 2,
            // its width ratio comes out at 50.
            Assert.Equal("true", a.Element("UseFontWidthRecalculation").Value);
            Assert.Equal("Zebra A", FontOf(a).Element("FaceName").Value);
            Assert.Equal("626", FontOf(a).Element("Height").Value); // 25 x 2 dots
            Assert.Equal("50", FontOf(a).Element("WidthRatio").Value);
            int xa = int.Parse(a.Element("Location").Element("X").Value);
            int xz = int.Parse(z.Element("Location").Element("X").Value);
            // Both texts start from x1 = 50, which is 1270. Only their descent shifts move them,
            // and the gap between the two shifts is the 15 worked out above.
            Assert.True(xa > 1270, "rotated text is shifted by the descent");
            Assert.Equal(15, xa - xz);
        }

        [Fact]
        public void TrueTypeWidthOtherThan100IsReportedAndTheTextKeepsItsData()
        {
            // On a Windows printer the TrueType font itself needs WPF; the text still converts.
            var run = LabelRun.Convert(LabelRun.WindowsLabel + Text("T1", "font_choice=0\nDL_FontName=Arial\nfont_height=50\nttfWidthPercent=150"),
                options => options.AdvancedOptions.WarningOnDesignDifferences = true);

            // The 150 width is reported as TTFWidthPercentConversionInaccuracy while
            // WarningOnDesignDifferences is set. The OrderIndex 40000 on this Windows label
            // differs from the 20000 that native-label texts get.
            Assert.True(run.Has(MessageID.TTFWidthPercentConversionInaccuracy));
            var text = TextNamed(run, "T1");
            Assert.Equal("Hello", text.Element("Strings").Element("String").Element("Data").Value);
            Assert.Equal("40000", text.Element("OrderIndex").Value);
        }
    }
}
