/*
 * Builds native labels with text objects of each data source kind and checks the variables,
 * formulas and database queries they become. Text writes a text object section, and Query reads
 * the first database's query string. Several tests first write support files into a fresh folder
 * from LabelRun.NewFolder, such as serial, shift, data dictionary and dBASE files, and pass that
 * folder to Convert so the converter can find them. The ODBC test points the process-wide ODBCINI
 * variable at its own file and restores it afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;
using static LvConverter.Tests.LabelRun;

namespace LvConverter.Tests
{
    /// <summary>Data sources of label objects turned into document variables.</summary>
    public class DataSourceTests
    {
        /// <summary>A native-printer label (device font, so no TrueType font step), without objects.</summary>
        internal const string NativeLabel = LabelRun.NativeLabel + "software_incrementing=1\n";

        /// <summary>A text object of the given name and data source, followed by its extra fields.</summary>
        internal static string Text(string name, int datasource, params string[] fields)
        {
            // Every text object has the same frame and font settings, so only the data source and
            // the extra fields decide each case.
            return $@"
[Object]
x1=100
y1=100
x2=200
y2=150
[Text]
object_name={name}
datasource={datasource}
font_choice=0
font_height=50
xfactor=1
yfactor=1
ttfWidthPercent=100
timeClockCycle=1
" + string.Join("\n", fields) + "\n";
        }

        /// <summary>
        /// This helper assumes the document holds at least one Database element.
        /// </summary>
        private static string Query(LabelRun run) => Value(run.First("Database"), "QueryString");

        [Fact]
        public void EachDataSourceKindBecomesItsVariable()
        {
            string folder = LabelRun.NewFolder();
            // The serial file SRL names holds 1234, which becomes the value of SRL_Free.
            File.WriteAllText(Path.Combine(folder, "serial.srl"), "1234");
            // strlen=4 sets the shift code width, which shows up as "0000" in the ShiftCode
            // formula. The item times are joined with a bar.
            File.WriteAllText(Path.Combine(folder, "shifts.sft"), "[params]\nstrlen=4\n[items]\nA=6:00-14:00-EARLY\nB=14:00-22:00-LATE\n");
            // date_fmt=1 picks the second format, DD.MM.YY, which comes out as dd.mm.yy.
            // dateORtime_offset_unit_type=1 picks the entry at index 1 of date_offsets.
            var run = LabelRun.Convert(NativeLabel + "date_formats=MM/DD/YYYY,DD.MM.YY,Custom\ndate_offsets=0,1,2,3\n" +
                Text("FIX", 0, "text_string=Hello") +
                Text("WP", 1, "text_string=5", "prompt=Qty?", "max_strlen=10") +
                Text("LNK", 2, "text_string=FIX+\"-\"+WP") +
                Text("DATE", 4, "date_fmt=1", "date_offset=2", "dateORtime_offset_unit_type=1") +
                Text("SRL", 6, "serial_name=serial") +
                Text("SHIFT", 11, "serial_name=shifts"), folder: folder);

            Assert.True(run.Converted);
            // Fixed text becomes a variable named after the object with the _Free suffix.
            Assert.Equal("Hello", Value(run.Named("Import", "FIX_Free"), "Value"));
            // The prompt Qty? is turned into the variable name Qty_, with the question mark
            // changed to an underscore.
            Assert.Equal("Qty?", run.Named("Import", "Qty_").Element("Input").Element("Prompt").Value);
            // The link's object names are replaced by their variable names, and + becomes &.
            Assert.Equal("FIX_Free & \"-\" & Qty_", run.Formula("LNK_Formula"));
            var date = run.Uld.Descendants("Date").Single();
            // The offset of 2 in the chosen unit comes out as 14, seven times the given value.
            Assert.Equal(new[] { "DATE_DateStamp", "dd.mm.yy", "14" }, new[] { Value(date, "Name"), Value(date, "Format"), Value(date, "OffsetValue") });
            Assert.Equal("1234", Value(run.Named("Import", "SRL_Free"), "Value"));
            Assert.Equal("Trim(ShiftCode(\"6:00-14:00-EARLY|14:00-22:00-LATE\", \"0000\"))", run.Formula("SHIFT_Formula"));
        }

        [Fact]
        public void DateOffsetNamingALaterObjectTakesItsVariable()
        {
            // The date offset names NDAYS, which appears later in the file, so its variable has to
            // be found anyway.
            var run = LabelRun.Convert(NativeLabel + "date_formats=MM/DD/YYYY,DD.MM.YY,Custom\n" +
                Text("EXPIRY", 4, "date_fmt=1", "date_offset=NDAYS") +
                Text("NDAYS", 1, "prompt=N days"));

            Assert.False(run.Has(MessageID.DateOffsetConvGeneralFailure));
            // The prompt N days becomes N_days, with the space changed to an underscore.
            Assert.Equal("N_days", Value(run.Uld.Descendants("Date").Single(), "OffsetVariableName"));
        }

        [Fact]
        public void HexadecimalCounterKeepsTheIncrementInItsDigits()
        {
            // increment_method=2 goes into the label settings just before the [PclCfg] section.
            var run = LabelRun.Convert(NativeLabel.Replace("printerName=Zebra ZT410\n[PclCfg]", "printerName=Zebra ZT410\nincrement_method=2\n[PclCfg]") +
                Text("HEX", 0, "text_string=00FF", "increment=16"));

            var counter = run.Named("Import", "HEX_Free").Element("CounterSettings");
            Assert.Equal("16", Value(counter, "Base"));
            // The increment of 16 is kept as the hexadecimal digits 10, matching the counter's
            // base of 16.
            Assert.Equal("10", Value(counter, "Increment"));
        }

        [Fact]
        public void OdbcTableNamedWithADotInADatabaseFolderHasNoSchema()
        {
            string folder = LabelRun.NewFolder();
            string ini = Path.Combine(folder, "odbc.ini");
            File.WriteAllText(ini, "[Orders]\nDriver=Text\nDBQ=/data/orders\n");
            // ODBCINI is process-wide, so the old value is saved here and put back in the finally
            // block, keeping other tests unaffected.
            string saved = Environment.GetEnvironmentVariable("ODBCINI");
            Environment.SetEnvironmentVariable("ODBCINI", ini);
            try
            {
                var run = LabelRun.Convert(NativeLabel.Replace("printerName=Zebra ZT410\n[PclCfg]", "printerName=Zebra ZT410\nODBCstr=DSN=Orders\n[PclCfg]") +
                    "db_field_lengths=Orders.csv.NAME=12,Items.csv.QTY=5\n" +
                    Text("ODBC", 7, "stDb.dbfname=Orders.csv", "stDb.outfldname=NAME") +
                    // A field of another table of the same connection brings its table into FROM.
                    Text("ODBC2", 7, "stDb.dbfname=Items.csv", "stDb.outfldname=QTY"), folder: folder);

                // Each field is written as table and column in brackets. Both tables appear in
                // FROM, and no schema is put before the dotted table names.
                Assert.Equal("SELECT [Orders.csv].[NAME],[Items.csv].[QTY] FROM [Items.csv],[Orders.csv]", Query(run));
            }
            finally
            {
                Environment.SetEnvironmentVariable("ODBCINI", saved);
            }
        }

        [Fact]
        public void DataDictionaryGivesTheLengthOfItsOwnField()
        {
            string folder = LabelRun.NewFolder();
            // Lines of the form FIELD,length, : a longer field sharing the name comes first.
            File.WriteAllText(Path.Combine(folder, "names.dd"), "NAMELONG,40,\nNAME,12,\n");
            // With DDField=NAME, the length has to come from the exact entry NAME and not from
            // NAMELONG, which comes first in the file and also starts with NAME.
            var run = LabelRun.Convert(NativeLabel + Text("DD", 1, "prompt=Name?", "UseDD=1", "DDFile=names.dd", "DDField=NAME"), folder: folder);

            Assert.Equal("12", run.Named("Import", "Name_").Element("Output").Element("MaxLength").Value);
        }

        [Fact]
        public void LinkedKeyFieldJoinsTheSelectOfAnExistingQuery()
        {
            string folder = LabelRun.NewFolder();
            // This writes a small dBASE file so that table parts exists in the label's folder.
            File.WriteAllBytes(Path.Combine(folder, "parts.dbf"), new byte[] { 3, 126, 1, 1, 0x0d, 0x1a });
            // The key's object comes last in the file, so it is converted first for its link.
            var run = LabelRun.Convert(NativeLabel +
                Text("A", 3, "stDb.dbfname=parts", "stDb.outfldname=A") +
                Text("B", 3, "text_string=KEY", "stDb.dbfname=parts", "stDb.outfldname=B", "stDb.keyfldname=K", "stDb.keydata=1") +
                Text("KEY", 1, "prompt=Part?"), folder: folder);

            // The key field K comes first in the SELECT, and the query is sorted by it in
            // ascending order.
            Assert.Equal("SELECT [parts].[K],[parts].[A],[parts].[B] FROM [parts] ORDER BY [parts].[K] ASC", Query(run));
            // The key's search field uses Part_, the variable made from the KEY object's prompt.
            Assert.Equal("Part_", run.Uld.Descendants("SearchField").Single().Element("VariableName").Value);
        }

        [Fact]
        public void ShortCleanDbfNameIsNotRenamed()
        {
            string folder = LabelRun.NewFolder();
            File.WriteAllBytes(Path.Combine(folder, "parts.dbf"), new byte[] { 3, 126, 1, 1, 0x0d, 0x1a });
            // A different table of that name is already in the data folder.
            Directory.CreateDirectory(Path.Combine(folder, "out"));
            File.WriteAllBytes(Path.Combine(folder, "out", "parts.dbf"), new byte[] { 3, 0x1a });
            var run = LabelRun.Convert(NativeLabel + Text("A", 3, "stDb.dbfname=parts", "stDb.outfldname=A"), folder: folder);

            // The same-named table in out does not trigger a rename message for the short name
            // parts.
            Assert.False(run.Has(MessageID.DbfFileWillBeRenamed));
            Assert.Equal("SELECT [parts].[A] FROM [parts]", Query(run));
        }

        [Fact]
        public void FiscalDateOffsetUnitComesFromTheOffsetTable()
        {
            // The second offset unit of the list is months.
            var run = LabelRun.Convert(NativeLabel + "fiscal_start_date=2026.04.01\ndate_formats=MM/DD/YYYY,FiscalWeek(),Custom\ndate_offsets=0,2\n" +
                Text("FISC", 4, "date_fmt=1", "date_offset=3", "dateORtime_offset_unit_type=1"));

            // The label's fiscal start setting becomes the FiscalStartDate variable, with its
            // value unchanged.
            Assert.Equal("2026.04.01", Value(run.Named("Import", "FiscalStartDate"), "Value"));
            // The offset 3 is passed to BestBefore negated, in the unit m, and the result is
            // wrapped in FiscalWeek.
            Assert.Equal("FiscalWeek(BestBefore(FiscalStartDate, \"yyyy.mm.dd\", -(3), \"m\", 0, \"yyyy.mm.dd\"))", run.Formula("FISC_Formula"));
        }
    }
}
