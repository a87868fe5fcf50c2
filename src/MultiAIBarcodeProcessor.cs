using System.Collections.Generic;

namespace LvConverter
{
    /// <summary>
    /// Builds the data of a multi-AI GS1-128 barcode: each application identifier (AI_1 to AI_6)
    /// followed by its data, read through the barcode's data source, in one formula variable.
    /// </summary>
    public class MultiAIBarcodeProcessor
    {
        /// <summary>
        /// First two digits of the AIs whose data has a predefined length; every other AI is
        /// closed by FNC1 when more data follows.
        /// </summary>
        private static readonly string[] PredefinedLengthAIs =
            { "00", "01", "02", "03", "04", "11", "12", "13", "14", "15", "16", "17", "18", "19", "20", "31", "32", "33", "34", "35", "36", "41" };

        private readonly ConversionContext _context;
        private readonly LvObjects.Barcode_Object _barcode;

        public MultiAIBarcodeProcessor(ConversionContext context, LvObjects.Barcode_Object barcode)
        {
            _context = context;
            _barcode = barcode;
        }

        private string ObjectName
        {
            get { return _barcode.object_name; }
        }

        /// <summary>
        /// Returns the name of a formula such as "01"&"09501101530003"&"10"&"ABC"&"{FNC1}"&"21"&"7".
        /// Fixed data is quoted; other sources give a variable name (or a parsed linked expression)
        /// per AI. AI_1 to AI_4 take their database field from data_field1 to 4, AI_5 and AI_6
        /// from dbf_data_field5 and 6. Empty AIs are skipped.
        /// </summary>
        public string CreateMultiAiDataWithFormula()
        {
            var ais = new[]
            {
                new[] { _barcode.AI_1, _barcode.data_field1, _barcode.data_field1 },
                new[] { _barcode.AI_2, _barcode.data_field2, _barcode.data_field2 },
                new[] { _barcode.AI_3, _barcode.data_field3, _barcode.data_field3 },
                new[] { _barcode.AI_4, _barcode.data_field4, _barcode.data_field4 },
                new[] { _barcode.AI_5, _barcode.data_field5, _barcode.dbf_data_field5 },
                new[] { _barcode.AI_6, _barcode.data_field6, _barcode.dbf_data_field6 },
            };
            var parts = new List<string>();
            bool needsSeparator = false;
            foreach (var ai in ais)
            {
                if (string.IsNullOrEmpty(ai[0]))
                    continue;
                if (needsSeparator)
                    parts.Add("\"{FNC1}\"");
                parts.Add("\"" + ai[0] + "\"");
                parts.Add(GetAIData(ai[0], ai[1], ai[2]));
                needsSeparator = ai[0].Length < 2 || System.Array.IndexOf(PredefinedLengthAIs, ai[0].Substring(0, 2)) < 0;
            }
            FormulaVariable formulaVariable = new FormulaVariable(_context, ObjectName, true);
            return formulaVariable.CreateLinked(parts.Count == 0 ? "\"\"" : string.Join("&", parts));
        }

        private string GetAIData(string ai, string data, string dbField)
        {
            return FormulaPart.Create(_context, _barcode.datasource, _barcode.stDb, ObjectName, data, dbField, "(" + ai + ")");
        }
    }
}
