/*
 * Numbers the three printer kinds with the explicit values 0, 1 and 2.
 */
namespace LvConverter
{
    public enum LvPrinterType
    {
        Windows = 0x0000,
        Extended = 0x0001,
        Native = 0x0002
    }
}
