/*
 * Sets up an OLE DB connection to a dBASE table whose folder is the destination data directory,
 * using the Jet provider. When the dbf name is longer than eight characters or contains one of the
 * listed characters, the constructor picks a replacement name. The replacement is cleaned,
 * truncated, and given a counter suffix until the name in the destination directory is free or
 * holds a byte-identical file. InitDataBaseProperties then copies every source file sharing the
 * base name under the new name and reports a rename warning. The chosen name is what TableName
 * returns.
 */
using System;
using System.Data.OleDb;
using System.IO;
using static Converter.Database;

namespace LvConverter
{
    public class DBFVariable : OLEDBVariable
    {
        private const int MaxDosFileNameLength = 8;
        private const string BadCharacterInDbfFileName = ".()#@$~'-=^*,;:&{}|°Ј¤%µ?/§І+\"Ё";

        private readonly string _uniqueDbfName;

        /// <summary>
        /// Returns false when the candidate file does not exist, meaning the name is free, or when
        /// it matches the original byte for byte, meaning it can be reused. Returns true when the
        /// lengths differ or any 8-byte chunk differs.
        /// </summary>
        private static bool NeedMakeUniqueConnectionName(string originalName, string uniqueName)
        {
            if (!File.Exists(uniqueName))
                return false;
            var originalFile = new FileInfo(originalName);
            var uniqueFile = new FileInfo(uniqueName);
            // The length check runs first, so the chunk loop below only ever compares files of
            // equal size.
            if (originalFile.Length != uniqueFile.Length)
                return true;

            using (var streamOriginalFile = File.Open(originalName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var streamUniqueFile = File.Open(uniqueName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                var buff1 = new byte[64 * 64];
                var buff2 = new byte[64 * 64];
                while (streamOriginalFile.Read(buff1, 0, 64 * 64) > 0)
                {
                    var bytesRead = streamUniqueFile.Read(buff2, 0, 64 * 64);
                    var count = (int) Math.Ceiling(bytesRead / 8.0);
                    for (var i = 0; i < count; i++)
                    {
                        if (BitConverter.ToInt64(buff1, i * 8) != BitConverter.ToInt64(buff2, i * 8))
                            return true;
                    }
                }
            }

            return false;
        }
        /// <summary>
        /// Strips listed characters and cuts the result to eight characters. While that name is
        /// taken by a different file, it is rebuilt from the full cleaned name plus a counter.
        /// Example: "Sales-Report" becomes "SalesReport", then "SalesRep"; if that is taken,
        /// counter 1 gives "SalesRe1".
        /// </summary>
        private string MakeUniqueConnectionName(string dbFullFilePath)
        {
            var sFileName = Path.GetFileNameWithoutExtension(dbFullFilePath);
            var literals = BadCharacterInDbfFileName;
            for (var i = 0; i < literals.Length; i++)
            {
                var c = literals[i];
                if (sFileName.LastIndexOf(c) != -1)
                {
                    sFileName = sFileName.Replace(c.ToString(), "");
                }
            }
            // The untruncated cleaned name is kept, so each suffixed attempt starts from the full
            // name rather than an earlier attempt.
            var cleanName = sFileName;
            if (sFileName.Length > MaxDosFileNameLength)
                sFileName = sFileName.Substring(0, MaxDosFileNameLength);

            var suffixNumber = 1;

            while (NeedMakeUniqueConnectionName(dbFullFilePath, Path.Combine(Context.Options.DestinationDirectories.DataPath, sFileName + ".dbf")))
            {
                var digitLen = suffixNumber.ToString().Length;
                // Suffixed names are rebuilt from the cleaned name, and the prefix is shortened by
                // the counter's digit count, e.g. counter 12 keeps six characters.
                sFileName = string.Format("{0}{1}", cleanName.Substring(0, cleanName.Length + digitLen > MaxDosFileNameLength ? MaxDosFileNameLength - digitLen : cleanName.Length), suffixNumber);
                suffixNumber++;
            }

            return sFileName;
        }
        private string UniqueDbfName { get { return _uniqueDbfName; } }

        public DBFVariable(ConversionContext context, LvObjects.DBData_Object stDb, string objectName)
            : base(context, stDb, null, objectName)
        {
            var fileName = DbfName + ".dbf";
            var fullFileName = Path.Combine(Context.Options.SourceDirectories.DatabaseFilePath, fileName);
            // Defaults to the original name, so a missing source file or an acceptable name leaves
            // the table name unchanged.
            _uniqueDbfName = DbfName;

            if (!File.Exists(fullFileName))
            {
                Context.Report.AddMessage(MessageSeverity.Error, MessageID.DbConnectionNotFound, fullFileName);
                // Returns after reporting, so no unique name is computed for a file that is
                // absent.
                return;
            }
            if(DbfFileNameIsLong || DbfName.IndexOfAny(BadCharacterInDbfFileName.ToCharArray()) > 0)
                _uniqueDbfName = MakeUniqueConnectionName(fullFileName);
        }

        protected override ConnectionTechnology Technology
        {
            get { return ConnectionTechnology.Dbf; }
        }
        protected override string ConnectionString
        {
            get
            {
                // Data Source is a directory because Jet's dBASE driver treats each .dbf file in
                // it as a table. The table is then chosen through TableName, not here.
                return new OleDbConnectionStringBuilder
                {
                    { "Provider", "Microsoft.Jet.OLEDB.4.0" },
                    { "Data Source", Context.Options.DestinationDirectories.DataPath},
                    { "Persist Security Info", false},
                    { "Extended Properties", "dBASE IV"}
                }.ConnectionString;
            }
        }
        private bool DbfFileNameIsLong { get { return DbfName.Length > MaxDosFileNameLength; } }
        private string DbfName { get { return DbDataObject.dbfname; } }
        protected override string ConnectionName { get { return DbfName; } }
        protected override string TableName { get { return UniqueDbfName; } }

        protected override void InitDataBaseProperties()
        {
            base.InitDataBaseProperties();
            // The comparison ignores case, so names differing only in case count as the same and
            // nothing is copied.
            if (String.Compare(UniqueDbfName, DbfName, true) == 0)
                return;
            // The ".*" pattern picks up every file with the same base name and any extension, so
            // companion files are copied with the table. Overwrite is on, so a rerun replaces
            // earlier copies.
            foreach (var file in Directory.GetFiles(Context.Options.SourceDirectories.DatabaseFilePath, DbfName + ".*"))
            {
                    File.Copy(file, Path.Combine(Context.Options.DestinationDirectories.DataPath,UniqueDbfName + Path.GetExtension(file)), true);
            }
            Context.Report.AddMessage(MessageSeverity.Warning, MessageID.DbfFileWillBeRenamed, DbfName + ".dbf", UniqueDbfName + ".dbf");
        }

    }
}
