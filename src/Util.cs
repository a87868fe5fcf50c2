using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media;
using Microsoft.Win32;
using System.Resources;

namespace LvConverter
{
    public static class GeometryExtensions
    {
        /// <summary>
        /// Rotates the specified point according to the clockwise rotation 0..3 * 90 degrees.
        /// </summary>
        /// <param name="pt">The point.</param>
        /// <param name="rotation">The rotation.</param>
        /// <returns>The rotated point.</returns>
        public static System.Drawing.Point Rotate(this System.Drawing.Point pt, int rotation)
        {
            // Odd rotations swap X and Y; bit 2 negates X for 180 and 270, and (rotation + 1) & 2
            // negates Y for 90 and 180. For (1, 2) at rotation 1: swap gives (2, 1), then Y is
            // negated, giving (2, -1).
            if ((rotation & 1) != 0)
                pt = pt.Swap();

            if ((rotation & 2) != 0)
                pt.X = -pt.X;

            if ((rotation+1 & 2) != 0)
                pt.Y = -pt.Y;

            return pt;
        }

        /// <summary>
        /// Swaps the specified point (x/y)
        /// </summary>
        /// <param name="pt">The point.</param>
        /// <returns>The swaped point.</returns>
        public static System.Drawing.Point Swap(this System.Drawing.Point pt)
        {
            // Point is a struct, so the swap works on a copy and the caller must use the return
            // value.
            int iTemp = pt.X;
            pt.X = pt.Y;
            pt.Y = iTemp;
            return pt;
        }
    }

    public class FileNameConversion
    {
        /// <summary>
        /// Converts the text file name.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="fileName">Name of the file.</param>
        /// <returns>converted text file name.</returns>
        public static string ConvertTextFileName(ConversionContext context, string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                return null;

            // A name that does not exist as given is resolved against the configured text file
            // folder; it is left unchanged if that folder is empty or the file exists.
            if (!File.Exists(fileName) && !string.IsNullOrEmpty(context.Options.SourceDirectories.TextFilePath))
                return Path.Combine(context.Options.SourceDirectories.TextFilePath, fileName);
            else
                return fileName;
        }
    }

    class FileUtils
    {
        /// <summary>
        /// Read file contents.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns>The file contents.</returns>
        public static string ReadFile(string filePath)
        {
            // A missing file reads as an empty string rather than throwing.
            if (!File.Exists(filePath))
                return string.Empty;

            return File.ReadAllText(filePath);
        }

        /// <summary>
        /// Copies the file to directory.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="sourceFileName">Source name of the file.</param>
        /// <param name="destDirectory">The destination directory.</param>
        /// <param name="addMessage">if set to <c>true</c> [add message].</param>
        /// <param name="destFileExtension">The new destination file extension (replaces current extension).</param>
        /// <returns>File name.</returns>
        public static string CopyFileToDirectory(
            ConversionContext context,
            string sourceFileName,
            string destDirectory,
            bool addMessage,
            string destFileExtension)
        {
            string sMediaFileName = Path.GetFileName(sourceFileName);

            // The extension is replaced in the name before copying, so the copy gets the new
            // extension in either creation mode.
            if (!string.IsNullOrEmpty(destFileExtension))
                sMediaFileName = Path.ChangeExtension(sMediaFileName, destFileExtension);
            string sMediaFile = Path.Combine(destDirectory, sMediaFileName);

            // A missing destination folder is reported and the intended path is still returned,
            // without creating the folder.
            if (!Directory.Exists(destDirectory))
            {
                if(addMessage)
                    context.Report.AddMessage(
                      MessageSeverity.Error,
                      MessageID.DataSourceFileCannotBeCopied,
                      new object[] { sourceFileName, sMediaFile});

                return sMediaFile;
            }

            try
            {
                ExternalFilesCreationMode mode = context.Options.AdvancedOptions.CreationModeForExternalFiles;
                // Modes other than the two handled here copy nothing but still return the target
                // path.
                switch (mode)
                {
                    case ExternalFilesCreationMode.OverWrite:
                        File.Copy(sourceFileName, sMediaFile, true);
                        break;

                    case ExternalFilesCreationMode.CopyWithNewName:
                        string fileName = sMediaFileName;
                        string fileExt = Path.GetExtension(sMediaFileName);
                        string fileNameRoot = Path.GetFileNameWithoutExtension(sMediaFileName);
                        // When a dependent-file name is known for this root, the path is built
                        // from it and no copy is made here.
                        if (!string.IsNullOrEmpty(DependentFileCopy.GetCorrectDependentFileName(fileNameRoot)))
                        {
                            sMediaFile = Path.Combine(destDirectory, string.Format("{0}{1}",
                            DependentFileCopy.GetCorrectDependentFileName(fileNameRoot),
                            fileExt));
                        }
                        else
                        {
                            int i = 0;
                            // Numbered names start at 0, e.g. a.png, then a(0).png, a(1).png,
                            // until an unused name is found.
                            while (File.Exists(Path.Combine(destDirectory, fileName)))
                                fileName = string.Format("{0}({1}){2}", fileNameRoot, i++, fileExt);

                            sMediaFile = Path.Combine(destDirectory, fileName);
                            File.Copy(sourceFileName, sMediaFile);
                        }
                        break;
                }
            }
            catch(Exception)
            {
                if(addMessage)
                    context.Report.AddMessage(
                      MessageSeverity.Error,
                      MessageID.DataSourceFileCannotBeCopied,
                      new object[] { sourceFileName, sMediaFile });
            }

            return sMediaFile;
        }

