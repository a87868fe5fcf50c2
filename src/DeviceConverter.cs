/*
 * Converts source device fonts to target fonts using the per-font entries of a device database
 * element. ConvertFont looks up the source face name or falls back to the best-scoring entry. It
 * then dispatches on the entry's fonttype to the dot-matrix or vector conversion, both of which
 * size the font in millimetres through Context.PrinterConverter and compute position offsets per
 * rotation. If no target font results, an Arial default is used. Imperfect or bad conversions are
 * reported to Context.Report.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Xml;

namespace LvConverter
{
    public class DeviceConverter : DeviceData
    {
        /// <summary>
        /// Values of the fonttype property in a font entry; an entry without it is treated as
        /// Vector.
        /// </summary>
        private enum FontConversion
        {
            Dotmatrix = 1,
            Vector = 2
        }

        /// <summary>
        /// Values of the tgtwidthcalc property, choosing how ConvertFontVector derives WidthRatio.
        /// </summary>
        private enum WidthCalc
        {
            Default = 0,
            Fixed100 = 1,
            SrcWidthPerSrcHeight100 = 2
        }


        protected DeviceData _data;

        public DeviceConverter(ConversionContext context, XmlElement xeDevice) : base(context, xeDevice)
        {
        }

        public virtual string GetTargetFamily()
        {
            // An empty string is returned when the device element has no tgtfamily property;
            // tgtdevice below behaves the same way.
            return GetProperty("tgtfamily", string.Empty);
        }

        public virtual string GetTargetDevice()
        {
            return GetProperty("tgtdevice", string.Empty);
        }

        public virtual DeviceFont ConvertFont(DeviceFont fontSrc)
        {
            DeviceFont fontTgt = null;
            ConversionQuality quality = ConversionQuality.Unknown;
            // When the by-name lookup finds an entry, quality comes from the entry itself; only
            // the score fallback forces Imperfect.
            var fontData = GetData("fonts", "font", fontSrc.FaceName, true);
            if (fontData == null)
            {
                fontData = SelectFontByScore(fontSrc);
                quality = ConversionQuality.Imperfect;
            }
            if (fontData != null)
            {
                var fontType = fontData.GetProperty<FontConversion>("fonttype", FontConversion.Vector);
                switch (fontType)
                {
                    case FontConversion.Dotmatrix:
                        fontTgt = ConvertFontDotmatrix(fontSrc, fontData);
                        break;
                    case FontConversion.Vector:
                        fontTgt = ConvertFontVector(fontSrc, fontData);
                        break;
                    default:
                        Trace.WriteLine("Device database unhandled font method '" + fontType.ToString() + "'");
                        break;
                }
                if (quality == ConversionQuality.Unknown)
                {
                    quality = fontData.GetConversionQuality();
                }
            }
            else
            {
                Trace.WriteLine("Device database no data for font '" + fontSrc.FaceName + "'");
            }
            // Reached when no entry exists at all or the fonttype has no handler. The Arial
            // default overrides any earlier quality with Bad, which is reported as an error.
            if (fontTgt == null)
            {
                // default convert to Arial
                fontTgt = ConvertFontDefault(fontSrc, fontData);
                quality = ConversionQuality.Bad;
            }
            // Any other quality, including one read from the entry, produces no message.
            switch (quality)
            {
                case ConversionQuality.Imperfect:
                    Context.Report.AddMessage(MessageSeverity.Warning,
                        MessageID.NativeFontImperfectSupported, fontSrc.FaceName, fontTgt.FaceName);
                    break;
                case ConversionQuality.Bad:
                    Context.Report.AddMessage(MessageSeverity.Error,
                        MessageID.NativeFontBadSupported, fontSrc.FaceName, fontTgt.FaceName);
                    break;
                default:
                    break;
            }
            return fontTgt;
        }

        public virtual DeviceFont ConvertFontDotmatrix(DeviceFont fontSrc, DeviceData data)
        {
            DeviceFont fontTgt = new DeviceFont();
            fontTgt.FaceName = data.GetProperty("tgtname", fontSrc.FaceName);

            // Both target pixel dimensions are required. Without them, the font gets only its name
            // and the properties set below, with no sizes or offsets assigned here.
            if (data.PropertyExists("tgtheight") && data.PropertyExists("tgtwidth"))
            {
                // target font dimensions
                var fontHeightPix = data.GetProperty("tgtheight", 1.0);
                var fontWidthPix = data.GetProperty("tgtwidth", 1.0);
                var fontIntLeadPix = data.GetProperty("tgtinternalleading", 0.0);
                // Source factors below 1 are raised to 1, so a zero factor cannot shrink the font
                // to nothing.
                var factY = Math.Max(fontSrc.YFactor, 1);
                var factX = Math.Max(fontSrc.XFactor, 1);

                // Internal leading is removed before conversion: tgtheight 24 and leading 4 give
                // 20 pixels. With a YFactor of 2, the height becomes twice the millimetre value of
                // 20 pixels.
                fontHeightPix = fontHeightPix - fontIntLeadPix;
                fontHeightPix = Context.PrinterConverter.VertPixelToMM(fontHeightPix);
                fontWidthPix = Context.PrinterConverter.HorzPixelToMM(fontWidthPix);

                // set the factors
                fontTgt.Height = fontHeightPix * factY;
                fontTgt.Width = fontWidthPix * factX;
                // The ratio is the width factor over the height factor, so XFactor 3 and YFactor 2
                // give 1.5.
                fontTgt.WidthRatio = ((double)factX) / factY;

                // calculate the position adjustments
                var posAdjustX0 = GetPropertyByRotation(data, "tgtposixadjust0", 0.0, fontSrc.Rotation);
                var posAdjustY0 = GetPropertyByRotation(data, "tgtposiyadjust0", 0.0, fontSrc.Rotation);
                var posAdjustXH = GetPropertyByRotation(data, "tgtposixadjusth", 0.0, fontSrc.Rotation);
                var posAdjustYH = GetPropertyByRotation(data, "tgtposiyadjusth", 0.0, fontSrc.Rotation);
                var posAdjustXW = GetPropertyByRotation(data, "tgtposixadjustw", 0.0, fontSrc.Rotation);
                var posAdjustYW = GetPropertyByRotation(data, "tgtposiyadjustw", 0.0, fontSrc.Rotation);

                // Each offset is a base value plus one step per height factor and one step per
                // width factor, every step read for the font's rotation.
                var tgtDx = posAdjustX0 + posAdjustXH * factY + posAdjustXW * factX;
                var tgtDy = posAdjustY0 + posAdjustYH * factY + posAdjustYW * factX;

                fontTgt.PosiDx = tgtDx;
                fontTgt.PosiDy = tgtDy;
            }
            else
            {
                Trace.WriteLine("Device database is incomplete for font '" + fontSrc.FaceName + "'");
            }
            // target font properties
            fontTgt.CharSet = data.GetProperty("tgtcharset", 0);
            fontTgt.PitchAndFamily = data.GetProperty("tgtpitchandfamily", 0);
            // Weight values above 550 count as bold, so 400 stays regular and 700 is bold.
            fontTgt.Bold = (data.GetProperty("tgtweight", 400) > 550);
            fontTgt.Italic = data.GetProperty("tgtitalic", false);
            fontTgt.Rotation = fontSrc.Rotation;

            return fontTgt;
        }
        
        public virtual DeviceFont ConvertFontVector(DeviceFont fontSrc, DeviceData data)
        {
            DeviceFont fontTgt = new DeviceFont();
            fontTgt.FaceName = data.GetProperty("tgtname", fontSrc.FaceName);

            // source font dimensions
            var fontHeight1Pix = fontSrc.Height * fontSrc.YFactor;
            var fontWidth1Pix = fontSrc.Width * fontSrc.XFactor;

            // target font dimensions
            var fontHeightAdjust = data.GetProperty("tgtheightadjust", 1.0);
            // The width adjust defaults to the height adjust, so a single tgtheightadjust scales
            // both dimensions.
            var fontWidthAdjust = data.GetProperty("tgtwidthadjust", fontHeightAdjust);
            // tall and thin fonts tend to come out flat so we have full width adjust
            fontTgt.Height = Context.PrinterConverter.VertPixelToMM(fontHeight1Pix);
            fontTgt.Width = Context.PrinterConverter.HorzPixelToMM(fontWidth1Pix);
            fontTgt.Height = fontTgt.Height * fontHeightAdjust;
            fontTgt.Width = fontTgt.Width * fontWidthAdjust;

            var fixedWidth = data.GetProperty("tgtfixedwidth", false);
            // A fixed-width entry, or a source width of zero, keeps the ratio at 1.0 before the
            // width adjust below.
            fontTgt.WidthRatio = 1.0;
            if (!fixedWidth && fontWidth1Pix > 0.0)
            {
                var widthCalc = data.GetProperty<WidthCalc>("tgtwidthcalc", WidthCalc.Default);
                switch (widthCalc)
                {
                    default:
                    case WidthCalc.Default:
                        {
                            var srcHeight = data.GetProperty("srcheight", 1.0);
                            var srcWidth = data.GetProperty("srcwidth", 1.0);
                            // Compares the source aspect with the entry's reference aspect. A 10
                            // by 20 pixel source gives 0.5, and an entry with srcwidth 10 and
                            // srcheight 25 gives 0.4, so WidthRatio is 1.25.
                            var widthRatio1 = fontWidth1Pix / fontHeight1Pix;
                            var widthRatio2 = srcWidth / srcHeight;
                            fontTgt.WidthRatio = (widthRatio1 / widthRatio2);
                        }
                        break;
                    // Leaves the ratio at 1.0.
                    case WidthCalc.Fixed100:
                        {
                        }
                        break;
                    case WidthCalc.SrcWidthPerSrcHeight100:
                        {
                            // example, Courier 10-pitch 10pt, srcwidth 10pix, srcheight 12pix
                            // 10/12 = 0.833, IE CS font width is too narrow, needs to be about 120% of height
                            // if you are using auto size, you will get characters and not gap so much
                            fontTgt.WidthRatio = (fontWidth1Pix / fontHeight1Pix);
                        }
                        break;
                }
            }
            // The width adjust is applied to WidthRatio as well as to Width above.
            fontTgt.WidthRatio = fontTgt.WidthRatio * fontWidthAdjust;

            // calculate the position adjustments
            var posAdjustX0 = GetPropertyByRotation(data, "tgtposixadjust0", 0.0, fontSrc.Rotation);
            var posAdjustY0 = GetPropertyByRotation(data, "tgtposiyadjust0", 0.0, fontSrc.Rotation);
            var posAdjustXH = GetPropertyByRotation(data, "tgtposixadjusth", 0.0, fontSrc.Rotation);
            var posAdjustYH = GetPropertyByRotation(data, "tgtposiyadjusth", 0.0, fontSrc.Rotation);
            var posAdjustXW = GetPropertyByRotation(data, "tgtposixadjustw", 0.0, fontSrc.Rotation);
            var posAdjustYW = GetPropertyByRotation(data, "tgtposiyadjustw", 0.0, fontSrc.Rotation);
            
            // Here the height and width terms scale with the target height in millimetres and with
            // height times WidthRatio, rather than with the source factors as in the dot-matrix
            // path.
            var tgtDx = posAdjustX0 + posAdjustXH * fontTgt.Height + posAdjustXW * fontTgt.Height * fontTgt.WidthRatio;
            var tgtDy = posAdjustY0 + posAdjustYH * fontTgt.Height + posAdjustYW * fontTgt.Height * fontTgt.WidthRatio;

            fontTgt.PosiDx = tgtDx;
            fontTgt.PosiDy = tgtDy;

            // target font properties
            fontTgt.CharSet = data.GetProperty("tgtcharset", 0);
            fontTgt.PitchAndFamily = data.GetProperty("tgtpitchandfamily", 0);
            fontTgt.Bold = (data.GetProperty("tgtweight", 400) > 550);
            fontTgt.Italic = data.GetProperty("tgtitalic", false);
            fontTgt.Rotation = fontSrc.Rotation;

            return fontTgt;
        }

        public virtual DeviceData SelectFontByScore(DeviceFont fontSrc)
        {
            DeviceData dataSelected = null;
            // The entry with the lowest score wins. Ties keep the earlier entry, because only a
            // strictly lower score replaces the choice. An empty font list returns null.
            var dataList = GetAllData("fonts", "font", true);
            var dataSelectedScore = Double.MaxValue;
            foreach (var data in dataList)
            {
                var fontType = data.GetProperty<FontConversion>("fonttype", FontConversion.Vector);
                var dataScore = 0.0;
                // Vector entries score 0, so the first vector entry beats any dot-matrix entry
                // whose height does not match exactly.
                switch (fontType)
                {
                    case FontConversion.Dotmatrix:
                        var fontHeight1Pix = fontSrc.Height * fontSrc.YFactor;
                        var fontHeight2Pix = data.GetProperty("tgtheight", 1.0);
                        // A height mismatch is scored per pixel: a target taller than the source
                        // costs 20 per pixel and a shorter one costs 5. For a 20-pixel source, a
                        // 16-pixel entry scores 20 and a 24-pixel entry scores 80.
                        if (fontHeight2Pix > fontHeight1Pix)
                        {
                            // too small pix fits better, not worse
                            dataScore += (fontHeight2Pix - fontHeight1Pix) * 20.0;
                        }
                        else
                        {
                            // too big pix bit off of edges
                            dataScore += (fontHeight1Pix - fontHeight2Pix) * 5.0;
                        }
                        break;
                    case FontConversion.Vector:
                        break;
                }
                if (dataScore < dataSelectedScore)
                {
                    dataSelected = data;
                    dataSelectedScore = dataScore;
                }
            }
            return dataSelected;
        }

        public virtual DeviceFont ConvertFontDefault(DeviceFont fontSrc, DeviceData data)
        {
            DeviceFont fontTgt = new DeviceFont();
            fontTgt.FaceName = "Arial";
            // Height and width convert directly from the source font without its scale factors.
            // The face is fixed to Arial, while bold, italic and rotation are kept.
            fontTgt.Height = Context.PrinterConverter.VertPixelToMM(fontSrc.Height);
            fontTgt.Width = Context.PrinterConverter.HorzPixelToMM(fontSrc.Width);
            fontTgt.WidthRatio = 1.0;
            fontTgt.Bold = fontSrc.Bold;
            fontTgt.Italic = fontSrc.Italic;
            fontTgt.Rotation = fontSrc.Rotation;

            return fontTgt;
        }

        protected double GetPropertyByRotation(DeviceData data, string name, double defVal, int rotation)
        {
            // The default is four copies of defVal, one per rotation index. A rotation outside the
            // returned array, such as a negative one or one past a shorter list, falls back to the
            // first value.
            var values = data.GetProperty(name, new double[] { defVal, defVal, defVal, defVal }, true, true);
            if ((0<=rotation) && (rotation < values.Length))
            {
                return values[rotation];
            }
            return values[0];
        }
    }
}
