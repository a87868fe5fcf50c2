/*
 * Drives the conversion of one L-VIEW label file into a ULD document. It builds a
 * ConversionContext that shares this instance's report, loader, document and options, then checks
 * the label password against Passwords. It then loads the file, turns loader errors into report
 * messages and hands the label to DocumentConverter. Exceptions are caught and logged as fatal
 * errors instead of thrown, so callers learn the outcome from the returned bool, which is true
 * when the report holds no fatal error. The report, loader and ULD document are created once and
 * kept across calls, so a second conversion on the same instance adds to the same document and
 * report. The two-argument overload also writes the result to disk.
 */
using System;
using System.Collections.Generic;

using ULDLabel = Converter.LabelDocument;
using LvLab = LvConverter.LvLabel.Label;
using System.Windows.Interop;
using System.Runtime.CompilerServices;

namespace LvConverter
{
    public class Converter
    {
        #region Construction

        /// <summary>
        /// Passing no loader makes the first conversion create one and keep it for later calls.
        /// </summary>
        public Converter(ConversionOptions userOptions) : this(userOptions, null)
        {
        }

        public Converter(ConversionOptions userOptions, LvLoader lvLoaderPool)
        {
            // May be null; CreateLoader fills it on first use, and every later context of this
            // instance then gets this same loader.
            _lvLoaderPool = lvLoaderPool;
            Options = userOptions;
        }

        #endregion

        #region Properties
        public ConversionOptions Options { get; private set; }
        /// <summary>
        /// Created by CreateContext when still null and kept afterwards, so messages from several
        /// conversions accumulate in it unless the caller assigns a new report.
        /// </summary>
        public ConversionReport Report { get; set; }

        /// <summary>
        /// Gets the instance of the L-VIEW converted to ULD document.
        /// </summary>
        public ULDLabel UldDocument { get; private set; }

        /// <summary>
        ///  Gets or sets an array of passwords that will be checked during label object converting.
        ///  If special passwords are specified in ULD, it will also checked
        /// </summary>
        public string[] Passwords { get; set; }
        /// <summary>
        /// Static, so one dictionary is shared by all Converter instances.
        /// </summary>
        public static Dictionary<string, string> DependentFiles { get; set; }
        #endregion

        #region Public Operations
        /// <summary>
        /// Converts L-VIEW file to ULD file.
        /// </summary>
        /// <param name="lvFilePath">The path of L-VIEW file to convert</param>
        /// <param name="uldFilePath">The path to location on destination ULD that must be written.</param>
        public bool ConvertToUld(string lvFilePath, string uldFilePath)
        {
            try
            {
                // Writing happens only when reading reported no fatal error. A write failure is
                // wrapped in UldWriteException with the target path and then logged by the outer
                // catch.
                if (ConvertToUld(lvFilePath))
                {
                    try
                    {
                        UldDocument.WriteUld(uldFilePath);
                    }
                    catch (Exception ex)
                    {
                        throw new UldWriteException(ex, MessageID.UldCannotBeWritten, uldFilePath);
                    }
                }
            }
            catch (Exception ex)
            {
                ProcessException(ex);
            }

            // Because Report persists, a fatal error from an earlier call on this instance also
            // makes this result false.
            return Report.GetMessageCount(MessageSeverity.FatalError) == 0;
        }

        /// <summary>
        /// Converts L-VIEW file to ULD file.
        /// </summary>
        /// <param name="lvFilePath">The path of L-VIEW file to convert</param>
        public bool ConvertToUld(string lvFilePath)
        {
            ConversionContext context = null;
            try
            {
                // Context creation sits inside the try so its failures are reported too; if it
                // throws, context stays null and the method returns false.
                context = CreateContext();

                // Require password ?
                string labelPassword = context.Loader.GetLabelPassword(lvFilePath);

                // A null or empty password means the label is unprotected and is converted
                // directly. Otherwise one of Passwords must match, or
                // NoValidPasswordSpecifiedException is thrown and logged as fatal.
                if (!String.IsNullOrEmpty(labelPassword))
                {
                    if (IsValidPasswordSpecified(labelPassword))
                    {
                        DoLabelFileConversion(context, lvFilePath);
                    }
                    else
                    {
                        // Invalid passwords received
                        throw new NoValidPasswordSpecifiedException();
                    }
                }
                else
                {
                    DoLabelFileConversion(context, lvFilePath);
                }
            }
            catch (Exception ex)
            {
                ProcessException(ex);
            }
            finally
            {
                // Runs whether or not the conversion threw, so the loaded label is always closed.
                if (context != null)
                {
                    FinalizeLabelFileConversion(context);
                    context.Dispose();
                }
            }

            // False when no context was created or the shared report holds any fatal error,
            // including the one added for a Lv6-or-lower file.
            return (context != null && context.Report.GetMessageCount(MessageSeverity.FatalError) == 0);
        }
        #endregion
        #region Private Implementation
        private LvLoader _lvLoaderPool = null;

        /// <summary>
        /// Returns true for an empty label password. Otherwise it returns true only when some entry
        /// equals it under C# string equality, which is ordinal and case-sensitive, and false when
        /// Passwords is null.
        /// </summary>
        private bool IsValidPasswordSpecified(string labelPassword)
        {
            bool success = false;
            if (!String.IsNullOrEmpty(labelPassword))
            {
                // Check valid password
                if (Passwords != null)
                {
                    foreach (string password in Passwords)
                    {
                        if (password == labelPassword)
                        {
                            success = true;
                            break;
                        }
                    }
                }
            }
            else
            {
                success = true;
            }

            return success;
        }

