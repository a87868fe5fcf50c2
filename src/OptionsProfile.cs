namespace LvConverter
{
    /// <summary>
    /// A named set of conversion options, edited in ProfileWindow through ProfileControl.
    /// </summary>
    public class OptionsProfile
    {
        public string ProfileName { get; set; }

        public EnumProfileType ProfileType { get; set; }

        public ConversionOptions Options { get; set; } = new ConversionOptions();
    }
}
