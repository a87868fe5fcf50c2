/*
 * Checks how boxes and lines in a label source become Shape elements. The Box and Line helpers
 * each write an [Object] section and a typed section with the same coordinates. Shapes and
 * ShapeNamed pick converted shapes by name. Each test then asserts the sizes, line widths,
 * placement and warnings that LabelRun.Convert produces.
 */
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace LvConverter.Tests
{
    /// <summary>Boxes and lines.</summary>
    public class ShapeTests
    {
        /// <summary>
        /// The header is written right after the coordinates, so it lands in the [Object] section.
        /// The newline before [Box] ends its line.
        /// </summary>
        private static string Box(int x1, int y1, int x2, int y2, int vertical, int horizontal, string header = "")
        {
            string coords = string.Format("x1={0}\ny1={1}\nx2={2}\ny2={3}\n", x1, y1, x2, y2);
            return "\n[Object]\n" + coords + header + "\n[Box]\n" + coords
                + string.Format("vertical_thickness={0}\nhorizontal_thickness={1}\n", vertical, horizontal);
        }

        /// <summary>
        /// Unlike Box, this helper takes no header text. The coordinates already end in a newline,
        /// so [Line] starts its own line.
        /// </summary>
        private static string Line(int x1, int y1, int x2, int y2)
        {
            string coords = string.Format("x1={0}\ny1={1}\nx2={2}\ny2={3}\n", x1, y1, x2, y2);
            return "\n[Object]\n" + coords + "[Line]\n" + coords;
        }

        /// <summary>The shapes of the label (ShapeSettings also holds a "Shape" element).</summary>
        private static System.Collections.Generic.IEnumerable<XElement> Shapes(LabelRun run)
        {
            return run.Uld.Descendants("Shapes").Elements("Shape");
        }

        private static XElement ShapeNamed(LabelRun run, string name)
        {
            return Shapes(run).Single(s => s.Element("Name").Value == name);
        }

        /// <summary>
        /// A missing parent or child makes the second Element call act on null and throw, which
        /// fails the test.
        /// </summary>
        private static string At(XElement shape, string parent, string child)
        {
            return shape.Element(parent).Element(child).Value;
        }

        [Fact]
        public void ConvertsABoxAndALine()
        {
            var run = LabelRun.Convert(LabelRun.WindowsLabel + Box(50, 50, 250, 150, 2, 2) + Line(100, 100, 300, 102));

            Assert.True(run.Converted);
            var box = ShapeNamed(run, "Box1");
            // Worked numbers: a 2-unit border gives LineWidth 50, while ShapeSettings keeps the
            // source thickness 2. The 200-unit width (250 - 50) gives 5080, which is 25.4 per
            // unit.
            Assert.Equal("50", box.Element("LineWidth").Value);
            Assert.Equal("2", At(box, "ShapeSettings", "LineWidth"));
            Assert.Equal("true", At(box, "ShapeSettings", "UseBorder"));
            Assert.Equal("5080", At(box, "Size", "Width"));
            Assert.Equal("30000", box.Element("OrderIndex").Value);

            // Lines are placed by the centre of their stroke: width 50 - 15, moved by half of it.
            var line = ShapeNamed(run, "Line1");
            // Worked numbers: x1 = 100 gives 2540, and adding 17 (half of 35, rounded down) gives
            // 2557. The 200-unit length gives 5080, less 50, which is 5030.
            Assert.Equal("35", line.Element("LineWidth").Value);
            Assert.Equal("2557", At(line, "Location", "X"));
            Assert.Equal("5030", At(line, "Size", "Width"));
            Assert.Equal("35", At(line, "Size", "Height"));
            Assert.Equal("Square", At(line, "ShapeSettings", "LineDashCap"));
            Assert.True(run.Has(MessageID.LineSizeDifferent));
        }

        [Fact]
        public void VerticalLineTakesItsThicknessAcross()
        {
            // The same line turned upright: the stroke is now the width and the length is the
            // height.
            var run = LabelRun.Convert(LabelRun.WindowsLabel + Line(100, 100, 102, 300));

            var line = ShapeNamed(run, "Line1");
            Assert.Equal("35", At(line, "Size", "Width"));
            Assert.Equal("5030", At(line, "Size", "Height"));
        }

        [Fact]
        public void LineOnANativePrinterIsPlacedFromItsOwnCoordinates()
        {
            // On the native printer the stroke keeps its full 50. So X is 2540 plus 25, which is
            // 2565, while the length is still 5030.
            var run = LabelRun.Convert(LabelRun.NativeLabel + Line(100, 100, 300, 102));

            var line = ShapeNamed(run, "Line1");
            Assert.Equal("50", line.Element("LineWidth").Value);
            Assert.Equal("2565", At(line, "Location", "X"));
            Assert.Equal("5030", At(line, "Size", "Width"));
            Assert.Equal("50", At(line, "Size", "Height"));
        }

        [Fact]
        public void BoxWithUnequalBordersBecomesFourLinesThatKeepItsRunSeparatorLayer()
        {
            // The label header turns run separators on and the box carries the object flag.
            // Because of this, every synthesized edge keeps the invisible layer.
            var run = LabelRun.Convert(LabelRun.WindowsLabel + "allow_run_separator=1\n"
                + Box(50, 50, 250, 150, 2, 4, "run_seperator_object=1"));

            var names = Shapes(run).Select(s => s.Element("Name").Value).ToArray();
            Assert.Equal(new[] { "Box1_Top", "Box1_Bottom", "Box1_Left", "Box1_Right" }, names);
            // Box edges add a third of a unit back: 4 -> 100 + 10, 2 -> 50 + 10.
            Assert.Equal("110", ShapeNamed(run, "Box1_Top").Element("LineWidth").Value);
            Assert.Equal("60", ShapeNamed(run, "Box1_Left").Element("LineWidth").Value);
            Assert.All(Shapes(run), s => Assert.Equal("plLabel plInvisible", s.Element("Layers").Value));
        }

        [Fact]
        public void BoxWithUnequalBordersStaysOneRectangleWithoutSynthesis()
        {
            // Both options are set before conversion. With synthesis off a single Box1 remains,
            // and the warning flag is on while StaticBoxLineWidth is expected.
            var run = LabelRun.Convert(LabelRun.WindowsLabel + Box(50, 50, 250, 150, 2, 4), options =>
            {
                options.AdvancedOptions.SynthesizeRectLineAspectRatio = false;
                options.AdvancedOptions.WarningOnDesignDifferences = true;
            });

            Assert.Equal("100", ShapeNamed(run, "Box1").Element("LineWidth").Value); // the horizontal border
            Assert.True(run.Has(MessageID.StaticBoxLineWidth));
        }

        [Fact]
        public void BoxThinnerThanItsBordersBecomesOneFilledLine()
        {
            // Worked numbers: the box is only 5 units high (55 - 50), thinner than its borders. It
            // collapses into one Line still named Box1, whose stroke spans that height.
            var run = LabelRun.Convert(LabelRun.WindowsLabel + Box(50, 50, 250, 55, 2, 4));

            var line = ShapeNamed(run, "Box1");
            Assert.Single(Shapes(run));
            Assert.Equal("Line", line.Element("Type").Value);
            Assert.Equal("140", line.Element("LineWidth").Value); // the 5-unit height: 130 + 10
        }
    }
}
