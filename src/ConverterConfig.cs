using System;
using System.IO;
using FENRITOR;

namespace LvConverter
{
    /// <summary>
    /// Settings of the host product that runs the converter. They are static, so they are shared
    /// by every conversion in the process; a host sets them once before converting.
    /// </summary>
    public static class ConverterConfig
    {
        /// <summary>
        /// The brand written in the resource texts; the report title replaces it with BrandName.
        /// </summary>
        public const string DefaultBrandName = ProductInfo.Company;

        public static string BrandName { get; set; } = DefaultBrandName;

        /// <summary>
        /// The host product's name as messages show it, e.g. "... is not supported by {1}".
        /// </summary>
        public static string SimpleHostProductName { get; set; } = ProductInfo.ProductName;

        /// <summary>
        /// True when the host is the LabelView edition: no comm watch, and the variable kinds
        /// carry their LabelView names.
        /// </summary>
        public static bool IsLabelViewMode { get; set; }

        /// <summary>
        /// The host's documents folder, which holds the printer driver configuration (user.ini).
        /// </summary>
        public static string ConverterDocumentsPath { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), ProductInfo.ProductName);
    }
}
