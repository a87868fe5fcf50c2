// Stand-in for the target product's label document library (namespace Converter): the printer and its settings.
namespace Converter
{
    public class UldPrinter
    {
        public string PrinterName { get; set; }
        public string DriverName { get; set; }
        public string InternalModelName { get; set; }
        public string Port { get; set; }
        public bool InstallMissingDravenexPrinter { get; set; }
        public bool THTPrinter { get; set; }
        public bool UseDefaultPrinter { get; set; }
        public PrinterSettings PrinterSettings { get; set; }
    }

    /// <summary>Says which printer settings are filled in.</summary>
    [System.Flags]
    public enum PrinterSettingsMasks
    {
        None = 0,
        DEVMODE = 0x1,
        STDSETTINGS = 0x2,
        SUPPORTSENSOR = 0x4,
        JOBMODFILE = 0x8,
        PRINTSPEED = 0x10,
        TEMPERATURE = 0x20
    }

    public class PrinterSettings
    {
        public PrinterSettingsMasks Masks { get; set; }
        public byte[] DevModeABytes { get; set; }
        public int StdOptions { get; set; }
        public string SupportType { get; set; }
        public string JobModifier { get; set; }
        public int PrintSpeed { get; set; }
        public int PrintSpeed100 { get; set; }
        public int HeadTemperature { get; set; }
        public int HeadTemperature100 { get; set; }
    }
}
