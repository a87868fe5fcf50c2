/*
 * Tests that collect the files a label depends on from the source folders and copy them to the
 * destination folders. The first test builds source folders, points `ConversionOptions` at them
 * and checks the destination paths that `CollectDependentFiles` derives. The second drives one
 * file through `CopyDependentFile` in the overwrite and new-name modes and checks the results.
 * `Converter.DependentFiles` is static state that both the copy and `GetCorrectDependentFileName`
 * read, so the test sets it and always restores it to null.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace LvConverter.Tests
{
    /// <summary>Copying the files a label depends on into the destination folders.</summary>
    public class DependentFileCopyTests
    {
        /// <summary>
        /// Creates any missing parent folders first, so a name with a subfolder such as `sub/b.txt`
        /// can be written. Returns the full path of the written file.
        /// </summary>
        private static string Write(string folder, string name, string content)
        {
            string path = Path.Combine(folder, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
            return path;
        }

        [Fact]
        public void CollectsTheFilesOfTheSourceFoldersWithTheirDestinations()
        {
            string src = LabelRun.NewFolder(), shapes = LabelRun.NewFolder(), dst = LabelRun.NewFolder();
            Write(src, "a.dbf", "a");
            Write(src, Path.Combine("sub", "b.txt"), "b");
            Write(shapes, "s.wmf", "s");
            Write(shapes, "s.bmp", "s");
            var options = new ConversionOptions();
            options.SourceDirectories.DatabaseFilePath = src;
            options.SourceDirectories.ShapeFilePath = shapes;
            options.DestinationDirectories.DataPath = dst;
            options.DestinationDirectories.ShapePath = Path.Combine(dst, "shapes");

            // Sorting the destination paths makes the comparison independent of the order in which
            // files are found. The shape folder's `s.bmp` is absent from the expected list, so
            // only `s.wmf` comes through from that folder, and `b.txt` keeps its `sub` subfolder
            // under the data path.
            var files = DependentFileCopy.CollectDependentFiles(options).Select(f => f.DestinationFilePath).OrderBy(p => p);
            Assert.Equal(new[] { Path.Combine(dst, "a.dbf"), Path.Combine(dst, "shapes", "s.wmf"), Path.Combine(dst, "sub", "b.txt") }, files);
        }

        [Fact]
        public void CopiesAFileByTheRulesOfEachMode()
        {
            string src = LabelRun.NewFolder(), dst = Path.Combine(LabelRun.NewFolder(), "data");
            // A unique name keeps renames remembered by other tests from matching this file when
            // `GetCorrectDependentFileName` looks it up.
            string name = "t" + Guid.NewGuid().ToString("N");
            var file = new DependentFileCopy.DependentFile { SourceFile = new FileInfo(Write(src, name + ".srl", " MX6123")), Destination = dst };
            string target = Path.Combine(dst, name + ".srl");

            // The source holds " MX6123" but the copy reads "123", so copying this `.srl` file
            // does not keep its bytes as they are.
            Assert.Equal(MessageID.DependentFileCopySuccess, DependentFileCopy.CopyDependentFile(file, ExternalFilesCreationMode.OverWrite).ID);
            Assert.Equal("123", File.ReadAllText(target));

            Write(src, name + ".srl", "456");
            Assert.Equal(MessageID.DependentFileCopySuccess, DependentFileCopy.CopyDependentFile(file, ExternalFilesCreationMode.OverWrite).ID);
            Assert.Equal("456", File.ReadAllText(target));
            // The third call finds the target already holding "456", so it reports
            // `DependentFileExistsSame` instead of a new copy.
            Assert.Equal(MessageID.DependentFileExistsSame, DependentFileCopy.CopyDependentFile(file, ExternalFilesCreationMode.OverWrite).ID);

            Write(src, name + ".srl", "789");
            // The host's known renames stay known after a rename made before any lookup.
            Converter.DependentFiles = new System.Collections.Generic.Dictionary<string, string> { { "known", "known(3)" } };
            try
            {
                // The target already exists, so the new-name mode leaves it alone and writes
                // `name(0).srl` beside it.
                DependentFileCopy.CopyDependentFile(file, ExternalFilesCreationMode.CopyWithNewName);
            }
            finally
            {
                // Resetting in `finally` keeps this static map from leaking into other tests even
                // if the copy throws.
                Converter.DependentFiles = null;
            }
            Assert.Equal("456", File.ReadAllText(target));
            Assert.Equal("789", File.ReadAllText(Path.Combine(dst, name + "(0).srl")));
            Assert.Equal(name + "(0)", DependentFileCopy.GetCorrectDependentFileName(name + ".srl"));
            // The entry set before the copy still resolves, so the rename made by the copy was
            // added to that map and did not replace it.
            Assert.Equal("known(3)", DependentFileCopy.GetCorrectDependentFileName("known.txt"));

            File.Delete(file.SourceFile.FullName);
            // Once the source file is gone, copying fails and reports `DependentFileCopyFailed`
            // instead of throwing.
            Assert.Equal(MessageID.DependentFileCopyFailed, DependentFileCopy.CopyDependentFile(file, ExternalFilesCreationMode.OverWrite).ID);
        }
    }
}
