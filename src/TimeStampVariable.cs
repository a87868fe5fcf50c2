/*
 * Converts a time-stamp variable's format and offset unit into _date. The loader supplies format
 * and offset-unit tables, chosen by IsDeviceDateFormat, which VariableFormat and
 * VariableOffsetUnit index; the last format is a custom slot read separately. Out-of-range indexes
 * are reported and replaced by a default.
 */
using System;
using System.Collections.Generic;

using Converter;

namespace LvConverter
{
    public class TimeStampVariable : DateVariable
    {
        /// <summary>
        /// The two enums number hours and minutes oppositely, so the table maps by meaning: source
        /// 0 (Hours) becomes target 1.
        /// </summary>
        private enum enumLvTimeOffsetUnit
        {
            Hours = 0,
            Minutes = 1
        }

        private enum enumCsTimeOffsetUnit
        {
            Minutes = 0,
            Hours = 1
        }

        private static readonly Dictionary<enumLvTimeOffsetUnit, enumCsTimeOffsetUnit> CsTimeOffsetUnit
            = new Dictionary<enumLvTimeOffsetUnit, enumCsTimeOffsetUnit>()
            {
                {enumLvTimeOffsetUnit.Hours, enumCsTimeOffsetUnit.Hours},
                {enumLvTimeOffsetUnit.Minutes, enumCsTimeOffsetUnit.Minutes}
            };
        private readonly List<string> TimeFormats;
        private readonly int[] TimeOffsets;
        private readonly string _objectName;

        public TimeStampVariable(ConversionContext context, int timeFormat, string timeOffset, int timeOffsetUnit,
                                 string objectName, bool isDevice)
            : base(context, timeFormat, timeOffset, timeOffsetUnit, isDevice, objectName)
        {
            _objectName = objectName;
            TimeFormats = new List<string>();
            TimeFormats.AddRange(Context.Loader.GetTimeFormats(IsDeviceDateFormat));
            TimeOffsets = Context.Loader.GetTimeStampOffsets(IsDeviceDateFormat);
        }

        /// <summary>
        /// With 6 formats, VariableFormat 5 is custom; device formats never are.
        /// </summary>
        protected bool IsCustomTimeFormat
        {
            get
            {
                if (IsDeviceDateFormat) return false;
                return VariableFormat == TimeFormats.Count - 1;
            }
        }

        protected override void ConvertFormat()
        {
            if (IsCustomTimeFormat)
            {
                _date.Format = Context.Loader.GetTimeCustomFormat(_objectName);
            }
            else
            {
                try
                {
                    string timeFormat = TimeFormats[VariableFormat].ToLower();

                    Dictionary<string, string> replacements = new Dictionary<string, string>();
                    // The full 12-hour key must match before mm becomes nn, or it is never found.
                    // Example: hh:mm:ss (24h) turns into hh:nn:ss (24h), then hh:nn:ss with the
                    // preceding space kept.
                    replacements.Add("hh:mm (12h)", "hhh:nn  am|pm");
                    replacements.Add("mm", "nn");
                    replacements.Add("12(h)", " am|pm");
                    replacements.Add("(12h)", " am|pm");
                    replacements.Add("24(h)", "");
                    replacements.Add("(24h)", "");
                    foreach (KeyValuePair<string, string> entry in replacements)
                    {
                        if (timeFormat.IndexOf(entry.Key) >= 0)
                        {
                            timeFormat = timeFormat.Replace(entry.Key, entry.Value);
                        }
                    }
                    _date.Format = timeFormat;
                }
                catch (ArgumentOutOfRangeException)
                {
                    Context.Report.AddMessage(MessageSeverity.Error, MessageID.DateFormatNotSupported,
                        VariableFormat);
                    _date.Format = TimeFormats[0];
                }
            }
        }

        protected override void ConvertOffsetUnit()
        {
            try
            {
                // Returning here leaves _date.OffsetUnit untouched.
                if (TimeOffsets == null)
                    return;
                _date.OffsetUnit = (int)CsTimeOffsetUnit[(enumLvTimeOffsetUnit)
                                                         TimeOffsets[VariableOffsetUnit]];
            }
            catch (Exception ex) when (ex is ArgumentOutOfRangeException || ex is IndexOutOfRangeException)
            {
                Context.Report.AddMessage(MessageSeverity.Error, MessageID.DateOffsetUnitNotSupported,
                    VariableOffsetUnit);
                _date.OffsetUnit = (int)enumCsTimeOffsetUnit.Minutes;
            }
        }

        protected override string TypeName
        {
            get { return "TimeStamp"; }
        }
    }
}
