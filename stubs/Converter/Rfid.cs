// Stand-in for the target product's label document library (namespace Converter): the RFID tag of the page.
using System.Collections.Generic;
using System.Xml.Serialization;
using FenritorRFTAG;

namespace Converter
{
    public class RFTag
    {
        public string Name { get; set; }
        [XmlIgnore] public enumRfTagID ID { get; set; }
        /// <summary>The ID by its member's name, or by its number where the library names none.</summary>
        [XmlElement("ID")] public string IDText { get => ID.ToString(); set => ID = (enumRfTagID)System.Enum.Parse(typeof(enumRfTagID), value); }
        public enumMeasureSystem MeasureSystem { get; set; }
        public List<TagProperty> TagProperties { get; set; }
        public List<Block> Blocks { get; set; }
    }

    public class TagProperty
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public class Block
    {
        public string Name { get; set; }
        public int Size { get; set; }
        public EnumFormat DataFormat { get; set; }
        public int Attributes { get; set; }
        public int Retries { get; set; }
        public string Rules { get; set; }
        public int FieldStructure { get; set; }
        public int FieldStructureSize { get; set; }
        public string LinkedObjectName { get; set; }
        public string Data { get; set; }
        public List<TagBlockField> BlockFields { get; set; }

        public enum EnumFormat { Binary, DecNumber, HexNumber, Number, RawBinary, Text, UserData, UserStream }
    }

    public class TagBlockField
    {
        public string Name { get; set; }
        public int DataType { get; set; }
        public int Flags { get; set; }
        public string LinkedObjectName { get; set; }
        public int MaxDataLength { get; set; }
        public string Rules { get; set; }
        public int Size { get; set; }
        public string Value { get; set; }
    }
}
