/*
 * Tests the conversion of OLE records, both embedded (`typeObject=2`) and linked (`typeObject=1`),
 * into `OLEObject` elements of the `.uld`. They cover position, size, rotation and printability,
 * the order index band, and the messages for a missing link, missing embedded data and an unknown
 * type.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace LvConverter.Tests
{
    public class OleTests
    {
        [Fact]
        public void ConvertsEmbeddedAndLinkedOleObjectsInTheirOwnOrderBand()
        {
            string folder = LabelRun.NewFolder();
            string linked = Path.Combine(folder, "linked.doc");
            File.WriteAllText(linked, "doc");
            // A box comes first, so the OLE indexes show the OLE band being counted on its own.
            // The embedded object spans (100,100)-(300,200): 100 units becomes X 2540 and the
            // 200-unit width becomes 5080, at 25.4 per unit.
            var run = LabelRun.Convert(LabelRun.WindowsLabel + $@"
[Object]
x1=0
y1=0
x2=100
y2=50
[Box]
x1=0
y1=0
x2=100
y2=50
vertical_thickness=2
horizontal_thickness=2
[OLE]
x1=100
y1=100
x2=300
y2=200
typeObject=2
isPrintable=1
nativeObject=AQID
[OLE]
x1=50
y1=50
x2=150
y2=100
typeObject=1
orientation=2
linkedFileName={linked}
", folder: folder);

            var ole = run.Uld.Descendants("OLEObject").ToList();
            Assert.Equal(2, ole.Count);
            Assert.Equal("OLEObject_1", ole[0].Element("Name").Value);
            Assert.Equal("AQID", ole[0].Element("NativeObject").Value);
            Assert.Equal("2540", ole[0].Element("Location").Element("X").Value);
            Assert.Equal("5080", ole[0].Element("Size").Element("Width").Value);
            Assert.Equal("true", ole[0].Element("ShapeSettings").Element("IsPrintable").Value);
            // The linked object keeps the full path of the file it names.
            Assert.Equal(linked, ole[1].Element("LinkedFileName").Value);
            // `orientation=2` gives a rotation of 900. With no `isPrintable` field, IsPrintable
            // comes out false.
            Assert.Equal("900", ole[1].Element("ShapeSettings").Element("Rotation").Value);
            Assert.Equal("false", ole[1].Element("ShapeSettings").Element("IsPrintable").Value);
            // Each OLE object takes its own index in the OLE band, not the previous object's.
            Assert.Equal("10000", ole[0].Element("OrderIndex").Value);
            Assert.Equal("10001", ole[1].Element("OrderIndex").Value);
        }

        [Fact]
        public void ReportsAMissingLinkAMissingEmbeddingAndAnUnsupportedType()
        {
            var run = LabelRun.Convert(LabelRun.WindowsLabel + @"
[OLE]
x1=50
y1=50
x2=150
y2=100
typeObject=1
linkedFileName=/nowhere/missing.doc
[OLE]
x1=50
y1=50
x2=150
y2=100
typeObject=2
[OLE]
x1=50
y1=50
x2=150
y2=100
typeObject=3
");
            Assert.True(run.Has(MessageID.OLELinkedFileNotFound));
            Assert.True(run.Has(MessageID.ObjectTypeNotSupported));
            Assert.True(run.Has(MessageID.ObjectConvGeneralFailure));
            // The embedded object without data is dropped; the other two are kept without content.
            var names = run.Uld.Descendants("OLEObject").Select(o => o.Element("Name").Value);
            // The names skip `OLEObject_2`, so the dropped second record still takes a number in
            // the naming sequence.
            Assert.Equal(new[] { "OLEObject_1", "OLEObject_3" }, names);
        }
    }
}
