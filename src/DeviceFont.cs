/*
 * Holds the size, style and placement settings of one device font as plain settable properties,
 * with no logic of its own. The full constructor fills everything except CharSet and
 * PitchAndFamily, which stay 0, and sets the PosiDx and PosiDy offsets to zero. The parameterless
 * constructor leaves every property at its default, with FaceName null.
 */
using System.Drawing.Text;

namespace LvConverter
{
    public class DeviceFont
    {
        public DeviceFont()
        {
        }

        public DeviceFont(string faceName, double height, double width, int yFactor, int xFactor,
            double widthRatio, bool bold, bool italic, int rotation, bool vectorFont)
        {
            FaceName = faceName;
            Height = height;
            Width = width;
            YFactor = yFactor;
            XFactor = xFactor;
            WidthRatio = widthRatio;
            Rotation = rotation;
            Bold = bold;
            Italic = italic;
            VectorFont = vectorFont;
            PosiDx = 0.0;
            PosiDy = 0.0;
        }

        public string FaceName { get; set; }

        public double Height { get; set; }

        public double Width { get; set; }

        public int YFactor { get; set; }

        public int XFactor { get; set; }

        public double WidthRatio { get; set; }

        public bool Bold { get; set; }

        public bool Italic { get; set; }

        public int Rotation { get; set; }

        public bool VectorFont { get; set; }

        public double PosiDx { get; set; }

        public double PosiDy { get; set; }

        /// <summary>
        /// Neither constructor sets these two properties; callers assign them directly.
        /// </summary>
        public int CharSet { get; set; }
        public int PitchAndFamily { get; set; }
    }
}
