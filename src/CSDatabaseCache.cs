/*
 * Resolves a family and device name to a CSDeviceDatabase loaded from the LvConvCSDriverDB folder
 * beside the executing assembly. GetDatabase first makes sure the shared lookup table XML is
 * loaded. It then maps the device name to a database file name through that table. Finally it
 * either reuses the static dictionary entry for the lowercased file name or constructs and loads a
 * new database. The lookup table and the dictionary are static, so every instance shares them.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Reflection;

namespace LvConverter
{
    public class CSDatabaseCache
    {
        public ConversionContext Context { get; set; }
        public CSDatabaseCache(ConversionContext context)
        {
            Context = context;
        }

        public CSDeviceDatabase GetDatabase(string family, string device)
        {
            CSDeviceDatabase database = null;
            // The static dictionary doubles as the lock, so concurrent callers across all
            // instances load the lookup table only once and see a consistent dictionary.
            lock(_CSDatabaseCache)
            {
                if (_xeLookupTable == null) _xeLookupTable = LoadLookupTable();
                var fileName = GetDatabaseFileName(family, device);
                if(_CSDatabaseCache.TryGetValue(fileName.ToLower(), out database))
                {
                    // A reused database is shared, so its Context is switched to this cache's
                    // context before it is returned.
                    database.Context = Context;
                }
                else
                {
                    // An unlisted device yields an empty file name, so the path becomes the bare
                    // folder and LoadDatabase reports a load failure.
                    var filePath = Path.Combine(GetDatabaseFolder(), fileName);
                    database = new CSDeviceDatabase(Context);
                    database.LoadDatabase(filePath);
                }
            }
            return database;
        }

        protected XmlElement LoadLookupTable()
        {
            var lookupPath = Path.Combine(GetDatabaseFolder(), "_LookupTable.xml");
            var xdLookup = new XmlDocument();
            xdLookup.Load(lookupPath);
            return xdLookup.DocumentElement;
        }

        protected string GetDatabaseFileName(string family, string device)
        {
            var fileName = String.Empty;
            var xnGroup = _xeLookupTable.SelectSingleNode("//group[@name='" + family.ToLower() + "']");
            // Matching uses only the lowercased device name. The first matching device element
            // anywhere in the table supplies the filename attribute, and no match returns an empty
            // string.
            var xeDevice = _xeLookupTable.SelectSingleNode("//device[@name='" + device.ToLower() + "']") as XmlElement;
            if (xeDevice != null)
            {
                fileName = xeDevice.GetAttribute("filename");
            }
            return fileName;
        }

        protected string GetDatabaseFolder()
        {
            return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "LvConvCSDriverDB");
        }

        protected static XmlElement _xeLookupTable = null;
        protected static Dictionary<string, CSDeviceDatabase> _CSDatabaseCache = new Dictionary<string, CSDeviceDatabase>();
    }
}
