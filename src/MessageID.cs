/*
 * Enumerates every message a conversion can report, grouped by stage: batch, document and object
 * progress, loader failures, file and label errors, then per-feature warnings for objects,
 * barcodes, data sources, dates, counters, fonts, native printers and dependent files. Members
 * carry no explicit values, so each number is its position counted from 0. Inserting or removing a
 * member shifts the number of every member after it.
 */
using System;

namespace LvConverter
{
    /// <summary>
    /// Values stored as bare numbers map to different members after any reordering, so serialized
    /// data depends on this exact order.
    /// </summary>
    [Serializable]
    public enum MessageID
    {
        /// <summary>
        /// Batch progress: BatchConverting is 0, the success, warning, error and fatal-error
        /// outcomes follow as 1 to 4, and ConversionCancelledByUser is 5.
        /// </summary>
        BatchConverting = 0,
        BatchConvertedSuccess,
        BatchConvertedWarning,
        BatchConvertedError,
        BatchConvertedFatalError,
        ConversionCancelledByUser,

        /// <summary>
        /// Document outcomes repeat the batch pattern, from DocumentConverting at 6 to
        /// DocumentConvertedFatalError at 10.
        /// </summary>
        DocumentConverting,
        DocumentConvertedSuccess,
        DocumentConvertedWarning,
        DocumentConvertedError,
        DocumentConvertedFatalError,

        /// <summary>
        /// Object outcomes stop at Error with no fatal variant and take the numbers 11 to 14.
        /// </summary>
        ObjectConverting,
        ObjectConvertedSuccess,
        ObjectConvertedWarning,
        ObjectConvertedError,

        /// <summary>
        /// Loader failures take 15 to 19.
        /// </summary>
        LvLoaderCannotBeLoaded,
        LvLoaderMissingEntryPoint,
        LvLoaderInitFailed,
        LvLoaderGeneralFailure,
        LvLoaderAPIGeneralFailure,

        /// <summary>
        /// Folder, driver-configuration and request failures take 20 to 24, and document reading
        /// starts at 25.
        /// </summary>
        FolderDoesNotExist,
        FolderCreationFailed,
        DriverCfgFileDoesNotExist,
        NativePrnSettingsNotConverted,
        ConversionRequestFailed,

        DocumentCannotBeRead,
        DocumentCannotBeLoaded,
        DocumentCannotBeSavedLicense,
        UldCannotBeWritten,
        LabelCannotBeSaved,
        InvalidPassword,
        PrintOnlyPasswordConvFailure,

        LabelConvGeneralFailure,
        NativePrinterConvGeneralFailure,

        JobModifierNotFound,
        JobModifierSuccess,
        UldToCodeSoftConversionFailed,
        UldToCodeSoftMessage,

        /// <summary>
        /// WindowsPrinterIsMissing matches LoaderErrors.MissingWindowsPrinter only in meaning, not
        /// in number.
        /// </summary>
        FileIsNotWritable,
        TargetFileAlreadyExists,
        LabelStocWarning,
        BackingUpSourceLabelFailed,
        WindowsPrinterIsMissing,

        PrintQtyDSConversionFailed,
        ObjectOutOfLabelBorder,
        /// <summary>
        /// LoaderErrors.ThtPrinterSwitchingProblem is 3, while the member of the same name here
        /// sits far later, so casting one enum to the other would pick the wrong message.
        /// </summary>
        ThtPrinterSwitchingProblem,
        PrinterNameAndType,
        FileNameConversionFailed,
        ObjectsConvGeneralFailure,

        /// <summary>
        /// Per-object failures, and object, barcode and image kinds that cannot be converted.
        /// </summary>
        ObjectConvGeneralFailure,
        PlacementConvGeneralFailure,
        FontConvertGeneralFailure,
        ObjectTypeNotSupported,
        BarcodeTypeNotSupported,
        ImageTypeNotSupported,
        ImageNotSupportedDataSourceType,
        OLEInvalidType,
        GeneralFailure,

        PictureFileNotFound,
        OLELinkedFileNotFound,
        InvalidHIBCType,
        PictureDifferentReductionMethod,
        PictureReductionParamNotSupported,
        CouponCodeDifferent,

