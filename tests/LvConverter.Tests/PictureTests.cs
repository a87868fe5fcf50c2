/*
 * Tests the conversion of `[Picture]` records into `Image` elements. Helpers build a picture
 * record with extra fields, a source folder holding a small file under the picture's name, and a
 * lookup by image name. The cases follow where the file is found or copied (picture folder, shape
 * subfolder, new-name copy into a relative folder, database default). They also check how
 * rotation, mirror, brightness, contrast, resizing and colour reduction carry over, and which
 * messages are raised.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace LvConverter.Tests
{
    /// <summary>Pictures from the image and shape folders, copied to the destination.</summary>
    public class PictureTests
    {
        /// <summary>A picture at (50,50)-(250,150), i.e. 5080 x 2540 in the .uld.</summary>
        private static string Picture(string name, string fields)
        {
            // Extra fields follow the default `text_string=logo.bmp`. The tests that pass their
            // own `text_string` expect that later value to be the one used.
            return @"
[Object]
x1=50
y1=50
x2=250
y2=150
[Picture]
object_name=" + name + @"
text_string=logo.bmp
convert1bit=Bayer
" + fields + "\n";
        }

        /// <summary>A new source folder holding the sample's picture as logo.bmp (or under another name).</summary>
        private static string FolderWithPicture(string name = "logo.bmp")
        {
            // The bytes only have to exist under the given name. The tests check paths and
            // settings, not image content.
            string folder = LabelRun.NewFolder();
            string path = Path.Combine(folder, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, new byte[] { 0x42, 0x4D, 1, 2, 3 });
            return folder;
        }

        private static XElement Image(LabelRun run, string name = "P1")
        {
            // `Single` throws if no image, or more than one, has the name.
            return run.Uld.Descendants("Image").Single(i => i.Element("Name").Value == name);
        }

        [Fact]
        public void ConvertsAPictureFromThePictureFolder()
        {
            string folder = FolderWithPicture();
            var run = LabelRun.Convert(LabelRun.WindowsLabel + Picture("P1", "proportion_type=FixedRatio"), folder: folder);

            Assert.True(run.Converted);
            var image = Image(run);
            Assert.Equal(Path.Combine(folder, "logo.bmp"), image.Element("FileName").Value);
            Assert.Equal("", image.Element("ImageFolderName").Value);
            // With no Brightness field the image gets 19. `convert1bit=Bayer` gives reduction
            // method 1.
            Assert.Equal("19", image.Element("Brigthness").Value);
            Assert.Equal("KeepAspectRatio", image.Element("ResizingMode").Value);
            Assert.Equal("1", image.Element("ReductionMethod").Value);
            // Images start their order band at 20000, where OLE objects start at 10000.
            Assert.Equal("20000", image.Element("OrderIndex").Value);
            Assert.Equal(MessageID.ObjectConvertedSuccess, run.Report.Messages.Single().ID);
        }

        [Fact]
        public void MissingPictureIsReportedAndStillAdded()
        {
            var run = LabelRun.Convert(LabelRun.WindowsLabel + Picture("P1", ""));

            Assert.True(run.Has(MessageID.PictureFileNotFound));
            // Even when missing, the file name is built from the run's folder and the image is
            // kept.
            Assert.Equal(Path.Combine(run.Folder, "logo.bmp"), Image(run).Element("FileName").Value);
        }

        [Fact]
        public void CopyingExternalFilesPutsThePictureInTheImageFolder()
        {
            string folder = FolderWithPicture();
            var run = LabelRun.Convert(LabelRun.WindowsLabel + Picture("P1", ""),
                options => options.SourceDirectories.CopyExternalFiles = true, folder: folder);

            // With copying on and no destination set, the picture lands in `out` under the source
            // folder, and the image points at that copy.
            string copy = Path.Combine(folder, "out", "logo.bmp");
            Assert.True(File.Exists(copy));
            Assert.Equal(copy, Image(run).Element("FileName").Value);
        }

        [Fact]
        public void CopyingWithANewNameIntoARelativeFolderKeepsTheFileAlreadyThere()
        {
            // A name of its own: copied names are remembered across conversions (DependentFileCopy).
            string name = "p" + System.Guid.NewGuid().ToString("N");
            string folder = FolderWithPicture(name + ".bmp");
            string output = Path.Combine(folder, "out");
            Directory.CreateDirectory(output);
            File.WriteAllBytes(Path.Combine(output, name + ".bmp"), new byte[] { 9 });
            // Builds a path to `out` relative to the current directory. Unescaping undoes the
            // percent-encoding `Uri` applies to characters such as spaces.
            string relative = System.Uri.UnescapeDataString(new System.Uri(System.Environment.CurrentDirectory + "/")
                .MakeRelativeUri(new System.Uri(output)).ToString());

            var run = LabelRun.Convert(LabelRun.WindowsLabel + Picture("P1", "text_string=" + name + ".bmp"), options =>
            {
                options.SourceDirectories.CopyExternalFiles = true;
                options.AdvancedOptions.CreationModeForExternalFiles = ExternalFilesCreationMode.CopyWithNewName;
                options.DestinationDirectories.ImagePath = relative;
            }, folder: folder);

            // The image refers to the renamed copy through the same relative folder.
            Assert.Equal(Path.Combine(relative, name + "(0).bmp"), Image(run).Element("FileName").Value);
            Assert.True(File.Exists(Path.Combine(output, name + "(0).bmp")));
            // The file that was already in `out` still holds its single byte 9, so it was not
            // overwritten.
            Assert.Equal(new byte[] { 9 }, File.ReadAllBytes(Path.Combine(output, name + ".bmp")));
        }

        [Fact]
        public void ShapePictureInASubfolderUsesItsCopyInTheShapeFolder()
        {
            // A copy made by an earlier conversion lies in out/sub, where copying puts it.
            string folder = FolderWithPicture(Path.Combine("sub", "a.bmp"));
            string copy = Path.Combine(folder, "out", "sub", "a.bmp");
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(Path.Combine(folder, "sub", "a.bmp"), copy);

            // `PicType=1` makes the picture a shape, and its subfolder path resolves to the
            // existing copy under `out/sub`.
            var run = LabelRun.Convert(LabelRun.WindowsLabel + Picture("P1", "text_string=sub/a.bmp\nPicType=1"), folder: folder);

            Assert.Equal(copy, Image(run).Element("FileName").Value);
        }

        [Fact]
        public void DatabasePictureTakesThePictureFileAsDefaultValue()
        {
            string folder = FolderWithPicture();
            // An empty `items.dbf` is enough for the `items` table named by `stDb.dbfname` to be
            // found.
            File.WriteAllBytes(Path.Combine(folder, "items.dbf"), new byte[0]);
            var run = LabelRun.Convert(LabelRun.WindowsLabel + Picture("P1", "datasource=3\nstDb.dbfname=items\nstDb.outfldname=PIC"), folder: folder);

            var image = Image(run);
            Assert.Equal("PIC", image.Element("VariableName").Value);
            // A database picture gets the field as its variable and the source folder as its image
            // folder. The picture file becomes the import's default value.
            Assert.Equal(folder, image.Element("ImageFolderName").Value);
            var import = run.Uld.Descendants("Import").Single(i => i.Element("Name").Value == "PIC");
            Assert.Equal(Path.Combine(folder, "logo.bmp"), import.Element("Value").Value);
        }

        [Fact]
        public void RotatedPictureSwapsItsSizeAndMirrorAndConvertsBrightnessAndContrast()
        {
            var run = LabelRun.Convert(LabelRun.WindowsLabel + Picture("P1", "orientation=1\nMirror=1\nBrightness=60\nContrast=-5"));

            var image = Image(run);
            // `orientation=1` turns the image to 2700 and swaps the 5080 x 2540 size. `Mirror=1`
            // gives a vertical mirror.
            Assert.Equal("2700", image.Element("ShapeSettings").Element("Rotation").Value);
            Assert.Equal("2540", image.Element("Size").Element("Width").Value);
            Assert.Equal("5080", image.Element("Size").Element("Height").Value);
            Assert.Equal("Vertical", image.Element("Mirror").Value);
            // Brightness 60 lies 10/25 of the way from 50 to 75, so the result is 80 + 0.4 × 25 =
            // 90.
            Assert.Equal("90", image.Element("Brigthness").Value); // between 50 -> 80 and 75 -> 105
            Assert.Equal("true", image.Element("Negative").Value);
            Assert.Equal("-8", image.Element("Contrast").Value);
        }

        [Fact]
        public void NonResizablePictureTakesThePrinterResolution()
        {
            var run = LabelRun.Convert(LabelRun.WindowsLabel + Picture("P1", "proportion_type=NonResizable"));

            var image = Image(run);
            Assert.Equal("NoResizing", image.Element("ResizingMode").Value);
            // The non-resizable image takes 300 DPI from the label's printer.
            Assert.Equal("300", image.Element("DeviceXDPI").Value);
            Assert.Equal("300", image.Element("DeviceYDPI").Value);
        }

        [Fact]
        public void ColourReductionOnAMonochromeNativePrinter()
        {
            var run = LabelRun.Convert(LabelRun.NativeLabel
                + Picture("D", "convert1bit=Diffusion\nreduce_parameter=100")
                + Picture("T", "convert1bit=Threshold"),
                options => options.AdvancedOptions.WarningOnDesignDifferences = true);

            Assert.Equal("1", Image(run, "D").Element("ReductionMethod").Value);
            // Diffusion maps to reduction method 1 and threshold to 0. The diffusion picture's
            // `reduce_parameter` is reported as unsupported.
            Assert.Equal("0", Image(run, "T").Element("ReductionMethod").Value);
            Assert.True(run.Has(MessageID.PictureReductionParamNotSupported));
            Assert.Equal(2, run.AllMessages.Count(m => m.ID == MessageID.PictureDifferentReductionMethod));
        }

        [Fact]
        public void UnsupportedDataSourceOrFolderTypeFailsThePicture()
        {
            var run = LabelRun.Convert(LabelRun.WindowsLabel + Picture("P1", "datasource=5") + Picture("P2", "PicType=3"));

            Assert.True(run.Has(MessageID.ImageNotSupportedDataSourceType));
            Assert.True(run.Has(MessageID.ImageTypeNotSupported));
            // Both failures drop their images, so none is written.
            Assert.Empty(run.Uld.Descendants("Image"));
        }
    }
}
