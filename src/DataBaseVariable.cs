/*
 * Turns one database-bound label object into document variables. CreateDataBase finds or adds the
 * shared Database entry for the subclass's connection, then extends its SELECT text with the key
 * and output fields through UpdateQueryString. It also registers an Import named after the output
 * field. Linked objects also get a TableLookup whose search field is a variable built from
 * FieldValue, and custom SQL has its {prompt|default} markers replaced by form variables. When
 * counters, masks, padding or logging are set, the final name is wrapped in a linked formula
 * variable; subclasses supply the connection string, technology and connection name.
 */
using Converter; using String = System.String;
using static LvConverter.LvObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace LvConverter
{
    public abstract class DataBaseVariable : CsVariable
    {
        /// <summary>
        /// Supplied by subclasses; with Technology and ConnectionName it decides which Database
        /// entry of the document is reused or created.
        /// </summary>
        protected abstract string ConnectionString { get; }
        protected abstract global::Converter.Database.ConnectionTechnology Technology { get; }
        protected abstract string ConnectionName { get; }

        /// <summary>
        /// In linked mode this is the object name or expression turned into the lookup's search
        /// variable; otherwise it becomes the new Import's initial value unless it is the alphabet
        /// placeholder.
        /// </summary>
        public virtual string FieldValue { get; set; }

        /// <summary>
        /// Characters whose presence in a table name makes FieldHasBadChars report it, among them
        /// space, dot, brackets, quotes and arithmetic signs.
        /// </summary>
        const string BADCHARSINFIELD = ". ()#@$~\'-=^*,;:&{}|\\°Ј¤%µ?/§І+\"Ё";
        /// <summary>
        /// Detects the placeholder made of A to Z repeated and cut to the value's length. For
        /// example, a 30-character value must equal the alphabet followed by ABCD. The comparison
        /// is case-sensitive, and null or empty input returns false.
        /// </summary>
        public virtual bool FieldHasDefaultValue(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }

            const string DEFAULTLVVALUE = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            StringBuilder repeatedAlphabet = new StringBuilder(value.Length);
            // Whole repetitions: for length 30, 30 / 26 gives one full alphabet.
            for (int i = 0; i < value.Length / DEFAULTLVVALUE.Length; i++)
            {
                repeatedAlphabet.Append(DEFAULTLVVALUE);
            }

            // Leftover letters: 30 % 26 = 4, so ABCD completes the expected text.
            int rest = value.Length % DEFAULTLVVALUE.Length;
            if (rest > 0)
            {
                repeatedAlphabet.Append(DEFAULTLVVALUE.Substring(0, rest));
            }

            return string.Compare(repeatedAlphabet.ToString(), value) == 0;
        }

        public virtual string Prompt { get; set; }

        /// <summary>
        /// True as soon as any length was given, zero included.
        /// </summary>
        public virtual bool IsDefinedFieldLength { get { return _fieldLength != null; } }

        private int? _fieldLength;

        public virtual int? FieldLength
        {
            get { return this._fieldLength; }
            set { this._fieldLength = value; }
        }

        /// <summary>
        /// Starts empty so OutputField and KeyFieldName fall back to DbDataObject until
        /// SpecificKeyFieldName is set.
        /// </summary>
        private string _specificDbKeyfieldName = string.Empty;
        

        /// <summary>
        /// Builds a DB-typed Import with default output and keeps the object data; FieldLength
        /// stays null, so CreateDataBase forces no MaxLength.
        /// </summary>
        protected DataBaseVariable(ConversionContext context, DBData_Object stDb, string objectName) : base(context, objectName, true)
        {
            VariableSettings = new Import()
            {
                Type = EnumVariableType.enumVarTypeDb,
                Name = this.Name,
                Input = new Input(),
                Output = new Output(),
                CounterSettings = new CounterSettings()
            };

            SetDefaultOutput(VariableSettings.Output);

            this.DbDataObject = stDb;
        }
        
        /// <summary>
        /// Same as the other constructor but records a length, which CreateDataBase copies into
        /// Output.MaxLength when it creates the Import.
        /// </summary>
        protected DataBaseVariable(ConversionContext context, DBData_Object stDb, int? fieldLength, string objectName) : base(context, objectName, true)
        {
            VariableSettings = new Import()
            {
                Type = EnumVariableType.enumVarTypeDb,
                Name = this.Name,
                Input = new Input(),
                Output = new Output(),
                CounterSettings = new CounterSettings()
            };

            SetDefaultOutput(VariableSettings.Output);

            this.DbDataObject = stDb;
            this.FieldLength = fieldLength;
        }

        /// <summary>
        /// Returns the name other code should reference. This is OutputField, then the lookup name
        /// when linked, then a formula variable name when output settings need one. Name is
        /// overwritten at each stage, so the order of the steps decides the result.
        /// </summary>
        public virtual string CreateDataBase()
        {
            // Match is by connection name ignoring case plus equal technology; SingleOrDefault
            // throws if two entries match.
            global::Converter.Database converterDb = Context.Document.Databases.SingleOrDefault(db => string.Compare(db.Name, this.ConnectionName, true) == 0 && db.Technology == this.Technology);
            if (converterDb == null)
            {
                //Create Database
                converterDb = new global::Converter.Database()
                {
                    CreationMode = Context.Options.AdvancedOptions.DataBaseCreationMode,
                    Name = ConnectionName,
                    ConnectionString = ConnectionString,
                    Technology = Technology
                };

                // Runs only for a new entry, before it is added to the document's database list.
                InitDataBaseProperties();
                UpdateDataBaseCollection(converterDb);
            }

            // Set whether the entry was reused or just created.
            converterDb.State = Database.EnumState.enumSelectedInFilter;

            // Only ever switches custom SQL on; an entry already marked custom stays so even for a
            // non-custom object.
            if (IsCustomSql)
            {
                converterDb.IsCustomSQL = IsCustomSql;
            }


            //generate SQL for Given Database
            if (!converterDb.IsCustomSQL)
            {
                // The key field is merged first so it lands at the head of SELECT and in ORDER BY,
                // then the output field is appended. A custom SQL entry skips this because its
                // query is replaced further down.
                if (!string.IsNullOrEmpty(KeyFieldName)) //if Key data
                {
                    converterDb.QueryString = UpdateQueryString(converterDb.QueryString, KeyFieldName, TableName, SchemaName, true);
                }
                converterDb.QueryString = UpdateQueryString(converterDb.QueryString, OutputField, TableName, SchemaName, false);

                // Only reports the name; the query has already been generated with it.
                if (FieldHasBadChars(TableName))
                {
                    Context.Report.AddMessage(MessageSeverity.Warning, MessageID.DbTableNameUnsupported, TableName, ConverterConfig.SimpleHostProductName);
                }
            }


            //Create TableLookup
            Import linkedDBVariable = Context.Document.Variables.Imports[OutputField];
            // Any of these settings needs a separate formula variable to carry them. In that case
            // the DB Import is created bare with default output, instead of reusing
            // VariableSettings.
            bool needVsForOutput =
                VariableSettings.IsCounter ||
                VariableSettings.Input.UpdateAfterPrinting ||
                VariableSettings.Input.DisplayInFiller ||
                !string.IsNullOrEmpty(VariableSettings.Output.AccumulatorFile) ||
                VariableSettings.Output.IncludeInLogFile ||
                !string.IsNullOrEmpty(VariableSettings.Output.OutputMask) ||
                VariableSettings.Output.PadLength != 0;

            // An Import already registered under the output field is reused untouched; only a new
            // one gets the length, name and value below.
            if (linkedDBVariable == null)
            {
                if (needVsForOutput)
                {
                    linkedDBVariable = new Import()
                    {
                        Output = new Output(),
                        Input = new Input(),
                        CounterSettings = new CounterSettings()
                    };

                    linkedDBVariable.IsCounter = false;
                    linkedDBVariable.Input.DisplayInFiller = false;
                    SetDefaultOutput(linkedDBVariable.Output);
                }
                else
                {
                    // With no special output needs, this object's own settings become the document
                    // Import.
                    linkedDBVariable = VariableSettings;
                }


                if (FieldLength.HasValue)
                {
                    linkedDBVariable.Output.MaxLength = FieldLength.Value;
                }

                linkedDBVariable.Type = EnumVariableType.enumVarTypeDb;
                linkedDBVariable.Global = EnumVariableGlobal.enumVarGlobalLocal;
                linkedDBVariable.Name = OutputField;
                // Linked variables get their value through the lookup, and the alphabet
                // placeholder counts as no value, so both leave the Import empty.
                linkedDBVariable.Value = (IsLinked || FieldHasDefaultValue(FieldValue)) ? string.Empty : FieldValue;

                linkedDBVariable.Input.SkipSpaces = true;

                Context.Document.Variables.Imports.Add(linkedDBVariable);
            }

            // Name should be set to OutputField in some cases:
            Name = OutputField;

            if (IsCustomSql)
            {
                // Runs after the Import is added; the whole query is replaced by the custom SQL
                // with its prompt markers resolved.
                converterDb.QueryString = GetQueryStringForWhenPrinted(DbDataObject.CustSQLStr);
            }

            // The lookup searches KeyFieldName in the table using the variable built from
            // FieldValue, and takes over this object's output and counter settings.
            if (IsLinked)
            {
                TableLookup tableLookup = new TableLookup();

                tableLookup.DatabaseSource = ConnectionName;
                tableLookup.TableName = TableName;
       
                tableLookup.CounterSettings = VariableSettings.CounterSettings;
                tableLookup.Output = VariableSettings.Output;
                tableLookup.IsCounter = VariableSettings.IsCounter;

                tableLookup.Name = "KeyField_" + OutputField;
                tableLookup.OutputField = OutputField;
                // OLEDBVariable instances map to OLEDB; every other subclass is recorded as ODBC.
                tableLookup.DatabaseType = this is OLEDBVariable ? TableLookup.EnumDatabaseType.enumDB_OLEDB : TableLookup.EnumDatabaseType.enumDB_ODBC;


                string searchVariableName;
                // When FieldValue is neither an object name nor a parsable expression, an error is
                // reported and the lookup is still added, without search fields.
                if (CreateVariableForKeyField(FieldValue, out searchVariableName))
                {
                    tableLookup.SearchFields = new List<SearchField>() {
                        new SearchField() { TableField = KeyFieldName, VariableName = searchVariableName }
                    };
                }
                else
                {
                    Context.Report.AddMessage(MessageSeverity.Error, MessageID.DbFieldInvalidExpression, FieldValue);
                }

                Context.Document.Variables.TableLookups.Add(tableLookup);

                // From here the variable is referenced through the lookup, e.g. KeyField_PRICE for
                // output field PRICE.
                Name = tableLookup.Name;
            }

            if (needVsForOutput)
            {
                // Names with spaces or operator characters are braced, e.g. KeyField_A B becomes
                // {KeyField_A B}, so the formula reads them as one name.
                if (Name.IndexOfAny(new char[] {' ', '+', '-', '*', '/', '\\', '#', '&', '~'}) != -1)
                {
                    Name = string.Format("{{{0}}}", Name);
                }
                // The formula copies this object's input, output and counter settings, so they
                // take effect on the formula and not on the bare DB Import.
                FormulaVariable formula = new FormulaVariable(Context, ObjectName, true)
                {
                    VariableSettings = 
                    {
                        FileName = VariableSettings.FileName,
                        Input = VariableSettings.Input,
                        Output = VariableSettings.Output,
                        CounterSettings = VariableSettings.CounterSettings,
                        IsCounter = VariableSettings.IsCounter
                    }
                };

                Name = formula.CreateLinked(Name);
            }

            return Name;
        }


        protected override string TypeName
        {
            get { return "Database"; }
        }

        /// <summary>
        /// Returns true on the first listed character found anywhere in the name; a null name
        /// throws.
        /// </summary>
        protected static bool FieldHasBadChars(string strField)
        {
            string strBadChars = BADCHARSINFIELD;

            for (int i = 0; i < strBadChars.Length; i++)
            {
                char ch = strBadChars[i];
                if (strField.Contains(ch))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Builds or extends a simple SELECT … FROM … [ORDER BY …] text by plain string search, not
        /// by parsing SQL. With a schema, table T in schema S uses alias [T_S], FROM item [S].[T]
        /// [T_S] and field [T_S].[F]; without one they are [T] and [T].[F]. Key fields are also
        /// kept first in SELECT and in ORDER BY, and all searches ignore case.
        /// </summary>
        protected static string UpdateQueryString(string queryString, string fieldName, string tableName, string schemaName, bool bKeyField)
        {
            bool hasSchemaName = !String.IsNullOrEmpty(schemaName);

            string strLVTableName = (hasSchemaName) ? String.Format("[{0}_{1}]", tableName, schemaName) : String.Format("[{0}]", tableName);
            string strLVFullTableName = (hasSchemaName) ? String.Format("[{0}].[{1}] {2}", schemaName, tableName, strLVTableName) : String.Format("[{0}]", tableName);
            string strLVFullField = String.Format("{0}.[{1}]", strLVTableName, fieldName);

            // Empty query example: key field ID of table T without schema gives SELECT [T].[ID]
            // FROM [T] ORDER BY [T].[ID] ASC.
            if (String.IsNullOrEmpty(queryString))
            {
                StringBuilder strbuilder = new StringBuilder();
                strbuilder.AppendFormat("{0}{1}{2}{3}", "SELECT ", strLVFullField, " FROM ", strLVFullTableName);
                if (bKeyField)
                {
                    strbuilder.AppendFormat("{0}{1} ASC", " ORDER BY ", strLVFullField);
                }
                return strbuilder.ToString();
            }

            if (bKeyField)
            {
                // 1- Add field in SELECT
                int iPos = queryString.IndexOf(strLVFullField, StringComparison.OrdinalIgnoreCase);
                // Index right after the first SELECT, where the key field has to stand.
                int iSelectPos = queryString.IndexOf("SELECT ", StringComparison.OrdinalIgnoreCase) + "SELECT ".Length;
                // A key field found later in the list moves to the first SELECT position, and the
                // comma before it is removed; a missing key field is put there.
                if (iPos != iSelectPos)
                {
                    // Position 0 and not found (-1) both skip the removal; the field is then
                    // inserted at the head with a trailing comma.
                    if (iPos > 0)
                    {
                        queryString = queryString.Remove(iPos, strLVFullField.Length);
                        if (queryString[iPos - 1] == ',')
                        {
                            queryString = queryString.Remove(iPos - 1, 1);
                        }
                    }
                    queryString = queryString.Insert(iSelectPos, strLVFullField + ",");
                }

                // 2- Add FROM
                int iFromPos = queryString.IndexOf(" FROM ", StringComparison.OrdinalIgnoreCase);                
                int iOrderPos = queryString.IndexOf(" ORDER BY ", StringComparison.OrdinalIgnoreCase);
                // Looks for the table only between FROM and ORDER BY, or the end. If it is absent,
                // the table goes first in the FROM list with a comma, and the ORDER BY index is
                // shifted by the inserted length plus one.
                if (queryString.IndexOf(strLVFullTableName, iFromPos, (iOrderPos > 0 ? iOrderPos : queryString.Length) - iFromPos, StringComparison.OrdinalIgnoreCase) == -1)
                {
                    queryString = queryString.Insert(iFromPos + " FROM ".Length, strLVFullTableName + ",");
                    if (iOrderPos != -1)
                    {
                        iOrderPos += strLVFullTableName.Length + 1;
                    }
                }

                // 3- Add ORDER BY
                if (iOrderPos == -1)
                {
                    // No ORDER BY yet: the key field becomes the only sort column.
                    queryString += string.Format("{0}{1} ASC", " ORDER BY ", strLVFullField);
                }
                else
                {
                    // The key field is put at the front of an existing ORDER BY list when not
                    // found after it. strTest, the text after ORDER BY less its last three
                    // characters, decides if a separating comma is needed.
                    int iStartTest = iOrderPos + " ORDER BY ".Length;
                    iPos = queryString.IndexOf(strLVFullField, iStartTest, StringComparison.OrdinalIgnoreCase);
                    string strTest = queryString.Substring(iStartTest, queryString.Length - (iStartTest + 3)).Trim();
                    if (iPos == -1)
                    {
                        queryString = string.IsNullOrEmpty(strTest) ? queryString.Insert(iStartTest, strLVFullField) : queryString.Insert(iStartTest, strLVFullField + ",");
                    }
                }

            }
            else
            {
                // A non-key field is appended to the end of the SELECT list, just before FROM,
                // unless already present, and its table is added to FROM as for a key field.
                int iFromPos = queryString.IndexOf(" FROM ", StringComparison.OrdinalIgnoreCase) ;
                // Checks only the text before FROM. For example, SELECT [T].[ID] FROM [T] with
                // field NAME becomes SELECT [T].[ID],[T].[NAME] FROM [T]. iFromPos then moves by
                // the inserted length plus the comma.
                if (queryString.Substring(0, iFromPos).IndexOf(strLVFullField, StringComparison.OrdinalIgnoreCase) == -1)
                {
                    queryString = queryString.Insert(iFromPos, "," + strLVFullField);
                    iFromPos += strLVFullField.Length + 1;
                }
                int iOrderPos = queryString.IndexOf(" ORDER BY ", StringComparison.OrdinalIgnoreCase);
                // Same FROM-list check as for a key field, without any ORDER BY handling.
                if (queryString.IndexOf(strLVFullTableName, iFromPos, (iOrderPos > 0 ? iOrderPos : queryString.Length) - iFromPos, StringComparison.OrdinalIgnoreCase) == -1)
                {
                    queryString = queryString.Insert(iFromPos + " FROM ".Length, strLVFullTableName + ",");
                }
            }

            return queryString;
        }

        /// <summary>
        /// Replaces each {prompt|default} marker with APPLICATION.DOCUMENT.&lt;name&gt; of a new
        /// form variable that prompts for it. For example, {Lot|"A1"} yields a form variable with
        /// prompt Lot and value A1. Only surrounding double quotes are stripped; single quotes stay
        /// in the value.
        /// </summary>
        protected string GetQueryStringForWhenPrinted(string queryString)
        {
            //Evaluate regular expression to identify LV Prompts
            Regex regex = new Regex(@"{\s*(?<prompt>\w+)\s*\|\s*(?<defvalue>[\w""']+)\s*}", RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace | RegexOptions.CultureInvariant);
            // Matches are taken from the text as passed in, so the replacements below do not
            // disturb iteration.
            Match match = regex.Match(queryString);

            while (match.Success)
            {
                // One new form variable per marker, named from TableName.
                FormVariable form = new FormVariable(Context, TableName);

                string defValue = match.Groups["defvalue"].ToString();
                if (defValue.StartsWith("\"") && defValue.EndsWith("\""))
                {
                    defValue = defValue.Substring(1, defValue.Length - 2);
                }

                string outName = form.CreateFormVariableForWhenprinted(match.Groups["prompt"].ToString(), defValue);
                // Replace swaps every occurrence of this exact marker text, not just the matched
                // one.
                queryString = queryString.Replace(match.ToString(), String.Format("APPLICATION.DOCUMENT.{0}", outName));

                // AddForm put the Import among the document imports; it is moved from there so it
                // is kept only among the database's required variables.
                if (form.ImportCollection != null)
                {
                    Import import = form.ImportCollection[outName];
                    if (import != null)
                    {
                        Context.Document.RequiredDataBaseVar.Imports.Add(import);
                        form.ImportCollection.Remove(import);
                    }
                }

                match = match.NextMatch();
            }

            return queryString;
        }


        /// <summary>
        /// Prompted and linked differ only in keydata being 0 or 1, and both need a key field name;
        /// any other keydata makes both false.
        /// </summary>
        public virtual bool IsPrompted { get { return DbDataObject.keydata == 0 && !string.IsNullOrEmpty(KeyFieldName); } }
        public virtual bool IsLinked { get { return DbDataObject.keydata == 1 && !string.IsNullOrEmpty(KeyFieldName); } }
        public virtual bool IsCustomSql { get { return DbDataObject.bCustSQL != 0; } }
        public DBData_Object DbDataObject
        {
            get { return _stDb; }
            private set { _stDb = value; }
        }
        private DBData_Object _stDb;

        // Variable to use when the variable defined for Agent (Variable.fileName property) and 
        // the variable defined for DataBase (DBData_Object) are diferrent (a part this two variable types)
        public string SpecificKeyFieldName
        {
            get { return _specificDbKeyfieldName; }
            set { _specificDbKeyfieldName = value; }
        }

        /// <summary>
        /// dbfname may carry a schema before its last dot, e.g. dbo.Items gives table Items;
        /// without a dot the whole name is the table.
        /// </summary>
        protected virtual string TableName
        {
            get
            {
                int iNameSeparator = DbDataObject.dbfname.LastIndexOf('.');
                return (iNameSeparator == -1) ? DbDataObject.dbfname : DbDataObject.dbfname.Substring(iNameSeparator + 1);
            }
        }

        /// <summary>
        /// Everything before the last dot, so a.b.c gives schema a.b and table c; empty when there
        /// is no dot.
        /// </summary>
        protected virtual string SchemaName
        {
            get
            {
                int iNameSeparator = DbDataObject.dbfname.LastIndexOf('.');
                return (iNameSeparator != -1) ? DbDataObject.dbfname.Substring(0, iNameSeparator) : string.Empty;
            }
        }

        /// <summary>
        /// SpecificKeyFieldName, when set, overrides both OutputField and KeyFieldName with the
        /// same value.
        /// </summary>
        protected virtual string OutputField
        {
            get
            {
                if (!string.IsNullOrEmpty(SpecificKeyFieldName))
                {
                    return SpecificKeyFieldName;
                }

                return DbDataObject.outfldname;
            }
        }

        protected virtual string KeyFieldName
        {
            get
            {
                if (!string.IsNullOrEmpty(SpecificKeyFieldName))
                {
                    return SpecificKeyFieldName;
                }

                return DbDataObject.keyfldname;
            }
        }

        /// <summary>
        /// A second database in the document only raises a warning; it is still added.
        /// </summary>
        protected virtual void UpdateDataBaseCollection(global::Converter.Database db)
        {
            if (Context.Document.Databases.Count > 0)
            {
                Context.Report.AddMessage(MessageSeverity.Warning, MessageID.DbMultipleInstances);
            }

            Context.Document.Databases.Add(db);
        }

        /// <summary>
        /// Produces the variable the lookup searches with. That is the existing variable when value
        /// names an object, otherwise a linked formula from the parsed expression, named ObjectName
        /// plus KeyField. Returns false only when parsing fails, with fieldName left empty.
        /// </summary>
        protected virtual bool CreateVariableForKeyField(string value, out string fieldName)
        {
            fieldName = string.Empty;

            // Check if is a valid LVObject
            if (Context.DocumentConverter.IsValidObjectName(value))
            {
                fieldName = Context.DocumentConverter.GetVariableNameOfObject(value);
                return true;
            }

            // Check if is a valid expression
            ParseLinkedExpression parser = new ParseLinkedExpression(Context);
            if (!parser.Parse(value))
            {
                return false;
            }

            // Create formula variable
            FormulaVariable formulaVar = new FormulaVariable(Context, ObjectName + "KeyField", true);
            fieldName = formulaVar.CreateLinked(parser.Expression);
            return true;
        }

        /// <summary>
        /// Hook called only when a new database entry is created; does nothing by default.
        /// </summary>
        protected virtual void InitDataBaseProperties()
        { }
    }
}
