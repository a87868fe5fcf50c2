/*
 * Creates free, non-prompted variables whose value comes from a data file, an accumulator or
 * serial file, a port watch definition or a literal, and adds each as an Import to the document.
 * File sources are checked and reported when missing, copied into the destination data folder when
 * the options say so, then read as the value with global-to-file scope. Port watch files are
 * copied to the devices folder under a name chosen by the external-files creation mode. Those
 * names are tracked in a static list shared by all instances, and each Create method returns the
 * variable name.
 */
using Converter;
using System.Collections.Generic;
using System.IO;

namespace LvConverter
{
    public class FreeVariable : CsVariable
    {
        public FreeVariable(ConversionContext context, string objectName) : base(context, objectName, true)
        {
            VariableSettings = new Import()
            {
                Type = EnumVariableType.enumVarTypeFree,
                Name = this.Name,
                Input = new Input(),
                Output = new Output(),
                CounterSettings = new CounterSettings()
            };

            SetDefaultOutput(VariableSettings.Output);
        }

        /// <summary>
        /// A missing file is reported but processing continues; FileUtils handles copying and
        /// reading of the absent file.
        /// </summary>
        public string CreateFromFile(string fileName)
        {
            // Verify if fileName is accessible/exist.
            bool fileExistsInSourceDir = File.Exists(fileName);
            if (!fileExistsInSourceDir)
            {
                Context.Report.AddMessage(MessageSeverity.Error, MessageID.DataSourceFileNotFound, fileName);
            }

            // copy the file into the DATA
            string pathOfDuplicatedFile = fileName;
            if (Context.Options.SourceDirectories.CopyExternalFiles)
            {
                pathOfDuplicatedFile = FileUtils.CopyFileToDirectory(Context, fileName, Context.Options.DestinationDirectories.DataPath, fileExistsInSourceDir);
            }

            VariableSettings.Name = Name;
            DoBasicInitialization();
            // Global to file: FileName holds the path used and Value the content read from it now.
            VariableSettings.Global = EnumVariableGlobal.enumVarGlobalToFile;
            VariableSettings.FileName = pathOfDuplicatedFile;
            VariableSettings.Value = FileUtils.ReadFile(pathOfDuplicatedFile);
            AddFree();
            return VariableSettings.Name;
        }

        public string CreateFreeForAccumulator(string acmFileName)
        {
            // Verify if fileName is accessible/exist.
            bool fileExistsInSourceDir = File.Exists(acmFileName);
            if (!fileExistsInSourceDir)
            {
                Context.Report.AddMessage(MessageSeverity.Error, MessageID.DataSourceFileNotFound, acmFileName);
            }

            // Accumulator values show decimals and use no thousands separator.
            VariableSettings.Output.DisplayDecimal = true;
            VariableSettings.Output.ThousandSeparator = string.Empty;

            // copy the file into the DATA
            string pathOfDuplicatedFile = acmFileName;
            if (Context.Options.SourceDirectories.CopyExternalFiles)
            {
                pathOfDuplicatedFile = FileUtils.CopyFileToDirectory(Context, acmFileName, Context.Options.DestinationDirectories.DataPath, fileExistsInSourceDir);
            }

            InitFreeFromFile(pathOfDuplicatedFile, false);

            // if acc value contains the character MX6, remove it because it was used to manage acm14 difference,
            // but for acm16 it was removed.
            VariableSettings.Value = VariableSettings.Value.Contains("MX6") ? VariableSettings.Value.Replace("MX6", "") : VariableSettings.Value;

            AddFree();
            return VariableSettings.Name;
        }

        public string CreateFromSerialFile(string serialName)
        {
            // Verify if fileName is accessible/exist.
            bool fileExistsInSourceDir = File.Exists(serialName);
            if (!fileExistsInSourceDir)
            {
                Context.Report.AddMessage(MessageSeverity.Error, MessageID.DataSourceFileNotFound, serialName);
            }

            // copy file into DATA directory.
            string pathOfDuplicatedFile = serialName;
            if (Context.Options.SourceDirectories.CopyExternalFiles)
            {
                pathOfDuplicatedFile = FileUtils.CopyFileToDirectory(Context, serialName, Context.Options.DestinationDirectories.DataPath, fileExistsInSourceDir);
            }

            InitFreeSharedForSerialFile(pathOfDuplicatedFile, false);

            AddFree();
            return VariableSettings.Name;
        }

