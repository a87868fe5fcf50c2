using static LvConverter.LvObjects;
using System;

namespace LvConverter
{
    /// <summary>
    /// Converts L-View box object to ULD
    /// </summary>
    public class BoxConverter : ObjectConverter
    {
        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="BoxConverter"/> class.
        /// </summary>
        /// <param name="context">The conversion context.</param>
        /// <param name="lvBox">The L-VIEW box object.</param>
        /// <param name="lvObj">The L-VIEW base object.</param>
        public BoxConverter(ConversionContext context, LvObjects.Box_Object lvBox, LvObjects.Object lvObj)
            : base(context, lvObj)
        {
            LvObject = lvBox;
            UldBox = new global::Converter.Shape();
        }

        #endregion

        #region Properties
        /// <summary>
        /// Gets L-VIEW object.
        /// </summary>
        public LvObjects.Box_Object LvBox
        {
            get { return (LvObjects.Box_Object)LvObject; }
        }

        /// <summary>
        /// Gets ULD object.
        /// </summary>
        public global::Converter.Shape UldBox
        {
            get
            {
                return (global::Converter.Shape)UldObject;
            }
            set
            {
                this.UldObject = value;
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Converts L-VIEW box object to ULD.
        /// </summary>       
        public override void ConvertToUld()
        {
            base.ConvertToUld();
            // Unequal horizontal and vertical border thickness cannot be shown by one rectangle.
            // With the option set, the box is rebuilt from four lines; otherwise one rectangle
            // uses the horizontal thickness and a warning may be issued.
            if (LvBox.horizontal_thickness != LvBox.vertical_thickness && Context.Options.AdvancedOptions.SynthesizeRectLineAspectRatio)
            {
                CreateBoxFromLines();
            }
            else
            {
                InitSettings();

                // add to existing list or create new list
                if (Context.Document.Objects.Shapes == null)
                {
                    Context.Document.Objects.Shapes = new global::Converter.ShapeCollection();
                }
                Context.Document.Objects.Shapes.Add(UldBox);

                if (LvBox.horizontal_thickness != LvBox.vertical_thickness && Context.Options.AdvancedOptions.WarningOnDesignDifferences)
                {
                    Context.Report.AddMessage(MessageSeverity.Warning, MessageID.StaticBoxLineWidth);
                }
            }
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Gets the name of the object.
        /// </summary>
        /// <value>Returns Name for ULD box</value>
        public override string ObjectName { get { return UldBox.Name; } }

        /// <summary>
        /// Gets the box name that must be assigned to ULD object
        /// </summary>
        protected string MakeName
        {
            get
            {
                // Each read takes a new index, so MakeName must be read only once per box.
                return string.Format("Box{0}", Context.NameIndexes.GetIndexAndInc(this.GetType()));
            }
        }
                   
         /// <summary>
        /// Initializes the basic settings of the ULD object.
        /// </summary>
        protected override void InitSettings()
        {
            base.InitSettings();

            UldBox.Name = MakeName;
            UldBox.ShapeSettings.UseBorder = true;
            UldBox.ShapeSettings.Shape = global::Converter.ShapeSettings.EnumShape.RECTANGLE;
            UldBox.ShapeSettings.LineDashCap = global::Converter.ShapeSettings.EnumCapStyle.Flat;
            // The line width is set twice: here the raw source thickness, and in the next settings
            // the converted value.
            UldBox.ShapeSettings.LineWidth = LvBox.horizontal_thickness;
            UldBox.Type = global::Converter.Shape.EnumType.Line;
            UldBox.LineWidth = Geometry.LvCoordToCs(LvBox.horizontal_thickness);
        }

        protected int HorizThickness { get { return LvBox.horizontal_thickness; } }

        protected int VertThickness { get { return LvBox.vertical_thickness; } }

        protected void CreateBoxFromLines()
        {
            string baseBoxName = MakeName;
            // When the borders would overlap, a single line filling the whole box is made instead
            // of four segments.
            if (Height < HorizThickness * 2 || Width < VertThickness * 2)
            {
                MakeLine(LvBox.x1, LvBox.y1, LvBox.x2, LvBox.y2, baseBoxName); //Only small part of the shape to be taken
                return;
            }

            // Top and bottom span the full width. The side segments lie between them, so corners
            // are not drawn twice.
            LineConverter horizTopSegment = MakeLine(LvBox.x1, LvBox.y1, LvBox.x2, LvBox.y1 + HorizThickness, baseBoxName + "_Top");
            LineConverter horizBottomSegment = MakeLine(LvBox.x1, LvBox.y2 - HorizThickness, LvBox.x2, LvBox.y2, baseBoxName + "_Bottom");
            LineConverter vertLeftSegment = MakeLine(LvBox.x1, LvBox.y1 + HorizThickness, LvBox.x1 + VertThickness, LvBox.y1 + Height - HorizThickness, baseBoxName + "_Left");
            LineConverter vertRightSegment = MakeLine(LvBox.x2 - VertThickness, LvBox.y1 + HorizThickness, LvBox.x2, LvBox.y1 + Height - HorizThickness, baseBoxName + "_Right");

            // Correct coordinates
            vertLeftSegment.UldLine.Location.X = horizTopSegment.UldLine.Location.X - horizTopSegment.UldLine.LineWidth / 2 + vertLeftSegment.UldLine.LineWidth / 2;
            vertRightSegment.UldLine.Location.X = horizTopSegment.UldLine.Location.X + horizTopSegment.UldLine.Size.Width + (horizTopSegment.UldLine.LineWidth - vertRightSegment.UldLine.LineWidth) / 2;
            vertLeftSegment.UldLine.Location.Y = vertRightSegment.UldLine.Location.Y = horizTopSegment.UldLine.Location.Y + (horizTopSegment.UldLine.Size.Height + vertLeftSegment.UldLine.Size.Width) / 2;
            int vertLineLength = horizBottomSegment.UldLine.Location.Y - horizTopSegment.UldLine.Location.Y - horizTopSegment.UldLine.Size.Height - vertLeftSegment.UldLine.Size.Width;
            vertLeftSegment.UldLine.Size.Height = vertRightSegment.UldLine.Size.Height = vertLineLength;
            return;
        }

        protected LineConverter MakeLine(int x1, int y1, int x2, int y2, string objectName)
        {
            // A synthetic base object carries the coordinates, colors and run-separator flag.
            // Coordinates are cast to short, so values outside the short range wrap.
            LvObjects.Object modifiedBase = new LvObjects.Object()
            {
                x1 = (short)x1,
                y1 = (short)y1,
                x2 = (short)x2,
                y2 = (short)y2,
                color = BaseObject.color,
                color2 = BaseObject.color2,
                run_seperator_object = BaseObject.run_seperator_object
            };
            // The lines are converted at once, so they are added before the outer loop moves on
            // and share the box's order index.
            LineConverter lineConverter = new LineConverter(Context, default(Line_Object), modifiedBase, true);
            lineConverter.ConvertToUld();
            lineConverter.UldLine.Name = objectName;
            return lineConverter;
        }

        #endregion
    }
}
