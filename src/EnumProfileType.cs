/*
 * Tells predefined profiles apart from user profiles, with Predefined as the default value.
 */
namespace LvConverter
{
    public enum EnumProfileType
    {
        Predefined,
        User,
    }
}
