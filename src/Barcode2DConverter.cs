/*
 * Turns one two-dimensional or composite barcode object from the source label format into a
 * Barcode entry in the converted document, then adds it to the document's barcode collection.
 * ConvertToUld sets the order: it picks the symbology code, sets the shared settings and Code2D
 * geometry, then the ECC, then the per-symbology properties, and last resolves the data source and
 * wraps it in formula expressions. Most helpers read the source record through LvTwoDimSymb and
 * write into UldTwoDimSymb, so their results depend on SymbologyType and BarcodeOrientation. For
 * human-readable text, the font is measured with Win32 GDI calls and resized to fit a notch width
 * before its height is stored in points.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Converter;
using static LvConverter.LvConstants;
using static LvConverter.LvObjects;
using Barcode = Converter.Barcode;
using HumanReadable = Converter.HumanReadable;

namespace LvConverter
{
    /// <summary>
    /// Converter for a single two-dimensional symbol. The inherited data-source flow calls back
    /// into the Process*DataSource overrides and reads ConvertedData and ConvertedVariableName,
    /// which here map directly onto the Barcode being built.
    /// </summary>
    public class Barcode2DConverter : ObjectWithDSConverter
    {
        /// <summary>
        /// Sequential layout with two ints, so it can be passed as the out SIZE that
        /// GetTextExtentPoint32 fills in.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct SIZE
        {
            /// <summary>
            /// Text width in device units, as measured by GetTextExtentPoint32.
            /// </summary>
            public int cx;
            /// <summary>
            /// Text height in device units. The code here only reads cx.
            /// </summary>
            public int cy;

            public SIZE(int cx, int cy)
            {
                this.cx = cx;
                this.cy = cy;
            }
        }

        /// <summary>
        /// Called with a zero window handle, so it returns the device context of the whole screen.
        /// Each call here is paired with ReleaseDC.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern nint GetDC(nint hWnd);

        [DllImport("user32.dll")]
        private static extern bool ReleaseDC(nint hWnd, nint hDC);

        /// <summary>
        /// The string parameter uses the default P/Invoke character set, so the face name is
        /// marshalled as ANSI. The handle it returns must be freed with DeleteObject once it is no
        /// longer selected.
        /// </summary>
        [DllImport("gdi32.dll")]
        private static extern nint CreateFont(int nHeight, int nWidth, int nEscapement, int nOrientation, int fnWeight, uint fdwItalic, uint fdwUnderline, uint fdwStrikeOut, uint fdwCharSet, uint fdwOutputPrecision, uint fdwClipPrecision, uint fdwQuality, uint fdwPitchAndFamily, string lpszFace);

        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(nint hObject);

        /// <summary>
        /// Returns the object that was selected before, which is later selected back so the font
        /// handle can be deleted.
        /// </summary>
        [DllImport("gdi32.dll", ExactSpelling = true, SetLastError = true)]
        private static extern nint SelectObject(nint hdc, nint hgdiobj);

        /// <summary>
        /// cbString is a character count. Callers pass 10, the length of the ten-digit sample
        /// string.
        /// </summary>
        [DllImport("gdi32.dll")]
        private static extern bool GetTextExtentPoint32(nint hdc, string lpString, int cbString, out SIZE lpSize);

        /// <summary>
        /// Used only with LOGPIXELSY, to read the screen's vertical pixels per inch.
        /// </summary>
        [DllImport("gdi32.dll", EntryPoint = "GetDeviceCaps")]
        private static extern int GetDeviceCaps(nint hdc, int nIndex);

        /// <summary>
        /// Maps each source symbology to the barcode-library family used for notch checks. RSS14
        /// and UPC/EAN composite share the UCC family, and GS1 DataBar and GS1 composite share the
        /// GS1 family. Only GetCorrectedHumanReadableSize reads it, and types missing from the map
        /// get no notch adjustment.
        /// </summary>
        private Dictionary<LVCode2D, BCodeLibType> LvBCodeTypeToBCodeLibType = new Dictionary<LVCode2D, BCodeLibType>
        {
            {
                LVCode2D.PDF_417,
                BCodeLibType.BC_PDF417
            },
            {
                LVCode2D.MAXICODE,
                BCodeLibType.BC_MAXICODE
            },
            {
                LVCode2D.MICROPDF,
                BCodeLibType.BC_MICROPDF
            },
            {
                LVCode2D.DATAMATRIX,
                BCodeLibType.BC_DATAMATRIX
            },
            {
                LVCode2D.QRCODE,
                BCodeLibType.BC_QRCODE
            },
            {
                LVCode2D.CODE49,
                BCodeLibType.BC_CODE49
            },
            {
                LVCode2D.CODE16AUTO,
                BCodeLibType.BC_CODE16KAUTO
            },
            {
                LVCode2D.CODE16A,
                BCodeLibType.BC_CODE16KA
            },
            {
                LVCode2D.CODE16B,
                BCodeLibType.BC_CODE16KB
            },
            {
                LVCode2D.CODE16C,
                BCodeLibType.BC_CODE16KC
            },
            {
                LVCode2D.AZTEC,
                BCodeLibType.BC_AZTEC
            },
            {
                LVCode2D.AZTECMESA,
                BCodeLibType.BC_AZTECMESA
            },
            {
                LVCode2D.RSS14,
                BCodeLibType.BC_UCCCOMPOSITE
            },
            {
                LVCode2D.GS1_DATABAR,
                BCodeLibType.BC_GS1COMPOSITE
            },
            {
                LVCode2D.UPCEANCOMPOSITE,
                BCodeLibType.BC_UCCCOMPOSITE
            },
            {
                LVCode2D.GS1_COMPOSITE,
                BCodeLibType.BC_GS1COMPOSITE
            },
            {
                LVCode2D.GS1_DATAMATRIX,
                BCodeLibType.BC_GS1DATAMATRIX
            }
        };

        private const char LinearDataPattern = '0';

        private const char CompositeDataPattern = '0';

        /// <summary>
        /// GDI index for logical pixels per inch along the screen height. GetDeviceCaps reads it in
        /// ConvertFont.
        /// </summary>
        private const int LOGPIXELSY = 90;

        /// <summary>
        /// The source record viewed as its concrete type. The constructor stores it in LvObject, so
        /// this cast matches what was assigned there.
        /// </summary>
        public TwoDimSymb_Object LvTwoDimSymb => (TwoDimSymb_Object)LvObject;

        /// <summary>
        /// Typed view of the inherited UldObject. Every converted field in this class is written
        /// through it.
        /// </summary>
        public Barcode UldTwoDimSymb
        {
            get
            {
                return (Barcode)UldObject;
            }
            set
            {
                UldObject = value;
            }
        }

        /// <summary>
        /// The base class receives the generic object, and then LvObject is replaced with the
        /// two-dimensional record so that LvTwoDimSymb can cast it. The Barcode is created here, so
        /// every later step writes into the same instance.
        /// </summary>
        public Barcode2DConverter(ConversionContext context, TwoDimSymb_Object lvTwoDimSymb, LvObjects.Object lvObj)
            : base(context, lvObj)
        {
            LvObject = lvTwoDimSymb;
            UldTwoDimSymb = new Barcode();
        }

        /// <summary>
        /// Runs the whole conversion. Each step depends on the one before it, so the order must not
        /// change.
        /// </summary>
        public override void ConvertToUld()
        {
            base.ConvertToUld();
            // Composite DataBar variants are sent to the COMPOSITE code instead of the table
            // lookup. Any type missing from Code2D_Symbologies throws KeyNotFoundException, which
            // is turned into a not-supported error naming the raw source type.
            try
            {
                if (CheckIfComposite())
                {
                    UldTwoDimSymb.SymbologyCode = (int)SymbologyCodes.COMPOSITE;
                }
                else
                {
                    UldTwoDimSymb.SymbologyCode = (int)SymbologyCodeConverter.Code2D_Symbologies[SymbologyType];
                }
            }
            catch (KeyNotFoundException)
            {
                throw new ObjectNotSupportedException(null, MessageID.BarcodeTypeNotSupported, LvTwoDimSymb.type);
            }
            // InitSettings creates Code2D, which ConvertCode2D and the property initializers write
            // into.
            InitSettings();
            // Code16K and Code49 become linear Code1D symbols later in ConvertSpecificBarcodes, so
            // the 2D geometry is skipped for them.
            if (!CheckIfCode16KOrCode49())
            {
                ConvertCode2D(UldTwoDimSymb.Code2D);
            }
            // ECC must be set before the properties, because InitDataMatrixProperties checks the
            // DataMatrix ECC string to decide whether the symbol is rectangular.
            InitSymbologyECC();
            InitSymbologyProperties();
            // MaxiCode gets its variable from MaxicodeProcessor inside InitMaxiCodeProperties, so
            // normal data-source handling and expression rewriting are skipped for it.
            if (!CheckIfMaxicode())
            {
                ProcessDataSource();
                // Rewriting runs after the data source so it can wrap whatever variable or literal
                // that step produced.
                ConvertedVariableName = UpdateExpression(ConvertedVariableName);
            }
            // The collection is created on first use, so the first converted barcode in a document
            // also creates it.
            if (Context.Document.Objects.Barcodes == null)
            {
                Context.Document.Objects.Barcodes = new BarcodeCollection();
            }
            Context.Document.Objects.Barcodes.Add(UldTwoDimSymb);
        }

        /// <summary>
        /// True only for odd, composite-capable types of RSS14 or GS1 DataBar. Plain UPC/EAN and
        /// GS1 composite types are not counted here, because their symbology code already comes
        /// from the table.
        /// </summary>
        private bool CheckIfComposite()
        {
            return RSSComposite || GS1DataBarComposite;
        }

        /// <summary>
        /// These five types leave the Code2D path and are converted as linear barcodes.
        /// </summary>
        private bool CheckIfCode16KOrCode49()
        {
            return SymbologyType == LVCode2D.CODE16AUTO || SymbologyType == LVCode2D.CODE16A || SymbologyType == LVCode2D.CODE16B || SymbologyType == LVCode2D.CODE16C || SymbologyType == LVCode2D.CODE49;
        }

        private bool CheckIfMaxicode()
        {
            return SymbologyType == LVCode2D.MAXICODE;
        }

        /// <summary>
        /// Replaces the 2D part with a 1D part. Code2D becomes null, so nothing after this may
        /// touch Code2D. The bar height is converted from source coordinates and then divided by
        /// 10.
        /// </summary>
        private void ConvertSpecificBarcodes()
        {
            UldTwoDimSymb.Code1D = new Code1D();
            UldTwoDimSymb.Code2D = null;
            UldTwoDimSymb.Code1D.Height = Geometry.LvCoordToCs(LvTwoDimSymbBarHeight) / 10;
        }

        /// <summary>
        /// Raw source type cast to the enum. Values outside the enum pass through and reach the
        /// default branches.
        /// </summary>
        private LVCode2D SymbologyType => (LVCode2D)LvTwoDimSymb.type;

        /// <summary>
        /// Picks the density from the sub-record that matches the symbology. DataMatrix and GS1
        /// DataMatrix share one record, and so do the two DataBar types and the two composite
        /// types. PDF417, MaxiCode and any other type get 1.
        /// </summary>
        private int LvTwoDimSymbDensity
        {
            get
            {
                switch (SymbologyType)
                {
                    case LVCode2D.MICROPDF:
                        return LvTwoDimSymb.microPDF.density;
                    case LVCode2D.DATAMATRIX:
                    case LVCode2D.GS1_DATAMATRIX:
                        return LvTwoDimSymb.datamatrix.density;
                    case LVCode2D.QRCODE:
                        return LvTwoDimSymb.qrCode.density;
                    case LVCode2D.CODE49:
                        return LvTwoDimSymb.code49.density;
                    case LVCode2D.CODE16AUTO:
                        return LvTwoDimSymb.code16kAuto.density;
                    case LVCode2D.CODE16A:
                        return LvTwoDimSymb.code16kA.density;
                    case LVCode2D.CODE16B:
                        return LvTwoDimSymb.code16kB.density;
                    case LVCode2D.CODE16C:
                        return LvTwoDimSymb.code16kC.density;
                    case LVCode2D.AZTEC:
                        return LvTwoDimSymb.aztec.density;
                    case LVCode2D.AZTECMESA:
                        return LvTwoDimSymb.aztecMesa.density;
                    case LVCode2D.RSS14:
                    case LVCode2D.GS1_DATABAR:
                        return LvTwoDimSymb.rss14.density;
                    case LVCode2D.UPCEANCOMPOSITE:
                    case LVCode2D.GS1_COMPOSITE:
                        return LvTwoDimSymb.eanUccComp.density;
                    default:
                        return 1;
                }
            }
        }

        /// <summary>
        /// For the four Code16K types the width comes from their own density. Any other symbology
        /// uses a density of 13. The result is the negated dot width.
        /// </summary>
        private int GetCode16_NarrowBarWidthDot()
        {
            int density;
            switch (SymbologyType)
            {
                case LVCode2D.CODE16AUTO:
                case LVCode2D.CODE16A:
                case LVCode2D.CODE16B:
                case LVCode2D.CODE16C:
                    density = LvTwoDimSymbDensity;
                    break;
                default:
                    density = 13;
                    break;
            }
            return -NarrowBarWidth(density);
        }

        /// <summary>
        /// Only Code49 and the Code16K types store a bar height. All others report 500, which
        /// ConvertSpecificBarcodes then converts.
        /// </summary>
        private int LvTwoDimSymbBarHeight
        {
            get
            {
                int result;
                switch (SymbologyType)
                {
                    case LVCode2D.CODE49:
                        result = LvTwoDimSymb.code49.barHeight;
                        break;
                    case LVCode2D.CODE16AUTO:
                        result = LvTwoDimSymb.code16kAuto.barHeight;
                        break;
                    case LVCode2D.CODE16A:
                        result = LvTwoDimSymb.code16kA.barHeight;
                        break;
                    case LVCode2D.CODE16B:
                        result = LvTwoDimSymb.code16kB.barHeight;
                        break;
                    case LVCode2D.CODE16C:
                        result = LvTwoDimSymb.code16kC.barHeight;
                        break;
                    default:
                        result = 500;
                        break;
                }
                return result;
            }
        }

        /// <summary>
        /// Creates the property list if it is missing. InitSymbologyProperties calls it before
        /// every Code2DPropertiesUpdate.
        /// </summary>
        private void InitCode2DProperties()
        {
            if (UldTwoDimSymb.Code2D.Properties == null)
            {
                UldTwoDimSymb.Code2D.Properties = new List<global::Converter.Property>();
            }
        }

        /// <summary>
        /// Appends a name/value pair without checking for a name already in the list, so calling
        /// twice with the same name leaves two entries.
        /// </summary>
        private void Code2DPropertiesUpdate(string propName, string propValue)
        {
            global::Converter.Property item = new global::Converter.Property
            {
                Name = propName,
                Value = propValue
            };
            UldTwoDimSymb.Code2D.Properties.Add(item);
        }

        private void Code2DPropertiesUpdate(string propName, int propValue)
        {
            Code2DPropertiesUpdate(propName, propValue.ToString());
        }

        /// <summary>
        /// Dispatches on the symbology code set in ConvertToUld, not on the source type. Both
        /// DataBar composites and UPC/EAN composites therefore reach InitCompositeProperties when
        /// their code is COMPOSITE. Codes with no case get only the empty property list.
        /// </summary>
        private void InitSymbologyProperties()
        {
            InitCode2DProperties();
            switch ((SymbologyCodes)UldTwoDimSymb.SymbologyCode)
            {
                case SymbologyCodes.PDF417:
                    InitPDF417Properties();
                    break;
                case SymbologyCodes.MicroPDF:
                    InitMicroPDF417Properties();
                    break;
                case SymbologyCodes.DataMatrix:
                    InitDataMatrixProperties();
                    break;
                case SymbologyCodes.QRCODE:
                    InitQRCodeProperties();
                    break;
                case SymbologyCodes.MaxiCode:
                    InitMaxiCodeProperties();
                    break;
                case SymbologyCodes.CodaBlockA:
                    InitCodaBlockAProperties();
                    break;
                case SymbologyCodes.CodaBlockF:
                    InitCodaBlockFProperties();
                    break;
                case SymbologyCodes.RSS:
                    InitRSSProperties();
                    break;
                case SymbologyCodes.COMPOSITE:
                    InitCompositeProperties();
                    break;
                case SymbologyCodes.Aztec:
                    InitAztecProperties();
                    break;
                case SymbologyCodes.AztecMesa:
                    InitAztecMesaProperties();
                    break;
                case SymbologyCodes.Code49:
                    InitCode49Properties();
                    break;
                case SymbologyCodes.Code16K:
                    InitCode16Properties();
                    break;
            }
        }

        /// <summary>
        /// Switches to a Code1D symbol and stores the negated narrow-bar width computed from the
        /// Code49 density.
        /// </summary>
        private void InitCode49Properties()
        {
            ConvertSpecificBarcodes();
            UldTwoDimSymb.Code1D.NarrowBarWidth = -NarrowBarWidth(LvTwoDimSymbDensity);
        }

        private void InitCode16Properties()
        {
            ConvertSpecificBarcodes();
            UldTwoDimSymb.Code1D.NarrowBarWidth = GetCode16_NarrowBarWidthDot();
        }

        /// <summary>
        /// Builds the PDF417 settings. A detail record from the loader can override the ECC and the
        /// grid size, and a style 10 detail also forces graphic output.
        /// </summary>
        private void InitPDF417Properties()
        {
            Code2DPropertiesUpdate("SpaceCorrectionWidth", 0);
            Code2DPropertiesUpdate("SpaceCorrectionHeight", 0);
            Code2DPropertiesUpdate("TruncatedMode", LvTwoDimSymb.truncated);
            int columns = LvTwoDimSymb.cols;
            int rows = LvTwoDimSymb.rows;
            bool hasDetailInfo = Context.Loader.GetPDF417DetalInfo(BaseObject, out var pdfDetail);
            // When the source level is 0 or 1 and a detail record exists, the detail ECC is used.
            // Otherwise the level is shifted down by one: level 4 gives "3", and levels 0 or 1
            // without a detail record give "0".
            if (LvTwoDimSymb.ECC_level <= 1 && hasDetailInfo)
            {
                UldTwoDimSymb.Code2D.ECC = pdfDetail.nEccLevel.ToString();
            }
            else
            {
                UldTwoDimSymb.Code2D.ECC = ((LvTwoDimSymb.ECC_level > 1) ? (LvTwoDimSymb.ECC_level - 1).ToString() : "0");
            }
            // Style 10 takes the exact column and row counts from the detail record and turns off
            // device printing.
            if (hasDetailInfo && pdfDetail.nStyle == 10)
            {
                columns = pdfDetail.nCols;
                rows = pdfDetail.nRows;
                UldTwoDimSymb.IsDevice = false;
            }
            // Mode "0" is used only when both the column count and the row count are zero. Any
            // fixed dimension gives mode "1".
            Code2DPropertiesUpdate("ConstructionMode", (columns == 0 && rows == 0) ? "0" : "1");
            UldTwoDimSymb.Code2D.ModuleXDot = LvTwoDimSymb.x_multiplier;
            // The module height is the x multiplier times the integer part of the larger ratio
            // between the two multipliers. For x=2, y=6 the ratio is 3, giving 6. For x=4, y=2 the
            // ratio of 0.5 is inverted to 2, giving 8.
            double ratio = (double)LvTwoDimSymb.y_multiplier / (double)LvTwoDimSymb.x_multiplier;
            UldTwoDimSymb.Code2D.ModuleYDot = LvTwoDimSymb.x_multiplier * (int)((ratio < 1.0) ? (1.0 / ratio) : ratio);
            // Without a detail style of 10, two columns are added to the source count. For
            // example, 5 source columns become a ColumnsCount of 7.
            if (columns != 0)
            {
                UldTwoDimSymb.Code2D.ColumnsCount = columns + ((hasDetailInfo && pdfDetail.nStyle == 10) ? 0 : 2);
                Code2DPropertiesUpdate("Columns", UldTwoDimSymb.Code2D.ColumnsCount);
            }
            if (rows != 0)
            {
                UldTwoDimSymb.Code2D.RowsCount = rows;
                Code2DPropertiesUpdate("Rows", UldTwoDimSymb.Code2D.RowsCount);
            }
            string propName = "AspectRatio";
            int propValue;
            // The aspect ratio is read from the untouched source cols and rows, not from the
            // values a detail record may have replaced. A fully automatic grid always gets 1.
            if (LvTwoDimSymb.cols == 0 && LvTwoDimSymb.rows == 0)
            {
                propValue = 1;
            }
            else
            {
                propValue = LvTwoDimSymb.aspect_ratio;
            }
            Code2DPropertiesUpdate(propName, propValue);
        }

        /// <summary>
        /// MicroPDF always uses fixed construction. The column and row counts come from the mode
        /// table, so a mode missing from that table throws KeyNotFoundException, which is not
        /// caught here.
        /// </summary>
        private void InitMicroPDF417Properties()
        {
            Code2DPropertiesUpdate("SpaceCorrectionWidth", "0");
            int moduleWidth = NarrowBarWidth(LvTwoDimSymbDensity);
            UldTwoDimSymb.Code2D.ModuleXDot = moduleWidth;
            // The module height is the module width multiplied by the source aspect ratio. For
            // example, a width of 3 dots with ratio 2 gives 6.
            UldTwoDimSymb.Code2D.ModuleYDot = moduleWidth * LvTwoDimSymb.microPDF.aspect_ratio;
            Code2DPropertiesUpdate("SpaceCorrectionHeight", "0");
            Code2DPropertiesUpdate("ConstructionMode", "1");
            UldTwoDimSymb.Code2D.ColumnsCount = SymbologyCodeConverter.MicroPDFModeConverter[LvTwoDimSymb.microPDF.mode].ColumnNumber;
            UldTwoDimSymb.Code2D.RowsCount = SymbologyCodeConverter.MicroPDFModeConverter[LvTwoDimSymb.microPDF.mode].RowNumber;
            Code2DPropertiesUpdate("Code128Emulation", LvTwoDimSymb.microPDF.code128);
            Code2DPropertiesUpdate("NoMacroCharSubstitution", LvTwoDimSymb.microPDF.noMicroCharSubst);
            // Turning on Code128 emulation or turning off macro substitution switches the barcode
            // to graphic output.
            if (LvTwoDimSymb.microPDF.noMicroCharSubst != 0 || LvTwoDimSymb.microPDF.code128 != 0)
            {
                UldTwoDimSymb.IsDevice = false;
            }
        }

        /// <summary>
        /// Builds DataMatrix settings. The symbol counts as rectangular only when the source flag
        /// is 1 and InitSymbologyECC produced "200". Other ECC strings keep the square path.
        /// </summary>
        private void InitDataMatrixProperties()
        {
            bool isRectangular = LvTwoDimSymb.datamatrix.rectangle == 1 && UldTwoDimSymb.Code2D.ECC == "200";
            UldTwoDimSymb.Code2D.ModuleXDot = NarrowBarWidth(LvTwoDimSymbDensity);
            if (isRectangular)
            {
                Code2DPropertiesUpdate("ConstructionMode", "1");
                // Object extents are scaled by the integer part of DPI/100. For example, a width
                // of 100 units at 300 horizontal DPI gives 300 dots, and with ModuleXDot 4 that
                // gives 75 modules.
                int width = (BaseObject.x2 - BaseObject.x1) * (int)(Context.PrinterConverter.HorzDPI / 100.0);
                int height = (BaseObject.y2 - BaseObject.y1) * (int)(Context.PrinterConverter.VertDPI / 100.0);
                // For orientations 0 and 3, rows come from the height and columns from the width.
                // For other orientations the two are swapped, because the symbol is turned across
                // the box.
                if (IsPortraitOrientation(BarcodeOrientation))
                {
                    if (UldTwoDimSymb.Code2D.ModuleXDot.HasValue)
                    {
                        UldTwoDimSymb.Code2D.RowsCount = height / UldTwoDimSymb.Code2D.ModuleXDot.Value;
                        UldTwoDimSymb.Code2D.ColumnsCount = width / UldTwoDimSymb.Code2D.ModuleXDot.Value;
                    }
                }
                else if (UldTwoDimSymb.Code2D.ModuleXDot.HasValue)
                {
                    UldTwoDimSymb.Code2D.RowsCount = width / UldTwoDimSymb.Code2D.ModuleXDot.Value;
                    UldTwoDimSymb.Code2D.ColumnsCount = height / UldTwoDimSymb.Code2D.ModuleXDot.Value;
                }
            }
            else
            {
                Code2DPropertiesUpdate("ConstructionMode", "1");
            }
            // The border width cannot be carried over, so a non-zero value only produces a
            // warning.
            if (LvTwoDimSymb.datamatrix.borderWidth != 0)
            {
                Context.Report.AddMessage(MessageSeverity.Warning, MessageID.ParameterNotSupported, "Border Width");
            }
            Code2DPropertiesUpdate("DataFormat", LvTwoDimSymb.datamatrix.charset);
        }

        /// <summary>
        /// Orientations 0 and 3 are treated as portrait. The DPI choice in the sizing helpers and
        /// the row/column swap depend on this split.
        /// </summary>
        private bool IsPortraitOrientation(int orientation)
        {
            switch (orientation)
            {
                case 0:
                case 3:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Rounds density × DPI / 1000 to the nearest whole dot and never returns less than 1.
        /// Portrait uses the vertical DPI. For example, density 13 at 203 DPI gives (2639 + 500) /
        /// 1000 = 3.
        /// </summary>
        private int NarrowBarWidth(int density)
        {
            double dpi = IsPortraitOrientation(BarcodeOrientation) ? Context.PrinterConverter.VertDPI : Context.PrinterConverter.HorzDPI;
            return System.Math.Max(((int)(density * dpi) + 500) / 1000, 1);
        }

        /// <summary>
        /// Same rounding as NarrowBarWidth, but with the opposite DPI axis. For example, a height
        /// of 500 at 300 DPI gives 150 dots.
        /// </summary>
        private int NarrowBarHeight(int height)
        {
            double dpi = IsPortraitOrientation(BarcodeOrientation) ? Context.PrinterConverter.HorzDPI : Context.PrinterConverter.VertDPI;
            return System.Math.Max(((int)(height * dpi) + 500) / 1000, 1);
        }

        /// <summary>
        /// The QR model is stored one lower than the source value, so a source model 2 becomes "1".
        /// The construction mode is copied unchanged.
        /// </summary>
        private void InitQRCodeProperties()
        {
            UldTwoDimSymb.Code2D.ModuleXDot = NarrowBarWidth(LvTwoDimSymbDensity);
            Code2DPropertiesUpdate("ConstructionMode", LvTwoDimSymb.mode);
            Code2DPropertiesUpdate("Model", LvTwoDimSymb.qrCode.model - 1);
            Code2DPropertiesUpdate("StartMode", "0");
        }

        /// <summary>
        /// MaxiCode data comes only from the variable that MaxicodeProcessor creates, so any
        /// literal data is cleared. The construction mode is the source mode minus 2.
        /// </summary>
        private void InitMaxiCodeProperties()
        {
            MaxicodeProcessor maxicodeProcessor = new MaxicodeProcessor(Context, LvTwoDimSymb);
            ConvertedVariableName = maxicodeProcessor.CreateMaxicode();
            ConvertedData = string.Empty;
            Code2DPropertiesUpdate("ConstructionMode", LvTwoDimSymb.mode - 2);
            // On non-Windows printers, a barcode still set as a device barcode is switched to
            // graphic output, and a warning is reported.
            if (!base.Context.PrinterConverter.IsWindowsPrinter && ((UldTwoDimSymb.IsDevice && base.Context.Document.General.PrintRotation != 0) || UldTwoDimSymb.IsDevice))
            {
                UldTwoDimSymb.IsDevice = false;
                base.Context.Report.AddMessage(MessageSeverity.Warning, MessageID.MaxicodeToGraphic, null);
            }
            // The rotations are mapped in reverse (orientation n uses source rotation 3−n) and
            // paired with the opposite anchor corner. This overrides the rotation and anchor that
            // InitSettings set. Orientations outside 0–3 keep the InitSettings values.
            switch (BarcodeOrientation)
            {
                case 0:
                    UldTwoDimSymb.ShapeSettings.Rotation = Geometry.LvOrientationToCSRotation(3);
                    UldTwoDimSymb.Location.AnchorPoint = global::Converter.Location.EnumAnchor.BottomRight;
                    break;
                case 1:
                    UldTwoDimSymb.ShapeSettings.Rotation = Geometry.LvOrientationToCSRotation(2);
                    UldTwoDimSymb.Location.AnchorPoint = global::Converter.Location.EnumAnchor.TopRight;
                    break;
                case 2:
                    UldTwoDimSymb.ShapeSettings.Rotation = Geometry.LvOrientationToCSRotation(1);
                    UldTwoDimSymb.Location.AnchorPoint = global::Converter.Location.EnumAnchor.BottomLeft;
                    break;
                case 3:
                    UldTwoDimSymb.ShapeSettings.Rotation = Geometry.LvOrientationToCSRotation(0);
                    UldTwoDimSymb.Location.AnchorPoint = global::Converter.Location.EnumAnchor.TopLeft;
                    break;
            }
        }

        private void InitCodaBlockAProperties()
        {
            Code2DPropertiesUpdate("ConstructionMode", "0");
        }

        private void InitCodaBlockFProperties()
        {
            Code2DPropertiesUpdate("ConstructionMode", "0");
        }

        /// <summary>
        /// For RSS the data is the raw text string. A density missing from the NarrowBarWidth table
        /// falls back to a 2-dot module, and a warning is added only when design-difference
        /// warnings are enabled.
        /// </summary>
        private void InitRSSProperties()
        {
            UldTwoDimSymb.Data = LvTextData;
            if (SymbologyCodeConverter.NarrowBarWidth.ContainsKey(LvTwoDimSymbDensity))
            {
                UldTwoDimSymb.Code2D.ModuleXDot = NarrowBarWidth(LvTwoDimSymbDensity);
            }
            else
            {
                UldTwoDimSymb.Code2D.ModuleXDot = 2;
                if (Context.Options.AdvancedOptions.WarningOnDesignDifferences)
                {
                    Context.Report.AddMessage(MessageSeverity.Warning, MessageID.InavalideParametrs, "Density");
                }
            }
            if (LvTwoDimSymb.rss14.hr > 0)
            {
                UldTwoDimSymb.HumanReadable = new HumanReadable();
                ConvertHumanReadable(UldTwoDimSymb.HumanReadable);
            }
            Code2DPropertiesUpdate("SpaceCorrectionWidth", "0");
            Code2DPropertiesUpdate("SpaceCorrectionHeight", "0");
            Code2DPropertiesUpdate("ConstructionMode", LvTwoDimSymb.mode);
            // A DataBar subtype that is not in RSS14Type is reported as an unsupported subtype
            // instead of leaking the KeyNotFoundException.
            try
            {
                Code2DPropertiesUpdate("Model", SymbologyCodeConverter.RSS14Type[LvTwoDimSymb.rss14.type]);
            }
            catch (KeyNotFoundException)
            {
                throw new ObjectNotSupportedException(null, MessageID.BarcodeSubTypeNotSupported, LvTwoDimSymb.type);
            }
            Code2DPropertiesUpdate("SeparatorRowHeight", "4");
            UldTwoDimSymb.Code2D.ColumnsCount = LvTwoDimSymb.rss14.segments;
            BCodeLibType bCodeLibType = LvBCodeTypeToBCodeLibSubType(SymbologyType);
            // Only plain and truncated GS1 DataBar are shifted by 9 source units, along X for
            // orientation 0 and along Y for orientation 2. All other subtypes and orientations
            // keep their location.
            if (bCodeLibType == BCodeLibType.BC_GS1DATABAR || bCodeLibType == BCodeLibType.BC_GS1DATABARTRN)
            {
                switch (BarcodeOrientation)
                {
                    case 0:
                        Location.X += Geometry.LvCoordToCs(9);
                        break;
                    case 2:
                        Location.Y += Geometry.LvCoordToCs(9);
                        break;
                }
            }
        }

        /// <summary>
        /// For the DataBar family the linear module height is a fixed value per type. Paired
        /// even/odd types share one value, for example 2 and 3 give 13. For other types, or a
        /// DataBar type above 11, the result is the height in dots divided by the module width. For
        /// example, 150 / 4 gives 37.
        /// </summary>
        private int CompositeLinearHeight(int height)
        {
            LVCode2D symbologyType = SymbologyType;
            if (symbologyType == LVCode2D.RSS14 || symbologyType == LVCode2D.GS1_DATABAR)
            {
                switch (CompositeBarType)
                {
                    case 0:
                    case 1:
                        return 33;
                    case 2:
                    case 3:
                        return 13;
                    case 4:
                    case 5:
                        return 12;
                    case 6:
                    case 7:
                        return 33;
                    case 8:
                    case 9:
                        return 34;
                    case 10:
                    case 11:
                        return 10;
                }
            }
            return NarrowBarHeight(height) / NarrowBarWidth(LvTwoDimSymbDensity);
        }

        /// <summary>
        /// Composite data joins the linear and 2D parts with a '|'. The module width and the linear
        /// height both come from the shared sizing helpers. Human-readable text is added only when
        /// the relevant hr flag is set.
        /// </summary>
        private void InitCompositeProperties()
        {
            UldTwoDimSymb.Data = CreateCompositeData();
            UldTwoDimSymb.Code2D.ModuleXDot = NarrowBarWidth(LvTwoDimSymbDensity);
            UldTwoDimSymb.Code2D.ModuleYDot = CompositeLinearHeight(LvTwoDimSymb.eanUccComp.linearHeight);
            if (CompositeBarHR)
            {
                UldTwoDimSymb.HumanReadable = new HumanReadable();
                ConvertHumanReadable(UldTwoDimSymb.HumanReadable);
            }
            Code2DPropertiesUpdate("SpaceCorrectionWidth", "0");
            Code2DPropertiesUpdate("SpaceCorrectionHeight", "0");
            Code2DPropertiesUpdate("ConstructionMode", LvTwoDimSymb.mode);
            // Both UPC/EAN composite and GS1 composite count as GS1Composite, so they read the GS1
            // part-type table. DataBar composites use the other table.
            Code2DPropertiesUpdate("Model", GS1Composite ? SymbologyCodeConverter.GetGS1CompositePartType[CompositeBarType] : SymbologyCodeConverter.GetCompositePartType[CompositeBarType]);
            UldTwoDimSymb.Code2D.ColumnsCount = CompositeBarSegments;
            Code2DPropertiesUpdate("SeparatorRowHeight", "4");
        }

        /// <summary>
        /// Aztec takes only the module width from the source. The other three properties are fixed
        /// values.
        /// </summary>
        private void InitAztecProperties()
        {
            UldTwoDimSymb.Code2D.ModuleXDot = NarrowBarWidth(LvTwoDimSymbDensity);
            Code2DPropertiesUpdate("ReaderInitialisationSymbol", 0);
            Code2DPropertiesUpdate("VerticallyFlip", "0");
            Code2DPropertiesUpdate("Symbols", "1");
        }

        /// <summary>
        /// Mesa data uses the same linear|composite join as composites. The host type goes through
        /// AztecMessaHostType, so an unmapped host throws KeyNotFoundException.
        /// </summary>
        private void InitAztecMesaProperties()
        {
            UldTwoDimSymb.Code2D.ModuleXDot = NarrowBarWidth(LvTwoDimSymbDensity);
            UldTwoDimSymb.Data = CreateCompositeData();
            Code2DPropertiesUpdate("ReaderInitialisationSymbol", LvTwoDimSymb.aztecMesa.readerInitSymb);
            Code2DPropertiesUpdate("BarrierSymbol", LvTwoDimSymb.aztecMesa.barrierBar);
            Code2DPropertiesUpdate("SymbologyHost", SymbologyCodeConverter.AztecMessaHostType[LvTwoDimSymb.aztecMesa.linearHost]);
            Code2DPropertiesUpdate("SymetryConfiguration", LvTwoDimSymb.aztecMesa.symmetry);
            Code2DPropertiesUpdate("Symbols", "1");
        }

        /// <summary>
        /// Groups the DataMatrix quality levels, old and new codes alike, into five ECC strings.
        /// Any other value, including ones outside the enum, becomes "200", which
        /// InitDataMatrixProperties treats as the precondition for a rectangular symbol.
        /// </summary>
        private static string ConvertToCsDataMatrixEcc(int errorCorrection)
        {
            switch ((SymbologyCodeConverter.DataMatrixECC)errorCorrection)
            {
                case SymbologyCodeConverter.DataMatrixECC.IDM_QUAL_000_OVHD_00:
                case SymbologyCodeConverter.DataMatrixECC.IDM_OLD_QUAL_000_OVHD_00:
                    return "0";
                case SymbologyCodeConverter.DataMatrixECC.IDM_QUAL_010_OVHD_25:
                case SymbologyCodeConverter.DataMatrixECC.IDM_QUAL_040_OVHD_33:
                case SymbologyCodeConverter.DataMatrixECC.IDM_QUAL_050_OVHD_25:
                case SymbologyCodeConverter.DataMatrixECC.IDM_OLD_QUAL_010_OVHD_25:
                case SymbologyCodeConverter.DataMatrixECC.IDM_OLD_QUAL_040_OVHD_33:
                case SymbologyCodeConverter.DataMatrixECC.IDM_OLD_QUAL_050_OVHD_25:
                    return "50";
                case SymbologyCodeConverter.DataMatrixECC.IDM_QUAL_060_OVHD_50:
                case SymbologyCodeConverter.DataMatrixECC.IDM_QUAL_070_OVHD_33:
                case SymbologyCodeConverter.DataMatrixECC.IDM_QUAL_080_OVHD_33:
                case SymbologyCodeConverter.DataMatrixECC.IDM_OLD_QUAL_060_OVHD_50:
                case SymbologyCodeConverter.DataMatrixECC.IDM_OLD_QUAL_070_OVHD_33:
                case SymbologyCodeConverter.DataMatrixECC.IDM_OLD_QUAL_080_OVHD_33:
                    return "80";
                case SymbologyCodeConverter.DataMatrixECC.IDM_QUAL_090_OVHD_67:
                case SymbologyCodeConverter.DataMatrixECC.IDM_QUAL_100_OVHD_50:
                case SymbologyCodeConverter.DataMatrixECC.IDM_OLD_QUAL_090_OVHD_67:
                case SymbologyCodeConverter.DataMatrixECC.IDM_OLD_QUAL_100_OVHD_50:
                    return "100";
                case SymbologyCodeConverter.DataMatrixECC.IDM_QUAL_110_OVHD_75:
                case SymbologyCodeConverter.DataMatrixECC.IDM_QUAL_120_OVHD_50:
                case SymbologyCodeConverter.DataMatrixECC.IDM_QUAL_130_OVHD_67:
                case SymbologyCodeConverter.DataMatrixECC.IDM_QUAL_140_OVHD_75:
                case SymbologyCodeConverter.DataMatrixECC.IDM_OLD_QUAL_110_OVHD_75:
                case SymbologyCodeConverter.DataMatrixECC.IDM_OLD_QUAL_120_OVHD_50:
                case SymbologyCodeConverter.DataMatrixECC.IDM_OLD_QUAL_130_OVHD_67:
                case SymbologyCodeConverter.DataMatrixECC.IDM_OLD_QUAL_140_OVHD_75:
                    return "140";
                default:
                    return "200";
            }
        }

        /// <summary>
        /// Only DataMatrix, QR and MaxiCode get an ECC here. Other codes keep the value set earlier
        /// (the empty string from ConvertCode2D, or the PDF417 value set afterwards).
        /// </summary>
        private void InitSymbologyECC()
        {
            switch ((SymbologyCodes)UldTwoDimSymb.SymbologyCode)
            {
                case SymbologyCodes.DataMatrix:
                    UldTwoDimSymb.Code2D.ECC = ConvertToCsDataMatrixEcc(LvTwoDimSymb.datamatrix.ecc);
                    break;
                case SymbologyCodes.QRCODE:
                    // QR levels 0–3 map to Q, H, M and L in that order. Any other value leaves the
                    // ECC unchanged.
                    switch (LvTwoDimSymb.qrCode.ecc)
                    {
                        case 0:
                            UldTwoDimSymb.Code2D.ECC = "Q";
                            break;
                        case 1:
                            UldTwoDimSymb.Code2D.ECC = "H";
                            break;
                        case 2:
                            UldTwoDimSymb.Code2D.ECC = "M";
                            break;
                        case 3:
                            UldTwoDimSymb.Code2D.ECC = "L";
                            break;
                    }
                    break;
                case SymbologyCodes.MaxiCode:
                    UldTwoDimSymb.Code2D.ECC = "Default";
                    break;
            }
        }

        private string LinearData => LvTwoDimSymb.text_string;

        private string CompositeData => LvTwoDimSymb.text_string2;

        /// <summary>
        /// Joins the two texts with '|'. An empty or null composite part is replaced by the pattern
        /// character, so the separator is never the last character. For example, "0123" with no
        /// second text becomes "0123|" followed by that character.
        /// </summary>
        private string CreateCompositeData()
        {
            string compositeData = CompositeData;
            return LinearData + $"|{(string.IsNullOrEmpty(compositeData) ? CompositeDataPattern.ToString() : compositeData)}";
        }

        /// <summary>
        /// Must run before ConvertCode2D and the property setup, because it creates the Code2D they
        /// write into. A rotated QR code is always graphic. Otherwise the barcode is a device
        /// barcode unless force_as_graphics is exactly 1.
        /// </summary>
        protected override void InitSettings()
        {
            base.InitSettings();
            UldTwoDimSymb.Code2D = new Code2D();
            UldTwoDimSymb.Name = ObjectName;
            if (SymbologyType == LVCode2D.QRCODE && BarcodeOrientation > 0)
            {
                UldTwoDimSymb.IsDevice = false;
            }
            else
            {
                UldTwoDimSymb.IsDevice = !(LvTwoDimSymb.force_as_graphics == 1);
            }
            UldTwoDimSymb.ShapeSettings.Rotation = Geometry.LvOrientationToCSRotation(BarcodeOrientation);
            UldTwoDimSymb.Location.AnchorPoint = Geometry.LvAnchrorPointToCSRotation(BarcodeOrientation);
        }

        /// <summary>
        /// Copies the raw multipliers and grid sizes and clears the ECC. Later steps may overwrite
        /// any of these values.
        /// </summary>
        private void ConvertCode2D(Code2D code2d)
        {
            code2d.ModuleX = LvTwoDimSymb.x_multiplier;
            code2d.ModuleY = LvTwoDimSymb.y_multiplier;
            code2d.ColumnsCount = LvTwoDimSymb.cols;
            code2d.RowsCount = LvTwoDimSymb.rows;
            code2d.ECC = string.Empty;
        }

        /// <summary>
        /// The alignment is the source font orientation plus one, used only when that number names
        /// a defined enum member, because Enum.GetName returns null otherwise. An undefined value
        /// falls back to Center, and an undefined position falls back to Below.
        /// </summary>
        private void ConvertHumanReadable(HumanReadable humanReadable)
        {
            humanReadable.Font = new global::Converter.Font();
            if (!string.IsNullOrEmpty(System.Enum.GetName(typeof(HumanReadable.EnumHRAlignment), LvTwoDimSymb.lf.lfOrientation + 1)))
            {
                humanReadable.Alignment = (HumanReadable.EnumHRAlignment)(LvTwoDimSymb.lf.lfOrientation + 1);
            }
            else
            {
                humanReadable.Alignment = HumanReadable.EnumHRAlignment.Center;
            }
            if (!string.IsNullOrEmpty(System.Enum.GetName(typeof(HumanReadable.EnumHRPosition), HRPosition)))
            {
                humanReadable.Position = (HumanReadable.EnumHRPosition)HRPosition;
            }
            else
            {
                humanReadable.Position = HumanReadable.EnumHRPosition.Below;
            }
            ConvertFont(humanReadable.Font);
            humanReadable.IncludeCheck = true;
            humanReadable.Gap = Geometry.LvCoordToCs(1);
            humanReadable.OutputMask = OutputTemplate;
        }

        /// <summary>
        /// Resolves the exact library subtype from the source subtype. DataBar types outside 0–11
        /// and any other symbology return BC_NONE. Composite types above 4 fall to the C variant.
        /// </summary>
        private BCodeLibType LvBCodeTypeToBCodeLibSubType(LVCode2D symbologyType)
        {
            switch (symbologyType)
            {
                case LVCode2D.RSS14:
                    switch (LvTwoDimSymb.rss14.type)
                    {
                        case 0:
                            return BCodeLibType.BC_RSS14;
                        case 1:
                            return BCodeLibType.BC_RSS14COMPOSITE;
                        case 2:
                            return BCodeLibType.BC_RSS14T;
                        case 3:
                            return BCodeLibType.BC_RSS14TCOMPOSITE;
                        case 4:
                            return BCodeLibType.BC_RSS14S;
                        case 5:
                            return BCodeLibType.BC_RSS14SCOMPOSITE;
                        case 6:
                            return BCodeLibType.BC_RSS14SO;
                        case 7:
                            return BCodeLibType.BC_RSS14SOCOMPOSITE;
                        case 8:
                            return BCodeLibType.BC_RSS14E;
                        case 9:
                            return BCodeLibType.BC_RSS14ECOMPOSITE;
                        case 10:
                            return BCodeLibType.BC_RSS14L;
                        case 11:
                            return BCodeLibType.BC_RSS14LCOMPOSITE;
                    }
                    break;
                case LVCode2D.UPCEANCOMPOSITE:
                    switch (LvTwoDimSymb.eanUccComp.type)
                    {
                        case 0:
                            return BCodeLibType.BC_UPCACOMPOSITE;
                        case 1:
                            return BCodeLibType.BC_UPCECOMPOSITE;
                        case 2:
                            return BCodeLibType.BC_EAN8COMPOSITE;
                        case 3:
                            return BCodeLibType.BC_EAN13COMPOSITE;
                        case 4:
                            return BCodeLibType.BC_U128ACOMPOSITE;
                        default:
                            return BCodeLibType.BC_U128CCOMPOSITE;
                    }
                case LVCode2D.GS1_DATABAR:
                    switch (LvTwoDimSymb.rss14.type)
                    {
                        case 0:
                            return BCodeLibType.BC_GS1DATABAR;
                        case 1:
                            return BCodeLibType.BC_GS1DATABARCOMP;
                        case 2:
                            return BCodeLibType.BC_GS1DATABARTRN;
                        case 3:
                            return BCodeLibType.BC_GS1DATABARTRNCOMP;
                        case 4:
                            return BCodeLibType.BC_GS1DATABARSTK;
                        case 5:
                            return BCodeLibType.BC_GS1DATABARSTKCOMP;
                        case 6:
                            return BCodeLibType.BC_GS1DATABAROMN;
                        case 7:
                            return BCodeLibType.BC_GS1DATABAROMNCOMP;
                        case 8:
                            return BCodeLibType.BC_GS1DATABAREXP;
                        case 9:
                            return BCodeLibType.BC_GS1DATABAREXPCOMP;
                        case 10:
                            return BCodeLibType.BC_GS1DATABARLIM;
                        case 11:
                            return BCodeLibType.BC_GS1DATABARLIMCOMP;
                    }
                    break;
                case LVCode2D.GS1_COMPOSITE:
                    switch (LvTwoDimSymb.eanUccComp.type)
                    {
                        case 0:
                            return BCodeLibType.BC_UPCACOMPOSITE;
                        case 1:
                            return BCodeLibType.BC_UPCECOMPOSITE;
                        case 2:
                            return BCodeLibType.BC_EAN8COMPOSITE;
                        case 3:
                            return BCodeLibType.BC_EAN13COMPOSITE;
                        case 4:
                            return BCodeLibType.BC_GS1_COMPOSITE_AB;
                        default:
                            return BCodeLibType.BC_GS1_COMPOSITE_C;
                    }
            }
            return BCodeLibType.BC_NONE;
        }

        /// <summary>
        /// False when no human-readable part was created, so the notch check in
        /// NotchPositionTheText only applies when text is present.
        /// </summary>
        private bool HumanBelow
        {
            get
            {
                if (UldTwoDimSymb.HumanReadable == null)
                {
                    return false;
                }
                return UldTwoDimSymb.HumanReadable.Position == HumanReadable.EnumHRPosition.Below;
            }
        }

        /// <summary>
        /// The text is fitted to the notch only for UPC-A, UPC-E, EAN-8 and EAN-13 composites in
        /// the UCC or GS1 families, and only when the text sits below the bars.
        /// </summary>
        private bool NotchPositionTheText(BCodeLibType barCodeType, BCodeLibType barCodeSubType)
        {
            if (barCodeType == BCodeLibType.BC_UCCCOMPOSITE || barCodeType == BCodeLibType.BC_GS1COMPOSITE)
            {
                if (barCodeSubType == BCodeLibType.BC_UPCACOMPOSITE || barCodeSubType == BCodeLibType.BC_UPCECOMPOSITE || barCodeSubType == BCodeLibType.BC_EAN8COMPOSITE || barCodeSubType == BCodeLibType.BC_EAN13COMPOSITE)
                {
                    if (HumanBelow)
                    {
                        return true;
                    }
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the human-readable font height in points. It builds the font in device pixels,
        /// measures the sample digits on the screen DC, and, if a notch applies, rescales the
        /// height so the ten digits fit. The finally block always selects the old font back,
        /// releases the DC and deletes the font handle, even if a call throws.
        /// </summary>
        private double GetCorrectedHumanReadableSize(global::Converter.Font font)
        {
            double result = 0.0;
            double height = 0.0;
            nint hdc = System.IntPtr.Zero;
            nint fontHandle = System.IntPtr.Zero;
            nint previousFont = System.IntPtr.Zero;
            try
            {
                double dpi = IsPortraitOrientation(BarcodeOrientation) ? Context.PrinterConverter.VertDPI : Context.PrinterConverter.HorzDPI;
                // A negative height is treated as points and converted to pixels at the chosen
                // DPI. A non-negative height is used as a pixel height unchanged.
                if (font.Height < 0)
                {
                    height = Geometry.RoundDiv((int)(font.Height * dpi), 72u);
                }
                else
                {
                    height = font.Height;
                }
                fontHandle = CreateFont((int)height, font.Width, font.Escapement, font.Orientation, font.Weight, (font.Italic ? 1u : 0u), 0u, 0u, 0u, (uint)font.OutPrecision, (uint)font.ClipPrecision, (uint)font.Quality, (uint)font.PitchAndFamily, font.FaceName);
                hdc = GetDC(System.IntPtr.Zero);
                previousFont = SelectObject(hdc, fontHandle);
                SIZE lpSize = default(SIZE);
                GetTextExtentPoint32(hdc, "0123456789", 10, out lpSize);
                double textWidth = lpSize.cx;
                double notchWidth = 0.0;
                // The notch is six modules wide. With ModuleXDot 2 the notch is 12 dots, so the
                // ten digits should measure between 96 and 120.
                if (LvBCodeTypeToBCodeLibType.ContainsKey(SymbologyType))
                {
                    BCodeLibType barCodeType = LvBCodeTypeToBCodeLibType[SymbologyType];
                    BCodeLibType barCodeSubType = LvBCodeTypeToBCodeLibSubType(SymbologyType);
                    if (NotchPositionTheText(barCodeType, barCodeSubType) && UldTwoDimSymb.Code2D.ModuleXDot.HasValue)
                    {
                        notchWidth = UldTwoDimSymb.Code2D.ModuleXDot.Value * 6;
                    }
                }
                // When the measured width falls outside 8–10 notch widths, the height is scaled so
                // the width becomes exactly ten notch widths. For example, height 40 and width 150
                // with a 12-dot notch give (int)(40·120/150) = 32. The old font is deselected and
                // deleted before the new one is created.
                if (notchWidth != 0.0 && (lpSize.cx > notchWidth * 10.0 || lpSize.cx < notchWidth * 8.0))
                {
                    height = (int)(height * notchWidth * 10.0 / textWidth);
                    SelectObject(hdc, previousFont);
                    DeleteObject(fontHandle);
                    fontHandle = System.IntPtr.Zero;
                    fontHandle = CreateFont((int)height, font.Width, font.Escapement, font.Orientation, font.Weight, (font.Italic ? 1u : 0u), 0u, 0u, 0u, (uint)font.OutPrecision, (uint)font.ClipPrecision, (uint)font.Quality, (uint)font.PitchAndFamily, font.FaceName);
                    previousFont = SelectObject(hdc, fontHandle);
                    GetTextExtentPoint32(hdc, "0123456789", 10, out lpSize);
                    textWidth = lpSize.cx;
                }
                // Converts the pixel height back to points. For example, 32 pixels at 300 DPI is
                // about 7.68 before RoundDiv. The absolute value is returned, because negative
                // heights go through this path unchanged in sign.
                result = Geometry.RoundDiv((int)(height * 72.0), (uint)dpi);
                return System.Math.Abs(result);
            }
            finally
            {
                if (hdc != System.IntPtr.Zero)
                {
                    if (previousFont != System.IntPtr.Zero)
                    {
                        SelectObject(hdc, previousFont);
                    }
                    ReleaseDC(System.IntPtr.Zero, hdc);
                }
                if (fontHandle != System.IntPtr.Zero)
                {
                    DeleteObject(fontHandle);
                }
            }
        }

        /// <summary>
        /// Fills the font from the source LOGFONT. Escapement and orientation are both set to the
        /// barcode rotation, so the text turns with the barcode, and bold is set for weights above
        /// 400.
        /// </summary>
        private void ConvertFont(global::Converter.Font font)
        {
            LOGFONT lf = LvTwoDimSymb.lf;
            font.FaceName = lf.lfFaceName;
            font.FontHeightInPoints = true;
            font.Escapement = UldTwoDimSymb.ShapeSettings.Rotation;
            font.Orientation = UldTwoDimSymb.ShapeSettings.Rotation;
            font.OutPrecision = 7;
            font.ClipPrecision = 0;
            font.Quality = 0;
            font.Height = lf.lfHeight;
            // A negative LOGFONT height is converted to points using the screen's vertical DPI.
            // With integer division it stays negative: −13 at 96 DPI gives −9.
            // GetCorrectedHumanReadableSize then reads the negative sign as "points".
            if (font.Height < 0)
            {
                nint screenDC = GetDC(System.IntPtr.Zero);
                int screenDpiY = GetDeviceCaps(screenDC, LOGPIXELSY);
                ReleaseDC(System.IntPtr.Zero, screenDC);
                font.Height = font.Height * 72 / screenDpiY;
            }
            font.Width = 0;
            font.WidthRatio = 100;
            font.Weight = LvTwoDimSymb.lf.lfWeight;
            font.Italic = lf.lfItalic != 0;
            font.Bold = lf.lfWeight > 400;
            // The final height is always the corrected value in points from
            // GetCorrectedHumanReadableSize.
            font.Height = (int)GetCorrectedHumanReadableSize(font);
        }

        /// <summary>
        /// Only PDF417 and the two DataMatrix types wrap their data in the FileToData formula.
        /// </summary>
        private bool Is2DBarcodeSupportDefaultDataFromFile
        {
            get
            {
                switch (SymbologyType)
                {
                    case LVCode2D.DATAMATRIX:
                    case LVCode2D.PDF_417:
                    case LVCode2D.GS1_DATAMATRIX:
                        return true;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Passed to FileToData as its third argument.
        /// </summary>
        private int MaxDataSizeForDataFromFile => 10000;

        /// <summary>
        /// The same value is passed as both of the first two FileToData arguments. The formula's
        /// output length is raised to at least MaxDataLength.
        /// </summary>
        private string CreateFormulaForDataFromFile(string dataValue)
        {
            FormulaVariable formulaVariable = new FormulaVariable(Context, ObjectName, bConcatNameWithType: true);
            formulaVariable.VariableSettings.Output.MaxLength = System.Math.Max(formulaVariable.VariableSettings.Output.MaxLength, MaxDataLength);
            return formulaVariable.CreateLinked($"FileToData({dataValue}, {dataValue}, {MaxDataSizeForDataFromFile})");
        }

        /// <summary>
        /// Allowed linear-part lengths for each composite type. UPC/EAN types 0–3 have one fixed
        /// length, 4 and 5 have ranges, and DataBar types share sets. Any unlisted type gives an
        /// empty array.
        /// </summary>
        private int[] CompositeLinearDataLengths
        {
            get
            {
                switch (SymbologyType)
                {
                    case LVCode2D.UPCEANCOMPOSITE:
                    case LVCode2D.GS1_COMPOSITE:
                        switch (CompositeBarType)
                        {
                            case 0:
                                return new int[1] { 11 };
                            case 1:
                                return new int[1] { 6 };
                            case 2:
                                return new int[1] { 7 };
                            case 3:
                                return new int[1] { 12 };
                            case 4:
                                return new int[3] { 5, 7, 48 };
                            case 5:
                                return new int[2] { 3, 48 };
                        }
                        break;
                    case LVCode2D.RSS14:
                    case LVCode2D.GS1_DATABAR:
                        switch (CompositeBarType)
                        {
                            case 0:
                            case 1:
                            case 2:
                            case 4:
                            case 5:
                            case 6:
                            case 7:
                                return new int[2] { 13, 14 };
                            case 3:
                                return new int[1] { 13 };
                            case 8:
                            case 9:
                                return new int[2] { 15, 90 };
                            case 10:
                            case 11:
                                return new int[2] { 1, 13 };
                        }
                        break;
                }
                return new int[0];
            }
        }

        private bool HasBarcodeCompositeData
        {
            get
            {
                switch (SymbologyType)
                {
                    case LVCode2D.RSS14:
                    case LVCode2D.GS1_DATABAR:
                        // For the DataBar family every odd type number is the composite variant of
                        // the even type before it (1, 3, ... 11), which matches the pairing in
                        // LvBCodeTypeToBCodeLibSubType.
                        return CompositeBarType % 2 != 0;
                    case LVCode2D.UPCEANCOMPOSITE:
                    case LVCode2D.GS1_COMPOSITE:
                        return true;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Finds the output settings of an existing formula or import with this name. It returns
        /// null for literals and for variables of any other kind.
        /// </summary>
        private global::Converter.Output OutputSettingsOfVariable(string variableName)
        {
            if (!Context.DocumentConverter.IsNameOfVariable(variableName))
            {
                return null;
            }
            global::Converter.Variables variables = Context.Document.Variables;
            if (variables.Formulas[variableName] is global::Converter.Formula formula)
            {
                return formula.Output;
            }
            if (variables.Imports[variableName] is Import import)
            {
                return import.Output;
            }
            return null;
        }

        /// <summary>
        /// Wraps the barcode data in a DataBarData formula that carries the allowed lengths and a
        /// composite flag. When the source is fixed and no variable exists yet, the literal data is
        /// quoted and used as the input, and Data is cleared so the formula alone supplies it.
        /// </summary>
        private string UpdateCompositeBarCodeVariable(string variableName)
        {
            int[] lengths = CompositeLinearDataLengths;
            int minLength = lengths.Min();
            int maxLength = lengths.Max();
            if (IsDataSourceFixed && string.IsNullOrEmpty(ConvertedVariableName))
            {
                UldTwoDimSymb.Data = string.Empty;
                variableName = $"\"{LinearData}{(HasBarcodeCompositeData ? "|" + CompositeData : string.Empty)}\"";
            }
            if (string.IsNullOrEmpty(variableName))
            {
                return variableName;
            }
            // For RSS with a template, each '*' in the mask counts as one digit, and the length
            // bounds are clamped to that count. For example, with lengths {13,14} and 13 stars,
            // both bounds become 13.
            if (UldTwoDimSymb.SymbologyCode == (int)SymbologyCodes.RSS && !string.IsNullOrEmpty(OutputTemplate))
            {
                int maskDigits = OutputTemplate.Count((char ch) => ch == '*');
                minLength = System.Math.Min(minLength, maskDigits);
                maxLength = System.Math.Max(minLength, System.Math.Min(maxLength, maskDigits));
            }
            // The list starts with the minimum and adds, in array order, each length that is above
            // the last accepted one and below the maximum. For {5,7,48} that gives "5;7", with 48
            // passed separately as the maximum.
            string lengthList = minLength.ToString();
            foreach (int length in lengths)
            {
                if (length > minLength && length < maxLength)
                {
                    minLength = length;
                    lengthList = lengthList + ";" + length;
                }
            }
            // The formula is named after the object with a "_Data" suffix. It copies the maximum
            // length of the wrapped variable when that variable has output settings.
            FormulaVariable formulaVariable = new FormulaVariable(Context, ObjectName + "_Data", bConcatNameWithType: false);
            global::Converter.Output output = OutputSettingsOfVariable(variableName);
            if (output != null)
            {
                formulaVariable.VariableSettings.Output.MaxLength = output.MaxLength;
            }
            // A variable name is quoted through QuoteData before being embedded. A literal,
            // already wrapped in quotes above, is inserted as it is.
            return formulaVariable.CreateLinked($"DataBarData({(Context.DocumentConverter.IsNameOfVariable(variableName) ? QuoteData(variableName) : variableName)},\"{lengthList}\",\"{maxLength}\",\"{(HasBarcodeCompositeData ? "1" : "0")}\")");
        }

        /// <summary>
        /// Wraps an existing formula's expression using a format string whose {0} is replaced by
        /// the current expression. If the variable has no formula, a linked "_Data" formula is
        /// created first and then wrapped. It returns the formula that was edited.
        /// </summary>
        private global::Converter.Formula UpdateFormulaExpression(string variableName, string expression)
        {
            global::Converter.Formula formula = Context.Document.Variables.Formulas[variableName];
            if (formula == null)
            {
                FormulaVariable formulaVariable = new FormulaVariable(Context, ObjectName + "_Data", bConcatNameWithType: false);
                global::Converter.Output output = OutputSettingsOfVariable(variableName);
                formulaVariable.VariableSettings.Output.MaxLength = ((output != null) ? output.MaxLength : MaxDataLength);
                string linkedName = formulaVariable.CreateLinked(Context.DocumentConverter.IsNameOfVariable(variableName) ? QuoteData(variableName) : variableName);
                formula = Context.Document.Variables.Formulas[linkedName];
            }
            // Braces in the pattern must be doubled. The GS1 DataMatrix pattern writes {{FNC1}},
            // which becomes a literal {FNC1} prefix after formatting.
            formula.Expression = string.Format(expression, formula.Expression);
            return formula;
        }

        /// <summary>
        /// Rewrites the data for each symbology. DataBar and composites get the DataBarData
        /// wrapper, while DataMatrix, QR, Code16K and Aztec double every backslash. It returns the
        /// variable name to store, which may be a newly created formula.
        /// </summary>
        private string UpdateExpression(string variableName)
        {
            switch (SymbologyType)
            {
                case LVCode2D.RSS14:
                case LVCode2D.UPCEANCOMPOSITE:
                case LVCode2D.GS1_COMPOSITE:
                case LVCode2D.GS1_DATABAR:
                    return UpdateCompositeBarCodeVariable(variableName);
                case LVCode2D.DATAMATRIX:
                    return UpdateFormulaExpression(variableName, "ReplaceString({0}, \"\\\", \"\\\\\")").Name;
                case LVCode2D.GS1_DATAMATRIX:
                    return UpdateFormulaExpression(variableName, "\"{{FNC1}}\" & ReplaceString({0}, \"\\\", \"\\\\\")").Name;
                case LVCode2D.QRCODE:
                case LVCode2D.CODE16AUTO:
                case LVCode2D.CODE16A:
                case LVCode2D.CODE16B:
                case LVCode2D.CODE16C:
                case LVCode2D.AZTEC:
                case LVCode2D.AZTECMESA:
                    // Without a variable, the backslashes in the literal data are doubled directly
                    // and the empty name is returned unchanged.
                    if (string.IsNullOrEmpty(variableName))
                    {
                        ConvertedData = ConvertedData.Replace("\\", "\\\\");
                    }
                    else
                    {
                        return UpdateFormulaExpression(variableName, "ReplaceString({0}, \"\\\", \"\\\\\")").Name;
                    }
                    break;
            }
            return variableName;
        }

        /// <summary>
        /// Handles fixed data. File sources become a file-backed free variable. MaxiCode, composite
        /// and Aztec Mesa are skipped, because their Data was already built during property setup.
        /// Other types use either a local variable (when linked objects exist) or a literal.
        /// </summary>
        public override void ProcessFixedDataSource()
        {
            if (IsDataSourceFromFile)
            {
                string fileName = FileNameConversion.ConvertTextFileName(Context, LvTextData);
                // A failed file-name conversion only reports an error. The variable is still
                // created with the empty name.
                if (string.IsNullOrEmpty(fileName))
                {
                    Context.Report.AddMessage(MessageSeverity.Error, MessageID.FileNameConversionFailed, LvTextData);
                }
                FreeVariable freeVariable = new FreeVariable(Context, ObjectName);
                freeVariable.VariableSettings.Output.MaxLength = System.Math.Max(freeVariable.VariableSettings.Output.MaxLength, MaxDataLength);
                ConvertedVariableName = freeVariable.CreateFromFile(fileName);
            }
            else if (UldTwoDimSymb.SymbologyCode != (int)SymbologyCodes.MaxiCode && UldTwoDimSymb.SymbologyCode != (int)SymbologyCodes.COMPOSITE && UldTwoDimSymb.SymbologyCode != (int)SymbologyCodes.AztecMesa)
            {
                if (HasLinkedObjects)
                {
                    FreeVariable freeVariable = new FreeVariable(Context, ObjectName);
                    freeVariable.VariableSettings.Output.MaxLength = System.Math.Max(freeVariable.VariableSettings.Output.MaxLength, MaxDataLength);
                    ProcessVarSettings(freeVariable.VariableSettings, LvTextData);
                    ConvertedVariableName = freeVariable.CreateFreeLocal(LvTextData);
                }
                else
                {
                    UldTwoDimSymb.Data = LvTextData;
                    ConvertedVariableName = string.Empty;
                }
                // For PDF417 and DataMatrix the literal or variable is then wrapped in FileToData,
                // and Data is cleared so the barcode reads only from the formula.
                if (Is2DBarcodeSupportDefaultDataFromFile)
                {
                    UldTwoDimSymb.Data = string.Empty;
                    ConvertedVariableName = CreateFormulaForDataFromFile((!string.IsNullOrEmpty(ConvertedVariableName)) ? ConvertedVariableNameQuoted : $"\"{LvTextData}\"");
                }
            }
        }

        /// <summary>
        /// Runs the shared database handling first, then wraps its variable in FileToData for the
        /// file-capable types.
        /// </summary>
        public override void ProcessDatabaseDataSource(DataBaseVariable dataBaseVariable)
        {
            base.ProcessDatabaseDataSource(dataBaseVariable);
            if (Is2DBarcodeSupportDefaultDataFromFile)
            {
                ConvertedVariableName = CreateFormulaForDataFromFile(ConvertedVariableNameQuoted);
            }
        }

        /// <summary>
        /// Runs the shared prompt-at-print handling first, then wraps its variable in FileToData
        /// for the file-capable types.
        /// </summary>
        public override void ProcessWhenPrintedDataSource()
        {
            base.ProcessWhenPrintedDataSource();
            if (Is2DBarcodeSupportDefaultDataFromFile)
            {
                ConvertedVariableName = CreateFormulaForDataFromFile(ConvertedVariableNameQuoted);
            }
        }

        /// <summary>
        /// DataBar types read the flag from the rss14 record. Every other type reads it from the
        /// UPC/EAN composite record.
        /// </summary>
        private bool CompositeBarHR
        {
            get
            {
                if (SymbologyType == LVCode2D.RSS14 || SymbologyType == LVCode2D.GS1_DATABAR)
                {
                    return LvTwoDimSymb.rss14.hr > 0;
                }
                return LvTwoDimSymb.eanUccComp.hr > 0;
            }
        }

        /// <summary>
        /// True for both GS1 composite and UPC/EAN composite. Callers use it to choose the GS1
        /// part-type table.
        /// </summary>
        private bool GS1Composite
        {
            get
            {
                if (SymbologyType != LVCode2D.GS1_COMPOSITE)
                {
                    return SymbologyType == LVCode2D.UPCEANCOMPOSITE;
                }
                return true;
            }
        }

        /// <summary>
        /// Subtype number from the DataBar record for the DataBar family, and from the composite
        /// record for everything else. Many switches in this class depend on it.
        /// </summary>
        private int CompositeBarType
        {
            get
            {
                if (SymbologyType == LVCode2D.RSS14 || SymbologyType == LVCode2D.GS1_DATABAR)
                {
                    return LvTwoDimSymb.rss14.type;
                }
                return LvTwoDimSymb.eanUccComp.type;
            }
        }

        /// <summary>
        /// Segment count from the record that matches the family. It becomes ColumnsCount in the
        /// RSS and composite setups.
        /// </summary>
        private int CompositeBarSegments
        {
            get
            {
                if (SymbologyType == LVCode2D.RSS14 || SymbologyType == LVCode2D.GS1_DATABAR)
                {
                    return LvTwoDimSymb.rss14.segments;
                }
                return LvTwoDimSymb.eanUccComp.segments;
            }
        }

        /// <summary>
        /// Odd RSS14 subtypes are composite and move the barcode to the COMPOSITE symbology code.
        /// </summary>
        private bool RSSComposite
        {
            get
            {
                if (SymbologyType == LVCode2D.RSS14)
                {
                    return LvTwoDimSymb.rss14.type switch
                    {
                        11 => true,
                        13 => true,
                        9 => true,
                        7 => true,
                        1 => true,
                        3 => true,
                        5 => true,
                        _ => false,
                    };
                }
                return false;
            }
        }

        /// <summary>
        /// Same odd-subtype rule as RSSComposite, applied to GS1 DataBar.
        /// </summary>
        private bool GS1DataBarComposite
        {
            get
            {
                if (SymbologyType == LVCode2D.GS1_DATABAR)
                {
                    return LvTwoDimSymb.rss14.type switch
                    {
                        11 => true,
                        13 => true,
                        9 => true,
                        7 => true,
                        1 => true,
                        3 => true,
                        5 => true,
                        _ => false,
                    };
                }
                return false;
            }
        }

        private string CustomHROutputMask => LvTwoDimSymb.hrTemplate;

        /// <summary>
        /// DataBar always accepts a custom human-readable mask. UPC/EAN and GS1 composites accept
        /// one only from subtype 4 upward.
        /// </summary>
        private bool BarcodeSupportOutputMask
        {
            get
            {
                switch (SymbologyType)
                {
                    case LVCode2D.RSS14:
                    case LVCode2D.GS1_DATABAR:
                        return true;
                    case LVCode2D.UPCEANCOMPOSITE:
                    case LVCode2D.GS1_COMPOSITE:
                        return CompositeBarType >= 4;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// A mask that does not start with "(" gets "(01)" in front of it. Otherwise the first two
        /// '*' after the opening parenthesis become '0' and '1'. For example, "(**)**********"
        /// becomes "(01)**********".
        /// </summary>
        private string CompositeBarCodeAdjustHrOutputMask(string outputMask)
        {
            int index = outputMask.IndexOf('(');
            if (!outputMask.StartsWith("(") || index == -1)
            {
                return "(01)" + outputMask;
            }
            index = outputMask.IndexOf('*', index + 1);
            outputMask = ((index == -1) ? outputMask.Insert(index + 1, "0") : outputMask.Remove(index, 1).Insert(index, "0"));
            index = outputMask.IndexOf('*', index + 1);
            outputMask = ((index == -1) ? outputMask.Insert(index + 1, "1") : outputMask.Remove(index, 1).Insert(index, "1"));
            return outputMask;
        }

        /// <summary>
        /// Adjusts only DataBar composites whose part type is 1–4 or 6. The unsigned cast makes any
        /// value below 1 wrap to a large number, so one comparison covers the range 1–4.
        /// </summary>
        private string AdjustOutputTemplate(string outputMask)
        {
            LVCode2D symbologyType = SymbologyType;
            if ((symbologyType == LVCode2D.RSS14 || symbologyType == LVCode2D.GS1_DATABAR) && CheckIfComposite())
            {
                int partType = ((!GS1Composite) ? SymbologyCodeConverter.GetCompositePartType[CompositeBarType] : SymbologyCodeConverter.GetGS1CompositePartType[CompositeBarType]);
                if ((uint)(partType - 1) <= 3u || partType == 6)
                {
                    return CompositeBarCodeAdjustHrOutputMask(outputMask);
                }
            }
            return outputMask;
        }

        /// <summary>
        /// Empty when masks are unsupported or no template is set. Otherwise every '9' becomes a
        /// '*' digit slot, an '_' in the template triggers a warning, and the composite adjustment
        /// is applied last.
        /// </summary>
        private string OutputTemplate
        {
            get
            {
                if (!BarcodeSupportOutputMask || string.IsNullOrEmpty(CustomHROutputMask))
                {
                    return string.Empty;
                }
                StringBuilder stringBuilder = new StringBuilder(CustomHROutputMask);
                for (int i = 0; i < stringBuilder.Length; i++)
                {
                    if (stringBuilder[i] == '9')
                    {
                        stringBuilder[i] = '*';
                    }
                }
                if (CustomHROutputMask.Contains("_"))
                {
                    Context.Report.AddMessage(MessageSeverity.Warning, MessageID.BCodeUnderscoreSymbNotSupported, null);
                }
                return AdjustOutputTemplate(stringBuilder.ToString());
            }
        }

        /// <summary>
        /// DataMatrix and PDF417 have fixed caps. DataBar composites and composite subtypes other
        /// than 5 are capped at 366, and subtype 5 at 2710. Plain DataBar falls through to the same
        /// rule as other types: the larger of the base length and max_strlen, or, when a length is
        /// set or leading zeros exist, the larger of the zero count and max_strlen.
        /// </summary>
        public override int MaxDataLength
        {
            get
            {
                switch (SymbologyType)
                {
                    case LVCode2D.DATAMATRIX:
                    case LVCode2D.GS1_DATAMATRIX:
                        return 3116;
                    case LVCode2D.PDF_417:
                        return 2710;
                    case LVCode2D.RSS14:
                    case LVCode2D.GS1_DATABAR:
                        if (CheckIfComposite())
                        {
                            return 366;
                        }
                        break;
                    case LVCode2D.UPCEANCOMPOSITE:
                    case LVCode2D.GS1_COMPOSITE:
                        if (CompositeBarType != 5)
                        {
                            return 366;
                        }
                        return 2710;
                    default:
                        if (!IsStrLengthDefined && LeedingZerosCount == 0)
                        {
                            return System.Math.Max(base.MaxDataLength, (int)LvTwoDimSymb.max_strlen);
                        }
                        return System.Math.Max(LeedingZerosCount, (int)LvTwoDimSymb.max_strlen);
                }
                if (!IsStrLengthDefined && LeedingZerosCount == 0)
                {
                    return System.Math.Max(base.MaxDataLength, (int)LvTwoDimSymb.max_strlen);
                }
                return System.Math.Max(LeedingZerosCount, (int)LvTwoDimSymb.max_strlen);
            }
        }

        /// <summary>
        /// The data-source kind comes straight from the source record and selects which
        /// Process*DataSource override the base class runs.
        /// </summary>
        public override LvObjectsDatasources TypeDataSource => (LvObjectsDatasources)LvTwoDimSymb.datasource;

        /// <summary>
        /// An object counts as variable whenever any variable name was assigned, including formulas
        /// created by the expression rewriting.
        /// </summary>
        public override bool HasVariableObject => !string.IsNullOrEmpty(ConvertedVariableName);

        public override string ObjectName => LvTwoDimSymb.object_name;

        public override bool ClearAfterPrint => false;

        public override string Prompt => LvTwoDimSymb.prompt;

        public override string LvTextData => LvTwoDimSymb.text_string;

        public override DBData_Object DatabaseSettings => LvTwoDimSymb.stDb;

        /// <summary>
        /// No expression when the stored length is zero or less. Otherwise it reads one character
        /// fewer than the stored length from the unmanaged ANSI buffer.
        /// </summary>
        public override string LinkedExpression
        {
            get
            {
                if (LvTwoDimSymb.dyn_link_expression_length <= 0)
                {
                    return string.Empty;
                }
                return Marshal.PtrToStringAnsi(LvTwoDimSymb.dyn_link_expression, (int)LvTwoDimSymb.dyn_link_expression_length - 1);
            }
        }

        /// <summary>
        /// Reads and writes the barcode's literal Data, so clearing it here also clears what the
        /// barcode prints.
        /// </summary>
        public override string ConvertedData
        {
            get
            {
                return UldTwoDimSymb.Data;
            }
            set
            {
                UldTwoDimSymb.Data = value;
            }
        }

        /// <summary>
        /// Backed by the barcode's VariableName. An empty value means the barcode prints its
        /// literal Data.
        /// </summary>
        public override string ConvertedVariableName
        {
            get
            {
                return UldTwoDimSymb.VariableName;
            }
            set
            {
                UldTwoDimSymb.VariableName = value;
            }
        }

        /// <summary>
        /// Position code for the human-readable text. RSS reads the DataBar record. COMPOSITE reads
        /// the DataBar record for DataBar composites and the UPC/EAN composite record otherwise.
        /// Every other symbology returns 0.
        /// </summary>
        private int HRPosition
        {
            get
            {
                switch ((SymbologyCodes)UldTwoDimSymb.SymbologyCode)
                {
                    case SymbologyCodes.RSS:
                        return LvTwoDimSymb.rss14.hr;
                    case SymbologyCodes.COMPOSITE:
                        if (CheckIfComposite())
                        {
                            return LvTwoDimSymb.rss14.hr;
                        }
                        return LvTwoDimSymb.eanUccComp.hr;
                    default:
                        return 0;
                }
            }
        }

        protected override uint ForeColor => 0u;

        /// <summary>
        /// Virtual so a derived converter can change the orientation. Rotation, anchors, DPI choice
        /// and the MaxiCode mapping all read it.
        /// </summary>
        public virtual int BarcodeOrientation => LvTwoDimSymb.orientation;

        /// <summary>
        /// The source flag must be exactly 1. Any other value is treated as fixed, non-file data.
        /// </summary>
        public bool IsDataSourceFromFile => LvTwoDimSymb.FromFile == 1;
    }
}
