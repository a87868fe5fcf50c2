/*
 * Converts a rich text plugin object into a Converter.RichTextField. ConvertToUld runs the base
 * plugin conversion, then replaces UldPlugin with a new field named after the plugin and
 * initialises its settings. It converts a fixed default font unless the data source is fixed, adds
 * the field to the document's rich text list and processes the data source. The overriding
 * properties expose the plugin's own settings to the base class, and ConvertedData and
 * ConvertedVariableName read and write the new field.
 */
using System;
using System.Linq;
using static LvConverter.LvConstants;
using static LvConverter.LvObjects;
using System.IO;

namespace LvConverter
{
    class RichTextConverter : PluginConverter
    {
        #region Members
        private const string defRtfFontName = "Arial";
        private const int defRtfFontSize = 7;
        /// <summary>
        /// Used by MaxDataLength when the plugin gives no positive text size.
        /// </summary>
        private const int maxRtfSize = 1024; //expanded from 255 which was truncating the data

        #endregion


        public RichTextConverter(ConversionContext context, Plugin_Object lvPlugin, LvObjects.Object lvObj) :
            base(context, lvPlugin, lvObj)
        { }

        #region Overrides from PluginConverter, ObjectConverter

        public override global::Converter.OtherObject UldPlugin
        {
            get
            {
                return (global::Converter.OtherObject)this.UldObject;
            }
            set
            {
                this.UldObject = value;
            }
        }

        public override void ConvertToUld()
        {
            base.ConvertToUld();

            // The field must exist before the steps below, which all write to UldPlugin; the
            // object set by the base call is replaced here.
            UldPlugin = new global::Converter.RichTextField { Name = LvPlugin.object_name, };
            InitSettings();

            // A fixed data source gets no font; other sources get the default font.
            if (LvPlugin.datasource != (int)LvConstants.LvObjectsDatasources.FIXEDDATASOURCE)
                ConvertFont();
            ConvertText();
            ProcessDataSource();

            if (LvPlugin.datasource == (int)LvConstants.LvObjectsDatasources.WHENPRINTED)
            {
                Context.Report.AddMessage(MessageSeverity.Warning, MessageID.RTFWhenPrintedDefaultLength);
            }
        }

       /// <summary>
       /// The font is built from the plugin's width, style and scale factors but always with Arial
       /// at 7 points, and its width ratio is then forced to 100. A warning is added on success;
       /// any failure is reported as an error instead of thrown, leaving the new Font in place.
       /// </summary>
       protected void ConvertFont()
        {
            try
            {
                UldPlugin.Font = new global::Converter.Font();
                new FontConversion(Context)
                {
                    DlFontName = defRtfFontName,
                    FontWidth = LvPlugin.font_width,
                    DlFontStyle = LvPlugin.DL_font_style,
                    FontChoice = LvPlugin.font_choice,
                    XFactor = LvPlugin.xfactor,
                    YFactor = LvPlugin.yfactor,
                    DlFontPtSize = defRtfFontSize
                }.ConvertFont(ref UldPlugin.Font);
                UldPlugin.Font.WidthRatio = 100;
                Context.Report.AddMessage(MessageSeverity.Warning, MessageID.RTFDefaultFontConverted);
            }
            catch (Exception ex)
            {
                Context.Report.ProcessException(ex, MessageSeverity.Error, MessageID.FontConvertGeneralFailure, ex.Message);
            }
        }

        private void ConvertText()
        {
            // The container is created on first use so later fields join the same list.
            if (Context.Document.Objects.OtherObjects == null)
                Context.Document.Objects.OtherObjects = new global::Converter.OtherObjects();

            Context.Document.Objects.OtherObjects.RichTextFields.Add((global::Converter.RichTextField)UldPlugin);
        }

        public override bool IsIncrementable
        {
            get { return false; }
        }

        public override LvConstants.LvObjectsDatasources TypeDataSource
        {
            get { return (LvConstants.LvObjectsDatasources)LvPlugin.datasource; }
        }

        /// <summary>
        /// Only the value 1 counts as true.
        /// </summary>
        public override bool ClearAfterPrint
        {
            get { return LvPlugin.clear_after_print == 1; }
        }

        /// <summary>
        /// A positive rtfTextSize is used as is, e.g. 500 gives 500; zero or less gives 1024.
        /// </summary>
        public override int MaxDataLength
        {
            get { return LvPlugin.rtfTextSize > 0 ? (int)LvPlugin.rtfTextSize : maxRtfSize; }
        }

        public override bool UseDataDictionary
        {
            get { return LvPlugin.UseDD == 1; }
        }

        /// <summary>
        /// Joins the plugin's file name to the source data dictionary folder.
        /// </summary>
        public override string DataDictionaryFile
        {
            get { return System.IO.Path.Combine(Context.Options.SourceDirectories.DataDictionaryPath, LvPlugin.DDFile); }
        }

        public override string DataDictionaryField
        {
            get
            {
                return LvPlugin.DDField;
            }
        }

        public override string Prompt
        {
            get
            {
                return LvPlugin.prompt;
            }
        }

        public override string LvTextData
        {
            get
            {
                return Context.Loader.GetRichTextFieldString(this.BaseObject);
            }
        }

        public override string ConvertedData
        {
            get
            {
                return UldPlugin.Data;
            }
            set
            {
                UldPlugin.Data = value;
            }
        }

        public override string ConvertedVariableName
        {
            get { return UldPlugin.DataSource; }
            set { UldPlugin.DataSource = value; }
        }

        public override LvObjects.DBData_Object DatabaseSettings
        {
            get { return LvPlugin.stDb; }
        }

    #endregion
}
}
