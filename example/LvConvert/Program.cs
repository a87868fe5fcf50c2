/*
 * Runs a label conversion from the command line. Main sorts the arguments into flag values and two
 * positional paths, then builds one ConversionOptions that both the Converter and the
 * dependent-file copy read, and calls ConvertToUld. Copy results are added to converter.Report
 * before the report is saved and printed, so they appear in both the saved report and the console
 * output. Print walks the report's message tree depth first. The exit code tells the caller
 * whether ConvertToUld succeeded.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using LvConverter;

namespace LvConvert
{
    using Converter = LvConverter.Converter;

    /// <summary>
    /// Does the host application's part: converts one label file into a .uld document and
    /// prints the conversion report.
    /// usage: LvConvert.exe label uld [-p password]... [-r report.xml|.html|.txt]
    ///        [-s sourceFolder] [-d destinationFolder] [-c]
    /// -s and -d set every source and destination folder of the options; -c copies the files the
    /// label depends on from the source to the destination folders.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Returns 2 when there are not exactly two file paths; otherwise it returns 0 or 1 from
        /// the result of ConvertToUld alone, so a failed copy or an unsaved report never changes
        /// it.
        /// </summary>
        private static int Main(string[] args)
        {
            var passwords = new List<string>();
            var files = new List<string>();
            string reportPath = null, source = null, destination = null;
            bool copyDependentFiles = false;
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    // Each -p consumes the next argument and may be repeated; the passwords keep
                    // the order in which they were given.
                    case "-p": passwords.Add(args[++i]); break;
                    case "-r": reportPath = args[++i]; break;
                    case "-s": source = args[++i]; break;
                    case "-d": destination = args[++i]; break;
                    case "-c": copyDependentFiles = true; break;
                    // Anything that is not one of the five flags counts as a path, so for "in.lbl
                    // out.uld -c" files becomes [in.lbl, out.uld] and the copy is switched on.
                    default: files.Add(args[i]); break;
                }
            }
            // The first path is the label to read and the second is the .uld file to write.
            if (files.Count != 2)
            {
                Console.Error.WriteLine("usage: LvConvert.exe label uld [-p password]... [-r report.xml|.html|.txt] [-s sourceFolder] [-d destinationFolder] [-c]");
                return 2;
            }

            var options = new ConversionOptions();
            // This is set whether or not -s is given.
            options.SourceDirectories.CopyExternalFiles = copyDependentFiles;
            if (source != null)
            {
                var s = options.SourceDirectories;
                // One chained assignment gives all eleven source folders the same path; without -s
                // they keep the values a new ConversionOptions starts with.
                s.AccumSerialFilePath = s.TextFilePath = s.PictureFilePath = s.ShapeFilePath = s.DatabaseFilePath = s.DbConnectionFilePath =
                    s.PickListFilePath = s.DataDictionaryPath = s.TemplateFilePath = s.MiscellaneousFilePath = s.ComwatchFilePath = source;
            }
            if (destination != null)
            {
                var d = options.DestinationDirectories;
                // Likewise, the five destination folders all get the -d path, or keep their
                // starting values without it.
                d.DataPath = d.ImagePath = d.ShapePath = d.LFMPath = d.DevicesPath = destination;
            }

            // With no -p, Passwords is an empty array rather than null.
            var converter = new Converter(options) { Passwords = passwords.ToArray() };
            bool converted = converter.ConvertToUld(files[0], files[1]);

            // The copy also runs when ConvertToUld returned false, since converted is not checked
            // here.
            if (copyDependentFiles)
            {
                foreach (var dependentFile in DependentFileCopy.CollectDependentFiles(options))
                {
                    // Each copy result becomes a report message, so it is both saved and printed
                    // below.
                    converter.Report.AddMessage(DependentFileCopy.CopyDependentFile(dependentFile, options.AdvancedOptions.CreationModeForExternalFiles));
                }
            }

            // Only the saving is guarded; an exception from the conversion or the copy is not
            // caught in Main.
            try
            {
                // WriteMessagesToXml is handed over as a delegate for SaveReportToFile to call;
                // without -r nothing is saved but the messages are still printed.
                if (reportPath != null)
                    ConversionReport.SaveReportToFile(reportPath, CultureInfo.CurrentUICulture, converter.Report.WriteMessagesToXml);
            }
            catch (Exception ex)
            {
                // The exit code still tells whether the conversion succeeded.
                Console.Error.WriteLine("The report was not saved to {0}: {1}", reportPath, ex.Message);
            }

            foreach (ConversionMessage message in converter.Report.Messages)
                Print(message, "");
            return converted ? 0 : 1;
        }

        /// <summary>
        /// Prints depth first, with each nesting level adding four spaces, so a grandchild message
        /// starts with eight. The text uses CurrentUICulture, as the saved report does.
        /// </summary>
        private static void Print(ConversionMessage message, string indent)
        {
            Console.WriteLine("{0}{1}: {2}", indent, message.Severity, message.GetText(CultureInfo.CurrentUICulture));
            foreach (ConversionMessage child in message.Messages)
                Print(child, indent + "    ");
        }
    }
}
