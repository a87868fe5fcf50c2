using System;
using System.Drawing;
using System.Linq;

namespace LvConverter
{
    public class LineConverter : ObjectConverter
    {
		/// <summary>
		/// Indicates if conversion is used for box conversion
		/// </summary>
		private bool bUsedForBoxConversion;

        protected readonly int _compensation;

        /// <summary>
        /// The two-argument form delegates with zero compensation, so the line width and size get
        /// no extra thickness beyond the rendering cancellation.
        /// </summary>
        public LineConverter(ConversionContext context, LvObjects.Line_Object lvLine, LvObjects.Object lvObj)
			: this(context, lvLine, lvObj, 0)
        {
			LvObject = lvLine;
			UldLine = new global::Converter.Shape();
		}

		/// <summary>
		/// Create line converter to use for box conversion 
		/// </summary>
		public LineConverter(ConversionContext context, LvObjects.Line_Object lvLine, LvObjects.Object lvObj,  bool bBoxLine)
			: this(context, lvLine, lvObj, 0)
        {
			LvObject = lvLine;
			UldLine = new global::Converter.Shape();
			bUsedForBoxConversion = bBoxLine;
		}

        public LineConverter(ConversionContext context, LvObjects.Line_Object lvLine, LvObjects.Object lvObj, int compensation) : base(context, lvObj)
        {
            LvObject = lvLine;
            UldLine = new global::Converter.Shape();
            _compensation = compensation;
        }

        /// <summary>
		/// Returns the LV line
		/// </summary>
		public LvObjects.Line_Object LvLine
        {
            get { return (LvObjects.Line_Object)LvObject; }
        }

        /// <summary>
		/// Returns the Converted Uld Line
		/// </summary>
		public global::Converter.Shape UldLine
        {
            get { return (global::Converter.Shape)UldObject; }
            set { UldObject = value; }
        }

        /// <summary>
        /// Get width of LvLine
        /// </summary>
        protected int LineWidth
        {
            // The thickness is the shorter side of the bounding box, so one value serves both
            // orientations.
            get { return (Width > Height) ? Height : Width; }
        }

        /// <summary>
        /// Checks if the lv line is vertical
        /// </summary>
        protected bool IsVerticalLine
        {
            // A square box counts as vertical, so a dot is sized as a vertical line.
            get { return Width <= Height; }
        }

        /// <summary>
        /// Returns line compensation in pixels
        /// </summary>
        protected int Compensation
        {
            get { return _compensation; }
        }

        /// <summary>
        /// Get Lv8 rendering cancellation, pixels
        /// </summary>
        protected int Lv8Compensation
        {
            get
            {
				// For ordinary lines half a source unit is removed from the width; for box edges a
				// third of a unit is added back instead, because the cancellation is subtracted.
				if (!bUsedForBoxConversion)
				{
					return Geometry.LvCoordToCs(1) / 2;
				}
				else
				{
					return - Geometry.LvCoordToCs(1)/3;
				}
            }
        }


        /// <summary>
        /// Converts location for the line
        /// </summary>
        override protected global::Converter.Location ConvertLocation()
        {
			return base.ConvertLocation();
        }

        /// <summary>
        /// Converts size for the line
        /// </summary>
        override protected Size ConvertSize()
        {
            var lv = BaseObject;

            // The thickness is removed from the length because the stroke is drawn centred with
            // square caps, which extend past each end by half the width.
            if (!IsVerticalLine)
                return Geometry.ConvertSize(lv.x1, lv.y1, lv.x2 - LineWidth, lv.y2 + Compensation);
            else
                return Geometry.ConvertSize(lv.x1, lv.y1, lv.x2 + Compensation - (Width == Height ? LineWidth : 0), lv.y2 - LineWidth);
        }

        /// <summary>
        /// Converts the LV line to the Uld line
        /// </summary>
        override public void ConvertToUld()
        {
            base.ConvertToUld();

            UldLine.Name = String.Format("Line{0}", Context.NameIndexes.GetIndexAndInc(this.GetType()));

            InitSettings();

            // Native printers get their geometry recomputed from raw coordinates, which overwrites
            // the location, size and width set by InitSettings.
            if (Context.PrinterConverter.LvPrinterType == LvPrinterType.Native && !bUsedForBoxConversion)
            {
                ConvertLineGeometryNative();
            }

			if (Context.Document.Objects.Shapes == null)
			{
				Context.Document.Objects.Shapes = new global::Converter.ShapeCollection();
			}

			Context.Document.Objects.Shapes.Add(UldLine);
		}

