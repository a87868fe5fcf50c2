using System.Globalization;

namespace LvConverter
{
    /// <summary>
    /// Date or time variable: CreateDateVariable converts the format, the offset and its unit into
    /// _date and adds it to the document's dates. The constructor leaves VariableSettings alone,
    /// because FiscalDateVariable serves it from a member set after this constructor.
    /// </summary>
    public abstract class DateVariable : CsVariable
    {
        /// <summary>
        /// A week offset is converted into days.
        /// </summary>
        private const int DaysPerWeek = 7;

        protected global::Converter.Date _date;
        private readonly string _offset;

        protected DateVariable(ConversionContext context, int format, string offset, int offsetUnit, bool isDevice,
                               string objectName)
            : base(context, objectName, true)
        {
            VariableFormat = format;
            _offset = offset;
            VariableOffsetUnit = offsetUnit;
            IsDeviceDateFormat = isDevice;
            _date = new global::Converter.Date { Name = Name };
        }

        /// <summary>
        /// True for a format printed by the printer's own clock.
        /// </summary>
        public bool IsDeviceDateFormat { get; }

        /// <summary>
        /// Index of the format in the loader's format list.
        /// </summary>
        public int VariableFormat { get; }

        /// <summary>
        /// Index of the offset unit in the loader's offset unit list.
        /// </summary>
        public int VariableOffsetUnit { get; }

        /// <summary>
        /// Date and time variables can't be logged: asking for it is reported, and the value stays
        /// false.
        /// </summary>
        public virtual bool IncludeInLogFile
        {
            get { return false; }
            set
            {
                if (value)
                {
                    Context.Report.AddMessage(MessageSeverity.Warning, MessageID.DateTimeLoggingNotAvailable, ObjectName);
                }
            }
        }

        public virtual string CreateDateVariable()
        {
            ConvertFormat();
            ConvertOffset();
            ConvertOffsetUnit();
            CheckConversion();
            AddVariable();
            return _date.Name;
        }

        protected abstract void ConvertFormat();

        protected abstract void ConvertOffsetUnit();

        /// <summary>
        /// The offset is a whole number, possibly signed, or the name of another object, whose
        /// variable then gives the offset. Anything else is reported and gives no offset.
        /// </summary>
        protected virtual void ConvertOffset()
        {
            string offset = (_offset ?? string.Empty).Trim();
            int value;
            if (offset.Length == 0)
            {
                _date.OffsetValue = 0;
            }
            else if (int.TryParse(offset, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                _date.OffsetValue = value;
            }
            else if (Context.DocumentConverter.IsValidObjectName(offset))
            {
                _date.OffsetVariableName = Context.DocumentConverter.GetVariableNameOfObject(offset);
            }
            else
            {
                Context.Report.AddMessage(MessageSeverity.Error, MessageID.DateOffsetConvGeneralFailure, offset);
                _date.OffsetValue = 0;
            }
        }

        /// <summary>
        /// False unless the unit has no counterpart in the document (weeks).
        /// </summary>
        protected virtual bool NeedCorrectOffsetValue
        {
            get { return false; }
        }

        /// <summary>
        /// A week offset becomes days. An offset read from another object can't be scaled, so it is
        /// then taken as days and reported.
        /// </summary>
        protected virtual void CheckConversion()
        {
            if (!NeedCorrectOffsetValue)
                return;

            if (string.IsNullOrEmpty(_date.OffsetVariableName))
            {
                _date.OffsetValue *= DaysPerWeek;
            }
            else
            {
                Context.Report.AddMessage(MessageSeverity.Warning, MessageID.DateOffsetPossiblyDifferent, ObjectName);
            }
        }

        protected virtual void AddVariable()
        {
            if (Context.Document != null)
                Context.Document.Variables.Dates.Add(_date);
        }
    }
}
