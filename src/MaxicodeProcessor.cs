using System.Text;

namespace LvConverter
{
    /// <summary>
    /// Builds the message of a MaxiCode symbol in one formula variable. Modes 2 and 3 carry the
    /// UPS structured message: the "[)>" RS "01" GS "96" header, postal code, country code and
    /// class of service (the primary message, data_field1 to 3), then the MC_* fields separated
    /// by GS, closed by RS EOT. The control characters are written {RS}, {GS} and {EOT}, as the
    /// barcode data writes {FNC1}. Other modes carry text_string as fixed text.
    /// </summary>
    public class MaxicodeProcessor
    {
        private readonly ConversionContext _context;
        private readonly LvObjects.TwoDimSymb_Object _symbol;

        public MaxicodeProcessor(ConversionContext context, LvObjects.TwoDimSymb_Object symbol)
        {
            _context = context;
            _symbol = symbol;
        }

        private string ObjectName
        {
            get { return _symbol.object_name; }
        }

        /// <summary>
        /// Returns the name of a formula such as
        /// "[)>{RS}01{GS}96"&"841706672"&"{GS}"&"840"&"{GS}"&"001"&"{GS}"&"1Z12345675"&"{GS}UPSN{GS}"&...&"{RS}{EOT}".
        /// Fixed data is quoted; other sources give a variable name (or a parsed linked
        /// expression) per field, from the dbf_outfldname* and dbf_MC_* fields for databases.
        /// </summary>
        public string CreateMaxicode()
        {
            string expression;
            if (_symbol.mode == 2 || _symbol.mode == 3)
            {
                var sb = new StringBuilder("\"[)>{RS}01{GS}96\"");
                sb.Append("&").Append(Field(_symbol.data_field1, _symbol.dbf_outfldname1, "Postal code"));
                sb.Append("&\"{GS}\"&").Append(Field(_symbol.data_field2, _symbol.dbf_outfldname2, "Country code"));
                sb.Append("&\"{GS}\"&").Append(Field(_symbol.data_field3, _symbol.dbf_outfldname3, "Class of service"));
                sb.Append("&\"{GS}\"&").Append(Field(_symbol.MC_tracking_num, _symbol.dbf_MC_tracking_num, "Tracking number"));
                sb.Append("&\"{GS}UPSN{GS}\"&").Append(Field(_symbol.MC_UPS_shipper_num, _symbol.dbf_MC_UPS_shipper_num, "Shipper number"));
                sb.Append("&\"{GS}\"&").Append(Field(_symbol.MC_julian_pickup_date, _symbol.dbf_MC_julian_pickup_date, "Pickup day"));
                sb.Append("&\"{GS}\"&").Append(Field(_symbol.MC_shipment_id, _symbol.dbf_MC_shipment_id, "Shipment ID"));
                sb.Append("&\"{GS}\"&").Append(Field(_symbol.MC_package_num, _symbol.dbf_MC_package_num, "Package number"));
                sb.Append("&\"/\"&").Append(Field(_symbol.MC_total_packages, _symbol.dbf_MC_total_packages, "Total packages"));
                sb.Append("&\"{GS}\"&").Append(Field(_symbol.MC_package_weight, _symbol.dbf_MC_package_weight, "Package weight"));
                sb.Append("&\"{GS}\"&").Append(Field(_symbol.MC_address_validation, _symbol.dbf_MC_address_validation, "Address validation"));
                sb.Append("&\"{GS}\"&").Append(Field(_symbol.MC_ship_to_address, _symbol.dbf_MC_ship_to_address, "Ship to address"));
                sb.Append("&\"{GS}\"&").Append(Field(_symbol.MC_ship_to_city, _symbol.dbf_MC_ship_to_city, "Ship to city"));
                sb.Append("&\"{GS}\"&").Append(Field(_symbol.MC_ship_to_state, _symbol.dbf_MC_ship_to_state, "Ship to state"));
                sb.Append("&\"{RS}{EOT}\"");
                expression = sb.ToString();
            }
            else
                expression = "\"" + _symbol.text_string + "\"";
            FormulaVariable formulaVariable = new FormulaVariable(_context, ObjectName, true);
            return formulaVariable.CreateLinked(expression);
        }

        private string Field(string data, string dbField, string prompt)
        {
            return FormulaPart.Create(_context, _symbol.datasource, _symbol.stDb, ObjectName, data, dbField, prompt);
        }
    }
}
