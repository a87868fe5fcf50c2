/*
 * Tests the conversion of `[Plugin]` records by `ObjectType`: 5 becomes a `RichTextField` and 1 a
 * `TextArt`, while 0 is skipped without an error. The cases check the frame's size under rotation,
 * the colour and border settings, the variable for a when-printed source, and the related
 * messages.
 */
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace LvConverter.Tests
{
    public class PluginTests
    {
        /// <summary>
        /// The frame spans (50,50)-(250,100), which is 200 x 50 units, or 5080 x 1270 in the
        /// `.uld`.
        /// </summary>
        private const string Frame = @"
[Object]
x1=50
y1=50
x2=250
y2=100
";

        [Fact]
        public void ConvertsARichTextPluginIntoARichTextField()
        {
            var run = LabelRun.Convert(LabelRun.WindowsLabel + Frame + @"
[Plugin]
object_name=Rich1
ObjectType=5
datasource=0
orientation=1
rtfText={\rtf1\ansi Hello}
BorderColor=0x0000FF
BackgroundColor=0x00FF00
UseBorder=1
BorderWidth=2
Shape=1
PctX=25
PctY=30
BorderDashStyle=1
BorderDashCap=2
");
            var field = run.Uld.Descendants("RichTextFields").Elements().Single();
            Assert.Equal("Rich1", field.Element("Name").Value);
            Assert.Equal(@"{\rtf1\ansi Hello}", field.Element("Data").Value);
            // Turned 270 degrees: the size is given before rotation.
            Assert.Equal("1270", field.Element("Size").Element("Width").Value);
            Assert.Equal("5080", field.Element("Size").Element("Height").Value);
            var shape = field.Element("ShapeSettings");
            Assert.Equal("2700", shape.Element("Rotation").Value);
            // `0x0000FF` becomes "255,0,0" and `0x00FF00` becomes "0,255,0", so the lowest byte of
            // the record's colour is red.
            Assert.Equal("255,0,0", shape.Element("ForeColor").Value);
            Assert.Equal("0,255,0", shape.Element("BackColor").Value);
            Assert.Equal("true", shape.Element("UseBorder").Value);
            // A rounded, dashed frame keeps the record's values, also where the model names none.
            Assert.Equal("1", shape.Element("Shape").Value);
            Assert.Equal("25", shape.Element("RoundPercentX").Value);
            Assert.Equal("30", shape.Element("RoundPercentY").Value);
            Assert.Equal("1", shape.Element("LineDashStyle").Value);
            Assert.Equal("2", shape.Element("LineDashCap").Value);
            Assert.Equal(MessageID.ObjectConvertedSuccess, run.Report.Messages.Single().ID);
        }

        [Fact]
        public void AWhenPrintedRichTextGetsAVariableAndALengthWarning()
        {
            var run = LabelRun.Convert(LabelRun.WindowsLabel + Frame + @"
[Plugin]
object_name=Rich1
ObjectType=5
datasource=1
prompt=Text?
rtfText={\rtf1 x}
");
            var field = run.Uld.Descendants("RichTextField").Single();
            // A when-printed source (`datasource=1`) gives the field a non-empty data source, and
            // its length is reported as a default.
            Assert.NotEqual("", field.Element("DataSource").Value);
            Assert.True(run.Has(MessageID.RTFWhenPrintedDefaultLength));
        }

        [Fact]
        public void ConvertsATextArtPluginIntoATextArt()
        {
            var run = LabelRun.Convert(LabelRun.WindowsLabel + Frame + @"
[Plugin]
object_name=Art1
ObjectType=1
datasource=0
text_string=Arty
font_choice=0
font_height=50
xfactor=1
yfactor=1
DL_FontName=Arial
DL_font_ptsize=14
ttfWidthPercent=100
UseOutline=1
OutlineColor=0xFF0000
UseFill=1
FillColor=0x800000
BorderColor=0x0000FF
");
            var art = run.Uld.Descendants("TextArts").Elements().Single();
            Assert.Equal("Art1", art.Element("Name").Value);
            Assert.Equal("Arty", art.Element("Data").Value);
            // Unrotated, the art keeps the frame's 200-unit width as 5080.
            Assert.Equal("5080", art.Element("Size").Element("Width").Value);
            // The text is written in its fill colour, not the border's.
            Assert.Equal("0,0,128", art.Element("ShapeSettings").Element("ForeColor").Value);
            // Changing the outline colour is reported as a message, not treated as a failure.
            Assert.True(run.Has(MessageID.TextArtOutlineColorChanged));
            Assert.False(run.Has(MessageID.ObjectConvGeneralFailure));
        }

        [Fact]
        public void AnUnsupportedPluginKindIsSkipped()
        {
            var run = LabelRun.Convert(LabelRun.WindowsLabel + Frame + @"
[Plugin]
object_name=Chart1
ObjectType=0
");
            Assert.Empty(run.Uld.Descendants("RichTextField"));
            Assert.Empty(run.Uld.Descendants("TextArts").Elements());
            // No rich text or text art is written for `ObjectType=0`, and the skip raises no
            // error-level message.
            Assert.DoesNotContain(run.AllMessages, m => m.Severity == MessageSeverity.Error);
        }
    }
}
