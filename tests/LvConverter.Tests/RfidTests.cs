/*
 * Converts small label sources ending in RF tag sections and checks the tag XML that results. Each
 * test appends sections to LabelRun.WindowsLabel, runs LabelRun.Convert, and reads the result
 * through run.Uld, run.First and run.Has. The Property helper finds a tag property by its name.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace LvConverter.Tests
{
    public class RfidTests
    {
        /// <summary>
        /// Searches the whole converted document, so Single throws when the name is absent or
        /// occurs twice.
        /// </summary>
        private static string Property(LabelRun run, string name) =>
            run.Uld.Descendants("TagProperty").Single(p => p.Element("Name").Value == name).Element("Value").Value;

        [Fact]
        public void ConvertsTheRfidTagWithItsPropertiesBlocksAndFields()
        {
            // The second block has no Size or Retries. The first has an empty LinkedObjectName, so
            // only the second counts as linked.
            var run = LabelRun.Convert(LabelRun.WindowsLabel + @"
[RfTag]
Name=Gen2
ID=2
MeasureSystem=enumInches
[RfTagProperty]
Name=Power
Value=12
[RfTagProperty]
Name=Log file
Value=/var/spool/rfid.log
[RfTagBlock]
Name=EPC
Size=12
DataType=enumBlkDataHexNumber
Retries=3
LinkedObjectName=
Value=""0A0B""
[BlockField]
Name=F1
Size=4
Value=AB
[RfTagBlock]
Name=User
DataType=enumBlkDataText
LinkedObjectName=Title
Value=xyz
");
            var tag = run.First("RFTag");
            Assert.Equal("Gen2", tag.Element("Name").Value);
            Assert.Equal("2", tag.Element("ID").Value);
            Assert.Equal("enumInches", tag.Element("MeasureSystem").Value);
            Assert.Equal("12", Property(run, "Power"));
            // Only the image property is redirected to the image folder.
            Assert.Equal("/var/spool/rfid.log", Property(run, "Log file"));
            // Blocks come out in source order, so EPC is first.
            var blocks = tag.Descendants("Block").ToList();
            // The enumBlkData prefix is gone from the data format, and the quotes around 0A0B are
            // gone from Data.
            Assert.Equal("HexNumber", blocks[0].Element("DataFormat").Value);
            Assert.Equal("3", blocks[0].Element("Retries").Value);
            Assert.Equal("0A0B", blocks[0].Element("Data").Value);
            var field = blocks[0].Descendants("TagBlockField").Single();
            Assert.Equal("F1", field.Element("Name").Value);
            Assert.Equal("AB", field.Element("Value").Value);
            // A linked block drops its stored data.
            Assert.Equal("Title", blocks[1].Element("LinkedObjectName").Value);
            Assert.Equal("", blocks[1].Element("Data").Value);
        }

        [Fact]
        public void AnInchMarkedPropertyLastTurnsMillimetreValuesIntoInches()
        {
            // Worked numbers: the tag is in millimetres but its last property is marked inch, so
            // 25.4 mm becomes 1 while the inch value 2 stays.
            var run = LabelRun.Convert(LabelRun.WindowsLabel + @"
[RfTag]
Name=T
MeasureSystem=enumMilliMeters
[RfTagProperty]
Name=Offset (millimeter)
Value=25.4
[RfTagProperty]
Name=Position (inch)
Value=2
");
            Assert.Equal("enumInches", run.First("RFTag").Element("MeasureSystem").Value);
            Assert.Equal("1", Property(run, "Offset (millimeter)"));
            Assert.Equal("2", Property(run, "Position (inch)"));
        }

        [Fact]
        public void AMillimetreMarkedPropertyLastTurnsInchValuesIntoMillimetres()
        {
            // Mirror case: 2 inches times 25.4 gives 50.8, and the millimetre value 3 stays as
            // written.
            var run = LabelRun.Convert(LabelRun.WindowsLabel + @"
[RfTag]
Name=T
MeasureSystem=enumInches
[RfTagProperty]
Name=Position (inch)
Value=2
[RfTagProperty]
Name=Offset (millimeter)
Value=3
");
            Assert.Equal("enumMilliMeters", run.First("RFTag").Element("MeasureSystem").Value);
            Assert.Equal("50.8", Property(run, "Position (inch)"));
            Assert.Equal("3", Property(run, "Offset (millimeter)"));
        }

        [Fact]
        public void ARootedTagImageIsTakenFromTheImageFolder()
        {
            var run = LabelRun.Convert(LabelRun.WindowsLabel + @"
[RfTag]
Name=T
[RfTagProperty]
Name=Image
ID=enumTagImage
Value=/elsewhere/tag.bmp
");
            // Only the file name of the rooted path is kept, joined under run.Folder and out. The
            // run also reports RfTagLinkedImageMissing.
            Assert.Equal(Path.Combine(run.Folder, "out", "tag.bmp"), Property(run, "Image"));
            Assert.True(run.Has(MessageID.RfTagLinkedImageMissing));
        }
    }
}
