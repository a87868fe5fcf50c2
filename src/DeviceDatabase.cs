/*
 * Loads a device database XML file and creates a device converter for a named device in it.
 * LoadDatabase must run first: it keeps the root element and clears the cached namespace manager,
 * and FindDevice throws while no root is held. FindDevice wraps the matching device element in
 * DeviceData to read the converter type name. It then creates that type through reflection,
 * passing the context and the device element.
 */
using System;
using System.Xml;
using System.Xml.Schema;

namespace LvConverter
{
    public class DeviceDatabase
    {
        public DeviceDatabase(ConversionContext context)
        {
            Context = context;
        }

        public ConversionContext Context { get; set; }

        //
        // Load database file
        //

        public void LoadDatabase(string filePath)
        {
            XmlDocument xdDatabase = new XmlDocument();
            
            try
            {
                xdDatabase.Load(filePath);
                SchemaValidateDatabase(xdDatabase, filePath);
                
                _xeDeviceDB = xdDatabase.DocumentElement;
                // Cleared so the manager is rebuilt against the new document's name table and root
                // namespace.
                _namespaceMan = null;
            }
            catch (Exception ex)
            {
                // Any load failure is rethrown with the path, keeping the original as the inner
                // exception. A previously loaded database stays in place, because the fields are
                // set only after loading succeeds.
                throw new Exception("Cannot load device datata '" + filePath + "'", ex);
            }
        }

        //
        // Find specific device configuration in the database
        //

        public DeviceConverter FindDevice(string name)
        {
            DeviceConverter devConv = null;
            
            // Database not loaded???
            
            if (_xeDeviceDB != null)
            {
                // Find the device itself.
            
                string xpath = "//d:device[@name='" + name + "']";
                // The // step searches the whole document, so a device is found at any depth and
                // the first one in document order wins. No match returns null instead of throwing.
                XmlElement xeDevice = _xeDeviceDB.SelectSingleNode(xpath, NamespaceManager) as XmlElement;
                if (xeDevice != null)
                {
                    // Define the concrete data 
                
                    DeviceData device = new DeviceData(Context, xeDevice);
                    // Read from the device element only, as an optional and non-inherited
                    // property; without it the base DeviceConverter type is used. Type.GetType
                    // needs an assembly-qualified name unless the type lives in the calling
                    // assembly or the core library.
                    string devConvType = device.GetPropertyOpt("convertertype", typeof(DeviceConverter).FullName);

                    // Instantiate device converter
                    Type tpDevConv = Type.GetType(devConvType);
                    if (tpDevConv != null)
                    {
                        // The type must have a public constructor taking exactly
                        // (ConversionContext, XmlElement).
                        var ci = tpDevConv.GetConstructor(new Type[] {typeof(ConversionContext), typeof(XmlElement)});
                        if (ci != null)
                        {
                            devConv = ci.Invoke(new object[] {Context, xeDevice}) as DeviceConverter;
                            // Invoking a constructor returns the new object, so null here means
                            // the created type does not derive from DeviceConverter.
                            if (devConv == null)
                            {
                                throw new Exception("Device converter constructor failed");
                            }
                        }
                        else
                        {
                            throw new Exception("No appropriate construcotr found for device converter type '" + devConvType + "'");
                        }
                    }
                    else
                    {
                        throw new Exception("Invalid device converter type '" + devConvType + "'");
                    }
                }
            }
            else
            {
                throw new Exception("Device database not loaded");
            }
            
            return devConv;
        }

        private static void ValidationEventHandler(object sender, ValidationEventArgs e)
        {
        }

        protected XmlElement _xeDeviceDB;
        protected XmlNamespaceManager _namespaceMan;


        protected XmlNamespaceManager NamespaceManager
        {
            get
            {
                if (_namespaceMan == null)
                {
                    _namespaceMan = new XmlNamespaceManager(_xeDeviceDB.OwnerDocument.NameTable);
                    _namespaceMan.AddNamespace("d", _xeDeviceDB.NamespaceURI);
                }
                return _namespaceMan;
            }
        }


        protected void SchemaValidateDatabase(XmlDocument xdDatabase, string filePath)
        {
        }
    }
}
