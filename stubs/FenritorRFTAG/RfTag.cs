// Stand-in for the target product's RFID tag library (namespace FenritorRFTAG): the tag the loader reads from a label.
using System.Collections.Generic;

namespace FenritorRFTAG
{
    /// <summary>The kind of a tag or of a tag property; only the image property's is named here, the
    /// others are given by number, and 0 (no ID given) names none.</summary>
    public enum enumRfTagID { enumTagImage = 1 }

    public enum enumMeasureSystem { enumMilliMeters, enumInches }

    public enum enumRfTagBlockDataType
    {
        enumBlkDataBinary,
        enumBlkDataDécNumber,
        enumBlkDataHexNumber,
        enumBlkDataNumber,
        enumBlkDataRawBinary,
        enumBlkDataText,
        enumBlkDataUserData,
        enumBlkDataUserStream
    }

    /// <summary>An RFID tag: its properties and its data blocks, read by index.</summary>
    public class RfTag
    {
        private readonly List<RfTagProperty> _properties;
        private readonly List<RfTagBlock> _blocks;

        public RfTag(IEnumerable<RfTagProperty> properties, IEnumerable<RfTagBlock> blocks)
        {
            _properties = new List<RfTagProperty>(properties);
            _blocks = new List<RfTagBlock>(blocks);
        }

        public string Name { get; set; }
        public enumRfTagID ID { get; set; }
        public enumMeasureSystem MeasureSystem { get; set; }
        public int PropertyCount => _properties.Count;
        public RfTagProperty GetProperty(int index) => _properties[index];
        public int BlockCount => _blocks.Count;
        public RfTagBlock GetBlock(int index) => _blocks[index];
    }

    /// <summary>A tag property; Value is a string, an int or a double.</summary>
    public class RfTagProperty
    {
        public string Name { get; set; }
        public object Value { get; set; }
        public enumRfTagID ID { get; set; }
    }

    /// <summary>A data block of the tag; Value is a string or an int.</summary>
    public class RfTagBlock
    {
        private readonly List<BlockField> _fields;

        public RfTagBlock(IEnumerable<BlockField> fields)
        {
            _fields = new List<BlockField>(fields);
        }

        public string Name { get; set; }
        public int Size { get; set; }
        public enumRfTagBlockDataType DataType { get; set; }
        public int Attributes { get; set; }
        public int Retries { get; set; }
        public string Rules { get; set; }
        public int FieldsStructure { get; set; }
        public int FieldsStructureSize { get; set; }
        public string LinkedObjectName { get; set; }
        public object Value { get; set; }
        public int FieldCount => _fields.Count;
        public BlockField GetField(int index) => _fields[index];
    }

    public class BlockField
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
