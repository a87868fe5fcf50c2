/*
 * Tests the `Page` and `General` sections made from a native label's `[Label]` record. They cover
 * size, margins, a 3 x 2 sheet layout, orientation, stock background, sensor support type and
 * passwords, plus the refusal of a print-only password.
 */
using Xunit;

namespace LvConverter.Tests
{
    /// <summary>The page, the general settings and the passwords of a label.</summary>
    public class PageTests
    {
        /// <summary>
        /// Returns the text of a child of the first `Page` element. It throws if that child is
        /// missing.
        /// </summary>
        private static string Page(LabelRun run, string name) => run.First("Page").Element(name).Value;

        [Fact]
        public void ConvertsThePageAndTheGeneralSettings()
        {
            // The supplied password "owner" matches the label's owner password, which lets the
            // protected label open.
            var run = LabelRun.Convert(LabelRun.NativeLabel + @"
[Label]
description=Shelf label
width_ti=2000
height_ti=1000
left_margin=50
label_offset=100
formats_across=3
formats_down=2
horizontal_seperation=50
vertical_gap=100
view_orientation=1
label_stock_name=Stock 1
label_stock_mfg=Avery
password=owner
print_password=print
sensor_type=1
[Engine]
sensor_types=No support,With gap
", passwords: new[] { "owner" });
            Assert.True(run.Converted);
            // `width_ti=2000` gives 5080, a factor of 2.54. Margins and gaps use 25.4 per unit:
            // `left_margin=50` gives 1270 and `label_offset=100` gives 2540.
            Assert.Equal("5080", Page(run, "LabelWidth"));
            Assert.Equal("2540", Page(run, "LabelHeight"));
            Assert.Equal("1270", Page(run, "PageLeftMargin"));
            Assert.Equal("2540", Page(run, "PageTopMargin"));
            // 2 margins + 3 labels + 2 gaps, and 2 labels + 1 gap.
            Assert.Equal((2 * 1270 + 3 * 5080 + 2 * 1270).ToString(), Page(run, "PageWidth"));
            Assert.Equal((2 * 2540 + 2540).ToString(), Page(run, "PageHeight"));
            Assert.Equal("Landscape", Page(run, "PageOrientation"));
            Assert.Equal("Stock 1.emf", Page(run, "Background"));
            // `sensor_type=1` picks the second entry, "With gap", of the engine's `sensor_types`
            // list.
            Assert.Equal("lppxLabelGap", Page(run, "SupportType"));
            Assert.Equal("true", Page(run, "AutoSize"));
            var general = run.First("General");
            Assert.Equal("Shelf label", general.Element("Description").Value);
            Assert.Equal("900", general.Element("PrintRotation").Value);
            Assert.Equal("owner", general.Element("OwnerPassword").Value);
            Assert.Equal("print", general.Element("PrintPassword").Value);
        }

        [Fact]
        public void DropsAPrintPasswordWithoutAnOwnerPassword()
        {
            // The label has a print password but no owner password.
            var run = LabelRun.Convert(LabelRun.WindowsLabel + "[Label]\nprint_password=print\n");
            Assert.True(run.Has(MessageID.PrintOnlyPasswordConvFailure));
            Assert.Null(run.First("General").Element("PrintPassword"));
        }
    }
}
