// Stand-in for the target product's label document library (namespace Converter): the variables.
using System.Collections.Generic;

namespace Converter
{
    public class Variables
    {
        public ImportCollection Imports { get; set; }
        public CounterCollection Counters { get; set; }
        public DateCollection Dates { get; set; }
        public FormulaCollection Formulas { get; set; }
        public TableLookupCollection TableLookups { get; set; }
    }

    /// <summary>Variables by name; an unknown name gives null.</summary>
    public class ImportCollection : List<Import>
    {
        public Import this[string name] => Find(i => i.Name == name);
    }

    /// <summary>Formulas by name; an unknown name gives null.</summary>
    public class FormulaCollection : List<Formula>
    {
        public Formula this[string name] => Find(f => f.Name == name);
    }

    public class CounterCollection : List<CounterSettings> { }
    public class DateCollection : List<Date> { }
    public class TableLookupCollection : List<TableLookup> { }

    public enum EnumVariableType { enumVarTypeFree, enumVarTypeDb, enumVarTypeForm, Formula }
    public enum EnumVariableGlobal { enumVarGlobalLocal, enumVarGlobalToFile, enumVarGlobalToSheet }

    /// <summary>A variable. Value and CounterSettings are fields: callers pass them by ref/out.</summary>
    public class Import
    {
        public string Value;
        public CounterSettings CounterSettings;
        public EnumVariableType Type { get; set; }
        public string Name { get; set; }
        public Input Input { get; set; }
        public Output Output { get; set; }
        public bool IsCounter { get; set; }
        public EnumVariableGlobal Global { get; set; }
        public string FileName { get; set; }
        public bool IsPortWatch { get; set; }
    }

    public class Input
    {
        public bool ClearAfterPrinting { get; set; }
        public bool DisplayInFiller { get; set; }
        public bool IsValueFromPickList { get; set; }
        public bool MandatoryField { get; set; }
        public string Mask { get; set; }
        public int MinLength { get; set; }
        public PickList PickList { get; set; }
        public string Prompt { get; set; }
        public bool RepeatPrompt { get; set; }
        public bool RestoreAfterPrinting { get; set; }
        public string RestoreToValue { get; set; }
        public bool SkipSpaces { get; set; }
        public bool UpdateAfterPrinting { get; set; }
        public bool UsePickList { get; set; }
    }

    public class Output
    {
        public string AccumulatorFile { get; set; }
        public bool DisplayDecimal { get; set; }
        public bool IncludeInLogFile { get; set; }
        public int MaxLength { get; set; }
        public string OutputMask { get; set; }
        public string PadCharacter { get; set; }
        public int PadLength { get; set; }
        public string ThousandSeparator { get; set; }
    }

    public class CounterSettings
    {
        public int Base { get; set; }
        public string CarryFromVariableName { get; set; }
        public string Increment { get; set; }
        public string MaxValue { get; set; }
        public int Repeat { get; set; }
        public string ResetValue { get; set; }
    }

    public class PickList
    {
        public string Name { get; set; }
        public int DefaultID { get; set; }
        public List<string> Values { get; set; }
        public bool IsShared { get; set; }
        public EnumPickListCreationMode CreationMode { get; set; }

        public enum EnumPickListCreationMode { enumReferenceToDevicesFolder }
    }

    public class Formula
    {
        public string Name { get; set; }
        public string Expression { get; set; }
        public Output Output { get; set; }
        public bool IsCounter { get; set; }
        public CounterSettings CounterSettings { get; set; }
    }

    /// <summary>The settings of a date or time variable (DateVariable._date).</summary>
    public class Date
    {
        public string Name { get; set; }
        public string Format { get; set; }
        public int OffsetUnit { get; set; }
        public string OffsetVariableName { get; set; }
        public int OffsetValue { get; set; }
    }

    public class TableLookup
    {
        public string Name { get; set; }
        public string DatabaseSource { get; set; }
        public EnumDatabaseType DatabaseType { get; set; }
        public string TableName { get; set; }
        public string OutputField { get; set; }
        public List<SearchField> SearchFields { get; set; }
        public Output Output { get; set; }
        public bool IsCounter { get; set; }
        public CounterSettings CounterSettings { get; set; }

        public enum EnumDatabaseType { enumDB_ODBC, enumDB_OLEDB }
    }

    public class SearchField
    {
        public string TableField { get; set; }
        public string VariableName { get; set; }
    }
}
