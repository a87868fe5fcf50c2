// Stand-in for the target product's label document library (namespace Converter): the document, its page and general settings, and writing it as a .uld file.
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Converter
{
    public class LabelDocument
    {
        public List<Database> Databases { get; set; }
        public Objects Objects { get; set; }
        public Page Page { get; set; }
        public General General { get; set; }
        public Variables Variables { get; set; }
        public Variables RequiredDataBaseVar { get; set; }

        /// <summary>
        /// Writes the whole document to path as XML. Any failure throws; the file is only written
        /// once the XML is complete.
        /// </summary>
        public void WriteUld(string path)
        {
            using (var buffer = new MemoryStream())
            {
                using (var writer = XmlWriter.Create(buffer, new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false) }))
                    new XmlSerializer(typeof(LabelDocument)).Serialize(writer, this);
                File.WriteAllBytes(path, buffer.ToArray());
            }
        }
    }

    public class Page
    {
        public bool AutoSize { get; set; }
        public bool AutomaticMargins { get; set; }
        public string Background { get; set; }
        public string FormatName { get; set; }
        public string FormatType { get; set; }
        public int HorzGap { get; set; }
        public int HorzNumber { get; set; }
        public int LabelHeight { get; set; }
        public int LabelWidth { get; set; }
        public int PageHeight { get; set; }
        public int PageLeftMargin { get; set; }
        public EnumOrientation PageOrientation { get; set; }
        public int PageSize { get; set; }
        public int PageTopMargin { get; set; }
        public int PageWidth { get; set; }
        public RFTag RFTag { get; set; }
        public string SupportType { get; set; }
        public int VertGap { get; set; }
        public int VertNumber { get; set; }

        public enum EnumOrientation { Portrait, Landscape }
    }

    public enum TriggerForm { between_labels }

    public class General
    {
        public string Version { get; set; }
        public string Description { get; set; }
        public string OwnerPassword { get; set; }
        public string PrintPassword { get; set; }
        public int PrintRotation { get; set; }
        public UldPrinter Printer { get; set; }
        public TriggerForm TriggerForm { get; set; }
        public enumLayers layersPrinted { get; set; }
        public enumLayers layersShown { get; set; }
        public int xOffset { get; set; }
        public int yOffset { get; set; }
    }
}
