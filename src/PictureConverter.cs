/*
 * Turns a LabelView picture into an image object and adds it to the document's image collection.
 * ConvertToUld sets the name and folder, then InitSettings maps rotation, anchor, brightness,
 * contrast, mirroring, resizing and colour reduction. After data-source processing, a fixed source
 * resolves its file, either by copying it to the destination folder or by finding an existing copy
 * there. The picture type selects both the source directory and the destination directory, and the
 * data-source type selects how the file name or expression is read. Unsupported types throw
 * ObjectNotSupportedException from those property getters.
 */
using System;
using System.Linq;
using System.IO;
using System.Text;
using static LvConverter.LvConstants;
using static LvConverter.LvObjects;

using Microsoft.Win32;



namespace LvConverter
{
    public class PictureConverter : ObjectWithDSConverter
    {
        #region Converter

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="context">Context of conversion.</param>
        /// <param name="lvPicture">LabelView picture.</param>
        public PictureConverter(ConversionContext context, Picture_Object lvPicture, LvObjects.Object lvObj)
            :
            base(context, lvObj)
        {
            LvObject = lvPicture;
            UldPicture = new global::Converter.Image();
        }

        #endregion
        // End of Constructors

        #region Properties

        /// <summary>
        /// Gets picture object in LabelView format.
        /// </summary>
        public Picture_Object LvPicture
        {
            get
            {
                return (Picture_Object)LvObject;
            }
        }
        
        /// <summary>
        /// Gets or sets picture object in CodeSoftware format.
        /// </summary>
        public global::Converter.Image UldPicture
        {
            get
            {
                return (global::Converter.Image)UldObject;
            }
            set
            {
                UldObject = value;
            }
        }

        #endregion
        // End of Properties

        #region Methods

        #region Conversions

        /// <summary>
        /// Converts image.
        /// </summary>
        public override void ConvertToUld()
        {
            base.ConvertToUld();

            UldPicture.Name = LvPicture.object_name;
            // LvPicturePath is empty for a fixed source and the source picture directory for every
            // other supported type.
            UldPicture.ImageFolderName = LvPicturePath;

            InitSettings();
            ProcessDataSource();

            if (TypeDataSource == LvObjectsDatasources.FIXEDDATASOURCE)
            {
                // For a fixed source LvTextData is the source directory joined with text_string.
                string sourceFilename = LvTextData;

                // Copies image file to destination.
                if (Context.Options.SourceDirectories.CopyExternalFiles)
                {
                    // The destination folder is created if absent, and the file name returned by
                    // the copy replaces the source path.
                    string destinationDir = CsDestinationPicturePath;
                    // Creates folder.
                    if (!System.IO.Directory.Exists(destinationDir)) System.IO.Directory.CreateDirectory(destinationDir);
                    // Copies file.
                    sourceFilename = FileUtils.CopyFileToDirectory(Context, sourceFilename, destinationDir, false);
                }
                else // check if file exists in local, where the copy above puts it
                    if (File.Exists(System.IO.Path.Combine(CsDestinationPicturePath, Path.GetFileName(LvPicture.text_string))))
                        sourceFilename = System.IO.Path.Combine(CsDestinationPicturePath, Path.GetFileName(LvPicture.text_string));

                // Saves file settings.
                UldPicture.FileName = sourceFilename;
                // A missing file is reported as an error but still stored and added.
                if (!File.Exists(UldPicture.FileName))
                    Context.Report.AddMessage(MessageSeverity.Error, MessageID.PictureFileNotFound, UldPicture.FileName);
            }
            // Adds image to collection of images.
            AddPicture();
        }

