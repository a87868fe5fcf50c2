/*
 * Converts a loaded L-VIEW label into the shared ULD document in a fixed order: page settings,
 * then label objects, then OLE objects, then the print-quantity data source, which needs the
 * variables registered while objects converted. Label objects are first walked once to record each
 * one's link count and an order index made of a per-type offset plus its file position. They are
 * then converted with the most-linked first. The public ObjectIndex field is read by
 * ObjectConverter into each ULD object's OrderIndex, so it is set before every converter runs.
 * Name tables filled during conversion let later converters find earlier objects and their ULD
 * variable names, with all keys upper-cased. Failures during page, object and OLE conversion are
 * reported to the context's report rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Permissions;
using System.Windows.Interop;

namespace LvConverter
{
    public class DocumentConverter: IConverter
    {
        #region Private Declarations

        /// <summary>
        /// Keys are upper-cased L-VIEW object names; only named objects reaching registration are
        /// stored, so boxes and lines never appear.
        /// </summary>
        private Dictionary<string, LvObjects.Object> _objectsByName = new Dictionary<string, LvObjects.Object>();
        /// <summary>
        /// Filled at the same point as _objectsByName with the converter created for each named
        /// object; GetObjectConverterByName reads it.
        /// </summary>
        private Dictionary<string, ObjectConverter> _objectConvertersByName = new Dictionary<string, ObjectConverter>();
        /// <summary>
        /// Per-object order index from the first pass of ConvertObjects, reapplied to ObjectIndex
        /// just before each object converts.
        /// </summary>
        public Dictionary<LvObjects.Object, int> _objectIndexes = new Dictionary<LvObjects.Object, int>();

        private ConversionContext _context = null;
        /// <summary>
        /// Maps upper-cased converter object names to ULD variable names; an entry is added only
        /// after an object converts and reports a variable.
        /// </summary>
        private readonly Dictionary<string, string> _variables = new Dictionary<string, string>();

        /// <summary>
        /// Read by ObjectConverter.ConvertToUld through Context.DocumentConverter. During the first
        /// pass it counts file positions; afterwards it holds the current object's full index.
        /// </summary>
        public int ObjectIndex;                 // If objects of different types intersect, we should know what is higher.
        private int _objOrderOffsetText;        // High numbers mean the object will be lower in the object tree.
        private int _objOrderOffsetBox;         // They should be big enough to be able to add the label objects count
        private int _objOrderOffsetLine;
        private int _objOrderOffsetBarcode;
        private int _objOrderOffsetPicture;
        private int _objOrderOffsetParagraph;
        private int _objOrderOffset2DCode;
        private int _objOrderOffsetPlugin;
        private int _objOrderOffsetOLE;
        #endregion

        public DocumentConverter(ConversionContext context)
        {
            _context = context;
            // Registering on the context is what lets object converters read ObjectIndex and the
            // name tables, so it precedes any object conversion.
            context.DocumentConverter = this;
        }

        /// <summary>
        /// The conversion context.
        /// </summary>
        public ConversionContext Context
        {
            get
            {
                return _context;
            }
        }

        /// <summary>
        /// Gets list of variables in format (NameOfVarInLVLabel, NameOfVarInULDLabel).
        /// </summary>
        public Dictionary<string, string> Variables
        {
            get { return _variables; }
        }

        /// <summary>
        /// Determines whether the specified name is a valid object name.
        /// </summary>
        public bool IsValidObjectName(string name)
        {
            string variableName;
            // Only objects that produced a ULD variable count, not every named object;
            // upper-casing makes the match case-insensitive.
            if (Variables.TryGetValue(name.ToUpper(), out variableName))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Gets the object by its name.
        /// </summary>
        /// <param name="name">The object name.</param>
        /// <returns></returns>
        public LvObjects.Object GetLvObjectByName(string name)
        {
            LvObjects.Object obj;
            // An unknown name yields the default value of LvObjects.Object instead of an
            // exception.
            _objectsByName.TryGetValue(name.ToUpper(), out obj);
            return obj;
        }

        /// <summary>
        /// Gets converter and its converted object using L-VIEW obeject name.
        /// </summary>
        /// <param name="name">The object name.</param>
        /// <returns></returns>
        public ObjectConverter GetObjectConverterByName(string name)
        {
            ObjectConverter converter = null;
            // Unknown names return null.
            _objectConvertersByName.TryGetValue(name.ToUpper(), out converter);
            return converter;
        }

        /// <summary>
        /// Determines whether the specified name is a valid converted object name.
        /// </summary>
        public bool IsValidConvertedObjectName(string name)
        {
            // Scans every ULD variable name and compares exactly, so case matters here, unlike the
            // key lookups.
            return Variables.ContainsValue(name);
        }

        /// <summary>
        ///  Get variable name in the ULD of some object converted from L-VIEW.
        /// </summary>
        public string GetVariableNameOfObject(string name)
        {
            // Unlike IsValidObjectName, an unknown name throws KeyNotFoundException.
            return Variables[name.ToUpper()];
        }

        public bool IsNameOfVariable(string name)
        {
            // Returns false instead of throwing when the context, document or its variables are
            // missing.
            if (Context == null || Context.Document == null || Context.Document.Variables == null)
            {
                return false;
            }

            global::Converter.Variables variables = Context.Document.Variables;
            // Only formula and import variables are checked, and a null result from either name
            // lookup is treated as absent.
            if (variables.Formulas[name] != null)
            {
                return true;
            }
            else if (variables.Imports[name] != null)
            {
                return true; 
            }

            return false;
        }

        /// <summary>
        /// Converts the L-VIEW label to ULD label.
        /// </summary>
        public void ConvertToUld()
        {
            // The page converter is returned even when its own conversion failed, so the
            // serial-quantity step still runs on it.
            PageConverter page = ConvertLabel();
            ConvertObjects();
            // Note that this needs to go after ConvertObjects line as it relies on the variable converter being present when converting the PrintQtyDataSource
            ConvertSerialQuantity(page);
        }


        // Serial Quantity
        private void ConvertSerialQuantity(PageConverter page)
        {
            // A failure here is reported only as a warning; the page and objects already converted
            // stay in the document.
            try
            {
                if (page != null)
                {
                    page.ConvertPrintQuantityDataSource();
                }

            }
            catch (Exception ex)
            {
                // PrintQty ds not defined correctly.
                Context.Report.ProcessException(ex, MessageSeverity.Warning, MessageID.PrintQtyDSConversionFailed);
            }
        }

        /// <summary>
        /// Converts label properies.
        /// </summary>
        private PageConverter ConvertLabel()
        {
            LvLabel.Label lvLabel = Context.Loader.GetLabel();

            // Typed as IConverter and converted inside the try; a failure is reported as an error
            // and the page converter is still returned.
            IConverter converter = new PageConverter(Context, lvLabel);
            try
            {
                converter.ConvertToUld();
            }
            catch (Exception ex)
            {
                Context.Report.ProcessException(ex, MessageSeverity.Error ,MessageID.LabelConvGeneralFailure, ex.Message);
            }
            return converter as PageConverter;
        }

        /// <summary>
        /// Converts the L-VIEW objects.
        /// </summary>
        private void ConvertObjects()
        {
            try
            {
                LvLoader loader = Context.Loader;
                var linkCounts = new Dictionary<LvObjects.Object, int>();
                // Clearing the table and resetting ObjectIndex keeps values from an earlier run on
                // this instance out of the new one.
                _objectIndexes.Clear();
                ObjectIndex = 0; // Counter of logical objects depth from Begin of the Labels ObjectTree.                            
                // Offsets depend on the printer type, so Context.PrinterConverter must already be
                // set.
                InitializeObjectOrderOffsets();

                // The first pass walks the loader's objects from IntPtr.Zero until it returns
                // IntPtr.Zero, recording link counts and order indexes without converting
                // anything.
                IntPtr nextElement = loader.GetNextLabelObject(IntPtr.Zero);
                while (nextElement != IntPtr.Zero)
                {
                    LvObjects.Object lvObj = (LvObjects.Object)loader.GetObject(nextElement, typeof(LvObjects.Object));
                    linkCounts[lvObj] = loader.GetLinksCount(lvObj);
                    // With a printer type other than Native or Extended, a text object at position
                    // 0 gets 40000 + 0 = 40000, and a picture at position 3 gets 20000 + 3 =
                    // 20003. Under Native or Extended both share 20000, so only the position
                    // separates them.
                    _objectIndexes[lvObj] = GetObjectOrderOffset(lvObj) + ObjectIndex++;
                    nextElement = loader.GetNextLabelObject(nextElement);
                }

                // The second pass converts the most-linked objects first; ties keep the
                // dictionary's enumeration order. A count above zero is passed on as hasLinkedObj.
                foreach (LvObjects.Object obj in linkCounts.Keys.OrderByDescending(lvObj => linkCounts[lvObj])) //First to be converted - the largest number of links
                {
                    // Reloaded from the first pass, so each ULD OrderIndex reflects type offset
                    // and file position, not the link-driven conversion order.
                    ObjectIndex = _objectIndexes[obj]; // to convert in original order
                    ConvertObject(obj, (linkCounts[obj] > 0));
                }
                // OLE objects come from a separate loader list and are converted after all label
                // objects.
                ConvertOLEObjects();
            }
            catch (Exception ex)
            {
                // An exception reaching here, such as one from the loader walk, stops the
                // remaining objects and all OLE objects and is reported as an error.
                Context.Report.ProcessException(ex, MessageSeverity.Error, MessageID.ObjectsConvGeneralFailure, ex.Message);
            }
        }

        /// <summary>
        /// Converts one of L-VIEW objects.
        /// </summary>
        /// <param name="lvObj">The L-VIEW object.</param>
        private void ConvertObject(LvObjects.Object lvObj, bool hasLinkedObj)
        {
            // The scope opens under the type's enum name and is renamed in finally to the
            // converter's object name when it has one.
            string loggingScopeName =  Enum.GetName(typeof(LvLoader.ObjectType), (LvLoader.ObjectType)lvObj.object_type);
            Context.Report.BeginScope(MessageID.ObjectConverting, loggingScopeName);
            ObjectConverter objectConverter = null;
            
            try
            {
                string objectName = null;
                // Each supported type reads its specific record from the loader. Box and line set
                // no objectName, so they are never registered by name.
                switch ((LvLoader.ObjectType)lvObj.object_type)
                {
                    case LvLoader.ObjectType.TEXT:
                        LvObjects.Text_Object lvText = (LvObjects.Text_Object)Context.Loader.GetObject(lvObj, typeof(LvObjects.Text_Object));
                        objectConverter = new TextConverter(Context, lvText, lvObj);
                        objectName = lvText.object_name;
                        break;
                    case LvLoader.ObjectType.BARCODE:
                        LvObjects.Barcode_Object lvBarcode = (LvObjects.Barcode_Object)Context.Loader.GetObject(lvObj, typeof(LvObjects.Barcode_Object));
                        objectConverter = new BarcodeConverter(Context, lvBarcode, lvObj);
                        objectName = lvBarcode.object_name;
                        break;
                    case LvLoader.ObjectType.TWO_DIM_SYMB:
                        LvObjects.TwoDimSymb_Object lv2DCode = (LvObjects.TwoDimSymb_Object)Context.Loader.GetObject(lvObj, typeof(LvObjects.TwoDimSymb_Object));
                        objectConverter = new Barcode2DConverter(Context, lv2DCode, lvObj);
                        objectName = lv2DCode.object_name;
                        break;
                    case LvLoader.ObjectType.BOX:
                        LvObjects.Box_Object lvBox = (LvObjects.Box_Object)Context.Loader.GetObject(lvObj, typeof(LvObjects.Box_Object));
                        objectConverter = new BoxConverter(Context, lvBox, lvObj);
                        break;
                    case LvLoader.ObjectType.LINE:
                        LvObjects.Line_Object lvLine = (LvObjects.Line_Object)Context.Loader.GetObject(lvObj, typeof(LvObjects.Line_Object));
                        objectConverter = new LineConverter(Context, lvLine, lvObj);
                        break;
                    case LvLoader.ObjectType.PICTURE:
                        LvObjects.Picture_Object lvPic = (LvObjects.Picture_Object)Context.Loader.GetObject(lvObj, typeof(LvObjects.Picture_Object));
                        objectConverter = new PictureConverter(Context, lvPic, lvObj);
                        objectName = lvPic.object_name;
                        break;
                    case LvLoader.ObjectType.PARAGRAPH:
                        LvObjects.Paragraph_Object lvParagraph = (LvObjects.Paragraph_Object)Context.Loader.GetObject(lvObj, typeof(LvObjects.Paragraph_Object));
                        objectConverter = new ParagraphConverter(Context, lvParagraph, lvObj);
                        objectName = lvParagraph.object_name;
                        break;
                    case LvLoader.ObjectType.PLUGIN:
                        LvObjects.Plugin_Object lvPlugin = (LvObjects.Plugin_Object)Context.Loader.GetObject(lvObj, typeof(LvObjects.Plugin_Object));
                        // Plugin kinds other than text art and rich text leave objectConverter
                        // null, so nothing is converted for them.
                        switch ((LvObjects.EnumPluginObjectID)lvPlugin.ObjectType)
                        {
                            case LvObjects.EnumPluginObjectID.piObjsTextArt:
                                objectConverter = new TextArtConverter(Context, lvPlugin, lvObj);    
                                break;
                            case LvObjects.EnumPluginObjectID.piObjsRichTextField:
                                objectConverter = new RichTextConverter(Context, lvPlugin, lvObj);
                                break;
                        }
                        objectName = lvPlugin.object_name;
                        break;
                    default:
                        // Unsupported types throw into the catch below and are reported as an
                        // object conversion error.
                        throw new ObjectNotSupportedException(null, MessageID.ObjectTypeNotSupported, lvObj.object_type);
                }

                if (objectConverter != null)
                {
                    if (!String.IsNullOrEmpty(objectName))
                    {
                        // Dictionary.Add throws on a repeated upper-cased name, so a second object
                        // with the same name is reported as an error and never converted.
                        _objectsByName.Add(objectName.ToUpper(), lvObj);
                        _objectConvertersByName.Add(objectName.ToUpper(), objectConverter);
                    }

                    // Set some stuff for converting Graphic Placeholders
                    ObjectWithDSConverter ds = objectConverter as ObjectWithDSConverter;
                    if (ds != null)
                    {
                        // Set before conversion so data-source converters know whether other
                        // objects link to this one.
                        ds.HasLinkedObjects = hasLinkedObj;
                    }

                    // An object starting outside the printable area only gets a warning and is
                    // still converted.
                    if (objectConverter.IsObjectShifted(Context.PrinterConverter))
                    {
                        Context.Report.AddMessage(MessageSeverity.Warning, MessageID.ObjectOutOfLabelBorder);
                    }

                    objectConverter.ConvertToUld();

                    if (ds != null && ds.HasVariableObject)
                    {
                        // Added after conversion, so Variables only ever holds objects already
                        // converted; the indexer overwrites any earlier entry under the same key.
                        Variables[ds.ObjectName.ToUpper()] = ds.ConvertedVariableName;
                    }
                }
            }
            catch (Exception ex)
            {
                Context.Report.ProcessException(ex, MessageSeverity.Error, MessageID.ObjectConvGeneralFailure, ex.Message);
            }
            finally
            {
                // Runs after a failure too, so the scope begun above is always ended; a non-empty
                // converter ObjectName replaces the type name.
                IObject iobj = objectConverter as IObject;
                if (iobj != null && !String.IsNullOrEmpty(iobj.ObjectName))
                {
                    loggingScopeName = iobj.ObjectName;
                }
                Context.Report.EndScope(MessageID.ObjectConvertedSuccess, MessageID.ObjectConvertedWarning, MessageID.ObjectConvertedError,
                    MessageID.ObjectConvertedError, new string[] { loggingScopeName });
            }
        }

        /// <summary>
        /// Converts OLE objects.
        /// </summary>
        private void ConvertOLEObjects()
        {
            LvLoader loader = Context.Loader;
            IntPtr nextElement = IntPtr.Zero;
            try
            {
                object obj;
                int i = 0;
                // nextElement is the loader's cursor, passed by reference from IntPtr.Zero; the
                // loop stops when the loader returns null.
                while ((obj = loader.GetNextOLEObject(ref nextElement)) != null)
                {
                    // OLE indexes are 10000 plus a counter, below the smallest label-object offset
                    // of 20000 in both printer branches.
                    ObjectIndex = GetObjectOrderOffset(obj) + i++; // increment serial obj counter
                    ConvertOLEObject((LvObjects.OLEObject)obj);
                }
            }
            catch (Exception ex)
            {
                Context.Report.ProcessException(ex, MessageSeverity.Error, MessageID.ObjectsConvGeneralFailure, ex.Message);
            }
        }

        /// <summary>
        /// Converts one of OLE objects.
        /// </summary>
        /// <param name="obj">The OLE object.</param>
        private void ConvertOLEObject(LvObjects.OLEObject obj)
        {
            string loggingScopeName = "OLEOBJECT";
            Context.Report.BeginScope(MessageID.ObjectConverting, loggingScopeName);

            IConverter converter = null;
            try
            {
                // OLE objects are not registered by name or variable, so the name lookups cannot
                // find them.
                converter = new OLEConverter(Context, obj);
                converter.ConvertToUld();
            }
            catch (Exception ex)
            {
                Context.Report.ProcessException(ex, MessageSeverity.Error, MessageID.ObjectConvGeneralFailure, ex.Message);
            }
            finally
            {
                IObject iobj = converter as IObject;
                if (iobj != null && !String.IsNullOrEmpty(iobj.ObjectName))
                {
                    loggingScopeName = iobj.ObjectName;
                }
                Context.Report.EndScope(MessageID.ObjectConvertedSuccess, MessageID.ObjectConvertedWarning, MessageID.ObjectConvertedError,
                    MessageID.ObjectConvertedError, new string[] { loggingScopeName });
            }
        }
        private void InitializeObjectOrderOffsets()
        {
            // Native and Extended printers give every label-object type the same offset, so file
            // order alone decides stacking. Other printers group by type: text and paragraphs at
            // 40000; boxes, lines and barcodes at 30000; pictures, 2D codes and plugins at 20000.
            if (Context.PrinterConverter.LvPrinterType == LvPrinterType.Native || Context.PrinterConverter.LvPrinterType == LvPrinterType.Extended)
            {
                _objOrderOffsetText = 20000;
                _objOrderOffsetBox = 20000;
                _objOrderOffsetLine = 20000;
                _objOrderOffsetBarcode = 20000;
                _objOrderOffsetPicture = 20000;
                _objOrderOffsetParagraph = 20000;
                _objOrderOffset2DCode = 20000;
                _objOrderOffsetPlugin = 20000;
                _objOrderOffsetOLE = 10000;
            }
            else
            {
                _objOrderOffsetText = 40000;
                _objOrderOffsetBox = 30000;
                _objOrderOffsetLine = 30000;
                _objOrderOffsetBarcode = 30000;
                _objOrderOffsetPicture = 20000;
                _objOrderOffsetParagraph = 40000;
                _objOrderOffset2DCode = 20000;
                _objOrderOffsetPlugin = 20000;
                _objOrderOffsetOLE = 10000;
            }
        }
        private int GetObjectOrderOffset(object obj)
        {
            // Unlisted object types, and anything that is neither a label object nor an OLE
            // object, get offset 0.
            int offset = 0;
            if (obj is LvObjects.Object)
            {
                switch ((LvLoader.ObjectType)((LvObjects.Object)obj).object_type)
                {
                    case LvLoader.ObjectType.TEXT:
                        offset = _objOrderOffsetText;
                        break;
                    case LvLoader.ObjectType.BOX:
                        offset = _objOrderOffsetBox;
                        break;
                    case LvLoader.ObjectType.LINE:
                        offset = _objOrderOffsetLine;
                        break;
                    case LvLoader.ObjectType.BARCODE:
                        offset = _objOrderOffsetBarcode;
                        break;
                    case LvLoader.ObjectType.PICTURE:
                        offset = _objOrderOffsetPicture;
                        break;
                    case LvLoader.ObjectType.PARAGRAPH:
                        offset = _objOrderOffsetParagraph;
                        break;
                    case LvLoader.ObjectType.TWO_DIM_SYMB:
                        offset = _objOrderOffset2DCode;
                        break;
                    case LvLoader.ObjectType.PLUGIN:
                        offset = _objOrderOffsetPlugin;
                        break;
                }
            }
            else if (obj is LvObjects.OLEObject)
            {
                offset = _objOrderOffsetOLE;
            }
            return offset;
        }

    }
}
