/*
 * Turns a TextArt plug-in record into an OtherObject of the document. ConvertToUld runs the base
 * conversion, creates the object, lets InitSettings fill its frame settings, converts the record's
 * font, sets the text colour, and adds the object to the TextArts collection before
 * ProcessDataSource runs. The overridden properties hand PluginConverter the record's data-source
 * fields, and they route ConvertedData and ConvertedVariableName into the object's Data and
 * DataSource. Every step works on the shared UldPlugin, so it has to be assigned before any of
 * them reads it.
 */
using System;
using System.IO;

namespace LvConverter
{
    /// <summary>
    /// Converts a TextArt plug-in object into a TextArt of the document, as RichTextConverter does
    /// for rich text: the frame settings of PluginConverter, the object's own font, and its text
    /// (text_string) through the data source.
    /// </summary>
    class TextArtConverter : PluginConverter
    {
        /// <summary>
        /// Adds nothing to the base constructor.
        /// </summary>
        public TextArtConverter(ConversionContext context, LvObjects.Plugin_Object lvPlugin, LvObjects.Object lvObj) :
            base(context, lvPlugin, lvObj)
        { }

        /// <summary>
        /// The getter casts UldObject, which ConvertToUld sets to an OtherObject before anything
        /// here reads it.
        /// </summary>
        public override global::Converter.OtherObject UldPlugin
        {
            get { return (global::Converter.OtherObject)this.UldObject; }
            set { this.UldObject = value; }
        }

        public override void ConvertToUld()
        {
            base.ConvertToUld();

            // A new object is created after the base conversion, and every later step and override
            // writes into this instance through UldPlugin.
            UldPlugin = new global::Converter.OtherObject { Name = LvPlugin.object_name, };
            InitSettings();
            // ConvertFont reads ShapeSettings.Rotation, so it has to run after InitSettings.
            ConvertFont();
            // The text is drawn in one colour, its fill colour, so a separate outline colour is not kept.
            UldPlugin.ShapeSettings.ForeColor = Color.IntColorToRGB(LvPlugin.FillColor);
            // No warning is given when the outline is off or already has the fill colour, since
            // nothing is lost then; only the value 1 counts as on.
            if (LvPlugin.UseOutline == 1 && LvPlugin.OutlineColor != LvPlugin.FillColor)
                Context.Report.AddMessage(MessageSeverity.Warning, MessageID.TextArtOutlineColorChanged);

            // Registered before the data source fills the same instance, as for rich text.
            Context.Document.Objects.OtherObjects.TextArts.Add(UldPlugin);
            ProcessDataSource();
        }

        /// <summary>
        /// A fresh Font is passed by ref, so FontConversion can fill it or put another one in its
        /// place. Any exception is reported as a FontConvertGeneralFailure error, and the object's
        /// conversion goes on with whatever Font then holds.
        /// </summary>
        private void ConvertFont()
        {
            try
            {
                UldPlugin.Font = new global::Converter.Font();
                new FontConversion(Context)
                {
                    DlFontName = LvPlugin.DL_FontName,
                    FontHeight = LvPlugin.font_height,
                    FontWidth = LvPlugin.font_width,
                    DlFontStyle = LvPlugin.DL_font_style,
                    FontChoice = LvPlugin.font_choice,
                    XFactor = LvPlugin.xfactor,
                    YFactor = LvPlugin.yfactor,
                    Rotation = UldPlugin.ShapeSettings.Rotation,
                    DlFontPtSize = LvPlugin.DL_font_ptsize,
                    TTFWidthPercent = LvPlugin.ttfWidthPercent,
                    Text = LvTextData
                }.ConvertFont(ref UldPlugin.Font);
            }
            catch (Exception ex)
            {
                Context.Report.ProcessException(ex, MessageSeverity.Error, MessageID.FontConvertGeneralFailure, ex.Message);
            }
        }

        /// <summary>
        /// A text art is never incrementable, whatever its record says.
        /// </summary>
        public override bool IsIncrementable => false;

        public override LvConstants.LvObjectsDatasources TypeDataSource => (LvConstants.LvObjectsDatasources)LvPlugin.datasource;

        /// <summary>
        /// Only 1 counts as true, and any other value gives false; the same holds for
        /// UseDataDictionary.
        /// </summary>
        public override bool ClearAfterPrint => LvPlugin.clear_after_print == 1;

        /// <summary>
        /// This is never below the base value: a base of 10 with max_strlen 40 gives 40, and with
        /// max_strlen 0 it gives 10.
        /// </summary>
        public override int MaxDataLength => Math.Max(base.MaxDataLength, LvPlugin.max_strlen);

        public override bool UseDataDictionary => LvPlugin.UseDD == 1;

        /// <summary>
        /// If DDFile is a rooted path, Path.Combine returns it unchanged and the configured folder
        /// is ignored.
        /// </summary>
        public override string DataDictionaryFile => Path.Combine(Context.Options.SourceDirectories.DataDictionaryPath, LvPlugin.DDFile);

        public override string DataDictionaryField => LvPlugin.DDField;

        public override string Prompt => LvPlugin.prompt;

        /// <summary>
        /// LvTextData and LinkedExpression both give text_string, so the same text serves as the
        /// literal text and as the linked expression.
        /// </summary>
        public override string LvTextData => LvPlugin.text_string;

        public override string LinkedExpression => LvPlugin.text_string;

        /// <summary>
        /// Reads and writes go straight to UldPlugin.Data, so values set after the object is
        /// registered still reach the registered instance.
        /// </summary>
        public override string ConvertedData
        {
            get { return UldPlugin.Data; }
            set { UldPlugin.Data = value; }
        }

        /// <summary>
        /// Maps the variable name onto UldPlugin.DataSource in the same way.
        /// </summary>
        public override string ConvertedVariableName
        {
            get { return UldPlugin.DataSource; }
            set { UldPlugin.DataSource = value; }
        }

        public override LvObjects.DBData_Object DatabaseSettings => LvPlugin.stDb;
    }
}
