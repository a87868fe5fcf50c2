/*
 * Collects static lookup tables that turn LVCode1D, LVCode2D and numeric settings into
 * SymbologyCodes values and other numbers. It also holds two fields through which HIBC Code 39
 * converters hand primary data to later secondary ones, and helpers that parse ratio strings and
 * test numeric text. Every field and method of the class is static. The tables are therefore built
 * once when the type initialises and shared by all callers, and the two HIBC fields carry state
 * from one conversion to the next in the same process.
 */
#region

using System;
using System.Collections.Generic;
using System.Globalization;
using static LvConverter.LvConstants;

#endregion

namespace LvConverter
{
    public class SymbologyCodeConverter
    {

        #region DataMatrix ECC Levels

        /// <summary>
        /// Members take implicit values from 0 in declared order, so IDM_QUAL_000_OVHD_00 is 0,
        /// IDM_OLD_QUAL_000_OVHD_00 is 13 and IDM_QUAL_200 is 26. Inserting or reordering members
        /// shifts every value after that point.
        /// </summary>
        public enum DataMatrixECC
        {
            IDM_QUAL_000_OVHD_00,
            IDM_QUAL_010_OVHD_25,
            IDM_QUAL_040_OVHD_33,
            IDM_QUAL_050_OVHD_25,
            IDM_QUAL_060_OVHD_50,
            IDM_QUAL_070_OVHD_33,
            IDM_QUAL_080_OVHD_33,
            IDM_QUAL_090_OVHD_67,
            IDM_QUAL_100_OVHD_50,
            IDM_QUAL_110_OVHD_75,
            IDM_QUAL_120_OVHD_50,
            IDM_QUAL_130_OVHD_67,
            IDM_QUAL_140_OVHD_75,
            IDM_OLD_QUAL_000_OVHD_00,
            IDM_OLD_QUAL_010_OVHD_25,
            IDM_OLD_QUAL_040_OVHD_33,
            IDM_OLD_QUAL_050_OVHD_25,
            IDM_OLD_QUAL_060_OVHD_50,
            IDM_OLD_QUAL_070_OVHD_33,
            IDM_OLD_QUAL_080_OVHD_33,
            IDM_OLD_QUAL_090_OVHD_67,
            IDM_OLD_QUAL_100_OVHD_50,
            IDM_OLD_QUAL_110_OVHD_75,
            IDM_OLD_QUAL_120_OVHD_50,
            IDM_OLD_QUAL_130_OVHD_67,
            IDM_OLD_QUAL_140_OVHD_75,
            IDM_QUAL_200
        }

        #endregion

        #region One Dimension

