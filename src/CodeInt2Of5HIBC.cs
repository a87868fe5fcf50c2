namespace LvConverter
{
    /// <summary>
    /// HIBC in Interleaved 2 of 5, which holds digits only: the primary is always the UCC/EAN-14
    /// form with its modulo-10 check (the symbology adds none), whatever the HIBC type.
    /// </summary>
    public class CodeInt2Of5HIBC : Code39HIBC
    {
        public CodeInt2Of5HIBC(ConversionContext context, LvObjects.Barcode_Object Barcode, LvObjects.Object lvObj)
            : base(context, Barcode, lvObj)
        {
        }

        protected override string PrimaryHIBCData
        {
            get { return string.Format("addmodulo10({0})", UCCPrimaryData(12)); }
        }
    }
}
