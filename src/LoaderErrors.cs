/*
 * Gives the loader's result codes explicit values: 0 means success, and 1 to 3 name distinct
 * failures.
 */
namespace LvConverter
{
    public enum LoaderErrors
    {
        Success = 0,
        Lv6OrLowerVersion = 1,
        MissingWindowsPrinter = 2,
        ThtPrinterSwitchingProblem = 3,
    }
}
