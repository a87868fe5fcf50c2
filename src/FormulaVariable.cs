/*
 * Pairs a Formula with its Import settings. CreateLinked copies output and counter settings into
 * the formula, brace-wraps a flagged variable name, and appends the formula to the document's
 * formula list.
 */
using System;
using Converter;
 
namespace LvConverter
{
    public class FormulaVariable : CsVariable
    {
        private Formula _formula;
		
		private const string SerialQty = "@SERIALQTY";

        public FormulaVariable(ConversionContext context, string objectName, bool bConcatNameWithType = true)
            : base(context, objectName, bConcatNameWithType)
        {
            _formula = 
			new Formula { Name = Name };
            VariableSettings = new Import { Type = EnumVariableType.Formula, Name = Name, Input = new Input(), Output = new Output(), CounterSettings = new CounterSettings() };
            SetDefaultOutput(VariableSettings.Output);
        }

        public FormulaVariable(ConversionContext context)
            : this(context, string.Empty)
        {
        }

        public string CreateSerialQtyVariable(string lnkExpression)
        {
            _formula.Name = SerialQty;
            CreateLinked(lnkExpression);			
            return SerialQty;
        }

        public string CreateLinked(string lnkExpression)
        {
            // These values are read at this call, so VariableSettings must be complete beforehand.
            _formula.Output = VariableSettings.Output;
            _formula.IsCounter = VariableSettings.IsCounter;
            _formula.CounterSettings = VariableSettings.CounterSettings;

            // A bare variable name flagged by HasBadCharactersInName, say X, becomes {X}; any
            // other expression passes through unchanged.
            if (Context.DocumentConverter.IsNameOfVariable(lnkExpression))
            { 
                if (LvConverterUtilities.HasBadCharactersInName(lnkExpression))
                {
                    lnkExpression = string.Format("{{{0}}}", lnkExpression);
                }
            }

            _formula.Expression = lnkExpression;

            AddFormula();

            return _formula.Name;
        }

        protected override string TypeName
        {
            get { return "Formula"; }
        }

        private void AddFormula()
        {
            // Without a document nothing is added, yet CreateLinked still returns the formula
            // name.
            if (Context.Document != null)
                Context.Document.Variables.Formulas.Add(_formula);
        }
    }
}
