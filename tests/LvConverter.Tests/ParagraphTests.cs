/*
 * Tests the conversion of a `[Paragraph]` record whose text comes from a file, with high WYSIWYG
 * on and off. With it on, the converter keeps the engine's line breaks as a fixed value. With it
 * off, it fits the text to the frame and reads the file when printing. The cases also cover a
 * missing file and a when-printed source that names the file to read.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace LvConverter.Tests
{
    public class ParagraphTests
    {
        private const string Text = "The quick brown fox jumps over the lazy dog\nSecond line here\n";

        /// <summary>
        /// The paragraph allows 20 characters per line and 4 lines. `datasource` selects a fixed
        /// file (0) or a when-printed value (1).
        /// </summary>
        private static string Paragraph(string file, int datasource = 0) => $@"
[Object]
x1=50
y1=50
x2=350
y2=150
[Paragraph]
object_name=P1
text_string={file}
x=50
y=50
datasource={datasource}
font_choice=0
font_height=50
xfactor=1
yfactor=1
DL_FontName=Arial
DL_font_ptsize=12
chars_per_line=20
max_lines=4
box_width=300
box_height=100
word_wrap=1
";

        /// <summary>
        /// Each run gets a fresh folder with `par.txt`, so relative names such as "par.txt" resolve
        /// there and "nofile.txt" does not.
        /// </summary>
        private static LabelRun Run(string file, int datasource = 0, bool highWysiwyg = true)
        {
            string folder = LabelRun.NewFolder();
            File.WriteAllText(Path.Combine(folder, "par.txt"), Text);
            return LabelRun.Convert(LabelRun.WindowsLabel + Paragraph(file, datasource),
                o => o.AdvancedOptions.ParaghraphHighWysiwyg = highWysiwyg, folder: folder);
        }

        /// <summary>
        /// Finds the `Name` element under `Variables` that holds the given text and returns its
        /// parent variable. `First` throws if no variable has that name.
        /// </summary>
        private static XElement Variable(LabelRun run, string name) =>
            run.Uld.Descendants("Variables").Descendants("Name").First(n => n.Value == name).Parent;

        [Fact]
        public void HighWysiwygKeepsTheLinesTheEngineBrokeTheFileInto()
        {
            // TrueType paragraph: its line spacing reads the text metric from the GDI stand-in.
            var run = Run("par.txt");

            var text = run.First("Text");
            Assert.Equal("true", text.Element("IsParagraph").Value);
            Assert.Equal("false", text.Element("IsWordWrap").Value);
            Assert.Equal("false", text.Element("IsFitToFrame").Value);
            Assert.Equal("4", text.Element("LineCount").Value);
            var variable = Variable(run, text.Descendants("VariableName").Single().Value);
            // Breaking at 20 characters gives "The quick brown fox" (19), "jumps over the lazy"
            // (19), "dog" and "Second line here". The verbatim string holds the literal four
            // characters `\r\n` as each separator.
            Assert.Equal(@"The quick brown fox\r\njumps over the lazy\r\ndog\r\nSecond line here", variable.Element("Value").Value);
            // 57 chars plus three separators counted as 4 each.
            Assert.Equal("69", variable.Element("Output").Element("MaxLength").Value);
            Assert.False(run.Has(MessageID.ObjectConvGeneralFailure));
            Assert.False(run.Has(MessageID.ParagraphOutputLengthDifferent));
        }

        [Fact]
        public void HighWysiwygWithAMissingFileKeepsReadingTheFile()
        {
            var run = Run("nofile.txt");

            Assert.True(run.Has(MessageID.DataSourceFileNotFound));
            var text = run.First("Text");
            // When the file is missing, the fixed lines cannot be built, so the text falls back to
            // word wrap and keeps the file name.
            Assert.Equal("true", text.Element("IsWordWrap").Value);
            var variable = Variable(run, text.Descendants("VariableName").Single().Value);
            Assert.EndsWith("nofile.txt", variable.Element("FileName").Value);
        }

        [Fact]
        public void WithoutHighWysiwygTheTextFitsTheFrameAndIsReadFromTheFile()
        {
            var run = Run("par.txt", highWysiwyg: false);

            var text = run.First("Text");
            Assert.Equal("true", text.Element("IsFitToFrame").Value);
            Assert.Equal("true", text.Element("IsWordWrap").Value);
            Assert.True(run.Has(MessageID.ParagraphFontSizeDifferent));
            Assert.True(run.Has(MessageID.ParagraphOutputLengthDifferent));
            var variable = Variable(run, text.Descendants("VariableName").Single().Value);
            Assert.EndsWith("par.txt", variable.Element("FileName").Value);
            // Not stretched: the larger of the measured text (57) and 21 x 5 slots.
            Assert.Equal("105", variable.Element("Output").Element("MaxLength").Value);
        }

        [Fact]
        public void AWhenPrintedParagraphReadsTheFileNamedByItsValue()
        {
            var run = Run("par.txt", datasource: 1);

            var text = run.First("Text");
            var formula = Variable(run, text.Descendants("VariableName").Single().Value);
            string expression = formula.Element("Expression").Value;
            Assert.StartsWith("FileToData(", expression);
            // The expression ends with a length argument of 10000, which differs from the
            // paragraph's own limits, hence the length warning.
            Assert.EndsWith(", 10000)", expression);
            Assert.True(run.Has(MessageID.ParagraphOutputLengthDifferent));
        }
    }
}
