namespace LvConverter
{
    /// <summary>
    /// HIBC in Code 128: the LIC forms of Code39HIBC for the LIC types, the UCC/EAN-14 primary
    /// (modulo-10 check) for the UCC types.
    /// </summary>
    public class Code128HIBC : Code39HIBC
    {
        public Code128HIBC(ConversionContext context, LvObjects.Barcode_Object Barcode, LvObjects.Object lvObj)
            : base(context, Barcode, lvObj)
        {
        }

        protected override string PrimaryHIBCData
        {
            get { return IsUCC ? string.Format("addmodulo10({0})", UCCPrimaryData(12)) : base.PrimaryHIBCData; }
        }
    }
}
