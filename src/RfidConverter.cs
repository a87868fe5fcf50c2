/*
 * Turns the loader's RFID tag into a Converter.RFTag. RfidConverter.ConvertToUld does nothing
 * unless the loader reports RFID as available. It then wraps each tag property in a
 * TagPropertyConverter and each block in a BlockConverter, which in turn wraps each block field in
 * a FieldConverter, and runs ConvertToUld on every wrapper. FinalizeRfidTagConversion then copies
 * their public fields into the output objects. Property names carrying a unit marker can switch
 * the tag's measure system, and values of properties marked with the other unit are rescaled to
 * match. The result is read from RfTag, which stays null when no tag is converted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenritorRFTAG;

namespace LvConverter
{
    public class RfidConverter : IConverter
    {
        #region Members

        private ConversionContext _Context;
        private string _name;
        private enumRfTagID _id;
        /// <summary>
        /// Starts as the tag's own system and may be overridden by property name markers while
        /// properties are read; FinalizeRfidTagConversion and UpdateValueAccordingToMeasureSystem
        /// use the final value.
        /// </summary>
        private enumMeasureSystem _measureSystem;
        List<TagPropertyConverter> _tagProperties;
        List<BlockConverter> _blocks;
        private RfTag _rfTag;
        private global::Converter.RFTag _resultRfTag;
        #endregion

        public RfidConverter(ConversionContext context)
        {
            _Context = context;
        }

        public void ConvertToUld()
        {
            // Exceptions from the loader or any wrapper are passed on to the caller rather than
            // reported.
            try
            {
                //From here, there is no need to access the lv file anymore
                if (_Context.Loader.IsRfidAvailable())
                {
                    // When RFID is not available nothing is reported and RfTag stays null; a null
                    // tag object adds a warning instead.
                    _rfTag = _Context.Loader.GetRfidObject();

                    if (_rfTag != null)
                    {
                        _name = _rfTag.Name;
                        _id = _rfTag.ID;
                        _measureSystem = _rfTag.MeasureSystem;

                        _tagProperties = new List<TagPropertyConverter>();
                        // Every property is converted even when it has no unit marker; the list
                        // keeps the tag's property order.
                        for (int i = 0; i < _rfTag.PropertyCount; i++)
                        {
                            TagPropertyConverter tagPropConverter = new TagPropertyConverter(this._rfTag.GetProperty(i), _Context);
                            tagPropConverter.ConvertToUld();
                            // The marker checks run in property order and the last marked property
                            // decides: a tag in inches whose properties are "W (MILLIMETER)" then
                            // "H (INCH)" ends up in inches, so W is later divided by 25.4. Name is
                            // only filled by ConvertToUld, so this check must follow that call.
                            if (tagPropConverter.Name.ToUpper().Contains("(MILLIMETER)") && _measureSystem != enumMeasureSystem.enumMilliMeters)
                            {
                                _measureSystem = enumMeasureSystem.enumMilliMeters;
                            }
                            else if (tagPropConverter.Name.ToUpper().Contains("(INCH)") && _measureSystem != enumMeasureSystem.enumInches)
                            {
                                _measureSystem = enumMeasureSystem.enumInches;
                            }
                            _tagProperties.Add(tagPropConverter);
                        }

                        // Blocks need no measure-system pass; each BlockConverter converts its own
                        // fields while its ConvertToUld runs.
                        _blocks = new List<BlockConverter>();
                        for (int i = 0; i < _rfTag.BlockCount; i++)
                        {
                            BlockConverter blockConverter = new BlockConverter(this._rfTag.GetBlock(i));
                            blockConverter.ConvertToUld();
                            _blocks.Add(blockConverter);
                        }

                        // Runs only after both lists are complete, since value rescaling needs the
                        // final measure system.
                        FinalizeRfidTagConversion();
                    }
                    else
                    {
                        _Context.Report.AddMessage(MessageSeverity.Warning, MessageID.RfidObjectUnavailable);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Builds the output tag from the cached name, ID and measure system, then copies
        /// properties and blocks in their original order.
        /// </summary>
        private void FinalizeRfidTagConversion()
        {
            _resultRfTag = new global::Converter.RFTag
            {
                Name = _name,
                ID = _id,
                MeasureSystem = _measureSystem
            };

            // The list is created only if the new tag does not already provide one.
            if (_resultRfTag.TagProperties == null)
            {
                _resultRfTag.TagProperties = new List<global::Converter.TagProperty>();
            }

            foreach (TagPropertyConverter tpConv in _tagProperties)
            {
                // Null values are copied through as null; others are rescaled and stored back on
                // the wrapper as text before being copied.
                if (tpConv.Value != null)
                {
                    tpConv.Value = UpdateValueAccordingToMeasureSystem(tpConv.Name, tpConv.Value).ToString();
                }

                global::Converter.TagProperty tp = new global::Converter.TagProperty
                {
                    Name = tpConv.Name,
                    Value = tpConv.Value,
                };
                
                _resultRfTag.TagProperties.Add(tp);
            }

            if (_resultRfTag.Blocks == null)
            {
                _resultRfTag.Blocks = new List<global::Converter.Block>();
            }

            // Each block is copied member by member; its field list goes through
            // ProcessBlockFields before the block is added.
            foreach (BlockConverter blkConv in _blocks)
            {
                global::Converter.Block newBlk = new global::Converter.Block();
                newBlk.Attributes = blkConv.Attributes;
                newBlk.Data = blkConv.Data;
                newBlk.DataFormat = blkConv.DataFormat;
                newBlk.LinkedObjectName = blkConv.LinkedObjectName;
                newBlk.Name = blkConv.Name;
                newBlk.Retries = blkConv.Retries;
                newBlk.Size = blkConv.Size;
                newBlk.Rules = blkConv.Rules;
                newBlk.FieldStructure = blkConv.FieldStructure;
                newBlk.FieldStructureSize = blkConv.FieldStructureSize;

                // process block fields
                ProcessBlockFields(newBlk, blkConv);

                _resultRfTag.Blocks.Add(newBlk);
            }
        }

        /// <summary>
        /// Appends one TagBlockField per FieldConverter, in the block's field order, copying every
        /// value unchanged.
        /// </summary>
        private void ProcessBlockFields(global::Converter.Block blk, BlockConverter block)
        {
            if (blk.BlockFields == null)
            {
                blk.BlockFields = new List<global::Converter.TagBlockField>();
            }

            foreach (FieldConverter fConv in block.Fields)
            {
                global::Converter.TagBlockField fld = new global::Converter.TagBlockField();
                fld.DataType = fConv.DataType;
                fld.Flags = fConv.Flags;
                fld.LinkedObjectName = fConv.LinkedObjectName;
                fld.MaxDataLength = fConv.MaxDataLength;
                fld.Name = fConv.Name;
                fld.Rules = fConv.Rules;
                fld.Size = fConv.Size;
                fld.Value = fConv.Value;

                blk.BlockFields.Add(fld);
            }
        }

        /// <summary>
        /// Only properties whose name carries the marker of the other unit are changed; everything
        /// else, including values that are neither string nor double, is returned as is.
        /// </summary>
        private object UpdateValueAccordingToMeasureSystem(string name, object value)
        {
            object result = value;

            switch (_measureSystem)
            {
                case enumMeasureSystem.enumMilliMeters:
                    // Markers ignore case, as in ConvertToUld; e.g. "2" inches becomes "50.8".
                    if (name.ToUpper().Contains("(INCH)"))
                    {
                        if (value is string)
                        {
                            // Convert to millimeters
                            result = (Convert.ToDouble(value) * 25.4).ToString();
                        }

                        if (value is double)
                        {
                            result = (double)value * 25.4;
                        }
                    }
                    break;
                case enumMeasureSystem.enumInches:
                    // A millimetre value such as "25.4" under a tag in inches becomes "1".
                    if (name.ToUpper().Contains("(MILLIMETER)"))
                    {
                        if (value is string)
                        {
                            // Convert to inchs
                            result = (Convert.ToDouble(value) / 25.4).ToString();
                        }

                        if (value is double)
                        {
                            result = (double)value / 25.4;
                        }
                    }
                    break;
            }

            return result;
        }

        public ConversionContext Context { get { return _Context; } }

        /// <summary>
        /// Null until ConvertToUld has found a tag and finished it.
        /// </summary>
        public global::Converter.RFTag RfTag { get { return _resultRfTag; } }
    }

    /// <summary>
    /// Reads one tag property into Name and the text form of its value; the conversion context
    /// supplies the image folder and the report.
    /// </summary>
    public class TagPropertyConverter : IConverter
    {
        #region Members

        public string Name;
        public string Value;
        protected RfTagProperty _tagProperty;
        private ConversionContext _context;

        #endregion

        #region Constructor & Destructor

        public TagPropertyConverter(RfTagProperty tagProperty, ConversionContext context)
        {
            _tagProperty = tagProperty;
            _context = context;
        }

        #endregion

        public void ConvertToUld()
        {
            if (_tagProperty != null)
            {
                Name = _tagProperty.Name;

                // Only string, int and double values are turned into text; for any other type
                // Value stays null, and FinalizeRfidTagConversion then leaves it null.
                object value = _tagProperty.Value;

                if (value is string)
                {
                    Value = (string)value;
                }

                if (value is int)
                {
                    Value = value.ToString();
                }
                // Numbers are formatted with the current culture by ToString.
                if (value is double) Value = value.ToString();

                // Image properties are checked after the value is set, so Value here is the text
                // read just above.
                if (_tagProperty.ID == FenritorRFTAG.enumRfTagID.enumTagImage)
                {
                    // a rooted image file name is redirected to the image destination folder
                    string filename = Value;
                    // Only a rooted path is moved: a path ending in logo.bmp is rewritten to
                    // logo.bmp under the destination image folder, while a relative name is left
                    // as read. A warning is added if the file is not there, but the new path is
                    // kept.
                    if (!String.IsNullOrEmpty(filename) && System.IO.Path.IsPathRooted(filename))
                    {
                        string imageName = System.IO.Path.GetFileName(filename);
                        Value = System.IO.Path.Combine(_context.Options.DestinationDirectories.ImagePath, imageName);
                        if (System.IO.File.Exists(Value) == false)
                        {
                            _context.Report.AddMessage(MessageSeverity.Warning, MessageID.RfTagLinkedImageMissing, Value);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Holds one block's values in public fields after ConvertToUld; Fields is created only there,
    /// so it is null until that call runs with a block.
    /// </summary>
    public class BlockConverter : IConverter
    {
        #region Members

        public string Name;
        public int Size;
        public global::Converter.Block.EnumFormat DataFormat;
        public int Attributes;
        public int Retries;
        public string LinkedObjectName;
        public string Data;
        public string Rules;
        public int FieldStructure;
        public int FieldStructureSize;
        public List<FieldConverter> Fields;
        private RfTagBlock _rfTagBlock;

        #endregion

        #region Constructor & Destructor

        public BlockConverter(RfTagBlock rfTagBlock)
        {
            _rfTagBlock = rfTagBlock;
        }

        #endregion

        #region Public methods

        public void ConvertToUld()
        {
            if (_rfTagBlock != null)
            {
                Name = _rfTagBlock.Name;
                Size = _rfTagBlock.Size;
                enumRfTagBlockDataType dt = _rfTagBlock.DataType;

                // Each source data type maps to the output format of the same kind; any other
                // value falls back to Binary.
                switch (dt)
                {
                    case enumRfTagBlockDataType.enumBlkDataBinary:
                        DataFormat = global::Converter.Block.EnumFormat.Binary;
                        break;
                    case enumRfTagBlockDataType.enumBlkDataDécNumber:
                        DataFormat = global::Converter.Block.EnumFormat.DecNumber;
                        break;
                    case enumRfTagBlockDataType.enumBlkDataHexNumber:
                        DataFormat = global::Converter.Block.EnumFormat.HexNumber;
                        break;
                    case enumRfTagBlockDataType.enumBlkDataNumber:
                        DataFormat = global::Converter.Block.EnumFormat.Number;
                        break;
                    case enumRfTagBlockDataType.enumBlkDataRawBinary:
                        DataFormat = global::Converter.Block.EnumFormat.RawBinary;
                        break;
                    case enumRfTagBlockDataType.enumBlkDataText:
                        DataFormat = global::Converter.Block.EnumFormat.Text;
                        break;
                    case enumRfTagBlockDataType.enumBlkDataUserData:
                        DataFormat = global::Converter.Block.EnumFormat.UserData;
                        break;
                    case enumRfTagBlockDataType.enumBlkDataUserStream:
                        DataFormat = global::Converter.Block.EnumFormat.UserStream;
                        break;
                    default:
                        DataFormat = global::Converter.Block.EnumFormat.Binary;
                        break;
                }

                Attributes = (int)_rfTagBlock.Attributes;
                Retries = _rfTagBlock.Retries;
                Rules = _rfTagBlock.Rules;
                FieldStructure = (int)_rfTagBlock.FieldsStructure;
                FieldStructureSize = _rfTagBlock.FieldsStructureSize;

                // A block linked to an object carries no data of its own, so Data is emptied.
                // Otherwise Data comes from a string value, with NULs removed, or from an int
                // value, and any other value type leaves Data unset.
                if (_rfTagBlock.LinkedObjectName != string.Empty)
                {
                    LinkedObjectName = _rfTagBlock.LinkedObjectName;
                    Data = string.Empty;
                }
                else
                {
                    if (_rfTagBlock.Value is string)
                    {
                        Data = (string)_rfTagBlock.Value;

                        /***Fix for bug 10602***/
                        RemoveNullTerminatorsFromRfidData();

                    }
                    if (_rfTagBlock.Value is int)
                    {
                        Data = _rfTagBlock.Value.ToString();
                    }
                }

                Fields = new List<FieldConverter>();

                // Fields are converted in their index order, which ProcessBlockFields keeps in the
                // output.
                for (int i = 0; i < _rfTagBlock.FieldCount; i++)
                {
                    FieldConverter fConv = new FieldConverter(this._rfTagBlock.GetField(i));
                    fConv.ConvertToUld();
                    Fields.Add(fConv);
                }
            }
        }
        #endregion

        /***Part of OldCode Optimization done for Bug 10602***/
        private void RemoveNullTerminatorsFromRfidData()
        {
            /***
             * NUL characters in the RFID data cannot be carried in a .NET string written to the
             * XML output, hence they are removed from the block data.
             */
            if (Data.Contains("\0"))
            {
                // Removes every NUL wherever it occurs, not just at the end, so "AB\0C\0" becomes
                // "ABC".
                Data = Data.Replace('\0'.ToString(), "");
            }
        }

    }

    /// <summary>
    /// Copies one block field's values, with its data type and flags cast to int; a null field
    /// leaves every member at its default.
    /// </summary>
    public class FieldConverter : IConverter
    {
        #region Members

        public int DataType;
        public int Flags;
        public string LinkedObjectName;
        public int MaxDataLength;
        public string Name;
        public string Rules;
        public int Size;
        public string Value;
        private BlockField _field;

        #endregion

        #region Constructor & Destructor

        public FieldConverter(BlockField field)
        {
            _field = field;
        }

        #endregion

        #region Public methods

        public void ConvertToUld()
        {
            if (_field != null)
            {
                DataType = (int)_field.DataType;
                Flags = (int)_field.Flags;
                LinkedObjectName = _field.LinkedObjectName;
                MaxDataLength = _field.MaxDataLength;
                Name = _field.Name;
                Rules = _field.Rules;
                Size = _field.Size;
                Value = _field.Value;
            }
        }

        #endregion
    }
}
