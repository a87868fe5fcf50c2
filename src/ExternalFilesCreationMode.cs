/*
 * Chooses whether an external file is overwritten or copied under a new name.
 */
namespace LvConverter
{
    public enum ExternalFilesCreationMode
    {
        OverWrite,
        CopyWithNewName,
    }
}
