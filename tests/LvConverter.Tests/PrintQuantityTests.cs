/*
 * Tests how the print quantity becomes the `@SERIALQTY` formula for each quantity source: a fixed
 * value (0), a link to another object (2), or a database field (3). `Label` splices the quantity
 * fields into the native label used by `DataSourceTests`.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace LvConverter.Tests
{
    /// <summary>The print quantity as the @SERIALQTY formula.</summary>
    public class PrintQuantityTests
    {
        private static string Quantity(LabelRun run) =>
            run.Uld.Descendants("Formula").Single(f => f.Element("Name").Value == "@SERIALQTY").Element("Expression").Value;

        /// <summary>
        /// The insertion depends on this exact printer line followed by `[PclCfg]`. If the text is
        /// not found, `Replace` returns the label unchanged and no quantity fields are added.
        /// </summary>
        private static string Label(string quantity) =>
            DataSourceTests.NativeLabel.Replace("printerName=Zebra ZT410\n[PclCfg]", "printerName=Zebra ZT410\n" + quantity + "\n[PclCfg]");

        [Fact]
        public void FixedQuantityIsTheValue()
        {
            var run = LabelRun.Convert(Label("qty_datasource=0\nqty_text_string=3"));

            Assert.Equal("3", Quantity(run));
        }

        [Fact]
        public void LinkedQuantityReadsTheObjectsVariable()
        {
            // A fixed text gets its variable only because the quantity links to it.
            var run = LabelRun.Convert(Label("qty_datasource=2\nqty_text_string=COPIES") +
                DataSourceTests.Text("COPIES", 0, "text_string=2"));

            string linked = Quantity(run);
            // The quantity formula holds the name of another formula, whose expression refers to
            // the linked text's `COPIES_Free` variable.
            Assert.Equal("COPIES_Free", run.Uld.Descendants("Formula").Single(f => f.Element("Name").Value == linked).Element("Expression").Value);
        }

        [Fact]
        public void DatabaseQuantityIsTheFieldOfTheFirstTable()
        {
            string folder = LabelRun.NewFolder();
            // A small `parts.dbf` lets the `parts` table named by the text object be found in the
            // folder.
            File.WriteAllBytes(Path.Combine(folder, "parts.dbf"), new byte[] { 3, 126, 1, 1, 0x0d, 0x1a });
            var run = LabelRun.Convert(Label("qty_datasource=3\nqty_outfldname=QTY") +
                DataSourceTests.Text("NAME", 3, "stDb.dbfname=parts", "stDb.outfldname=NAME"), folder: folder);

            Assert.Equal("QTY", Quantity(run));
            // The quantity field is added to the first table's query after the text's own field.
            Assert.Equal("SELECT [parts].[NAME],[parts].[QTY] FROM [parts]", run.First("Database").Element("QueryString").Value);
        }
    }
}
