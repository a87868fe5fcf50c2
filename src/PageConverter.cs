/*
 * Builds the document's Page from an LV label: label size, margins, grid counts, gaps, stock name
 * and orientation are converted, the total page size is derived, then general, sensor-type and
 * RFID sub-conversions run before the page is stored on Context.Document.
 * ConvertPrintQuantityDataSource is a separate entry that turns the label's quantity data source
 * into a serial quantity formula variable, built from fixed text, a linked expression, or the
 * first database record of the matching kind.
 */
using System;
using System.IO;

namespace LvConverter
{
    public class PageConverter : IConverter
    {
        private ConversionContext _Context;

        public ConversionContext Context
        {
            get { return _Context; }
        }

        public PageConverter(ConversionContext context, LvLabel.Label lbl)
        {
            _Context = context;
            LvObject = lbl;
            UldPage = new global::Converter.Page();
        }

        public object LvObject { get; set; }
        public object UldObject { get; set; }
        public LvLabel.Label LvPage
        {
            get { return (LvLabel.Label)this.LvObject; }
            set { this.LvObject = value; }
        }
        public global::Converter.Page UldPage
        {
            get { return (global::Converter.Page)this.UldObject; }
            set { this.UldObject = value; }
        }

        public void ConvertToUld()
        {
            // Replaces the Page created in the constructor, so each call starts from a fresh page.
            UldPage = new global::Converter.Page();

            UldPage.AutoSize = false;
            UldPage.AutomaticMargins = false;

            // Label width and height come from thousandths fields through
            // LvCoordInThousandthsToCs, while margins and gaps below use LvCoordToCs.
            int labelWidth = Geometry.LvCoordInThousandthsToCs(LvPage.width_ti);
            UldPage.LabelWidth = labelWidth;

            int labelHeight = Geometry.LvCoordInThousandthsToCs(LvPage.height_ti);
            UldPage.LabelHeight = labelHeight;

            int pageMarginLeft = Geometry.LvCoordToCs(LvPage.left_margin);
            UldPage.PageLeftMargin = pageMarginLeft;

            int pageMarginTop = Geometry.LvCoordToCs(LvPage.label_offset);
            UldPage.PageTopMargin = pageMarginTop;


            var horCount = LvPage.formats_across;
            UldPage.HorzNumber = horCount;

            var vertCount = LvPage.formats_down;
            UldPage.VertNumber = vertCount;

            var horGap = Geometry.LvCoordToCs(LvPage.horizontal_seperation);
            UldPage.HorzGap = horGap;

            var verGap = Geometry.LvCoordToCs(LvPage.vertical_gap);
            UldPage.VertGap = verGap;

            UldPage.FormatName = LvPage.label_stock_name;
            UldPage.FormatType = LvPage.label_stock_mfg;

            // Runs before orientation is set; any failure inside is swallowed, so conversion
            // continues without a background.
            ConvertBackgroundIfNeeded();

            // view_orientation 0 and 2 give Portrait; every other value, including 1 and 3, gives
            // Landscape.
            UldPage.PageOrientation = LvPage.view_orientation == 0 || LvPage.view_orientation == 2 ?
                global::Converter.Page.EnumOrientation.Portrait : global::Converter.Page.EnumOrientation.Landscape;


            // Width counts the left margin twice, plus all labels and the gaps between them:
            // margin 100, three labels of 2000 and gap 50 give 200 + 6000 + 100 = 6300. Height has
            // no margin term.
            UldPage.PageWidth = 2 * pageMarginLeft + horCount * labelWidth + horGap * (horCount - 1);
            UldPage.PageHeight = vertCount * labelHeight + verGap * (vertCount - 1);

            LvPclCfg config = Context.Loader.GetPclConfiguration();


            // The non-short-circuit operator evaluates both loader checks; the support type is set
            // only for those printer types.
            bool isLegacyOrNative = Context.Loader.IsDravenexPrinter(config.printer_type) | Context.Loader.IsNativePrinter(config.printer_type);
            if(isLegacyOrNative)
            {
                string supportType = PrinterSettingsConverter.ConvertSensorTypeToSupportType(Context, LvPage.sensor_type);
                UldPage.SupportType = supportType;
            }

            GeneralConverter conv = new GeneralConverter(Context, LvPage, config);
            conv.ConvertToUld();

            // AutoSize, cleared at the start, is turned on only here, after the explicit sizes
            // above are set.
            UldPage.PageSize = 256;
            UldPage.AutoSize = true;

            // An RFID tag is converted and attached only when the loader reports RFID available.
            if (Context.Loader.IsRfidAvailable())
            {
                RfidConverter convRfid = new RfidConverter(Context);
                convRfid.ConvertToUld();
                UldPage.RFTag = convRfid.RfTag;
            }
            // The page is attached only at the end, so an exception earlier leaves Document.Page
            // unchanged.
            Context.Document.Page = UldPage;
        }


