using System;

namespace LvConverter
{
    /// <summary>
    /// Conversion choices. The defaults favour a label that prints like the original and report
    /// every difference.
    /// </summary>
    [Serializable]
    public class AdvancedOptions
    {
        public bool ErrorOnMissingWindowsPrinter { get; set; } = true;

        public bool WarningOnDesignDifferences { get; set; } = true;

        public bool WarningOnBehaviorDifferences { get; set; } = true;

        /// <summary>
        /// Counters that count down keep their exact values unless this is set.
        /// </summary>
        public bool OptimizeCountersForPerformance { get; set; }

        public ExternalFilesCreationMode CreationModeForExternalFiles { get; set; } = ExternalFilesCreationMode.OverWrite;

        /// <summary>
        /// Names a when-printed variable after its object instead of its prompt.
        /// </summary>
        public bool FormVarialbeNameSimilarToObject { get; set; }

        public global::Converter.Database.EnumCreationMode DataBaseCreationMode { get; set; } = global::Converter.Database.EnumCreationMode.Fixed;

        /// <summary>
        /// Asks the document to install its Dravenex printer when it is missing; off, since that
        /// changes the computer that opens it.
        /// </summary>
        public bool InstallMissingDravenexPrinters { get; set; }

        /// <summary>
        /// Keeps a fixed paragraph's font size and line breaks instead of fitting it to its frame.
        /// </summary>
        public bool ParaghraphHighWysiwyg { get; set; } = true;

        /// <summary>
        /// Rebuilds a box with unequal horizontal and vertical line widths from four lines.
        /// </summary>
        public bool SynthesizeRectLineAspectRatio { get; set; } = true;
    }
}