        /// <summary>
        /// Barcode, paragraph and font warnings for features whose converted form changes or is not
        /// supported.
        /// </summary>
        FreeHumanReadable,
        IncorrectCodabarData,
        ISBT128NotImplemented,
        BarcodeSubTypeNotSupported,
        BarcodeTypeChanged,
        ObjectSizeChanged,
        ParagraphWarning,
        CouponCodeDifferentFontChanged,
        InavalideParametrs,
        ParameterNotSupported,
        StaticBoxLineWidth,
        HIBCDateFormatWarning,
        LineSizeDifferent,
        MaxicodeToGraphic,

        RfTagLinkedImageMissing,
        RTFDefaultFontConverted,
        RTFWhenPrintedDefaultLength,
        BCodeUnderscoreSymbNotSupported,
        BCodeHRPositionAlwaysBelow,
        ParagraphWPTempFileDoesNotExist,
        TextArtOutlineColorChanged,
        ParagraphFontSizeDifferent,
        ParagraphOutputLengthDifferent,

        /// <summary>
        /// Data-source and linked-expression problems, such as unbalanced quotes or braces or a
        /// wrong argument count.
        /// </summary>
        DataSourceFileNotFound,
        DataSourceFileCannotBeCopied,
        InvalidHIBCData,
        LinkedExprUnballancedQuots,
        LinkedExprUnballancedBraces,
        LinkedFunctionIsNotSupported,
        LinkedFunctionIncorrectNumberOfArguments,

        DbFieldInvalidExpression,
        DbFieldLengthCannotBeLoaded,
        DbMultipleInstances,
        DbLinkedKeyFieldWillBeLost,
        DbConnectionStringIsEmpty,
        DbConnectionNotFound,

        DbfFileWillBeRenamed,
        DbTableNameUnsupported,
        DateFormatNotSupported,
        DateOffsetConvGeneralFailure,
        DateOffsetUnitNotSupported,
        DateOffsetUnitNotSupportedInCS,
        DateOffsetPossiblyDifferent,
        DateOffsetDifferent,
        DateCustomDateFileNotFound,

        /// <summary>
        /// Shift-code, comm-watch and counter behaviours that change or are not supported after
        /// conversion.
        /// </summary>
        ShiftCodeNotSupported,
        CommWatchNotSupported,
        CommWatchToPortWatch,
        CommWatchRepeatPromptDifferences,
        CounterDataModifiedDuringConversion,
        CounterDifferentIncrementAlgorithm,
        CounterBaseChangedToDecimal,

        CounterBaseHexToAlphanumeric,
        DefaultWPValuesDifferent,
        TrueTypeFontDoesNotExist,
        TrueTypeFontNamingDifferent,
        TTFWidthPercentConversionInaccuracy,
        TTFWidthPercentMoreThan100Win,
        TTFWRDesignDifferences,
        TriumvirateCondFontConvInaccuracy,
        VectorFontConvInaccuracy,
        CounterDifferentBehavior,

        CounterPoorPerfomance,
        CounterDifferentNumberOfCopies,
        TimeStampAmPmDifference,

        /// <summary>
        /// Native printer and font support is graded with the same Imperfect and Bad steps that
        /// ConversionQuality names, plus outright NotSupported.
        /// </summary>
        NativePrinterNotSupported,
        NativePrinterImperfectSupported,
        NativePrinterBadSupported,
        NativeFontImperfectSupported,
        NativeFontBadSupported,
        NativeFontNotSupported,

        /// <summary>
        /// Dependent-file copying reports overall progress, each file's outcome, and whether an
        /// existing target file is the same or different.
        /// </summary>
        DependentFilesCopying,
        DependentFilesCopied,
        DependentFileCopySuccess,
        DependentFileExistsSame,
        DependentFileExistsDifferent,
        DependentFileCopyFailed,

        FailedToLoadLv6File,
        AccumLoggingResultIsDifferent,

        RfidObjectUnavailable,
        RfidObjectNotSupportedByLv9,

        DateTimeLoggingNotAvailable,

        ConversionTime,
        /// <summary>
        /// DataDictionaryFileWouldNotBeUsed is the last member, and adding new members after it
        /// leaves every existing number unchanged.
        /// </summary>
        DataDictionaryFileWouldNotBeUsed
    }
}