        /// <summary>
        /// Copies the file to directory.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="sourceFileName">Source name of the file.</param>
        /// <param name="destDirectory">The destination directory.</param>
        /// <param name="addMessage">if set to <c>true</c> [add message].</param>
        /// <returns>File name.</returns>
        public static string CopyFileToDirectory(
            ConversionContext context,
            string sourceFileName, 
            string destDirectory,
            bool addMessage)
        {
            return CopyFileToDirectory(context, sourceFileName, destDirectory, addMessage, string.Empty);
        }

        /// <summary>
        /// Compares files.
        /// </summary>
        /// <param name="filePath1">The 1st file path.</param>
        /// <param name="filePath2">The 2nd file path.</param>
        /// <returns>True if files are same; otherwise false.</returns>
        public static bool CompareFiles(string filePath1, string filePath2)
        {
            bool bAreEqual = false;

            FileStream fileStream = null;
            FileStream fileStream2 = null;
            try
            {
                const int BUFFER_SIZE = 1024;
                FileInfo file1 = new FileInfo(filePath1);
                FileInfo file2 = new FileInfo(filePath2);

                // Missing files or different lengths count as unequal without opening either file.
                if (file1.Exists && file2.Exists && (file1.Length == file2.Length))
                {
                    // ReadWrite sharing lets the files be compared while other handles hold them
                    // open.
                    fileStream = new FileStream(filePath1, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    fileStream2 = new FileStream(filePath2, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    if (fileStream.Length == fileStream2.Length)
                    {
                        byte[] buffer1 = new byte[BUFFER_SIZE];
                        byte[] buffer2 = new byte[BUFFER_SIZE];

                        long totalCompared = 0;
                        while (totalCompared < fileStream.Length)
                        {
                            int iRead = fileStream.Read(buffer1, 0, buffer1.Length);
                            // The second read asks for exactly as many bytes as the first
                            // returned; a short read on either side stops the loop and the files
                            // count as unequal.
                            int iRead2 = fileStream2.Read(buffer2, 0, iRead);
                            if (iRead != iRead2)
                                break;

                            int i = 0;
                            while (i < iRead)
                            {
                                if (buffer1[i] != buffer2[i])
                                    break;
                                i++;
                            }
                            if (i != iRead)
                                break;

                            totalCompared += iRead;
                        }
                        // The files are equal only when every byte was compared; an early break
                        // leaves totalCompared short, and two empty files count as equal.
                        if (totalCompared == fileStream.Length)
                            bAreEqual = true;
                    }
                }
            }
            catch (Exception)
            {
                // Ignore all errors.
            }
            finally
            {
                if (fileStream != null)
                    fileStream.Close();

                if (fileStream2 != null)
                    fileStream2.Close();
            } 

            return bAreEqual;
        }
    }
}
