/*
 * Lists the three goals a conversion can favour: layout fidelity, print speed or data sources.
 */
namespace LvConverter
{
    public enum ConversionOptimization
    {
        OptimizeWysiwyg,
        OptimizedPrintSpeed,
        OptimizeDataSources
    }
}