        private void DoLabelFileConversion(ConversionContext context, string lvFilePath)
        {
            if (context.Options.IsNeedUpdate)
            {
                context.Loader.UpdateLoaderConfigFilePaths();
            }

            // Converts the L-VIEW label
            context.Loader.LoadFile(lvFilePath);
            // The label is fetched before errors are read because the missing-printer message
            // needs its printer name.
            LvLab lvLabel = context.Loader.GetLabel();

            // Check erros after loading LVF file
            while (context.Loader.GetErrorsCount() != 0)
            {
                // The loop ends only when the loader reports zero errors or on the Lv6 case, and
                // codes not listed add no message. A Lv6-or-lower file adds a fatal error and
                // returns before any document conversion, while the printer problems only add
                // messages and conversion goes on.
                switch ((LoaderErrors)context.Loader.GetLastError())
                {
                    case LoaderErrors.Lv6OrLowerVersion:
                        context.Report.AddMessage(MessageSeverity.FatalError, MessageID.FailedToLoadLv6File);
                        return;
                    case LoaderErrors.MissingWindowsPrinter:
                        if (context.Options.AdvancedOptions.ErrorOnMissingWindowsPrinter)
                        {
                            context.Report.AddMessage(MessageSeverity.Error, MessageID.WindowsPrinterIsMissing, lvLabel.printerName);
                        }
                        break;
                    case LoaderErrors.ThtPrinterSwitchingProblem:
                        context.Report.AddMessage(MessageSeverity.Warning, MessageID.ThtPrinterSwitchingProblem);
                        break;
                    case LoaderErrors.Success:
                        break;
                }
            }

            // Create ULD document
            DocumentConverter docConverter = new DocumentConverter(context);
            docConverter.ConvertToUld();
        }

        private void FinalizeLabelFileConversion(ConversionContext context)
        
        {
            // CloseLabel is skipped when no loader is attached to the context.
            if (context.Loader != null)
            {
                context.Loader.CloseLabel();
            }
        }

        public LvLoader LoaderPool { get { return _lvLoaderPool; } }

        /// <summary>
        /// Creates the L-VIEW loader.
        /// </summary>
        /// <param name="context">The conversion context.</param>
        /// <returns></returns>
        private LvLoader CreateLoader(ConversionContext context)
        {
            // The loader is built from the first context that asks for one and is then handed
            // unchanged to every later context.
            if(_lvLoaderPool == null)
            {
                _lvLoaderPool = new LvLoader(context);
            }
            return _lvLoaderPool;
        }

        /// <summary>
        /// Creates the context.
        /// </summary>
        /// <returns></returns>
        private ConversionContext CreateContext()
        {
            // Report and UldDocument are created at most once per instance; each call gets a fresh
            // context pointing at the same report, loader and document.
            if (Report == null)
                Report = new ConversionReport();

            ConversionContext context = new ConversionContext(Report);

            // Create L-VIEW loader component
            context.Loader = CreateLoader(context);

            // Create label document instance
            if (UldDocument == null)
            {
                CreateLabelDocumentInstance();
            }

            context.Document = UldDocument;
            context.Options = this.Options;
            // Overwritten on every call, so the report follows this converter's current options.
            Report.Options = this.Options;

            return context;
        }

        private void CreateLabelDocumentInstance()
        {
            // Every collection starts empty; RequiredDataBaseVar gets only an Imports collection.
            UldDocument = new ULDLabel()
            {
                Databases = new List<global::Converter.Database>(),
                Objects = new global::Converter.Objects
                {
                    Barcodes = new global::Converter.BarcodeCollection(),
                    Images = new global::Converter.ImageCollection(),
                    OLEObjects = new global::Converter.OLEObjectCollection(),
                    OtherObjects = new global::Converter.OtherObjects
                    {
                        RichTextFields = new global::Converter.RichTextFieldCollection(),
                        TextArts = new global::Converter.TextArtCollection()
                    },
                    Shapes = new global::Converter.ShapeCollection(),
                    Texts = new global::Converter.TextCollection()
                },
                Page = new global::Converter.Page(),
                General = new global::Converter.General(),
                Variables = new global::Converter.Variables
                {
                    Imports = new global::Converter.ImportCollection(),
                    Counters = new global::Converter.CounterCollection(),
                    Dates = new global::Converter.DateCollection(),
                    Formulas = new global::Converter.FormulaCollection(),
                    TableLookups = new global::Converter.TableLookupCollection()
                },
                RequiredDataBaseVar = new global::Converter.Variables { Imports = new global::Converter.ImportCollection() }
            }; 
        }

        /// <summary>
        /// Processes the exception to report.
        /// </summary>
        /// <param name="ex">The exception.</param>
        private void ProcessException(Exception ex)
        {
            if (Report != null)
            {
                // The exception is logged as a fatal error with its message, which makes the
                // public methods return false; without a report nothing is recorded.
                Report.ProcessException(ex, MessageSeverity.FatalError, MessageID.GeneralFailure, ex.Message);
            }
        }

        #endregion
    }
}
