/*
 * Checks the overall conversion of a label file: a simple shape, password protection, an
 * unsupported version, a file that is not a label, missing Windows printer reporting, and a custom
 * SQL prompt. Each test builds label text from LabelRun's base labels, converts it and checks
 * either the resulting document or the report's messages. When a conversion is refused, the tests
 * also check that no output file was written at UldPath.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace LvConverter.Tests
{
    public class ConverterTests
    {
        [Fact]
        public void ConvertsALabelFileIntoAUldDocument()
        {
            // A box from 50,50 to 150,100 with borders of thickness 2.
            var run = LabelRun.Convert(LabelRun.WindowsLabel + @"
[Object]
x1=50
y1=50
x2=150
y2=100
[Box]
x1=50
y1=50
x2=150
y2=100
vertical_thickness=2
horizontal_thickness=2
");
            Assert.True(run.Converted);
            var shape = run.First("Shape");
            // Coordinates are scaled by 25.4: the left edge of 50 becomes 1270, and the width of
            // 100 becomes 2540.
            Assert.Equal("1270", shape.Element("Location").Element("X").Value);
            Assert.Equal("2540", shape.Element("Size").Element("Width").Value);
            // A successful box produces exactly one message in the report, and that message is the
            // success message.
            Assert.Equal(MessageID.ObjectConvertedSuccess, run.Report.Messages.Single().ID);
        }

        /// <summary>
        /// Appending a second [Label] section sets a password on the base label.
        /// </summary>
        private const string ProtectedLabel = LabelRun.WindowsLabel + @"
[Label]
password=Secret
";

        [Fact]
        public void RefusesAProtectedLabelWithoutAMatchingPassword()
        {
            // Neither candidate matches: one differs only in letter case and the other is empty.
            // The comparison is therefore case-sensitive, and an empty candidate does not open the
            // label.
            var run = LabelRun.Convert(ProtectedLabel, passwords: new[] { "secret", "" });
            Assert.False(run.Converted);
            var message = run.Report.Messages.Single();
            Assert.Equal(MessageID.InvalidPassword, message.ID);
            Assert.Equal(MessageSeverity.FatalError, message.Severity);
            // A fatal refusal leaves no output document behind.
            Assert.False(File.Exists(run.UldPath));
        }

        [Fact]
        public void ConvertsAProtectedLabelWithItsPassword()
        {
            // The matching password is the second candidate, so the candidates are tried in turn
            // after a miss.
            var run = LabelRun.Convert(ProtectedLabel, passwords: new[] { "other", "Secret" });
            Assert.True(run.Converted);
            // The password that matched is carried into the document as its owner password.
            Assert.Equal("Secret", run.First("OwnerPassword").Value);
        }

        [Fact]
        public void RefusesALabelOfVersion6()
        {
            // Only the version line changes, and the report then holds just the version 6 message.
            var run = LabelRun.Convert(LabelRun.WindowsLabel.Replace("version=8.0", "version=6.2"));
            Assert.False(run.Converted);
            Assert.Equal(MessageID.FailedToLoadLv6File, run.Report.Messages.Single().ID);
            Assert.False(File.Exists(run.UldPath));
        }

        [Fact]
        public void RefusesAFileThatIsNoLabel()
        {
            // Empty content is not a label at all.
            var run = LabelRun.Convert("");
            Assert.False(run.Converted);
            var message = run.Report.Messages.Single();
            Assert.Equal(MessageID.GeneralFailure, message.ID);
            // The general failure message names the label file, label.lvt, and is read in the
            // invariant culture so the check does not depend on the machine's language.
            Assert.Contains("label.lvt", message.GetText(System.Globalization.CultureInfo.InvariantCulture));
            Assert.False(File.Exists(run.UldPath));
        }

        [Fact]
        public void ReportsAMissingWindowsPrinterOnlyWhenAsked()
        {
            // The printer name is changed to one the run does not know.
            string label = LabelRun.WindowsLabel.Replace("windows_printers=Test Printer", "windows_printers=Other");
            // With the option turned off, the missing printer is not reported.
            Assert.False(LabelRun.Convert(label, o => o.AdvancedOptions.ErrorOnMissingWindowsPrinter = false).Has(MessageID.WindowsPrinterIsMissing));
            var run = LabelRun.Convert(label);
            Assert.True(run.Converted);
            // By default the missing printer is reported, but the conversion still goes ahead.
            Assert.True(run.Has(MessageID.WindowsPrinterIsMissing));
        }

        /// <summary>
        /// A prompt in custom SQL becomes a form variable kept with the database's required
        /// variables.
        /// </summary>
        [Fact]
        public void KeepsThePromptOfCustomSqlAsARequiredVariable()
        {
            // The custom SQL ends in a prompt in braces with a quoted default, A1.
            var run = LabelRun.Convert(LabelRun.NativeLabel + @"
[Label]
ODBCstr=DSN=Shop
[Object]
x1=20
y1=20
x2=220
y2=70
[Text]
object_name=Name
datasource=7
font_choice=1
font_height=40
xfactor=1
yfactor=1
stDb.dbfname=Products
stDb.outfldname=Name
stDb.bCustSQL=1
stDb.CustSQLStr=SELECT Name FROM Products WHERE Code = {Code|""A1""}
");
            Assert.False(run.Has(MessageID.ObjectConvGeneralFailure));
            // The prompt is replaced in the query by the form variable built from the table name.
            Assert.Equal("SELECT Name FROM Products WHERE Code = APPLICATION.DOCUMENT.Products_Form", run.First("QueryString").Value);
            // The prompt's default A1 is kept as the value of the required database variable.
            Assert.Equal("A1", run.First("RequiredDataBaseVar").Descendants("Value").Single().Value);
        }
    }
}
