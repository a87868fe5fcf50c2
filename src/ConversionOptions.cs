using System;

namespace LvConverter
{
    /// <summary>
    /// What the host chooses for a conversion. A new instance holds working defaults; the
    /// folders are empty until the host sets them.
    /// </summary>
    [Serializable]
    public class ConversionOptions
    {
        /// <summary>
        /// True when the loader must reread its configuration paths before the next label.
        /// </summary>
        public bool IsNeedUpdate { get; set; }

        public AdvancedOptions AdvancedOptions { get; set; } = new AdvancedOptions();

        public SourceDirectories SourceDirectories { get; set; } = new SourceDirectories();

        public DestinationDirectories DestinationDirectories { get; set; } = new DestinationDirectories();

        public MessageOptions MessageOptions { get; set; } = new MessageOptions();
    }
}
