/*
 * Turns a LabelView paragraph into a multi-line text object and adds it to the document's text
 * collection. ConvertToUld runs the steps in a fixed order: InitSettings reads the paragraph's
 * file through the loader, fills UldParagraph.Strings and decides NeedDatasourceProcessing.
 * ConvertFont then gives each string a font, and ConvertExtraSettings reads the first string's
 * font to set line spacing. In high-WYSIWYG mode, a fixed source whose file exists is stored as a
 * local variable holding the text with tabs turned into line breaks. Every other case keeps an
 * empty string whose data and variable are supplied by the shared data-source processing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using Microsoft.Win32;
using Converter;
using static LvConverter.LvObjects;
using static LvConverter.LvConstants;

namespace LvConverter
{
    public class ParagraphConverter : ObjectWithDSConverter
    {
        #region Properties and Fields

        /// <summary>
        /// Set only by ParseParagraphToStrings. Until then it is false, so ConvertedData and
        /// ConvertedVariableName read as empty and ignore writes.
        /// </summary>
        protected bool NeedDatasourceProcessing { get; set; }
        protected int ParagraphCharsCount { get; set; }

        private int _fontHeight;
        private int _dlFontPtSize;

        protected int MaxDataSizeForDataFromFile { get { return 10000; } }

        /// <summary>
        /// Default count of chars in paragraph for data source = from file and design like for Stretch text (i.e. several strings)
        /// </summary>
        protected static int ParagraphDefCharsCount { get { return 5000; } }

        /// <summary>
        /// A fixed source allows one extra char per line and one extra line. For example, 20 chars
        /// per line and 3 lines give 21*4 = 84 when fixed and 60 otherwise.
        /// </summary>
        protected int ParagraphCharsFromLV
        {
            get
            {
                return IsDataSourceFixed ? ((LvParagraph.chars_per_line + 1) * (LvParagraph.max_lines + 1)) :
                    LvParagraph.chars_per_line * LvParagraph.max_lines;
            }
        }

        /// <summary>
        /// With a length or leading-zero count defined, the limit is the larger of the zero count
        /// and the design size. Otherwise it is at least the 5000-char default.
        /// </summary>
        public override int MaxDataLength
        {
            get
            {
                if (IsStrLengthDefined || LeedingZerosCount != 0)
                {
                    return Math.Max(LeedingZerosCount, ParagraphCharsFromLV);
                }
                else
                {
                    // If Strlen is undefined, the default string length is used.
                    return Math.Max(ParagraphDefCharsCount, LvParagraph.max_strlen);
                }
            }
        }

        public override LvObjectsDatasources TypeDataSource { get { return (LvObjectsDatasources)LvParagraph.datasource; } }

        public override bool HasVariableObject { get { return !string.IsNullOrEmpty(ConvertedVariableName); } }

        public override string ObjectName { get { return LvParagraph.object_name; } }

        public override bool ClearAfterPrint { get { return false; } }

        public override string Prompt { get { return LvParagraph.prompt; } }

        public override string ConvertedData
        {
            // Both accessors act on the first string, which ParseParagraphToStrings adds. They are
            // only used when that string is not holding a local variable.
            get { return NeedDatasourceProcessing ? UldParagraph.Strings[0].Data : string.Empty; }
            set { if (NeedDatasourceProcessing) UldParagraph.Strings[0].Data = value; }
        }

        public override string ConvertedVariableName
        {
            get { return NeedDatasourceProcessing ? UldParagraph.Strings[0].VariableName : string.Empty; }
            set { if (NeedDatasourceProcessing) UldParagraph.Strings[0].VariableName = value; }
        }

        public override DBData_Object DatabaseSettings { get { return LvParagraph.stDb; } }

        public override string LvTextData
        {
            get
            {
                // For a when-printed source, the normalized text kept by ParseParagraphToStrings
                // replaces the raw text_string once it exists.
                string result = LvParagraph.text_string;

                if (IsDataSourceWhenPrinted && !string.IsNullOrEmpty(_wpParData))
                    result = _wpParData;

                return result;
            }
        }

        protected override System.Windows.Point LvObjectStartPosition
        {
            get
            {
                System.Windows.Point position = new System.Windows.Point();

                // NORMAL and ROT90 use the stored point as is. ROT180 moves X, and ROT270 moves Y,
                // by the box height less the scaled font height converted from pixels to
                // hundredths of an inch.
                switch (LvParagraph.orientation)
                {
                    case LvConstants.LvShapeOrientation.NORMAL:
                    case LvConstants.LvShapeOrientation.ROT90:
                        position.X = LvParagraph.x;
                        position.Y = LvParagraph.y;
                        break;
                    case LvConstants.LvShapeOrientation.ROT180:
                        position.X = LvParagraph.x + LvParagraph.box_height - (int)Context.PrinterConverter.HorzPixelToHundredthsOfInch(LvParagraph.font_height * LvParagraph.yfactor);
                        position.Y = LvParagraph.y;
                        break;
                    case LvConstants.LvShapeOrientation.ROT270:
                        position.X = LvParagraph.x;
                        position.Y = LvParagraph.y + LvParagraph.box_height - (int)Context.PrinterConverter.VertPixelToHundredthsOfInch(LvParagraph.font_height * LvParagraph.yfactor);
                        break;
                }

                return position;
            }
        }

        public bool IsStretchToFit
        {
            get { return LvParagraph.stretch_to_fit == 1; }
        }

        #endregion 
        // End of Properties and Fields

        #region Methods

         // Returns max chars adjusted bigger if necessary for stretch line
        protected int GetParagraphCharsCount(string parString)
        {
            // An empty text falls back to the 5000-char default.
            if (string.IsNullOrEmpty(parString))
                return ParagraphDefCharsCount;

            string normParString = parString.Replace("\t", "");
            // In high-WYSIWYG mode, each tab except a trailing one adds 3 chars, so it counts as
            // the four-char escaped separator GetNormalizedParagraphString writes. "ab\tcd\t"
            // gives 6 + 1*3 = 9; otherwise tabs are dropped, giving 4.
            int length = (Context.Options.AdvancedOptions.ParaghraphHighWysiwyg) ?
                           parString.Length + (parString.Length - normParString.Length - (parString.EndsWith("\t") ? 1 : 0)) * 3 : normParString.Length;

            // Stretch-to-fit paragraphs never get less than the default count.
            if (IsStretchToFit)
                length = Math.Max(length, ParagraphDefCharsCount);

            return length;
        }

        /// <summary>
        /// Removes extra '\r\n' and '\t* string element
        /// </summary>
        protected string GetNormalizedParagraphString(string parString)
        {
            // count enough strings to parse.
            int pieceCount = 1 + parString.Count(c => c == '\t');

            // The piece limit equals the number of pieces, so every tab splits the text.
            string[] strs = parString.Split(new[] { '\t' }, pieceCount);
            GetSampleStringIfNeeded(strs);

            string normalParStr = string.Empty;
            int counter = 0;

            // Pieces are joined with the escaped text \r\n, not real line breaks. With
            // ParagraphCharsCount 10 and pieces "abcd", "efgh", "ij", the result is abcd\r\nefgh.
            foreach (string strEl in strs)
            {
                counter++;

                string parElStr = strEl;
                bool isLastParEl = (counter == strs.Length);

                // Drops one trailing asterisk from each piece.
                if (parElStr.EndsWith("*"))
                    parElStr = parElStr.Remove(parElStr.Length - 1);

                if (!isLastParEl)
                {
                    if (IsStretchToFit)
                    {
                        normalParStr += string.Format("{0}\\r\\n", parElStr);
                    }
                    else
                    {
                        // Without stretch-to-fit, a piece that would push the running text to the
                        // limit is appended without a separator, and the rest of the text is
                        // dropped.
                        if (normalParStr.Length + parElStr.Length + "\r\n".Length < ParagraphCharsCount)
                        {
                            normalParStr += string.Format("{0}\\r\\n", parElStr);
                        }
                        else
                        {
                            normalParStr += parElStr;
                            break;
                        }
                    }
                }
                else
                {
                    normalParStr += parElStr;
                }
            }

            return GetFinalParseResult(normalParStr);
        }

        /// <summary>
        /// Without stretch-to-fit, keeps the longest piece (the first one on ties) as the sample
        /// string that ConvertFont hands to width recalculation.
        /// </summary>
        private void GetSampleStringIfNeeded(string[] parStrs)
        {
            if (!IsStretchToFit)
            {
                string sampleStr = parStrs[0];
                foreach (string parStr in parStrs)
                {
                    if (parStr.Length > sampleStr.Length)
                        sampleStr = parStr;
                }

                _parSampleString = sampleStr;
            }
        }

        private string GetFinalParseResult(string finalParStr)
        {
            string res = finalParStr;

            // Strips a single trailing escaped separator, which is left when the last piece was
            // empty or only an asterisk.
            if (finalParStr.EndsWith("\\r\\n"))
            {
                int separatorIndex = finalParStr.LastIndexOf("\\r\\n");
                res = finalParStr.Remove(separatorIndex);
            }

            return res;
        }

        #region Data getting methods

        /// <summary>
        /// Gets data from file and recalculates char counts
        /// </summary>
        public override void ProcessFixedDataSource()
        {
            string filePath = string.Empty;

            // A LvTextData that is not an existing file is looked up under the text file
            // directory. Path.Combine returns the second part alone when it is rooted.
            if (!File.Exists(LvTextData))
                filePath += Context.Options.SourceDirectories.TextFilePath;

            filePath = Path.Combine(filePath, LvTextData);

            FreeVariable fv = new FreeVariable(Context, ObjectName);
            // Stretch-to-fit uses the 5000 default. Otherwise the limit is the larger of the
            // parsed char count and the design size.
            fv.VariableSettings.Output.MaxLength = (IsStretchToFit)
                ? ParagraphDefCharsCount
                : (ParagraphCharsCount < ParagraphCharsFromLV) ? ParagraphCharsFromLV : ParagraphCharsCount;

            if (!IsStretchToFit && Context.Options.AdvancedOptions.WarningOnDesignDifferences)
            {
                Context.Report.AddMessage(MessageSeverity.Warning, MessageID.ParagraphWarning);
            }

            // The variable created from the file becomes the first string's variable name, because
            // NeedDatasourceProcessing is true on this path.
            ConvertedVariableName = fv.CreateFromFile(filePath);
        }
        #endregion

        #endregion
        // End of Methods

        #region Converter
        #region Data members

        

        private string _parSampleString;
        private string _wpParData = string.Empty;

        #endregion
        // End of Data members

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="context">Context of conversion.</param>
        /// <param name="lvParagraph">LabelView paragraph.</param>
        public ParagraphConverter(ConversionContext context, Paragraph_Object lvParagraph, LvObjects.Object lvObj)
            : base(context, lvObj)
        {
            LvObject = lvParagraph;
            UldParagraph = new global::Converter.Text();
        }

        #endregion
        // End of Constructors

        #region Properties

        /// <summary>
        /// Gets paragraph object in LabelView format.
        /// </summary>
        public Paragraph_Object LvParagraph
        {
            get
            {
                return (Paragraph_Object)LvObject;
            }
        }
        
        /// <summary>
        /// Gets or sets paragraph object in CodeSoftware format.
        /// </summary>
        public Text UldParagraph
        {
            get
            {
                return (Text)UldObject;
            }
            set
            {
                UldObject = value;
            }
        }

        #endregion
        // End of Properties

        #region Methods

        public override void ConvertToUld()
        {
            // InitSettings must run first: it fills Strings and the font members that ConvertFont
            // and ConvertExtraSettings read.
            base.ConvertToUld();

            InitSettings();
            ConvertFont();
            ConvertExtraSettings();

            if (NeedDatasourceProcessing)
            {
                ProcessDataSource();

                // A non-fixed source is wrapped in a linked formula that passes the variable twice
                // to FileToData, with a 10000-char limit.
                if (!IsDataSourceFixed)
                {
                    FormulaVariable fv = new FormulaVariable(Context, UldParagraph.Name, true);
                    fv.VariableSettings.Output.MaxLength = ParagraphCharsCount;
                    UldParagraph.Strings[0].VariableName = fv.CreateLinked(string.Format("FileToData({0}, {1}, {2})",
                                                                                          UldParagraph.Strings[0].VariableName,
                                                                                          UldParagraph.Strings[0].VariableName,
                                                                                          MaxDataSizeForDataFromFile));
                }
            }

            CheckForCorrectDataLength();

            // Adds paragraph in collection of texts.
            if (Context.Document.Objects.Texts == null)
                Context.Document.Objects.Texts = new TextCollection();
            Context.Document.Objects.Texts.Add(UldParagraph);
        }
        
        private void CheckForCorrectDataLength()
        {
          // Warns in every case except a local-variable paragraph built in high-WYSIWYG mode from
          // a fixed source.
          if (NeedDatasourceProcessing || !Context.Options.AdvancedOptions.ParaghraphHighWysiwyg || !IsDataSourceFixed)
              Context.Report.AddMessage(MessageSeverity.Warning, MessageID.ParagraphOutputLengthDifferent);
        }
        
        /// <summary>
        /// Inits common settings for paragraph.
        /// </summary>
        protected override void InitSettings()
        {
            base.InitSettings();
                        
            UldParagraph.Name = LvParagraph.object_name;
            UldParagraph.Alignment = (Text.EnumAlignment)(LvParagraph.justification);
            UldParagraph.IsWordWrap = LvParagraph.word_wrap == 1;
            UldParagraph.IsWordHyphenation = false;
            UldParagraph.MinWidth = 100;
            UldParagraph.LineCount = LvParagraph.max_lines;
            UldParagraph.IsParagraph = true;
            // Fit-to-frame is used whenever the high-WYSIWYG path does not apply, and that choice
            // is reported as a font-size difference.
            UldParagraph.IsFitToFrame = !Context.Options.AdvancedOptions.ParaghraphHighWysiwyg || !IsDataSourceFixed;
            if (UldParagraph.IsFitToFrame)
            {
                Context.Report.AddMessage(MessageSeverity.Warning, MessageID.ParagraphFontSizeDifferent);
            }
            UldParagraph.ShapeSettings.Rotation = Geometry.LvOrientationToCSRotation(LvParagraph.orientation);

            // Runs before ParseParagraphToStrings, so the location offsets use the size before it
            // is swapped for orientations 1 and 2.
            ConvertParagraphAnchorPointAndLocation();

            ParseParagraphToStrings();
        }

        /// <summary>
        /// Sets anchor point and location of the paragraph depending on its orientation.
        /// </summary>
        private void ConvertParagraphAnchorPointAndLocation()
        {
            // Orientations 2 and 3 keep a bottom-left anchor and shift the location by the width,
            // and for 3 also by the height. Other values leave the anchor unchanged.
            switch (LvParagraph.orientation)
            {
                case 0:
                    UldParagraph.Location.AnchorPoint = Location.EnumAnchor.BottomLeft;
                    break;
                case 1:
                    UldParagraph.Location.AnchorPoint = Location.EnumAnchor.BottomRight;
                    break;
                case 2:
                    UldParagraph.Location.AnchorPoint = Location.EnumAnchor.BottomLeft;
                    UldParagraph.Location.X += UldParagraph.Size.Width;
                    break;
                case 3:
                    UldParagraph.Location.AnchorPoint = Location.EnumAnchor.BottomLeft;
                    UldParagraph.Location.X += UldParagraph.Size.Width;
                    UldParagraph.Location.Y += UldParagraph.Size.Height;
                    break;
            }
        }

        /// <summary>
        /// Splits paragraph text into strings. Result saves in UldParagraph.Strings.
        /// </summary>
        private void ParseParagraphToStrings()
        {
            string parToParse = string.Empty;
            // Starting char limit, which a found file replaces with a count taken from its
            // contents.
            ParagraphCharsCount = (IsStretchToFit) ? ParagraphDefCharsCount : ParagraphCharsFromLV;

            string parPath = Path.Combine(Context.Options.SourceDirectories.TextFilePath, LvParagraph.text_string);

            bool parFileExist = File.Exists(parPath);

            if (IsDataSourceFixed || IsDataSourceWhenPrinted)
            {
                if (parFileExist)
                {
                    int fontHeight;
                    int dlFontPtSize;
                    bool isParagraph = true;

                    // The first loader call (true) returns the text to parse. Its trailing tab is
                    // removed so no empty last piece follows.
                    parToParse = Context.Loader.GetParagraphStrings(LvParagraph, parPath, true, out fontHeight,
                                                                    out dlFontPtSize, out isParagraph);

                    if (parToParse.EndsWith("\t"))
                        parToParse = parToParse.Remove(parToParse.Length - 1); // remove last '\t'

                    // The second call (false) supplies the string used for the char count. Its
                    // font height and point size outputs are the ones kept for font conversion.
                    ParagraphCharsCount = GetParagraphCharsCount(Context.Loader.GetParagraphStrings(LvParagraph, parPath, false,
                                                                                                    out fontHeight,
                                                                                                    out dlFontPtSize,
                                                                                                    out isParagraph));

                    _fontHeight = fontHeight;
                    _dlFontPtSize = dlFontPtSize;
                }
                else
                {
                    // A missing file is an error only for the high-WYSIWYG, non-when-printed case.
                    // A when-printed source gets a warning only when the path is rooted.
                    if (Context.Options.AdvancedOptions.ParaghraphHighWysiwyg && !IsDataSourceWhenPrinted)
                        Context.Report.AddMessage(MessageSeverity.Error, MessageID.DataSourceFileNotFound, parPath);

                    if (IsDataSourceWhenPrinted && Path.IsPathRooted(parPath))
                        Context.Report.AddMessage(MessageSeverity.Warning, MessageID.ParagraphWPTempFileDoesNotExist, parPath);
                }
            }

            // In high-WYSIWYG mode a fixed source whose file was found keeps the lines the engine
            // broke it into, in a local variable.
            if (Context.Options.AdvancedOptions.ParaghraphHighWysiwyg && TypeDataSource == LvObjectsDatasources.FIXEDDATASOURCE &&
                 parFileExist)
            {
                // The local variable's length limit is the char count computed from the file.
                FreeVariable localVariable = new FreeVariable(Context, UldParagraph.Name);
                localVariable.VariableSettings.Output.MaxLength = ParagraphCharsCount;

                UldParagraph.Strings.Add(new global::Converter.String() { BackColor = ShapeSettings.BackColor, ForeColor = ShapeSettings.ForeColor,
                                                                  Data = string.Empty, VariableName = localVariable.CreateFreeLocal(GetNormalizedParagraphString(parToParse)) });

                // The text already has its line breaks, so word wrap is turned off and no
                // data-source processing follows.
                UldParagraph.IsWordWrap = false;
                NeedDatasourceProcessing = false;
            }
            else
            {
                UldParagraph.Strings.Add(new global::Converter.String() { BackColor = ShapeSettings.BackColor, ForeColor = ShapeSettings.ForeColor });
                NeedDatasourceProcessing = true;

                // For when-printed sources the normalized text becomes the default that LvTextData
                // returns.
                if (IsDataSourceWhenPrinted && !string.IsNullOrEmpty(parToParse))
                    _wpParData = GetNormalizedParagraphString(parToParse);

                Context.Report.AddMessage(MessageSeverity.Warning, MessageID.ParagraphWarning);
            }
            
            //swap width and height for rotated paragraph
            if (LvParagraph.orientation == 1 || LvParagraph.orientation == 2 ||(IsStretchToFit &&(LvParagraph.orientation == 1 || LvParagraph.orientation == 2)))
            {
                // Orientations 1 and 2 swap the frame's width and height.
                int buffer = UldParagraph.Size.Width;
                UldParagraph.Size.Width = UldParagraph.Size.Height;
                UldParagraph.Size.Height = buffer;
            }           
        }

        #region Font conversion
        private bool UseFontHeightMember
        {
            // The loader-returned height and point size replace the design values only for
            // stretch-to-fit fixed paragraphs where the loader reported a positive height.
            get { return IsStretchToFit && IsDataSourceFixed && _fontHeight > 0; }
        }

        /// <summary>
        /// Converts font (extension for UldObject.SetFontProperties).
        /// </summary>
        private void ConvertFont()
        {
            try
            {
                int posiXAdjust = 0;
                int posiYAdjust = 0;

                // Width recalculation and the longest-line sample apply only to extended or native
                // printers in high-WYSIWYG mode with a fixed source.
                if (IsDevicePrinter && IsDataSourceFixed && Context.Options.AdvancedOptions.ParaghraphHighWysiwyg)
                {
                    UldParagraph.UseFontWidthRecalculation = true; // used for font_choice 0 and non-TTF and non-vectorized
                    if (!string.IsNullOrEmpty(_parSampleString))
                        UldParagraph.SampleStr = _parSampleString;
                }

                foreach (global::Converter.String uStr in UldParagraph.Strings)
                {
                    uStr.Font = new global::Converter.Font();
                    FontConversion conversion = new FontConversion(Context)
                    {
                        DlFontName = LvParagraph.DL_FontName,
                        FontHeight = UseFontHeightMember ? (short)_fontHeight : LvParagraph.font_height,
                        FontWidth = LvParagraph.font_width,
                        DlFontStyle = LvParagraph.DL_font_style,
                        FontChoice = LvParagraph.font_choice,
                        XFactor = LvParagraph.xfactor,
                        YFactor = LvParagraph.yfactor,
                        DlFontPtSize = UseFontHeightMember ? (short)_dlFontPtSize : LvParagraph.DL_font_ptsize
                    };

                    // Each string receives a fresh font built from the paragraph's font fields.
                    conversion.ConvertFont(ref uStr.Font);

                    if (UldParagraph.UseFontWidthRecalculation)
                    {
                        // for some reason it needs to know the font is TTF or not 
                        uStr.Font.IsVectorFont = Context.Loader.IsVectorFont(LvParagraph.font_choice);
                    }

                    // The first nonzero X and Y adjustments reported by any string's font
                    // conversion are added once to the paragraph location.
                    if (posiXAdjust == 0)
                    {
                        posiXAdjust = conversion.PosiXAdjust;
                    }
                    if (posiYAdjust == 0)
                    {
                        posiYAdjust = conversion.PosiYAdjust;
                    }
                }

                UldParagraph.Location.X = UldParagraph.Location.X + posiXAdjust;
                UldParagraph.Location.Y = UldParagraph.Location.Y + posiYAdjust;
            }
            catch (Exception oEx)
            {
                // A failure is reported to the conversion report and not rethrown, so the
                // conversion continues with whatever fonts were set.
                Context.Report.ProcessException(oEx, MessageSeverity.Error, MessageID.FontConvertGeneralFailure, oEx.Message);
            }
        }

        private bool IsDevicePrinter
        {
            get { return (Context.PrinterConverter.LvPrinterType == LvPrinterType.Extended ||
                          Context.PrinterConverter.LvPrinterType == LvPrinterType.Native); }
        }
        #endregion

        /// <summary>
        /// Converts extra settings (line spacing).
        /// </summary>
        protected void ConvertExtraSettings()
        {
            // default spacing factor = 1 (no ratio) - usually this ratio  = 1 + (internal leading/fontheight) for TTF
            
            bool isTTF = Context.Loader.IsTrueTypeFont(LvParagraph.font_choice);
            bool isVector = Context.Loader.IsVectorFont(LvParagraph.font_choice);
            // Scaled font height. It is also the fallback for fontHLfactor when there are no
            // strings.
            double heightVal = (UseFontHeightMember ? (short)_fontHeight : LvParagraph.font_height) * LvParagraph.yfactor;

            double fontHLfactor = heightVal;
            double factor;// new line factor

            double ttfInternalLeadingRatio = 0d;

            if (isTTF) // check for internal leading sent in DL driver and try to match with CS 
            {
                System.Drawing.FontStyle fontStyle = FontConversion.GetFontStyle(LvParagraph.DL_FontName, LvParagraph.DL_font_style);

                short pointSize = UseFontHeightMember ? (short) _dlFontPtSize : LvParagraph.DL_font_ptsize;

                TEXTMETRIC textMetricFromDL = FontConversion.GetLvFontTextMetric(LvParagraph.DL_FontName, pointSize, fontStyle);
                
                int iInternalLeading = textMetricFromDL.tmInternalLeading;
                int iAbsoluteLineheight = textMetricFromDL.tmAscent + textMetricFromDL.tmDescent;// this is total lineheight

                // Internal leading as a share of ascent plus descent, plus 0.05. For example, 3/30
                // gives 0.15.
                ttfInternalLeadingRatio = ((double)iInternalLeading)/((double)iAbsoluteLineheight) + 0.05;
            }

            // TrueType and vector fonts get 1 plus that ratio, or 1.12 when no ratio was measured.
            // Other fonts get 1.
            double factorC = (isTTF || isVector) ? 1d + ((ttfInternalLeadingRatio != 0d) ? ttfInternalLeadingRatio : 0.12) : 1d; // compensate for TTF or embedded Vector fonts
            
            //Native printer always uses CS conversion to internel font object
            if (Context.PrinterConverter.LvPrinterType == LvPrinterType.Native && !isTTF)
                factorC = 1.12;

            #region Try to apply LV settings for linespace
            if (UldParagraph.Strings.Count > 0)
            {
                double vertDpiCore = Context.PrinterConverter.VertDPI;
                global::Converter.Font font = UldParagraph.Strings[0].Font;

                // convert to hundredthInch
                if (font.FontHeightInPoints)
                {
                    // The converted font height is scaled by VertDPI/72 when it is in points, and
                    // by VertDPI/2540 otherwise.
                    fontHLfactor = font.Height * vertDpiCore / (72d);
                }
                else
                {
                    fontHLfactor = font.Height * vertDpiCore/ (2540d);
                }
                
            }
            #endregion

            // Design line pitch over compensated font height. Height 50, line_space 10, factorC
            // 1.12 and fontHLfactor 50 give 60/56 ≈ 1.071, so LineSpacing is 107.
            factor = (fontHLfactor > 0) ? (heightVal + LvParagraph.line_space) / (factorC * fontHLfactor) : 1;

            // adjust final coefficient
            UldParagraph.LineSpacing = (int)(100 * factor + 0.5d);
        }

        #endregion

        #endregion
        // End of Converter
    }
}
