/*
 * Gathers shared interop and conversion types: a sequential TEXTMETRIC struct for font metrics
 * from native calls, an RFID support enum, the change actions and delegate for conversion report
 * notifications, an interface pairing a source object with its converted object, and line-size
 * modes.
 */
using System;
using System.Runtime.InteropServices;

namespace LvConverter
{
    /// <summary>
    /// CharSet.Auto marshals the four char fields as one byte under ANSI and two under Unicode, so
    /// field order and types must match the native layout exactly.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct TEXTMETRIC
    {
        public int tmHeight;
        public int tmAscent;
        public int tmDescent;
        public int tmInternalLeading;
        public int tmExternalLeading;
        public int tmAveCharWidth;
        public int tmMaxCharWidth;
        public int tmWeight;
        public int tmOverhang;
        public int tmDigitizedAspectX;
        public int tmDigitizedAspectY;
        public char tmFirstChar;
        public char tmLastChar;
        public char tmDefaultChar;
        public char tmBreakChar;
        public byte tmItalic;
        public byte tmUnderlined;
        public byte tmStruckOut;
        public byte tmPitchAndFamily;
        public byte tmCharSet;
    }
    public enum RfidSupportType
    {
        RST_NONE = 0,
        RST_EPM,
        RST_EXTENDED,
        RST_LAST
    }

	[Serializable]
    public enum ConversionReportChangedAction
    {
        Reset,
        Add,
        Change,
        Remove
    }
    public delegate void ConversionReportChangedEventHandler(object sender, ConversionReportChangedEventArgs ea);
    public interface IObject
    {
        object LvObject { get; set; }
        object UldObject { get; set; }
        bool IsPrintable { get; }
        string ObjectName { get; }
    }
    public enum NativeLineSizeMode
    {
        BottomRightExclusive,
        BottomRightInclusiveLVUnit,
        BottomRightInclusivePixels,
    }
}
