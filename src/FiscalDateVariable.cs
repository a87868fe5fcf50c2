/*
 * Turns a linked-function expression into a fiscal-date formula. It adds a fiscal start date free
 * variable to the document when none exists, runs the base offset conversions, then replaces each
 * FISCALSTARTDATE in the matched signature with a BestBefore call that carries the offset. The
 * inner FormulaVariable is what gets added, so the settings properties forward to it.
 */
using System;

using Converter;

namespace LvConverter
{
    public class FiscalDateVariable : DateStampVariable
    {
        readonly FormulaVariable fiscalDate;

        public FiscalDateVariable(ConversionContext context, int dateFormat, string dateOffset, int dateOffsetUnit, string objectName)
            : base(context, dateFormat, dateOffset, dateOffsetUnit, string.Empty, false, objectName)
        {
            fiscalDate = new FormulaVariable(context, objectName);
        }

        /// <summary>
        /// No format conversion is done; CreateDateVariable uses DateFormat as a linked expression
        /// to parse, not as a date pattern.
        /// </summary>
        protected override void ConvertFormat()
        {
        }

        public override string CreateDateVariable()
        {
            // The free variable is built from the loader's fiscal start date only when the
            // document's imports have no entry under that name.
            if (Context.Document.Variables.Imports[LvConstants.FISCALSTARTDATE] == null)
            {
                FreeVariable fiscalStartDate = new FreeVariable(Context, ObjectName);
                fiscalStartDate.CreateFreeLocal(Context.Loader.GetFiscalStartDate(), LvConstants.FISCALSTARTDATE);
            }

            // These base steps run before _date's offset fields are read below.
            ConvertOffset();
            ConvertOffsetUnit();
            CheckConversion();

            string lnkExpression = DateFormat;
            ParseLinkedExpression.SignatureOfFunction signature
                    = ParseLinkedExpression.FindSignature(lnkExpression);
            string lnkToUse = string.Empty;

            if (signature != null)
            {
                // A zero offset with no offset variable is written plainly as 0. Any other offset,
                // number or variable name, is wrapped as -(…). Example: offset 3 in months gives
                // BestBefore(FISCALSTARTDATE, "yyyy.mm.dd", -(3), "m", 0, "yyyy.mm.dd").
                if (string.IsNullOrEmpty(_date.OffsetVariableName) && Math.Abs(_date.OffsetValue) == 0)
                {
                    lnkToUse = signature.ReplaceName.Replace(LvConstants.FISCALSTARTDATE,
                        string.Format("BestBefore({0}, \"yyyy.mm.dd\", {1}, \"{2}\", 0, \"yyyy.mm.dd\")",
                                      LvConstants.FISCALSTARTDATE,
                                      string.IsNullOrEmpty(_date.OffsetVariableName) ? _date.OffsetValue.ToString() : _date.OffsetVariableName,
                                      OffsetUnitForBestBefore((enumLvDateOffsetUnit)DateOffsets[VariableOffsetUnit])));
                }
                else
                {
                    lnkToUse = signature.ReplaceName.Replace(LvConstants.FISCALSTARTDATE,
                        string.Format("BestBefore({0}, \"yyyy.mm.dd\", -({1}), \"{2}\", 0, \"yyyy.mm.dd\")",
                                      LvConstants.FISCALSTARTDATE,
                                      string.IsNullOrEmpty(_date.OffsetVariableName) ? _date.OffsetValue.ToString() : _date.OffsetVariableName,
                                      OffsetUnitForBestBefore((enumLvDateOffsetUnit)DateOffsets[VariableOffsetUnit])));
                }
            }
            else
            {
                // The formula below is still created, with an empty expression.
                Context.Report.AddMessage(MessageSeverity.Error, MessageID.LinkedFunctionIsNotSupported,
                                            lnkExpression);
            }

            return fiscalDate.CreateLinked(lnkToUse);
        }

        /// <summary>
        /// Weeks yield d like days and are the unit NeedCorrectOffsetValue reports to the base
        /// class; an unknown unit gives an empty string.
        /// </summary>
        private string OffsetUnitForBestBefore(enumLvDateOffsetUnit offsetUnit)
        {
            switch (offsetUnit)
            {
                case enumLvDateOffsetUnit.Days:
                    return "d";
                case enumLvDateOffsetUnit.Weeks:
                    return "d";
                case enumLvDateOffsetUnit.Months:
                    return "m";
                case enumLvDateOffsetUnit.Years:
                    return "y";
            }
            return string.Empty;
        }
        
        protected override bool NeedCorrectOffsetValue
        {
            get
            {
                // Throws IndexOutOfRangeException if VariableOffsetUnit has no entry in DateOffsets.
                return DateOffsets[VariableOffsetUnit] == (int)enumLvDateOffsetUnit.Weeks;
            }
        }

        protected override void AddVariable()
        { 
        }

        /// <summary>
        /// CreateLinked copies output and counter settings from here, so set them before
        /// CreateDateVariable.
        /// </summary>
        public override Import VariableSettings
        {
            get
            {
                return fiscalDate.VariableSettings;
            }
            set
            {
                fiscalDate.VariableSettings = value;
            }
        }

        public override bool IncludeInLogFile
        {
            get
            {
                return fiscalDate.VariableSettings.Output.IncludeInLogFile;
            }
            set
            {
                fiscalDate.VariableSettings.Output.IncludeInLogFile = value;
            }
        }
    }
}