        override public string ObjectName
        {
            get { return UldLine.Name; }
        }

        /// <summary>
        /// Initializes the Uld Line
        /// </summary>
        override protected void InitSettings()
        {
            base.InitSettings();

            UldLine.Type = global::Converter.Shape.EnumType.Line;

            // The width is converted after adding compensation, then the cancellation is taken off
            // in target units. With compensation 0 and a one-unit cancellation of c, a 3-unit line
            // gets 3c - c/2.
            UldLine.LineWidth = Geometry.LvCoordToCs(LineWidth + Compensation) - Lv8Compensation;
            // added compensation to location and subtracted rendering cancellation from size for proper WYSIWYG

            UldLine.Location.Y += UldLine.LineWidth / 2;
            // The location is shifted by half the width because the shape is positioned by its
            // stroke centre, not its outer edge.
            UldLine.Location.X += UldLine.LineWidth / 2;

            UldLine.Size.Height -= IsVerticalLine ? 0 : Lv8Compensation;
            UldLine.Size.Width -= IsVerticalLine ? Lv8Compensation : 0;

            // This warning is recorded for every converted line, whether or not its size actually
            // changed.
            Context.Report.AddMessage(MessageSeverity.Warning, MessageID.LineSizeDifferent);

            UldLine.ShapeSettings.UseBorder = true;
            // Square caps extend the stroke by half the width at each end, which the size
            // reduction in ConvertSize allows for.
            UldLine.ShapeSettings.LineDashCap = global::Converter.ShapeSettings.EnumCapStyle.Square;
        }

        /// <summary>
        /// Converts position of the lv vertical/horizontal line to uld
        /// </summary>
        protected void ConvertLineGeometryNative()
        {
            var driverFamily = Context.Loader.GetDriverFamilyName().ToLower();

            // Exclusive bottom-right is the default when the printer conversion offers no setting.
            var lineSizeMode = NativeLineSizeMode.BottomRightExclusive;

            if (Context.PrinterConverter.NativeToCsPrnConv != null)
            {
                lineSizeMode = Context.PrinterConverter.NativeToCsPrnConv.GetProperty<NativeLineSizeMode>("linesizemode", lineSizeMode);
            }

            int x1 = LvLine.x1;
            int y1 = LvLine.y1;
            int x2 = LvLine.x2;
            int y2 = LvLine.y2;

            // With this LVP setting, Engine Lite draws lines one pixel wider/longer than without the setting
            if (lineSizeMode == NativeLineSizeMode.BottomRightInclusiveLVUnit)
            {
                x2++;
                y2++;
            }

            x1 = Geometry.LvCoordToCs(x1);
            y1 = Geometry.LvCoordToCs(y1);
            x2 = Geometry.LvCoordToCs(x2);
            y2 = Geometry.LvCoordToCs(y2);

            // With this LVP setting, Engine Lite draws lines one pixel wider/longer than without the setting
            if (lineSizeMode == NativeLineSizeMode.BottomRightInclusivePixels)
            {
                x2 += (int)Math.Round(Context.PrinterConverter.HorzPixelToMM(1) * 100);
                y2 += (int)Math.Round(Context.PrinterConverter.VertPixelToMM(1) * 100);
            }

            // The thickness is taken from the converted coordinates, so it includes any
            // inclusive-mode increment.
            var lineWidth = IsVerticalLine ? x2 - x1 : y2 - y1;

            UldLine.Location.AnchorPoint = global::Converter.Location.EnumAnchor.TopLeft;
            UldLine.Location.X = x1 + lineWidth / 2;
            UldLine.Location.Y = y1 + lineWidth / 2;

            // The length excludes the thickness and is clamped at zero, so a line shorter than its
            // width becomes a zero-length square-capped dot.
            UldLine.Size.Width = IsVerticalLine ? lineWidth : Math.Max(x2 - x1 - lineWidth, 0);
            UldLine.Size.Height = IsVerticalLine ? Math.Max(y2 - y1 - lineWidth, 0) : lineWidth;
            UldLine.LineWidth = lineWidth;
        }

    }
}
