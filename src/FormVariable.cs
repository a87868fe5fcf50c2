/*
 * Builds form variables, values prompted for at print time, as Imports and adds them to the
 * current document's variable imports. A caller constructs one, may set options such as
 * ClearAfterPrinting, then calls one Create method, which fills VariableSettings, adds it through
 * AddForm and returns its name. Adding a form variable also switches the document's trigger form
 * to between labels. Pick-list variables read an optional .pkl file split into [params] and
 * [items] sections, while data dictionary support only reads a field length or reports that the
 * dictionary is not used.
 */
using Converter; using String = System.String;
using static LvConverter.LvObjects;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace LvConverter
{
    public class FormVariable : CsVariable
    {
        public CounterSettings Counter
        {
            get => VariableSettings.CounterSettings;
            set => VariableSettings.CounterSettings = value;
        }

        public bool IsCounter
        {
            get => VariableSettings.IsCounter;
            set => VariableSettings.IsCounter = value;
        }

        public FormVariable(ConversionContext context, string objectName) : base(context, objectName, true)
        {
            VariableSettings = new Import()
            {
                Type = EnumVariableType.enumVarTypeForm,
                Name = this.Name,
                Input = new Input(),
                Output = new Output(),
                CounterSettings = new CounterSettings()
            };

            SetDefaultOutput(VariableSettings.Output);
        }

        public FormVariable(ConversionContext context, ObjectWithDSConverter obj) : base(context, obj)
        {
            VariableSettings = new Import()
            {
                Type = EnumVariableType.enumVarTypeForm,
                Name = this.Name,
                Input = new Input(),
                Output = new Output(),
                CounterSettings = new CounterSettings()
            };

            SetDefaultOutput(VariableSettings.Output);
        }

        public string CreateFormVariableForWhenprinted(string prompt)
        {
            return CreateFormVariableForWhenprinted(prompt, String.Empty);
        }

        /// <summary>
        /// Sets up a plain prompted value shown in the filler, with no mask or pick list, local
        /// scope and initial value data; a null prompt becomes empty.
        /// </summary>
        public string CreateFormVariableForWhenprinted(string prompt, string data)
        {
            VariableSettings.Input.Prompt = prompt ?? string.Empty;
            VariableSettings.Input.Mask = String.Empty;
            VariableSettings.Input.SkipSpaces = false;
            VariableSettings.Input.UsePickList = false;
            VariableSettings.Input.IsValueFromPickList = false;
            VariableSettings.Input.UpdateAfterPrinting = false;
            VariableSettings.Input.DisplayInFiller = true;
            VariableSettings.Value = data;
            VariableSettings.Global = EnumVariableGlobal.enumVarGlobalLocal;
            VariableSettings.FileName = String.Empty;
            AddForm();
            return VariableSettings.Name;
        }

        /*-------------------------------------------------------------------*/

        public string CreateFormVariableForPickList(string pickFileName, string prompt, string defaultValue)
        {
            // With no pick file name the variable is added as it stands. Otherwise it uses a pick
            // list named in lowercase and, when the .pkl file exists under the pick list path,
            // takes its parameters and items from it.
            if (!String.IsNullOrEmpty(pickFileName))
            {
                VariableSettings.Input.UsePickList = true;
                VariableSettings.Input.IsValueFromPickList = true;
                VariableSettings.Input.PickList = new PickList()
                {
                    Name = pickFileName.ToLower(),
                };

                VariableSettings.Input.DisplayInFiller = true;
                VariableSettings.Input.Prompt = prompt;

                string pklFileName = Path.Combine(Context.Options.SourceDirectories.PickListFilePath, pickFileName.ToLower() + ".pkl");
                // Test if pkl file exists to init format.
                if (File.Exists(pklFileName))
                {
                    string[] pklContent = File.ReadAllLines(pklFileName);
                    int itemsIdx = 0;
                    int paramsIdx = 0;

                    // Order matters: find the section lines, read parameters, make sure Values
                    // exists, then read the items.
                    itemsIdx = GetParamsAndItemsIdx(pklContent, itemsIdx, ref paramsIdx);

                    InitParamsSettings(pklContent, itemsIdx, paramsIdx);
                    AllocateValuesCollectionIfNeeded();
                    InitPickListItems(pklContent, itemsIdx);

                    PickList pk = VariableSettings.Input.PickList;
                    // Overwrites any default= read from the file, so DefaultID always ends as -1
                    // here.
                    pk.DefaultID = -1;

                    // Value and restore value are set only when the file gave at least one item;
                    // the restore value is the first item.
                    if (pk.Values.Count > 0)
                    {
                        if (VariableSettings.Input.RestoreAfterPrinting)
                        {
                            VariableSettings.Input.RestoreToValue = pk.Values[0];
                        }

                        VariableSettings.Value = defaultValue;
                    }

                    pk.IsShared = true;
                    pk.CreationMode = PickList.EnumPickListCreationMode.enumReferenceToDevicesFolder;
                }
            }
            AddForm();

            return VariableSettings.Name;
        }

        /*-------------------------------------------------------------------*/

        public static bool DataDictionaryFieldLenght(string ddFullFilePath, string dataDictionaryField, ref int dataFieldLength)
        {
            // Reads a field length from a data dictionary whose lines look like NAME,length,….
            // Leading spaces are ignored, so "  Qty,12,x" gives 12 for field qty. Returns false
            // when the file is missing or the field is not found before the end of file.
            if (!File.Exists(ddFullFilePath))
            {
                return false;
            }

            using (StreamReader srFile = new StreamReader(ddFullFilePath))
            {
                string readLine;

                // The first empty line ends the search just like the end of file.
                while ((readLine = srFile.ReadLine()) != null && !string.IsNullOrEmpty(readLine))
                {
                    readLine = readLine.TrimStart();
                    // Prefix match ignoring case; the comma must follow the name directly.
                    if (readLine.StartsWith(dataDictionaryField, true, CultureInfo.CurrentUICulture))
                    {
                        int commaIdx = readLine.IndexOf(',', dataDictionaryField.Length); // $FIELDNAME,##, 
                        // No comma (-1), or a longer field's line, e.g. "ABC" for a field named
                        // "AB": the line is another field's.
                        if (commaIdx != dataDictionaryField.Length)
                        {
                            continue;
                        }
                        // The length runs to the next comma or the end of the line and must be an
                        // integer; anything else throws FormatException.
                        int endIdx = readLine.IndexOf(',', commaIdx + 1);
                        dataFieldLength = int.Parse(endIdx < 0 ? readLine.Substring(commaIdx + 1) : readLine.Substring(commaIdx + 1, endIdx - commaIdx - 1));
                        return true;
                    }
                }
            }
            return false;
        }

        /*-------------------------------------------------------------------*/

        public string CreateFormVariableForDataDictionary(string ddFullFilePath, string dataDictionaryField, string data)
        {
            // A missing file is only reported; the variable is still created with the field name
            // as prompt and data as value, and the dictionary is never read.
            if (!File.Exists(ddFullFilePath))
            {
                Context.Report.AddMessage(MessageSeverity.Error, MessageID.DataSourceFileNotFound, ddFullFilePath);
            }

            CreateFormVariableForWhenprinted(dataDictionaryField, data);

            Context.Report.AddMessage(MessageSeverity.Warning, MessageID.DataDictionaryFileWouldNotBeUsed,
                System.IO.Path.GetFileName(ddFullFilePath), VariableSettings.Name);

            return VariableSettings.Name;
        }

        /*-------------------------------------------------------------------*/

        protected override string TypeName
        {
            get { return ConverterConfig.IsLabelViewMode ? "WhenPrinted" : "Form"; }
        }

        /*-------------------------------------------------------------------*/

        public bool ClearAfterPrinting
        {
            get { return VariableSettings.Input.ClearAfterPrinting; }
            set { VariableSettings.Input.ClearAfterPrinting = value; }
        }

        public bool RestoreAfterPrinting
        {
            get { return VariableSettings.Input.RestoreAfterPrinting; }
            set { VariableSettings.Input.RestoreAfterPrinting = value; }
        }

        /// <summary>
        /// Uses the object name when the option is on, else a valid unique name made from a
        /// non-blank prompt, else the base naming.
        /// </summary>
        protected override string CreateVariableName(ObjectWithDSConverter obj)
        {
            string variableName = string.Empty;
            if (obj != null)
            {
                if (Context.Options.AdvancedOptions.FormVarialbeNameSimilarToObject)
                {
                    variableName = obj.ObjectName;
                }
                else if (obj.Prompt.Trim().Length > 0)
                {
                    variableName = MakeVariableNameValid(obj.Prompt);
                    variableName = MakeVariableNameUnique(Context, variableName);
                }
                else
                {
                    variableName = base.CreateVariableName(obj);
                }
            }
            else
            {
                variableName = base.CreateVariableName(obj);
            }

            return variableName;
        }

        //-------------------------------------------------

        void SetTriggerFormForWhenPrinted()
        {
            // Every form variable added needs the trigger form to be between labels.
            if (Context.Document.General.TriggerForm != TriggerForm.between_labels)
            {
                Context.Document.General.TriggerForm = TriggerForm.between_labels;
            }
        }

        //--------------------------------------------------

        void AllocateValuesCollectionIfNeeded()
        {
            if (VariableSettings.Input.PickList.Values == null)
            {
                VariableSettings.Input.PickList.Values = new List<string>();
            }
        }

        //-------------------------------------------------

        void InitPickListItems(string[] pklFileContent, int itemsIdx)
        {
            // Items must read i0=, i1=, … in order. The counter advances on every line, matched or
            // not, so i0=A, a blank line, i2=C keeps A and C. The key text is removed from each
            // matched line to leave the value.
            int i = 0;

            // Skips the [items] line itself.
            itemsIdx++;
            for (; itemsIdx < pklFileContent.Length; itemsIdx++)
            {
                string strItemTest = String.Format("i{0}=", i++);
                if (pklFileContent[itemsIdx].Contains(strItemTest))
                {
                    VariableSettings.Input.PickList.Values.Add(pklFileContent[itemsIdx].Replace(strItemTest, String.Empty));
                }
            }
        }

        //-------------------------------------------------

        void InitParamsSettings(string[] pklFileContent, int itemsIdx, int paramsIdx)
        {
            // Reads the lines between [params] and [items]. force= sets IsValueFromPickList when
            // nonzero, default= sets DefaultID and strlen= sets the output max length, while
            // allow= and autodropdown= are ignored. Non-integer values make Convert.ToInt32 throw.
            VariableSettings.Input.PickList.DefaultID = -1;

            paramsIdx++;
            for (; paramsIdx < itemsIdx; paramsIdx++)
            {
                if (pklFileContent[paramsIdx].Contains("force="))
                {
                    int intForce = Convert.ToInt32(pklFileContent[paramsIdx].Replace("force=", String.Empty));
                    VariableSettings.Input.IsValueFromPickList = !(intForce == 0);
                }
                else if (pklFileContent[paramsIdx].Contains("allow=")) { }
                else if (pklFileContent[paramsIdx].Contains("autodropdown=")) { }
                else if (pklFileContent[paramsIdx].Contains("default="))
                {
                    VariableSettings.Input.PickList.DefaultID = Convert.ToInt32(pklFileContent[paramsIdx].Replace("default=", String.Empty));
                }
                else if (pklFileContent[paramsIdx].Contains("strlen="))
                {
                    VariableSettings.Output.MaxLength = Convert.ToInt32(pklFileContent[paramsIdx].Replace("strlen=", String.Empty));
                }
            }
        }

        //-------------------------------------------------

        int GetParamsAndItemsIdx(string[] pklFileContent, int itemsIdx, ref int paramsIdx)
        {
            // Returns the index of the [items] line, or the line count when absent. paramsIdx gets
            // the index of the [params] line and stays 0 when there is none; section lines must
            // match exactly.
            foreach (string strLine in pklFileContent)
            {
                if (strLine == "[params]")
                {
                    paramsIdx = itemsIdx;
                }
                if (strLine == "[items]")
                {
                    break;
                }
                itemsIdx++;
            }
            return itemsIdx;
        }

        //-------------------------------------------------

        void AddForm()
        {
            // Without a document nothing is added and the trigger form is left unchanged, though
            // callers still return the name.
            if (ImportCollection != null)
            {
                ImportCollection.Add(VariableSettings);
                SetTriggerFormForWhenPrinted();
            }
        }

        //-------------------------------------------------

        public ImportCollection ImportCollection
        {
            // Null when the context has no document, which turns AddForm into a no-op.
            get { return Context.Document == null ? null : Context.Document.Variables.Imports; }
        }
    }
}