        /// <summary>
        /// Several keys share one value, so the map cannot be reversed: CODE39 and CODE39M43 both
        /// give Code39, and seven keys give EAN128. Keys must be unique, because a duplicate in the
        /// initializer makes Add throw during type initialisation and leaves the whole class
        /// unusable. A missing key makes the dictionary indexer throw KeyNotFoundException.
        /// </summary>
        public static readonly Dictionary<LVCode1D, SymbologyCodes> Code1D_Symbologies
            = new Dictionary<LVCode1D, SymbologyCodes>
                {
                    {LVCode1D.CODABAR, SymbologyCodes.Codabar},
                    {LVCode1D.CODE39, SymbologyCodes.Code39},
                    {LVCode1D.CODE39M43, SymbologyCodes.Code39},
                    {LVCode1D.CODE93, SymbologyCodes.Code93},
                    {LVCode1D.CODE128A, SymbologyCodes.Code128},
                    {LVCode1D.CODE128B, SymbologyCodes.Code128},
                    {LVCode1D.CODE128C, SymbologyCodes.Code128},
                    {LVCode1D.EAN8, SymbologyCodes.EAN8},
                    {LVCode1D.EAN13, SymbologyCodes.EAN13},
                    {LVCode1D.INT2OF5, SymbologyCodes.Interleaved_2of5},
                    {LVCode1D.INT2OF5M10, SymbologyCodes.Interleaved_2of5},
                    {LVCode1D.PLESSEY, SymbologyCodes.MSI},
                    {LVCode1D.UPCSHIP, SymbologyCodes.ITF14},
                    {LVCode1D.UPCA, SymbologyCodes.UPCA},
                    {LVCode1D.UPCE, SymbologyCodes.UPCE},
                    {LVCode1D.UPCE_PLUS_2, SymbologyCodes.UPCE_plus_Extention_2_digits},
                    {LVCode1D.UPCE_PLUS_5, SymbologyCodes.UPCE_plus_Extention_5_digits},
                    {LVCode1D.EAN8_PLUS_2, SymbologyCodes.EAN8_plus_Extention_2_digits},
                    {LVCode1D.EAN8_PLUS_5, SymbologyCodes.EAN8_plus_Extention_5_digits},
                    {LVCode1D.EAN13_PLUS_2, SymbologyCodes.EAN13_plus_Extention_2_digits},
                    {LVCode1D.EAN13_PLUS_5, SymbologyCodes.EAN13_plus_Extention_5_digits},
                    {LVCode1D.UPCA_PLUS_2, SymbologyCodes.UPCA_plus_Extention_2_digits},
                    {LVCode1D.UPCA_PLUS_5, SymbologyCodes.UPCA_plus_Extention_5_digits},
                    {LVCode1D.UCC_128, SymbologyCodes.EAN128},
                    {LVCode1D.EAN_128, SymbologyCodes.EAN128},
                    {LVCode1D.UCC_EAN_128, SymbologyCodes.EAN128},
                    {LVCode1D.CODE128, SymbologyCodes.Code128},
                    {LVCode1D.GERMANPOSTAL, SymbologyCodes.German_PostCode},
                    {LVCode1D.POSTNET, SymbologyCodes.Postnet},
                    {LVCode1D.SSCC18, SymbologyCodes.EAN128},
                    {LVCode1D.SSCC14_INT2OF5, SymbologyCodes.Interleaved_2of5},
                    {LVCode1D.SSCC14_CODE128C, SymbologyCodes.Code128_SSCC},
                    {LVCode1D.UCC_EAN_128_MULTI_AI, SymbologyCodes.EAN128},
                    {LVCode1D.ITF14, SymbologyCodes.ITF14},
                    {LVCode1D.EAN_UCC8, SymbologyCodes.EAN8},
                    {LVCode1D.EAN_UCC13, SymbologyCodes.EAN13},
                    {LVCode1D.EAN_UCC14, SymbologyCodes.EAN14},
                    {LVCode1D.UCC12, SymbologyCodes.UPCA},
                    {LVCode1D.UPC_EXTENDED_COUPON_CODE, SymbologyCodes.CouponUPCA},
                    {LVCode1D.EAN_EXTENDED_COUPON_CODE, SymbologyCodes.CouponEAN13},
                    {LVCode1D.GS1_128, SymbologyCodes.EAN128},
                    {LVCode1D.GS1_UPC_EXTENDED_COUPON_CODE, SymbologyCodes.CouponUPCA},
                    {LVCode1D.GS1_EAN_EXTENDED_COUPON_CODE, SymbologyCodes.CouponEAN13},
                    {LVCode1D.GS1_128_MULTI_AI, SymbologyCodes.EAN128},
                    {LVCode1D.INTELLIGENT_MAIL, SymbologyCodes.IntelligentMail},
                    {LVCode1D.ISBN13, SymbologyCodes.ISBN13},
                    {LVCode1D.EXT39, SymbologyCodes.Code39_full_ASCII},
                    {LVCode1D.EXT93,SymbologyCodes.Code93},
                    {LVCode1D.ISBT128,SymbologyCodes.ISBT_128}
                };

        #endregion

        #region Two Dimension

        /// <summary>
        /// Four keys, CODE16AUTO and CODE16A to CODE16C, all map to Code16K. DataMatrix, RSS and
        /// COMPOSITE are each reached from two keys, so the result loses which variant was chosen.
        /// </summary>
        public static readonly Dictionary<LVCode2D, SymbologyCodes> Code2D_Symbologies
            = new Dictionary<LVCode2D, SymbologyCodes>
                {
                    {LVCode2D.PDF_417, SymbologyCodes.PDF417},
                    {LVCode2D.MAXICODE, SymbologyCodes.MaxiCode},
                    {LVCode2D.MICROPDF, SymbologyCodes.MicroPDF},
                    {LVCode2D.DATAMATRIX, SymbologyCodes.DataMatrix},
                    {LVCode2D.QRCODE, SymbologyCodes.QRCODE},
                    {LVCode2D.PLANET, SymbologyCodes.Planet},
                    {LVCode2D.CODE49, SymbologyCodes.Code49},
                    {LVCode2D.CODE16AUTO, SymbologyCodes.Code16K},
                    {LVCode2D.CODE16A, SymbologyCodes.Code16K},
                    {LVCode2D.CODE16B, SymbologyCodes.Code16K},
                    {LVCode2D.CODE16C, SymbologyCodes.Code16K},
                    {LVCode2D.AZTEC, SymbologyCodes.Aztec},
                    {LVCode2D.AZTECMESA, SymbologyCodes.AztecMesa},
                    {LVCode2D.RSS14, SymbologyCodes.RSS},
                    {LVCode2D.UPCEANCOMPOSITE, SymbologyCodes.COMPOSITE},
                    {LVCode2D.GS1_COMPOSITE, SymbologyCodes.COMPOSITE},
                    {LVCode2D.GS1_DATAMATRIX, SymbologyCodes.DataMatrix},
                    {LVCode2D.GS1_DATABAR, SymbologyCodes.RSS},
                };

