using System;

namespace LvConverter
{
    /// <summary>
    /// The folders of the L-VIEW installation that the label's files are read from. They are
    /// empty until the host sets them, so file names stay relative to the working directory.
    /// </summary>
    [Serializable]
    public class SourceDirectories
    {
        /// <summary>
        /// Copies the files the label reads (serial, accumulator, pictures, templates) into the
        /// DestinationDirectories; off, so that nothing is written until those are set.
        /// </summary>
        public bool CopyExternalFiles { get; set; }

        public string AccumSerialFilePath { get; set; } = string.Empty;

        public string TextFilePath { get; set; } = string.Empty;

        public string PictureFilePath { get; set; } = string.Empty;

        public string ShapeFilePath { get; set; } = string.Empty;

        public string DatabaseFilePath { get; set; } = string.Empty;

        public string DbConnectionFilePath { get; set; } = string.Empty;

        public string PickListFilePath { get; set; } = string.Empty;

        public string DataDictionaryPath { get; set; } = string.Empty;

        public string TemplateFilePath { get; set; } = string.Empty;

        public string MiscellaneousFilePath { get; set; } = string.Empty;

        public string ComwatchFilePath { get; set; } = string.Empty;
    }
}
