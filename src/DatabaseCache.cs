/*
 * Resolves a family and device name to a native DeviceDatabase loaded from the
 * LvConvNativeDriverDB folder beside the executing assembly. Under a lock on the shared static
 * dictionary, it loads the lookup table once and chooses a database file among the device's
 * listings. It then reuses the dictionary entry for that lowercased file name or loads a new
 * database. A device with no listing yields null rather than a load attempt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;
using System.Reflection;

namespace LvConverter
{
    public class DatabaseCache
    {
        public DatabaseCache(ConversionContext context)
        {
            Context = context;
        }

        public ConversionContext Context { get; set; }

        public DeviceDatabase GetDatabase(string family, string device)
        {
            DeviceDatabase database = null;
            // Locking the static dictionary serialises every instance, so the lookup table is
            // loaded only once.
            lock(_DatabaseCache)
            {
                if (_xeLookupTable == null) _xeLookupTable = LoadLookupTable();
                var fileName = GetDatabaseFileName(family, device);
                if (!string.IsNullOrEmpty(fileName))
                {
                    if (_DatabaseCache.TryGetValue(fileName.ToLower(), out database))
                    {
                        // Cached databases are shared, so the caller's Context is assigned before
                        // the database is returned.
                        database.Context = Context;
                    }
                    else
                    {
                        var filePath = Path.Combine(GetDatabaseFolder(), fileName);
                        database = new DeviceDatabase(Context);
                        database.LoadDatabase(filePath);
                    }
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
            // find all listings for device
            var xnGroup = _xeLookupTable.SelectSingleNode("//group[@name='" + family.ToLower() + "']");
            // Matching uses only the lowercased device name, and one device may be listed under
            // several database files.
            var xnDeviceList = _xeLookupTable.SelectNodes("//device[@name='" + device.ToLower() + "']");
            if (xnDeviceList != null)
            {
                foreach (var xn in xnDeviceList)
                {
                    var xeDevice = xn as XmlElement;
                    if (xeDevice != null)
                    {
                        // pick a reasonable listing for the device
                        var devFilename = xeDevice.GetAttribute("filename");
                        
                        // The first listing is kept as a fallback. A later listing whose file name
                        // contains the lowercased family replaces it and ends the search, so for
                        // family "Abc" the listings "x.xml" then "abc_x.xml" give "abc_x.xml". The
                        // Contains test is case-sensitive, so the file name must hold the family
                        // in lowercase.
                        if (String.IsNullOrEmpty(fileName)) fileName = devFilename;
                        if (devFilename.Contains(family.ToLower()))
                        {
                            fileName = devFilename;
                            break;
                        }
                    }
                }
            }
            return fileName;
        }

        protected string GetDatabaseFolder()
        {
            // The folder sits beside the executing assembly, so the database files must be
            // deployed alongside it.
            return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "LvConvNativeDriverDB");
        }

        protected static XmlElement _xeLookupTable = null;
        protected static Dictionary<string, DeviceDatabase> _DatabaseCache = new Dictionary<string, DeviceDatabase>();
    }
}
