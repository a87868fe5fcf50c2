/*
 * Resolves an HIBC barcode's date, lot and quantity into expression text, which subclasses
 * assemble into primary and secondary barcode data. The constructor stores the context and
 * barcode, reads the date format index, then runs ProcessData. ProcessData picks fixed text, a
 * parsed linked formula, database, ODBC or OLE DB variables, or when-printed prompts by
 * DataSource, then gives empty fields quoted defaults. Quotes and EmptyQuotes switch between bare
 * and quoted text so fixed values and variable references both form valid expressions, while
 * PrimaryFunction and SecondaryFunction name the check functions that subclasses wrap around the
 * data.
 */
#region

using static LvConverter.LvConstants;
using System.IO;

#endregion

namespace LvConverter
{
    public abstract class HIBC
    {
        /// <summary>
        /// Numbering starts at 1, so the values run from 1 to 4. TypeOfHIBC casts the raw stored
        /// number, and any other number, such as 0, matches none of the prompt checks and falls
        /// into their secondary branches.
        /// </summary>
        protected enum HIBC_TYPE
        {
            HIBC_LIC_PRIMARY = 1,
            HIBC_LIC_SECONDARY,
            HIBC_UCC_PRIMARY,
            HIBC_UCC_SECONDARY
        }
        
        private ConversionContext _Context;
        private string _date;
        private string _lot;
        private string _quantity;
        /// <summary>
        /// Read from the loader in the constructor. SecondaryFunction compares it with 1, and
        /// subclasses also insert its value into the formatted text.
        /// </summary>
        protected int dateFormatIndex;

        protected abstract string PrimaryHIBCData { get; }
        protected abstract string SecondaryHIBCData { get; }

        protected HIBC(ConversionContext context, LvObjects.Barcode_Object Barcode, LvObjects.Object lvObj)
        {
            _Context = context;
            // BarcodeData must be set before ProcessData runs, because DataSource, ObjectName and
            // TypeOfHIBC all read it.
            BarcodeData = Barcode;
            BaseObject = lvObj;
            dateFormatIndex = Context.Loader.GetHIBCDateFormatIndex();
            // ProcessData reads DatePrompt, which reads Context. This works only because _Context is
            // assigned above.
            ProcessData(BarcodeData);

        }

        public LvObjects.Object BaseObject { get; set; }

        public ConversionContext Context
        {
            get { return _Context; }
        }

        protected string Date
        {
            get { return _date; }
            set { _date = value; }
        }

        protected string Lot
        {
            get { return _lot; }
            set { _lot = value; }
        }

        protected string Quantity
        {
            get { return _quantity; }
            set { _quantity = value; }
        }

        protected LvObjects.Barcode_Object BarcodeData { get; set; }

        protected string ObjectName
        {
            get { return BarcodeData.object_name; }
        }

        protected LvConstants.LvObjectsDatasources DataSource
        {
            get { return (LvConstants.LvObjectsDatasources) BarcodeData.datasource; }
        }

        protected HIBC_TYPE TypeOfHIBC
        {
            get { return (HIBC_TYPE) BarcodeData.HIBC_type; }
        }

        protected string AccumToUpdate
        {
            get { return BarcodeData.AccumaulatorFileNameForUpdate; }
        }

        /// <summary>
        /// Static and driven by the shared SymbologyCodeConverter.IsLICPrimaryCode flag, which
        /// Code39HIBC sets when it stores a primary. The result therefore depends on earlier
        /// conversions, not on this instance's own type.
        /// </summary>
        protected static string PrimaryFunction
        {
            get { return SymbologyCodeConverter.IsLICPrimaryCode ? "modulo43" : "modulo10"; }
        }

        /// <summary>
        /// An index of 0 or 1 yields addmodulo10, and an index of 2 or more yields addmodulo43.
        /// </summary>
        protected string SecondaryFunction
        {
            get { return dateFormatIndex > 1 ? "addmodulo43" : "addmodulo10"; }
        }

