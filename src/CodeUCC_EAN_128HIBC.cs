namespace LvConverter
{
    /// <summary>
    /// HIBC in UCC/EAN-128: the same data as GS1-128.
    /// </summary>
    public class CodeUCC_EAN_128HIBC : CodeGS1_128HIBC
    {
        public CodeUCC_EAN_128HIBC(ConversionContext context, LvObjects.Barcode_Object Barcode, LvObjects.Object lvObj)
            : base(context, Barcode, lvObj)
        {
        }
    }
}
