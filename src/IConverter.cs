/*
 * Declares a single parameterless ConvertToUld operation that returns nothing, for converters to
 * implement.
 */
namespace LvConverter
{
    public interface IConverter
    {
        void ConvertToUld();
    }
}