        /// <summary>
        /// Each listed source fills all three fields. DATESTAMP, TIMESTAMP, SERIALFILE and any
        /// unlisted value leave the fields unset, so they fall through to the defaults at the end.
        /// </summary>
        protected void ProcessData(LvObjects.Barcode_Object barcode)
        {
            switch (DataSource)
            {
                case LvConstants.LvObjectsDatasources.FIXEDDATASOURCE:
                    Date = barcode.HIBC_Date.ToUpper();
                    Lot = barcode.HIBC_Lot.ToUpper();
                    Quantity = barcode.HIBC_Qty.ToUpper();
                    break;
                case LvConstants.LvObjectsDatasources.LINKED:
                    // Linked expressions come back wrapped in upper(), matching the ToUpper
                    // applied to fixed text above.
                    Date = GetHIBCDataVariable(barcode.HIBC_Date);
                    Lot = GetHIBCDataVariable(barcode.HIBC_Lot);
                    Quantity = GetHIBCDataVariable(barcode.HIBC_Qty);
                    break;
                case LvConstants.LvObjectsDatasources.DATABASE:
                    // Each field gets its own variable built from the same stDb, differing only in
                    // the key field name.
                    Date = CreateDatabase(barcode.dbf_HIBC_Date, barcode.stDb);
                    Lot = CreateDatabase(barcode.dbf_HIBC_Lot, barcode.stDb);
                    Quantity = CreateDatabase(barcode.dbf_HIBC_Qty, barcode.stDb);
                    break;
                case LvConstants.LvObjectsDatasources.ODBCDB:
                    Date = CreateODBC(barcode.dbf_HIBC_Date, barcode.stDb);
                    Lot = CreateODBC(barcode.dbf_HIBC_Lot, barcode.stDb);
                    Quantity = CreateODBC(barcode.dbf_HIBC_Qty, barcode.stDb);
                    break;
                case LvConstants.LvObjectsDatasources.OLEDB:
                    Date = CreateOLEDB(barcode.dbf_HIBC_Date, barcode.stDb);
                    Lot = CreateOLEDB(barcode.dbf_HIBC_Lot, barcode.stDb);
                    Quantity = CreateOLEDB(barcode.dbf_HIBC_Qty, barcode.stDb);
                    break;
                // For primary types, DatePrompt is an ID prompt rather than a date.
                case LvConstants.LvObjectsDatasources.WHENPRINTED:
                    Quantity = CreateWhenprinted(QuantityPrompt);
                    Date = CreateWhenprinted(DatePrompt);
                    Lot = CreateWhenprinted(LotPrompt);
                    break;
                case LvConstants.LvObjectsDatasources.DATESTAMP:
                    break;
                case LvConstants.LvObjectsDatasources.TIMESTAMP:
                    break;
                case LvConstants.LvObjectsDatasources.SERIALFILE:
                    break;
            }
            // Empty fields get a literal default. For a fixed source, EmptyQuotes is empty, so
            // Date becomes an empty string and Quantity becomes 0; subclass formats then wrap
            // these in Quotes. For other sources, Quotes is empty and the value is used bare, so
            // the default carries its own quotes, giving "" and "0". Either way, the built
            // expression ends up holding an empty string literal or the text 0.
            Date = string.IsNullOrEmpty(_date) ? EmptyQuotes + EmptyQuotes : Date;
            Quantity = string.IsNullOrEmpty(_quantity) ? EmptyQuotes + "0" + EmptyQuotes : Quantity;
            Lot = string.IsNullOrEmpty(_lot) ? EmptyQuotes + EmptyQuotes : Lot;
        }

        /// <summary>
        /// Each call creates a separate form variable under this object's name and passes the
        /// prompt text to it.
        /// </summary>
        protected string CreateWhenprinted(string prompt)
        {
            FormVariable form = new FormVariable(Context, ObjectName);
            return form.CreateFormVariableForWhenprinted(prompt);
        }

        /// <summary>
        /// The key field is assigned before CreateDataBase is called. CreateODBC and CreateOLEDB
        /// follow the same steps with their own variable types, passing null as the third
        /// constructor argument.
        /// </summary>
        protected string CreateDatabase(string keyField, LvObjects.DBData_Object stDb)
        {
            DBFVariable database = new DBFVariable(Context, stDb, ObjectName);
            database.SpecificKeyFieldName = keyField;
            return database.CreateDataBase();
        }

        protected string CreateODBC(string keyField, LvObjects.DBData_Object stDb)
        {
            ODBCVariable odbcVariable = new ODBCVariable(Context, stDb, null, ObjectName);
            odbcVariable.SpecificKeyFieldName = keyField;
            return odbcVariable.CreateDataBase();
        }

        protected string CreateOLEDB(string keyField, LvObjects.DBData_Object stDb)
        {
            OLEDBVariable oledbVariable = new OLEDBVariable(Context, stDb, null, ObjectName);
            oledbVariable.SpecificKeyFieldName = keyField;
            return oledbVariable.CreateDataBase();
        }

