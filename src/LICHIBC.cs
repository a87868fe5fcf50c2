namespace LvConverter
{
    /// <summary>
    /// HIBC symbol whose data is built by one formula variable. The primary symbol carries the
    /// labeler (or manufacturer) ID, the item number and the package level; the secondary carries
    /// quantity, date and lot, linked to the last primary through its check character.
    /// Code39HIBC writes the LIC primary and the secondary, which the other symbologies take from
    /// it; the UCC primary here is the numeric UPC/EAN form that they close with the check their
    /// symbology needs.
    /// </summary>
    public abstract class LICHIBC : HIBC
    {
        protected LICHIBC(ConversionContext context, LvObjects.Barcode_Object Barcode, LvObjects.Object lvObj)
            : base(context, Barcode, lvObj)
        {
        }

        /// <summary>
        /// Returns the name of the formula variable holding the primary or secondary data.
        /// </summary>
        public override string ProcessHIBCData()
        {
            switch (TypeOfHIBC)
            {
                case HIBC_TYPE.HIBC_LIC_PRIMARY:
                case HIBC_TYPE.HIBC_UCC_PRIMARY:
                    return CreateFormulaForHIBCData(PrimaryHIBCData);
                case HIBC_TYPE.HIBC_LIC_SECONDARY:
                case HIBC_TYPE.HIBC_UCC_SECONDARY:
                    return CreateFormulaForHIBCData(SecondaryHIBCData);
            }
            throw new InvalidDataException(null, MessageID.InvalidHIBCType, BarcodeData.HIBC_type);
        }

        protected bool IsUCC
        {
            get { return TypeOfHIBC == HIBC_TYPE.HIBC_UCC_PRIMARY || TypeOfHIBC == HIBC_TYPE.HIBC_UCC_SECONDARY; }
        }

        /// <summary>
        /// Package level (1 digit), then manufacturer ID and item number padded to the given
        /// length with leading zeros; unchecked. 12 gives the 13 digits of a UCC/EAN-14 number,
        /// 10 the 11 digits of a UPC-A.
        /// </summary>
        protected string UCCPrimaryData(int length)
        {
            return StorePrimary(string.Format("pad({3}{2}{3},1,0)&pad({3}{0}{3}&{3}{1}{3},{4},0)", Date, Lot, Quantity, Quotes, length));
        }

        /// <summary>
        /// The first primary built keeps its unchecked data for later secondaries, as Code39HIBC
        /// does for a LIC primary.
        /// </summary>
        private static string StorePrimary(string data)
        {
            if (string.IsNullOrEmpty(SymbologyCodeConverter.PrimaryData))
            {
                SymbologyCodeConverter.IsLICPrimaryCode = false;
                SymbologyCodeConverter.PrimaryData = data;
            }
            return data;
        }
    }
}
