using System;
using System.Collections.Generic;
using System.Linq;

namespace LvConverter
{
    /// <summary>
    /// Turns the expression of a linked data source into a formula expression of the document.
    /// The old expression joins items with '+': object names written bare (TEXT1), text in double
    /// quotes ("-"), whole numbers and parentheses; a function call is not converted. An
    /// expression that is exactly one object name may hold any character. Object names become
    /// the names of the variables DocumentConverter.Variables records for them, in braces when
    /// the name has characters a formula can't read bare; '+' becomes '&amp;'.
    /// For example TEXT1+"-"+TEXT2 gives TEXT1_Free &amp; "-" &amp; TEXT2_Free.
    /// </summary>
    public class ParseLinkedExpression
    {
        /// <summary>
        /// A function of the old expressions: its name there and ReplaceName, the whole document
        /// expression that replaces it.
        /// </summary>
        public class SignatureOfFunction
        {
            public SignatureOfFunction(string name, string replaceName)
            {
                Name = name;
                ReplaceName = replaceName;
            }

            public string Name { get; }
            public string ReplaceName { get; }
        }

        /// <summary>
        /// The functions are the fiscal date formats, without arguments (FiscalDateVariable): each
        /// computes from the document's FiscalStartDate variable, which only a fiscal date stamp
        /// creates, so they are not accepted inside linked expressions.
        /// </summary>
        private static readonly SignatureOfFunction[] Signatures =
        {
            new SignatureOfFunction("FISCALDAY", "FiscalDay(FiscalStartDate)"),
            new SignatureOfFunction("FISCALWEEK", "FiscalWeek(FiscalStartDate)"),
            new SignatureOfFunction("FISCALMONTH", "FiscalMonth(FiscalStartDate)"),
            new SignatureOfFunction("FISCALQUARTER", "FiscalQuarter(FiscalStartDate)"),
            new SignatureOfFunction("FISCALYEAR", "FiscalYear(FiscalStartDate)")
        };

        private readonly ConversionContext _context;
        private string _text;
        private int _pos;

        public ParseLinkedExpression(ConversionContext context)
        {
            _context = context;
            Expression = string.Empty;
        }

        /// <summary>
        /// The converted expression; empty until Parse succeeds.
        /// </summary>
        public string Expression { get; private set; }

        /// <summary>
        /// The signature of the function that the expression starts with ("FiscalWeek",
        /// "FiscalWeek()"), ignoring case; null when there is none.
        /// </summary>
        public static SignatureOfFunction FindSignature(string expression)
        {
            string text = (expression ?? string.Empty).Trim();
            int end = 0;
            while (end < text.Length && IsNameChar(text[end]))
            {
                end++;
            }
            string rest = text.Substring(end).TrimStart();
            if (end == 0 || (rest.Length > 0 && rest[0] != '('))
                return null;

            string name = text.Substring(0, end);
            return Signatures.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Converts the expression into Expression. Returns false, after reporting why, for an
        /// expression that can't be converted, and false without a report for an empty one.
        /// </summary>
        public bool Parse(string expression)
        {
            Expression = string.Empty;
            _text = (expression ?? string.Empty).Trim();
            _pos = 0;
            if (_text.Length == 0)
                return false;

            if (_context.DocumentConverter.IsValidObjectName(_text))
            {
                Expression = VariableReference(_text);
                return true;
            }

            if (!IsBalanced())
                return false;

            string result;
            if (!ParseSum(out result))
                return false;

            SkipSpaces();
            if (_pos < _text.Length)
                return NotSupported(_text);

            Expression = result;
            return true;
        }

        private static bool IsNameChar(char ch)
        {
            return char.IsLetterOrDigit(ch) || ch == '_';
        }

        /// <summary>
        /// Quotes must pair, and parentheses outside quotes must close in order.
        /// </summary>
        private bool IsBalanced()
        {
            int depth = 0;
            bool inQuotes = false;
            foreach (char ch in _text)
            {
                if (ch == '"')
                    inQuotes = !inQuotes;
                else if (!inQuotes && ch == '(')
                    depth++;
                else if (!inQuotes && ch == ')' && --depth < 0)
                    break;
            }

            if (inQuotes)
            {
                _context.Report.AddMessage(MessageSeverity.Error, MessageID.LinkedExprUnballancedQuots, _text);
                return false;
            }
            if (depth != 0)
            {
                _context.Report.AddMessage(MessageSeverity.Error, MessageID.LinkedExprUnballancedBraces, _text);
                return false;
            }
            return true;
        }

        /// <summary>
        /// sum := item { '+' item }
        /// </summary>
        private bool ParseSum(out string result)
        {
            List<string> items = new List<string>();
            do
            {
                string item;
                if (!ParseItem(out item))
                {
                    result = null;
                    return false;
                }
                items.Add(item);
            }
            while (Accept('+'));

            result = string.Join(" & ", items);
            return true;
        }

        /// <summary>
        /// item := "text" | number | name | '(' sum ')'
        /// </summary>
        private bool ParseItem(out string result)
        {
            result = null;
            SkipSpaces();
            if (_pos >= _text.Length)
                return NotSupported(_text);

            if (_text[_pos] == '"')
            {
                int end = _text.IndexOf('"', _pos + 1);
                result = _text.Substring(_pos, end - _pos + 1);
                _pos = end + 1;
                return true;
            }

            if (Accept('('))
            {
                string inner;
                if (!ParseSum(out inner))
                    return false;
                if (!Accept(')'))
                    return NotSupported(_text);
                result = "(" + inner + ")";
                return true;
            }

            int start = _pos;
            while (_pos < _text.Length && IsNameChar(_text[_pos]))
            {
                _pos++;
            }
            string name = _text.Substring(start, _pos - start);
            if (name.Length == 0)
                return NotSupported(_text);

            if (Accept('('))
                return NotSupported(name);

            if (_context.DocumentConverter.IsValidObjectName(name))
            {
                result = VariableReference(name);
                return true;
            }
            if (name.All(char.IsDigit))
            {
                result = name;
                return true;
            }
            return NotSupported(name);
        }

        private string VariableReference(string objectName)
        {
            string variableName = _context.DocumentConverter.GetVariableNameOfObject(objectName);
            return LvConverterUtilities.HasBadCharactersInName(variableName)
                ? string.Format("{{{0}}}", variableName)
                : variableName;
        }

        private bool Accept(char ch)
        {
            SkipSpaces();
            if (_pos < _text.Length && _text[_pos] == ch)
            {
                _pos++;
                return true;
            }
            return false;
        }

        private void SkipSpaces()
        {
            while (_pos < _text.Length && char.IsWhiteSpace(_text[_pos]))
            {
                _pos++;
            }
        }

        private bool NotSupported(string what)
        {
            _context.Report.AddMessage(MessageSeverity.Error, MessageID.LinkedFunctionIsNotSupported, what);
            return false;
        }
    }
}