        /// <summary>
        /// Empty input returns an empty string, which ProcessData then replaces with its default.
        /// Text that ParseLinkedExpression cannot parse throws InvalidDataException carrying the
        /// original text, and nothing shown catches it, so the constructor fails.
        /// </summary>
        private string GetHIBCDataVariable(string data)
        {
            if (string.IsNullOrEmpty(data))
                return string.Empty;
            ParseLinkedExpression parsedData = new ParseLinkedExpression(Context);
            if (parsedData.Parse(data))
            {           
                FormulaVariable formulaVariable = new FormulaVariable(Context, ObjectName, true);
                return formulaVariable.CreateLinked("upper(" + parsedData.Expression + ")");
            }
            throw new InvalidDataException(null, MessageID.InvalidHIBCData, data);
        }

        /// <summary>
        /// Sets an accumulator output file only when the computed .acm file exists. With
        /// CopyExternalFiles on, the file is first copied into the destination data path, and the
        /// copied path is used instead.
        /// </summary>
        protected virtual string CreateFormulaForHIBCData(string Data)
        {
            FormulaVariable formulaVariable = new FormulaVariable(Context, ObjectName, true);
            if (IsAccumLogging)
            {
                string accFile = AccumulatorFileToUpdate;
                if (Context.Options.SourceDirectories.CopyExternalFiles)
                {
                    accFile = FileUtils.CopyFileToDirectory(Context, accFile,
                        Context.Options.DestinationDirectories.DataPath, true);
                }
                formulaVariable.VariableSettings.Output.AccumulatorFile = accFile;
            }
            return formulaVariable.CreateLinked(Data);
        }

        /// <summary>
        /// File.Exists returns false for an empty path, so an empty AccumToUpdate also means no
        /// accumulator logging.
        /// </summary>
        public bool IsAccumLogging
        {
            get { return File.Exists(AccumulatorFileToUpdate); }
        }

        /// <summary>
        /// AccumToUpdate only acts as a switch here; the file name itself comes from the loader for
        /// BaseObject. For example, a loader name of count gives Path.Combine(AccumSerialFilePath,
        /// "count.acm").
        /// </summary>
        protected string AccumulatorFileToUpdate
        {
            get
            {
                if (!string.IsNullOrEmpty(AccumToUpdate))
                    return Path.Combine(Context.Options.SourceDirectories.AccumSerialFilePath,
                        Context.Loader.GetAcmFileNameToUpdate(BaseObject) + ".acm");
                return string.Empty;
            }
        }

        #region Working Members

        /// <summary>
        /// Primary types get one prompt and secondary types the other. LotPrompt uses the same
        /// primary/secondary split.
        /// </summary>
        protected string QuantityPrompt
        {
            get
            {
                if (TypeOfHIBC == HIBC_TYPE.HIBC_LIC_PRIMARY || TypeOfHIBC == HIBC_TYPE.HIBC_UCC_PRIMARY)
                    return "Pkg Level";
                else
                    return "Qty on Hand";
            }
        }

        /// <summary>
        /// Returns an ID prompt for the two primary types. For any other type, a loader format F
        /// gives the prompt Date(F).
        /// </summary>
        protected string DatePrompt
        {
            get
            {
                if (TypeOfHIBC == HIBC_TYPE.HIBC_LIC_PRIMARY)
                    return "Labeler ID";
                else if (TypeOfHIBC == HIBC_TYPE.HIBC_UCC_PRIMARY)
                    return "Manufactuer ID";
                else
                {
                    // Every read of DatePrompt for a secondary type adds another warning to the
                    // report.
                    string format = Context.Loader.GetHIBCDateFormat();
                    Context.Report.AddMessage(MessageSeverity.Warning, MessageID.HIBCDateFormatWarning, format);
                    return string.Format("Date({0})", format);
                }
            }
        }

        protected string LotPrompt
        {
            get
            {
                if (TypeOfHIBC == HIBC_TYPE.HIBC_LIC_PRIMARY || TypeOfHIBC == HIBC_TYPE.HIBC_UCC_PRIMARY)
                    return "Item#";
                else
                    return "Lot/batch #";
            }
        }

        /// <summary>
        /// Exactly one of Quotes and EmptyQuotes is a double quote. Fixed data is raw text that
        /// needs quoting inside a formula, while every other source yields a value that is used
        /// bare.
        /// </summary>
        protected string Quotes
        {
            get { return DataSource == LvObjectsDatasources.FIXEDDATASOURCE ? "\"" : ""; }
        }
        protected string EmptyQuotes
        {
            get { return DataSource == LvObjectsDatasources.FIXEDDATASOURCE ? "" : "\""; }
        }

        public abstract string ProcessHIBCData();

        #endregion
    }
}