        /// <summary>
        /// Inits common settings for image.
        /// </summary>
        protected override void InitSettings()
        {
            base.InitSettings();
                       
            UldPicture.ShapeSettings.Rotation = Geometry.LvOrientationToCSRotation(LvPicture.orientation);
            UldPicture.Location.AnchorPoint = Geometry.LvAnchrorPointToCSRotation(LvPicture.orientation);
            // Brightness goes through the interpolation table, so -255..255 maps to the table's
            // curve and out-of-range values are clamped.
            UldPicture.Brigthness = BrightnessConverter.Convert(LvPicture.Brightness);
            UldPicture.NumberColors = 256;
            
            ConvertMirror();

            // FixedRatio keeps the aspect ratio, Stretchable and unknown values are adjustable,
            // and NonResizable fixes the size.
            switch (LvPicture.proportion_type)
            {
                case LvPictureStretch.FixedRatio: UldPicture.ResizingMode = global::Converter.Image.EnumResizing.KeepAspectRatio; break;
                case LvPictureStretch.Stretchable:
                default: UldPicture.ResizingMode = global::Converter.Image.EnumResizing.Adjustable; break;
                case LvPictureStretch.NonResizable:
                    UldPicture.ResizingMode = global::Converter.Image.EnumResizing.NoResizing;
                    int printerType = Context.Loader.GetPclConfiguration().printer_type;
                    // The printer's DPI, taken from the PCL configuration's printer type, is
                    // rounded to the nearest whole number by adding 0.5 and truncating.
                    UldPicture.DeviceXDPI = (int)(Context.Loader.GetPrinterHDPI(printerType) + 0.5);
                    UldPicture.DeviceYDPI = (int)(Context.Loader.GetPrinterVDPI(printerType) + 0.5);
                    break;
            }
            

            // Diffusion, halftone and Bayer use reduction method 1, and threshold and unknown
            // values use 0. Warnings depend on the printer and on the design-difference option.
            switch (LvPicture.convert1bit)
            {
                case LvColorReduction.Diffusion:
                    UldPicture.ReductionMethod = 1;
                    if (IsMonochromeNativeOrExtendedPrinter() &&
                        Context.Options.AdvancedOptions.WarningOnDesignDifferences)
                        Context.Report.AddMessage(MessageSeverity.Warning, MessageID.PictureDifferentReductionMethod);

                    // Diffusion parameters outside 115..141 are reported as errors only for
                    // monochrome native or extended printers.
                    if (LvPicture.reduce_parameter < 115 || LvPicture.reduce_parameter > 141)
                        if (IsMonochromeNativeOrExtendedPrinter())
                            Context.Report.AddMessage(MessageSeverity.Error, MessageID.PictureReductionParamNotSupported);

                    break;
                case LvColorReduction.Halftone:
                    UldPicture.ReductionMethod = 1;
                    if (IsMonochromeNativeOrExtendedPrinter() && Context.Options.AdvancedOptions.WarningOnDesignDifferences)
                        Context.Report.AddMessage(MessageSeverity.Warning, MessageID.PictureDifferentReductionMethod);

                    break;
                default:
                case LvColorReduction.Threshold:
                    UldPicture.ReductionMethod = 0;
                    if (Context.Options.AdvancedOptions.WarningOnDesignDifferences)
                        Context.Report.AddMessage(MessageSeverity.Warning, MessageID.PictureDifferentReductionMethod);

                    break;
                case LvColorReduction.Bayer:
                    UldPicture.ReductionMethod = 1;
                    break;
            }

            // Runs after ConvertMirror, which reads the same rotation check, and swaps width and
            // height for 90 and 270 degree rotations.
            if (PictureRotatedVertically)
            {
                int buffer = UldPicture.Size.Height;
                UldPicture.Size.Height = UldPicture.Size.Width;
                UldPicture.Size.Width = buffer;
            }

            // A negative contrast turns on Negative, and ContrastConverter then maps it to -8.
            // Zero and positive values give 0.
            if (LvPicture.Contrast < 0)
            {
                UldPicture.Negative = true;
            }
            UldPicture.Contrast = ContrastConverter.Convert(LvPicture.Contrast);               
        }

        private void ConvertMirror()
        {
            // For 90 and 270 degree rotations, mirror codes 1 and 2 are exchanged. Other codes
            // pass through unchanged.
            int mirrorType = LvPicture.Mirror;

            if (PictureRotatedVertically)
            {
                switch (LvPicture.Mirror)
                {
                    case 1: mirrorType = 2; break; 
                    case 2: mirrorType = 1; break; 
                }
            }


            UldPicture.Mirror = (global::Converter.Image.EnumMirror)mirrorType;
        }

        /// <summary>
        /// True if picture for conversion is rotated vertically
        /// </summary>
        private bool PictureRotatedVertically
        {
            get
            {
                return (LvPicture.orientation == (int)LvConstants.EnumRotation.Row270 || LvPicture.orientation == (int)LvConstants.EnumRotation.Row90);
            }
        }

        /// <summary>
        /// Adds result image in collection or images.
        /// </summary>
        private void AddPicture()
        {
            // The collection is created on first use.
            if (Context.Document.Objects.Images == null)
                Context.Document.Objects.Images = new global::Converter.ImageCollection();
            Context.Document.Objects.Images.Add(UldPicture);
        }

        #endregion

        private bool IsMonochromeNativeOrExtendedPrinter()
        {
            bool result = false;

            LvPrinterType currPrinterType = Context.PrinterConverter.LvPrinterType;

            // True only for native or extended printers that are not colour printers.
            if ( (LvPrinterType.Native == currPrinterType || LvPrinterType.Extended == currPrinterType) && !Context.PrinterConverter.IsColorPrinter)
                result = true;

            return result;
        }

        #endregion
        // End of Methods

        #endregion
        // Converter

        #region ObjectWithDynamicData implementation

        /// <summary>
        /// Image is incrementable, but for filename only, which is not supported in converter.
        /// </summary>
        public override bool IsIncrementable
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets type of data source for object.
        /// </summary>
        public override LvObjectsDatasources TypeDataSource
        {
            get
            {
                return (LvObjectsDatasources)LvPicture.datasource;
            }
        }

