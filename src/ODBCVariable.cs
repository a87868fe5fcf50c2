/*
 * Builds the ODBC connection for a label. It reads the DSN name from the label's ODBC string and
 * looks up a saved connection with that name among cached ODBC connections. Keys that are missing
 * or empty in the label's string are filled in from the saved one. The saved connection's DBQ or
 * DefaultDir decides whether dbfname is used whole as the table name with no schema. The
 * connection string and DBQ are stored in fields after the first lookup, and the connection list
 * is loaded once per instance.
 */
using System;
using System.Data.Odbc;
using Converter;
using static Converter.Database;

namespace LvConverter
{
    public class ODBCVariable : DataBaseVariable
    {
        private string _dbq = string.Empty;
        private DatabaseConnections _odbcConnections;
        private string _connectionString = string.Empty;

        public ODBCVariable(ConversionContext context, LvObjects.DBData_Object stDb, int? fieldLength, string objectName)
            : base(context, stDb, fieldLength, objectName)
        { }

        /// <summary>
        /// Empty when the key is absent (TryGetValue leaves the value null).
        /// </summary>
        public string UserID(OdbcConnectionStringBuilder connStr)
        {
            object uid;
            connStr.TryGetValue("UID", out uid);
            return Convert.ToString(uid);
        }
        /// <summary>
        /// Reads PWD the same way UserID reads UID.
        /// </summary>
        public string Password(OdbcConnectionStringBuilder connStr)
        {
            object pwd;
            connStr.TryGetValue("PWD", out pwd);
            return Convert.ToString(pwd);
        }

        /// <summary>
        /// Reparsed from the label on each access; nothing is cached.
        /// </summary>
        private string DsnName
        {
            get { return DsnNameFromConnectionString(Context.Loader.GetLabel().ODBCstr);}
        }
        protected override string ConnectionName { get { return DsnName; } }

        /// <summary>
        /// The check for the ".dsn" suffix is case-sensitive, and overrides may change it.
        /// </summary>
        protected virtual bool IsDsnFromFile(string dsnName)
        { return dsnName.EndsWith(".dsn"); }

        /// <summary>
        /// Returns the saved connection's string for the label's DSN, not the label's own string,
        /// or empty when no saved connection matches.
        /// </summary>
        protected string GetConnectionStringFromLabel()
        {
            var databaseConnectionOdbc = FindDatabaseConnectionOdbc(DsnName);
            if (databaseConnectionOdbc != null)
                return databaseConnectionOdbc.ConnectionString;
            return string.Empty;
        }

        protected virtual string DBQ
        {
            get
            {
                // Only a found value is cached. When both keys are absent, empty is returned and
                // the next access parses again.
                if (string.IsNullOrEmpty(_dbq))
                {
                    var conn = new OdbcConnectionStringBuilder(GetConnectionStringFromLabel());
                    object dbq;
                    if (!conn.TryGetValue("DBQ", out dbq))
                    {
                        // DefaultDir is the fallback when the saved string has no DBQ.
                        if (!conn.TryGetValue("DefaultDir", out dbq))
                        {
                            return string.Empty;
                        }
                    }
                    _dbq = dbq.ToString();
                }
                return _dbq;
            }
        }
        protected override string TableName
        {
            get
            {
                // A dbfname starting with "." falls through to the base table name even when a
                // directory is known.
                if (!string.IsNullOrEmpty(DBQ) && !DbDataObject.dbfname.StartsWith("."))
                {
                    return DbDataObject.dbfname;
                }

                return base.TableName;
            }
        }
        /// <summary>
        /// No schema when dbfname is taken whole as the table name (see TableName).
        /// </summary>
        protected override string SchemaName
        {
            get { return !string.IsNullOrEmpty(DBQ) && !DbDataObject.dbfname.StartsWith(".") ? string.Empty : base.SchemaName; }
        }
        protected override ConnectionTechnology Technology
        {
            get { return ConnectionTechnology.Odbc; }
        }

        private static string DsnNameFromConnectionString(string connectionString)
        {
            var csb = new OdbcConnectionStringBuilder(connectionString);
            var dsn = csb["DSN"];
            return dsn.ToString();
        }
        protected override string ConnectionString
        {
            get
            {
                if (string.IsNullOrEmpty(_connectionString))
                {
                    var odbcConnectionStr = Context.Loader.GetLabel().ODBCstr;
                    var dsnName = DsnNameFromConnectionString(odbcConnectionStr);
                    var databaseConnectionOdbc = FindDatabaseConnectionOdbc(dsnName);

                    var csbCurrentString = new OdbcConnectionStringBuilder(odbcConnectionStr);

                    if (databaseConnectionOdbc != null)
                    {
                        var csbOldString = new OdbcConnectionStringBuilder(databaseConnectionOdbc.ConnectionString);

                        // Example: label "DSN=S;UID=" with saved "DSN=S;UID=u;DBQ=d" gives
                        // "DSN=S;UID=u;DBQ=d". The empty UID is filled, DBQ is added, and keys
                        // already set in the label string keep the label's values.
                        foreach (var key in csbOldString.Keys)
                        {
                            if (!csbCurrentString.ContainsKey((string)key) ||
                                string.IsNullOrEmpty(csbCurrentString[(string)key].ToString()))
                            {
                                csbCurrentString.Add((string)key, csbOldString[(string)key]);
                            }
                        }

                        if (IsDsnFromFile(dsnName))
                        {
                            // For file DSNs, the saved connection's DSN value replaces the
                            // label's.
                            csbCurrentString.Dsn = csbOldString.Dsn;
                        }
                        csbCurrentString.Remove("UserID");
                    }
                    else
                    {
                        // On a failed lookup, the error is reported and the label's string is used
                        // as it is. It is still cached, so the error is reported only once per
                        // instance.
                        Context.Report.AddMessage(MessageSeverity.Error, MessageID.DbConnectionNotFound, dsnName);
                    }
                    // A non-empty result is cached, so later changes to the label are not picked
                    // up by this instance.
                    _connectionString = csbCurrentString.ConnectionString;
                }
                return _connectionString;
            }
        }
        private DatabaseConnectionOdbc FindDatabaseConnectionOdbc(string dsnName)
        {
            return OdbcConnections.FindConnectionDbName(dsnName, Technology) as DatabaseConnectionOdbc;
        }

        private DatabaseConnections OdbcConnections
        {
            get
            {
                if (_odbcConnections == null)
                    _odbcConnections = DatabaseConnections.GetOdbcConnections();
                return _odbcConnections;
            }
        }
    }
}
