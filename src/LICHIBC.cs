namespace LvConverter
{
    /// <summary>
    /// HIBC symbol whose data is built by one formula variable. The primary symbol carries the
    /// labeler (or manufacturer) ID, the item number and the package level; the secondary carries
    /// quantity, date and lot, linked to the last primary through its check character.
    /// The LIC forms are those of Code39HIBC; the UCC primary is the numeric UPC/EAN form that
    /// subclasses close with the check their symbology needs.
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
        /// LIC primary (as Code39HIBC) for the LIC types, UCC/EAN-14 primary for the UCC types.
        /// </summary>
        protected override string PrimaryHIBCData
        {
            get { return IsUCC ? string.Format("addmodulo10({0})", UCCPrimaryData(12)) : string.Format("addmodulo43({0})", LICPrimaryData); }
        }

        /// <summary>
        /// "+", labeler ID (4), item number, package level; unchecked.
        /// </summary>
        protected string LICPrimaryData
        {
            get { return StorePrimary(string.Format("\"+\"&upper(pad({3}{0}{3},4,0)&{3}{1}{3}&{3}{2}{3})", Date, Lot, Quantity, Quotes), true); }
        }

        /// <summary>
        /// Package level (1 digit), then manufacturer ID and item number padded to the given
        /// length with leading zeros; unchecked. 12 gives the 13 digits of a UCC/EAN-14 number,
        /// 10 the 11 digits of a UPC-A.
        /// </summary>
        protected string UCCPrimaryData(int length)
        {
            return StorePrimary(string.Format("pad({3}{2}{3},1,0)&pad({3}{0}{3}&{3}{1}{3},{4},0)", Date, Lot, Quantity, Quotes, length), false);
        }

        /// <summary>
        /// The HIBC secondary (as Code39HIBC): "+$$8", quantity (2), date format, date, lot, then the
        /// check character of the last primary (modulo 43 after a LIC primary, modulo 10 after a
        /// UCC one) when there is one.
        /// </summary>
        protected override string SecondaryHIBCData
        {
            get
            {
                if (string.IsNullOrEmpty(SymbologyCodeConverter.PrimaryData))
                    return string.Format("{5}(upper(\"+$$8\"&pad({3}{0}{3},2,0)&\"{4}\"&{3}{1}{3}&{3}{2}{3}))",
                        Quantity, Date, Lot, Quotes, dateFormatIndex, SecondaryFunction);
                return string.Format("{7}(upper(\"+$$8\"&pad({3}{0}{3},2,0)&\"{6}\"&{3}{1}{3}&{3}{2}{3} & {5}({4})))",
                    Quantity, Date, Lot, Quotes, SymbologyCodeConverter.PrimaryData, PrimaryFunction, dateFormatIndex, SecondaryFunction);
            }
        }

        /// <summary>
        /// The first primary built keeps its unchecked data for later secondaries, as Code39HIBC does.
        /// </summary>
        protected static string StorePrimary(string data, bool isLIC)
        {
            if (string.IsNullOrEmpty(SymbologyCodeConverter.PrimaryData))
            {
                SymbologyCodeConverter.IsLICPrimaryCode = isLIC;
                SymbologyCodeConverter.PrimaryData = data;
            }
            return data;
        }
    }
}
