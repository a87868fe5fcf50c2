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
            Assert.Equal("1270", shape.Element("Location").Element("X").Value);
            Assert.Equal("2540", shape.Element("Size").Element("Width").Value);
            Assert.Equal(MessageID.ObjectConvertedSuccess, run.Report.Messages.Single().ID);
        }
    }
}
