using System.Globalization;

namespace LvConverter
{
    public static class Color
    {
        /// <summary>
        /// Turns a label colour, a Windows COLORREF (0x00BBGGRR), into the document's "R,G,B"
        /// form, e.g. 0x0000FF gives "255,0,0" and 0 gives "0,0,0".
        /// </summary>
        public static string IntColorToRGB(uint color)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}",
                color & 0xFF, (color >> 8) & 0xFF, (color >> 16) & 0xFF);
        }
    }
}
