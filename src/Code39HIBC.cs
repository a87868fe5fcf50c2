/*
 * Builds the Code 39 HIBC LIC primary and secondary barcode expressions from the Date, Lot and
 * Quantity text that the base class resolves. Reading PrimaryHIBCData stores its text, without the
 * addmodulo43 wrapper, in the shared static SymbologyCodeConverter.PrimaryData. A later
 * SecondaryHIBCData read feeds that text through PrimaryFunction into its own check, so the link
 * appears only when a primary has been read first.
 */
namespace LvConverter
{
    /// <summary>
    /// HIBC LIC BarCode
    /// </summary>
    public class Code39HIBC : LICHIBC
    {
        #region Constructors

        public Code39HIBC(ConversionContext context, LvObjects.Barcode_Object Barcode, LvObjects.Object lvObj)
            : base(context, Barcode, lvObj)
        {
        }

        #endregion

        protected override string PrimaryHIBCData
        {
            get
            {
                // Only a primary read made while PrimaryData is empty stores text and sets the LIC
                // flag. Later primaries still return fresh text but leave the stored text
                // unchanged.
                if (string.IsNullOrEmpty(SymbologyCodeConverter.PrimaryData))
                {
                    SymbologyCodeConverter.IsLICPrimaryCode = true;
                    SymbologyCodeConverter.PrimaryData = string.Format(
                        "\"+\"&upper(pad({3}{0}{3},4,0)&{3}{1}{3}&{3}{2}{3})", Date, Lot, Quantity, Quotes);

                }
                return string.Format(
                    "addmodulo43(\"+\"&upper(pad({3}{0}{3},4,0)&{3}{1}{3}&{3}{2}{3}))", Date, Lot, Quantity, Quotes);
            }
        }

        protected override string SecondaryHIBCData
        {
            get
            {
                // With no stored primary, the secondary leaves out the primary term. Otherwise
                // dateFormatIndex moves from slot 4 to slot 6 to make room for PrimaryFunction and
                // the stored text.
                if (string.IsNullOrEmpty(SymbologyCodeConverter.PrimaryData))
                {
                    return string.Format(
                        "{5}(upper(\"+$$8\"&pad({3}{0}{3},2,0)&\"{4}\"&{3}{1}{3}&{3}{2}{3}))",
                        Quantity,
                        Date,
                        Lot,
                        Quotes,
                        dateFormatIndex, SecondaryFunction);
                }
                return string.Format(
                    "{7}(upper(\"+$$8\"&pad({3}{0}{3},2,0)&\"{6}\"&{3}{1}{3}&{3}{2}{3} & {5}({4})))",
                    Quantity,
                    Date,
                    Lot, Quotes,
                    SymbologyCodeConverter.PrimaryData, PrimaryFunction, dateFormatIndex,SecondaryFunction);
            }
        }
    }
}
