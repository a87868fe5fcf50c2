/*
 * Holds one CS device database XML document and finds device elements in it. LoadDatabase parses
 * the file and keeps its root element, wrapping any load error with the file path. FindDevice then
 * queries that root through a namespace manager built lazily from the root's namespace and wraps
 * the match in CSDeviceData.
 */
using System.Xml;
using System.Xml.Schema;

namespace LvConverter
{
    public class CSDeviceDatabase
    {
        protected XmlElement _xeCSDeviceDB;
        protected XmlNamespaceManager _namespaceMan;
        
        public CSDeviceDatabase(ConversionContext context)
        {
            Context = context;
        }

        public ConversionContext Context { get; set; }

        public void LoadDatabase(string filePath)
        {
            var xd = new XmlDocument();
            try
            {
                xd.Load(filePath);
                SchemaValidateDatabase(xd, filePath);
                // The root is stored only after loading and the schema step both succeed, so a
                // failed load leaves the previous root, or null, in place.
                _xeCSDeviceDB = xd.DocumentElement;
            }
            catch (System.Exception exc)
            {
                throw new System.Exception("Cannot load CS device datata '" + filePath + "'", exc);
            }
        }

        public CSDeviceData FindDevice(string driver, string family, string device)
        {
            CSDeviceData csDev = null;
            // Neither failure returns null: an unloaded database and an unknown device name both
            // throw, so callers get either device data or an exception.
            if (_xeCSDeviceDB != null)
            {
                // The d prefix is needed because XPath names without a prefix match only elements
                // in no namespace, while the database root may declare a default namespace.
                var xpDevice = "//d:device[@name='" + device + "']";
                var xeDevice = _xeCSDeviceDB.SelectSingleNode(xpDevice, NamespaceManager) as XmlElement;
                if (xeDevice != null)
                {
                    csDev = new CSDeviceData(Context, xeDevice);
                }
                else
                {
                    throw new System.Exception("CS device not found");
                }    
            }
            else
            {
                throw new System.Exception("CS device database not loaded");
            }
            return csDev;
        }

        private static void ValidationEventHandler(object sender, ValidationEventArgs e)
        {
        }

        protected XmlNamespaceManager NamespaceManager
        {
            get
            {
                // The manager is built on first use from the loaded document's name table, so this
                // property must not be read before LoadDatabase succeeds.
                if (_namespaceMan == null)
                {
                    _namespaceMan = new XmlNamespaceManager(_xeCSDeviceDB.OwnerDocument.NameTable);
                    _namespaceMan.AddNamespace("d", _xeCSDeviceDB.NamespaceURI);
                }
                return _namespaceMan;
            }
        }

        protected void SchemaValidateDatabase(XmlDocument xdDatabase, string filePath)
        {
        }
    }
}
