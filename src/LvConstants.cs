namespace LvConverter
{
    /// <summary>
    /// Holder for shared constants and enums. The numeric value of each enum member is what other
    /// code compares and converts, so inserting or reordering members changes the value of every
    /// member after them.
    /// </summary>
    public class LvConstants
    {
        public const int MAXLEN_FPATH = 512;
        public const string FISCALSTARTDATE = "FiscalStartDate";

        /// <summary>
        /// Members with no explicit value count up from the one before. CODABAR is 0 and
        /// UPCA_PLUS_5 is 22, so the explicit 23 on UCC_128 only restates the running count.
        /// </summary>
        public enum LVCode1D
        {
            CODABAR = 0,
            CODE39,
            CODE39M43,
            CODE93,
            CODE128A,
            CODE128B,
            CODE128C,
            EAN8,
            EAN13,
            INT2OF5,
            INT2OF5M10,
            PLESSEY,
            UPCSHIP,
            UPCA,
            UPCE,
            UPCE_PLUS_2,
            UPCE_PLUS_5,
            EAN8_PLUS_2,
            EAN8_PLUS_5,
            EAN13_PLUS_2,
            EAN13_PLUS_5,
            UPCA_PLUS_2,
            UPCA_PLUS_5,

            /// <summary>
            /// From here the count runs UCC_128 23, EAN_128 24, and so on up to GS1_128_MULTI_AI
            /// 44.
            /// </summary>
            UCC_128 = 23,
            /* UCC/EAN-128 Auto-select between Code 128 Sets A,B,C */
            EAN_128,
            /* UCC/EAN-128 Code Set C, a.k.a. UCC-128 with CC-C */
            UCC_EAN_128,
            CODE128,
            /* Auto-select between Code 128 Sets A,B,C */
            GERMANPOSTAL,
            POSTNET,
            SSCC18,
            /* 18-digit Serial Shipping Container Code, needed for GS1-128 */
            SSCC14_INT2OF5,
            SSCC14_CODE128C,
            /* AIM.128C args */
            UCC_EAN_128_MULTI_AI,
            CANADAPOST_4STATE,
            ITF14,
            EAN_UCC8,
            EAN_UCC13,
            EAN_UCC14,
            UCC12,
            UPC_EXTENDED_COUPON_CODE,
            EAN_EXTENDED_COUPON_CODE,
            GS1_128,
            GS1_UPC_EXTENDED_COUPON_CODE,
            GS1_EAN_EXTENDED_COUPON_CODE,
            GS1_128_MULTI_AI,

            /// <summary>
            /// The explicit 45 matches the running count. A member inserted above it would also
            /// take 45, and C# accepts duplicate values without error.
            /// </summary>
            INTELLIGENT_MAIL = 45,
            ISBN13,		/* ISBN13 Bookland */
            /// <summary>
            /// The explicit 47 follows ISBN13 (46), so EXT93 is 48 and ISBT128 is 49.
            /// </summary>
            EXT39 = 47,		/* CODE39 with mod43, limited(6.46) table of ASCII values mapped to Code39 values */
            EXT93,		/* CODE93 Extended - support chars 00 - 127 */
            ISBT128		/* ISBT128 Concatenation args */

        };

        /// <summary>
        /// Numbered from 0 (PDF_417) to 17 (GS1_DATABAR), separately from LVCode1D. The same
        /// integer means a different symbology depending on which enum it is read through.
        /// </summary>
        public enum LVCode2D
        {
            PDF_417,
            MAXICODE,
            MICROPDF,
            DATAMATRIX,
            QRCODE,
            PLANET,
            CODE49,
            CODE16AUTO,
            CODE16A,
            CODE16B,
            CODE16C,
            AZTEC,
            AZTECMESA,
            RSS14,
            UPCEANCOMPOSITE,
            GS1_COMPOSITE,
            GS1_DATAMATRIX,
            GS1_DATABAR
        }
        /* enum for Object Datasource, used for LvLabel structure. */
        public enum LvObjectsDatasources
        {
            FIXEDDATASOURCE = 0,   // fixed data source
            WHENPRINTED,           // When printed data source
            LINKED,                // Linked data source
            DATABASE,              // Database data source
            DATESTAMP,             // Date stamp data source
            TIMESTAMP,			        // time stamp data source
            SERIALFILE,            // Serial file data source
            ODBCDB,                // ODBC Database data source
            COMWATCH,              // COMWATCH data source
            ACMFILE,               // ACM file data source
            PICKLIST,			        // Pick List data source
            SHIFTCODE,			      // ShiftCode data source
            OLEDB,					        // OLE DB data source
            FROMLSD					        // FromLSD data source
        }

        /// <summary>
        /// BC_NONE is 0, so a zeroed field reads as no barcode. Every later member depends on its
        /// position, and members without a comment still count, so BC_UPCE0 sits right after
        /// BC_PDF417.
        /// </summary>
        public enum BCodeLibType
        {
            BC_NONE = 0,
            BC_UPCA,            // 1 UPCA bar code
            BC_UPCE,            // UPCE
            BC_EANJAN13,        // EANJAN13
            BC_EANJAN8,         // EANJAN8
            BC_CODE39,          // Code 39
            BC_EXT39,           // Extended Code 39
            BC_INT25,           // Interleaved 2 of 5
            BC_CODE128,         // Code 128
            BC_CODABAR,         // Codabar
            BC_ZIP,             // Zip
            BC_MSIPLESSEY,      // Modified MSI
            BC_CODE93,          // Code 93
            BC_EXT93,           // Extended Code 93
            BC_UCC128,          // UCC128
            BC_HIBC,            // HIBC
            BC_PDF417,          // PDF417
            BC_UPCE0,
            BC_UPCE1,
            BC_CODE128A,
            BC_CODE128B,
            BC_CODE128C,
            BC_CODE49,
            BC_CODE16KAUTO,
            BC_CODE16KA,
            BC_CODE16KB,
            BC_CODE16KC,
            BC_MAXICODE,
            BC_DATAMATRIX,
            BC_UKPOSTNET,
            BC_AZTEC,
            BC_AZTECMESA,
            BC_INT25B,

            /* Composite Barcodes */
            BC_U128ACOMPOSITE,
            BC_U128CCOMPOSITE,
            BC_EAN8COMPOSITE,
            BC_EAN13COMPOSITE,
            BC_UPCACOMPOSITE,
            BC_UPCECOMPOSITE,
            BC_RSS14COMPOSITE,
            BC_RSS14TCOMPOSITE,
            BC_RSS14SCOMPOSITE,
            BC_RSS14SOCOMPOSITE,

            BC_UCCCOMPOSITE,
            BC_MICROPDF,

            BC_MACROPDF,	/* PDF417 TRUNCATED */

            /* RSS  */
            BC_RSS14,
            BC_RSS14T,
            BC_RSS14S,
            BC_RSS14E,
            BC_RSS14ECOMPOSITE,
            BC_RSS14L,
            BC_RSS14LCOMPOSITE,
            BC_TLC39,

            BC_QRCODE,
            BC_EAN8MS,
            BC_RSS14SO,
            BC_UCC8,
            BC_UCC12,
            BC_UCC13,
            BC_UCC14,
            BC_PLANET,
            BC_ITF14,
            BC_COUPONCODE_UPC,
            BC_COUPONCODE_EAN,
            BC_GS1_128,
            BC_GS1COMPOSITE,
            BC_GS1_COMPOSITE_AB,
            BC_GS1_COMPOSITE_C,
            BC_GS1DATABAR,
            BC_GS1DATABARCOMP,
            BC_GS1DATABARTRN,
            BC_GS1DATABARTRNCOMP,
            BC_GS1DATABARSTK,
            BC_GS1DATABARSTKCOMP,
            BC_GS1DATABAROMN,
            BC_GS1DATABAROMNCOMP,
            BC_GS1DATABAREXP,
            BC_GS1DATABAREXPCOMP,
            BC_GS1DATABARLIM,
            BC_GS1DATABARLIMCOMP,
            BC_GS1COUPONCODE_UPC,
            BC_GS1COUPONCODE_EAN,
            BC_GS1DATAMATRIX,
            BC_4STATEBARCODE,
            BC_ISBN13,
            BC_ISBT128,

            BC_AUSTRALIANPOST
        }

        /// <summary>
        /// Values are not contiguous. Each explicit value restarts the count, e.g. Code11 49
        /// through UPCE 57, then MicroPDF 59, so 58 has no member.
        /// </summary>
        public enum SymbologyCodes
        {
            Code11 = 49,
            Interleaved_2of5,
            Code39,
            Code49,
            MaxiCode,
            Code16K,
            German_PostCode,
            EAN8,
            UPCE,
            MicroPDF = 59,
            /// <summary>
            /// Code93 65 counts up to UPCExtention_2or5_digits 82. The explicit UPCA 85 leaves 83
            /// and 84 unused.
            /// </summary>
            Code93 = 65,
            Interleaved_2of5_beared,
            Code128,
            EAN128,
            EAN13,
            Code39_full_ASCII,
            Code128Auto,
            CodaBlockF,
            Code_2of5_Industrial,
            Code_2of5_Standard,
            Codabar,
            Logmars,
            MSI,
            CodaBlockA,
            Postnet,
            Plessey,
            Code128_SSCC,
            UPCExtention_2or5_digits,
            UPCA = 85,
            UPCExtention_2_digits,
            UPCExtention_5_digits,
            UPCWeight = 89,
            /// <summary>
            /// The plus-extension variants take 97 to 104, then ITF 105 and the two Matrix 2of5
            /// codes 106 and 107.
            /// </summary>
            UPCE_plus_Extention_2_digits = 97,
            UPCE_plus_Extention_5_digits,
            UPCA_plus_Extention_2_digits,
            UPCA_plus_Extention_5_digits,
            EAN8_plus_Extention_2_digits,
            EAN8_plus_Extention_5_digits,
            EAN13_plus_Extention_2_digits,
            EAN13_plus_Extention_5_digits,
            ITF,
            Code_2of5_MatrixEuropean,
            Code_2of5_MatrixJapanese,
            /// <summary>
            /// DataMatrix 120 runs to Canadpost_4State 126. Aztec 128, Planet 132, IntelligentMail
            /// 139 and ISBT_128 143 each restart the count, so 127, 131 and 133 to 138 have no
            /// member. Members added at the end continue from CouponEAN13 145.
            /// </summary>
            DataMatrix = 120,
            ITF14,
            PDF417,
            QRCODE,
            RSS,
            COMPOSITE,
            Canadpost_4State,
            Aztec = 128,
            AztecMesa,
            EAN14,
            Planet = 132,
            IntelligentMail = 139,
            ISBN13,
            ISBT_128 = 143,
            CouponUPCA,
            CouponEAN13
        }

        /* Constant values that sets the base value of the counter sIncrement specifies how amoumt count
        should increment. iCounterBase can be one of the following values.*/
        public enum CSCounterType
        {
            /// <summary>
            /// Each value except BaseCustom equals the radix itself, so it can be used directly as
            /// the number base. Alphabetic is 26 because it has only letters. AlphaNumeric is 36:
            /// 10 digits plus 26 letters.
            /// </summary>
            BaseBinary = 2,     /* Binary base.*/
            BaseOctal = 8,      /* Octal base.*/
            BaseDecimal = 10,   /* Decimal base.*/
            BaseHexadecimal = 16, /* Hexadecimal base.*/
            BaseAlphabetic = 26,  /* Alphabetic base(A-Z).*/
            BaseAlphaNumeric = 36,  /* Alphanumeric base(0-9, A-Z).*/
            /// <summary>
            /// 255 is not a radix but a marker, so it must not be used as a base in arithmetic.
            /// </summary>
            BaseCustom = 255 /* Custom base.*/
        };

        /// <summary>
        /// The 0..3 object orientation code, named by the target rotation that
        /// Geometry.LvOrientationToCSRotation gives for it: 1 gives 2700 and 2 gives 900. So Row90
        /// starts at the top-right corner (x2,y1), the anchor LvAnchrorPointToCSRotation picks for 2.
        /// </summary>
        public enum EnumRotation
        {
            Row0 = 0,
            Row270 = 1,
            Row90 = 2,
            Row180 = 3
        }

        /// <summary>
        /// The same 0..3 orientation code under the paragraph's names, which count the codes in
        /// order: ROT180 (2, target 900) moves the start along X and ROT270 (3, target 1800) along Y.
        /// Constants rather than an enum, because they are case labels of a switch on a short.
        /// </summary>
        public static class LvShapeOrientation
        {
            public const short NORMAL = 0;
            public const short ROT90 = 1;
            public const short ROT180 = 2;
            public const short ROT270 = 3;
        }

        /// <summary>
        /// Barcode_Object.hr_justification codes. They are cast straight to
        /// HumanReadable.EnumHRAlignment, which the 2D converter fills with a zero-based field plus
        /// one; 0 names no alignment and selects the per-type default.
        /// </summary>
        public enum LVHumanReadableJustification
        {
            LV_HRT_JUST_CENTER = 2
        }
    }
}
