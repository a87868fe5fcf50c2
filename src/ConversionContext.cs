using System;

namespace LvConverter
{
    /// <summary>
    /// The state one label conversion shares between its converters. Converter makes a new
    /// context for each conversion; the report, options, loader and document are the Converter's
    /// and outlive it.
    /// </summary>
    public class ConversionContext : IDisposable
    {
        public ConversionContext(ConversionReport report)
        {
            Report = report;
            NameIndexes = new NameIndexes();
        }

        public ConversionReport Report { get; private set; }

        public LvLoader Loader { get; set; }

        public global::Converter.LabelDocument Document { get; set; }

        public ConversionOptions Options { get; set; }

        public DocumentConverter DocumentConverter { get; set; }

        public PrinterConverter PrinterConverter { get; set; }

        /// <summary>
        /// Numbers the names of unnamed objects; it starts again for each conversion.
        /// </summary>
        public NameIndexes NameIndexes { get; private set; }

        /// <summary>
        /// Drops the converters of this conversion. The loader is neither disposed nor dropped:
        /// Converter reuses it, and it stays bound to the first context it was made with, so
        /// Report, Options, Loader and Document must stay usable after Dispose.
        /// </summary>
        public void Dispose()
        {
            DocumentConverter = null;
            PrinterConverter = null;
        }
    }
}