        /// <summary>
        /// Gets value of flag that indicates whether object has variable object or not.
        /// </summary>
        public override bool HasVariableObject { get {return !string.IsNullOrEmpty(ConvertedVariableName);} }

        /// <summary>
        /// Gets name of converted variable object.
        /// </summary>
        public override string ObjectName { get { return LvPicture.object_name; } }

        public override bool ClearAfterPrint { get { return false; } }

        public override string Prompt { get { return LvPicture.prompt; } }

        /// <summary>
        /// Gets source data from picture for picture's converter, whether as filename or as data expression
        /// </summary>
        public override string LvTextData
        {
            get
            {
                string sourcePicturesFileName = string.Empty;
                switch (TypeDataSource)
                {
                    case LvObjectsDatasources.FIXEDDATASOURCE:
                        sourcePicturesFileName = LvPicture.text_string;
                        return Path.Combine(LvSourcePicturePath, sourcePicturesFileName);

                    case LvObjectsDatasources.WHENPRINTED:
                        return LvPicture.text_string;

                    case LvObjectsDatasources.DATABASE:
                    case LvObjectsDatasources.LINKED:
                    case LvObjectsDatasources.ODBCDB:
                    case LvObjectsDatasources.OLEDB:
                        // The picture file named by text_string is the default value.
                        string picFilePath = Path.Combine(LvSourcePicturePath, LvPicture.text_string);
                        return (File.Exists(picFilePath)) ? picFilePath : string.Empty;
                        
                    default: throw new ObjectNotSupportedException(null, MessageID.ImageNotSupportedDataSourceType, TypeDataSource);
                }
            }
        }

        public string LvPicturePath
        {
            get
            {
                string picturePath = string.Empty;
                // Fixed sources return an empty folder. Other supported sources use the source
                // picture directory, and unknown types throw.
                switch (TypeDataSource)
                {
                    case LvObjectsDatasources.FIXEDDATASOURCE:
                        break;
                    case LvObjectsDatasources.WHENPRINTED:
                    case LvObjectsDatasources.LINKED:
                    case LvObjectsDatasources.DATABASE:
                    case LvObjectsDatasources.ODBCDB:
                    case LvObjectsDatasources.OLEDB:
                        picturePath = LvSourcePicturePath;
                        break;
                    default:
                        throw new ObjectNotSupportedException(null, MessageID.ImageNotSupportedDataSourceType, TypeDataSource);
                }
                return picturePath;
            }
        }

        public override string LinkedExpression
        {
            get
            {
                // Only a linked source has an expression, which is text_string itself.
                if (TypeDataSource != LvObjectsDatasources.LINKED)
                    return string.Empty;

                return LvPicture.text_string;
            }
        }

        public override DBData_Object DatabaseSettings
        {
            get { return LvPicture.stDb; }
        }

        /// <summary>
        /// The data and variable map straight onto the image's file name and variable name.
        /// </summary>
        public override string ConvertedData { get{ return UldPicture.FileName; } set { UldPicture.FileName = value; } }

        public override string ConvertedVariableName { get { return UldPicture.VariableName; } set { UldPicture.VariableName = value; } }

        #endregion
        // ObjectWithDynamicData

        private string LvSourcePicturePath
        {
            get
            {
                // Image and Temp pictures are read from the picture directory, Shape pictures from
                // the shape directory, and any other type throws.
                switch ((LvPathToPicture)LvPicture.PicType)
                {
                    case LvPathToPicture.Image:
                        return Context.Options.SourceDirectories.PictureFilePath;

                    case LvPathToPicture.Shape:
                        return Context.Options.SourceDirectories.ShapeFilePath;

                    case LvPathToPicture.Temp:
                        return Context.Options.SourceDirectories.PictureFilePath;

                    default:
                        throw new ObjectNotSupportedException(null, MessageID.ImageTypeNotSupported, (LvPathToPicture)LvPicture.PicType);
                }
            }
        }

        private string CsDestinationPicturePath
        {
            get
            {
                switch ((LvPathToPicture)LvPicture.PicType)
                {
                    case LvPathToPicture.Image:
                        return Context.Options.DestinationDirectories.ImagePath;

                    case LvPathToPicture.Shape:
                        // For shapes, the folder part of text_string is kept under the shape
                        // destination, so subfolders are reproduced.
                        return System.IO.Path.GetDirectoryName(System.IO.Path.Combine(Context.Options.DestinationDirectories.ShapePath, LvPicture.text_string));

                    case LvPathToPicture.Temp:
                        return Context.Options.DestinationDirectories.ImagePath;

                    default:
                        throw new ObjectNotSupportedException(null, MessageID.ImageTypeNotSupported, (LvPathToPicture)LvPicture.PicType);
                }
            }
        }
    }
}
