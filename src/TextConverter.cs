/*
 * Converts a text object from the source layout into an output Text with one string entry, then
 * adds it to the document's text collection. ConvertToUld sets the name and calls InitSettings,
 * which must run before the data-source step. InitSettings creates the string entry, converts the
 * font through FontConversion, shifts the position and picks colors and alignment. Many overridden
 * properties read source fields or build file paths from the configured source directories.
 * ConvertedData, ConvertedVariableName and HasVariableObject read the first string entry, which
 * InitSettings adds.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using Converter;
using static LvConverter.LvConstants;
using static LvConverter.LvObjects;
using Size = System.Drawing.Size;
using Text = Converter.Text;
using Point = System.Windows.Point;

namespace LvConverter
{
    public class TextConverter : ObjectWithDSConverter
    {
        /// <summary>
        /// The source text is stored as LvObject after the base constructor runs, and the new Text
        /// becomes UldObject through the UldText setter.
        /// </summary>
        public TextConverter(ConversionContext context, Text_Object lvText, LvObjects.Object lvObj) : base(context, lvObj)
        {
            LvObject = lvText;
            UldText = new Text();
        }

        public LvObjects.Text_Object LvText => (Text_Object)LvObject;
        public Text UldText { get => (Text)UldObject; set => UldObject = value; }
        public float DlFontPtSizeCorrected { get; set; }
        public override void ConvertToUld()
        {
            base.ConvertToUld();

            UldText.Name = LvText.object_name;

            // InitSettings creates Strings[0], which ProcessDataSource reaches through
            // ConvertedData and ConvertedVariableName, so this order is kept.
            InitSettings();

            ProcessDataSource();

            // The document's text collection is created on first use, so the first converted text
            // also creates the list.
            if (Context.Document.Objects.Texts == null)
            {
                Context.Document.Objects.Texts = new TextCollection();
            }

            Context.Document.Objects.Texts.Add(UldText);
        }

        protected override void InitSettings()
        {
            base.InitSettings();
            UldText.ShapeSettings.IsPrintable = IsPrintable;
            if (!IsPrintable)
            {
                // A text that is not printable gets a fore color of "0,0,0" in its shape settings.
                UldText.ShapeSettings.ForeColor = "0,0,0";
            }
            UldText.ShapeSettings.Rotation = Geometry.LvOrientationToCSRotation(LvText.orientation);
            UldText.Location.AnchorPoint = Geometry.LvAnchrorPointToCSRotation(LvText.orientation);
            if (UldText.Strings == null)
            {
                UldText.Strings = new List<global::Converter.String>();
            }

            UldText.Strings.Add(new global::Converter.String());
            UldText.Strings[0].Font = new global::Converter.Font();
            UldText.Strings[0].Font.Charset = LvText.CharSet;
            // A fixed data source is treated as image text, and no sample string is fetched for
            // it.
            bool imageText = TypeDataSource == LvConstants.LvObjectsDatasources.FIXEDDATASOURCE;

            if (Context.PrinterConverter.LvPrinterType == LvPrinterType.Extended)
            {
                UldText.UseFontWidthRecalculation = true;
            }
            if (!imageText)
            {
                UldText.SampleStr = Context.Loader.GetSampleString(LvText);
            }
            int designWidthPercent = CalculateUpdWidthRatioForText();

            // The width percent passed here comes from CalculateUpdWidthRatioForText, and the
            // rotation was set just above, so it is already in the output form.
            FontConversion fontConversion = new FontConversion(Context)
            {
                DlFontName = LvText.DL_FontName,
                FontHeight = LvText.font_height,
                FontWidth = LvText.font_width,
                DlFontStyle = LvText.DL_font_style,
                FontChoice = LvText.font_choice,
                XFactor = LvText.xfactor,
                YFactor = LvText.yfactor,
                Rotation = UldText.ShapeSettings.Rotation,
                DlFontPtSize = LvText.DL_font_ptsize,
                TTFWidthPercent = designWidthPercent,
                DlFontPtSizeCorrected = DlFontPtSizeCorrected,
                Text = LvTextData
            };
            fontConversion.ConvertFont(ref UldText.Strings[0].Font);
            // CorrectXCoordinateIfNeeded replaces X and Y for printer fonts before the font
            // conversion's adjustments are added, so the adjustments apply on top of the corrected
            // point.
            CorrectXCoordinateIfNeeded();
            UldText.Location.X += fontConversion.PosiXAdjust;
            UldText.Location.Y += fontConversion.PosiYAdjust;
            // The warning needs all four conditions: a TrueType font choice, a non-empty font
            // name, a width percent other than 100, and the option enabled.
            if (Context.Loader.IsTrueTypeFont(LvText.font_choice) &&
                    !string.IsNullOrEmpty(LvText.DL_FontName) && LvText.ttfWidthPercent != 100 && Context.Options.AdvancedOptions.WarningOnDesignDifferences)
            {
                Context.Report.AddMessage(MessageSeverity.Warning, MessageID.TTFWidthPercentConversionInaccuracy);
            }
            // When reverse is 1, the string's colors are swapped: its fore color takes
            // ShapeSettings.BackColor and its back color takes ShapeSettings.ForeColor.
            if (LvText.reverse == 1)
            {
                UldText.Strings[0].ForeColor = ShapeSettings.BackColor;
                UldText.Strings[0].BackColor = ShapeSettings.ForeColor;
            }
            else
            {
                UldText.Strings[0].ForeColor = ShapeSettings.ForeColor;
                UldText.Strings[0].BackColor = ShapeSettings.BackColor;
            }
            // Justification values outside 0 to 3 fall back to 0, so a value of 5 or -1 gives the
            // first alignment.
            UldText.Alignment = (Text.EnumAlignment)(LvText.justification < 0 || LvText.justification > 3 ? 0 : LvText.justification);
            // Position is recalculated from justification and orientation only when the data
            // source is not fixed.
            if (TypeDataSource != LvObjectsDatasources.FIXEDDATASOURCE)
            {
                CalculateLocation(LvText.justification, LvText.orientation);
            }
        }

        /// <summary>
        /// Returns ttfWidthPercent unchanged unless the printer type is Native and the font is
        /// TrueType. In that case a copy of the text is measured at 100 percent and the original at
        /// its own percent, and the ratio becomes the result. For example, widths of 150 and 200
        /// give 100 * 150 / 200 = 75.
        /// </summary>
        private int CalculateUpdWidthRatioForText()
        {
            int widthPercent = LvText.ttfWidthPercent;
            if (Context.PrinterConverter.LvPrinterType == LvPrinterType.Native && Context.Loader.IsTrueTypeFont(LvText.font_choice))
            {
                Text_Object tempText = Text_Object.CopyObject(LvText);
                tempText.ttfWidthPercent = 100;
                System.Windows.Size widthBitMap = Context.Loader.GetTextBitmapSize(tempText);
                System.Windows.Size orgWidthBitMap = Context.Loader.GetTextBitmapSize(LvText);
                widthPercent = (int)((100 * orgWidthBitMap.Width) / widthBitMap.Width);
                // A stored percent of exactly 100 always yields 100, whatever ratio the two
                // measurements gave.
                if (LvText.ttfWidthPercent == 100)
                {
                    widthPercent = 100;
                }
            }

            return widthPercent;
        }

        /// <summary>
        /// Only printer fonts, not TrueType ones, get a recalculated position from
        /// FontConversion.GetUpdatedPositionForExtendedFont, which uses the font height, yfactor
        /// and rotation.
        /// </summary>
        private void CorrectXCoordinateIfNeeded()
        {
            if (!Context.Loader.IsTrueTypeFont(LvText.font_choice))
            {
                string fontName = string.Empty;
                string[] printerFonts = Context.Loader.ObtainPrinterFontsList();
                // The font name stays empty when the printer font list is empty or font_choice is
                // past its end.
                if (printerFonts.Length != 0 && printerFonts.Length > LvText.font_choice)
                {
                    fontName = printerFonts[LvText.font_choice];
                }

                System.Drawing.Point xyResult = FontConversion.GetUpdatedPositionForExtendedFont(
                Context,
                new System.Drawing.Point(UldText.Location.X, UldText.Location.Y),
                LvText.DL_FontName,
                fontName,
                LvText.font_height,
                LvText.yfactor,
                UldText.ShapeSettings.Rotation);

                UldText.Location.X = xyResult.X;
                UldText.Location.Y = xyResult.Y;
            }
        }

        #region Properties

        public override bool UseAmPm => LvText.timeClockCycle == 0;
        public override bool IsRepeatPrompt => LvText.RepeatPrompt != 0;

        /// <summary>
        /// Pick-list texts are never incrementable, even with a non-zero increment.
        /// </summary>
        public override bool IsIncrementable => LvText.increment != 0 && TypeDataSource != LvConstants.LvObjectsDatasources.PICKLIST;

        /// <summary>
        /// Checks the disk on each read, so the result follows whether the accumulator file exists
        /// at that moment.
        /// </summary>
        public override bool IsAccumLogging => System.IO.File.Exists(AccumulatorFileToUpdate);

        public override CounterSettings IncrementSettings(string incrData)
        {
            CounterSettings counterSettings = new CounterSettings();
            ProcessIncrementSettings(counterSettings, incrData, LvText.increment.ToString(), LvText.increment_frequency);
            return counterSettings;
        }

        public override int MaxDataLength
        {
            // When a string length is defined or leading zeros are set, the larger of
            // minimum_width and max_strlen wins; for example 6 and 4 give 6. Otherwise the larger
            // of the base value and max_strlen is used.
            get { return IsStrLengthDefined || LeedingZerosCount != 0 ? Math.Max(LeedingZerosCount, LvText.max_strlen) : Math.Max(base.MaxDataLength, LvText.max_strlen); }
        }

        public override bool IsLogging => LvText.log == 1;

        public override short LeedingZerosCount => LvText.minimum_width;

        /// <summary>
        /// Reads the variable name of Strings[0], so it is true only after a variable name has been
        /// assigned there.
        /// </summary>
        public override bool HasVariableObject => !string.IsNullOrEmpty(ConvertedVariableName);

        public override string ObjectName => LvText.object_name;

        public override bool IsPrintable => LvText.phantom != 1;

        public override LvConstants.LvObjectsDatasources TypeDataSource => (LvConstants.LvObjectsDatasources)LvText.datasource;

        public override bool ClearAfterPrint => LvText.clear_after_print == 1;

        public override bool UseDataDictionary => LvText.UseDD == 1;

        public override string DataDictionaryFile => Path.Combine(Context.Options.SourceDirectories.DataDictionaryPath, LvText.DDFile);

        public override string DataDictionaryField => LvText.DDField;

        public override string Prompt => LvText.prompt;

        public override string LvTextData => LvText.text_string;

        public override string ConvertedData
        {
            get => UldText.Strings[0].Data;
            set => UldText.Strings[0].Data = value;
        }

        public override string ConvertedVariableName
        {
            get => UldText.Strings[0].VariableName;
            set => UldText.Strings[0].VariableName = value;
        }

        public override DBData_Object DatabaseSettings => LvText.stDb;

        public override int DateFormat => LvText.date_fmt;

        public override string DateOffset => LvText.date_offset;

        /// <summary>
        /// The date format, serial and shift code files share one base name and differ only by
        /// extension and directory: .dft and .sft go in the miscellaneous path, and .srl in the
        /// accumulator and serial path.
        /// </summary>
        public override string CustomDateFileName => Path.Combine(Context.Options.SourceDirectories.MiscellaneousFilePath, LvText.SerilaFileNameWithoutExtension + ".dft");

        public override bool IsDeviceDateFormat => LvText.datasource2 == 1;

        public override int TimeFormat => LvText.time_fmt;

        public override string TimeOffset => LvText.date_offset;

        public override int OffsetUnitType => LvText.dateORtime_offset_unit_type;

        /// <summary>
        /// LinkedExpression and LvTextData both return text_string.
        /// </summary>
        public override string LinkedExpression => LvText.text_string;
        public override string SerialFileName => Path.Combine(Context.Options.SourceDirectories.AccumSerialFilePath, LvText.SerilaFileNameWithoutExtension + ".srl");

        public override string ShiftCodeFileName => Path.Combine(Context.Options.SourceDirectories.MiscellaneousFilePath, LvText.SerilaFileNameWithoutExtension + ".sft");
        public override string AccumulatorFileOfDataSource => Path.Combine(Context.Options.SourceDirectories.AccumSerialFilePath, Context.Loader.GetAcmFileName(BaseObject) + ".acm");

        public override string AccumulatorFileToUpdate => AccumulatorFileToUpdateFullPathName(LvText.AccumaulatorFileNameForUpdate);

        /// <summary>
        /// Unlike the other file properties, the pick-list name is returned bare, with no directory
        /// or extension added.
        /// </summary>
        public override string PickListFileName => LvText.SerilaFileNameWithoutExtension;

        public override string CommWatchFileName => Context.Loader.GetComWatchFileName(BaseObject);

        public override string CustomSpacing => LvText.spacing_template;

        public override bool IsFieldRequired => LvText.required == 1;

        public override bool IsFullLengthOfRequiredField => LvText.must_fill == 1;

        /// <summary>
        /// Picks the corner of the source bounding box that matches the orientation: (x1,y1) at 0,
        /// (x2,y1) at 90, (x2,y2) at 180 and (x1,y2) at 270. Any other orientation value leaves the
        /// point at (0,0).
        /// </summary>
        protected override Point LvObjectStartPosition
        {
            get
            {
                Point point = new Point();
                switch (LvText.orientation)
                {
                    case (int)LvConstants.EnumRotation.Row0:
                        point.X = BaseObject.x1;
                        point.Y = BaseObject.y1;
                        break;

                    case (int)LvConstants.EnumRotation.Row90:
                        point.X = BaseObject.x2;
                        point.Y = BaseObject.y1;
                        break;

                    case (int)LvConstants.EnumRotation.Row270:
                        point.X = BaseObject.x1;
                        point.Y = BaseObject.y2;
                        break;

                    case (int)LvConstants.EnumRotation.Row180:
                        point.X = BaseObject.x2;
                        point.Y = BaseObject.y2;
                        break;
                }
                return point;
            }
        }

        #endregion
    }
}
