// Stand-in for the target product's label document library (namespace Converter): databases and the store of ODBC connections.
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.IO;

namespace Converter
{
    /// <summary>A database the document reads from. The connection types are nested (reached with "using static Converter.Database;").</summary>
    public class Database
    {
        public string Name { get; set; }
        public ConnectionTechnology Technology { get; set; }
        public string ConnectionString { get; set; }
        public string QueryString { get; set; }
        public bool IsCustomSQL { get; set; }
        public EnumState State { get; set; }
        public EnumCreationMode CreationMode { get; set; }

        public enum ConnectionTechnology { Odbc, Dbf }
        public enum EnumState { enumSelectedInFilter }
        public enum EnumCreationMode { Fixed, Unique, UniqueIfNew }

        public abstract class DatabaseConnection
        {
            public string Name { get; set; }
            public string ConnectionString { get; set; }
            public abstract ConnectionTechnology Technology { get; }
        }

        public class DatabaseConnectionOdbc : DatabaseConnection
        {
            public override ConnectionTechnology Technology => ConnectionTechnology.Odbc;
        }

        /// <summary>The stored connections; here the ODBC data sources of this machine.</summary>
        public class DatabaseConnections : List<DatabaseConnection>
        {
            /// <summary>
            /// The data sources of unixODBC: the user file ($ODBCINI, else ~/.odbc.ini) before the
            /// system file ($ODBCSYSINI/odbc.ini, else /etc/odbc.ini). Each [section] is a DSN; its
            /// keys make the connection string, with DSN=section name.
            /// </summary>
            public static DatabaseConnections GetOdbcConnections()
            {
                var connections = new DatabaseConnections();
                string home = Environment.GetEnvironmentVariable("HOME") ?? Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                string userIni = Environment.GetEnvironmentVariable("ODBCINI") ?? Path.Combine(home, ".odbc.ini");
                string sysDir = Environment.GetEnvironmentVariable("ODBCSYSINI") ?? "/etc";
                foreach (string file in new[] { userIni, Path.Combine(sysDir, "odbc.ini") })
                {
                    if (!File.Exists(file))
                        continue;
                    OdbcConnectionStringBuilder dsn = null;
                    foreach (string raw in File.ReadAllLines(file))
                    {
                        string line = raw.Trim();
                        if (line.Length == 0 || line[0] == ';' || line[0] == '#')
                            continue;
                        if (line[0] == '[' && line.EndsWith("]"))
                        {
                            string name = line.Substring(1, line.Length - 2).Trim();
                            // [ODBC] and [ODBC Data Sources] are not data sources; a user DSN hides a system one of the same name.
                            dsn = name == "ODBC" || name == "ODBC Data Sources" || connections.FindConnectionDbName(name, ConnectionTechnology.Odbc) != null
                                ? null : new OdbcConnectionStringBuilder { Dsn = name };
                            if (dsn != null)
                                connections.Add(new DatabaseConnectionOdbc { Name = name, ConnectionString = dsn.ConnectionString });
                            continue;
                        }
                        int eq = line.IndexOf('=');
                        if (dsn == null || eq <= 0)
                            continue;
                        dsn[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
                        connections[connections.Count - 1].ConnectionString = dsn.ConnectionString;
                    }
                }
                return connections;
            }

            /// <summary>The connection of that technology whose name matches, ignoring case; null if none.</summary>
            public DatabaseConnection FindConnectionDbName(string name, ConnectionTechnology technology)
            {
                return Find(c => c.Technology == technology && string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
            }
        }
    }
}
