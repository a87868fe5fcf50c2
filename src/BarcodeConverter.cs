/*
 * Converts one barcode record from the source label model into a target Barcode with symbology,
 * bar geometry, human-readable font and data binding, then adds it to the document's barcode
 * collection. ConvertToUld sets the order: base conversion, then InitSettings (rotation, anchor,
 * Code1D, human-readable text, symbology, location), then generic data-source processing unless
 * the type needs its own, then per-type data rewriting, then digit-count padding. ConvertedData
 * and ConvertedVariableName read and write the target barcode's Data and VariableName, so every
 * step works on that one pair, and many steps replace the variable with a new formula that wraps
 * the previous one. For several graphical symbologies the human-readable point size is corrected
 * by measuring digit widths with GDI.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Converter; using String = System.String;
using static LvConverter.LvConstants;
using static LvConverter.LvObjects;

namespace LvConverter
{
    /// <summary>
    /// Holds no conversion state of its own beyond lookup tables. Everything produced is written
    /// straight into UldBarcode, the document variables and the report.
    /// </summary>
    public class BarcodeConverter : ObjectWithDSConverter
    {
        /// <summary>
        /// The Win32 and GDI imports below are used only by GetCorrectedHumanReadableSize. Every
        /// device context taken with GetDC there is given back with ReleaseDC, and every font made
        /// with CreateFont is deleted with DeleteObject.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern bool ReleaseDC(IntPtr hWnd, IntPtr hDC);

        /// <summary>
        /// A negative nHeight asks GDI for a font whose character height, not cell height, matches
        /// the absolute value. The corrector relies on this when it passes -(int)(fontHeight +
        /// 0.5).
        /// </summary>
        [DllImport("gdi32.dll")]
        private static extern IntPtr CreateFont(
            int nHeight,
            int nWidth,
            int nEscapement,
            int nOrientation,
            int fnWeight,
            uint fdwItalic,
            uint fdwUnderline,
            uint fdwStrikeOut,
            uint fdwCharSet,
            uint fdwOutputPrecision,
            uint fdwClipPrecision,
            uint fdwQuality,
            uint fdwPitchAndFamily,
            string lpszFace);

        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        [DllImport("gdi32.dll", ExactSpelling = true, SetLastError = true)]
        private static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);

        /// <summary>
        /// Mirrors the Win32 SIZE layout. GetTextExtentPoint32 fills it, and only cx, the text
        /// width in device units, is read.
        /// </summary>
        public struct SIZE
        {
            public int cx;
            public int cy;

            public SIZE(int cx, int cy) { this.cx = cx; this.cy = cy; }
        }

        /// <summary>
        /// cbString is the number of characters to measure. The only caller passes 10 with the
        /// ten-digit string "0123456789".
        /// </summary>
        [DllImport("gdi32.dll")]
        private static extern bool GetTextExtentPoint32(IntPtr hdc, string lpString, int cbString, out SIZE lpSize);

        #region Helpers

        /// <summary>
        /// Only types listed here can get a human-readable size correction.
        /// GetCorrectedHumanReadableSize checks ContainsKey before it looks a type up, so an
        /// unlisted type such as plain UPCA is never corrected.
        /// </summary>
        private Dictionary<LVCode1D, BCodeLibType> LvBCodeTypeToBCodeLibType = new Dictionary<LVCode1D, BCodeLibType>
        {
            { LVCode1D.EAN_UCC8, BCodeLibType.BC_UCC8 },
            { LVCode1D.EAN_UCC13, BCodeLibType.BC_UCC13 },
            { LVCode1D.EAN_UCC14, BCodeLibType.BC_UCC14 },
            { LVCode1D.UCC12, BCodeLibType.BC_UCC12 },
            { LVCode1D.UPC_EXTENDED_COUPON_CODE, BCodeLibType.BC_COUPONCODE_UPC },
            { LVCode1D.EAN_EXTENDED_COUPON_CODE, BCodeLibType.BC_COUPONCODE_EAN },
            { LVCode1D.GS1_128, BCodeLibType.BC_GS1_128 },
            { LVCode1D.GS1_UPC_EXTENDED_COUPON_CODE, BCodeLibType.BC_GS1COUPONCODE_UPC },
            { LVCode1D.GS1_EAN_EXTENDED_COUPON_CODE, BCodeLibType.BC_GS1COUPONCODE_EAN },
            { LVCode1D.ISBN13, BCodeLibType.BC_ISBN13 },
            { LVCode1D.EXT39, BCodeLibType.BC_EXT39 },
            { LVCode1D.EXT93, BCodeLibType.BC_EXT93 },
            { LVCode1D.ISBT128, BCodeLibType.BC_ISBT128 },
            { LVCode1D.ITF14, BCodeLibType.BC_ITF14 },
            { LVCode1D.INTELLIGENT_MAIL, BCodeLibType.BC_4STATEBARCODE }
        };

        /// <summary>
        /// Character tables for AdjustData. A data character equal to a PrintCode is replaced by
        /// the token "{PrintName}". Several characters can map to the same name, for example three
        /// different characters all become "{CODE C}" in this auto table.
        /// </summary>
        private readonly NON_PRINT_CODE[] _nonPrinterCode128Auto = new[]
        {
            new NON_PRINT_CODE("FNC3", 'Ç'),
            new NON_PRINT_CODE("FNC2", 'ü'),
            new NON_PRINT_CODE("SHIFT", 'é'),
            new NON_PRINT_CODE("CODE C", 'â'),
            new NON_PRINT_CODE("CODE B", 'ä'),
            new NON_PRINT_CODE("CODE A", 'à'),
            new NON_PRINT_CODE("FNC1", 'å'),
            new NON_PRINT_CODE("CODE A", '‡'),
            new NON_PRINT_CODE("CODE B", 'ˆ'),
            new NON_PRINT_CODE("CODE C", '‰'),
            new NON_PRINT_CODE("CODE C", 'ë'),
            new NON_PRINT_CODE("STOP", 'Š'),
        };

        /// <summary>
        /// In this subset table the same character that means CODE A in the auto table produces
        /// "{FNC4}". The meaning of a character therefore depends on which Code 128 variant is
        /// selected.
        /// </summary>
        private readonly NON_PRINT_CODE[] _nonPrinterCode128A = new[]
        {
            new NON_PRINT_CODE("FNC3", 'Ç'),
            new NON_PRINT_CODE("FNC2", 'ü'),
            new NON_PRINT_CODE("SHIFT", 'é'),
            new NON_PRINT_CODE("CODE C", 'â'),
            new NON_PRINT_CODE("CODE C", 'ë'),
            new NON_PRINT_CODE("CODE B", 'ä'),
            new NON_PRINT_CODE("FNC4", 'à'),
            new NON_PRINT_CODE("FNC1", 'å'),
            new NON_PRINT_CODE("CODE A", '‡'),
            new NON_PRINT_CODE("STOP", 'Š'),
        };

        /// <summary>
        /// In the B table the character that is CODE B in the auto table produces "{FNC4}" instead.
        /// </summary>
        private readonly NON_PRINT_CODE[] _nonPrinterCode128B = new[]
        {
            new NON_PRINT_CODE("FNC3", 'Ç'),
            new NON_PRINT_CODE("FNC2", 'ü'),
            new NON_PRINT_CODE("SHIFT", 'é'),
            new NON_PRINT_CODE("CODE C", 'â'),
            new NON_PRINT_CODE("CODE C", 'ë'),
            new NON_PRINT_CODE("FNC4", 'ä'),
            new NON_PRINT_CODE("CODE A", 'à'),
            new NON_PRINT_CODE("FNC1", 'å'),
            new NON_PRINT_CODE("CODE B", 'ˆ'),
            new NON_PRINT_CODE("STOP", 'Š'),
        };

        /// <summary>
        /// The C table has no FNC2, FNC3 or SHIFT entries, so those characters pass through
        /// AdjustData unchanged for CODE128C.
        /// </summary>
        private readonly NON_PRINT_CODE[] _nonPrinterCode128C = new[]
        {
            new NON_PRINT_CODE("CODE B", 'ä'),
            new NON_PRINT_CODE("CODE A", 'à'),
            new NON_PRINT_CODE("FNC1", 'å'),
            new NON_PRINT_CODE("CODE C", '‰'),
            new NON_PRINT_CODE("CODE C", 'ë'),
            new NON_PRINT_CODE("STOP", 'Š'),
        };

        /// <summary>
        /// Immutable name/character pair. The setters are private, so entries cannot change after
        /// the readonly arrays above are built.
        /// </summary>
        private class NON_PRINT_CODE
        {
            private string _name;
            private char _code;

            public NON_PRINT_CODE(string name, char code)
            {
                PrintName = name;
                PrintCode = code;
            }

            public string PrintName { get => _name; private set => _name = value; }
            public char PrintCode { get => _code; private set => _code = value; }
        }

        #endregion
        /// <summary>
        /// lvObj goes to the base converter while LvObject is set to the barcode record, which
        /// LvBarcode casts back. The fresh target Barcode is stored through UldObject, so
        /// UldBarcode, ConvertedData and ConvertedVariableName all refer to this one instance.
        /// </summary>
        public BarcodeConverter(ConversionContext context, Barcode_Object lvBarcode, LvObjects.Object lvObj)
            : base(context, lvObj)
        {
            LvObject = lvBarcode;

            UldBarcode = new global::Converter.Barcode();
        }

        public Barcode_Object LvBarcode
        {
            get { return (Barcode_Object)LvObject; }
        }

        public global::Converter.Barcode UldBarcode
        {
            get { return (global::Converter.Barcode)UldObject; }
            set { UldObject = value; }
        }

        public override void ConvertToUld()
        {
            // Runs first, before any barcode-specific settings are applied.
            base.ConvertToUld();

            // The name comes from the source record's object_name, through ObjectName.
            UldBarcode.Name = ObjectName;

            // set bar code and h.r.t. printing
            InitSettings();

            // data source for bar code -> ConvertedData or ConvertedVariableName
            if (!NeedSpecificDatasourceProcessing())
                ProcessDataSource();

            // specific processing for the barcode data
            ProcessSpecificBarcodeData();

            // data validity & coherency
            EnsureDataValidity();

            // add the barcode to the document
            if (Context.Document != null)
            {
                // The collection is created lazily, the first time any barcode is added to the
                // document.
                if (Context.Document.Objects.Barcodes == null)
                    Context.Document.Objects.Barcodes = new BarcodeCollection();
                // Only reached when a document exists. Without one, UldBarcode is still fully
                // filled but is attached nowhere.
                Context.Document.Objects.Barcodes.Add(UldBarcode);
            }
        }

        /// <summary>
        /// For serial-file sources, orientations 1 and 3 move the location by the barcode size
        /// instead of setting an anchor point. Size must therefore already be set when this runs.
        /// Example for orientation 3: location (100,200) with size (50,80) becomes (150,280). Every
        /// other orientation, and every non-serial source, only gets an anchor point derived from
        /// the orientation.
        /// </summary>
        protected void ConvertAnchorPoint()
        {
            // special case is serialfile
            if (IsDataSourceSerialFile)
            {
                // serialfile has "CS-like" rotation!
                switch (BarcodeOrientation)
                {
                    case 1:
                        UldBarcode.Location.Y += UldBarcode.Size.Height;
                        break;
                    case 3:
                        UldBarcode.Location.X += UldBarcode.Size.Width;
                        UldBarcode.Location.Y += UldBarcode.Size.Height;
                        break;
                    default:
                        UldBarcode.Location.AnchorPoint = Geometry.LvAnchrorPointToCSRotation(BarcodeOrientation);
                        break;
                }
            }
            else
                UldBarcode.Location.AnchorPoint = Geometry.LvAnchrorPointToCSRotation(BarcodeOrientation);
        }

        /// <summary>
        /// The order matters. HumanReadable must exist before ProcessSpecificBarcodeData, which
        /// later writes its OutputMask, GS1Norm and IncludeCheck. Code1D must exist before the
        /// Plessey and multi-AI branches overwrite its Ratio.
        /// </summary>
        protected override void InitSettings()
        {
            base.InitSettings();

            // orientation
            UldBarcode.ShapeSettings.Rotation = Geometry.LvOrientationToCSRotation(BarcodeOrientation);

            // anchorpoint
            ConvertAnchorPoint();

            //Code1D settings
            UldBarcode.Code1D = new global::Converter.Code1D();
            // Code1D is replaced with a new instance on every call, then filled from the source
            // bar sizes.
            ConvertCode1D(UldBarcode.Code1D);

            // human readable text settings
            if (HasHumanReadable)
            {
                // HumanReadable stays null when the source has no readable text. Later code guards
                // with HasHumanReadable or a null check before touching it.
                UldBarcode.HumanReadable = new global::Converter.HumanReadable();
                ConvertHumanReadable(UldBarcode.HumanReadable);
            }

            // barcode symbology
            UldBarcode.SymbologyCode = (int)SymbologyCodeConverter.Code1D_Symbologies[BarcodeType];

            // other barcode settings
            if (!IsDataSourceFixed && TypeDataSource != LvConstants.LvObjectsDatasources.SERIALFILE && TypeDataSource != LvConstants.LvObjectsDatasources.SHIFTCODE)
                CalculateLocation(LvBarcode.justification, BarcodeOrientation);

            // The barcode itself is always marked as a device barcode. Human-readable text can
            // still be non-device, see ConvertHumanReadable.
            UldBarcode.IsDevice = true;
        }

        #region Code1D

        /// <summary>
        /// The result is the negated product of multiplier and narrowbar, and ITF14 uses the
        /// multiplier alone. Example: multiplier 3 and narrowbar 2 give -6, while ITF14 with
        /// multiplier 3 gives -3.
        /// </summary>
        private int NarrowBarWidth
        {
            get
            {
                return BarcodeType == LVCode1D.ITF14
                    ? -LvBarcode.multiplier
                    : -LvBarcode.multiplier * LvBarcode.narrowbar;
            }
        }

        /// <summary>
        /// Every type named in the switch yields Generate, and any other type yields None. The
        /// separate case groups all return the same value.
        /// </summary>
        private global::Converter.Code1D.EnumCheck CheckCharacter
        {
            get
            {
                var res = global::Converter.Code1D.EnumCheck.None;

                switch (BarcodeType)
                {
                    case LVCode1D.UCC12:
                        res = global::Converter.Code1D.EnumCheck.Generate;
                        break;
                    case LVCode1D.UPCA:
                    case LVCode1D.UPC_EXTENDED_COUPON_CODE:
                    case LVCode1D.GS1_UPC_EXTENDED_COUPON_CODE:
                        res = global::Converter.Code1D.EnumCheck.Generate;
                        break;
                    case LVCode1D.UPCA_PLUS_2:
                    case LVCode1D.UPCA_PLUS_5:
                        res = global::Converter.Code1D.EnumCheck.Generate;
                        break;
                    case LVCode1D.UPCE:
                    case LVCode1D.UPCE_PLUS_2:
                    case LVCode1D.UPCE_PLUS_5:
                        res = global::Converter.Code1D.EnumCheck.Generate;
                        break;
                    case LVCode1D.EAN_UCC13: res = global::Converter.Code1D.EnumCheck.Generate; break;
                    case LVCode1D.EAN13:
                    case LVCode1D.EAN13_PLUS_2:
                    case LVCode1D.EAN13_PLUS_5:
                    case LVCode1D.EAN_EXTENDED_COUPON_CODE:
                    case LVCode1D.GS1_EAN_EXTENDED_COUPON_CODE:
                        res = global::Converter.Code1D.EnumCheck.Generate;
                        break;
                    case LVCode1D.EAN_UCC8:
                        res = global::Converter.Code1D.EnumCheck.Generate;
                        break;
                    case LVCode1D.EAN8:
                    case LVCode1D.EAN8_PLUS_2:
                    case LVCode1D.EAN8_PLUS_5:
                        res = global::Converter.Code1D.EnumCheck.Generate;
                        break;
                    case LVCode1D.UPCSHIP:
                    case LVCode1D.ITF14:
                    case LVCode1D.EAN_UCC14: 
                        res = global::Converter.Code1D.EnumCheck.Generate;
                        break;
                    case LVCode1D.INT2OF5M10: 
                        res = global::Converter.Code1D.EnumCheck.Generate;
                        break;
                    case LVCode1D.UCC_128:
                        res = global::Converter.Code1D.EnumCheck.Generate;
                        break;
                    case LVCode1D.CODE128A:
                    case LVCode1D.CODE128B:
                    case LVCode1D.CODE128C:
                        res = global::Converter.Code1D.EnumCheck.Generate;
                        break;
                    case LVCode1D.GERMANPOSTAL:
                        res = global::Converter.Code1D.EnumCheck.Generate;
                        break;
                    case LVCode1D.POSTNET: 
                        res = global::Converter.Code1D.EnumCheck.Generate;
                        break;
                    case LVCode1D.PLESSEY:
                        res = global::Converter.Code1D.EnumCheck.Generate;
                        break;
                }

                return res;
            }
        }

        /// <summary>
        /// Ratio uses integer division scaled by 10: widebar 5 and narrowbar 2 give 25. A narrowbar
        /// of 0 throws DivideByZeroException. The Plessey and multi-AI branches later overwrite
        /// Ratio.
        /// </summary>
        private void ConvertCode1D(global::Converter.Code1D code1d)
        {
            code1d.NarrowBarWidth = NarrowBarWidth;

            code1d.Ratio = LvBarcode.widebar * 10 / LvBarcode.narrowbar;
            code1d.Height = Geometry.LvCoordToCs(LvBarcode.height);
            code1d.Check = CheckCharacter;
            // The source's font_space value is copied as is into SpaceCorrection.
            code1d.SpaceCorrection = LvBarcode.font_space;
        }

        #endregion

        #region HumanReadable

        /// <summary>
        /// Coupon codes and ISBN13 get no gap. Every other type gets the source vertical gap
        /// converted to target coordinates.
        /// </summary>
        private int CustomHumanReadableGap
        {
            get
            {
                return (IsCouponCode() || BarcodeType == LVCode1D.ISBN13)
                    ? 0
                    : Geometry.LvCoordToCs(LvBarcode.hr_vert_gap);
            }
        }

        /// <summary>
        /// Used when the barcode has no custom font. The gap comes from the loader's default for
        /// this barcode, except ISBN13, which always gets 0.
        /// </summary>
        private int DefaultHumanReadableGap
        {
            get
            {
                return BarcodeType == LVCode1D.ISBN13
                    ? 0
                    : Geometry.LvCoordToCs(Context.Loader.GetGapOfHumanReadable(LvBarcode));
            }
        }

        /// <summary>
        /// Takes the font settings from the barcode's own custom font fields or from the loader's
        /// default human-readable text object. It fills alignment, gap and position to match, then
        /// lets FontConversion build the target font.
        /// </summary>
        private void ConvertHumanReadable(global::Converter.HumanReadable humanReadable)
        {
            humanReadable.Font = new global::Converter.Font();

            FontConversion conv;

            if (IsCustomFont)
			{
                // Coupon codes override several custom values. The font name falls back to "Arial"
                // when empty, FontChoice is -1, and both height and point size use
                // HumanReadableHeight, which is 4 × multiplier.
                conv = new FontConversion(Context)
                {
                    DlFontName = IsCouponCode() && string.IsNullOrEmpty(LvBarcode.DL_FontName) ? "Arial" : LvBarcode.DL_FontName,
                    FontHeight = HumanReadableHeight,
                    FontWidth = LvBarcode.font_width,
                    DlFontStyle = LvBarcode.DL_font_style,
                    FontChoice = IsCouponCode() ? -1 : LvBarcode.font_choice,
                    XFactor = LvBarcode.xfactor,
                    YFactor = LvBarcode.yfactor,
                    DlFontPtSize = IsCouponCode() ? HumanReadableHeight : LvBarcode.DL_font_ptsize
                };

                humanReadable.Gap = CustomHumanReadableGap;
                // The output mask is the source spacing template. The HIBC GS1-128 and UCC/EAN-128
                // paths may overwrite it later.
                humanReadable.OutputMask = CustomHROutputMask;
                // Enum.GetName returns null for a value that is not a defined member. An
                // out-of-range justification therefore falls back to the default alignment instead
                // of being cast blindly.
                if (!string.IsNullOrEmpty(Enum.GetName(typeof(global::Converter.HumanReadable.EnumHRAlignment), HumanReadableJustification)))
                    humanReadable.Alignment = (global::Converter.HumanReadable.EnumHRAlignment)HumanReadableJustification;
                else
                    humanReadable.Alignment = DefaultHumanReadableAlignment;
                humanReadable.Position = HumanReadablePosition;
                humanReadable.IsDevice = false;

            }
            else
			{
                // No custom font: the loader supplies a text object holding the default
                // human-readable settings for this barcode.
                Text_Object defaultText = Context.Loader.GetDefaultHumanReadable(LvBarcode);
                // The point size is carried over only for Windows printers. For every other
                // printer type it is 0.
                conv = new FontConversion(Context)
                {
                    DlFontName = defaultText.DL_FontName,
                    FontHeight = defaultText.font_height,
                    FontWidth = defaultText.font_width,
                    DlFontStyle = defaultText.DL_font_style,
                    FontChoice = defaultText.font_choice,
                    XFactor = defaultText.xfactor,
                    YFactor = defaultText.yfactor,
                    DlFontPtSize = Context.PrinterConverter.LvPrinterType == LvPrinterType.Windows ? defaultText.DL_font_ptsize : (short)0
                };

                // Default text is device text, unlike custom text, which is marked non-device at
                // the custom branch.
                humanReadable.Gap = DefaultHumanReadableGap;
                humanReadable.Alignment = DefaultHumanReadableAlignment;
                humanReadable.Position = DefaultHumanReadablePosition;
                humanReadable.IsDevice = true;
            }

            // Correction for Graphical barcodes
            if (IsGraphicalBarcode())
                conv.DlFontPtSizeCorrected = (float)GetCorrectedHumanReadableSize();

            // The font is passed by ref, so ConvertFont may replace the instance allocated at the
            // start of this method.
            conv.ConvertFont(ref humanReadable.Font);

            // Starts as true. Branches in ProcessSpecificBarcodeData, through
            // HumanReadableCheckDigit or directly, may turn it off again.
            humanReadable.IncludeCheck = true;
        }

        /// <summary>
        /// Returns true only for the listed library types, and only when dontNotch is false. The
        /// one caller passes false, so in practice the result depends only on the type.
        /// </summary>
        private bool NotchPositionTheText(BCodeLibType barCodeType, bool dontNotch)
        {
            switch (barCodeType)
            {
                case BCodeLibType.BC_UPCA:
                case BCodeLibType.BC_UPCE:
                case BCodeLibType.BC_EANJAN13:
                case BCodeLibType.BC_EANJAN8:
                case BCodeLibType.BC_UPCE0:
                case BCodeLibType.BC_UPCE1:
                case BCodeLibType.BC_EAN8MS:
                case BCodeLibType.BC_UCC8:
                case BCodeLibType.BC_UCC12:
                case BCodeLibType.BC_UCC13:
                case BCodeLibType.BC_COUPONCODE_UPC:
                case BCodeLibType.BC_COUPONCODE_EAN:
                case BCodeLibType.BC_GS1COUPONCODE_UPC:
                case BCodeLibType.BC_GS1COUPONCODE_EAN:
                case BCodeLibType.BC_ISBN13:
                    if (dontNotch)
                        return false;
                    else
                        return true;
            }

            return false;
        }

        /// <summary>
        /// Builds a font at the requested size in device units: ptSize × horizontal printer DPI /
        /// 72, for example 10 pt at 300 DPI is 41.67, sent as -42. It then measures "0123456789" on
        /// the screen DC. For notch types it expects one digit to be multiplier × 6 wide. If the
        /// ten digits fall outside 8 to 10 times that, the height is scaled so they would span
        /// exactly 10 times. It returns the height converted back to points.
        /// </summary>
        private double GetCorrectedHumanReadableSize()
        {
            double fontSize = 0;
            double fontHeight = 0;
            IntPtr hDC = IntPtr.Zero;
            IntPtr hFont = IntPtr.Zero;
            IntPtr oldFont = IntPtr.Zero;
            try
            {
                // GetDC with a zero handle gives the screen device context. The measurement is
                // therefore taken on that context, not on a printer context.
                hDC = GetDC(IntPtr.Zero);

                // Assign parameters for font.
                string fontName = IsCouponCode() && string.IsNullOrEmpty(LvBarcode.DL_FontName)
                    ? "Arial"
                    : LvBarcode.DL_FontName;
                // The style code is read as two flags: 1 = bold, 2 = italic, 3 = both. Any other
                // value gives regular weight 400 and no italic.
                int fontDlStyle = LvBarcode.DL_font_style;
                bool fontIsItalic = (fontDlStyle == 2 || fontDlStyle == 3);
                bool fontIsBold = (fontDlStyle == 1 || fontDlStyle == 3);
                double fontPtSize = IsCouponCode()
                    ? HumanReadableHeight
                    : LvBarcode.DL_font_ptsize;
                // Only the horizontal DPI is used, both to convert to device units and to convert
                // back at the end.
                double printerDPI = Context.PrinterConverter.HorzDPI;
                fontHeight = fontPtSize * printerDPI / 72;

                hFont = CreateFont(-(int)(fontHeight + 0.5),
                    0, 0, 0,
                    fontIsBold ? 700 : 400,
                    (fontIsItalic) ? (uint)1 : (uint)0,
                    0, 0, 0, 0, 0, 0, 0,
                    fontName);

                oldFont = SelectObject(hDC, hFont);
                SIZE fontSizeChar;
                GetTextExtentPoint32(hDC, "0123456789", 10, out fontSizeChar);
                float measuredDigitsWidth = fontSizeChar.cx;
                float expectedCharWidthTemplate = 0;

                // Types without a mapping, and mapped types that are not notch types such as ITF14
                // or EXT39, keep a template of 0. Those skip correction, and the method returns
                // the requested point size unchanged.
                if (LvBCodeTypeToBCodeLibType.ContainsKey(BarcodeType))
                {
                    BCodeLibType barCodeType = LvBCodeTypeToBCodeLibType[BarcodeType];

                    // Compute expectedCharWidthTemplate only for types that need them
                    if (NotchPositionTheText(barCodeType, false))
                        expectedCharWidthTemplate = LvBarcode.multiplier * 6;
                }

                // If a type require font size correction
                if (expectedCharWidthTemplate != 0)
                {
                    // If current width is out of bounds of template
                    if (measuredDigitsWidth > 0 &&
                       (measuredDigitsWidth > expectedCharWidthTemplate * 10 ||
                       measuredDigitsWidth < expectedCharWidthTemplate * 8))
                    {
                        fontHeight = (int)(fontHeight * expectedCharWidthTemplate * 10 / measuredDigitsWidth);

                        // The old font is selected back before the current font is deleted. A GDI
                        // font must not be deleted while it is still selected into a DC.
                        SelectObject(hDC, oldFont);
                        DeleteObject(hFont);
                        hFont = IntPtr.Zero;

                        hFont = CreateFont(-(int)(fontHeight + 0.5),
                        0, 0, 0,
                        fontIsBold ? 700 : 400,
                        (fontIsItalic) ? (uint)1 : (uint)0,
                        0, 0, 0, 0, 0, 0, 0,
                        fontName);

                        oldFont = SelectObject(hDC, hFont);

                        // Measure the ten digits again with the corrected font
                        GetTextExtentPoint32(hDC, "0123456789", 10, out fontSizeChar);
                        measuredDigitsWidth = fontSizeChar.cx;
                    }
                }

                // When no correction happened, fontHeight was never rounded, so the input point
                // size comes back exactly.
                fontSize = fontHeight * 72 / printerDPI;
            }
            finally
            {
                // Cleanup happens even if an interop call throws. The previous font is restored,
                // the DC is released, and any remaining font is deleted, in that order.
                if (hDC != IntPtr.Zero)
                {
                    if (oldFont != IntPtr.Zero)
                        SelectObject(hDC, oldFont);
                    ReleaseDC(IntPtr.Zero, hDC);
                }
                if (hFont != IntPtr.Zero)
                    DeleteObject(hFont);
            }

            return fontSize;
        }

        /// <summary>
        /// These types get the GDI-based point-size correction in ConvertHumanReadable. Only those
        /// that also map to a notch library type are actually resized.
        /// </summary>
        private bool IsGraphicalBarcode()
        {
            return BarcodeType == LVCode1D.ITF14 ||
                   BarcodeType == LVCode1D.UPC_EXTENDED_COUPON_CODE ||
                   BarcodeType == LVCode1D.EAN_EXTENDED_COUPON_CODE ||
                   BarcodeType == LVCode1D.GS1_UPC_EXTENDED_COUPON_CODE ||
                   BarcodeType == LVCode1D.GS1_EAN_EXTENDED_COUPON_CODE ||
                   BarcodeType == LVCode1D.INTELLIGENT_MAIL ||
                   BarcodeType == LVCode1D.ISBN13 ||
                   BarcodeType == LVCode1D.EXT39 ||
                   BarcodeType == LVCode1D.EXT93 ||
                   BarcodeType == LVCode1D.ISBT128;
        }

        /// <summary>
        /// Called only for EAN8 and EAN13 that have readable text. It moves the barcode back by the
        /// loader's left extra size: along Y for orientation 1 and along X for orientation 3. Other
        /// orientations are left unchanged.
        /// </summary>
        private void AdjustBarcodeEAN13Location(global::Converter.Location location)
        {
            switch (BarcodeOrientation)
            {
                case 1: // LV_0CLK:
                    location.Y -= Geometry.LvCoordToCs(Context.Loader.GetBarcodeLeftExtraSize(LvBarcode));
                    break;
                case 3: // LV_6CLK:
                    location.X -= Geometry.LvCoordToCs(Context.Loader.GetBarcodeLeftExtraSize(LvBarcode));
                    break;
            }
        }

        #endregion

        /// <summary>
        /// Runs after data-source processing, so ConvertedData and ConvertedVariableName already
        /// hold the generic result. Most branches rewrite them, often by wrapping the variable in a
        /// new formula. Types not listed are left as the data source produced them.
        /// </summary>
        private void ProcessSpecificBarcodeData()
        {
            switch (BarcodeType)
            {
                case LVCode1D.CODE39M43:
                    ProcessCode39M43();
                    break;
                case LVCode1D.EAN_128:
                    // Assigning HumanReadableCheckDigit does nothing when the barcode has no
                    // readable text.
                    UldBarcode.Option = 1;
                    HumanReadableCheckDigit = false;
                    break;
                case LVCode1D.INT2OF5M10:
                    ProcessInt2Of5M10();
                    break;
                case LVCode1D.CODE39:
                case LVCode1D.EXT39:
                    if (CheckIfHIBC())
                    {
                        UldBarcode.Option = 0;
                        HumanReadableCheckDigit = false;
                        var hibc = new Code39HIBC(Context, LvBarcode, BaseObject);
                        // The HIBC processor returns the name of the variable that now carries the
                        // barcode data.
                        ConvertedVariableName = hibc.ProcessHIBCData();
                        // Shows the plain form (1) only when there is no output mask (or no
                        // readable text).
                        UldBarcode.Option = string.IsNullOrEmpty(UldBarcode.HumanReadable?.OutputMask) ? 1 : 0;
                    }
                    else
                    {
                        // The option depends on the PCL configuration flag code39PutStars: 3 when
                        // it is 1, 2 otherwise.
                        UldBarcode.Option = (Context.Loader.GetPclConfiguration().code39PutStars == 1) ? 3 : 2;
                        // For variable data this wraps the formula in upper() for CODE39, or in
                        // backslash doubling for EXT39. Fixed CODE39 data is uppercased earlier by
                        // AdjustData instead.
                        ConvertedVariableName = UpdateExpression(ConvertedVariableName);
                    }
                    break;
                case LVCode1D.CODE128:
                    HumanReadableCheckDigit = false;
                    UldBarcode.Option = 1;

                    if (CheckIfHIBC())
                    {
                        var hibc = new Code128HIBC(Context, LvBarcode, BaseObject);
                        ConvertedVariableName = hibc.ProcessHIBCData();
                    }
                    else
                        ConvertedVariableName = UpdateExpression(ConvertedVariableName);
                    break;
                case LVCode1D.UCC_128:
                    ProcessUCC128();
                    break;
                case LVCode1D.CODE128A:
                case LVCode1D.CODE128B:
                case LVCode1D.CODE128C:
                    ProcessCode128(BarcodeType);
                    break;
                case LVCode1D.GS1_128:
                    UldBarcode.Option = 1;
                    HumanReadableCheckDigit = false;

                    if (CheckIfHIBC())
                    {
                        HumanReadableCheckDigit = false;
                        var hibc = new CodeGS1_128HIBC(Context, LvBarcode, BaseObject);
                        ConvertedVariableName = hibc.ProcessHIBCData();
                        if (HasHumanReadable)
                            UldBarcode.HumanReadable.OutputMask = "(**)".PadRight(30, '*');
                    }
                    else
                        ConvertedVariableName = UpdateExpression(ConvertedVariableName);
                    break;
                case LVCode1D.INT2OF5:
                    if (CheckIfHIBC())
                    {
                        HumanReadableCheckDigit = false;
                        var hibc = new CodeInt2Of5HIBC(Context, LvBarcode, BaseObject);
                        ConvertedVariableName = hibc.ProcessHIBCData();
                    }
                    // Non-HIBC Interleaved 2 of 5 keeps the generic data unchanged.
                    break;
                case LVCode1D.UCC_EAN_128:
                    ProcessUCCEAN128Barcode();
                    break;
                case LVCode1D.EAN_UCC8:
                    ProcessUCCEAN8Barcode();
                    break;
                case LVCode1D.EAN_UCC13:
                    ProcessEANUCC13();
                    break;
                case LVCode1D.EAN8:
                    if (HasHumanReadable)
                        AdjustBarcodeEAN13Location(UldBarcode.Location);
                    break;
                case LVCode1D.EAN13:
                    if (HasHumanReadable)
                        AdjustBarcodeEAN13Location(UldBarcode.Location);
                    break;
                case LVCode1D.UPCA:
                    if (CheckIfHIBC())
                    {
                        var hibc = new CodeUPCAHIBC(Context, LvBarcode, BaseObject);
                        ConvertedVariableName = hibc.ProcessHIBCData();
                    }
                    else // not HIBC:
                        ProcessUpcA();
                    break;
                case LVCode1D.UCC_EAN_128_MULTI_AI:
                case LVCode1D.GS1_128_MULTI_AI:
                    ProcessMultiAiBarcode();
                    break;
                case LVCode1D.CODABAR:
                    ProcessCodaBar();
                    break;
                case LVCode1D.EAN_UCC14:
                    ProcessEAN_UCC14Barcode();
                    break;
                case LVCode1D.ITF14:
                    HumanReadableCheckDigit = true;

                    // The option is looked up by the source bearer_bars value, so that value must
                    // be a valid index or key of the BeareBarITF14 table.
                    UldBarcode.Option = SymbologyCodeConverter.BeareBarITF14[LvBarcode.bearer_bars];
                    break;
                case LVCode1D.PLESSEY:
                    // Only widebar values 2, 3 and 5 replace the ratio. Any other value keeps the
                    // ratio computed in ConvertCode1D.
                    switch (LvBarcode.widebar)
                    {
                        case 2:
                            UldBarcode.Code1D.Ratio = 10;
                            break;
                        case 3:
                            UldBarcode.Code1D.Ratio = 30;
                            break;
                        case 5:
                            UldBarcode.Code1D.Ratio = 20;
                            break;
                    }
                    HumanReadableCheckDigit = false;
                    break;
                case LVCode1D.UCC12:
                    ProcessUcc12();
                    break;
                case LVCode1D.UPC_EXTENDED_COUPON_CODE:
                case LVCode1D.EAN_EXTENDED_COUPON_CODE:
                case LVCode1D.GS1_UPC_EXTENDED_COUPON_CODE:
                case LVCode1D.GS1_EAN_EXTENDED_COUPON_CODE:
                    // Coupon codes take no data rewriting here. Their lengths are enforced
                    // afterwards in EnsureDataValidity.
                    HumanReadableCheckDigit = true;
                    break;                        
                case LVCode1D.CODE93:
                    HumanReadableCheckDigit = false;

                    ConvertedVariableName = UpdateExpression(ConvertedVariableName);
                    break;
                case LVCode1D.EXT93:
                    HumanReadableCheckDigit = false;

                    // EXT93 data is not rewritten. Only a design-difference warning is reported,
                    // and only when that option is enabled.
                    if (Context.Options.AdvancedOptions.WarningOnDesignDifferences)
                        Context.Report.AddMessage(MessageSeverity.Warning, MessageID.BarcodeTypeChanged, "CODE 93");
                    break;
                case LVCode1D.ISBT128:
                    HumanReadableCheckDigit = false;

                    // Subtypes above 25 are shifted up by 2: 26 becomes 28, while 25 stays 25.
                    UldBarcode.Option = LvBarcode.subtype > 25 ? LvBarcode.subtype + 2 : LvBarcode.subtype;
                    break;
                case LVCode1D.INTELLIGENT_MAIL:
                    if (Context.Options.AdvancedOptions.WarningOnDesignDifferences)
                        Context.Report.AddMessage(MessageSeverity.Warning, MessageID.ObjectSizeChanged, null);
                    break;
            }
        }

        /// <summary>
        /// Looks the name up among formulas first, then among imports. Returns null when the name
        /// is not a document variable or is found in neither list.
        /// </summary>
        private Output OutputSettingsOfVariable(string variableName)
        {
            if (Context.DocumentConverter.IsNameOfVariable(variableName))
            {
                Variables vars = Context.Document.Variables;
                var formula = vars.Formulas[variableName];
                if (formula != null)
                {
                    return formula.Output;
                }
                else
                {
                    var import = vars.Imports[variableName];
                    if(import != null)
                    {
                        return import.Output;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The expression argument is a format string whose {0} receives the current formula
        /// expression. A name that is not yet a formula first gets a linked formula variable named
        /// ObjectName + "_Data". That variable's max length is taken from the source's output
        /// settings or MaxDataLength, and when the name is a known variable its expression is
        /// wrapped in Output(...). An existing formula is modified in place, and the caller uses
        /// the returned formula's Name.
        /// </summary>
        private Formula UpdateFormulaExpression(string variableName, string expression)
        {
            var formula = Context.Document.Variables.Formulas[variableName];
            if (formula == null)
            {
                FormulaVariable convertedVar =
                    new FormulaVariable(Context, ObjectName + "_Data", false);

                var outputForVar = OutputSettingsOfVariable(variableName);
                convertedVar.VariableSettings.Output.MaxLength = outputForVar?.MaxLength ?? MaxDataLength;

                bool isNameOfVariable = Context.DocumentConverter.IsNameOfVariable(variableName);

                string linkedVariableName = convertedVar.CreateLinked(
                    Context.DocumentConverter.IsNameOfVariable(variableName)
                        ? QuoteData(variableName)
                        : variableName);

                formula = Context.Document.Variables.Formulas[linkedVariableName];

                if (isNameOfVariable)
                {
                    formula.Expression = string.Format("Output({0})", formula.Expression);
                }
            }

            // Example: expression "upper({0})" with current expression E produces "upper(E)".
            formula.Expression = string.Format(expression, formula.Expression);

            return formula;
        }

        /// <summary>
        /// For the Code 128 family, GS1-128 and EXT39, fixed data gets every backslash doubled, so
        /// A\B becomes A\\B. Variable data gets a ReplaceString formula that does the same. For
        /// CODE39 and CODE93 variable data is wrapped in upper() once. The method returns the name
        /// to store, which is unchanged for fixed data.
        /// </summary>
        private string UpdateExpression(string variableName)
        {
            string res = variableName;

            switch (BarcodeType)
            {
                case LVCode1D.CODE128A:
                case LVCode1D.CODE128B:
                case LVCode1D.UCC_128:
                case LVCode1D.UCC_EAN_128:
                case LVCode1D.CODE128:
                case LVCode1D.GS1_128:
                case LVCode1D.EXT39:
                    if (string.IsNullOrEmpty(variableName))
                        // fixed data source
                        ConvertedData = ConvertedData.Replace("\\", "\\\\"); 
                    else
                        res = UpdateFormulaExpression(variableName, "ReplaceString({0}, \"\\\", \"\\\\\")").Name;
                    break;
                // force uppercase for fonts
                case LVCode1D.CODE39:
                case LVCode1D.CODE93:
                    if (!string.IsNullOrEmpty(variableName))
                    {
                        var formula = UpdateFormulaExpression(variableName, "{0}");
                        // The prefix check stops upper() from being stacked when the same formula
                        // passes through here more than once.
                        if (!formula.Expression.StartsWith("upper("))
                            formula.Expression = string.Format("upper({0})", formula.Expression);
                        res = formula.Name;
                    }
                    break;
            }

            return res;
        }

        /// <summary>
        /// Wraps either the fixed text as a quoted literal or output(&lt;variable&gt;) in
        /// addmodulo43, for example addmodulo43("ABC"). It then clears ConvertedData, so the
        /// barcode is driven only by the new variable.
        /// </summary>
        private void ProcessCode39M43()
        {
            var dataOperand = string.IsNullOrEmpty(ConvertedData)
                ? string.Format("output({0})", ConvertedVariableNameQuoted)
                : string.Format("\"{0}\"", ConvertedData);

            var convertedVar = new FormulaVariable(Context, ObjectName, true);

            ConvertedVariableName = convertedVar.CreateLinked(string.Format("addmodulo43({0})", dataOperand));
            ConvertedData = string.Empty;

            UldBarcode.Option = (Context.Loader.GetPclConfiguration().code39PutStars == 1) ? 3 : 2;
        }

        /// <summary>
        /// For fixed data, backslashes are doubled and a leading '0' is added when the length is
        /// even. For example, 12 digits become 13 and 11 stay 11. The data is then wrapped in
        /// addmodulo10, either as a literal or as Output(variable) after UpdateExpression. The
        /// barcode is forced to the Code 128 C option, and the readable check digit is hidden.
        /// </summary>
        private void ProcessUCC128()
        {            
            var convertedVar = new FormulaVariable(Context, ObjectName, true);

            if (string.IsNullOrEmpty(ConvertedVariableName))
            {
                UpdateExpression(string.Empty);

                // always odd number of figures
                if ((this.ConvertedData.Length + 1) % 2 != 0)
                    this.ConvertedData = "0" + this.ConvertedData;
            }           

            if (string.IsNullOrEmpty(ConvertedData))
            {                
                ConvertedVariableName =
                    convertedVar.CreateLinked(string.Format("addmodulo10(Output({0}))", UpdateExpression(ConvertedVariableName)));
            }
            else
            {
                ConvertedVariableName =
                    convertedVar.CreateLinked(string.Format("addmodulo10(\"{0}\")", ConvertedData));
            }

            UldBarcode.Option = SymbologyCodeConverter.Code128Type[LVCode1D.CODE128C];

            if (UldBarcode.HumanReadable != null)
                UldBarcode.HumanReadable.IncludeCheck = false;

            if (Context.Options.AdvancedOptions.WarningOnDesignDifferences)
                Context.Report.AddMessage(MessageSeverity.Warning, MessageID.BarcodeTypeChanged, "EAN128");
        }

        /// <summary>
        /// Fixed data is trimmed by one character at each end.
        /// </summary>
        private void ProcessEANUCC13()
        {
            // Needs at least two characters, and the result is two shorter: "X1234Y" gives "1234".
            if (IsDataSourceFixed) 
                ConvertedData = LvTextData.Substring(0, LvTextData.Length - 1).Substring(1);
        }

        /// <summary>
        /// Base digit count used by the coupon length rules: 12 for EAN coupons, 11 for UPC
        /// coupons.
        /// </summary>
        private int CharCount
        {
            get { return IsEANCouponCode() ? 12 : 11; }
        }

        private bool IsCouponCode()
        {
            return (BarcodeType == LVCode1D.UPC_EXTENDED_COUPON_CODE ||
                    BarcodeType == LVCode1D.GS1_EAN_EXTENDED_COUPON_CODE ||
                    BarcodeType == LVCode1D.GS1_UPC_EXTENDED_COUPON_CODE ||
                    BarcodeType == LVCode1D.EAN_EXTENDED_COUPON_CODE);
        }

        private bool IsEANCouponCode()
        {
            return (BarcodeType == LVCode1D.GS1_EAN_EXTENDED_COUPON_CODE ||
                    BarcodeType == LVCode1D.EAN_EXTENDED_COUPON_CODE);
        }

        /// <summary>
        /// For fixed data, the last character and the first two are dropped: "XY12345678901Z" gives
        /// "12345678901". For other sources a formula right(left(x,13),11) keeps characters 3 to 13
        /// of either the parsed linked expression or the quoted variable name. That formula
        /// replaces any fixed data.
        /// </summary>
        private void ProcessUcc12()
        {
            UldBarcode.Option = 0;

            if (IsDataSourceFixed)
                ConvertedData = LvTextData.Substring(0, LvTextData.Length - 1).Substring(2);
            else
            {
                ParseLinkedExpression ple = new ParseLinkedExpression(Context);
                ple.Parse(LinkedExpression);

                FormulaVariable convertedVar =
                    new FormulaVariable(Context, ObjectName, true);
                this.ConvertedData = string.Empty;
                ProcessVarSettings(convertedVar.VariableSettings, LvTextData);
                ConvertedVariableName =
                    convertedVar.CreateLinked(
                        string.Format("right(left({0},13),11)",
                                      IsDataSourceLinked
                                          ? ple.Expression
                                          : ConvertedVariableNameQuoted));
            }

            if (Context.Options.AdvancedOptions.WarningOnDesignDifferences)
                Context.Report.AddMessage(MessageSeverity.Warning, MessageID.BarcodeTypeChanged, "UPC-A");
        }

        /// <summary>
        /// Builds left(x,11) over the fixed text, the quoted variable name or the parsed linked
        /// expression. Quots adds quotes only for fixed data, so a literal becomes left("...",11).
        /// </summary>
        private void ProcessUpcA()
        {
            var constVal = IsDataSourceFixed
                               ? LvTextData
                               : ConvertedVariableNameQuoted;

            if (IsDataSourceLinked)
            {
                ParseLinkedExpression ple = new ParseLinkedExpression(Context);
                if (ple.Parse(LinkedExpression))
                    constVal = ple.Expression;
            }


            FormulaVariable convertedVar = new FormulaVariable(Context, ObjectName, true);
            this.ConvertedData = string.Empty;
            ProcessVarSettings(convertedVar.VariableSettings, LvTextData);
            ConvertedVariableName = convertedVar.CreateLinked(
                string.Format("left({1}{0}{1},11)",
                              constVal,
                              Quots));

            // With readable text the barcode is moved by 2 × multiplier − 1 source units: X for
            // orientations 0 and 3, Y for 1 and 2. Multiplier 3 gives 5.
            if(this.HasHumanReadable)
            {
                int Shift = 2 * LvBarcode.multiplier - 1;

                switch (this.BarcodeOrientation)
                {
                    case 0:
                    case 3:
                        UldBarcode.Location.X += Geometry.LvCoordToCs(Shift);
                        break;
                    case 1:
                    case 2:
                        UldBarcode.Location.Y += Geometry.LvCoordToCs(Shift);
                        break;
                }
            }
        }

        private void ProcessEAN_UCC14Barcode()
        {
            HumanReadableCheckDigit = true;
            UldBarcode.Option = 1;

            // Fixed data loses only its last character.
            if (IsDataSourceFixed)
                ConvertedData = LvTextData.Substring(0, LvTextData.Length - 1);

            // check human readable text
            if (Context.Options.AdvancedOptions.WarningOnDesignDifferences)
            {
                Context.Report.AddMessage(MessageSeverity.Warning, MessageID.BarcodeTypeChanged, "GTIN-14");
            }
        }

        private void ProcessUCCEAN8Barcode()
        {
            // Fixed data loses its last character and its first six: "ABCDEF1234567Z" gives
            // "1234567".
            if (IsDataSourceFixed)
                ConvertedData = LvTextData.Substring(0, LvTextData.Length - 1).Substring(6);
        }

        /// <summary>
        /// CODE128C is wrapped in Code128CData over a quoted literal or output(variable).
        /// ConvertedData is then cleared and the method returns early. The A and B variants only
        /// get the backslash handling of UpdateExpression.
        /// </summary>
        private void ProcessCode128(LVCode1D type)
        {
            HumanReadableCheckDigit = false;

            UldBarcode.Option = SymbologyCodeConverter.Code128Type[type];

            if (type == LVCode1D.CODE128C)
            {
                var convertedVar = new FormulaVariable(Context, ObjectName, true);
                ConvertedVariableName =
                    convertedVar.CreateLinked(
                        string.Format(
                            "Code128CData({0})",
                            string.IsNullOrEmpty(ConvertedVariableName)
                                ? string.Format("\"{0}\"", ConvertedData)
                                : string.Format("output({0})", ConvertedVariableNameQuoted)));
                ConvertedData = string.Empty;
                return;
            }

            ConvertedVariableName = UpdateExpression(ConvertedVariableName);
        }

        private void ProcessCodaBar()
        {
            // For fixed data longer than two characters, the characters between the first and the
            // last are checked. An invalid character only adds an error to the report, and
            // conversion goes on.
            if (
                IsDataSourceFixed &&
                this.LvTextData.Length > 2 &&
                !CheckCodabarData(
                    LvTextData.Substring(1).Substring(0, LvTextData.Length - 2)))
            {
                Context.Report.AddMessage(MessageSeverity.Error, MessageID.IncorrectCodabarData, null);
            }

            // Without a variable, the start and stop letters default to A and B. A leading or
            // trailing A to D in the data replaces them. Examples: "C123D" gives "@C123@D" and
            // "123" gives "@A123@B". Lower-case letters are not recognised.
            if (string.IsNullOrEmpty(ConvertedVariableName))
            {
                var startletter = 'A';
                var endletter = 'B';
                var d = LvTextData;
                if (d.IndexOfAny("ABCD".ToCharArray()) == 0)
                {
                    startletter = d[0];
                    d = d.Substring(1);
                }
                if (!string.IsNullOrEmpty(d))
                    if ("ABCD".IndexOf(d[d.Length - 1]) != -1)
                    {
                        endletter = d[d.Length - 1];
                        d = d.Remove(d.Length - 1);
                    }

                ConvertedData = string.Format("@{0}{1}@{2}", startletter, d, endletter);
            }
            else
            {
                var convertedVar = new FormulaVariable(Context, ObjectName, true);
                // For variable data the letters cannot be inspected here, so the formula is always
                // called with A and B.
                ConvertedVariableName = convertedVar.CreateLinked(string.Format("CodaBarData(output({0}),\"A\",\"B\")", ConvertedVariableNameQuoted));
            }
        }

        /// <summary>
        /// Accepts only digits and $ : / . + -. An empty string passes, and null fails.
        /// </summary>
        private static bool CheckCodabarData(string data)
        {
            if (data == null) return false;
            foreach (var ch in data)
            {
                if (ch >= '0' && ch <= '9') continue;
                switch (ch)
                {
                    case '$':
                    case ':':
                    case '/':
                    case '.':
                    case '+':
                    case '-':
                        continue;
                    default:
                        return false;
                }
            }
            return true;
        }

        private void ProcessMultiAiBarcode()
        {
            UldBarcode.Option = 1;

            var multiAi = new MultiAIBarcodeProcessor(Context, LvBarcode);
            // The processor's formula replaces whatever variable the earlier steps had set.
            ConvertedVariableName = multiAi.CreateMultiAiDataWithFormula();

            HumanReadableCheckDigit = false;

            // A fixed ratio of 21 replaces the value computed in ConvertCode1D.
            UldBarcode.Code1D.Ratio = 21;

            if (HasHumanReadable)
                UldBarcode.HumanReadable.GS1Norm = true;
        }

        private void ProcessUCCEAN128Barcode()
        {
            UldBarcode.Option = 1;
            HumanReadableCheckDigit = false;

            if (CheckIfHIBC())
            {
                var hibc = new CodeUCC_EAN_128HIBC(Context, LvBarcode, BaseObject);
                ConvertedVariableName = hibc.ProcessHIBCData();
                if (HasHumanReadable)
                {
                    HumanReadableCheckDigit = false;
                    UldBarcode.HumanReadable.OutputMask = "(**)".PadRight(30, '*');
                }
            }
            else // not HIBC:	
            {
                ConvertedVariableName = UpdateExpression(ConvertedVariableName);
            }
        }

        private void ProcessInt2Of5M10()
        {
            HumanReadableCheckDigit = true;
        }

        /// <summary>
        /// Finds a required digit count for the type: an exact count, or a minimum and maximum for
        /// coupon formats 2 and 3. For example, an EAN coupon in format 2 has CharCount 12, giving
        /// 25 to 44 digits, and a UPC coupon in format 0 needs exactly 21. Types left at -1 are not
        /// checked.
        /// </summary>
        private void EnsureDataValidity()
        {
            int chrCount = -1;
            int minNumberOfDigits = -1;
            int maxNumberOfDigits = -1;

            switch (BarcodeType)
            {
                case LVCode1D.EAN8:
                    chrCount = 7;
                    break;
                case LVCode1D.EAN8_PLUS_2:
                    chrCount = 9;
                    break;
                case LVCode1D.EAN8_PLUS_5:
                    chrCount = 12;
                    break;
                case LVCode1D.EAN13:
                    chrCount = 12;
                    break;
                case LVCode1D.EAN13_PLUS_2:
                    chrCount = 14;
                    break;
                case LVCode1D.EAN13_PLUS_5:
                    chrCount = 17;
                    break;
                case LVCode1D.UPCA:
                    chrCount = 11;
                    break;
                case LVCode1D.UPCA_PLUS_2:
                    chrCount = 13;
                    break;
                case LVCode1D.UPCA_PLUS_5:
                    chrCount = 16;
                    break;
                case LVCode1D.ITF14:
                    chrCount = 13;
                    break;
                case LVCode1D.INT2OF5:
                case LVCode1D.INT2OF5M10:
                case LVCode1D.PLESSEY:
                case LVCode1D.UPCSHIP:
                case LVCode1D.UPCE:
                case LVCode1D.UPCE_PLUS_2:
                case LVCode1D.UPCE_PLUS_5:
                    break;


                case LVCode1D.UPC_EXTENDED_COUPON_CODE:
                case LVCode1D.EAN_EXTENDED_COUPON_CODE:
                case LVCode1D.GS1_UPC_EXTENDED_COUPON_CODE:
                case LVCode1D.GS1_EAN_EXTENDED_COUPON_CODE:
                    switch (LvBarcode.upcean_eCouponFormat)
                    {
                        case 0:
                            chrCount = CharCount + 10;
                            break;
                        case 1:
                            chrCount = CharCount + 14;
                            break;
                        case 2:
                            minNumberOfDigits = CharCount + 13;
                            maxNumberOfDigits = CharCount + 32;
                            break;
                        case 3:
                            minNumberOfDigits = CharCount + 17;
                            maxNumberOfDigits = CharCount + 36;
                            break;
                        case 4:
                            chrCount = CharCount + 6;
                            break;
                        default:
                            break;
                    }
                    break;
            }

            // An exact count sets both limits, so EAN13 becomes 12 to 12.
            if (chrCount > 0)
            {
                minNumberOfDigits = chrCount;
                maxNumberOfDigits = chrCount;
            }

            if (minNumberOfDigits > 0 && maxNumberOfDigits > 0)
                EnsureNumericalDataValid(minNumberOfDigits, maxNumberOfDigits);
        }

        /// <summary>
        /// Only linked sources with an existing formula are changed, so fixed data and free
        /// variables are left as they are. For EAN13 an expression E becomes
        /// left(pad(E,12,"0"),12).
        /// </summary>
        private void EnsureNumericalDataValid(int nMinDigits, int nMaxDigits)
        {
            // use this formula:
            // LEFT(PAD(FORMULA,minDigits,"0"),maxDigits)
            // to pad to left with '0' and get first maxDigits digits
            if (IsDataSourceLinked && !string.IsNullOrEmpty(ConvertedVariableName))
            {
                var formula = Context.Document.Variables.Formulas[ConvertedVariableName];

                if (formula != null)
                {
                    var validExpr =
                        string.Format(
                            "left(pad({0},{1},\"0\"),{2})",
                            formula.Expression,
                            nMinDigits,
                            nMaxDigits);
                    formula.Expression = validExpr;
                }
            }
        }

        /// <summary>
        /// Quote mark used when building formulas, present only for fixed data, where the value is
        /// a literal.
        /// </summary>
        private string Quots
        {
            get { return IsDataSourceFixed ? "\"" : ""; }
        }

        /// <summary>
        /// Any positive HIBC_type counts as HIBC.
        /// </summary>
        private bool CheckIfHIBC()
        {
            if (LvBarcode.HIBC_type > 0) return true;
            return false;
        }

        private bool CheckIfMultiAiBarcode()
        {
            return BarcodeType == LVCode1D.GS1_128_MULTI_AI || BarcodeType == LVCode1D.UCC_EAN_128_MULTI_AI;
        }

        /// <summary>
        /// Types outside the four Code 128 variants get an empty table, so AdjustData makes no
        /// substitutions for them.
        /// </summary>
        private IEnumerable<NON_PRINT_CODE> NonPrinterCode128(LVCode1D barcodeType)
        {
            switch (barcodeType)
            {
                case LVCode1D.CODE128A:
                    return _nonPrinterCode128A;
                case LVCode1D.CODE128B:
                    return _nonPrinterCode128B;
                case LVCode1D.CODE128C:
                    return _nonPrinterCode128C;
                case LVCode1D.CODE128:
                    return _nonPrinterCode128Auto;
            }

            return new NON_PRINT_CODE[] { };
        }

        /// <summary>
        /// Called by the LvTextData getter, so every read of LvTextData or LinkedExpression
        /// reapplies this to the raw text. For CODE39 and CODE93 fixed text is uppercased. For Code
        /// 128 fixed or linked text, each table character becomes a token, for example "12å34"
        /// gives "12{FNC1}34". Other characters are kept.
        /// </summary>
        private string AdjustData(string data)
        {
            switch (BarcodeType)
            {
                case LVCode1D.CODE39:
                case LVCode1D.CODE93:
                    // uppercase and '\' support
                    if (IsDataSourceFixed)
                        data = data.ToUpper();
                    break;
                case LVCode1D.CODE128A:
                case LVCode1D.CODE128B:
                case LVCode1D.CODE128C:
                case LVCode1D.CODE128:
                    if (IsDataSourceLinked || IsDataSourceFixed)
                    {
                        // convert non printer codes to print codes
                        var nonPrinterNames = NonPrinterCode128(BarcodeType);
                        var sb = new StringBuilder();
                        foreach (var ch in data)              
                        {                   
                            // Each character is compared with the table characters. A match
                            // is written as {NAME}, for example {FNC1}.
                            bool matched = false;
                            {
                                // The first matching entry wins. Characters are unique within each
                                // table, so at most one entry can match.
                                foreach (var nonprcode in nonPrinterNames)
                                {
                                    if (ch == nonprcode.PrintCode)
                                    {
                                        sb.Append(string.Format("{{{0}}}", nonprcode.PrintName));
                                        matched = true;
                                        break;
                                    }
                                } 
                            }
                            if (!matched)
                                sb.Append(ch.ToString());
                        }
                        data = sb.ToString();
                    }
                    break;
            }
            return data;
        }

        /// <summary>
        /// Copies the fixed text into ConvertedData except for HIBC and UPCA, which build their
        /// data later. For counters or logging it creates a free variable, with the counter's value
        /// when incrementing, and clears ConvertedData. When linked objects exist it creates a free
        /// variable but keeps the data. Otherwise the variable name is emptied.
        /// </summary>
        public override void ProcessFixedDataSource()
        {
            if (!CheckIfHIBC() && BarcodeType != LVCode1D.UPCA)
                ConvertedData = LvTextData;           

            if (IsIncrementable || IsLogging || IsAccumLogging)
            {
                var freeVar = new FreeVariable(Context, ObjectName);
                string resolvedData = LvTextData;

                ProcessVarSettings(freeVar.VariableSettings, resolvedData);
                CounterSettings counterSettings = freeVar.VariableSettings.CounterSettings;
                if (IsIncrementable && counterSettings != null)
                {
                    freeVar.VariableSettings.CounterSettings = counterSettings;
                    freeVar.VariableSettings.IsCounter = true;
                    resolvedData = freeVar.VariableSettings.Value;
                }

                ConvertedData = string.Empty;
                ConvertedVariableName = freeVar.CreateFreeLocal(resolvedData);
            }
            else if (HasLinkedObjects)
            {
                var freeVar = new FreeVariable(Context, ObjectName);
                ProcessVarSettings(freeVar.VariableSettings, LvTextData);
                ConvertedVariableName = freeVar.CreateFreeLocal(LvTextData);
            }
            else
                ConvertedVariableName = string.Empty;
        }

        /// <summary>
        /// When this returns true, ConvertToUld skips the generic data-source step. The matching
        /// branch of ProcessSpecificBarcodeData then builds the data from LvTextData or its own
        /// processor.
        /// </summary>
        protected bool NeedSpecificDatasourceProcessing()
        {
            // never convert HIBC
            return CheckIfHIBC() ||
                   CheckIfMultiAiBarcode() ||
                   (((BarcodeType == LVCode1D.UCC12) || BarcodeType == LVCode1D.UPCA) && IsDataSourceLinked);

        }

        #region Helpers
        public override bool IsRepeatPrompt
        {
            get { return LvBarcode.RepeatPrompt != 0; }
        }

        public override bool IsIncrementable
        {
            // BC incrementation is global => can't incremenmt when loaded from a pl
            get { return LvBarcode.increment != 0 && !(TypeDataSource == LvObjectsDatasources.PICKLIST); }
        }

        /// <summary>
        /// The file's existence is checked on disk at the moment of the call, so the result depends
        /// on the machine running the conversion.
        /// </summary>
        public override bool IsAccumLogging
        {
            get { return File.Exists(AccumulatorFileToUpdate); }
        }

        public short HumanReadableJustification
        {
            // Coupon codes always report centre justification, whatever the source says.
            get { return IsCouponCode() ? (short)LVHumanReadableJustification.LV_HRT_JUST_CENTER : LvBarcode.hr_justification; }
        }

        public short HumanReadableHeight
        {
            // Coupon codes derive the height from the multiplier, for example multiplier 3 gives
            // 12. Other types use the source font_height.
            get { return IsCouponCode() ? (short)(4 * LvBarcode.multiplier) : LvBarcode.font_height; }
        }

        #endregion

        public override CounterSettings IncrementSettings(string incrData)
        {
            var res = new CounterSettings();

            ProcessIncrementSettings(
                res,
                incrData,
                LvBarcode.increment.ToString(),
                LvBarcode.increment_frequency);

            return res;
        }

        /// <summary>
        /// Write-only. It does nothing without readable text and otherwise sets IncludeCheck on the
        /// HumanReadable created in InitSettings.
        /// </summary>
        private bool HumanReadableCheckDigit
        {
            set
            {
                if (HasHumanReadable)
                    UldBarcode.HumanReadable.IncludeCheck = value;
            }
        }

        /// <summary>
        /// With no defined string length and no leading zeros, the larger of the base value and
        /// max_strlen is used. Otherwise the leading-zero count replaces the base value: 8 leading
        /// zeros and max_strlen 5 give 8.
        /// </summary>
        public override int MaxDataLength
        {
            get
            {
                if (!IsStrLengthDefined && LeedingZerosCount == 0)
                    return Math.Max(base.MaxDataLength, LvBarcode.max_strlen);
                return Math.Max(LeedingZerosCount, LvBarcode.max_strlen);
            }
        }

        public override bool IsLogging
        {
            get { return LvBarcode.log == 1; }
        }

        public override LvObjectsDatasources TypeDataSource
        {
            get { return (LvConstants.LvObjectsDatasources)LvBarcode.datasource; }
        }

        public override bool HasVariableObject
        {
            get { return !String.IsNullOrEmpty(ConvertedVariableName); }
        }

        public override string ObjectName
        {
            get { return LvBarcode.object_name; }
        }

        public override bool ClearAfterPrint
        {
            get { return LvBarcode.clear_after_print == 1; }
        }

        public override bool UseDataDictionary
        {
            get { return LvBarcode.UseDD == 1; }
        }

        public override string DataDictionaryFile
        {
            get
            {
                return
                    Path.Combine(Context.Options.SourceDirectories.DataDictionaryPath, LvBarcode.DDFile);
            }
        }

        public override string DataDictionaryField
        {
            get { return LvBarcode.DDField; }
        }

        public override string Prompt
        {
            get { return LvBarcode.prompt; }
        }

        public override string LvTextData
        {
            // The value is recomputed through AdjustData on each read and never cached.
            get { return AdjustData(LvBarcode.text_string); }
        }

        public override DBData_Object DatabaseSettings
        {
            get { return LvBarcode.stDb; }
        }

        public override string LinkedExpression
        {
            // The linked expression is the same adjusted text, so Code 128 token substitution
            // applies to it as well.
            get { return LvTextData; }
        }

        public override string SerialFileName
        {
            // Serial files use the file name with a ".srl" extension, while the shift-code file
            // below uses ".sft" in a different directory.
            get { return Path.Combine(Context.Options.SourceDirectories.AccumSerialFilePath, LvBarcode.SerilaFileNameWithoutExtension + ".srl"); }
        }

        public override string ShiftCodeFileName
        {
            get
            {
                return Path.Combine(Context.Options.SourceDirectories.MiscellaneousFilePath, LvBarcode.SerilaFileNameWithoutExtension + ".sft");
            }
        }

        public override string AccumulatorFileOfDataSource
        {
            get
            {
                // The accumulator file name comes from the loader for the base object, with ".acm"
                // appended.
                return Path.Combine(Context.Options.SourceDirectories.AccumSerialFilePath, Context.Loader.GetAcmFileName(BaseObject) + ".acm");
            }
        }

        public override string AccumulatorFileToUpdate
        {
            get
            {
                return AccumulatorFileToUpdateFullPathName(LvBarcode.AccumaulatorFileNameForUpdate);
            }
        }

        public override string PickListFileName
        {
            get { return LvBarcode.SerilaFileNameWithoutExtension; }
        }

        /// <summary>
        /// Proxies the target barcode's Data, so base-class data-source code writes directly into
        /// the barcode.
        /// </summary>
        public override string ConvertedData
        {
            get { return UldBarcode.Data; }
            set { UldBarcode.Data = value; }
        }

        public override string ConvertedVariableName
        {
            get { return UldBarcode.VariableName; }
            set { UldBarcode.VariableName = value; }
        }

        public override string CommWatchFileName
        {
            get { return Context.Loader.GetComWatchFileName(BaseObject); }
        }

        public override bool IsFieldRequired
        {
            get { return LvBarcode.required == 1; }
        }

        public override bool IsFullLengthOfRequiredField
        {
            get { return LvBarcode.must_fill == 1; }
        }

        public virtual LvConstants.LVCode1D BarcodeType
        {
            get { return (LvConstants.LVCode1D)LvBarcode.type; }
        }

        public virtual bool IsCustomFont
        {
            get { return LvBarcode.custom_font == 1; }
        }

        public virtual int BarcodeOrientation
        {
            get { return LvBarcode.orientation; }
        }

        /// <summary>
        /// True only for the +2 and +5 add-on variants of UPC-A, UPC-E, EAN-13 and EAN-8.
        /// </summary>
        public virtual bool BarcodeWithExt
        {
            get
            {
                switch (BarcodeType)
                {
                    case LVCode1D.UPCA_PLUS_2:
                    case LVCode1D.EAN13_PLUS_2:
                    case LVCode1D.UPCE_PLUS_2:
                    case LVCode1D.UPCA_PLUS_5:
                    case LVCode1D.EAN13_PLUS_5:
                    case LVCode1D.UPCE_PLUS_5:
                    case LVCode1D.EAN8_PLUS_2:
                    case LVCode1D.EAN8_PLUS_5:
                        return true;
                }
                return false;
            }
        }

        public virtual global::Converter.HumanReadable.EnumHRAlignment DefaultHumanReadableAlignment
        {
            get
            {
                switch (BarcodeType)
                {
                    case LVCode1D.UPCA:
                    case LVCode1D.UPCE:
                    case LVCode1D.EAN13:
                    case LVCode1D.EAN8:
                    case LVCode1D.UPCA_PLUS_2:
                    case LVCode1D.UPCE_PLUS_2:
                    case LVCode1D.EAN13_PLUS_2:
                    case LVCode1D.EAN8_PLUS_2:
                    case LVCode1D.CODE128:
                        // For these types the printer family name chooses the alignment. The five
                        // listed families get Left, and any other family gets Center.
                        switch (Context.PrinterConverter.FamilyName)
                        {
                            case "eltron":
                            case "ubi":
                            case "clever":
                            case "citoh":
                            case "bellmark":
                                return global::Converter.HumanReadable.EnumHRAlignment.Left;
                            default:
                                return global::Converter.HumanReadable.EnumHRAlignment.Center;
                        }
                    default:
                        return global::Converter.HumanReadable.EnumHRAlignment.Center;
                }
            }
        }

        public virtual global::Converter.HumanReadable.EnumHRPosition HumanReadablePosition
        {
            get
            {
                // The source location is offset by one before it is matched to the enum. For
                // example, hr_location 0 is treated as member 1. Values with no defined member
                // fall back to the default position.
                if (string.IsNullOrEmpty(Enum.GetName(typeof(global::Converter.HumanReadable.EnumHRPosition), LvBarcode.hr_location + 1)))
                    return DefaultHumanReadablePosition;
                else
                    return (global::Converter.HumanReadable.EnumHRPosition)(LvBarcode.hr_location + 1);
            }
        }

        public virtual global::Converter.HumanReadable.EnumHRPosition DefaultHumanReadablePosition
        {
            get
            {
                // Below is the position used for default readable text and for any undefined
                // custom position.
                return global::Converter.HumanReadable.EnumHRPosition.Below;
            }
        }

        public virtual bool HasHumanReadable
        {
            get { return LvBarcode.human_readable == 1; }
        }

        private string CustomHROutputMask
        {
            // The source spacing template is used unchanged as the readable-text output mask.
            get { return LvBarcode.spacing_template; }
        }

    }
}