        /// <summary>
        /// Sets an .emf background only when the stock manufacturer is not "Custom" (compared
        /// case-insensitively) and a stock name exists. If copying external files is enabled and
        /// the destination folder lacks the .emf, the file is copied from the template folder and
        /// the name returned by the copy is used; otherwise the stock name itself is used.
        /// </summary>
        private void ConvertBackgroundIfNeeded()
        {
            try
            {
            if (string.Compare(LvPage.label_stock_mfg, "Custom", true) != 0 && !String.IsNullOrEmpty(LvPage.label_stock_name))
            {
                string emfFile = LvPage.label_stock_name;
                // The existence check drops any extension from the stock name and looks for
                // name.emf in the LFM destination folder.
                if (Context.Options.SourceDirectories.CopyExternalFiles && !File.Exists(Path.Combine(Context.Options.DestinationDirectories.LFMPath, Path.GetFileNameWithoutExtension(LvPage.label_stock_name) + ".emf")))
                {
                    String stockImageSource = Path.ChangeExtension(Path.Combine(Context.Options.SourceDirectories.TemplateFilePath, LvPage.label_stock_name), "emf");
                    emfFile = Path.GetFileNameWithoutExtension(FileUtils.CopyFileToDirectory(Context, stockImageSource, Context.Options.DestinationDirectories.LFMPath, false, "emf"));
                }
                UldPage.Background = emfFile + ".emf";
            }
            }
            catch (Exception)
            { }
        }

        public void ConvertPrintQuantityDataSource()
        {
            ProcessPrintQuantityDataSource();
        }

        void ProcessPrintQuantityDataSource()
        {
            // Unmatched kinds, including WHENPRINTED, DATESTAMP, TIMESTAMP and SERIALFILE, create
            // no variable.
            LvConstants.LvObjectsDatasources type = (LvConstants.LvObjectsDatasources)LvPage.qty_datasource;
            switch (type)
            {
                case LvConstants.LvObjectsDatasources.FIXEDDATASOURCE:
                    {
                        FormulaVariable variable = new FormulaVariable(Context);
                        variable.CreateSerialQtyVariable(LvPage.qty_text_string);
                        break;
                    }
                case LvConstants.LvObjectsDatasources.LINKED:
                    {
                        ParseLinkedExpression parser = new ParseLinkedExpression(Context);
                        // If the linked expression parses, its parsed Expression names the link,
                        // otherwise the raw text does; CreateLinked returns the name of the new
                        // linked variable, which then feeds the serial quantity variable.
                        String name = parser.Parse(LvPage.qty_text_string) ? parser.Expression : LvPage.qty_text_string;
                        FormulaVariable linkedVariable = new FormulaVariable(Context);
                        String newName = linkedVariable.CreateLinked(name);
                        FormulaVariable variable = new FormulaVariable(Context);
                        variable.CreateSerialQtyVariable(newName);
                        break;
                    }
                case LvConstants.LvObjectsDatasources.ODBCDB:
                    {
                        // Only the first data object of the matching data source kind is used; it
                        // may be null, which CreateSerialQuantityVariable ignores.
                        LvObjects.DBData_Object? stDb = Context.Loader.GetFirstDbDataObject((int)LvConstants.LvObjectsDatasources.ODBCDB);
                        CreateSerialQuantityVariable(stDb, type);
                        break;
                    }
                case LvConstants.LvObjectsDatasources.OLEDB:
                    {
                        LvObjects.DBData_Object? stDb = Context.Loader.GetFirstDbDataObject((int)LvConstants.LvObjectsDatasources.OLEDB);
                        CreateSerialQuantityVariable(stDb, type);
                        break;
                    }
                case LvConstants.LvObjectsDatasources.DATABASE:
                    {
                        LvObjects.DBData_Object? stDb = Context.Loader.GetFirstDbDataObject((int)LvConstants.LvObjectsDatasources.DATABASE);
                        CreateSerialQuantityVariable(stDb, type);
                        break;
                    }
                case LvConstants.LvObjectsDatasources.WHENPRINTED:
                case LvConstants.LvObjectsDatasources.DATESTAMP:
                case LvConstants.LvObjectsDatasources.TIMESTAMP:
                case LvConstants.LvObjectsDatasources.SERIALFILE:
                default:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// Does nothing when stDb is null; otherwise builds the database variable matching dbType,
        /// and the id returned by CreateDataBase becomes the source of the serial quantity
        /// variable.
        /// </summary>
        void CreateSerialQuantityVariable(LvObjects.DBData_Object? stDb, LvConstants.LvObjectsDatasources dbType)
        {
            if (stDb != null)
            {
                // DBData_Object is a struct inside a nullable, so its field cannot be set through
                // Value; the copy gets the quantity output field name and is written back so the
                // constructors below see it.
                LvObjects.DBData_Object stDBData = stDb.Value;
                stDBData.outfldname = LvPage.qty_outfldname;
                stDb = stDBData;
                DataBaseVariable variable = null;
                // A kind other than these three leaves variable null, so no database or quantity
                // variable is made.
                switch (dbType)
                {
                    case LvConstants.LvObjectsDatasources.DATABASE:
                        {
                            variable = new DBFVariable(Context, stDb.Value, string.Empty);
                            break;
                        }
                    case LvConstants.LvObjectsDatasources.ODBCDB:
                        {
                            variable = new ODBCVariable(Context, stDb.Value, null, string.Empty);
                            break;
                        }
                    case LvConstants.LvObjectsDatasources.OLEDB:
                        {
                            variable = new OLEDBVariable(Context, stDb.Value, null, string.Empty);
                            break;
                        }
                }
                if (variable != null)
                {
					string idDataBase = variable.CreateDataBase();
                    {
                        FormulaVariable formulaVariable = new FormulaVariable(Context);
                        formulaVariable.CreateSerialQtyVariable(idDataBase);
                    }
                }
            }
        }
    }
}
