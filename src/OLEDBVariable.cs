/*
 * Reads OLE DB connection details from a connection file in the source connection directory, named
 * by the object's ConnectionString. A missing file or an empty connection string is reported as an
 * error, but a value is still returned. For custom SQL, the table name comes from the "Table" key
 * of the file's "**Connection**" section. The connection name is that file's name without its
 * extension.
 */
using System.Data.OleDb;
using System.IO;
using static Converter.Database;

namespace LvConverter
{
    public class OLEDBVariable : DataBaseVariable
    {
        public OLEDBVariable(ConversionContext context, LvObjects.DBData_Object stDb, int? fieldLength, string objectName)
            : base(context, stDb, fieldLength, objectName)
        { }

        protected override ConnectionTechnology Technology
        {
            get { return ConnectionTechnology.Dbf; }
        }
        protected override string TableName
        {
            get
            {
                if (IsCustomSql)
                {
                    var conPath = Path.Combine(Context.Options.SourceDirectories.DbConnectionFilePath, DbDataObject.ConnectionString);
                    if (!File.Exists(conPath))
                    {
                        Context.Report.AddMessage(MessageSeverity.Error, MessageID.DbConnectionNotFound, conPath);
                    }
                    // When the file is missing, GetIniString is still called, with an empty string
                    // as its default.
                    return LvConverterUtilities.GetIniString(conPath, "**Connection**", "Table", string.Empty);

                }
                return base.TableName;
            }
        }
        protected override string ConnectionString
        {
            get
            {
                var conPath = Path.Combine(Context.Options.SourceDirectories.DbConnectionFilePath, DbDataObject.ConnectionString);
                if (!File.Exists(conPath))
                {
                    Context.Report.AddMessage(MessageSeverity.Error, MessageID.DbConnectionNotFound, conPath);
                }
                var connectionStringFromFile = Context.Loader.GetOLEDBConnectionString(conPath);
                if (string.IsNullOrEmpty(connectionStringFromFile))
                {
                    Context.Report.AddMessage(MessageSeverity.Error, MessageID.DbConnectionStringIsEmpty, DbDataObject.ConnectionString);
                }

                var connectionStringBuilder =  new OleDbConnectionStringBuilder();
                // The builder is empty, so the result is the file's connection string after a
                // leading semicolon.
                return string.Format("{0};{1}", connectionStringBuilder.ConnectionString, connectionStringFromFile);
            }
        }
        protected override string ConnectionName
        {
            get { return Path.GetFileNameWithoutExtension(Path.Combine(Context.Options.SourceDirectories.DbConnectionFilePath, DbDataObject.ConnectionString)); }
        }
    }
}
