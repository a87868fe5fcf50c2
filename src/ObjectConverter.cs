/*
 * Base for converters that turn one L-VIEW object into one ULD object. ConvertToUld derives
 * location, size, layers and colors from the stored L-VIEW record and stamps the document
 * converter's current ObjectIndex as order index. InitSettings then copies those results onto the
 * ULD object, so a subclass calls the base ConvertToUld before InitSettings. Subclasses supply
 * LvObject, UldObject and ObjectName and may override geometry, colors and printability.
 * CalculateLocation later adjusts the stored Location in place for alignment and orientation.
 * IsObjectShifted checks whether the start corner lands outside the printable area on non-Windows
 * printers.
 */
using static LvConverter.LvObjects;
using System;
using System.Runtime.CompilerServices;

namespace LvConverter
{
    /// <summary>
    /// Basic object converter. Defines base conversion logic.
    /// </summary>
    public abstract class ObjectConverter : IConverter, IObject
    {
        #region Declarations
        private ConversionContext _Context;
        #endregion

        #region Construction
        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectConverter" /> class.
        /// </summary>
        /// <param name="context">The conversion context.</param>
        /// <param name="lvObj">The L-VIEW object to convert.</param>
        protected ObjectConverter(ConversionContext context, LvObjects.Object lvObj)
        {
            _Context = context;
            BaseObject = lvObj;
            // Holds converted colors until InitSettings copies them onto the ULD object's own
            // settings.
            ShapeSettings = new global::Converter.ShapeSettings();
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Converts the object location.
        /// </summary>
        protected                      virtual global::Converter.Location ConvertLocation()
        {
            LvObjects.Object obj = BaseObject;
            // Only the start corner is used; Geometry performs the unit conversion.
            return Geometry.ConvertLocation(obj.x1, obj.y1);
        }

        /// <summary>
        /// Converts the object size.
        /// </summary>
        protected virtual System.Drawing.Size ConvertSize()
        {
            LvObjects.Object obj = BaseObject;
            return Geometry.ConvertSize(obj.x1, obj.y1, obj.x2, obj.y2);
        }

        /// <summary>
        /// Gets L-VIEW object size in device resolution.
        /// </summary>
        protected virtual int Width
        {
            get
            {
                LvObjects.Object obj = BaseObject;
                // Raw L-VIEW units, unconverted; negative when x2 is less than x1.
                return (obj.x2 - obj.x1);
            }
        }

        /// <summary>
        /// Gets L-VIEW object size in device resolution.
        /// </summary>
        protected virtual int Height
        {
            get
            {
                LvObjects.Object obj = BaseObject;
                // Raw L-VIEW units, unconverted; negative when y2 is less than y1.
                return (obj.y2 - obj.y1);
            }
        }

        /// <summary>
        /// Gets conversion color of object border.
        /// </summary>
        protected virtual uint ForeColor
        {
            get
            {
                return BaseObject.color;
            }
        }

        /// <summary>
        /// Gets conversion color of object background.
        /// </summary>
        protected virtual uint BackColor
        {
            get
            {
                return BaseObject.color2;
            }
        }

        protected virtual System.Windows.Point LvObjectStartPosition
        {
            get
            {
                // Start corner in raw L-VIEW units, used by IsObjectShifted.
                return new System.Windows.Point(BaseObject.x1, BaseObject.y1);
            }
        }

        #endregion

        #region IConverter implementation

        /// <summary>
        /// Converts L-View object to ULD.
        /// </summary>
        /// <returns></returns>
        public virtual void ConvertToUld()
        {
            // Nothing is computed when the subclass set no LvObject, leaving Location and Size
            // unset.
            if (LvObject != null)
            {
                {
                    try
                    {
                        // Location, Size and Layers feed InitSettings. Any exception in this block
                        // is reported as a placement error and not rethrown, so later steps may
                        // see only some of these set.
                        Location = ConvertLocation();
                        Size = ConvertSize();
                        // Run-separator objects stay on the label layer but are also flagged
                        // invisible.
                        Layers = IsRunSeparatorObject ? global::Converter.enumLayers.plLabel | global::Converter.enumLayers.plInvisible : global::Converter.enumLayers.plLabel;

                        ShapeSettings.ForeColor = Color.IntColorToRGB(ForeColor);
                        ShapeSettings.BackColor = Color.IntColorToRGB(BackColor);

                        // OrderIndex is read through Context.DocumentConverter, so a
                        // DocumentConverter must exist and have set ObjectIndex for this object;
                        // other ULD types get no order index.
                        if (UldObject is global::Converter.Object)
                        {
                            ((global::Converter.Object)UldObject).OrderIndex = Context.DocumentConverter.ObjectIndex;
                        }
                    }
                    catch (Exception ex)
                    {
                        Context.Report.ProcessException(ex, MessageSeverity.Error, MessageID.PlacementConvGeneralFailure);
                    }
                }
            }
        }

        #endregion 
        public virtual bool IsObjectShifted(PrinterConverter printerConv)
        {
            // Windows printers are never reported as shifted.
            if (printerConv.LvPrinterType == LvPrinterType.Windows)
            {
                return false;
            }
            LvLabel.Label lab = printerConv.Label;
            System.Windows.Point windowsPrintOffset = printerConv.WindowsPrintingOffset;
            System.Windows.Point objectStartPosition = LvObjectStartPosition;

            // Example: x1 = 10, left_margin = 5 and a print offset X of 20 give 10 + 5 - 20 = -5,
            // so the object counts as shifted. Only the start corner is tested.
            double xpos = objectStartPosition.X + lab.left_margin - windowsPrintOffset.X;
            double ypos = objectStartPosition.Y + lab.label_offset - windowsPrintOffset.Y;

            return (xpos < 0 || ypos < 0);
        }
        #region Private and Public Methods
        /// <summary>
        /// Initializes the basic setting od the ULD object.
        /// </summary>
        protected virtual void InitSettings()
        {
            // A non-null UldObject of another type makes this cast throw; a null one makes the
            // method do nothing.
            global::Converter.Object uldObj = (global::Converter.Object)UldObject;
            if(uldObj != null)
            {
                // Shape settings are created only when missing, so other settings the subclass
                // already placed are kept and only printability and colors are overwritten.
                if (uldObj.ShapeSettings == null)
                {
                    uldObj.ShapeSettings = new global::Converter.ShapeSettings();
                }

                // These values come from ConvertToUld; calling this earlier copies unset values.
                uldObj.Location = Location;
                uldObj.Size = Size;
                uldObj.ShapeSettings.IsPrintable = IsPrintable;
                uldObj.ShapeSettings.BackColor = ShapeSettings.BackColor;
                uldObj.ShapeSettings.ForeColor = ShapeSettings.ForeColor;
                uldObj.Layers = Layers;
            }
        }

        #endregion

        #region IObject Properties
        /// <summary>
        /// Gets the name of the object.
        /// </summary>
        public abstract string ObjectName { get; }

        /// <summary>
        /// Gets the a converter context.
        /// </summary>
        public ConversionContext Context
        {
            get
            {
                return _Context;
            }
        }

        /// <summary>
        /// Gets the converted object location.
        /// </summary>
        public global::Converter.Location Location { get; private set; }

        /// <summary>
        /// Gets the converted object size.
        /// </summary>
        public System.Drawing.Size Size { get; private set; }

        /// <summary>
        /// Gets the object color conversion settings.
        /// </summary>
        public global::Converter.ShapeSettings ShapeSettings { get; private set; }

        public global::Converter.enumLayers Layers { get; set; }

        /// <summary>
        /// Gets the base L-VIEW object.
        /// </summary>
        public LvObjects.Object BaseObject { get; set; }

        /// <summary>
        /// Gets L-VIEW specific object.
        /// </summary>
        public object LvObject { get; set; }

        /// <summary>
        /// Gets ULD specific object.
        /// </summary>
        public virtual object UldObject { get; set; }

        /// <summary>
        /// Says if object can be printed
        /// </summary>
        public virtual bool IsPrintable
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Says if object is needed to be hidden aftre print
        /// </summary>
        public virtual bool IsRunSeparatorObject
        {
            get
            {
                // Only the exact value 1 marks a run separator; any other value counts as a normal
                // object.
                return (BaseObject.run_seperator_object == 1);
            }
        }
        #endregion

        #region IConverter members

        /// <summary>
        /// Calculates the object location depending of alignment And orientation.
        /// </summary>        
        public virtual void CalculateLocation(int alignment, int orientation)
        {
            // Mutates Location in place, so ConvertToUld must have set it first. Orientations 0 to
            // 3 with left, center or right alignment choose an anchor and an offset; other
            // orientations change nothing, and unlisted alignments keep the current anchor.
            switch (orientation)
            {
                case 0:
                    switch ((global::Converter.Text.EnumAlignment)alignment)
                    {
                        case global::Converter.Text.EnumAlignment.allCenter:
                            Location.AnchorPoint = global::Converter.Location.EnumAnchor.TopCenter;
                            break;
                        case global::Converter.Text.EnumAlignment.allRight:
                            Location.AnchorPoint = global::Converter.Location.EnumAnchor.TopRight;
                            break;
                    }

                    // Left shifts by 0, center by half the width and right by all of it; x1 = 10,
                    // x2 = 31 with center adds LvCoordToCs(10).
                    Location.X += MoveObject(BaseObject.x1, BaseObject.x2, alignment);
                    break;
                case 1:
                    switch ((global::Converter.Text.EnumAlignment)alignment)
                    {
                        case global::Converter.Text.EnumAlignment.allLeft:
                            Location.AnchorPoint = global::Converter.Location.EnumAnchor.TopLeft;
                            // Uses the converted Size.Height, not the raw L-VIEW span that
                            // MoveObject converts.
                            Location.Y += Size.Height;
                            break;
                        case global::Converter.Text.EnumAlignment.allCenter:
                            Location.AnchorPoint = global::Converter.Location.EnumAnchor.TopCenter;
                            Location.Y += MoveObject(BaseObject.y1, BaseObject.y2, alignment);
                            break;
                        case global::Converter.Text.EnumAlignment.allRight:
                            Location.AnchorPoint = global::Converter.Location.EnumAnchor.TopRight;
                            break;
                    }

                    break;
                case 2:
                    switch ((global::Converter.Text.EnumAlignment)alignment)
                    {
                        case global::Converter.Text.EnumAlignment.allLeft:
                            Location.AnchorPoint = global::Converter.Location.EnumAnchor.BottomLeft;
                            break;
                        case global::Converter.Text.EnumAlignment.allCenter:
                            Location.AnchorPoint = global::Converter.Location.EnumAnchor.BottomCenter; 
                            Location.Y += MoveObject(BaseObject.y1, BaseObject.y2, alignment);
                            break;
                        case global::Converter.Text.EnumAlignment.allRight:
                            Location.AnchorPoint = global::Converter.Location.EnumAnchor.BottomRight; 
                            // Here right alignment shifts Y by the full height, while under
                            // orientations 1 and 3 right alignment only changes the anchor.
                            Location.Y += MoveObject(BaseObject.y1, BaseObject.y2, alignment);
                            break;
                    }

                    break;
                case 3:
                    switch ((global::Converter.Text.EnumAlignment)alignment)
                    {
                        case global::Converter.Text.EnumAlignment.allLeft:
                            Location.AnchorPoint = global::Converter.Location.EnumAnchor.BottomLeft;
                            // Uses the converted Size.Width, the counterpart of the left case
                            // under orientation 1.
                            Location.X += Size.Width;
                            break;
                        case global::Converter.Text.EnumAlignment.allCenter:
                            Location.AnchorPoint = global::Converter.Location.EnumAnchor.BottomCenter; 
                            Location.X += MoveObject(BaseObject.x1, BaseObject.x2, alignment);
                            break;
                        case global::Converter.Text.EnumAlignment.allRight:
                            Location.AnchorPoint = global::Converter.Location.EnumAnchor.BottomRight;
                            break;
                    }

                    break;
            }
        }

        /// <summary>
        /// Moves the object 
        /// </summary>
        /// <param name="coord1">The first coordinate.</param>
        /// <param name="coord2">The second coordinate.</param>
        /// <param name="alignment">The alignment ID.</param>
        /// <returns></returns>
        private static int MoveObject(short coord1, short coord2, int alignment)
        {
            int size = 0;
            switch ((global::Converter.Text.EnumAlignment)alignment)
            {
                case global::Converter.Text.EnumAlignment.allCenter:
                    // Halving happens in integer L-VIEW units before conversion, so an odd span
                    // drops a unit: a span of 21 becomes 10.
                    size = Geometry.LvCoordToCs((coord2 - coord1) / 2);
                    break;
                case global::Converter.Text.EnumAlignment.allRight: 
                    size = Geometry.LvCoordToCs(coord2 - coord1);
                    break;
            }

            // Left and any other alignment return 0, leaving the coordinate unchanged.
            return size;
        }


        #endregion
    }
}