        #endregion

        #region Code39

        /// <summary>
        /// Shared flag set by Code39HIBC when it stores a primary. HIBC.PrimaryFunction reads it to
        /// choose modulo43 over modulo10 for every converter in the process.
        /// </summary>
        public static bool IsLICPrimaryCode = false;

        /// <summary>
        /// Primary expression text stored by a Code39HIBC primary read while this is empty;
        /// secondary reads embed it when present. As a static, it outlives any single converter, so
        /// its value at a secondary read depends on which primaries were read before.
        /// </summary>
        public static string PrimaryData = string.Empty;

        #endregion

        #region Code49

        /// <summary>
        /// Has six keys, 3, 6, 9, 13, 20 and 28, whose values never fall as the key rises, from 1
        /// for keys 3 and 6 up to 6 for key 28. NarrowBarWidthCode49 and CompositeLinearHeight use
        /// the same key set. A number between keys, such as 10, has no entry.
        /// </summary>
        public static readonly Dictionary<int, int> NarrowBarWidth = new Dictionary<int, int>
                                                                         {
                                                                             {3, 1},
                                                                             {6, 1},
                                                                             {9, 2},
                                                                             {13, 3},
                                                                             {20, 4},
                                                                             {28, 6}
                                                                         };

        /// <summary>
        /// Holds the same six pairs as NarrowBarWidth, so a change meant for both tables has to be
        /// made in each.
        /// </summary>
        public static readonly Dictionary<int, int> NarrowBarWidthCode49 = new Dictionary<int, int>
                                                                               {
                                                                                   {3, 1},
                                                                                   {6, 1},
                                                                                   {9, 2},
                                                                                   {13, 3},
                                                                                   {20, 4},
                                                                                   {28, 6}
                                                                               };

        #endregion

        #region MicroPDF

