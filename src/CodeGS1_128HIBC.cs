namespace LvConverter
{
    /// <summary>
    /// HIBC in GS1-128: as Code128HIBC, but a UCC primary starts with its application identifier
    /// (01), which the readable text shows in parentheses.
    /// </summary>
    public class CodeGS1_128HIBC : Code128HIBC
    {
        public CodeGS1_128HIBC(ConversionContext context, LvObjects.Barcode_Object Barcode, LvObjects.Object lvObj)
            : base(context, Barcode, lvObj)
        {
        }

        protected override string PrimaryHIBCData
        {
            get { return IsUCC ? "\"01\"&" + base.PrimaryHIBCData : base.PrimaryHIBCData; }
        }
    }
}
