/*
 * Grades a conversion's result as Good, Imperfect or Bad, with Unknown as the default value 0.
 */
namespace LvConverter
{
    public enum ConversionQuality
    {
        Unknown,
        Good,
        Imperfect,
        Bad,
    }
}