        /// <summary>
        /// Keys 0 to 33 each give a row and column pair. Columns rise in bands: keys 0 to 5 have 1
        /// column, 6 to 12 have 2, 13 to 22 have 3, and 23 to 33 have 4. Within a band rows rise,
        /// except key 33, which has 4 rows after key 32's 44. Because MicroPDFRowsAndColumns is a
        /// struct, reading a value returns a copy, and changing its fields leaves the table as it
        /// was.
        /// </summary>
        public static readonly Dictionary<int, MicroPDFRowsAndColumns> MicroPDFModeConverter
            = new Dictionary<int, MicroPDFRowsAndColumns>
                  {
                      {0, new MicroPDFRowsAndColumns() {RowNumber = 11, ColumnNumber = 1}},
                      {1, new MicroPDFRowsAndColumns() {RowNumber = 14, ColumnNumber = 1}},
                      {2, new MicroPDFRowsAndColumns() {RowNumber = 17, ColumnNumber = 1}},
                      {3, new MicroPDFRowsAndColumns() {RowNumber = 20, ColumnNumber = 1}},
                      {4, new MicroPDFRowsAndColumns() {RowNumber = 24, ColumnNumber = 1}},
                      {5, new MicroPDFRowsAndColumns() {RowNumber = 28, ColumnNumber = 1}},
                      {6, new MicroPDFRowsAndColumns() {RowNumber = 8, ColumnNumber = 2}},
                      {7, new MicroPDFRowsAndColumns() {RowNumber = 11, ColumnNumber = 2}},
                      {8, new MicroPDFRowsAndColumns() {RowNumber = 14, ColumnNumber = 2}},
                      {9, new MicroPDFRowsAndColumns() {RowNumber = 17, ColumnNumber = 2}},
                      {10, new MicroPDFRowsAndColumns() {RowNumber = 20, ColumnNumber = 2}},
                      {11, new MicroPDFRowsAndColumns() {RowNumber = 23, ColumnNumber = 2}},
                      {12, new MicroPDFRowsAndColumns() {RowNumber = 26, ColumnNumber = 2}},
                      {13, new MicroPDFRowsAndColumns() {RowNumber = 6, ColumnNumber = 3}},
                      {14, new MicroPDFRowsAndColumns() {RowNumber = 8, ColumnNumber = 3}},
                      {15, new MicroPDFRowsAndColumns() {RowNumber = 10, ColumnNumber = 3}},
                      {16, new MicroPDFRowsAndColumns() {RowNumber = 12, ColumnNumber = 3}},
                      {17, new MicroPDFRowsAndColumns() {RowNumber = 15, ColumnNumber = 3}},
                      {18, new MicroPDFRowsAndColumns() {RowNumber = 20, ColumnNumber = 3}},
                      {19, new MicroPDFRowsAndColumns() {RowNumber = 26, ColumnNumber = 3}},
                      {20, new MicroPDFRowsAndColumns() {RowNumber = 32, ColumnNumber = 3}},
                      {21, new MicroPDFRowsAndColumns() {RowNumber = 38, ColumnNumber = 3}},
                      {22, new MicroPDFRowsAndColumns() {RowNumber = 44, ColumnNumber = 3}},
                      {23, new MicroPDFRowsAndColumns() {RowNumber = 6, ColumnNumber = 4}},
                      {24, new MicroPDFRowsAndColumns() {RowNumber = 8, ColumnNumber = 4}},
                      {25, new MicroPDFRowsAndColumns() {RowNumber = 10, ColumnNumber = 4}},
                      {26, new MicroPDFRowsAndColumns() {RowNumber = 12, ColumnNumber = 4}},
                      {27, new MicroPDFRowsAndColumns() {RowNumber = 15, ColumnNumber = 4}},
                      {28, new MicroPDFRowsAndColumns() {RowNumber = 20, ColumnNumber = 4}},
                      {29, new MicroPDFRowsAndColumns() {RowNumber = 26, ColumnNumber = 4}},
                      {30, new MicroPDFRowsAndColumns() {RowNumber = 32, ColumnNumber = 4}},
                      {31, new MicroPDFRowsAndColumns() {RowNumber = 38, ColumnNumber = 4}},
                      {32, new MicroPDFRowsAndColumns() {RowNumber = 44, ColumnNumber = 4}},
                      {33, new MicroPDFRowsAndColumns() {RowNumber = 4, ColumnNumber = 4}},
                  };

        #endregion

        #region Aztec

        /// <summary>
        /// Six keys that are not contiguous, each mapping to a distinct value from 0 to 5. Numbers
        /// such as 0 or 6 have no entry.
        /// </summary>
        public static Dictionary<int, int> AztecMessaHostType = new Dictionary<int, int>
                                                                    {
                                                                        {5, 0},
                                                                        {12, 1},
                                                                        {8, 2},
                                                                        {7, 3},
                                                                        {32, 4},
                                                                        {3, 5}
                                                                    };

        #endregion

        #region Composite

        /// <summary>
        /// Keys 6, 8, 10 and 12 have no entry, and keys 3 and 13 both map to 5, so the lookup
        /// cannot be inverted. The GS1 table below matches this one for keys 0, 2 and 4 but differs
        /// for keys 1, 3 and 5.
        /// </summary>
        public static Dictionary<int, int> GetCompositePartType = new Dictionary<int, int>
                                                                      {
                                                                          {0, 11},
                                                                          {1, 0},
                                                                          {2, 8},
                                                                          {3, 5},
                                                                          {4, 9},
                                                                          {5, 1},
                                                                          {7, 2},
                                                                          {9, 4},
                                                                          {11, 3},
                                                                          {13, 5}
                                                                      };

        /// <summary>
        /// Covers only keys 0 to 5, each mapped to a distinct value.
        /// </summary>
        public static Dictionary<int, int> GetGS1CompositePartType = new Dictionary<int, int>
                                                                         {
                                                                             {0, 11},
                                                                             {1, 6},
                                                                             {2, 8},
                                                                             {3, 7},
                                                                             {4, 9},
                                                                             {5, 10},
                                                                         };

        /// <summary>
        /// Keys 3 and 6 share 128, and the value falls as the key rises, down to 30 for key 28.
        /// </summary>
        public static readonly Dictionary<int, int> CompositeLinearHeight = new Dictionary<int, int>
                                                                                {
                                                                                    {3, 128},
                                                                                    {6, 128},
                                                                                    {9, 68},
                                                                                    {13, 46},
                                                                                    {20, 38},
                                                                                    {28, 30}
                                                                                };

