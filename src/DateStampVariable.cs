using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace LvConverter
{
    /// <summary>
    /// Date stamp. The loader lists the old label's date formats in its own notation (upper-case
    /// tokens such as "MM/DD/YYYY", "YYJJJ"); the document uses the same tokens in lower case
    /// ("mm/dd/yyyy", as in the "yyyy.mm.dd" that BestBefore is given). For non-device formats the
    /// last entry of the list stands for the user-defined format, read from the first line of the
    /// object's .dft file. Fiscal formats are named by the fiscal functions of ParseLinkedExpression
    /// and are converted by FiscalDateVariable.
    /// </summary>
    public class DateStampVariable : DateVariable
    {
        protected enum enumLvDateOffsetUnit
        {
            Days = 0,
            Weeks = 1,
            Months = 2,
            Years = 3
        }

        /// <summary>
        /// Units of the document's date offsets, numbered after the time units of TimeStampVariable
        /// (minutes 0, hours 1). Weeks have no unit and are converted into days.
        /// </summary>
        private enum enumCsDateOffsetUnit
        {
            Days = 2,
            Months = 3,
            Years = 4
        }

        private readonly List<string> DateFormats;
        private readonly string _customDateFileName;

        public DateStampVariable(ConversionContext context, int dateFormat, string dateOffset, int dateOffsetUnit,
                                 string customDateFileName, bool isDevice, string objectName)
            : base(context, dateFormat, dateOffset, dateOffsetUnit, isDevice, objectName)
        {
            _customDateFileName = customDateFileName;
            DateFormats = new List<string>(Context.Loader.GetDateFormats(IsDeviceDateFormat));
            DateOffsets = Context.Loader.GetDateStampOffsets(IsDeviceDateFormat);
        }

        /// <summary>
        /// True when the non-device format names a fiscal function known to ParseLinkedExpression.
        /// </summary>
        public static bool IsFiscalDateFormat(ConversionContext context, int dateFormat)
        {
            string[] formats = context.Loader.GetDateFormats(false).ToArray();
            if (dateFormat < 0 || dateFormat >= formats.Length)
                return false;

            return ParseLinkedExpression.FindSignature(formats[dateFormat]) != null;
        }

        public bool IsCustomDateFormat
        {
            get { return !IsDeviceDateFormat && VariableFormat == DateFormats.Count - 1; }
        }

        /// <summary>
        /// The format as the old label writes it; empty for an index outside the list.
        /// </summary>
        public string DateFormat
        {
            get { return VariableFormat >= 0 && VariableFormat < DateFormats.Count ? DateFormats[VariableFormat] : string.Empty; }
        }

        /// <summary>
        /// Offset unit index → old label unit (enumLvDateOffsetUnit); null leaves the index as the unit.
        /// </summary>
        protected int[] DateOffsets { get; }

        protected override string TypeName
        {
            get { return "DateStamp"; }
        }

        protected override void ConvertFormat()
        {
            string format;
            if (IsCustomDateFormat && File.Exists(_customDateFileName))
            {
                format = File.ReadLines(_customDateFileName).FirstOrDefault() ?? string.Empty;
            }
            else if (!IsCustomDateFormat && VariableFormat >= 0 && VariableFormat < DateFormats.Count)
            {
                format = DateFormats[VariableFormat];
            }
            else
            {
                // A missing custom file is reported by the caller; an unknown index here. Both fall
                // back to the first format. Throws if the loader returned no date formats.
                if (!IsCustomDateFormat)
                {
                    Context.Report.AddMessage(MessageSeverity.Error, MessageID.DateFormatNotSupported, VariableFormat);
                }
                format = DateFormats[0];
            }
            _date.Format = format.Trim().ToLowerInvariant();
        }

        protected override void ConvertOffsetUnit()
        {
            switch (LvOffsetUnit)
            {
                case (int)enumLvDateOffsetUnit.Days:
                case (int)enumLvDateOffsetUnit.Weeks:
                    _date.OffsetUnit = (int)enumCsDateOffsetUnit.Days;
                    break;
                case (int)enumLvDateOffsetUnit.Months:
                    _date.OffsetUnit = (int)enumCsDateOffsetUnit.Months;
                    break;
                case (int)enumLvDateOffsetUnit.Years:
                    _date.OffsetUnit = (int)enumCsDateOffsetUnit.Years;
                    break;
                default:
                    Context.Report.AddMessage(MessageSeverity.Error, MessageID.DateOffsetUnitNotSupported, VariableOffsetUnit);
                    _date.OffsetUnit = (int)enumCsDateOffsetUnit.Days;
                    break;
            }
        }

        protected override bool NeedCorrectOffsetValue
        {
            get { return LvOffsetUnit == (int)enumLvDateOffsetUnit.Weeks; }
        }

        /// <summary>
        /// The old label unit of the offset, or -1 when the index has no entry in DateOffsets.
        /// </summary>
        private int LvOffsetUnit
        {
            get
            {
                if (DateOffsets == null)
                    return VariableOffsetUnit;
                return VariableOffsetUnit >= 0 && VariableOffsetUnit < DateOffsets.Length ? DateOffsets[VariableOffsetUnit] : -1;
            }
        }
    }
}