        /// <summary>
        /// Copies the named .cmw from the comwatch path to the devices path. If a file of that name
        /// is already there, OverWrite keeps the path and CopyWithNewName searches for another one,
        /// and in both cases the copy overwrites the target.
        /// </summary>
        public string CreateCommWatch(string commWatchName, bool lvRepeatPrompt)
        {
            // copy the file to device directory...
            if (cmwFiles == null)
            {
                cmwFiles = new List<string>();
            }
            string cmwSrcFullPath = Path.Combine(Context.Options.SourceDirectories.ComwatchFilePath, string.Format("{0}.cmw", commWatchName));
            string destCmwFilePath = Path.Combine(Context.Options.DestinationDirectories.DevicesPath, string.Format("{0}.cmw", commWatchName));
            if (!File.Exists(destCmwFilePath))
            {
                File.Copy(cmwSrcFullPath, destCmwFilePath);
            }
            else
            {
                ExternalFilesCreationMode creationMode = this.Context.Options.AdvancedOptions.CreationModeForExternalFiles;
                if (ExternalFilesCreationMode.OverWrite == creationMode)
                {
                    // overwrite
                }
                else if (ExternalFilesCreationMode.CopyWithNewName == creationMode)
                {
                    int index = 0;
                    // For example, for Scan with Scan0 and Scan1 present and not created in this
                    // process, the target becomes Scan2.cmw. If Scan0 was created earlier in this
                    // process, it is reused and overwritten.
                    string nextFileName = string.Format("{0}{1}", commWatchName, index);
                    destCmwFilePath = Path.Combine(Context.Options.DestinationDirectories.DevicesPath, string.Format("{0}.cmw", nextFileName));
                    while (File.Exists(destCmwFilePath))
                    {
                        if (cmwFiles.Contains(nextFileName.ToUpper()))
                        {
                            break;
                        }
                        nextFileName = string.Format("{0}{1}", commWatchName, ++index);
                        destCmwFilePath = Path.Combine(Context.Options.DestinationDirectories.DevicesPath, string.Format("{0}.cmw", nextFileName));
                    }
                    if (!cmwFiles.Contains(nextFileName.ToUpper()))
                    {
                        cmwFiles.Add(nextFileName.ToUpper());
                    }
                }
                if (!string.IsNullOrEmpty(destCmwFilePath))
                {
                    File.Copy(cmwSrcFullPath, destCmwFilePath, true);
                }
            }

            if (!File.Exists(cmwSrcFullPath))
            {
                throw new FileNotFoundException();
            }
            // The source repeat-prompt flag is stored inverted in the target setting.
            bool csRepeatPrompt = !lvRepeatPrompt;
            // Results may vary due to the RepeatPrompt option being ignore in CodeSoft comwatchs
            this.Context.Report.AddMessage(MessageSeverity.Warning, MessageID.CommWatchRepeatPromptDifferences, ConverterConfig.SimpleHostProductName);
            InitFreePortWatch(destCmwFilePath, csRepeatPrompt);
            AddFree();
            return VariableSettings.Name;
        }

        public string CreateFreeLocal(string value, string nameVariable)
        {
            VariableSettings.Name = nameVariable;
            return CreateFreeLocal(value);
        }

        public string CreateFreeLocal(string value)
        {
            InitFreeLocal();
            VariableSettings.Value = value;
            AddFree();
            return VariableSettings.Name;
        }

        protected override string TypeName
        {
            get { return ConverterConfig.IsLabelViewMode ? "Advanced" : "Free"; }
        }

        /*-------------------------------------------------------------------*/

        public bool ClearAfterPrinting
        {
            get { return VariableSettings.Input.ClearAfterPrinting; }
            set { VariableSettings.Input.ClearAfterPrinting = value; }
        }

        /// <summary>
        /// Creates Input and Output only when missing; a newly created Output also gets default
        /// output settings.
        /// </summary>
        void DoBasicInitialization()
        {
            if (VariableSettings.Input == null)
            {
                VariableSettings.Input = new Input();
            }
            if (VariableSettings.Output == null)
            {
                VariableSettings.Output = new Output();
                SetDefaultOutput(VariableSettings.Output);
            }
        }

        /// <summary>
        /// Port watch variables are global to sheet, unlike the file-based ones, which are global
        /// to file.
        /// </summary>
        void InitFreePortWatch(string fName, bool csRepeatPrompt)
        {
            DoBasicPluginInitialization();

            VariableSettings.Global = EnumVariableGlobal.enumVarGlobalToSheet;
            VariableSettings.IsPortWatch = true;
            VariableSettings.FileName = fName;

            VariableSettings.Input.RepeatPrompt = csRepeatPrompt;
        }

        void DoBasicPluginInitialization()
        {
            DoBasicInitialization();

            if (VariableSettings.CounterSettings == null)
            {
                VariableSettings.CounterSettings = new CounterSettings();
            }
        }

        /// <summary>
        /// Same as a file source: the file's current content becomes the value.
        /// </summary>
        void InitFreeFromFile(string fName, bool isCounter)
        {
            DoBasicInitialization();

            if (VariableSettings.CounterSettings == null)
            {
                VariableSettings.CounterSettings = new CounterSettings();
            }

            VariableSettings.Global = EnumVariableGlobal.enumVarGlobalToFile;
            VariableSettings.FileName = fName;
            VariableSettings.Value = FileUtils.ReadFile(fName);
        }

        void InitFreeSharedForSerialFile(string fName, bool isCounter)
        {
            DoBasicInitialization();

            if (VariableSettings.CounterSettings == null)
            {
                VariableSettings.CounterSettings = new CounterSettings();
            }

            VariableSettings.Global = EnumVariableGlobal.enumVarGlobalToFile;
            VariableSettings.FileName = fName;
            // Remove the "MX6" because it was used to manage a difference between Acm14 and Acm16.
            // If the string is found is because you are importing an Acm14.
            string importedValue = FileUtils.ReadFile(fName);
            VariableSettings.Value = importedValue.Contains("MX6") ? importedValue.Replace("MX6", "") : importedValue;
        }

        void InitFreeLocal()
        {
            DoBasicInitialization();

            if (VariableSettings.CounterSettings == null)
            {
                VariableSettings.CounterSettings = new CounterSettings();
            }

            VariableSettings.Global = EnumVariableGlobal.enumVarGlobalLocal;
        }

        /// <summary>
        /// Creates the Variables container if absent; with no document nothing is added.
        /// </summary>
        void AddFree()
        {
            if (Context.Document != null)
            {
                if (Context.Document.Variables == null)
                {
                    Context.Document.Variables = new Variables();
                }
                
                Context.Document.Variables.Imports.Add(VariableSettings);
            }
        }
        /// <summary>
        /// Static, so port watch copy names stay known across all FreeVariable instances in the
        /// process; names are stored upper-case.
        /// </summary>
        static List<string> cmwFiles = new List<string>();
    }
}
