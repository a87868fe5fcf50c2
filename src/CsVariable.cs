using System;
using System.Linq;
using System.Text;

namespace LvConverter
{
    /// <summary>
    /// Base of the variables created in the document. The name is built from the object name and
    /// TypeName joined by '_' ("TEXT1_Formula"), or TypeName alone for an unnamed variable; every
    /// character other than a letter, digit or '_' becomes '_', and a number is appended ("TEXT1_Formula1",
    /// "TEXT1_Formula2", ...) while a variable of that name, in any case, is already in the document.
    /// </summary>
    public abstract class CsVariable
    {
        /// <summary>
        /// Longest text an old label object holds (TEXTBUFLEN less the terminator), so a converted
        /// value is never cut by the default output length.
        /// </summary>
        private const int DefaultMaxLength = LvObjects.TEXTBUFLEN - 1;

        protected CsVariable(ConversionContext context, string objectName, bool bConcatNameWithType)
        {
            Context = context;
            ObjectName = objectName;
            Name = MakeVariableNameUnique(context, MakeVariableNameValid(bConcatNameWithType ? ConcatNameWithType(objectName) : objectName));
        }

        /// <summary>
        /// The name comes from the virtual CreateVariableName, which derived classes may base on
        /// more of the object than its name.
        /// </summary>
        protected CsVariable(ConversionContext context, ObjectWithDSConverter obj)
        {
            Context = context;
            ObjectName = obj == null ? string.Empty : obj.ObjectName;
            Name = CreateVariableName(obj);
        }

        public ConversionContext Context { get; }

        /// <summary>
        /// Name of the variable in the document.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Name of the old label object the variable is made for.
        /// </summary>
        public string ObjectName { get; }

        public virtual global::Converter.Import VariableSettings { get; set; }

        protected abstract string TypeName { get; }

        protected virtual string CreateVariableName(ObjectWithDSConverter obj)
        {
            return MakeVariableNameUnique(Context, MakeVariableNameValid(ConcatNameWithType(obj == null ? string.Empty : obj.ObjectName)));
        }

        protected void SetDefaultOutput(global::Converter.Output output)
        {
            output.MaxLength = DefaultMaxLength;
            output.OutputMask = string.Empty;
            output.AccumulatorFile = string.Empty;
        }

        /// <summary>
        /// Keeps letters, digits and '_' and turns every other character into '_'; an empty name
        /// becomes TypeName.
        /// </summary>
        protected string MakeVariableNameValid(string name)
        {
            StringBuilder validName = new StringBuilder();
            foreach (char ch in (name ?? string.Empty).Trim())
            {
                validName.Append(char.IsLetterOrDigit(ch) || ch == '_' ? ch : '_');
            }
            return validName.Length == 0 ? TypeName : validName.ToString();
        }

        /// <summary>
        /// Appends 1, 2, ... to the name while an import, formula, date or table lookup of the
        /// document already has it, ignoring case.
        /// </summary>
        protected static string MakeVariableNameUnique(ConversionContext context, string name)
        {
            string uniqueName = name;
            for (int i = 1; IsNameInDocument(context, uniqueName); i++)
            {
                uniqueName = name + i;
            }
            return uniqueName;
        }

        private string ConcatNameWithType(string objectName)
        {
            return string.IsNullOrEmpty(objectName) ? TypeName : objectName + "_" + TypeName;
        }

        private static bool IsNameInDocument(ConversionContext context, string name)
        {
            if (context.Document == null || context.Document.Variables == null)
                return false;

            global::Converter.Variables variables = context.Document.Variables;
            Func<string, bool> same = n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase);
            return variables.Imports.Any(v => same(v.Name)) || variables.Formulas.Any(v => same(v.Name)) ||
                   variables.Dates.Any(v => same(v.Name)) || variables.TableLookups.Any(v => same(v.Name));
        }
    }
}