        #endregion

        #region ITF14

        /// <summary>
        /// Keys 0 to 2 map to values that fall by one at each step, from 4 down to 2.
        /// </summary>
        public static Dictionary<int, int> BeareBarITF14 = new Dictionary<int, int>
                                                               {
                                                                   {0, 4},
                                                                   {1, 3},
                                                                   {2, 2}
                                                               };

        #endregion

        #region Code128

        /// <summary>
        /// Only the three lettered variants have entries. CODE128 itself, which Code1D_Symbologies
        /// also maps to Code128, has none here.
        /// </summary>
        public static Dictionary<LVCode1D, int> Code128Type = new Dictionary<LVCode1D, int>
                                                                  {
                                                                      {LVCode1D.CODE128A, 2},
                                                                      {LVCode1D.CODE128B, 3},
                                                                      {LVCode1D.CODE128C, 4}
                                                                  };

        #endregion

        #region RSS14

        /// <summary>
        /// Keys are the even numbers 0 to 10, each mapping to a distinct value from 0 to 5.
        /// RSS14TypeComposite uses only odd keys, so the two tables never share a key.
        /// </summary>
        public static Dictionary<int, int> RSS14Type = new Dictionary<int, int>
                                                           {
                                                               {0, 0},
                                                               {6, 2},
                                                               {4, 1},
                                                               {10, 3},
                                                               {8, 4},
                                                               {2, 5}
                                                           };

        /// <summary>
        /// Four odd keys from 7 to 13 mapping to the distinct values 3, 4, 5 and 7.
        /// </summary>
        public static Dictionary<int, int> RSS14TypeComposite = new Dictionary<int, int>
                                                                    {
                                                                        {11, 7},
                                                                        {13, 5},
                                                                        {9, 4},
                                                                        {7, 3}
                                                                    };

        #endregion

        #region Common Methods

        public static int GetBarcodeRatio(string lvRatio)
        {
            int ratio = 20;
            try
            {
                if (!string.IsNullOrEmpty(lvRatio))
                {
                    string lvRatioValue = lvRatio.Substring(0, lvRatio.IndexOf(':')).Replace(".",
                                                                                             CultureInfo.CurrentCulture
                                                                                                        .NumberFormat
                                                                                                        .NumberDecimalSeparator);
                    ratio = (int) (Convert.ToDouble(lvRatioValue)*10);
                }
            }
            catch (Exception)
            {
                return ratio;
            }
            return ratio;
        }

        /// <summary>
        /// Parses everything after the first colon as an integer, so "2.5:1" gives 1. With no
        /// colon, IndexOf returns -1 and the start becomes 0, so the whole string is parsed and "3"
        /// gives 3. Empty input, or a tail that is not a whole number such as "2:1.5", keeps the
        /// default 1.
        /// </summary>
        public static int GetLvRatio(string lvRatio)
        {
            int ratio = 1;
            try
            {
                if (!string.IsNullOrEmpty(lvRatio))
                {
                    ratio = Convert.ToInt32(lvRatio.Substring(lvRatio.IndexOf(':') + 1));

                }
            }
            catch (Exception)
            {
                return ratio;
            }
            return ratio;
        }

        /// <summary>
        /// Accepts one optional leading + or -, digits, and at most one separator, with '.' and ','
        /// counted together; so "-1,5" passes and "1.2,3" fails at the second separator. No digit
        /// is required, so a lone "+" or "." passes, while null or empty input fails.
        /// </summary>
        public static bool CheckIfDigit(string data)
        {
            if (string.IsNullOrEmpty(data))
                return false;
            int dotCount = 0;
            // Only one sign is stripped, so "+-1" fails at the '-'.
            if (data.StartsWith("+") || data.StartsWith("-"))
                data = data.Substring(1);
            foreach (char c in data)
            {
                switch (c)
                {
                    case '.':
                    case ',':
                        dotCount ++;
                        if (dotCount > 1)
                            return false;
                        break;
                    default:
                        if (c < '0' || c > '9')
                            if (c != '.' && c!=',')
                                return false;
                        break;
                }
            }
            return true;
        }

        #endregion
        
        /// <summary>
        /// A default instance has 0 rows and 0 columns. The fields carry no checks, so any pair can
        /// be stored.
        /// </summary>
        public struct MicroPDFRowsAndColumns
        {
            public int RowNumber;
            public int ColumnNumber;
        }
    }
}
