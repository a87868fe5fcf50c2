/*
 * Exposes the fonts, barcodes and devices sections of a CS device element through
 * DeviceData.GetData, each lookup taking an entry name and returning that entry's data.
 */
using System.Xml;

namespace LvConverter
{
    public class CSDeviceData : DeviceData
    {
        public CSDeviceData(ConversionContext context, XmlElement xeDevice) : base(context, xeDevice)
        {
        }

        public DeviceData GetFontData(string name)
        {
            return GetData("fonts", "font", name, true);
        }

        public DeviceData GetBarcodeData(string name)
        {
            return GetData("barcodes", "barcode", name, true);
        }

        public DeviceData GetPrinterModelData(string name)
        {
            return GetData("devices", "device", name, true);
        }
    }
}
