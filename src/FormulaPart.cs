namespace LvConverter
{
    /// <summary>
    /// One part of a formula that MultiAIBarcodeProcessor and MaxicodeProcessor build field by
    /// field, read through the object's data source: a form variable prompting for the field when
    /// printed, the parsed expression in parentheses when linked (or "" when it can't be parsed),
    /// a database variable keyed on the field's database field, else the field as fixed text.
    /// </summary>
    internal static class FormulaPart
    {
        public static string Create(ConversionContext context, short datasource, LvObjects.DBData_Object stDb, string objectName,
                                    string data, string dbField, string prompt)
        {
            switch ((LvConstants.LvObjectsDatasources)datasource)
            {
                case LvConstants.LvObjectsDatasources.WHENPRINTED:
                    return new FormVariable(context, objectName).CreateFormVariableForWhenprinted(prompt, data);
                case LvConstants.LvObjectsDatasources.LINKED:
                    ParseLinkedExpression parser = new ParseLinkedExpression(context);
                    return !string.IsNullOrEmpty(data) && parser.Parse(data) ? "(" + parser.Expression + ")" : "\"\"";
                case LvConstants.LvObjectsDatasources.DATABASE:
                case LvConstants.LvObjectsDatasources.ODBCDB:
                case LvConstants.LvObjectsDatasources.OLEDB:
                    if (string.IsNullOrEmpty(dbField))
                        return "\"\"";
                    DataBaseVariable database;
                    if (datasource == (short)LvConstants.LvObjectsDatasources.DATABASE)
                        database = new DBFVariable(context, stDb, objectName);
                    else if (datasource == (short)LvConstants.LvObjectsDatasources.ODBCDB)
                        database = new ODBCVariable(context, stDb, null, objectName);
                    else
                        database = new OLEDBVariable(context, stDb, null, objectName);
                    database.SpecificKeyFieldName = dbField;
                    return database.CreateDataBase();
                default:
                    return "\"" + data + "\"";
            }
        }
    }
}
