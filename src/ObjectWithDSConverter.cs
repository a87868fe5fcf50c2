/*
 * Turns a label object's data-source settings into converted output. ProcessDataSource picks a
 * handler by TypeDataSource. Most handlers build a variable object, run ProcessVarSettings to copy
 * padding, mask, counter, logging and accumulator settings onto it, then store the created
 * variable's name in ConvertedVariableName and clear ConvertedData; the fixed source may instead
 * keep plain text in ConvertedData. Subclasses supply the object's properties, and most base
 * getters throw until overridden. Counter handling goes through the overridable IncrementSettings,
 * with ProcessIncrementSettings as a protected helper that fills base, increment, reset and max
 * values. Warnings and errors are added to Context.Report.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Converter; using String = System.String;
using static LvConverter.LvLabel;
using static LvConverter.LvObjects;

namespace LvConverter
{
    /// <summary>
    /// Base for converters of objects whose printed content comes from a data source; a subclass
    /// must override the throwing getters that its data source reaches.
    /// </summary>
    public abstract class ObjectWithDSConverter : ObjectConverter
    {
        protected ObjectWithDSConverter(ConversionContext context, LvObjects.Object lvObj) : base(context, lvObj)
        {
            // Starts as false; while it stays false, ProcessFixedDataSource may emit plain text
            // instead of a variable.
            HasLinkedObjects = false;
        }

        /// <summary>
        /// Each handler fills the pair below: usually ConvertedData is cleared and
        /// ConvertedVariableName names the created variable, and in some fixed-source cases the
        /// reverse.
        /// </summary>
        public abstract LvConstants.LvObjectsDatasources TypeDataSource { get; }
        public abstract string ConvertedData { get; set; }
        public abstract string ConvertedVariableName { get; set; }

        public abstract bool HasVariableObject { get; }


        /// <summary>
        /// Dispatches on TypeDataSource; any value without a case, including an unhandled enum
        /// value, raises a plain Exception with no message.
        /// </summary>
        public virtual void ProcessDataSource()
        {
            switch (TypeDataSource)
            {
                case LvConstants.LvObjectsDatasources.FIXEDDATASOURCE:
                    {
                        ProcessFixedDataSource();
                        break;
                    }
                case LvConstants.LvObjectsDatasources.WHENPRINTED:
                    {
                        ProcessWhenPrintedDataSource();
                        break;
                    }
                case LvConstants.LvObjectsDatasources.LINKED:
                    {
                        ProcessLinkedDataSource();
                        break;
                    }
                case LvConstants.LvObjectsDatasources.DATABASE:
                    {
                        // The DBF variable gets no field length argument, while the ODBC and OLE
                        // DB variables below receive DatabaseFieldLength when IsDefinedFieldLength
                        // is true and null otherwise.
                        ProcessDatabaseDataSource(new DBFVariable(Context, DatabaseSettings, ObjectName));
                        break;
                    }
                case LvConstants.LvObjectsDatasources.ODBCDB:
                    {
                        ProcessDatabaseDataSource(new ODBCVariable(Context, DatabaseSettings,
                            IsDefinedFieldLength ? DatabaseFieldLength : null, ObjectName));
                        break;
                    }
                case LvConstants.LvObjectsDatasources.OLEDB:
                    {
                        ProcessDatabaseDataSource(new OLEDBVariable(Context, DatabaseSettings,
                            IsDefinedFieldLength ? DatabaseFieldLength : null, ObjectName));
                        break;
                    }
                case LvConstants.LvObjectsDatasources.TIMESTAMP:
                    {
                        ProcessTimeStampDataSource();
                        break;
                    }
                case LvConstants.LvObjectsDatasources.DATESTAMP:
                    {
                        ProcessDateStampDataSource();
                        break;
                    }
                case LvConstants.LvObjectsDatasources.SERIALFILE:
                    {
                        ProcessSerialFileDataSource();
                        break;
                    }
                case LvConstants.LvObjectsDatasources.SHIFTCODE:
                    {
                        ProcessShiftCodeDataSource();
                        break;
                    }
                case LvConstants.LvObjectsDatasources.ACMFILE:
                    {
                        ProcessACMFileDataSource();
                        break;
                    }
                case LvConstants.LvObjectsDatasources.PICKLIST:
                    {
                        ProcessPickListDataSource();
                        break;
                    }
                case LvConstants.LvObjectsDatasources.COMWATCH:
                    {
                        ProcessCommWatchDataSource();
                        break;
                    }
                default:
                    {
                        throw new Exception();
                    }
            }
        }

        /// <summary>
        /// Copies this object's formatting onto the given input and output settings and returns
        /// true when the value needs a variable rather than plain text, that is, when padding or
        /// counting was applied. outputData is both the value written back and, for counters, the
        /// restore value.
        /// </summary>
        public bool ProcessVarSettings(global::Converter.Input inputSettings, global::Converter.Output outputSettings,
            out CounterSettings counterSettings, string varData, ref string outputData)
        {

            var overrideFixedDataSource = false;
            // counterSettings stays null unless the object is a counter.
            counterSettings = null;
            outputSettings.IncludeInLogFile = IsLogging;
            // Leading zeros set the pad and max length; MaxLength is the larger of the count and
            // the data length. Example: count 5 with "123" gives MaxLength 5, and with "1234567"
            // gives 7.
            if (LeedingZerosCount > 0)
            {
                outputSettings.PadLength = LeedingZerosCount;
                outputSettings.MaxLength = LeedingZerosCount < varData.Length ? varData.Length : LeedingZerosCount;
                // Shift-code values are padded with spaces and all others with '0'.
                outputSettings.PadCharacter = IsDataSourceShiftCode ? " " : "0";
                if (IsDataSourceCommWatch)
                {
                    // Only the comm-watch source pads outputData itself here, for example "42"
                    // with count 5 becomes "00042".
                    outputData = varData.PadLeft(outputSettings.MaxLength, outputSettings.PadCharacter[0]);
                }
                overrideFixedDataSource = true;
            }
            outputSettings.OutputMask = CustomSpacing;

            if (IsDataSourceLinked)
            {
                // A linked object whose mask holds only '*' characters gets no mask, since such a
                // mask inserts nothing.
                if (!string.IsNullOrEmpty(CustomSpacing))
                {
                    if (CustomSpacing.Count((ch) => { return ch != '*'; }) == 0)
                        outputSettings.OutputMask = string.Empty;
                }
            }

            // MaxLength grows by the mask's literal (non-'*') characters. Example: mask "**-**"
            // adds 1, so a MaxLength of 5 becomes 6.
            if (!string.IsNullOrEmpty(outputSettings.OutputMask))
            {
                outputSettings.MaxLength += outputSettings.OutputMask.Count((ch) => { return ch != '*'; });
            }
            if (IsCounter)
            {
                // IncrementSettings is overridden by subclasses, and the base version throws, so
                // IsCounter must only be true where it is overridden.
                counterSettings = IncrementSettings(varData);
                switch ((LvConstants.CSCounterType)counterSettings.Base)
                {
                    case LvConstants.CSCounterType.BaseAlphabetic:
                    case LvConstants.CSCounterType.BaseAlphaNumeric:
                        {
                            if (counterSettings.Base == (int)LvConstants.CSCounterType.BaseAlphaNumeric &&
                                Context.Options.AdvancedOptions.WarningOnBehaviorDifferences)
                            {
                                Context.Report.AddMessage(MessageSeverity.Warning,
                                    MessageID.CounterDifferentIncrementAlgorithm,
                                    ConverterConfig.SimpleHostProductName);
                            }
                            if (Context.Options.AdvancedOptions.WarningOnBehaviorDifferences)
                            {
                                Context.Report.AddMessage(MessageSeverity.Warning,
                                    MessageID.CounterDataModifiedDuringConversion, ObjectName);
                            }
                            // Alphabetic and alphanumeric counters are upper-cased before any
                            // further handling.
                            outputData = varData.ToUpper();
                            // Only for sources that are not database, when-printed or shift-code,
                            // and only when no mask is set, a mask is derived from the data
                            // itself.
                            if ((!IsObjectFromDB) && (!IsDataSourceWhenPrinted) && (!IsDataSourceShiftCode) &&
                                string.IsNullOrEmpty(outputSettings.OutputMask))
                            {
                                var sBaseAlphaNumeric =
                                    CounterUtils.Sequence(LvConstants.CSCounterType.BaseAlphaNumeric);
                                // Characters from the alphanumeric sequence become '*' and others
                                // stay literal; empty data is padded to MaxLength with '*'.
                                // Example: assuming '-' is not in the sequence, "AB-12" gives
                                // "**-**".
                                var sOutput = new StringBuilder(outputData.PadLeft(
                                    string.IsNullOrEmpty(outputData) ? outputSettings.MaxLength : outputData.Length,
                                    '*'));
                                for (var i = 0; i < sOutput.Length; i++)
                                    if (sBaseAlphaNumeric.IndexOf(sOutput[i]) >= 0) sOutput[i] = '*';
                                if (sOutput.Length > 0)
                                {
                                    var countAllStar = sOutput.ToString().Count((m) => { return m == '*'; });
                                    // A mask made only of '*' carries no literals, so it is stored
                                    // as empty.
                                    outputSettings.OutputMask = countAllStar == sOutput.ToString().Length
                                        ? string.Empty
                                        : sOutput.ToString();
                                }
                                var outputDataBegin = new StringBuilder(outputData);
                                // Strips the literal characters from the value, stepping i back
                                // after each removal so the shifted character is checked. Example:
                                // "AB-12" becomes "AB12". If nothing is left, the upper-cased data
                                // is kept.
                                for (var i = 0; i < outputDataBegin.Length; i++)
                                    if (sBaseAlphaNumeric.IndexOf(outputDataBegin[i]) == -1)
                                    {
                                        outputDataBegin.Remove(i, 1);
                                        i--;
                                    }
                                if (outputDataBegin.Length > 0) outputData = outputDataBegin.ToString();
                            }
                            break;
                        }
                    default:
                        {
                            outputData = varData;
                            break;
                        }
                }
                switch (TypeDataSource)
                {
                    case LvConstants.LvObjectsDatasources.SERIALFILE:
                        {
                            // Serial-file counters are written back after printing, and the other
                            // counter sources, ACM files aside, are restored to the starting value
                            // computed above.
                            inputSettings.UpdateAfterPrinting = true;
                            break;
                        }
                    case LvConstants.LvObjectsDatasources.ACMFILE:
                        {
                            // do not update ACM files unless they have serial numbering.
                            break;
                        }
                    default: // for all other scalable variables
                        {
                            inputSettings.RestoreAfterPrinting = true;
                            inputSettings.RestoreToValue = outputData;
                            break;
                        }
                }

                overrideFixedDataSource = true;
            }
            // An accumulator file is attached only when one is named and it exists on disk;
            // otherwise the output setting is left unchanged without a message.
            if (IsAccumLogging)
            {
                if (!string.IsNullOrEmpty(AccumulatorFileToUpdate))
                {
                    if (File.Exists(AccumulatorFileToUpdate))
                    {
                        if (Context.Options.AdvancedOptions.WarningOnBehaviorDifferences)
                        {
                            Context.Report.AddMessage(MessageSeverity.Warning,
                                MessageID.AccumLoggingResultIsDifferent, Path.GetFileName(AccumulatorFileToUpdate));
                        }
                        var extAcmFile = AccumulatorFileToUpdate;
                        // With CopyExternalFiles set, the output refers to the copy placed in the
                        // data path instead of the source file.
                        if (Context.Options.SourceDirectories.CopyExternalFiles)
                        {
                            extAcmFile =
                                FileUtils.CopyFileToDirectory(Context, extAcmFile,
                                    Context.Options.DestinationDirectories.DataPath, false);
                        }
                        outputSettings.AccumulatorFile = extAcmFile;
                    }
                }
            }
            return overrideFixedDataSource;
        }

        /// <summary>
        /// Convenience overload for an Import: it sets IsCounter first and then passes the Import's
        /// own settings and Value by reference.
        /// </summary>
        public bool ProcessVarSettings(Import varSettings, string varData)
        {
            varSettings.IsCounter = IsCounter;
            return ProcessVarSettings(varSettings.Input, varSettings.Output, out varSettings.CounterSettings, varData,
                ref varSettings.Value);
        }

        /// <summary>
        /// Emits a free variable when ProcessVarSettings reports a change, when logging is on, or
        /// when a mask exists; otherwise it keeps the raw text in ConvertedData and leaves the
        /// variable name empty.
        /// </summary>
        public virtual void ProcessFixedDataSource()
        {
            var convertedVar = new FreeVariable(Context, ObjectName);
            var convertedData = LvTextData;
            if (!HasLinkedObjects)
            {
                if (ProcessVarSettings(convertedVar.VariableSettings, convertedData) || IsLogging || IsAccumLogging ||
                    (!String.IsNullOrEmpty(CustomSpacing)))
                {
                    // Counters take the adjusted Value from ProcessVarSettings, such as
                    // upper-cased text with literals removed, and other objects keep the raw text.
                    ConvertedVariableName = convertedVar.CreateFreeLocal(IsCounter
                        ? convertedVar.VariableSettings.Value
                        : convertedData);
                    ConvertedData = string.Empty;
                }
                else
                {
                    ConvertedData = convertedData;
                    ConvertedVariableName = string.Empty;
                }
            }
            else
            {
                // With linked objects a variable is always created, because other objects must be
                // able to refer to it by name.
                convertedVar.VariableSettings.IsCounter = IsCounter;
                ProcessVarSettings(convertedVar.VariableSettings.Input, convertedVar.VariableSettings.Output,
                    out convertedVar.VariableSettings.CounterSettings, convertedData,
                    ref convertedVar.VariableSettings.Value);
                // Comm-watch data padded with leading zeros uses the padded Value written by
                // ProcessVarSettings.
                ConvertedVariableName = convertedVar.CreateFreeLocal(
                    IsCounter ||
                    (IsDataSourceCommWatch && LeedingZerosCount > 0)
                        ? convertedVar.VariableSettings.Value
                        : convertedData);
            }
        }

        /// <summary>
        /// Builds a form variable for data typed at print time. For a counter that is not cleared
        /// after printing, it also builds a formula variable that gets the output settings and the
        /// counter.
        /// </summary>
        public virtual void ProcessWhenPrintedDataSource()
        {
            ConvertedData = string.Empty;

            var formVar = new FormVariable(Context, this) { RestoreAfterPrinting = ClearAfterPrint };
            var maxDataLength = MaxDataLength;

            // When swapping, the form variable keeps the prompt and input settings, and the
            // formula variable gets the output length, mask and counter. Its value is linked to
            // the form variable so the counter can be advanced after the job.
            var swapCounterVariable = IsCounter && (!ClearAfterPrint);
            FormulaVariable convertedVar = null;

            var inputSettings = formVar.VariableSettings.Input;
            var outputSettings = formVar.VariableSettings.Output;
            if (swapCounterVariable)
            {
                // this is the output formula variable whose value has to be updated
                convertedVar = new FormulaVariable(Context, ObjectName, true);
                outputSettings = convertedVar.VariableSettings.Output;
            }

            // Use the default value for available bytes, but update it to
            // data dict def if this object is using a data dictionary.
            if (UseDataDictionary && FormVariable.DataDictionaryFieldLenght(DataDictionaryFile, DataDictionaryField, ref maxDataLength))
            {
                // maxDataLength is updated by reference only when the data dictionary lookup
                // succeeds; otherwise the object's default MaxDataLength applies.
                outputSettings.MaxLength = maxDataLength;
            }
            else
            {
                outputSettings.MaxLength = MaxDataLength;
            }

            // Default text longer than the allowed length produces a warning; the text is not cut
            // here.
            if (!string.IsNullOrEmpty(LvTextData) && LvTextData.Length > outputSettings.MaxLength)
            {
                Context.Report.AddMessage(MessageSeverity.Warning, MessageID.DefaultWPValuesDifferent,
                    ConverterConfig.SimpleHostProductName);
            }

            CounterSettings counterSettings;
            // The output settings passed here may belong to the swap variable, while the value
            // written back always goes to the form variable.
            ProcessVarSettings(inputSettings, outputSettings, out counterSettings, LvTextData,
                ref formVar.VariableSettings.Value);

            // Get the data that must be displayed on the prompt
            var formVarData = IsCounter ? formVar.VariableSettings.Value : LvTextData;

            // Create global variables
            ConvertedVariableName = UseDataDictionary
                    ? formVar.CreateFormVariableForDataDictionary(DataDictionaryFile, DataDictionaryField, formVarData)
                    : formVar.CreateFormVariableForWhenprinted(Prompt, formVarData);

            inputSettings.MandatoryField = IsFieldRequired;
            if (IsFullLengthOfRequiredField)
            {
                // For a required full-length entry, MinLength is the data length without mask
                // literals. Example: MaxDataLength 25 with mask "**-**" gives MaxLength 26 after
                // ProcessVarSettings and MinLength 25.
                inputSettings.MinLength = outputSettings.MaxLength;
                if (!string.IsNullOrEmpty(outputSettings.OutputMask))
                    inputSettings.MinLength -= outputSettings.OutputMask.Count((ch) => { return ch != '*'; });
                inputSettings.MandatoryField = true;
            }

            if (swapCounterVariable)
            {
                // need to update the counter value after print job is complete
                convertedVar.VariableSettings.IsCounter = IsCounter;
                convertedVar.VariableSettings.CounterSettings = counterSettings;

                // Can't really do anything about validation
                // This will work without validation, if there is any validation it
                // should be done after counter has been incremented
                inputSettings.RestoreAfterPrinting = false;
                inputSettings.RestoreToValue = string.Empty;

                // Replaces the formula variable with one which has has the new variable
                ConvertedVariableName = convertedVar.CreateLinked(ConvertedVariableName);
            }
            else
            {
                formVar.VariableSettings.IsCounter = IsCounter;
                formVar.VariableSettings.CounterSettings = counterSettings;
            }
        }

        /// <summary>
        /// If the linked expression does not parse, it returns without setting ConvertedData or
        /// ConvertedVariableName, so they keep their previous values.
        /// </summary>
        public virtual void ProcessLinkedDataSource()
        {
            var sParser = new ParseLinkedExpression(Context);

            if (sParser.Parse(LinkedExpression) == false)
            {
                return;
            }

            var convertedVar = new FormulaVariable(Context, ObjectName, true);
            // A 2D symbol's formula output length is raised to at least MaxDataLength.
            if ((LvLoader.ObjectType)BaseObject.object_type == LvLoader.ObjectType.TWO_DIM_SYMB)
            {
                // Only raises the length, never lowers it: a length of 10 with MaxDataLength 25
                // becomes 25.
                convertedVar.VariableSettings.Output.MaxLength = Math.Max(
                    convertedVar.VariableSettings.Output.MaxLength, MaxDataLength);
            }

            ConvertedData = string.Empty;
            ProcessVarSettings(convertedVar.VariableSettings, LvTextData);

            var sFormulaExpr = sParser.Expression;

            // When the expression is the name of another object whose variable is shown in the
            // filler without a pick list, the formula is cut to that variable's data length.
            // Example: MaxLength 8 and a mask with 2 literals give Left(expr,6).
            if (Context.DocumentConverter.IsValidObjectName(LinkedExpression) == true)
            {
                string strVarname = Context.DocumentConverter.GetVariableNameOfObject(LinkedExpression);
                Import varImport = Context.Document.Variables.Imports[strVarname];
                if (varImport != null)
                {
                    if ((varImport.Input.DisplayInFiller == true) &&

                        (varImport.Input.UsePickList == false)
                   )
                        sFormulaExpr = String.Format("Left({0},{1})", sFormulaExpr, (varImport.Output.MaxLength - (varImport.Output.OutputMask.Count((ch) => { return ch != '*'; }))));
                }
            }

            ConvertedVariableName = convertedVar.CreateLinked(sFormulaExpr);
        }

        /// <summary>
        /// Sets up and creates a database variable. The settings must be filled before
        /// CreateDataBase, because that call produces the name stored here.
        /// </summary>
        public virtual void ProcessDatabaseDataSource(DataBaseVariable dataBaseVariable)
        {
            ConvertedData = string.Empty;

            // A defined field length of -1 means the length could not be read; a warning is
            // reported and MaxDataLength is used instead.
            if (dataBaseVariable.IsDefinedFieldLength && dataBaseVariable.FieldLength == -1)
            {
                Context.Report.AddMessage(MessageSeverity.Warning, MessageID.DbFieldLengthCannotBeLoaded);
                dataBaseVariable.FieldLength = MaxDataLength;
            }


            // Initialize dataBaseVariable with settings for outputting the value etc..
            dataBaseVariable.FieldValue = LvTextData;
            // The prompt text is passed on only when the variable is prompted.
            dataBaseVariable.Prompt = dataBaseVariable.IsPrompted ? Prompt : string.Empty;
            ProcessVarSettings(dataBaseVariable.VariableSettings, LvTextData);

            // Create global variable for database
            ConvertedVariableName = dataBaseVariable.CreateDataBase();
        }

        /// <summary>
        /// Fiscal formats get a fiscal date variable with the counter and format settings; other
        /// formats, or device formats, get a date stamp variable without a ProcessVarSettings call.
        /// </summary>
        public virtual void ProcessDateStampDataSource()
        {
            DateVariable dateVar = null;

            ConvertedData = string.Empty;
            if (!IsDeviceDateFormat && DateStampVariable.IsFiscalDateFormat(Context, DateFormat))
            {
                // create date stamp with no offset
                dateVar = new FiscalDateVariable(Context, DateFormat, DateOffset, OffsetUnitType, ObjectName);
                ProcessVarSettings(dateVar.VariableSettings, LvTextData);
            }
            else
            {
                dateVar = new DateStampVariable(Context, DateFormat, DateOffset, OffsetUnitType, CustomDateFileName, IsDeviceDateFormat, ObjectName);
                var dsVar = dateVar as DateStampVariable;
                // A custom format whose file is missing is reported as an error, but the variable
                // is still created.
                if (dsVar.IsCustomDateFormat && (!File.Exists(CustomDateFileName)))
                {
                    Context.Report.AddMessage(MessageSeverity.Error, MessageID.DateCustomDateFileNotFound,
                        CustomDateFileName);
                }
            }

            // create the date variable
            dateVar.IncludeInLogFile = IsLogging;
            ConvertedVariableName = dateVar.CreateDateVariable();
        }

        /// <summary>
        /// Creates the time variable first and then warns about AM/PM differences when UseAmPm is
        /// set; the warning does not change the variable.
        /// </summary>
        public virtual void ProcessTimeStampDataSource()
        {
            DateVariable dateVar = new TimeStampVariable(Context, TimeFormat, TimeOffset, OffsetUnitType, ObjectName, this.IsDeviceDateFormat);
            ConvertedData = string.Empty;

            // create the date variable
            dateVar.IncludeInLogFile = IsLogging;
            ConvertedVariableName = dateVar.CreateDateVariable();
            if (this.UseAmPm)
            {
                Context.Report.AddMessage(MessageSeverity.Warning, MessageID.TimeStampAmPmDifference);
            }
        }

        /// <summary>
        /// The serial file name may be renamed for copying. ProcessVarSettings runs after
        /// CreateFromSerialFile and reads the variable's own Value, so it sees whatever value that
        /// call left there.
        /// </summary>
        public virtual void ProcessSerialFileDataSource()
        {
            ConvertedData = string.Empty;
            var sNewSerialFileName = GetCorrectExtFileName(SerialFileName);
            var convertedVar = new FreeVariable(Context, ObjectName);
            ConvertedVariableName = convertedVar.CreateFromSerialFile(sNewSerialFileName);
            ProcessVarSettings(convertedVar.VariableSettings, convertedVar.VariableSettings.Value);
        }

        /// <summary>
        /// Renames only in CopyWithNewName mode, and only when a dependent-file name is known for
        /// the base name; the extension is kept. Example: for "serial.txt", a looked-up name N
        /// gives N + ".txt".
        /// </summary>
        private string GetCorrectExtFileName(string srcFileName)
        {
            if (Context.Options.AdvancedOptions.CreationModeForExternalFiles != ExternalFilesCreationMode.CopyWithNewName)
                return srcFileName;

            var destFileName = Path.GetFileNameWithoutExtension(srcFileName);
            var fileExtension = Path.GetExtension(srcFileName);

            if (!string.IsNullOrEmpty(DependentFileCopy.GetCorrectDependentFileName(destFileName)))
            {
                destFileName = DependentFileCopy.GetCorrectDependentFileName(destFileName);
                return string.Format(@"{0}{1}", destFileName, fileExtension);
            }
            return srcFileName;
        }

        /// <summary>
        /// Builds a formula from the shift-code file. It reads the INI-style sections, takes
        /// "strlen" from [params] as the pad length (default 10), and joins every [items] value
        /// with '|'.
        /// </summary>
        public virtual void ProcessShiftCodeDataSource()
        {
            ConvertedData = string.Empty;

            var convertedVar = new FormulaVariable(Context, ObjectName, true);
            // The counter settings are taken from the loader's current shift-code value for this
            // file name.
            ProcessVarSettings(convertedVar.VariableSettings,
                Context.Loader.GetShiftCodeValue(Path.GetFileName(ShiftCodeFileName)));

            int padLength = 10;
            var bFileExists = File.Exists(ShiftCodeFileName);
            var sbItemString = new StringBuilder();

            if (bFileExists)
            {
                using (var srTemp = new StreamReader(ShiftCodeFileName))
                {
                    string szStr;
                    string szCurrentSection = string.Empty;

                    while ((szStr = srTemp.ReadLine()) != null)
                    {
                        // Only leading blanks are trimmed. A line in brackets switches the current
                        // section, and lines before any section are ignored.
                        szStr = szStr.TrimStart();
                        if (!string.IsNullOrEmpty(szStr))
                        {
                            if (szStr.StartsWith("[") && szStr.EndsWith("]"))
                            {
                                szCurrentSection = szStr.Substring(1, szStr.Length - 2);
                                continue;
                            }

                            // Splits at the first '=' only, so values may contain '='; a line
                            // without '=' counts as an empty value.
                            var splitData = szStr.Split(new[] { '=' }, 2);
                            var val = (splitData.Length > 1) ? splitData[1] : string.Empty;
                            if (String.Compare("params", szCurrentSection, true) == 0)
                            {
                                if (String.Compare(splitData[0], "strlen", true) == 0 && !String.IsNullOrEmpty(val))
                                {
                                    // int.Parse throws if the strlen value is not a number.
                                    padLength = int.Parse(val);
                                }
                            }
                            else if (String.Compare("items", szCurrentSection, true) == 0)
                            {
                                // Example: items "1=06:00-14:00-A" and "2=14:00-22:00-B" give
                                // "06:00-14:00-A|14:00-22:00-B".
                                sbItemString.AppendFormat("{0}{1}", (sbItemString.Length == 0) ? string.Empty : "|",
                                    val);
                            }
                        }
                    }
                }
            }
            else
            {
                Context.Report.AddMessage(MessageSeverity.Error, MessageID.DataSourceFileNotFound,
                    Path.GetFileName(ShiftCodeFileName));
            }

            // With the default pad length, the second argument is ten '0' characters. A missing
            // file still yields the formula, with an empty item list.
            ConvertedVariableName = convertedVar.CreateLinked(string.Format("Trim(ShiftCode(\"{0}\", \"{1}\"))",
                sbItemString, "".PadLeft(padLength, '0')));
        }

        /// <summary>
        /// Same pattern as the serial file: the file name may be renamed, the accumulator variable
        /// is created, and then its own Value runs through ProcessVarSettings.
        /// </summary>
        public virtual void ProcessACMFileDataSource()
        {
            ConvertedData = string.Empty;

            var convertedVar = new FreeVariable(Context, ObjectName) { ClearAfterPrinting = ClearAfterPrint };
            var newAccumName = GetCorrectExtFileName(AccumulatorFileOfDataSource);
            ConvertedVariableName = convertedVar.CreateFreeForAccumulator(newAccumName);
            ProcessVarSettings(convertedVar.VariableSettings, convertedVar.VariableSettings.Value);
        }

        /// <summary>
        /// Creates a pick-list form variable; the required flag is set on the input settings after
        /// creation.
        /// </summary>
        public virtual void ProcessPickListDataSource()
        {
            ConvertedData = string.Empty;
            var formVar = new FormVariable(Context, ObjectName) { RestoreAfterPrinting = ClearAfterPrint };
            ProcessVarSettings(formVar.VariableSettings, LvTextData);

            ConvertedVariableName = formVar.CreateFormVariableForPickList(PickListFileName, Prompt, LvTextData);
            formVar.VariableSettings.Input.MandatoryField = IsFieldRequired;
        }

        public virtual void ProcessCommWatchDataSource()
        {
            // In this mode comm watch is reported as unsupported and the object is handled as
            // fixed data instead.
            if (ConverterConfig.IsLabelViewMode == true)
            {
                Context.Report.AddMessage(MessageSeverity.Error, MessageID.CommWatchNotSupported, ObjectName);
                ProcessFixedDataSource();
                return;
            }

            Context.Report.AddMessage(MessageSeverity.Warning, MessageID.CommWatchToPortWatch);
            ConvertedData = string.Empty;

            // Create free form variable
            var convertedVar = new FreeVariable(Context, ObjectName);

            // Create global variables for free variable
            ConvertedVariableName = convertedVar.CreateCommWatch(CommWatchFileName, IsRepeatPrompt);
        }

        /// <summary>
        /// Default answers for subclasses that have no such setting: no repeat prompt, no counting,
        /// no mask, no logging and no leading zeros.
        /// </summary>
        public virtual Boolean IsRepeatPrompt
        {
            get { return false; }
        }

        public virtual Boolean IsIncrementable
        {
            get { return false; }
        }

        public virtual string CustomSpacing
        {
            get { return string.Empty; }
        }

        public virtual Boolean IsAccumLogging
        {
            get { return false; }
        }

        public virtual Boolean IsLogging
        {
            get { return false; }
        }

        public virtual short LeedingZerosCount
        {
            get { return 0; }
        }

        /// <summary>
        /// Set by other code to force ProcessFixedDataSource to create a variable.
        /// </summary>
        public Boolean HasLinkedObjects { get; set; }


        /// <summary>
        /// Must return the counter settings for incrData; the base version throws.
        /// </summary>
        public virtual CounterSettings IncrementSettings(string incrData)
        {
            throw new Exception("Must be overridden");
        }

        /// <summary>
        /// Soft incrementing (isSoftwareInc 1) always uses MaxDataLength; otherwise a positive data
        /// length wins. Example: not soft with length 4 gives 4, and length 0 falls back to
        /// MaxDataLength.
        /// </summary>
        private int GetMaxDataLength(int isSoftwareInc, int valueLength)
        {
            var maxDataLength = MaxDataLength;
            if (isSoftwareInc == 1)
            {
                maxDataLength = MaxDataLength;
            }
            else if (valueLength > 0)
            {
                maxDataLength = valueLength;
            }
            return maxDataLength;
        }

        /// <summary>
        /// Fills increment with base, step, reset and maximum values. The sign of the start data
        /// (incrData) and of the step (incrValue), together with soft or hard incrementing, decide
        /// the reset value.
        /// </summary>
        protected virtual void ProcessIncrementSettings(CounterSettings increment, string incrData, string incrValue,
            int incrRepeat)
        {
            increment.MaxValue = "";
            increment.CarryFromVariableName = "";
            var isSoftwareInc = Context.Loader.IsSoftwareIncrementing();
            var label = Context.Loader.GetLabel();
            var csBase = CounterUtils.CSCounterTypeByValue(incrData, label.increment_method);

            // starting with CODEV 7.X, base hex corresponds to incr strategy hex, not alphanumeric
            if (label.increment_method == 2 && csBase != LvConstants.CSCounterType.BaseHexadecimal &&
                (!IsDataSourceWhenPrinted) && (!IsDataSourceShiftCode))
            {
                Context.Report.AddMessage(MessageSeverity.Warning,
                    MessageID.CounterBaseHexToAlphanumeric);
            }

            // When-printed counters are always decimal and shift-code counters take the widest
            // base among the file's items; all others use the base detected from the data.
            var baseCSType = (IsDataSourceWhenPrinted)
                    ? LvConstants.CSCounterType.BaseDecimal
                    : (IsDataSourceShiftCode ? CSCounterTypeForShiftCode(this, label.increment_method) : csBase);

            if (IsDataSourceWhenPrinted)
            {
                Context.Report.AddMessage(MessageSeverity.Warning,
                    MessageID.CounterBaseChangedToDecimal);
            }

            increment.Base = (int)baseCSType;
            // The step is converted for the chosen base, so it must be chosen first.
            increment.Increment = CounterUtils.ConvertLvIncrementToCs(incrValue, baseCSType);

            // When-printed data has no fixed length, so 0 is passed and GetMaxDataLength falls
            // back to MaxDataLength.
            var valueLength = !IsDataSourceWhenPrinted ? GetIncrementDataLength(incrData, baseCSType) : 0;
            var maxDataLength = GetMaxDataLength(isSoftwareInc, valueLength);

            var sBase = CounterUtils.Sequence(baseCSType);
            // The reset starts as the first symbol of the base sequence, and MaxValue is the last
            // symbol repeated. Example: if the sequence ends in '9' and the length is 4, MaxValue
            // is "9999".
            increment.ResetValue = sBase[0].ToString(CultureInfo.InvariantCulture);
            increment.MaxValue = increment.MaxValue.PadLeft(maxDataLength, sBase[sBase.Length - 1]);

            if (isSoftwareInc == 1)
            {
                //soft
                // reset value now has be the '-' flag if applicable, otherwise zero
                if (baseCSType == LvConstants.CSCounterType.BaseDecimal)
                {
                    // Soft decimal counters reset to "0" unless the data or the step starts with
                    // '-', in which case the reset is the negative maximum, for example "-9999".
                    // Empty data or step gives "0".
                    if (!string.IsNullOrEmpty(incrData) && !string.IsNullOrEmpty(incrValue))
                    {
                        if ((incrData[0] != '-') && (incrValue[0] != '-'))
                        {
                            increment.ResetValue = "0";
                        }
                        else
                        {
                            increment.ResetValue = string.Format("-{0}", increment.MaxValue);
                        }
                    }
                    else
                    {
                        increment.ResetValue = "0";
                    }
                }
            }
            else
            {
                //hard
                if ((string.IsNullOrEmpty(incrData)) || (incrData[0] != '-'))
                {
                    if (incrValue[0] != '-')
                    {
                        //positive
                        increment.ResetValue = sBase[0].ToString(CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        //negative
                        if (Context.Options.AdvancedOptions.OptimizeCountersForPerformance)
                        {
                            // A counter counting down from positive data resets to the printer's
                            // rollover value when counters are optimized; otherwise only decimal
                            // counters reset to the negative maximum.
                            increment.ResetValue = GetCounterRollOverValue();
                            if (Context.Options.AdvancedOptions.WarningOnBehaviorDifferences)
                            {
                                Context.Report.AddMessage(MessageSeverity.Warning,
                                    MessageID.CounterDifferentBehavior);
                            }
                        }
                        else
                        {
                            if (baseCSType == LvConstants.CSCounterType.BaseDecimal)
                            {
                                increment.ResetValue = string.Format("-{0}", increment.MaxValue);
                                if (Context.Options.AdvancedOptions.WarningOnBehaviorDifferences)
                                {
                                    Context.Report.AddMessage(MessageSeverity.Warning,
                                        MessageID.CounterPoorPerfomance);
                                }
                            }
                        }

                    }
                }
                else
                {
                    //Negative
                    if ((string.IsNullOrEmpty(incrValue)) || (incrValue[0] == '-'))
                    {
                        // Negative data with a negative or missing step makes decimal counters
                        // range from the negative maximum up to the first symbol, for example
                        // "-9999" to "0".
                        if (baseCSType == LvConstants.CSCounterType.BaseDecimal)
                        {
                            increment.ResetValue = string.Format("-{0}", increment.MaxValue);
                            increment.MaxValue = sBase[0].ToString(CultureInfo.InvariantCulture);
                        }
                        if (Context.Options.AdvancedOptions.WarningOnBehaviorDifferences)
                        {
                            Context.Report.AddMessage(MessageSeverity.Warning,
                                MessageID.CounterPoorPerfomance);
                        }
                    }
                    else
                    {

                        // Negative data with a positive step resets decimal counters to the
                        // negative maximum; the maximum drops to the first symbol only when
                        // counters are optimized.
                        if (baseCSType == LvConstants.CSCounterType.BaseDecimal)
                        {
                            increment.ResetValue = string.Format("-{0}", increment.MaxValue);
                        }

                        if (Context.Options.AdvancedOptions.OptimizeCountersForPerformance)
                        {
                            if (baseCSType == LvConstants.CSCounterType.BaseDecimal)
                            {
                                increment.MaxValue = sBase[0].ToString(CultureInfo.InvariantCulture);
                            }
                            if (Context.Options.AdvancedOptions.WarningOnBehaviorDifferences)
                            {
                                Context.Report.AddMessage(MessageSeverity.Warning,
                                    MessageID.CounterDifferentBehavior);
                            }
                        }
                        else
                        {
                            if (Context.Options.AdvancedOptions.WarningOnBehaviorDifferences)
                            {
                                Context.Report.AddMessage(MessageSeverity.Warning,
                                    MessageID.CounterPoorPerfomance);
                            }
                        }
                    }
                }
            }

            // Repeat counts above 1 are kept but reported as a behaviour difference.
            increment.Repeat = incrRepeat;
            if (incrRepeat > 1 && Context.Options.AdvancedOptions.WarningOnBehaviorDifferences)
            {
                Context.Report.AddMessage(MessageSeverity.Warning, MessageID.CounterDifferentNumberOfCopies);
            }
        }

        /// <summary>
        /// Counts the data's digits: decimal data has '.' and ',' removed, and a leading '-' is not
        /// counted. Example: "-1,234.5" becomes "-12345", which gives 5.
        /// </summary>
        private int GetIncrementDataLength(string incrData, LvConstants.CSCounterType csBase)
        {
            var incData = incrData;
            if (csBase == LvConstants.CSCounterType.BaseDecimal)
            {
                incData = incData.Replace(".", "");
                incData = incData.Replace(",", "");
            }

            var incrDataLength = incData.Length;
            if ((incrDataLength > 0) && (incData[0] == '-'))
            {
                --incrDataLength;
            }

            return incrDataLength;
        }

        /// <summary>
        /// Looks up "rollovervalue" in the device data for the current printer model and falls back
        /// to "0" when there is no device data, no model entry or an empty value.
        /// </summary>
        private string GetCounterRollOverValue()
        {
            var rolloverVal = "0";
            if (Context.PrinterConverter.CSDeviceData != null)
            {
                DeviceData devData = Context.PrinterConverter.CSDeviceData.GetPrinterModelData(Context.PrinterConverter.UldPrinter.PrinterName);
                if(devData!= null)
                {
                    string rolloverData = devData.GetProperty("rollovervalue", "0");
                    if(!string.IsNullOrEmpty(rolloverData))
                    {
                        rolloverVal = rolloverData;
                    }
                }
            }
            return rolloverVal;
        }

        public virtual int MaxDataLength
        {
            get { return 25; }
        }

        /// <summary>
        /// True only for when-printed and comm-watch sources.
        /// </summary>
        public virtual Boolean IsStrLengthDefined
        {
            get
            {
                switch (TypeDataSource)
                {
                    case LvConstants.LvObjectsDatasources.WHENPRINTED:
                    case LvConstants.LvObjectsDatasources.COMWATCH:
                        {
                            return true;
                        }
                    default:
                        {
                            return false;
                        }
                }
            }
        }

        public override string ObjectName
        {
            get { throw new Exception("Must be overridden"); }
        }

        public virtual string LvTextData
        {
            get { throw new Exception("Must be overridden"); }
        }

        public virtual Boolean ClearAfterPrint
        {
            get { throw new Exception("Must be overridden"); }
        }

        public virtual Boolean UseDataDictionary
        {
            get { return false; }
        }

        public virtual string DataDictionaryFile
        {
            get { throw new Exception("Must be overridden"); }
        }

        public virtual string DataDictionaryField
        {
            get { throw new Exception("Must be overridden"); }
        }

        public virtual string Prompt
        {
            get { throw new Exception("Must be overridden"); }
        }

        public virtual DBData_Object DatabaseSettings
        {
            get { throw new Exception("Must be overridden"); }
        }

        /// <summary>
        /// False only for the plain database source, which is the one whose variable gets no field
        /// length in ProcessDataSource.
        /// </summary>
        public virtual Boolean IsDefinedFieldLength
        {
            get { return TypeDataSource != LvConstants.LvObjectsDatasources.DATABASE; }
        }

        /// <summary>
        /// Asks the loader every time it is read, using the data source type and the database
        /// settings' connection, file and field names.
        /// </summary>
        public virtual int? DatabaseFieldLength
        {
            get
            {
                return Context.Loader.GetDatabaseFieldLength((int)TypeDataSource,
                    DatabaseSettings.ConnectionString,
                    DatabaseSettings.dbfname, DatabaseSettings.outfldname);
            }
        }

        public virtual int DateFormat
        {
            get { throw new Exception("Must be overridden"); }
        }

        public virtual string DateOffset
        {
            get { throw new Exception("Must be overridden"); }
        }

        public virtual string CustomDateFileName
        {
            get { throw new Exception("Must be overridden"); }
        }

        public virtual Boolean IsDeviceDateFormat
        {
            get { throw new Exception("Must be overridden"); }
        }

        public virtual int OffsetUnitType
        {
            get { throw new Exception("Must be overridden"); }
        }

        public virtual int TimeFormat
        {
            get { throw new Exception("Must be overridden"); }
        }

        public virtual string TimeOffset
        {
            get { throw new Exception("Must be overridden"); }
        }

        public virtual string LinkedExpression
        {
            get { throw new Exception("Must be overridden"); }
        }

        public virtual string SerialFileName
        {
            get { throw new Exception("Must be overridden"); }
        }

        public virtual string ShiftCodeFileName
        {
            get { throw new Exception("Must be overridden"); }
        }

        public virtual string AccumulatorFileOfDataSource
        {
            get { throw new Exception("Must be overridden"); }
        }


        private String _acmFileNameToUpdate;
        /// <summary>
        /// The path is built once, from the source accumulator folder plus the loader's name for
        /// BaseObject with ".acm", and cached; later calls return it whatever acmFileName is, and
        /// only an empty argument returns empty.
        /// </summary>
        protected string AccumulatorFileToUpdateFullPathName(string acmFileName)
        {
            if (string.IsNullOrEmpty(acmFileName))
                return string.Empty;
            if (_acmFileNameToUpdate == null)
            {
                _acmFileNameToUpdate = Path.Combine(Context.Options.SourceDirectories.AccumSerialFilePath,
                Context.Loader.GetAcmFileNameToUpdate(BaseObject) + ".acm");
            }
            return _acmFileNameToUpdate;
        }


        public virtual string AccumulatorFileToUpdate
        {
            get
            {
                throw new Exception("Must be overridden");
            }
        }

        public virtual string PickListFileName
        {
            get { throw new Exception("Must be overridden"); }
        }

        public virtual string CommWatchFileName
        {
            get { throw new Exception("Must be overridden"); }
        }

        /// <summary>
        /// By default any incrementable object is a counter.
        /// </summary>
        public virtual Boolean IsCounter
        {
            get { return IsIncrementable; }
        }

        public virtual Boolean IsFieldRequired
        {
            get { return false; }
        }

        public virtual Boolean IsFullLengthOfRequiredField
        {
            get { return false; }
        }

        /// <summary>
        /// True for the DBF, OLE DB and ODBC sources.
        /// </summary>
        public virtual Boolean IsObjectFromDB
        {
            get
            {
                return TypeDataSource == LvConstants.LvObjectsDatasources.DATABASE ||
                       TypeDataSource == LvConstants.LvObjectsDatasources.OLEDB ||
                       TypeDataSource == LvConstants.LvObjectsDatasources.ODBCDB;
            }
        }

        public virtual Boolean IsDataSourceFixed
        {
            get { return TypeDataSource == LvConstants.LvObjectsDatasources.FIXEDDATASOURCE; }
        }

        public virtual Boolean IsDataSourceWhenPrinted
        {
            get { return TypeDataSource == LvConstants.LvObjectsDatasources.WHENPRINTED; }
        }

        public virtual Boolean IsDataSourceCommWatch
        {
            get { return TypeDataSource == LvConstants.LvObjectsDatasources.COMWATCH; }
        }

        public virtual Boolean IsDataSourceLinked
        {
            get { return TypeDataSource == LvConstants.LvObjectsDatasources.LINKED; }
        }

        public virtual Boolean IsDataSourceSerialFile
        {
            get { return TypeDataSource == LvConstants.LvObjectsDatasources.SERIALFILE; }
        }

        public virtual string TimePMStr
        {
            get { return string.Empty; }
        }

        public virtual string TimeAMStr
        {
            get { return string.Empty; }
        }

        public virtual Boolean UseAmPm
        {
            get { return false; }
        }

        /// <summary>
        /// Wraps the data in braces, for example "VAR1" gives "{VAR1}"; empty input gives empty.
        /// Data starting with '{' is returned as is when ConvertedVariableName ends with '}'.
        /// </summary>
        protected string QuoteData(string strData)
        {
            if (string.IsNullOrEmpty(strData))
                return string.Empty;
            // already as a formula, don't wrap around if yet another formula
            // strData could contain '}' because of counter increments. Ex. 'RFTAG:{DOCSTART:?=$COUNTER:{VAR}8D220;{VAR}1;A1'
            // then we need to update it to something like 'RFTAG:{DOCSTART:?=${VAR}8D220;{VAR}1;A1}'
            if (strData.StartsWith(@"{") && ConvertedVariableName.EndsWith("}"))
                return strData;
            return string.Format(@"{{{0}}}", strData);
        }

        protected string ConvertedVariableNameQuoted
        {
            get { return QuoteData(ConvertedVariableName); }
        }

        public virtual Boolean IsDataSourceShiftCode
        {
            get { return TypeDataSource == LvConstants.LvObjectsDatasources.SHIFTCODE; }
        }

        /// <summary>
        /// Parser for shift code, needed for counter calculation
        /// </summary>
        private static Boolean GetShiftCodeItemsFromString(string szOrgStr, out int startHour, out int startMin,
            out int stopHour, out int stopMin, out string sData)
        {
            // Expects "startHour:startMin-stopHour:stopMin-data", with blanks allowed around the
            // numbers. Example: "06:00-14:00-A" gives 6, 0, 14, 0 and "A". It returns false as
            // soon as a separator is missing or a number does not parse.
            startHour = startMin = stopHour = stopMin = 0;
            sData = string.Empty;

            var startPos = 0;

            int colonPos;

            if ((colonPos = szOrgStr.IndexOf(':', startPos)) == -1)
                return false;

            if (!int.TryParse(szOrgStr.Substring(0, colonPos).Trim(), out startHour))
                return false;

            int separatorPos;
            if ((separatorPos = szOrgStr.IndexOf('-', colonPos)) == -1)
                return false;
            if (!int.TryParse(szOrgStr.Substring(colonPos + 1, separatorPos - (colonPos + 1)).Trim(),
                out startMin))
                return false;
            // Each later search starts at the previous separator, so the parts must appear in this
            // order.
            startPos = separatorPos;

            if ((separatorPos = szOrgStr.IndexOf(':', startPos)) == -1)
                return false;
            if (!int.TryParse(szOrgStr.Substring(startPos + 1, separatorPos - (startPos + 1)).Trim(), out stopHour))
                return false;
            startPos = separatorPos;

            if ((separatorPos = szOrgStr.IndexOf('-', startPos)) == -1)
                return false;
            if (!int.TryParse(szOrgStr.Substring(startPos + 1, separatorPos - (startPos + 1)).Trim(), out stopMin))
                return false;
            sData = szOrgStr.Substring(separatorPos + 1).TrimStart();
            return true;
        }

        /// <summary>
        /// Gives the widest counter base needed for the shift-code items by comparing the enum
        /// values. Objects that are not shift-code get alphanumeric.
        /// </summary>
        private static LvConstants.CSCounterType CSCounterTypeForShiftCode(ObjectWithDSConverter shiftCodeObject,
            char incrementMethod)
        {
            if (!shiftCodeObject.IsDataSourceShiftCode)
                return LvConstants.CSCounterType.BaseAlphaNumeric;

            var shiftCodeFileName = shiftCodeObject.ShiftCodeFileName;

            var csBase = LvConstants.CSCounterType.BaseDecimal;
            // A missing file is reported and the base starts at alphanumeric instead of decimal,
            // so items can only raise it from there.
            if (!File.Exists(shiftCodeFileName))
            {
                shiftCodeObject.Context.Report.AddMessage(MessageSeverity.Error, MessageID.DataSourceFileNotFound,
                    Path.GetFileName(shiftCodeFileName));
                csBase = LvConstants.CSCounterType.BaseAlphaNumeric;
            }

            var allItems = LvConverterUtilities.GetIniAllEntriesForSection(shiftCodeFileName, "items");

            foreach (var itemId in allItems)
            {
                if (string.IsNullOrEmpty(itemId))
                    continue;

                var itemString = LvConverterUtilities.GetIniString(shiftCodeFileName, "items", itemId, string.Empty);
                int startHour, startMin, stopHour, stopMin;
                string sData;
                // Items that are empty or cannot be parsed are skipped without a message.
                if (string.IsNullOrEmpty(itemString) || (!GetShiftCodeItemsFromString(itemString, out startHour,
                        out startMin, out stopHour, out stopMin, out sData)))
                {
                    continue;
                }

                var csItemBase = CounterUtils.CSCounterTypeByValue(sData, incrementMethod);
                if (csBase < csItemBase)
                    csBase = csItemBase;
            }

            return csBase;
        }
    }
}
