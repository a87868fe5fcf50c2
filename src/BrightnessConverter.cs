/*
 * Maps LabelView picture brightness and contrast settings to the values set on converted images.
 * Brightness is clamped to -255..255 and linearly interpolated between the two neighbouring points
 * of a fixed lookup table. Contrast becomes -8 for a negative in-range value and 0 for anything
 * else.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LvConverter
{
    public class BrightnessConverter
    {
        protected static readonly int MinValue = -255;
        protected static readonly int MaxValue = 255;
        /// <summary>
        /// Keys are input brightness and values are converted brightness. Convert walks the entries
        /// in the order written, so keys must stay ascending and keep -255 and 255 as the end
        /// points.
        /// </summary>
        public static readonly Dictionary<int, int> BrightnessTable = new Dictionary<int, int>()
                { { -255, -255 }, { -225, -235 }, { -200, -190 }, { -175, -160 }, { -150, -145 }, { -125, -110 }, { -100, -75 }, 
                  { -75, -52 }, { -50, -40 }, { -25, -13 }, { 0, 19 }, { 25, 50 }, { 50, 80 }, { 75, 105 }, { 100, 125 }, 
                  { 125, 160 }, { 150, 190 }, { 175, 200 }, { 200, 215 }, { 225, 235 }, { 255, 255 } };

        public static int Convert(int lvValue)
        {
            int result = 0;
            int before = MinValue;
            int after = MaxValue;
            lvValue = Math.Max(Math.Min(lvValue, MaxValue), MinValue);
            if (lvValue >= MinValue && lvValue <= MaxValue)
            {
                foreach (KeyValuePair<int, int> keyValue in BrightnessTable)
                {
                    // Ends with before as the largest key not above the input and after as the
                    // first key above it. For an input of 255 no key is larger, so after keeps
                    // MaxValue and equals before.
                    if (keyValue.Key <= lvValue)
                    {
                        before = keyValue.Key;
                    }
                    else if (keyValue.Key >= lvValue)
                    {
                        after = keyValue.Key;
                        break;
                    }
                }
                int valueBefore = BrightnessTable[before];
                int valueAfter = BrightnessTable[after];
                if (valueBefore == valueAfter)
                {
                    result = valueBefore;
                }
                else
                {
                    // Integer interpolation that truncates toward zero. Input 10 lies between 0→19
                    // and 25→50, giving 19 + 31*10/25 = 31.
                    result = valueBefore + ((valueAfter - valueBefore)*(lvValue - before)/(after - before));
                }
            }
            return result;
        }
    }

    public class ContrastConverter
    {
        protected static readonly int MinValue = -25500;
        protected static readonly int MaxValue = 25500;
        
        public static int Convert(int lvValue)
        {
            int result = 0;
            if (lvValue >= MinValue && lvValue <= MaxValue)
            {
                result = (lvValue < 0) ? -8 : 0;
            }

            return result;
        }
    }
}
