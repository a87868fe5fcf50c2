/*
 * Gathers the files a converted label depends on and copies them into the destination folders,
 * tracking renamed files. CollectDependentFiles walks each configured source folder recursively
 * into DependentFile entries that pair a source file with a destination folder. CopyDependentFile
 * then copies one entry according to the creation mode and returns a ConversionMessage. When an
 * existing destination forces a new name, the original and new stems go into the static
 * _newlyCopiedFiles map, which GetCorrectDependentFileName consults so references can follow the
 * rename.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace LvConverter
{
    public class DependentFileCopy
    {
        public class DependentFile
        {
            public FileInfo SourceFile { get; set; }
            public string Destination { get; set; }
            /// <summary>
            /// The destination keeps the source's file name; a renamed copy is handled separately
            /// in CopyDependentFile.
            /// </summary>
            public string DestinationFilePath
            {
                get
                {
                    return Path.Combine(Destination, SourceFile.Name);
                }
            }
        }

        /// <summary>
        /// Maps a file name or stem to the stem it was copied under, seeded from
        /// Converter.DependentFiles. Being static, it is shared by all callers for the life of the
        /// process.
        /// </summary>
        static private Dictionary<string, string> _newlyCopiedFiles;

        public static Dictionary<string, string> NewlyCopiedFiles
        {
            get { return _newlyCopiedFiles; }
        }

        public static string GetCorrectDependentFileName(string fileName)
        {
            var newFileName = string.Empty;
            // Built lazily from Converter.DependentFiles, here or by the first rename.
            if (_newlyCopiedFiles == null && Converter.DependentFiles != null)
            {
                // If Converter.DependentFiles is null, the map stays null until a rename creates
                // it, and lookups return an empty string meanwhile.
                _newlyCopiedFiles = new Dictionary<string, string>(Converter.DependentFiles);
            }

            if (!string.IsNullOrEmpty(fileName) && _newlyCopiedFiles != null && _newlyCopiedFiles.Count > 0)
            {
                // The exact name is tried first, then its stem without extension, so "logo.bmp"
                // finds a rename recorded under "logo". An unmapped name returns an empty string,
                // never null.
                if (_newlyCopiedFiles.ContainsKey(fileName))
                {
                    newFileName = _newlyCopiedFiles[fileName];
                }
                else
                {
                    var key = Path.GetFileNameWithoutExtension(fileName) ?? string.Empty;
                    if (!string.IsNullOrEmpty(key) && _newlyCopiedFiles.ContainsKey(key))
                    {
                        newFileName = _newlyCopiedFiles[key];
                    }
                }
            }

            return newFileName;
        }

        public static List<DependentFile> CollectDependentFiles(ConversionOptions options)
        {
            var dependentFiles = new List<DependentFile>();
            // Data-type sources all share DataPath, while pictures, templates and shapes go to
            // their own destination folders. Only the shape folder is filtered, to .wmf files.
            CollectDependentFiles(dependentFiles, options.SourceDirectories.AccumSerialFilePath, options.DestinationDirectories.DataPath, null);
            CollectDependentFiles(dependentFiles, options.SourceDirectories.PickListFilePath, options.DestinationDirectories.DataPath, null);
            CollectDependentFiles(dependentFiles, options.SourceDirectories.PictureFilePath, options.DestinationDirectories.ImagePath, null);
            CollectDependentFiles(dependentFiles, options.SourceDirectories.TextFilePath, options.DestinationDirectories.DataPath, null);
            CollectDependentFiles(dependentFiles, options.SourceDirectories.DatabaseFilePath, options.DestinationDirectories.DataPath, null);
            CollectDependentFiles(dependentFiles, options.SourceDirectories.TemplateFilePath, options.DestinationDirectories.LFMPath, null);
            CollectDependentFiles(dependentFiles, options.SourceDirectories.ShapeFilePath, options.DestinationDirectories.ShapePath, new[] { ".wmf" });
            return dependentFiles;
        }

        public static void CollectDependentFiles(List<DependentFile> dependentFiles, string sourceFolderPath, string destinationFolderPath, string[] extensions)
        {
            try
            {
                var source = new DirectoryInfo(sourceFolderPath);
                // A missing source folder adds nothing. Any exception, such as a null path or an
                // access error, is swallowed, keeping the entries already added.
                if (!source.Exists) return;

                foreach (var file in source.GetFiles())
                {
                    // The extension is lowercased before filtering, so "SHAPE.WMF" passes the
                    // ".wmf" filter; a null filter accepts every file.
                    var ext = Path.GetExtension(file.Name).ToLower();
                    if (extensions == null || Array.IndexOf(extensions, ext) >= 0)
                    {
                        var dependentFile = new DependentFile()
                        {
                            SourceFile = file,
                            Destination = destinationFolderPath
                        };
                        dependentFiles.Add(dependentFile);
                    }
                }
                foreach (DirectoryInfo directory in source.GetDirectories())
                {
                    // Each subfolder maps to a same-named subfolder of the destination, so the
                    // source tree is mirrored.
                    CollectDependentFiles(dependentFiles, Path.Combine(sourceFolderPath, directory.Name), Path.Combine(destinationFolderPath, directory.Name), extensions);
                }
            }
            catch (Exception)
            {
            }
        }

        public static ConversionMessage CopyDependentFile(DependentFile dependentFile, ExternalFilesCreationMode mode)
        {
            ConversionMessage msg = null;
            // The message parameters are the source's full path and the destination folder, used
            // for every outcome.
            var msgArgs = new object[] { dependentFile.SourceFile.FullName, dependentFile.Destination };
            try
            {
                var destinationFile = dependentFile.DestinationFilePath;
                // When FileUtils.CompareFiles reports a match, nothing is copied and an info
                // message is returned. The mode CopyWithNewName skips this comparison.
                if (mode != ExternalFilesCreationMode.CopyWithNewName && FileUtils.CompareFiles(dependentFile.SourceFile.FullName, destinationFile))
                {
                    msg = new ConversionMessage()
                    {
                        Severity = MessageSeverity.Info,
                        ID = MessageID.DependentFileExistsSame,
                        Parameters = msgArgs
                    };
                }
                else if (File.Exists(destinationFile))
                {
                    // OverWrite replaces the existing file; every other mode keeps it and copies
                    // under a numbered name.
                    if (mode == ExternalFilesCreationMode.OverWrite)
                    {
                        CopyDependentFile(dependentFile.SourceFile.FullName, destinationFile, true);
                    }
                    else
                    {
                        var newFileFullName = dependentFile.SourceFile.FullName;
                        var fileExt = Path.GetExtension(dependentFile.SourceFile.FullName);
                        var fileNameRoot = Path.GetFileNameWithoutExtension(dependentFile.SourceFile.FullName);
                        int copyNumber = 0;
                        // The first test is on the absolute source path, which exists, so a
                        // numbered name is generated. Later candidates are absolute too, so
                        // Path.Combine returns them unchanged and the loop tests "logo(0).bmp",
                        // then "logo(1).bmp" and so on in the destination folder until one is
                        // free.
                        while(File.Exists(Path.Combine(destinationFile, newFileFullName)))
                        {
                            newFileFullName = Path.Combine(Path.GetDirectoryName(destinationFile), $"{fileNameRoot}({copyNumber++}){fileExt}");
                        }

                        // For example, "logo" maps to "logo(0)", which GetCorrectDependentFileName
                        // later returns for references to the original.
                        FillTheNewlyCopiedFilesCollection(newFileFullName, fileNameRoot);

                        CopyDependentFile(dependentFile.SourceFile.FullName, Path.Combine(Path.GetDirectoryName(destinationFile), Path.GetFileName(newFileFullName)));
                    }

                    msg = new ConversionMessage()
                    {
                        Severity = MessageSeverity.Info,
                        ID = MessageID.DependentFileCopySuccess,
                        Parameters = msgArgs
                    };
                }
                else
                {
                    // The destination folder, including any mirrored subfolder, is created on
                    // demand before the first copy into it.
                    if (!Directory.Exists(dependentFile.Destination))
                    {
                        Directory.CreateDirectory(dependentFile.Destination);
                    }
                    CopyDependentFile(dependentFile.SourceFile.FullName, destinationFile);

                    msg = new ConversionMessage()
                    {
                        Severity = MessageSeverity.Info,
                        ID = MessageID.DependentFileCopySuccess,
                        Parameters = msgArgs
                    };
                }
            }
            catch (Exception)
            {
                // Any exception during comparison or copying becomes an error message instead of
                // propagating to the caller.
                msg = new ConversionMessage()
                {
                    Severity = MessageSeverity.Error,
                    ID = MessageID.DependentFileCopyFailed,
                    Parameters = msgArgs
                };
            }
            return msg;
        }

        static private void FillTheNewlyCopiedFilesCollection(string dictValue, string dictKey)
        {
            // Seeded from Converter.DependentFiles, as a first lookup would have done.
            if (_newlyCopiedFiles == null)
            {
                // Seeding here keeps the initial DependentFiles entries even when a rename happens
                // before any lookup has built the map.
                _newlyCopiedFiles = Converter.DependentFiles != null ? new Dictionary<string, string>(Converter.DependentFiles) : new Dictionary<string, string>();
            }

            // An existing key is never replaced, so only the first rename of a given stem is
            // remembered.
            if (!string.IsNullOrEmpty(dictKey) && !_newlyCopiedFiles.ContainsKey(dictKey))
            {
                _newlyCopiedFiles[dictKey] = Path.GetFileNameWithoutExtension(dictValue);
            }
        }

        private static void CopyDependentFile(string sourceFileName, string destFileName, bool bOverWrite = false)
        {
            File.Copy(sourceFileName, destFileName, bOverWrite);
            // The extension test ignores case, so ".SRL" and ".Acm" files are rewritten too.
            if (IsSerialOrAccumFile(destFileName))
            {
                UpdateSerialFile(destFileName);
            }
        }

        private static bool IsSerialOrAccumFile(string fileName)
        {
            var ext = Path.GetExtension(fileName);
            return string.Compare(ext, ".srl", true) == 0 || string.Compare(ext, ".acm", true) == 0;
        }

        private static void UpdateSerialFile(string fileName)
        {
            // Leading whitespace is trimmed first, and the file is rewritten only when the rest
            // begins with MX6, ignoring case. So "  MX6 0001" becomes " 0001", and the leading
            // whitespace is lost only in that case.
            var content = File.ReadAllText(fileName).TrimStart();
            string prefixToRemove = "MX6";
            if (string.IsNullOrEmpty(content))
            {
                return;
            }
            if(content.StartsWith(prefixToRemove, StringComparison.CurrentCultureIgnoreCase))
            {
                File.WriteAllText(fileName, content.Substring(prefixToRemove.Length));
            }
        }
    }
}
