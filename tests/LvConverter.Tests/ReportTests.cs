/*
 * Tests the conversion report. Each object's messages are nested in one scope message that shows
 * its worst severity. `MessageOptions` remaps severities but leaves a fatal refusal fatal. The
 * report saves as XML, HTML or text depending on the file extension.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace LvConverter.Tests
{
    /// <summary>The conversion report: scopes, severities remapped by MessageOptions, saved files.</summary>
    public class ReportTests
    {
        /// <summary>A native-printer label with a box inside the label and one left of it.</summary>
        private const string TwoBoxes = LabelRun.NativeLabel + @"
[Object]
x1=50
y1=50
x2=100
y2=100
[Box]
x1=50
y1=50
x2=100
y2=100
[Object]
x1=-10
y1=50
x2=100
y2=100
[Box]
x1=-10
y1=50
x2=100
y2=100
";

        [Fact]
        public void ReportsEachObjectInItsScopeAtItsWorstSeverity()
        {
            var run = LabelRun.Convert(TwoBoxes);
            var messages = run.Report.Messages;
            // The printer-settings message comes first, then one scope per box. The box with a
            // warning gets `ObjectConvertedWarning`.
            Assert.Equal(new[] { MessageID.NativePrnSettingsNotConverted, MessageID.ObjectConvertedSuccess, MessageID.ObjectConvertedWarning },
                messages.Select(m => m.ID).ToArray());
            Assert.Equal("Box2", messages[2].Parameters.Single());
            Assert.Empty(messages[1].Messages);
            Assert.Equal(MessageID.ObjectOutOfLabelBorder, messages[2].Messages.Single().ID);
        }

        [Fact]
        public void RemapsSeveritiesByMessageOptionsButNeverAFatalError()
        {
            var run = LabelRun.Convert(TwoBoxes, o =>
            {
                o.MessageOptions.Severities[MessageID.ObjectOutOfLabelBorder] = MessageSeverity.Error;
                o.MessageOptions.Severities[MessageID.NativePrnSettingsNotConverted] = MessageSeverity.None;
            });
            // Silencing the printer message removes it entirely. Raising the border message to
            // error turns its scope into `ObjectConvertedError`.
            Assert.Equal(new[] { MessageID.ObjectConvertedSuccess, MessageID.ObjectConvertedError }, run.Report.Messages.Select(m => m.ID).ToArray());
            Assert.Equal(MessageSeverity.Error, run.Report.Messages[1].Messages.Single().Severity);

            // The wrong password is refused even with its message set to None, and that refusal is
            // still reported as fatal.
            var refused = LabelRun.Convert(LabelRun.WindowsLabel + "[Label]\npassword=pw\n",
                o => o.MessageOptions.Severities[MessageID.InvalidPassword] = MessageSeverity.None);
            Assert.False(refused.Converted);
            Assert.Equal(MessageSeverity.FatalError, refused.Report.Messages.Single().Severity);
        }

        [Fact]
        public void SavesTheReportAsXmlHtmlAndText()
        {
            var run = LabelRun.Convert(TwoBoxes);
            string folder = LabelRun.NewFolder();
            string Save(string name)
            {
                string path = Path.Combine(folder, name);
                ConversionReport.SaveReportToFile(path, CultureInfo.InvariantCulture, run.Report.WriteMessagesToXml);
                return path;
            }
            // The same invariant culture is used to save the report, so the saved text matches
            // this string.
            string text = new ConversionMessage { ID = MessageID.ObjectOutOfLabelBorder }.GetText(CultureInfo.InvariantCulture);

            var xml = XDocument.Load(Save("report.xml"));
            // Saving XML also writes the stylesheet `files/LvConvReport.xslt` beside the report.
            Assert.True(File.Exists(Path.Combine(folder, "files", "LvConvReport.xslt")));
            var scope = xml.Root.Element("body").Elements("message").Last();
            Assert.Equal("ObjectConvertedWarning", (string)scope.Attribute("id"));
            Assert.Equal(text, scope.Element("message").Element("text").Value);

            Assert.Contains("<b>Warning</b>: " + text, File.ReadAllText(Save("report.html")));
            Assert.Contains("Warning: " + text, File.ReadAllText(Save("report.txt")));
            // An unknown extension such as `.pdf` throws `InvalidOperationException` instead of
            // picking a format.
            Assert.Throws<InvalidOperationException>(() => Save("report.pdf"));
        }
    }
}
