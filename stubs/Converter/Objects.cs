// Stand-in for the target product's label document library (namespace Converter): the label objects.
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Converter
{
    public class Objects
    {
        public BarcodeCollection Barcodes { get; set; }
        public ImageCollection Images { get; set; }
        public OLEObjectCollection OLEObjects { get; set; }
        public OtherObjects OtherObjects { get; set; }
        public ShapeCollection Shapes { get; set; }
        public TextCollection Texts { get; set; }
    }

    public class BarcodeCollection : List<Barcode> { }
    public class ImageCollection : List<Image> { }
    public class OLEObjectCollection : List<OLEObject> { }
    public class ShapeCollection : List<Shape> { }
    public class TextCollection : List<Text> { }
    public class RichTextFieldCollection : List<RichTextField> { }
    /// <summary>Holds the plug-in objects (OtherObject) made by the text-art conversion.</summary>
    public class TextArtCollection : List<OtherObject> { }

    public class OtherObjects
    {
        public RichTextFieldCollection RichTextFields { get; set; }
        public TextArtCollection TextArts { get; set; }
    }

    /// <summary>[Flags]: bit 0x1 is set together with plLabel and plInvisible by GeneralConverter ((enumLayers)0x40000003).</summary>
    [System.Flags]
    public enum enumLayers
    {
        plBackground = 0x1,
        plLabel = 0x2,
        plInvisible = 0x40000000
    }

    /// <summary>Base of every document object. Size is a field: callers change its Width/Height in place.</summary>
    public abstract class Object
    {
        public System.Drawing.Size Size;
        public string Name { get; set; }
        public Location Location { get; set; }
        public ShapeSettings ShapeSettings { get; set; }
        public enumLayers Layers { get; set; }
        public int OrderIndex { get; set; }
    }

    public class Location
    {
        public int X { get; set; }
        public int Y { get; set; }
        public EnumAnchor AnchorPoint { get; set; }

        public enum EnumAnchor { TopLeft, TopCenter, TopRight, BottomLeft, BottomCenter, BottomRight }
    }

    public class ShapeSettings
    {
        public string ForeColor { get; set; }
        public string BackColor { get; set; }
        public bool IsPrintable { get; set; }
        public string BackPatternBackColor { get; set; }
        public string LinePatternBackColor { get; set; }
        public int InternalMargin { get; set; }
        [XmlIgnore] public EnumCapStyle LineDashCap { get; set; }
        [XmlElement("LineDashCap")] public string LineDashCapText { get => LineDashCap.ToString(); set => LineDashCap = (EnumCapStyle)System.Enum.Parse(typeof(EnumCapStyle), value); }
        [XmlIgnore] public EnumDashStyle LineDashStyle { get; set; }
        [XmlElement("LineDashStyle")] public string LineDashStyleText { get => LineDashStyle.ToString(); set => LineDashStyle = (EnumDashStyle)System.Enum.Parse(typeof(EnumDashStyle), value); }
        public int LineWidth { get; set; }
        public int Rotation { get; set; }
        public int RoundPercentX { get; set; }
        public int RoundPercentY { get; set; }
        [XmlIgnore] public EnumShape Shape { get; set; }
        [XmlElement("Shape")] public string ShapeText { get => Shape.ToString(); set => Shape = (EnumShape)System.Enum.Parse(typeof(EnumShape), value); }
        public bool UseBackGround { get; set; }
        public bool UseBorder { get; set; }
        public bool UseOutLine { get; set; }

        // The plug-in record's shorts are cast into these enums, so each is written by its
        // member's name, or by its number where no member has that value.
        public enum EnumCapStyle { Flat, Square }
        public enum EnumDashStyle { Solid }
        public enum EnumShape { RECTANGLE }
    }

    public class Text : Object
    {
        public EnumAlignment Alignment { get; set; }
        public bool IsFitToFrame { get; set; }
        public bool IsParagraph { get; set; }
        public bool IsWordHyphenation { get; set; }
        public bool IsWordWrap { get; set; }
        public int LineCount { get; set; }
        public int LineSpacing { get; set; }
        public int MinWidth { get; set; }
        public string SampleStr { get; set; }
        public List<String> Strings { get; set; } = new List<String>();
        public bool UseFontWidthRecalculation { get; set; }

        /// <summary>Values are the legacy justification codes 0..3 (TextConverter.cs clamps to 0..3).</summary>
        public enum EnumAlignment { allLeft = 0, allCenter = 1, allRight = 2, allJustify = 3 }
    }

    /// <summary>A text run. Font is a field: callers pass it by ref.</summary>
    public class String
    {
        public Font Font;
        public string ForeColor { get; set; }
        public string BackColor { get; set; }
        public string Data { get; set; }
        public string VariableName { get; set; }
    }

    public enum DefaultFontType { Proportional }

    public class Font
    {
        public bool Bold { get; set; }
        public int Charset { get; set; }
        public int ClipPrecision { get; set; }
        public DefaultFontType DefaultFontType { get; set; }
        public int Escapement { get; set; }
        public string FaceName { get; set; }
        public bool FontHeightInPoints { get; set; }
        public int Height { get; set; }
        public bool IsVectorFont { get; set; }
        public bool Italic { get; set; }
        public int Orientation { get; set; }
        public int OutPrecision { get; set; }
        public int PitchAndFamily { get; set; }
        public int Quality { get; set; }
        public int Weight { get; set; }
        public int Width { get; set; }
        public int WidthRatio { get; set; }
    }

    public class Barcode : Object
    {
        public Code1D Code1D { get; set; }
        public Code2D Code2D { get; set; }
        public string Data { get; set; }
        public HumanReadable HumanReadable { get; set; }
        public bool IsDevice { get; set; }
        public int Option { get; set; }
        public int SymbologyCode { get; set; }
        public string VariableName { get; set; }
    }

    public class Code1D
    {
        public EnumCheck Check { get; set; }
        public int Height { get; set; }
        public int NarrowBarWidth { get; set; }
        public int Ratio { get; set; }
        public int SpaceCorrection { get; set; }

        public enum EnumCheck { None, Generate }
    }

    public class Code2D
    {
        public int ColumnsCount { get; set; }
        public string ECC { get; set; }
        public int ModuleX { get; set; }
        public int ModuleY { get; set; }
        public int? ModuleXDot { get; set; }
        public int? ModuleYDot { get; set; }
        public int RowsCount { get; set; }
        public List<Property> Properties { get; set; }
    }

    public class Property
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    /// <summary>Font is a field: callers pass it by ref.</summary>
    public class HumanReadable
    {
        public Font Font;
        public EnumHRAlignment Alignment { get; set; }
        public int Gap { get; set; }
        public bool IncludeCheck { get; set; }
        public bool GS1Norm { get; set; }
        public bool IsDevice { get; set; }
        public string OutputMask { get; set; }
        public EnumHRPosition Position { get; set; }

        /// <summary>One-based: the 1D converter casts hr_justification as is, the 2D one adds 1 to a zero-based field; 0 means "use the default".</summary>
        public enum EnumHRAlignment { Left = 1, Center = 2, Right = 3 }
        /// <summary>One-based: both converters add 1 to the zero-based legacy location.</summary>
        public enum EnumHRPosition { Below = 1, Above = 2 }
    }

    public class Shape : Object
    {
        public int LineWidth { get; set; }
        public EnumType Type { get; set; }

        public enum EnumType { Line }
    }

    public class Image : Object
    {
        public int Brigthness { get; set; }
        public int Contrast { get; set; }
        public int DeviceXDPI { get; set; }
        public int DeviceYDPI { get; set; }
        public string FileName { get; set; }
        public string ImageFolderName { get; set; }
        public EnumMirror Mirror { get; set; }
        public bool Negative { get; set; }
        public int NumberColors { get; set; }
        public int ReductionMethod { get; set; }
        public EnumResizing ResizingMode { get; set; }
        public string VariableName { get; set; }

        /// <summary>PictureConverter casts the legacy mirror code 0..2.</summary>
        public enum EnumMirror { None = 0, Horizontal = 1, Vertical = 2 }
        public enum EnumResizing { KeepAspectRatio, Adjustable, NoResizing }
    }

    public class OLEObject : Object
    {
        public string LinkedFileName { get; set; }
        public byte[] NativeObject { get; set; }
    }

    /// <summary>A plug-in object. Font is a field: callers pass it by ref.</summary>
    [XmlInclude(typeof(RichTextField))]
    public class OtherObject : Object
    {
        public Font Font;
        public string Data { get; set; }
        public string DataSource { get; set; }
    }

    public class RichTextField : OtherObject { }
}
