namespace LvConverter
{
    /// <summary>
    /// HIBC in UPC-A: the primary is always the UCC form in 11 digits (package level as number
    /// system, manufacturer ID and item number); the symbology generates the check digit.
    /// </summary>
    public class CodeUPCAHIBC : Code39HIBC
    {
        public CodeUPCAHIBC(ConversionContext context, LvObjects.Barcode_Object Barcode, LvObjects.Object lvObj)
            : base(context, Barcode, lvObj)
        {
        }

        protected override string PrimaryHIBCData
        {
            get { return UCCPrimaryData(10); }
        }
    }
}
