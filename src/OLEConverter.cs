/*
 * Converts one LV OLE object into a Converter.OLEObject and appends it to the document's OLE
 * object collection, creating that collection on first use. ConvertToUld first fills geometry,
 * printability, rotation, anchor and order index through InitSettings, then names the object and
 * chooses its content by object type: a link keeps its file path only if that file exists, an
 * embedded object copies its native byte array, and any other type is reported as unsupported. The
 * LV source and the Uld result are held in untyped LvObject and UldObject properties, and the
 * typed properties cast over them.
 */
using System;
using System.Drawing;
using System.IO;

namespace LvConverter
{
    public class OLEConverter : IConverter, IObject
    {
        /// <summary>
        /// Compared against the raw typeObject integer cast directly, so only exact values match a
        /// case; a value that combines OT_OLE2 with another flag, such as 258, matches no case and
        /// is reported as unsupported.
        /// </summary>
        enum OLE_OBJTYPE : int
        {
            OT_UNKNOWN = 0,
            OT_LINK = 1,
            OT_EMBEDDED = 2,
            OT_STATIC = 3,
            OT_OLE2 = 256			// High bit -> new code format
        }

        public OLEConverter(ConversionContext context, LvObjects.OLEObject lvObj)
        {
            _Context = context;
            LvObject = lvObj;
            UldOLE = new global::Converter.OLEObject();
        }
        private ConversionContext _Context;
        public ConversionContext Context
        {
            get
            {
                return _Context;
            }
        }

        protected void InitSettings()
        {
            UldOLE.Location = new global::Converter.Location();
            UldOLE.Location = Geometry.ConvertLocation(LvOLEObject.x1, LvOLEObject.y1);
            UldOLE.Size = Geometry.ConvertSize(LvOLEObject.x1, LvOLEObject.y1, LvOLEObject.x2, LvOLEObject.y2);
            UldOLE.ShapeSettings = new global::Converter.ShapeSettings();

            UldOLE.ShapeSettings.IsPrintable = IsPrintable;
            UldOLE.ShapeSettings.Rotation = Geometry.LvOrientationToCSRotation(LvOLEObject.orientation);
            UldOLE.Location.AnchorPoint = Geometry.LvAnchrorPointToCSRotation(LvOLEObject.orientation);
            // The order index is read from the document converter at conversion time, so it
            // reflects that converter's current ObjectIndex when this object is processed.
            UldOLE.OrderIndex = Context.DocumentConverter.ObjectIndex;
        }
        public void ConvertToUld()
        {
            InitSettings();
            // The per-type counter is read and advanced, so successive OLE conversions get
            // successive name indexes; ObjectName mirrors the chosen name.
            UldOLE.Name = String.Format("OLEObject_{0}", Context.NameIndexes.GetIndexAndInc(this.GetType()));
            ObjectName = UldOLE.Name;
            switch (TypeObject)
            {
                case OLE_OBJTYPE.OT_LINK:
                    // A missing path or absent file does not stop conversion: the report gets an
                    // error carrying the path, LinkedFileName stays unset, and the object is still
                    // added below.
                    if (!string.IsNullOrEmpty(LvOLEObject.linkedFileName) && File.Exists(LvOLEObject.linkedFileName))
                    {
                        UldOLE.LinkedFileName = LvOLEObject.linkedFileName;
                    }
                    else
                    {
                        Context.Report.AddMessage(MessageSeverity.Error, MessageID.OLELinkedFileNotFound, LvOLEObject.linkedFileName);
                    }
                    break;
                case OLE_OBJTYPE.OT_EMBEDDED:
                    // With a null or empty native array this throws before the collection step, so
                    // nothing is added and the caller must handle the exception.
                    if (!IsNativeObjectPresent)
                        throw new Exception(); // no native -> no object
                    UldOLE.NativeObject = NativeObject;
                    break;
                default:
                    Context.Report.AddMessage(MessageSeverity.Error, MessageID.ObjectTypeNotSupported, TypeObject);
                    break;
            }
            if (Context.Document.Objects.OLEObjects == null) { Context.Document.Objects.OLEObjects = new global::Converter.OLEObjectCollection(); }
            Context.Document.Objects.OLEObjects.Add(UldOLE);
        }

        public LvObjects.OLEObject LvOLEObject
        {
            get { return (LvObjects.OLEObject)LvObject; }
        }
        public global::Converter.OLEObject UldOLE
        {
            get { return (global::Converter.OLEObject)UldObject; }
            set { UldObject = value; }
        }

        public object LvObject { get; set; }
        public virtual object UldObject { get; set; }

        public bool IsPrintable
        {
            // Any nonzero flag counts as printable.
            get { return LvOLEObject.isPrintable != 0; }
        }
        public string ObjectName { get; set; }

        OLE_OBJTYPE TypeObject
        {
            get { return (OLE_OBJTYPE)LvOLEObject.typeObject; }
        }

        public byte[] NativeObject
        {
            get { return LvOLEObject.nativeObject; }
        }

        /// <summary>
        /// True only for a non-null array holding at least one byte; it gates the embedded case in
        /// ConvertToUld.
        /// </summary>
        public bool IsNativeObjectPresent
        {
            get
            {
                byte[] nativeObj = LvOLEObject.nativeObject;
                return (nativeObj != null && nativeObj.Length != 0);
            }
        }

    }
}
